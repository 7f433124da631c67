using UnityEngine;

/// <summary>
/// The small info box of the selected ship on the GameMain map.
/// </summary>
public class ShipSimple : MonoBehaviour
{
	public void UpdateView(int ship_ary_idx)
	{
		throw new System.NotImplementedException();
	}

	public void UpdatePosition()
	{
		throw new System.NotImplementedException();
	}
}
