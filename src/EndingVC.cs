using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's ending (Subview/GameMain/GameCompleteVC), opened by GameManager at the start of an
/// ended game: the company's rank and value, the star points and the reward credit it earned.
/// </summary>
public class EndingVC : MonoBehaviour
{
	public Text textTitle;
	public Text textRank;
	public Text textValue;
	public Text textStarPoint;
	public Text textRewardCredit;

	void Awake()
	{
		g.ending_vc = this;
	}

	void Start()
	{
		g.gl.PlayEffect(SFX.OPEN_WINDOW);
		textTitle.text = g.sub_lang.getString("game_complete");
		textRank.text = string.Format("{0} : {1}", g.sub_lang.getString("ranking"), g.gl.User.rank);
		textValue.text = string.Format("{0} : {1}", g.sub_lang.getString("company_value"), Currency.currencyLS(g.gl.User.company_value));
		textStarPoint.text = string.Format("{0} : {1}", g.sub_lang.getString("point"), g.gl.GameEndStarPoint);
		textRewardCredit.text = string.Format("{0} : {1}", g.sub_lang.getString("reward_credit"), Currency.currency(g.gl.GameEndRewardCredit));
	}

	public void OnClose()
	{
		g.ending_vc = null;
		Destroy(gameObject);
	}
}
