/*
 * Shows one auction from the bidding list. Start registers the view in g.bidding_detail_vc and
 * fills the route, contract and price texts once from the selected ContractBid entry, while
 * updateTimer rewrites only the time text.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One auction of the bidding list (g.gl.SelectedBiddingIdx), with the time left to its end.
/// </summary>
public class BiddingDetailVC : MonoBehaviour
{
    public Text textRoute;
    public Text textContract;
    public Text textBid;
    public Text textTime;

    void Start()
    {
        g.bidding_detail_vc = this;
        Global.contract_bid bid = g.gl.ContractBid[g.gl.SelectedBiddingIdx];
        textRoute.text = string.Format("{0} > {1}", g.gl.PortInfo[bid.port_from].name, g.gl.PortInfo[bid.port_to].name);
        // Format index 2 appears twice, so the year word follows both the yearly tonnage and the
        // period.
        textContract.text = string.Format("{0}  {1} ton / {2}  {3} {2}", g.sub_lang.getString("item_" + bid.item), Currency.currency(bid.weight_year),
            g.sub_lang.getString("year"), bid.period);
        textBid.text = string.Format("{0} ${1} / ${2}  {3} {4}", g.sub_lang.getString("bid_price"), Currency.currency(bid.bid_price),
            Currency.currency(bid.max_bid_price), g.sub_lang.getString("bidders"), bid.bid_count);
        updateTimer();
    }

    // GameManager calls this every second.
    public void updateTimer()
    {
        // The bid is read again on each call, so a win or loss set after Start replaces the
        // countdown.
        Global.contract_bid bid = g.gl.ContractBid[g.gl.SelectedBiddingIdx];
        textTime.text = BiddingListVC.BidState(bid.win, bid.bid_end_time);
    }

    public void OnClose()
    {
        g.bidding_detail_vc = null;
        Destroy(gameObject);
    }
}
