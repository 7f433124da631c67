using System;
using UnityEngine;

/// <summary>
/// Result of a long-term contract auction (SubView/GameMain/ContractBiddingResultVC).
/// </summary>
public class ContractBiddingResultVC : MonoBehaviour
{
    public struct contract_bidding_result
    {
        public int[] port;
        public int item;
        public int period;
        public int weight_year;
        public int bidders_num;

        public int winner_num;
        public string[] winner_name;
        public long[] win_price;
    }

    public void UpdateView(contract_bidding_result result)
    {
        throw new NotImplementedException();
    }
}
