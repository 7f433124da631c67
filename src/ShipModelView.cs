using UnityEngine;

/// <summary>
/// The 3D preview of a ship model inside the UI. One lives from the first scene that has it on.
/// </summary>
public class ShipModelView : MonoBehaviour
{
	GameObject ship_object;

	void Awake()
	{
		if (g.ship_model_view != null)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		g.ship_model_view = this;
	}

	public void changeShipModel(int model, int mode)
	{
		if (ship_object != null)
			Destroy(ship_object);

		ship_object = Instantiate(Resources.Load<GameObject>(string.Format("Ships/Ship_{0}", model)), transform);
		ship_object.name = string.Format("ship_{0}", model);

		ShipSurface surface = ship_object.GetComponent<ShipSurface>();
		if (surface != null)
		{
			surface.updateShipModel(model);
			surface.UpdateShipNameTexture(-1);
		}
	}
}
