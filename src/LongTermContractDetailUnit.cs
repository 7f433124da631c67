/*
 * Shows one ship row in the scroll list of a contract detail view. Each row reads the ship list
 * that LongTermContractDetailVC has built, and reports a click back to that controller by ship
 * index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LongTermContractDetailUnit : ScrollViewUnit {
	
	public Image imageBackground, imageStatus;
	public Text textShipName, textCurrentWeight, textDWT;
	public Text textLife, textSpeed;
    public Button buttonUnit;

    public Sprite[] spriteStatus, spriteBackground;

	/// <summary>
	/// Index into g.gl.UserShip, taken from the detail view's shipListByRoute, not the row's list
	/// position.
	/// </summary>
	int ship_array_idx;

	public override void UpdateUnit(int _main_idx)
	{
		main_idx = _main_idx;
		ship_array_idx = g.long_term_contract_detail_vc.shipListByRoute[main_idx];
		int status = g.gl.UserShip[ship_array_idx].status;

		// Converts the raw ship status into an index into spriteStatus. Here -2 maps to 3, and
		// both -1 and 3 map to 0. Status 5 maps to 2 only for a HIDDEN_FEE event, otherwise to 4.
		// Any other value is used unchanged as the index.
		if (g.gl.UserShip[ship_array_idx].status == -2) status = 3;
		else if (g.gl.UserShip[ship_array_idx].status == -1) status = 0;
		else if (g.gl.UserShip[ship_array_idx].status == 3) status = 0;
		else if (g.gl.UserShip[ship_array_idx].status == 4) status = 4;
		else if (g.gl.UserShip[ship_array_idx].status == 5)
		{
			if (g.gl.UserShip[ship_array_idx].event_type == (int)SHIP_EVENT_TYPE.HIDDEN_FEE) status = 2;
			else status = 4;
		}

        imageStatus.sprite = spriteStatus[status];
		textShipName.text = string.Format("{0}", g.gl.UserShip[ship_array_idx].name);

        textCurrentWeight.text = string.Format("{0}", Currency.currency(g.gl.UserShip[ship_array_idx].loads));
        // Puts the "/ DWT" label 4 units after the load text's preferred width, so the two read as
        // one line.
        textDWT.rectTransform.anchoredPosition = new Vector2(textCurrentWeight.preferredWidth + 4, 0);
        textDWT.text = string.Format("/ {0}t", Currency.currency(g.gl.UserShip[ship_array_idx].dwt));

        textLife.text = string.Format("{0:f1}", g.gl.UserShip[ship_array_idx].lifetime);
		// The displayed speed is the ship's regular speed times the multiplier for its speed
		// level.
		textSpeed.text = string.Format("{0:f1} kn", g.gl.UserShip[ship_array_idx].regular_speed * g.gl.ShipSpeedLevel[g.gl.UserShip[ship_array_idx].speed]);
	}

	// Button -------------------------------------------------------
	
	public void OnSelectUnit()
	{
		((LongTermContractDetailVC)unit_controller).SelectShipUnit(ship_array_idx);
	}

	/// <summary>
	/// Swaps the row background between the unselected sprite (slot 0) and the selected sprite
	/// (slot 1).
	/// </summary>
	public override void Selected(bool selected)
	{
		base.Selected(selected);

		if (selected)
			imageBackground.sprite = spriteBackground[1];
		else
			imageBackground.sprite = spriteBackground[0];
	}
}
