using UnityEngine;

namespace Dev_Script
{
	/// <summary>
	/// The Port screen's panel of the selected ship.
	/// </summary>
	public class ShipInfo : MonoBehaviour
	{
		public void updateView()
		{
			throw new System.NotImplementedException();
		}

		public void updateMaintenanceState()
		{
			throw new System.NotImplementedException();
		}
	}
}
