/*
 * Lists long-term contract auctions in a scroll view and sends bids on them. Start flattens the
 * two-dimensional g.gl.PortLongContract into numbered rows, and each PortLongContractListUnit
 * finds its contract by row through GetContract. OnBid stores the row and price, and
 * ResponseFromServer reads them back on success. It then updates the contract, appends a copy to
 * g.gl.ContractBid and refreshes this list and the bidding list if that list is open.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One auction of the port's list: g.gl.PortLongContract at the list's row main_idx.
/// </summary>
public class PortLongContractListUnit : ScrollViewUnit
{
    public Text textContract;

    public override void UpdateUnit(int _main_idx)
    {
        main_idx = _main_idx;
        // unit_controller is the list window that was passed to scrollView.Init.
        Global.long_contract_list c = ((PortLongContractListVC)unit_controller).GetContract(main_idx);
        // {4}, the year label, is used twice: once after the weight and once after the period.
        textContract.text = string.Format("{0}. {1} > {2}  {3} ton / {4}  {5} {4}  {6} ${7}  {8} {9}  {10} {11}  {12}", main_idx,
            g.sub_lang.getString("item_" + c.item), g.gl.PortInfo[c.port_to].name, Currency.currency(c.weight_year), g.sub_lang.getString("year"),
            c.period, g.sub_lang.getString("max_bid_price"), Currency.currency(c.max_bid_price), g.sub_lang.getString("winner"), c.win_company_num,
            g.sub_lang.getString("bidders"), c.bid_count, BiddingListVC.BidState(c.win, c.bid_end_time));
        // The user's own bid is appended only once a bid price has been set.
        if (c.bid_price > 0)
            textContract.text += string.Format("  {0} ${1}", g.sub_lang.getString("bid_price"), Currency.currency(c.bid_price));
    }

    public void OnBidUnit()
    {
        ((PortLongContractListVC)unit_controller).OnBid(main_idx);
    }
}
//--------------------------------------------------------------------------
/// <summary>
/// The port's long-term contract auctions (Subview/Port/PortLongContractListVC), as get_port_data loaded them: those of
/// the selected ship's pier size, or of every size with no ship. A bid offers the fare typed in textBidPrice; the
/// bid the server takes joins g.gl.ContractBid, where BiddingListVC, the main screen and the auction's end find it.
/// </summary>
public class PortLongContractListVC : NetworkObject
{
    public Text textTitle;
    public Text textBidPrice;
    public ScrollViewController scrollView;

    // row -> [size, idx] of g.gl.PortLongContract
    int[,] contract_of_row = new int[(Global.PierNum + 1) * Global.MaxLongContractNum, 2];
    /// <summary>
    /// The row and price of the bid in flight, read back by ResponseFromServer.
    /// </summary>
    int bid_row;
    int bid_price;

    void Start()
    {
        g.gl.PlayEffect(SFX.OPEN_WINDOW);
        textTitle.text = g.sub_lang.getString("contract_bidding");

        int row_num = 0;
        for (int size = 0; size < Global.PierNum + 1; size++)
        {
            // With a ship selected, only the pier size chosen in port_vc is listed; otherwise
            // sizes 0 to PierNum are all listed.
            if (g.gl.SelectedShipIdx != -1 && size != g.port_vc.SelectedPier())
                continue;
            // row_num grows with i, so rows are numbered without gaps across all the sizes.
            for (int i = 0; i < g.gl.PortLongContractNum[size]; i++, row_num++)
            {
                contract_of_row[row_num, 0] = size;
                contract_of_row[row_num, 1] = i;
            }
        }
        // An identity order shows the rows in the order they were built.
        int[] order = new int[row_num];
        for (int i = 0; i < row_num; i++)
            order[i] = i;
        scrollView.Init(this, 14, row_num, order);
    }

    public Global.long_contract_list GetContract(int row)
    {
        return g.gl.PortLongContract[contract_of_row[row, 0], contract_of_row[row, 1]];
    }

    public void OnBid(int row)
    {
        // a failed contract blocks bidding for a while (GameTimer.ProcessLongContract)
        if (g.gl.CurrentTime < g.gl.User.bid_block_time)
        {
            int t = g.gl.User.bid_block_time;
            // bid_block_time uses the YYYYMMDDtt form, so 2020013150 is shown as 2020.01.31.
            ShowMessageBox(1, 172, string.Format("{0}.{1:00}.{2:00}", t / 1000000, t / 10000 % 100, t / 100 % 100));
            return;
        }
        bid_row = row;
        // Text that is not a number leaves bid_price at 0, and the server's reply decides what
        // happens next.
        int.TryParse(textBidPrice.text, out bid_price);
        string query = string.Format("{0}` {1}` {2}` {3}` {4}` {5}", Global.GetRequestID(), GetContract(row).idx, bid_price, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
        RequestToServer("port/bid_long_term_contract.php", query, true);
    }

    protected override void ResponseFromServer(string content)
    {
        string[] buf = Regex.Split(content, "` ");
        // The success token comes last, and buf[0] carries the new bid count.
        if (buf[buf.Length - 1].Equals("bid_long_term_contract_ok"))
        {
            int size = contract_of_row[bid_row, 0], idx = contract_of_row[bid_row, 1];
            g.gl.PortLongContract[size, idx].bid_price = bid_price;
            g.gl.PortLongContract[size, idx].bid_count = int.Parse(buf[0]);
            Global.long_contract_list c = g.gl.PortLongContract[size, idx];

            // The post-increment takes the next free slot and raises the count in one step.
            int n = g.gl.ContractBidNum++;
            g.gl.ContractBid[n].idx = c.idx;
            g.gl.ContractBid[n].port_from = c.port_from;
            g.gl.ContractBid[n].port_to = c.port_to;
            g.gl.ContractBid[n].item = c.item;
            g.gl.ContractBid[n].bid_price = c.bid_price;
            // A new bid starts with no end play time and no win.
            g.gl.ContractBid[n].bid_end_play_time = 0;
            g.gl.ContractBid[n].win = 0;
            g.gl.ContractBid[n].period = c.period;
            g.gl.ContractBid[n].weight_year = c.weight_year;
            g.gl.ContractBid[n].max_bid_price = c.max_bid_price;
            g.gl.ContractBid[n].bid_end_time = c.bid_end_time;
            g.gl.ContractBid[n].win_company_num = c.win_company_num;
            g.gl.ContractBid[n].bid_count = c.bid_count;
            g.gl.ContractBid[n].earn_experience = c.earn_experience;

            // Redraws the rows so they show the new bid price and bid count.
            scrollView.UpdateScrollView();
            if (g.bidding_list_vc != null)
                g.bidding_list_vc.UpdateScrollView();
        }
        else if (content.Equals("wrong_bid_price"))
            ShowMessageBox(1, 170);
        else if (content.Equals("already_bid"))
            ShowMessageBox(1, 171);
        else
            ShowNetworkErrorMessage(content);
    }

    public void OnClose()
    {
        Destroy(gameObject);
    }
}
