using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings (Subview/Option/OptionVC), opened from the GameMain settings with the clock stopped and
/// its root registered as a subview. Whether the clock starts by itself is kept in AUTO_TIME_PLAY.
/// </summary>
public class OptionVC : MonoBehaviour
{
	public Text textAutoTimePlay;

	void Start()
	{
		UpdateView();
	}

	void UpdateView()
	{
		textAutoTimePlay.text = string.Format("{0}: {1}", g.sub_lang.getString("auto_time_play"), g.sub_lang.getString(g.gl.AutoTimePlay ? "on" : "off"));
	}

	public void OnToggleAutoTimePlay()
	{
		g.gl.AutoTimePlay = !g.gl.AutoTimePlay;
		PlayerPrefs.SetInt("AUTO_TIME_PLAY", g.gl.AutoTimePlay ? 1 : 0);
		UpdateView();
	}

	public void OnClose()
	{
		g.game_mgr.OnSubviewClose(gameObject.GetInstanceID(), true);
		Destroy(gameObject);
	}
}
