using UnityEngine;

namespace Dev_Script
{
	/// <summary>
	/// The Port scene's 3D ships: one berth per ship type. Only the selected ship is shown, in the
	/// berth of its type.
	/// </summary>
	public class PortManager : MonoBehaviour
	{
		public GameObject[] _Ships;

		public void updateSelectedShipModel(int model)
		{
			for (int i = 0; i < _Ships.Length; i++)
				Destroy(_Ships[i]);
			GameObject ship = Instantiate(Resources.Load<GameObject>(string.Format("Ships/Ship_{0}", model)), transform);
			_Ships[g.gl.ShipInfo[model].type] = ship;
		}
	}
}
