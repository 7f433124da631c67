using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's profile (Subview/Option/UserProfileVC), opened from the GameMain settings with the
/// clock stopped and its root registered as a subview.
/// </summary>
public class UserProfileVC : MonoBehaviour
{
	public Text textNickname;
	public Text textUserID;
	public Text textExp;
	public Text textTrust;

	void Start()
	{
		textNickname.text = g.gl.User.nickname;
		textUserID.text = g.gl.UserID;
		textExp.text = g.gl.User.experience.ToString();
		textTrust.text = g.gl.User.trust + "%";
	}

	public void OnClose()
	{
		g.game_mgr.OnSubviewClose(gameObject.GetInstanceID(), true);
		Destroy(gameObject);
	}
}
