using UnityEngine;

/// <summary>
/// Base of a row in a ScrollViewController list. The controller sets main_idx (the item the row
/// shows) and unit_controller (the view that owns the list), then calls UpdateUnit.
/// </summary>
public class ScrollViewUnit : MonoBehaviour
{
    protected internal int main_idx;
    protected internal MonoBehaviour unit_controller;

    public virtual void UpdateUnit(int _main_idx)
    {
        main_idx = _main_idx;
    }

    public virtual void Selected(bool selected)
    {
    }
}
