using UnityEngine;

/// <summary>
/// The mail window.
/// </summary>
public class MailVC : MonoBehaviour
{
	void Awake()
	{
		g.mail_vc = this;
	}
}
