using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The business report window. Its world economy frame fills itself when enabled.
/// </summary>
public class ReportVC : MonoBehaviour
{
	public Text textTitle;
	public ReportFrameWorldEconomy frameWorldEconomy;

	void Start()
	{
		g.gl.PlayEffect(SFX.OPEN_WINDOW);
		textTitle.text = g.sub_lang.getString("report");
	}

	public void OnClose()
	{
		Destroy(gameObject);
	}
}
