using System;
using UnityEngine;

/// <summary>
/// One auction of the bidding list, with the time left to its end.
/// </summary>
public class BiddingDetailVC : MonoBehaviour
{
    void Start()
    {
        g.bidding_detail_vc = this;
    }

    public void updateTimer()
    {
        throw new NotImplementedException();
    }

    public void OnClose()
    {
        g.bidding_detail_vc = null;
        Destroy(gameObject);
    }
}
