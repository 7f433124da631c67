using System;
using UnityEngine;

/// <summary>
/// Store window (Subview/GameMain/InAppVC), opened by GameManager.LoadInAppVC with the clock
/// stopped and its root registered as a subview. No store is reachable here: every purchase
/// answers unpaid and credits nothing.
/// </summary>
public class InAppVC : BaseObject
{
    public void Load()
    {
        throw new NotImplementedException();
    }

    public void OnPurchase(int product_idx)
    {
        // unpaid
        ShowMessageBox(1, 5);
    }

    public void OnClose()
    {
        g.game_mgr.OnSubviewClose(gameObject.GetInstanceID(), true);
        Destroy(gameObject);
    }
}
