using Dev_Script;
using UnityEngine;

/// <summary>
/// The Port screen. g.port_vc is null outside Port.
/// </summary>
public class PortVC : MonoBehaviour
{
	public PortManager _PortManager;
	public GameObject _PortInfo;
	public GameObject _WharfInfo;
	public ShipInfo _ShipInfo;
	public GameObject leftButtonObjects;
	public GameObject rightButtonObjects;

	public int selected_ship_type;
	public bool show_port_sub_building;

	void Awake()
	{
		g.port_vc = this;
	}

	void OnDestroy()
	{
		g.port_vc = null;
	}

	public void updateCurrentPortData()
	{
		throw new System.NotImplementedException();
	}

	public void setDefault()
	{
		throw new System.NotImplementedException();
	}

	public void OnItems(int item_idx)
	{
		throw new System.NotImplementedException();
	}
}
