using UnityEngine.UI;

/// <summary>
/// One row of the ranking: the company at position main_idx of the list shown (g.rank_vc.sort_by).
/// </summary>
public class RankListUnit : ScrollViewUnit
{
	public Text textRank;
	public Text textName;
	public Text textValue;
	public Text textShips;
	public Text textTraffic;
	public Text textFinish;

	public override void UpdateUnit(int _main_idx)
	{
		main_idx = _main_idx;
		RankVC.rank_info info = g.rank_vc.rankInfo[g.rank_vc.sort_by, main_idx];

		// The server sends each list ranked, so the position is the rank.
		textRank.text = (main_idx + 1).ToString();
		textName.text = string.Format("{0}\n{1}", info.company_name, info.nickname);
		textValue.text = string.Format("{0}K", Currency.currencyL(info.company_value / 1000));
		textShips.text = string.Format("{0} / {1} ton", info.total_ships, Currency.currency(info.total_tons));
		textTraffic.text = string.Format("{0}K ton", Currency.currencyL(info.container_traffic / 1000));
		textFinish.text = info.finish.ToString();
	}

	public void OnResendMail()
	{
		g.rank_vc.OnResendMail(main_idx);
	}
}
