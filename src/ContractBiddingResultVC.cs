using System;
using UnityEngine;

/// <summary>
/// Result of a long-term contract auction (SubView/GameMain/ContractBiddingResultVC).
/// </summary>
public class ContractBiddingResultVC : MonoBehaviour
{
    public void UpdateView(Global.contract_bidding_result result)
    {
        throw new NotImplementedException();
    }
}
