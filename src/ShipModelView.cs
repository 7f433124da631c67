using UnityEngine;

/// <summary>
/// The 3D preview of a ship model inside the UI.
/// </summary>
public class ShipModelView : MonoBehaviour
{
	void Awake()
	{
		g.ship_model_view = this;
	}

	public void changeShipModel(int model, int mode)
	{
		throw new System.NotImplementedException();
	}
}
