/*
 * Keeps one persistent stack of ship notices across scenes and lets the player handle them front
 * to back. The first instance registers itself as g.ship_action_list_vc and survives scene loads,
 * and any later instance destroys itself. Loading the Title scene resets the count and destroys
 * the survivor. AddShipAction appends a unit, and only the front unit (index 0) has live buttons.
 * Confirming or closing that unit removes it and promotes the next.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class	ShipActionList : NetworkObject
{
	private static int awake_count = 0;

	public	 Transform prefabUnit;
	public	 Transform trBackground;

	private List<ShipActionListUnit> unit_list;
	private const	float	Alpha_Change = 0.1f;

	void Awake()
	{
		// awake_count is static, so it outlives a destroyed instance and blocks duplicates.
		if(awake_count > 0)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		awake_count++;

		g.ship_action_list_vc = this;

		unit_list = new List<ShipActionListUnit>();

		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if(scene.name.Equals("Title"))
		{
			awake_count = 0;

			Destroy(gameObject);
		}
	}

	private	void UpdateView()
	{
		for(var i = 0; i < unit_list.Count; i++)
		{
			// Each later unit steps down and right and fades; index 3 sits at (120, -60) with
			// alpha 0.7, and from index 10 on SetAlpha clamps to 0.
			float alpha = 1f - (i * Alpha_Change);
			unit_list[i].SetAlpha(alpha);
			unit_list[i].RectTr.anchoredPosition = new Vector2(i * 40f, -i * 20f);
		}
	}

	public	void	SetVisible(bool visible)
	{
		if(visible && unit_list.Count > 0)
			trBackground.gameObject.SetActive(true);
		else
			trBackground.gameObject.SetActive(false);
	}

	public	bool	IsActionExist()
	{
		return	unit_list.Count > 0;
	}

	public	void	AddShipAction(int idx, ShipActionListUnit.ShipActionType type)
	{
		trBackground.gameObject.SetActive(true);
		
		var	tr = Instantiate<Transform>(prefabUnit);
		tr.SetParent(trBackground, false);
		// New units go first among their siblings, so they draw behind the earlier ones.
		tr.SetAsFirstSibling();

		var action = tr.GetComponent<ShipActionListUnit>();
		action.Init(idx, type);

		var	list_idx = unit_list.Count;

		action.RectTr.anchoredPosition = new Vector2(list_idx * 40f, -list_idx * 20f);

		var alpha = 1f - (list_idx * Alpha_Change);
		action.SetAlpha(alpha);

		// Listeners attach after Init, since the unit wires only the buttons Init left active.
		action.AddConfirmListener(OnCofirmUnit);
		action.AddCloseListener(OnCloseUnit);

		// Only the front unit accepts clicks, which is why confirm and close always act on index
		// 0.
		if(list_idx > 0)
			action.SetButtonInteractable(false);

		unit_list.Add(action);
	}

	void	Close()
	{
		SetVisible(false);
	}

	void	CloseUnit()
	{
		Destroy(unit_list[0].gameObject);
		unit_list.RemoveAt(0);
		
		if(unit_list.Count > 0)
		{
			unit_list[0].SetButtonInteractable(true);
			UpdateView();
		}
		else
			Close();
	}

	public	void	OnCofirmUnit()
	{
		// For a new ship order, status -2 opens the world map to deploy it and status -1 goes to
		// its destination port.
		if (unit_list [0].ActionType == ShipActionListUnit.ShipActionType.OrderDone) {
			var ship_idx = g.gl.UserShipArrayIndex [unit_list [0].ShipIdx];

			if (g.gl.UserShip [ship_idx].status == -2) {

				Transform worldmap = Instantiate (Resources.Load<Transform> ("Subview/Misc/WorldMapVC"));
				WorldMapVC worldmap_vc = worldmap.GetComponent<WorldMapVC> ();
				worldmap_vc.Init (WorldMapVC.MAP_MODE.DEPLOY_NEW_SHIP);

				worldmap_vc.SetSelectedShipIdx (g.gl.UserShipArrayIndex [unit_list [0].ShipIdx]);

			} else if (g.gl.UserShip [ship_idx].status == -1) {

				g.gl.PlayEffect (SFX.SHIP_PORT_SELECT);

				g.gl.SelectedPortIdx = g.gl.UserShip [ship_idx].port [1];
				g.game_mgr.GoPort ();
			}
		} else {
			// Other notices clear the current selection when a gm_mgr exists, then select the ship
			// and go to its destination port.
			if (g.gm_mgr != null) {
				g.gm_mgr.DeselectShip ();
			}
			
			g.gl.PlayEffect (SFX.SHIP_PORT_SELECT);

			g.gl.SelectedShipIdx = g.gl.UserShipArrayIndex [unit_list [0].ShipIdx];
			g.gl.SelectedPortIdx = g.gl.UserShip [g.gl.SelectedShipIdx].port [1];
			g.game_mgr.GoPort ();
		}
		
		CloseUnit();
		// The background hides even if units remain; SetVisible(true) shows it again.
		trBackground.gameObject.SetActive(false);
	}

	public	void	OnCloseUnit()
	{
		CloseUnit();
		g.game_timer.ResumeTimer(false);
	}
}
