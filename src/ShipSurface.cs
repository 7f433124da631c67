using UnityEngine;

/// <summary>
/// The painted surface of a ship model: company colours and the ship's name.
/// </summary>
public class ShipSurface : MonoBehaviour
{
	public void updateShipModel(int model)
	{
		throw new System.NotImplementedException();
	}

	public void UpdateShipNameTexture(int ship_idx)
	{
		throw new System.NotImplementedException();
	}
}
