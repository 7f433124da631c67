using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A mail to the company picked in the ranking: row g.rank_vc.selected_unit_idx of the list shown.
/// </summary>
public class SendMailVC : MonoBehaviour
{
	public Text textTitle;
	public Text textReceiver;

	void Start()
	{
		g.gl.PlayEffect(SFX.OPEN_WINDOW);

		RankVC.rank_info receiver = g.rank_vc.rankInfo[g.rank_vc.sort_by, g.rank_vc.selected_unit_idx];
		textTitle.text = g.sub_lang.getString("send_mail");
		textReceiver.text = string.Format("{0} ({1})", receiver.company_name, receiver.nickname);
	}

	public void OnClose()
	{
		Destroy(gameObject);
	}
}
