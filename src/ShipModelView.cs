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

	public int model = -1;
	public int mode;

	// The preview shows this model (no 3D here).
	public void changeShipModel(int model, int mode)
	{
		this.model = model;
		this.mode = mode;
	}
}
