using System;
using UnityEngine;

/// <summary>
/// Store window (Subview/GameMain/InAppVC), opened by GameManager.LoadInAppVC with the clock
/// stopped and its root registered as a subview.
/// </summary>
public class InAppVC : BaseObject
{
    public void Load()
    {
        throw new NotImplementedException();
    }

    public void OnClose()
    {
        g.game_mgr.OnSubviewClose(gameObject.GetInstanceID(), true);
        Destroy(gameObject);
    }
}
