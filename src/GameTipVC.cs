using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Game tip (Subview/Misc/GameTipVC) for g.gl.GameTipIdx: text game_tip_{idx}. Closing writes
/// PlayerPrefs GAME_TIP_{idx}, so the tip is not shown again.
/// </summary>
public class GameTipVC : MonoBehaviour
{
    public Text textMessage;

    int tip_idx;

    void Awake()
    {
        g.game_tip = this;
    }

    void Start()
    {
        tip_idx = g.gl.GameTipIdx;
        textMessage.text = g.sub_lang.getString(string.Format("game_tip_{0}", tip_idx));
    }

    public void OnClose()
    {
        PlayerPrefs.SetInt(string.Format("GAME_TIP_{0}", tip_idx), 1);
        PlayerPrefs.Save();

        g.game_tip = null;
        Destroy(gameObject);
    }
}
