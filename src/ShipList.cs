using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The list of the player's ships on the GameMain screen.
/// </summary>
public class ShipList : MonoBehaviour
{
	public GameObject objList;
	public Text textShips;

	private int highlighted_idx = -1;

	// One line a ship: its name and the port it lies at or sails to; the highlighted one is marked.
	public void UpdateScrollView()
	{
		string list = string.Empty;
		for (int i = 0; i < g.gl.User.ship_num; i++)
		{
			Global.user_ship ship = g.gl.UserShip[i];
			string port = ship.port[1] >= 0 ? g.gl.PortInfo[ship.port[1]].name : string.Empty;
			list += string.Format("{0}{1} - {2}\n", i == highlighted_idx ? "> " : string.Empty, ship.name, port);
		}
		textShips.text = list;
	}

	public void HighlightShipUnit(int ship_idx)
	{
		highlighted_idx = ship_idx;
		UpdateScrollView();
	}

	public void CancelSelection()
	{
		highlighted_idx = -1;
		UpdateScrollView();
	}

	public void ShowList(bool show)
	{
		objList.SetActive(show);
	}
}
