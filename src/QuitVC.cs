using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The quit box (Subview/Misc/QuitVC) that Escape opens and closes. In the game the play time is
/// saved before the app ends.
/// </summary>
public class QuitVC : MonoBehaviour
{
	public Text textMessage;

	void Awake()
	{
		textMessage.text = g.sub_lang.getString("quit_game");
	}

	public void OnOk()
	{
		if (g.game_timer != null)
			g.game_timer.UpdatePlayTimeAndQuit();
		else
			Application.Quit();
	}

	public void OnCancel()
	{
		Destroy(gameObject);
	}
}
