using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Daily bonus popup (Subview/GameMain/DailyBonusVC), opened after the login bonus when
/// DailyBonusType > 0: text daily_bonus_{DailyBonusType} with the amount as {0}. The clock stands
/// while it is open.
/// </summary>
public class DailyBonusVC : MonoBehaviour
{
    public Text textTitle;
    public Text textMessage;
    public Text textButtonOk;

    void Awake()
    {
        g.game_timer.StopTimer((int)UPDATE_TYPE.MIN);
    }

    void Start()
    {
        textTitle.text = g.sub_lang.getString("daily_bonus");
        textMessage.text = string.Format(g.sub_lang.getString(string.Format("daily_bonus_{0}", g.gl.DailyBonusType)), Currency.currency(g.gl.DailyBonusAmount));
        textButtonOk.text = g.sub_lang.getString("ok");
    }

    public void OnClose()
    {
        g.game_timer.ResumeTimer(false);
        Destroy(gameObject);
    }
}
