using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Long-term contract auctions the player bid on (Subview/Port/BiddingListVC): one line per bid,
/// with the time left or the result; opened in Port, only the bids on this port's contracts.
/// </summary>
public class BiddingListVC : MonoBehaviour
{
    public Text textTitle;
    public Text textBiddingList;

    void Start()
    {
        g.bidding_list_vc = this;
        textTitle.text = g.sub_lang.getString("bidding_list_simple");
        UpdateScrollView();
    }

    // GameManager calls this every second and after a bidding result.
    public void UpdateScrollView()
    {
        string list = "";
        for (int i = 0; i < g.gl.ContractBidNum; i++)
        {
            Global.contract_bid bid = g.gl.ContractBid[i];
            if (g.gl.BiddingListByPort && bid.port_from != g.gl.SelectedPortIdx)
                continue;
            list += string.Format("{0}. {1} > {2} {3} ${4} {5}\n", i, g.gl.PortInfo[bid.port_from].name, g.gl.PortInfo[bid.port_to].name,
                g.sub_lang.getString("item_" + bid.item), Currency.currency(bid.bid_price), BidState(bid));
        }
        textBiddingList.text = list;
    }

    // Time left to the end of the auction (server time), or its result.
    public static string BidState(Global.contract_bid bid)
    {
        if (bid.win == 1)
            return g.sub_lang.getString("bid_win");
        if (bid.win == 2)
            return g.sub_lang.getString("bid_fail");
        long sec = System.Math.Max(0, DateFunc.getTimeInterval(g.gl.CurrentServerTime, bid.bid_end_time));
        return string.Format("{0:00}:{1:00}:{2:00}", sec / 3600, sec / 60 % 60, sec % 60);
    }

    // Bid i of ContractBid, in its detail view.
    public void OnSelectBid(int i)
    {
        g.gl.SelectedBiddingIdx = i;
        Instantiate(Resources.Load<GameObject>("Subview/Port/BiddingDetailVC"));
    }

    public void OnClose()
    {
        g.bidding_list_vc = null;
        Destroy(gameObject);
    }
}
