/*
 * Shows the detail page of one long-term contract: its route, cargo, fare, yearly progress bars
 * and the player's ships that serve the route. Load sets the order of work. initData picks the
 * contract and registers this view globally. updateView then fills the widgets and builds
 * shipListByRoute and ship_num. Finally, the scroll view is built from that list, using GetOrder
 * to sort rows by ship idx. Rows call SelectShipUnit, which opens a ship detail window above this
 * one. OnClose clears the global alarm index and view reference.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LongTermContractDetailVC : MonoBehaviour
{
	public Text textTitle;
	public Image imageFromPort;
	public Text textFromPort;
	public Image imageToPort;
	public Text textToPort;
	public Text textDistance;
	public Image imageItem;
	public Text textItem;
	public Text textContractWeightText;
	public Text textContractFareText;
	public Text textContractPeriodText;
	public Text textExperienceText;
	public Text textContractWeight;
	public Text textContractShipmentInfo;
	public Text textContractFare;
	public Text textContractPeriod;
	public Text textExperience;
	public Slider sliderTime;
	public Image imageSliderTime;
	public Slider sliderShipmentWeight;
	public Image imageSliderShipmentWeight;
	public Slider sliderWeight;
	public Image imageSliderWeight;
	public Text textProcessTime;
	public Text textCompleteWeight;
	public Text textCurrentShipping, textNoneShip;
	public ScrollViewController scrollView;

	[HideInInspector]
	public int[] shipListByRoute = new int[Global.MaxUserShipNum];

	int array_idx;
	int ship_num;
	/// <summary>
	/// Indexed by the ship_type worked out from the item. Slot 0 is never set.
	/// </summary>
	float[] speed_by_ship_type = new float[5];

	public void Load()
	{
		gameObject.SetActive(true);
		initData();	 
		updateView();
		// The number 14 is passed as is. ship_num and the order must come from the updateView call
		// just above.
		scrollView.Init(this, 14, ship_num, GetOrder());
	}
	
	public void initData()
	{
		speed_by_ship_type[1] = 21;
		speed_by_ship_type[2] = 13;
		speed_by_ship_type[3] = 19;
		speed_by_ship_type[4] = 22;

		g.long_term_contract_detail_vc = this;

		// A contract opened from an alarm takes precedence over the list selection. OnClose sets
		// the alarm index back to -1.
		if (g.gl.LongTermContractIdxByAlarm == -1)
			array_idx = g.long_term_contract_list_vc.selectedContractIdx;
		else
			array_idx = g.gl.LongTermContractIdxByAlarm;
	}
	
	public void updateView()
	{ 
		textTitle.text = g.sub_lang.getString("long_term_contract_detail");
		imageFromPort.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserLongContract[array_idx].port_from].country_idx);
		textFromPort.text = g.gl.PortInfo[g.gl.UserLongContract[array_idx].port_from].name;
		imageToPort.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserLongContract[array_idx].port_to].country_idx);
		textToPort.text = g.gl.PortInfo[g.gl.UserLongContract[array_idx].port_to].name;

		imageItem.sprite = g.gl.ContractItem[g.gl.UserLongContract[array_idx].item];
		textItem.text = g.sub_lang.getString(string.Format("item_{0}", g.gl.UserLongContract[array_idx].item));

		// Items 0-29 give type 0, 30-59 give 1, 60-69 give 2, and from 70 one is added. Item 75,
		// for example, gives 2+1 = 3.
		int ship_type = g.gl.UserLongContract[array_idx].item / 30;
		if (g.gl.UserLongContract[array_idx].item >= 70) ship_type++;

		int port_from = g.gl.UserLongContract[array_idx].port_from;
		int port_to = g.gl.UserLongContract[array_idx].port_to;

		ship_num = 0;
		for (int i = 0; i < g.gl.User.ship_num; i++)
		{
			// Only ships with regular_operation 1 and a model type equal to ship_type are
			// considered.
			if (g.gl.UserShip[i].regular_operation != 1 || g.gl.ShipInfo[g.gl.UserShip[i].model].type != ship_type)
				continue;

			bool available = false;

			// Cargo that needs radiation blocking or refrigeration only matches ships with that
			// upgrade; any other item matches every ship.
			if (Function.IsBlockingRadiationItem(g.gl.UserLongContract[array_idx].item))
			{
				if (g.gl.UserShip[i].IsBlockingRadiationUpgraded()) available = true;
			}
			else if (Function.IsRefrigerationItem(g.gl.UserLongContract[array_idx].item))
			{
				if (g.gl.UserShip[i].IsRefrigerationUpgraded()) available = true;
			}
			else
				available = true;

			if (!available)
				continue;

			int[] port = g.gl.UserShip[i].port;
			bool onRoute;

			// Slots 2-4 of port hold the ship's regular ports. A negative port[4] means a two-port
			// loop, which matches the contract in either direction. Otherwise the loop is 2→3→4→2,
			// and the contract must equal one of those three legs.
			if (port[4] < 0)
				onRoute = (port[2] == port_from && port[3] == port_to) || (port[3] == port_from && port[2] == port_to);
			else
				onRoute = (port[2] == port_from && port[3] == port_to) || (port[3] == port_from && port[4] == port_to) || (port[4] == port_from && port[2] == port_to);

			if (onRoute)
			{
				shipListByRoute[ship_num] = i;
				ship_num++;
			}
		}

		if (ship_num > 0)
		{
			textNoneShip.text = string.Empty;
			textNoneShip.gameObject.SetActive(false);
		}
		else
		{
			textNoneShip.text = g.sub_lang.getString("none_ship");
			textNoneShip.gameObject.SetActive(true);
		}
		
		textContractWeightText.text = g.sub_lang.getString("contract_weight_year");
		textContractFareText.text = g.sub_lang.getString("contract_fare_year");
		textContractPeriodText.text = g.sub_lang.getString("contract_period_year");
		textExperienceText.text = g.sub_lang.getString("exp");

		textExperience.text = string.Format("{0}", Currency.currency(g.gl.UserLongContract[array_idx].earn_experience));
		textContractWeight.text = string.Format("{0} ton / {1}", Currency.currency(g.gl.UserLongContract[array_idx].weight_year), g.sub_lang.getString("year"));

		float distance;

		// RouteDistance is read with the lower port index first, whichever way the contract runs.
		if (g.gl.UserLongContract[array_idx].port_to > g.gl.UserLongContract[array_idx].port_from)
			distance = g.gl.RouteDistance[g.gl.UserLongContract[array_idx].port_from, g.gl.UserLongContract[array_idx].port_to];
		else
			distance = g.gl.RouteDistance[g.gl.UserLongContract[array_idx].port_to, g.gl.UserLongContract[array_idx].port_from];

		textDistance.text = string.Format("{0} nm", Currency.currency((int)distance));

		// Days per round trip: twice the distance over the type's speed gives hours, then divided
		// by 24 and padded by 10%. For 2400 nm at 20 kn, that is 240 h, or 10 days, which becomes
		// 11 days. That gives floor(365/11) = 33 sailings.
		float shipping_per_year = (distance * 2 / speed_by_ship_type[ship_type]) / 24 * 1.1f;
		int sail_cnt = (int)Mathf.Floor(365 / shipping_per_year);
		int expected_weight = (int)((float)g.gl.UserLongContract[array_idx].weight_year / (float)sail_cnt);
		// Rounds up to the next hundred, and also moves an exact hundred up by one step: 3030
		// becomes 3100, and 3000 becomes 3100.
		expected_weight = ((expected_weight + 100) / 100) * 100;
		textContractShipmentInfo.text = string.Format("{0} ton x {1} {2}", Currency.currency(expected_weight), sail_cnt, g.sub_lang.getString("sail_count"));

		textContractFare.text = string.Format("{0} / {1}", Currency.currencyS(g.gl.UserLongContract[array_idx].fare_year), g.sub_lang.getString("year"));
		textContractPeriod.text = string.Format("{0} / {1} {2}", g.gl.UserLongContract[array_idx].current_period, g.gl.UserLongContract[array_idx].period, g.sub_lang.getString("year"));
		
		int time;
		float dayInterval, weightInterval;
		
		// While status is 0, time is counted from the contract time and both weight bars stay
		// empty.
		if (g.gl.UserLongContract[array_idx].status == 0)
		{
			time = g.gl.UserLongContract[array_idx].contract_time;
			dayInterval = DateFunc.getDayInterval(time, g.gl.CurrentTime);
			weightInterval = dayInterval / 365;
			imageSliderTime.color = new Color(1, 0.1921569f, 0.1921569f, 0.6f);
			sliderShipmentWeight.value = 0;
			sliderWeight.value = 0;
			textCompleteWeight.text = " - ";
			textCurrentShipping.text = string.Empty;
		}
		else
		{
			if (g.gl.UserLongContract[array_idx].current_period > 1)
				time = DateFunc.getDateSince(g.gl.UserLongContract[array_idx].start_time, 365 * (g.gl.UserLongContract[array_idx].current_period - 1));
			else
				time = g.gl.UserLongContract[array_idx].start_time;
			
			dayInterval = DateFunc.getDayInterval(time, g.gl.CurrentTime);
			weightInterval = dayInterval / 365;
			imageSliderTime.color = new Color(0.3294118f, 0.6823529f, 1, 0.6f);
			sliderShipmentWeight.value = (float)g.gl.UserLongContract[array_idx].shipment_weight / (float)g.gl.UserLongContract[array_idx].weight_year;
			sliderWeight.value = (float)g.gl.UserLongContract[array_idx].complete_weight / (float)g.gl.UserLongContract[array_idx].weight_year;
			
			// Uses two decimals just below 100%, so that a share such as 99.95% does not print as
			// 100.0%.
			if (sliderWeight.value > 0.999f && sliderWeight.value < 1.0f)
				textCompleteWeight.text = string.Format("{0} ton ({1:f2}%)", Currency.currency(g.gl.UserLongContract[array_idx].complete_weight), sliderWeight.value * 100);
			else
				textCompleteWeight.text = string.Format("{0} ton ({1:f1}%)", Currency.currency(g.gl.UserLongContract[array_idx].complete_weight), sliderWeight.value * 100);
		}
		
		sliderTime.value = weightInterval;

		// Once the delivered share reaches 1, both weight bars turn green and no in-transit text
		// is shown.
		if (sliderWeight.value >= 1.0f)
		{
			textCurrentShipping.text = string.Empty;
			imageSliderShipmentWeight.color = new Color(0.1960784f, 1 , 0, 0.3f);
			imageSliderWeight.color = new Color(0.6666667f, 1, 0.6666667f);
		}
		else
		{
			// The same rule applies to very small in-transit shares, so they don't show as 0.0%. A
			// contract waiting to start keeps the blank line set above.
			if (g.gl.UserLongContract[array_idx].status == 0)
				textCurrentShipping.text = string.Empty;
			else if ((sliderShipmentWeight.value - sliderWeight.value) > 0 && (sliderShipmentWeight.value - sliderWeight.value) < 0.001f)
				textCurrentShipping.text = string.Format("{0} ton ({1:f2}%)", Currency.currency(g.gl.UserLongContract[array_idx].shipment_weight - g.gl.UserLongContract[array_idx].complete_weight), (sliderShipmentWeight.value - sliderWeight.value) * 100);
			else
				textCurrentShipping.text = string.Format("{0} ton ({1:f1}%)", Currency.currency(g.gl.UserLongContract[array_idx].shipment_weight - g.gl.UserLongContract[array_idx].complete_weight), (sliderShipmentWeight.value - sliderWeight.value) * 100);

			// When more of the year has passed than weight has been delivered, the weight bar uses
			// the red-orange colour, otherwise green. Either way, a shipment bar that is full
			// switches to cyan.
			if (sliderTime.value > sliderWeight.value)
			{
				imageSliderWeight.color = new Color(1, 0.1960784f, 0);
				
				if (sliderShipmentWeight.value >= 1.0f)
				{
					imageSliderShipmentWeight.color = new Color(0, 1, 1, 0.3f);
					textCurrentShipping.color = new Color(0, 1, 1, 1);
				}
				else
				{
					imageSliderShipmentWeight.color = new Color(1, 0.1960784f, 0, 0.3f);
					textCurrentShipping.color = new Color(1, 0.1960784f, 0, 1);
				}
			}
			else
			{
				imageSliderWeight.color = new Color(0.1960784f, 0.8235294f, 0);
				
				if (sliderShipmentWeight.value >= 1.0f)
				{
					imageSliderShipmentWeight.color = new Color(0, 1, 1, 0.3f);
					textCurrentShipping.color = new Color(0, 1, 1, 1);
				}
				else
				{
					imageSliderShipmentWeight.color = new Color(0.1960784f, 0.8235294f, 0, 0.3f);
					textCurrentShipping.color = new Color(0.1960784f, 0.8235294f, 0, 1);
				}
			}
		}

		if (g.gl.UserLongContract[array_idx].status == 0)
		{
			textProcessTime.text = g.sub_lang.getString("long_term_contract_wait");
		}
		else if (g.gl.UserLongContract[array_idx].status == 1)
		{
			textProcessTime.text = string.Format("{0} {1} ({2:f1}%)", (int)dayInterval, g.sub_lang.getString("day"), weightInterval * 100);
		}
		else if (g.gl.UserLongContract[array_idx].status == 2)
		{
			textProcessTime.text = g.sub_lang.getString("long_term_contract_complete");
		}
		else
		{
			// For any status other than 0, 1 or 2, the failure text depends on current_period: 0
			// picks the not-started message, and any other value picks the not-completed one.
			if (g.gl.UserLongContract[array_idx].current_period == 0)
				textProcessTime.text = g.sub_lang.getString("long_term_contract_fail_non_start");
			else
				textProcessTime.text = g.sub_lang.getString("long_term_contract_fail_non_complete");
		}
	}

	/// <summary>
	/// Gives each listed ship its rank by UserShip idx, where 0 is the smallest. Each pair adds one
	/// to the ship with the larger idx, and a tie counts against the later entry. Ids [7,3,5] give
	/// [2,0,1].
	/// </summary>
	int[] GetOrder()
	{
		int[] order = new int[ship_num];
		int icount = ship_num;
		
		for (int i = 0; i < order.Length; i++) {
			order[i] = 0;
		}
		
		for (int i = 0; i < icount - 1; i++)
		{
			for (int j = i + 1; j < icount; j++)
			{
				if (g.gl.UserShip[shipListByRoute[i]].idx > g.gl.UserShip[shipListByRoute[j]].idx) order[i]++;
				else order[j]++;
			}
		}
		
		return order;
	}
	
	public void SelectShipUnit(int ship_array_idx)
	{
		// The chosen ship is stored globally, and the ship detail window opened below reads it.
		g.gl.SelectedShipIdxInLongTermContractDetail = ship_array_idx;

        // The global ship selection is forced only when no port view exists and the game-main
        // manager does.
        if (g.port_vc == null && g.gm_mgr != null)
            g.gm_mgr.ForceToSelectShip(g.gl.SelectedShipIdxInLongTermContractDetail);

        g.gl.PlayEffect(SFX.OPEN_WINDOW);
		GameObject view = Instantiate(Resources.Load<GameObject>("Subview/GameMain/ShipDetail1VC"));
		// Sorts the new window one canvas layer above this view, so it draws on top.
		view.GetComponent<Canvas>().sortingOrder = GetComponent<Canvas>().sortingOrder + 1;
		ShipDetail1VC vc = view.GetComponent<ShipDetail1VC>();
		vc.Load();
	}

	// Button Event -------------------------------------------------------

	public void OnClose()
	{
		g.gl.LongTermContractIdxByAlarm = -1;
		// Clears the global reference that the row units use to reach shipListByRoute.
		g.long_term_contract_detail_vc = null;

		Destroy(gameObject);
	}

	public void OnHelp()
	{
		g.gl.HelpIdx = 3;
		g.game_mgr.LoadHelpVC(-1);
	}
}
