using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Result of a long-term contract auction (SubView/GameMain/ContractBiddingResultVC), opened by
/// GameManager with the clock stopped: the contract, the number of bidders and the winners.
/// </summary>
public class ContractBiddingResultVC : MonoBehaviour
{
    public Text textTitle;
    public Text textContract;
    public Text textBidders;
    public Text textWinners;

    public void UpdateView(Global.contract_bidding_result result)
    {
        textTitle.text = g.sub_lang.getString("bidding_result");
        textContract.text = string.Format("{0} > {1}  {2}  {3} ton / {4}  {5} {4}", g.gl.PortInfo[result.port[0]].name, g.gl.PortInfo[result.port[1]].name,
            g.sub_lang.getString("item_" + result.item), Currency.currency(result.weight_year), g.sub_lang.getString("year"), result.period);
        textBidders.text = string.Format("{0} {1}", g.sub_lang.getString("bidders"), result.bidders_num);
        textWinners.text = g.sub_lang.getString("winner");
        for (int i = 0; i < result.winner_num; i++)
            textWinners.text += string.Format("\n{0} ${1}", result.winner_name[i], Currency.currency(result.win_price[i]));
    }

    public void OnClose()
    {
        g.game_timer.ResumeTimer(false);
        Destroy(gameObject);
    }
}
