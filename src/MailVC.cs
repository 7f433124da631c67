/*
 * Registers itself in g.mail_vc while open and shows the empty-mailbox text; closing clears the
 * reference and unregisters the subview.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The mail window.
/// </summary>
public class MailVC : MonoBehaviour
{
	public Text textTitle;
	public Text textMessage;

	void Awake()
	{
		g.mail_vc = this;
		textTitle.text = g.sub_lang.getString("mail");
		textMessage.text = g.sub_lang.getString("no_mail");
	}

	public void OnClose()
	{
		g.mail_vc = null;
		g.game_mgr.OnSubviewClose(gameObject.GetInstanceID(), true);
		Destroy(gameObject);
	}
}
