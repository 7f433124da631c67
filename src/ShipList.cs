using UnityEngine;

/// <summary>
/// The list of the player's ships on the GameMain screen.
/// </summary>
public class ShipList : MonoBehaviour
{
	public void UpdateScrollView()
	{
		throw new System.NotImplementedException();
	}

	public void HighlightShipUnit(int ship_idx)
	{
		throw new System.NotImplementedException();
	}

	public void CancelSelection()
	{
		throw new System.NotImplementedException();
	}

	public void ShowList(bool show)
	{
		throw new System.NotImplementedException();
	}
}
