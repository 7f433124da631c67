using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The painted surface of a ship model: company colours and the ship's name.
/// </summary>
public class ShipSurface : MonoBehaviour
{
	public Material[] materialCompanyColor = new Material[2];
	public Text textShipName;

	public void updateShipModel(int model)
	{
		for (int i = 0; i < 2; i++)
		{
			materialCompanyColor[i].color = new Color(g.gl.User.company_ship_color[i, 0] / 255.0f,
				g.gl.User.company_ship_color[i, 1] / 255.0f, g.gl.User.company_ship_color[i, 2] / 255.0f);
		}
	}

	// -1: a ship with no name yet (the shipyard's model)
	public void UpdateShipNameTexture(int ship_idx)
	{
		textShipName.text = ship_idx < 0 ? string.Empty : g.gl.UserShip[ship_idx].name;
	}
}
