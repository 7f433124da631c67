using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Credit bonus popup (Subview/GameMain/CreditBonusVC), opened by GameManager.CheckLoginBonus with
/// the clock stopped. Closing resumes the clock, shows the ship action stack again (hidden by
/// GameTimer while IsLoginBonus was set) and tells GameManager, which may open DailyBonusVC next.
/// </summary>
public class CreditBonusVC : MonoBehaviour
{
    public enum CREDIT_BONUS_TYPE
    {
        LOGIN_BONUS,
    }

    public Text textTitle;
    public Text textCredit;
    public Text textButtonOk;

    CREDIT_BONUS_TYPE type;

    public void UpdateView(int _type)
    {
        type = (CREDIT_BONUS_TYPE)_type;

        textTitle.text = g.sub_lang.getString("login_bonus");
        textCredit.text = Currency.currency(g.gl.LoginBonusCredit);
        textButtonOk.text = g.sub_lang.getString("ok");
    }

    public void OnClose()
    {
        g.game_timer.ResumeTimer(false);
        g.ship_action_list_vc.SetVisible(true);
        // Last, because the daily bonus it may open stops the clock again.
        g.game_mgr.OnCreditBonusClosed((int)type);

        Destroy(gameObject);
    }
}
