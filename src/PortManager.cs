using UnityEngine;

namespace Dev_Script
{
	/// <summary>
	/// The Port scene's 3D ships: one slot per ship type, holding the selected ship's model when it
	/// is of that type.
	/// </summary>
	public class PortManager : MonoBehaviour
	{
		public GameObject[] _Ships;

		public void updateSelectedShipModel(int model)
		{
			GameObject ship = new GameObject(string.Format("Ship_{0}", model));
			ship.transform.SetParent(transform);
			_Ships[g.gl.ShipInfo[model].type] = ship;
		}
	}
}
