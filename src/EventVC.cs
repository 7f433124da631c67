using System;
using UnityEngine;

/// <summary>
/// Ship event popup (Subview/Misc/EventVC): hidden fee, port strike delay, pirates. GameTimer
/// registers its root as a subview.
/// </summary>
public class EventVC : MonoBehaviour
{
    public void showEvent(int event_type, int ship_ary_idx)
    {
        throw new NotImplementedException();
    }
}
