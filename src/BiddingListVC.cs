using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One bid of the list: g.gl.ContractBid at the list's row main_idx, with the time left or the result.
/// </summary>
public class BiddingListUnit : ScrollViewUnit
{
    public Text textBid;

    public override void UpdateUnit(int _main_idx)
    {
        main_idx = _main_idx;
        int i = g.bidding_list_vc.bidIdx[main_idx];
        Global.contract_bid bid = g.gl.ContractBid[i];
        textBid.text = string.Format("{0}. {1} > {2} {3} ${4} {5}", i, g.gl.PortInfo[bid.port_from].name, g.gl.PortInfo[bid.port_to].name,
            g.sub_lang.getString("item_" + bid.item), Currency.currency(bid.bid_price), BiddingListVC.BidState(bid.win, bid.bid_end_time));
    }

    public void OnSelectUnit()
    {
        g.bidding_list_vc.OnSelectBid(g.bidding_list_vc.bidIdx[main_idx]);
    }
}
//--------------------------------------------------------------------------
/// <summary>
/// Long-term contract auctions the player bid on (Subview/Port/BiddingListVC): a row per bid; opened in Port, only
/// the bids on this port's contracts.
/// </summary>
public class BiddingListVC : MonoBehaviour
{
    public Text textTitle;
    public ScrollViewController scrollView;

    [HideInInspector]
    public int[] bidIdx = new int[Global.MaxLongContractNum]; // row -> index in ContractBid

    void Start()
    {
        g.bidding_list_vc = this;
        textTitle.text = g.sub_lang.getString("bidding_list_simple");
        scrollView.Init(this, 14, 0, new int[0]);
        UpdateScrollView();
    }

    // GameManager calls this every second and after a bidding result.
    public void UpdateScrollView()
    {
        int row_num = 0;
        for (int i = 0; i < g.gl.ContractBidNum; i++)
        {
            if (g.gl.BiddingListByPort && g.gl.ContractBid[i].port_from != g.gl.SelectedPortIdx)
                continue;
            bidIdx[row_num++] = i;
        }
        int[] order = new int[row_num];
        for (int i = 0; i < row_num; i++)
            order[i] = i;
        scrollView.SetItemOrder(order);
    }

    // Time left to the end of the auction (server time), or its result.
    public static string BidState(int win, long bid_end_time)
    {
        if (win == 1)
            return g.sub_lang.getString("bid_win");
        if (win == 2)
            return g.sub_lang.getString("bid_fail");
        long sec = System.Math.Max(0, DateFunc.getTimeInterval(g.gl.CurrentServerTime, bid_end_time));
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
