using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown when the channel ends (Subview/GameMain/GameEndProcessingVC), with the clocks stopped. OK
/// saves the play time and logs in again, which loads the ended game.
/// </summary>
public class GameEndProcessingVC : MonoBehaviour
{
	public Text textMessage;

	void Awake()
	{
		g.game_mgr.SetGameEnd();
		textMessage.text = g.sub_lang.getString("game_end_processing");
	}

	public void OnOk()
	{
		g.game_timer.UpdatePlayTimeAndRelogin();
		Destroy(gameObject);
	}
}
