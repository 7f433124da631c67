/*
 * Shows a detail panel for one of the user's ships and lets the player rename it, toggle port
 * stops and change its speed. Load registers the panel in g.ship_detail1_vc and runs InitView
 * once, which lays out the parts that stay fixed while the panel is open (name, type, route ports,
 * contract slots, upgrade slots, speed). It then runs UpdateView, which fills in the values that
 * change over time; UpdateView runs again after each successful server reply. InitView fixes
 * selected_ship_idx and may temporarily overwrite g.gl.SelectedShipIdx, which OnClose or OnDestroy
 * put back. Stop and speed changes go out through RequestToServer and are written into
 * g.gl.UserShip only in ResponseFromServer, and only when the reply reports success.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Uses RequestToServer, ShowMessageBox and ShowNetworkErrorMessage, and overrides
/// ResponseFromServer, all from its NetworkObject base.
/// </summary>
public class ShipDetail1VC : NetworkObject {

	public Text textName;
	public Text textOperationType;
	public Text textStopNextPort;
	public Text textStopEveryPort;
	public Text textMaintenance;
	public Text textFuel;
	public Text textWeight;
	public Text textLifetime;
	public Text textShipValue;
	public Text textUpgradeTitle;
	public Text textSpeedTitle;
	public Text textSpeed;
	public Text textRemainingDay;
	public Text textDistance;
    /// <summary>
    /// Entries 0 and 1 show the current leg: port[0] to port[1] when on route, otherwise only
    /// port[1] in entry 0.
    /// </summary>
    public Text[] textPortName;
    /// <summary>
    /// Up to three route ports, taken from port[2], port[3] and port[4].
    /// </summary>
    public Text[] textRegularPortName;
	public Image imageType;
	public Image imageOperation;
	public Image imageStatus;
	public Image imageShipWarning;
	public Image imageStopNextPortCheck;
	public Image imageStopEveryPortCheck;
    public Image imageRegularPortLine0;
    public Image imageRegularPortLine1;
    public Image[] imageNationalFlag;
    public Image[] imageRegularNationalFlag;
    public Image[] imageUpgradeBg;
    public Image[] imageUpgradeIcon;
	public Button buttonChangeShipName;
	public Button buttonStopNextPort;
	public Button buttonStopEveryPort;
    public Sprite spriteArrow;
	/// <summary>
	/// Indexed by ship type after InitView shifts types 3 and above down by one.
	/// </summary>
	public Sprite[] spriteShipType;
	public Sprite[] spriteOperation;
	/// <summary>
	/// Indexed by one decimal digit of the packed upgrade value, so it needs an entry for every
	/// digit that can occur.
	/// </summary>
	public Sprite[] spriteUpgradeIconBg;
	/// <summary>
	/// Indexed by the status-derived value computed in UpdateView.
	/// </summary>
	public Sprite[] spriteStatus;
	public Slider sliderSpeed;
	public RectTransform rectTrOperationFrame;
    public RectTransform rectTrRegularPortFrame;
	public RectTransform rectTrContractFrame;
	public RectTransform rectTrMaintenanceMask;
	public RectTransform rectTrFuelMask;
	public RectTransform rectTrWeightMask;
	public RectTransform rectTrLifetimeMask;
	/// <summary>
	/// Must hold at least Global.MaxShortContractNumInShip entries, one per ship contract slot.
	/// </summary>
	public ContractItemPointer[] contract_item_pointers;
    public GameObject regular_operation_group;
	public LongTermContractListUnit long_term_contract_list_unit;

    /// <summary>
    /// The Image on each contract pointer, cached in InitView and flashed by OnShowContract.
    /// </summary>
    Image[] image_contract_item_bg;
	/// <summary>
	/// Full gauge width, read from the maintenance mask in InitView before any mask is resized;
	/// UpdateView scales all four gauges by it, so InitView must run first.
	/// </summary>
	float gauge_width;
	int selected_ship_idx;
	/// <summary>
	/// Value sent by the last stop request: 0 clears, the current time sets next-port stop, -1 sets
	/// every-port stop. ResponseFromServer reads it to decide which flag to set.
	/// </summary>
	int port_stop;
	/// <summary>
	/// -1 means g.gl.SelectedShipIdx was not overridden; any other value is the index to restore on
	/// close.
	/// </summary>
	int temp_selected_ship_idx = -1;

	/// <summary>
	/// The order matters: InitView sets selected_ship_idx and gauge_width, and UpdateView depends
	/// on both.
	/// </summary>
	public void Load() {
		gameObject.SetActive (true);
		g.ship_detail1_vc = this;

		InitView ();
		UpdateView ();
	}

	/// <summary>
	/// Restores the overridden selection when the panel is destroyed without OnClose, which already
	/// resets the field to -1.
	/// </summary>
	void OnDestroy() {
		g.ship_detail1_vc = null;
		if (temp_selected_ship_idx != -1) {
			g.gl.SelectedShipIdx = temp_selected_ship_idx;
		}
	}

	void InitView() {
		// The ship from the long-term contract detail is shown only when that index is set and
		// g.port_vc exists; otherwise the current selection is used.
		if (g.gl.SelectedShipIdxInLongTermContractDetail == -1) {
			selected_ship_idx = g.gl.SelectedShipIdx;
		} else if (g.port_vc == null) {
			selected_ship_idx = g.gl.SelectedShipIdx;
		} else {
			// Temporary
			temp_selected_ship_idx = g.gl.SelectedShipIdx;
			// g.gl.SelectedShipIdx stays overwritten until OnClose, or OnDestroy when the view
			// goes any other way.
			g.gl.SelectedShipIdx = g.gl.SelectedShipIdxInLongTermContractDetail;
			selected_ship_idx = g.gl.SelectedShipIdx;
		}

		// 0 is treated as unregular operation throughout; any other value takes the regular
		// branches.
		int operation_type = g.gl.UserShip[selected_ship_idx].regular_operation;

		if (g.gl.UserShip [selected_ship_idx].regular_operation == 0) {
			textOperationType.text = g.sub_lang.getString ("unregular_operation");
		} else {
			textOperationType.text = g.sub_lang.getString ("regular_operation");
		}
		textStopNextPort.text = g.sub_lang.getString ("stop_next_port");
		textStopEveryPort.text = g.sub_lang.getString ("stop_every_port");
		textUpgradeTitle.text = g.sub_lang.getString ("upgrade");
		textSpeedTitle.text = g.sub_lang.getString ("ship_speed");

		textName.text = g.gl.UserShip [selected_ship_idx].name;

		int ship_type = g.gl.ShipInfo [g.gl.UserShip[selected_ship_idx].model].type;
		
		// Types 2 and 3 both map to sprite 2, and type 4 maps to sprite 3.
		if (ship_type >= 3)
			ship_type--;
		
		imageType.sprite = spriteShipType [ship_type];
		imageOperation.sprite = spriteOperation [g.gl.UserShip [selected_ship_idx].regular_operation];
		if (g.gl.UserShip[selected_ship_idx].regular_operation == 0) {
			// unregular
			textPortName [0].text = g.gl.PortInfo [g.gl.UserShip[selected_ship_idx].port [1]].name;
            textPortName[1].gameObject.SetActive(false);
			imageNationalFlag [0].sprite = g.gl.GetNationalFlagSprite (g.gl.PortInfo [g.gl.UserShip[selected_ship_idx].port [1]].country_idx);
            imageNationalFlag[1].gameObject.SetActive(false);

			rectTrOperationFrame.anchoredPosition = new Vector2 (0.0f, 242.0f);
			rectTrContractFrame.anchoredPosition = new Vector2 (0.0f, 98.0f);
            rectTrRegularPortFrame.gameObject.SetActive(false);
            regular_operation_group.SetActive(false);
		} else {
            // A negative port[4] means the route has no third port.
            if (g.gl.UserShip[selected_ship_idx].port[4] >= 0)
            { // 3 or 4 point regular operation
                int i;
                for (i = 0; i < 3; i++)
                {
                    textRegularPortName[i].text = g.gl.PortInfo[g.gl.UserShip[selected_ship_idx].port[i + 2]].name;
                    imageRegularNationalFlag[i].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserShip[selected_ship_idx].port[i + 2]].country_idx);
                }
                imageRegularPortLine0.sprite = spriteArrow;
                imageRegularPortLine0.rectTransform.sizeDelta = new Vector2(32.0f, 32.0f);
                // The first connector is replaced by an arrow turned 270 degrees.
                imageRegularPortLine0.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 270.0f);
            }
            else
            {   // 2 point regular operation
                int i;
                for (i = 0; i < 2; i++)
                {
                    textRegularPortName[i].text = g.gl.PortInfo[g.gl.UserShip[selected_ship_idx].port[i + 2]].name;
                    imageRegularNationalFlag[i].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserShip[selected_ship_idx].port[i + 2]].country_idx);
                }

                // The third port slot and its connector are hidden for a two-port route.
                textRegularPortName[2].gameObject.SetActive(false);
                imageRegularNationalFlag[2].gameObject.SetActive(false);
                imageRegularPortLine1.gameObject.SetActive(false);

                // This shifts the frame left to centre the shorter two-port route.
                Vector2 frame_pos = rectTrRegularPortFrame.anchoredPosition;
                frame_pos.x = -203.8f;
                rectTrRegularPortFrame.anchoredPosition = frame_pos;
            }
		}

		image_contract_item_bg = new Image[contract_item_pointers.Length];
		for (int i = 0; i < contract_item_pointers.Length; i++) {
			image_contract_item_bg [i] = contract_item_pointers [i].GetComponent<Image> ();
		}

		// item
		for (int i = 0; i < Global.MaxShortContractNumInShip; i++) {
			if (g.gl.UserShip [selected_ship_idx].contract_item [i] <= 0) {
				contract_item_pointers [i].gameObject.SetActive (false);
			} else {
				int item_idx = g.gl.UserShip [selected_ship_idx].contract_item [i];
				contract_item_pointers [i].imageContractItem.sprite = g.gl.ContractItemSmall [item_idx];
				contract_item_pointers [i].textContractItem.text = g.sub_lang.getString (string.Format ("item_{0}", item_idx));

				bool warning_active = false;

				if (operation_type == 0) {
					int destination = g.gl.UserShip [selected_ship_idx].contract_port_to [i];

					contract_item_pointers [i].imageContractItemNationalFlag.sprite = g.gl.GetNationalFlagSprite (g.gl.PortInfo[destination].country_idx);
					contract_item_pointers [i].textContractDestination.text = g.gl.PortInfo [destination].name;
					contract_item_pointers [i].textContractFareOrRemainMonth.text = Currency.currencyLS (g.gl.UserShip [selected_ship_idx].contract_fare [i]);

					// A positive deadline earlier than arrival_time means the ship would arrive
					// late, so the warning icon is shown. For a deadline of 0 the rate text is
					// cleared; UpdateView fills remaining days for positive deadlines.
					if (g.gl.UserShip[selected_ship_idx].contract_deadline[i] > 0) {
						if (g.gl.UserShip [selected_ship_idx].contract_deadline [i] < g.gl.UserShip [selected_ship_idx].arrival_time) {
							warning_active = true;
						}
					} else {
						contract_item_pointers [i].textContractTransportRate.text = string.Empty;
					}

				} else {
					// Regular contracts show no destination flag or transport rate.
					contract_item_pointers [i].imageContractItemNationalFlag.gameObject.SetActive (false);
					contract_item_pointers [i].textContractTransportRate.gameObject.SetActive (false);
				}

				contract_item_pointers [i].imageContractWarning.gameObject.SetActive (warning_active);
			}
		}

		if (operation_type == 0) {
			buttonStopNextPort.gameObject.SetActive (false);
			buttonStopEveryPort.gameObject.SetActive (false);
		} else {
			buttonStopNextPort.gameObject.SetActive (true);
			buttonStopEveryPort.gameObject.SetActive (true);
			// 정기 이용 선박은 4,5번 contract 항목이 없다. ( 사실 0번 항목이 없음 )
			for (int i = Global.MaxLongContractNumInShip; i < Global.MaxShortContractNumInShip; i++) {
				contract_item_pointers [i].gameObject.SetActive (false);
			}
		}


		gauge_width = rectTrMaintenanceMask.sizeDelta.x;

		// Weight
		float x = (float)g.gl.UserShip [selected_ship_idx].loads / (float)g.gl.UserShip [selected_ship_idx].dwt * gauge_width;
		rectTrWeightMask.sizeDelta = new Vector2 (x, rectTrWeightMask.sizeDelta.y);
		textWeight.text = string.Format ("<color=#55DB55>{0}</color> / {1} t", Currency.currency (g.gl.UserShip [selected_ship_idx].loads),
			Currency.currency (g.gl.UserShip [selected_ship_idx].dwt));

		// Upgrade Slots
		int upgrade = g.gl.UserShip [selected_ship_idx].upgrade;
		// The upgrade value packs one decimal digit per slot, lowest digit first. For example
		// 30210 gives slots [0,1,2,0,3].
		int[] upgrades = new int[5];

		for (int i = 0; i < 5; i++) {
			upgrades [i] = upgrade % 10;
			upgrade /= 10;

			imageUpgradeBg [i].sprite = spriteUpgradeIconBg [upgrades [i]];

			// A digit of 0 dims the icon to 60% alpha. This block never makes the icon opaque
			// again.
			if (upgrades [i] == 0) {
				imageUpgradeIcon [i].color = new Color (1.0f, 1.0f, 1.0f, 0.6f);
			}
		}


		// hide wrong locker
		if (g.gl.ShipInfo [g.gl.UserShip [selected_ship_idx].model].type == 0) {
			// passenger
			imageUpgradeBg [4].rectTransform.anchoredPosition = imageUpgradeBg [3].rectTransform.anchoredPosition;
			imageUpgradeBg [3].gameObject.SetActive (false);
		} else if (g.gl.ShipInfo [g.gl.UserShip [selected_ship_idx].model].type == 1) {
			// cargo
			imageUpgradeBg [4].gameObject.SetActive (false);
		} else {
			imageUpgradeBg [3].gameObject.SetActive (false);
			imageUpgradeBg [4].gameObject.SetActive (false);
		}

		// Ship Speed
		textSpeed.text = string.Format ("{0:0.0} kn", g.gl.UserShip [selected_ship_idx].regular_speed * g.gl.ShipSpeedLevel [g.gl.UserShip [selected_ship_idx].speed]);
		sliderSpeed.value = g.gl.UserShip [selected_ship_idx].speed;

		// Hides the container of the contract popup until OnShowContract opens it.
		long_term_contract_list_unit.transform.parent.gameObject.SetActive (false);

		if (g.gl.IsGameEnd == true) {
            // Renaming is blocked once the game has ended.
            SetGui.SetButtonDisable(buttonChangeShipName);
		}

	}

	/// <summary>
	/// Refreshes the values that change over time. Load calls it after InitView, and
	/// ResponseFromServer calls it again after each successful reply.
	/// </summary>
	public void UpdateView() {

		int operation_type = g.gl.UserShip [selected_ship_idx].regular_operation;

		if (operation_type == 0) {
			for (int i = 0; i < Global.MaxShortContractNumInShip; i++) {
				// Stops at the first empty slot, so any filled slot after a gap keeps its old
				// text.
				if (g.gl.UserShip [selected_ship_idx].contract_item [i] <= 0)
					break;
				if (g.gl.UserShip [selected_ship_idx].contract_deadline [i] > 0) {
					float day_interval=0.0f;
					// Once the deadline has passed, day_interval stays 0 and the slot shows "0.0
					// days".
					if (g.gl.CurrentTime < g.gl.UserShip [selected_ship_idx].contract_deadline [i]) {
						day_interval = DateFunc.getDayInterval (g.gl.CurrentTime, g.gl.UserShip [selected_ship_idx].contract_deadline [i]);
					} 
					contract_item_pointers [i].textContractTransportRate.text = string.Format ("{0:0.0} days", day_interval);
				}
			}
			buttonStopNextPort.gameObject.SetActive (false);
			buttonStopEveryPort.gameObject.SetActive (false);
		} else {
			// Regular slots are shown again and refilled on every call because contracts may have
			// changed. The destination field shows the contract weight in tons instead of a port.
			for (int i = 0; i < Global.MaxShortContractNumInShip; i++) {
				if (g.gl.UserShip [selected_ship_idx].contract_item [i] <= 0) {
					contract_item_pointers [i].gameObject.SetActive (false);
					continue;
				} else {
					contract_item_pointers [i].gameObject.SetActive (true);
					int item_idx = g.gl.UserShip [selected_ship_idx].contract_item [i];
					contract_item_pointers [i].imageContractItem.sprite = g.gl.ContractItemSmall [item_idx];
					contract_item_pointers [i].textContractItem.text = g.sub_lang.getString (string.Format ("item_{0}", item_idx));
					contract_item_pointers [i].textContractDestination.text = string.Format ("{0} ton", Currency.currency (g.gl.UserShip [selected_ship_idx].contract_weight [i]));
					contract_item_pointers [i].textContractFareOrRemainMonth.text = Currency.currencyLS (g.gl.UserShip [selected_ship_idx].contract_fare [i]);
				}
			}

			buttonStopNextPort.gameObject.SetActive (true);
			buttonStopEveryPort.gameObject.SetActive (true);

			// Weight
			float weight_x = (float)g.gl.UserShip [selected_ship_idx].loads / (float)g.gl.UserShip [selected_ship_idx].dwt * gauge_width;
			rectTrWeightMask.sizeDelta = new Vector2 (weight_x, rectTrWeightMask.sizeDelta.y);
			textWeight.text = string.Format ("<color=#55DB55>{0}</color> / {1} t", Currency.currency(g.gl.UserShip [selected_ship_idx].loads),
				Currency.currency(g.gl.UserShip [selected_ship_idx].dwt));

            // On route, both ends of the current leg are shown; otherwise only port[1] is shown
            // and the regular group is hidden.
            if(g.gl.UserShip[selected_ship_idx].IsOnRoute()) {
                regular_operation_group.SetActive(true);
                textPortName[1].gameObject.SetActive(true);
                imageNationalFlag[1].gameObject.SetActive(true);

                for (int i = 0; i < 2; i++)
                {
                    textPortName[i].text = g.gl.PortInfo[g.gl.UserShip[selected_ship_idx].port[i]].name;
                    imageNationalFlag[i].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserShip[selected_ship_idx].port[i]].country_idx);
                }
            } else
            {
                regular_operation_group.SetActive(false);
                textPortName[1].gameObject.SetActive(false);
                imageNationalFlag[1].gameObject.SetActive(false);
                textPortName[0].text = g.gl.PortInfo[g.gl.UserShip[selected_ship_idx].port[1]].name;
                imageNationalFlag[0].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserShip[selected_ship_idx].port[1]].country_idx);
            }

			// The status is used directly as the sprite index, except status 5, which becomes 2
			// for a HIDDEN_FEE event and 4 otherwise. So index 5 is never used.
			int sprite_status = g.gl.UserShip [selected_ship_idx].status;
			
			if (g.gl.UserShip [selected_ship_idx].status == 4) {
				sprite_status = 4;
			} else if (g.gl.UserShip [selected_ship_idx].status == 5) {
				if (g.gl.UserShip [selected_ship_idx].event_type == (int)SHIP_EVENT_TYPE.HIDDEN_FEE) {
					sprite_status = 2;
				} else {
					sprite_status = 4;
				}
			}
			imageStatus.sprite = spriteStatus [sprite_status];
		}

		// Ship Value
		textShipValue.text = Currency.currencyS(g.gl.UserShip [selected_ship_idx].value);

		// The warning appears when maintenance is at most 60 or lifetime is at most 10.
		if (g.gl.UserShip [selected_ship_idx].maintenance <= 60.0f || g.gl.UserShip [selected_ship_idx].lifetime <= 10.0f) {
			imageShipWarning.gameObject.SetActive (true);
		} else {
			imageShipWarning.gameObject.SetActive (false);
		}

		// Maintenance
		float x = g.gl.UserShip [selected_ship_idx].maintenance * 0.01f * gauge_width;
		rectTrMaintenanceMask.sizeDelta = new Vector2 (x, rectTrMaintenanceMask.sizeDelta.y);
		textMaintenance.text = string.Format ("{0:0.0}", g.gl.UserShip [selected_ship_idx].maintenance);

		// Fuel
		x = g.gl.UserShip [selected_ship_idx].fuel_level / g.gl.ShipInfo [g.gl.UserShip [selected_ship_idx].model].fuel_tank * gauge_width;
		rectTrFuelMask.sizeDelta = new Vector2 (x, rectTrFuelMask.sizeDelta.y);
		textFuel.text = string.Format ("{0} / {1} t", Currency.currency((int)g.gl.UserShip [selected_ship_idx].fuel_level),
			Currency.currency(g.gl.ShipInfo [g.gl.UserShip [selected_ship_idx].model].fuel_tank));

		// Lifetime
		x = g.gl.UserShip [selected_ship_idx].lifetime * 0.01f * gauge_width;
		rectTrLifetimeMask.sizeDelta = new Vector2 (x, rectTrLifetimeMask.sizeDelta.y);
		textLifetime.text = string.Format ("{0:0.0}", g.gl.UserShip [selected_ship_idx].lifetime);

		if (g.gl.UserShip [selected_ship_idx].IsOnRoute ()) {
			if (g.gl.CurrentTime < g.gl.UserShip [selected_ship_idx].arrival_time)
				textRemainingDay.text = string.Format ("{0:0.0} days", DateFunc.getDayInterval (g.gl.CurrentTime, g.gl.UserShip [selected_ship_idx].arrival_time));
			else
				textRemainingDay.text = "0 days";
			
			// Shows the full distance of the current leg from RouteDistance, not the distance
			// still to go.
			textDistance.text = string.Format ("{0} nm", Currency.currency((int)g.gl.RouteDistance[ g.gl.UserShip[selected_ship_idx].port[0], 
				                                                                                    g.gl.UserShip[selected_ship_idx].port[1]]));
		} else {
			textRemainingDay.text = string.Empty;
			textDistance.text = string.Empty;
		}

		// The check marks change only while their buttons are visible, which is only for regular
		// ships.
		if (buttonStopNextPort.gameObject.activeSelf) {
			bool is_stop = g.gl.UserShip [selected_ship_idx].next_port_stop_time > 0;
			imageStopNextPortCheck.gameObject.SetActive (is_stop);
		}

		if (buttonStopEveryPort.gameObject.activeSelf) {
			bool is_stop = g.gl.UserShip [selected_ship_idx].every_port_stop > 0;
			imageStopEveryPortCheck.gameObject.SetActive (is_stop);
		}

		// The slider is locked for an unregular ship with status 1 that
		// Function.IsUrgentContractShip reports as urgent.
		if (g.gl.UserShip [selected_ship_idx].regular_operation == 0 && g.gl.UserShip [selected_ship_idx].status == 1 && Function.IsUrgentContractShip (selected_ship_idx) == true) {
			sliderSpeed.interactable = false;
		} else {
			sliderSpeed.interactable = true;
		}
	}

	/// <summary>
	/// Callback from the rename dialog. It updates the label and, if present, the main ship list;
	/// it does not write the name into g.gl.UserShip.
	/// </summary>
	void UpdateShipName(string ship_name) {
		textName.text = ship_name;

		if (g.game_main_vc != null)
		{
			g.game_main_vc.UpdateShipList ();
		}
	}

	public void OnChangeShipName() {
		// Instantiates the rename dialog, registers UpdateShipName as its done listener, then
		// initialises it with mode 3.
		GameObject prefab = Instantiate (Resources.Load<GameObject> ("Subview/Title/RegisterNicknameVC"));

		RegisterNicknameVC vc = prefab.GetComponent<RegisterNicknameVC> ();

		vc.AddRegisterDoneListener (UpdateShipName);

		vc.InitView (3);
	}

	/// <summary>
	/// Request ids passed to RequestToServer and matched in ResponseFromServer; both stop buttons
	/// use UPDATE_NEXT_PORT_STOP.
	/// </summary>
	enum REQUEST {
		UPDATE_NEXT_PORT_STOP,
		CHANGE_SPEED,
	}

	public void OnStopNextPort() {
		// Toggles the stop: sends 0 if a next-port stop is already set, otherwise the current
		// time. The request fields are joined by "` ".
		port_stop = g.gl.UserShip [selected_ship_idx].next_port_stop_time > 0 ? 0 : g.gl.CurrentTime;
		string send_data = string.Format ("{0}` {1}` {2}` {3}` {4}` {5}",
			Global.GetRequestID (),
			g.gl.CurrentTime,
			g.gl.UserShip [selected_ship_idx].idx,
			port_stop,
			g.gl.UserID,
			g.gl.Passwd);
		
		RequestToServer ("ship/update_next_port_stop.php", send_data, true, (int)REQUEST.UPDATE_NEXT_PORT_STOP);
	}

	public void OnStopEveryPort() {
		// Sends 0 to clear an every-port stop or -1 to set one, on the same endpoint as the
		// next-port stop; port_stop tells the two apart in the reply.
		port_stop = g.gl.UserShip [selected_ship_idx].every_port_stop > 0 ? 0 : -1;
		string send_data = string.Format ("{0}` {1}` {2}` {3}` {4}` {5}",
			Global.GetRequestID (),
			g.gl.CurrentTime,
			g.gl.UserShip [selected_ship_idx].idx,
			port_stop,
			g.gl.UserID,
			g.gl.Passwd);

		RequestToServer ("ship/update_next_port_stop.php", send_data, true, (int)REQUEST.UPDATE_NEXT_PORT_STOP);
	}

	/// <summary>
	/// Only previews the speed for the slider's current index; the ship's speed changes after the
	/// server confirms.
	/// </summary>
	public void OnChangeSpeed() {
		int speed_idx = (int)sliderSpeed.value;
		textSpeed.text = string.Format ("{0:0.0} kn", g.gl.UserShip [selected_ship_idx].regular_speed * g.gl.ShipSpeedLevel [speed_idx]);
	}

	public void OnUpdateSliderSpeed() {
		// Acts only when the slider index differs from the stored speed.
		if ((int)sliderSpeed.value != g.gl.UserShip [selected_ship_idx].speed) {
			// 연료 체크
			bool is_success = true;
			int speed_idx = (int)sliderSpeed.value;

			if (g.gl.UserShip [selected_ship_idx].regular_operation == 0) {
				// 자유이용 자유이용이면서, 운항중이면서... speed 0인놈은 잡혔으니, 운항중인건 정확하게 무조건 도착시간 설정되어 있음.
				if (g.gl.UserShip [selected_ship_idx].IsOnRoute ()) {
					// The remaining distance in nautical miles is days × knots × 24 hours. For
					// example, 2 days at 10 kn is 480 nm, which takes 1.0 day at 20 kn.
					float remain_day = DateFunc.getDayInterval (g.gl.CurrentTime, g.gl.UserShip [selected_ship_idx].arrival_time);
					if (remain_day < 0.0f)
						remain_day = 0.0f;
					float distance = remain_day * g.gl.UserShip [selected_ship_idx].regular_speed * g.gl.ShipSpeedLevel [g.gl.UserShip [selected_ship_idx].speed] * 24.0f;

					float remain_days_after_spd_change = distance / (g.gl.UserShip [selected_ship_idx].regular_speed * g.gl.ShipSpeedLevel [speed_idx] * 24.0f);
					// Truncates to two decimals, so 1.237 becomes 1.23.
					remain_days_after_spd_change = Mathf.FloorToInt (remain_days_after_spd_change * 100) / 100.0f; //소숫점 아래 버림처리

					// Fuel is base consumption × speed factor × (0.1 + 0.9 × load ratio) × days.
					// An empty ship uses 10% of the weight term and a full one 100%.
					float total_fuel_forcasts = g.gl.UserShip [selected_ship_idx].fuel_consumption * g.gl.ShipUsedFuelBySpeed [speed_idx] * 
						(0.1f + 0.9f * (float)g.gl.UserShip [selected_ship_idx].loads / (float)g.gl.UserShip [selected_ship_idx].dwt) * remain_days_after_spd_change;

					if (g.gl.UserShip [selected_ship_idx].fuel_level < total_fuel_forcasts) {
						is_success = false;
					}
				} else {
					// An unregular ship that is not on route cannot change speed, so the slider
					// snaps back and no request is sent.
					sliderSpeed.value = g.gl.UserShip [selected_ship_idx].speed;
					return;
				}
			} else {
				// 정기 이용은 아직 운항중이 아니라도, 속력 변경이 가능, 도중 기항지(마스터 옵션)이 있다면, 4개 항구까지 검사가 필요.
				int port_count = (g.gl.UserShip [selected_ship_idx].port [4] >= 0) ? 2 : 1; // port [2] [3] [4] 만 검사

				for (int i = 0; i < port_count; i++) {
					float days = g.gl.RouteDistance [g.gl.UserShip [selected_ship_idx].port [2 + i], g.gl.UserShip [selected_ship_idx].port [3 + i]] / 
						(g.gl.UserShip [selected_ship_idx].regular_speed * g.gl.ShipSpeedLevel [speed_idx] * 24.0f);
					float fuel_consumption = g.gl.UserShip [selected_ship_idx].fuel_consumption * g.gl.ShipUsedFuelBySpeed [speed_idx] * days;

					if (g.gl.ShipInfo [g.gl.UserShip [selected_ship_idx].model].fuel_tank < fuel_consumption) {
						is_success = false;
						break;
					}
				}
			}

			if (is_success == false) {
				// 연료 모자람
				ShowMessageBox (1, 107, null, false);
				// On a fuel shortfall, message 107 is shown and the slider reverts.
				sliderSpeed.value = g.gl.UserShip [selected_ship_idx].speed;
			} else {
				// Stops the game timer while the request is in flight; ResponseFromServer resumes
				// it after change_speed_ok.
				g.game_timer.StopTimer (0);
				int is_on_route = 0;

				if (g.gl.UserShip [selected_ship_idx].IsOnRoute () == true)
					is_on_route = 1;

				string send_data = string.Format ("{0}` {1}` {2}` {3}` {4}` {5}` {6}",
					Global.GetRequestID (),
					g.gl.UserShip [selected_ship_idx].idx,
					speed_idx,
					is_on_route,
					g.gl.CurrentTime,
					g.gl.UserID,
					g.gl.Passwd);

				RequestToServer ("ship/change_speed_1.php", send_data, true, (int)REQUEST.CHANGE_SPEED);

			}
		}
	}

	public void OnShowShipStatistics() {
		GameObject prefab = Instantiate(Resources.Load<GameObject>("Subview/Port/ShipStatisticsVC"));
		// Renamed so the instance is not named with Unity's "(Clone)" suffix.
		prefab.name = "ShipStatisticsVC";
	}

	public void OnShowContract(int item_idx) {
		
		// Only regular ships open the contract popup; for unregular ships a tap does nothing.
		if (g.gl.UserShip [selected_ship_idx].regular_operation == 1) {
			
			// Highlight screen effect
			image_contract_item_bg [item_idx].color = Color.white;
			// Flashes the slot white, then fades it to transparent over 0.1 s after a 0.14 s
			// delay.
			image_contract_item_bg [item_idx].DOFade (0.0f, 0.1f).SetDelay (0.14f);

			// Search Contract from user long term contract by ship contract item{0 ~ 3 or 5} idx - contract_id(long term contract idx)
			int user_long_contractnum_idx = -1;

			// Linear search for the first long-term contract whose idx matches the slot's
			// contract_id and whose status is 1. If none matches, no popup is shown.
			for (int i = 0; i < g.gl.UserLongContractNum; i++) {
				if (g.gl.UserLongContract [i].idx == g.gl.UserShip [selected_ship_idx].contract_id [item_idx] && 
					g.gl.UserLongContract [i].status == 1)
				{
					user_long_contractnum_idx = i;
					break;
				}
			}
			if (user_long_contractnum_idx >= 0) {
				// found contract
				long_term_contract_list_unit.transform.parent.gameObject.SetActive (true);
				long_term_contract_list_unit.UpdateUnitOfArrayIdx (user_long_contractnum_idx);
				// Moves the popup to the slot, then shifts it down by half of each height so it
				// sits just below. For example, a 200-high popup under an 80-high slot moves down
				// 140.
				long_term_contract_list_unit.transform.position = contract_item_pointers [item_idx].transform.position;
				Vector2 unit_pos = long_term_contract_list_unit.GetComponent<RectTransform> ().anchoredPosition;
				unit_pos.y -= (long_term_contract_list_unit.GetComponent<RectTransform> ().sizeDelta.y * 0.5f + contract_item_pointers [item_idx].GetComponent<RectTransform> ().sizeDelta.y * 0.5f);
				long_term_contract_list_unit.GetComponent<RectTransform> ().anchoredPosition = unit_pos;

			}
		}
	}

	public void OnCloseContract() {
		long_term_contract_list_unit.transform.parent.gameObject.SetActive (false);
	}

	public void OnClose() {
		// Resets the field to -1 after restoring, so OnDestroy does not restore the selection a
		// second time.
		if (temp_selected_ship_idx != -1) {
			g.gl.SelectedShipIdx = temp_selected_ship_idx;
			temp_selected_ship_idx = -1;
		}
		Destroy (gameObject);
	}

	override protected void ResponseFromServer(string content, int request_idx) {
		if (request_idx == (int)REQUEST.UPDATE_NEXT_PORT_STOP) {
			if (content.Equals ("update_next_port_stop_ok")) {
				// Both flags are cleared first and then at most one is set from port_stop, so the
				// two stop modes never both show as set.
				g.gl.UserShip [selected_ship_idx].next_port_stop_time = 0;
				g.gl.UserShip [selected_ship_idx].every_port_stop = 0;
				if (port_stop > 0) {
					g.gl.UserShip [selected_ship_idx].next_port_stop_time = g.gl.CurrentTime;
				} else if (port_stop == -1) {
					g.gl.UserShip [selected_ship_idx].every_port_stop = 1;
				}
				UpdateView ();
				if (g.game_main_vc != null) {
					g.game_main_vc.UpdateShipList ();
				}
			} else {
				ShowNetworkErrorMessage (content);
			}
		} else if (request_idx == (int)REQUEST.CHANGE_SPEED) {

			// The reply is split on "` ". The last token must be change_speed_ok, and the first is
			// the new arrival time; int.Parse throws if it is not an integer.
			string[] ret = Regex.Split (content, "` ");

			if (ret [ret.Length - 1].Equals ("change_speed_ok")) {
				g.gl.UserShip [selected_ship_idx].arrival_time = int.Parse (ret [0]);
				// The new speed is taken from the slider's value at the time the reply arrives.
				g.gl.UserShip [selected_ship_idx].speed = (int)sliderSpeed.value;
				UpdateView ();
				g.game_timer.ResumeTimer (true);
				if (g.gm_mgr != null) {
					g.gm_mgr.ChangeShipSpeed (selected_ship_idx);
				}
				if (g.game_main_vc != null) {
					g.game_main_vc.UpdateShipSimple (selected_ship_idx);
				}
	
			} else {
				// On failure the slider reverts to the stored speed and the error text is shown.
				sliderSpeed.value = g.gl.UserShip [selected_ship_idx].speed;
				ShowNetworkErrorMessage (content);
			}
		}
	}

}
