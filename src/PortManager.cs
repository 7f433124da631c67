using UnityEngine;

namespace Dev_Script
{
	/// <summary>
	/// The Port scene's 3D ships, one slot per ship type.
	/// </summary>
	public class PortManager : MonoBehaviour
	{
		public GameObject[] _Ships;

		public void updateSelectedShipModel(int model)
		{
			throw new System.NotImplementedException();
		}
	}
}
