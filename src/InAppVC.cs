using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Store window (Subview/GameMain/InAppVC), opened by GameManager.LoadInAppVC with the clock
/// stopped and its root registered as a subview.
/// </summary>
public class InAppVC : BaseObject
{
    public Text textTitle;
    public Text textCredit;

    public void Load()
    {
        textTitle.text = g.sub_lang.getString("store");
        textCredit.text = Currency.currency(g.gl.User.credit);
    }

    public void OnClose()
    {
        g.game_mgr.OnSubviewClose(gameObject.GetInstanceID(), true);
        Destroy(gameObject);
    }
}
