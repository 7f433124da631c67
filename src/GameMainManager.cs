using UnityEngine;

/// <summary>
/// The GameMain map: ship markers, port dots and the storm icon. g.gm_mgr is null outside GameMain.
/// </summary>
public class GameMainManager : MonoBehaviour
{
	void Awake()
	{
		g.gm_mgr = this;
	}

	void OnDestroy()
	{
		g.gm_mgr = null;
	}

	public void UpdateShipPosition()
	{
		throw new System.NotImplementedException();
	}

	public void UpdateSpaceUserShipPosition()
	{
		throw new System.NotImplementedException();
	}

	public void UpdateShipWakeEffect()
	{
		throw new System.NotImplementedException();
	}

	public void UpdateSpaceUserShipWakeEffect()
	{
		throw new System.NotImplementedException();
	}

	public void UpdateStormIcon()
	{
		throw new System.NotImplementedException();
	}

	public void UpdatePortDots()
	{
		throw new System.NotImplementedException();
	}

	public void UpdateStrikePortDot()
	{
		throw new System.NotImplementedException();
	}

	public void SetShipNavigation(int ship_ary_idx)
	{
		throw new System.NotImplementedException();
	}

	public void SetShipStatus(int ship_ary_idx)
	{
		throw new System.NotImplementedException();
	}

	public void ShowShipSelectionUI(bool show, int ship_ary_idx)
	{
		throw new System.NotImplementedException();
	}

	public void SetSpaceUserShipNavigation(int space_idx)
	{
		throw new System.NotImplementedException();
	}

	public void MakeStormIcon(int ship_ary_idx)
	{
		throw new System.NotImplementedException();
	}

	public void ForceToSelectShip(int ship_ary_idx)
	{
		throw new System.NotImplementedException();
	}

	public void ChangeShipSpeed(int ship_ary_idx)
	{
		throw new System.NotImplementedException();
	}

	public void DeselectShip()
	{
		throw new System.NotImplementedException();
	}
}
