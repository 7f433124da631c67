using System;
using UnityEngine;

/// <summary>
/// Long-term contract auctions the player bid on (Subview/Port/BiddingListVC).
/// </summary>
public class BiddingListVC : MonoBehaviour
{
    void Start()
    {
        g.bidding_list_vc = this;
    }

    public void UpdateScrollView()
    {
        throw new NotImplementedException();
    }

    public void OnClose()
    {
        g.bidding_list_vc = null;
        Destroy(gameObject);
    }
}
