/*
 * Runs the screen where the player sets up a looping route for the selected ship: a shuttle
 * between ports A and B, or a triangle A→B→C→A, along with a speed level and port-stop flags.
 * Start copies the ship's saved route and speed into the temp_* working fields. initData builds a
 * list of long-term contracts that fit the ship type, and GetOrder gives the scroll view its
 * display order. Picking a contract or using the world map edits the working route through
 * setSailRoute, and updateView redraws legs, sailing days, fuel checks and buttons. Server
 * requests record request_idx so that ResponseFromServer knows which reply it is handling, and
 * only a successful reply writes the working values back into g.gl.UserShip.
 */
using UnityEngine;
using UnityEngine.UI;

public class RegularOperationConfigurationVC : NetworkObject
{
    /// <summary>
    /// Indexed by contract_list_type, so it needs one sprite for each of the two list filters.
    /// </summary>
    public Sprite[] spriteButtonContractState;
    public Text textNoneContract;

    /// <summary>
    /// Holds indices into g.gl.UserLongContract, not contract data; only the first contract_num
    /// slots are valid after initData runs.
    /// </summary>
    public int[] longTermContractList = new int[Global.MaxLongContractNum];
    public ScrollViewController scrollView;

    public Text textButtonContractState;
    public Image imageButtonContractState;
    /// <summary>
    /// Index 0 holds the "all" label and index 1 the "waiting contract" label, matching the two
    /// values of contract_list_type.
    /// </summary>
    private string[] stringButtonContractState = new string[2];
    /// <summary>
    /// A value of 0 lists contracts with status 0 or 1, and 1 lists only status 0; OnContractState
    /// cycles it between these two values.
    /// </summary>
    private int contract_list_type;

    public Text textShipName;
    public Image imageShip;
    public Text textDWT;
    public Text textStopNextPort;
    public Text textStopEveryPort;
    public Image imageStopNextPortCheck;
    public Image imageStopEveryPortCheck;
    public Button buttonStopNextPort;
    public Button buttonStopEveryPort;

    public Image imagePortA, imagePortB, imagePortC;
    public Text textPortA, textPortB, textPortC, textDistanceAToB, textDistanceBToC, textDistanceCToA, textSailingDayAToB;
    public Text textSailingDayBToC, textSailingDayCToA;
    public Image imageArrowAToB, imageArrowBToA, imageArrowBToC, imageArrowCToA;
    public Button buttonShowRoute, buttonResetRoute;
    public Slider sliderSpeed;
    public Text textSpeed;
    public Button buttonCancel, buttonConfirm;

    public Text textButtonCancel;
    public Text textButtonConfirm;
    public Text textTitle;
    /// <summary>
    /// Set by updateView to true only when every displayed leg fits in the fuel tank; while no A/B
    /// route is shown it keeps its last value.
    /// </summary>
    private bool enable_sail;

    /// <summary>
    /// ResponseFromServer reads this after the reply: greater than 0 sets next_port_stop_time, -1
    /// sets every_port_stop, and 0 leaves both cleared.
    /// </summary>
    private int port_stop;	// NextPortStop is not -1. EveryPortStop is -1.
    /// <summary>
    /// Per-entry flag, indexed like longTermContractList, that GetOrder writes only when sort_by is
    /// 0; it alternates between route groups.
    /// </summary>
    [HideInInspector]
    public bool[] spriteScrollUnit = new bool[Global.MaxLongContractNum];
    /// <summary>
    /// The working route that is edited before confirmation; -1 means unset, A and B are always
    /// assigned together, and C is set only for a three-port loop.
    /// </summary>
    [HideInInspector]
    public int temp_port_a = -1, temp_port_b = -1, temp_port_c = -1;
    /// <summary>
    /// 0 groups contracts by route, 1 sorts them by destination port name and 2 by origin port
    /// name; any other value leaves every position at 0.
    /// </summary>
    [HideInInspector]
    public int sort_by;
    /// <summary>
    /// A speed level that indexes both ShipSpeedLevel and ShipUsedFuelBySpeed; it mirrors the
    /// slider and is sent to the server only on confirm or close.
    /// </summary>
    private int temp_ship_speed;
    private int array_idx;
    /// <summary>
    /// Holds the world map opened by OnSetRoute, so that OnSelectPortDone can destroy it.
    /// </summary>
    private Transform tr_world_map_vc;
    /// <summary>
    /// The number of valid entries in longTermContractList; it also sets the length of the array
    /// GetOrder returns.
    /// </summary>
    private int contract_num;
    /// <summary>
    /// When this is 1, GetOrder mirrors the positions so the list runs in reverse.
    /// </summary>
    private int sort_order;
    /// <summary>
    /// This field is not reset between GetOrder calls, so the first group's flag continues from the
    /// previous call's final value.
    /// </summary>
    private bool spriteChange = false;
    /// <summary>
    /// Only one pending request kind is remembered, so the reply handled by ResponseFromServer is
    /// matched against whichever request was sent last.
    /// </summary>
    private REQUEST request_idx;
    private enum REQUEST
    {
        SET_REGULAR_OPERATION = 0, CANCEL_REGULAR_OPERATION = 1, CHANGE_SPEED = 2, CHANGE_REGULAR_PORT = 3, UPDATE_NEXT_PORT_STOP = 4
    }

    // Use this for initialization
    void Start()
    {
        // Registers this screen in the shared globals; OnClose clears the entry again before
        // destroying the object.
        g.regular_operation_vc = this;

        g.gl.PlayEffect(SFX.OPEN_WINDOW);

        // Sorting preferences come from saved settings rather than defaulting here.
        sort_by = g.gl.SaveAllLongContractSortType;
        sort_order = g.gl.SaveAllLongContractSortReverse;

        this.setLang();

        temp_ship_speed = g.gl.UserShip[g.gl.SelectedShipIdx].speed;
        // While a regular operation is active, slots 2, 3 and 4 of the ship's port array hold
        // route ports A, B and C.
        if (g.gl.UserShip[g.gl.SelectedShipIdx].regular_operation == 1)
        {
            temp_port_a = g.gl.UserShip[g.gl.SelectedShipIdx].port[2];
            temp_port_b = g.gl.UserShip[g.gl.SelectedShipIdx].port[3];
            temp_port_c = g.gl.UserShip[g.gl.SelectedShipIdx].port[4];
        }
        else
        {
            temp_port_a = -1;
            temp_port_b = -1;
            temp_port_c = -1;
        }

		// Init receives whatever contract_num holds before initData has filled the list. initData
		// then recounts and passes the real order through SetItemOrder, so these two calls must
		// stay in this order.
		scrollView.Init(this, 14, contract_num, this.GetOrder());
        this.initData();
        g.ship_model_view.changeShipModel(g.gl.UserShip[g.gl.SelectedShipIdx].model, 3);
        this.updateView();
    }

    /// <summary>
    /// Fills the fixed labels and caches the two filter-button strings used by OnContractState.
    /// </summary>
    private void setLang()
    {
        textTitle.text = g.sub_lang.getString("regual_operation_configuration");
        stringButtonContractState[0] = g.sub_lang.getString("all");
        stringButtonContractState[1] = g.sub_lang.getString("waiting_contract");
        textButtonCancel.text = g.sub_lang.getString("cancel");
        textButtonConfirm.text = g.sub_lang.getString("ok");
        textStopNextPort.text = g.sub_lang.getString("stop_next_port");
        textStopEveryPort.text = g.sub_lang.getString("stop_every_port");
    }

    /// <summary>
    /// Rebuilds longTermContractList for the current filter and refreshes the scroll view order;
    /// OnContractState calls it after each filter change.
    /// </summary>
    public void initData()
    {
        contract_num = 0;

        if (contract_list_type == 0)
        {
            for (int i = 0; i < g.gl.UserLongContractNum; i++)
            {
                if (g.gl.UserLongContract[i].status == 0 || g.gl.UserLongContract[i].status == 1)
                {
                    int item = g.gl.UserLongContract[i].item;
                    // Maps an item code to a cargo kind to compare with the ship type. For
                    // example, item 45 gives 45/30 = 1, item 65 gives 2, and item 75 gives 2+1 =
                    // 3, because codes from 70 upward are shifted by one kind.
                    int item_kind = item / 30;
                    if (item >= 70)
                        item_kind += 1;
                    if (item_kind == g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].type)
                    {
                        // Stores the contract's index in g.gl.UserLongContract, not a copy, so
                        // later reads always see current contract data.
                        longTermContractList[contract_num] = i;
                        contract_num++;
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < g.gl.UserLongContractNum; i++)
            {
                // The waiting-only filter keeps just status 0 contracts; the cargo-kind check
                // below is the same as in the other branch.
                if (g.gl.UserLongContract[i].status == 0)
                {
                    int item = g.gl.UserLongContract[i].item;
                    int item_kind = item / 30;
                    if (item >= 70)
                        item_kind += 1;
                    if (item_kind == g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].type)
                    {
                        longTermContractList[contract_num] = i;
                        contract_num++;
                    }
                }
            }
        }

        // Shows the "no contract" text only for an empty list, and blanks it otherwise.
        if (contract_num == 0)
            textNoneContract.text = g.sub_lang.getString("none_contract");
        else
            textNoneContract.text = string.Empty;
        scrollView.SetItemOrder(this.GetOrder());
    }

    /// <summary>
    /// Redraws everything from the working route and speed. Each leg's sailing days are distance /
    /// (regular_speed × speed level) / 24; for example, 4800 nm at 20 kn is 240 hours, or 10.0
    /// days. Fuel for a leg is fuel_consumption × ShipUsedFuelBySpeed × days, and a leg is sailable
    /// only if that fits in the model's fuel tank.
    /// </summary>
    private void updateView()
    {
        textShipName.text = g.gl.UserShip[g.gl.SelectedShipIdx].name;	// ADD 20130304

        textDWT.text = string.Format("{0}t", Currency.currency(g.gl.UserShip[g.gl.SelectedShipIdx].dwt));	// ADD 20130304

        // The check marks are updated only while their buttons are visible, so a hidden button
        // leaves its mark as it was.
        if (buttonStopNextPort.gameObject.activeSelf)
        {
            bool check = g.gl.UserShip[g.gl.SelectedShipIdx].next_port_stop_time > 0;
            imageStopNextPortCheck.gameObject.SetActive(check);
        }
        if (buttonStopEveryPort.gameObject.activeSelf)
        {
            bool check = g.gl.UserShip[g.gl.SelectedShipIdx].every_port_stop > 0;
            imageStopEveryPortCheck.gameObject.SetActive(check);
        }

        // A route is drawn only when both A and B are set; C alone is never shown.
        if (temp_port_a >= 0 && temp_port_b >= 0)	// ADD 20130322
        {	// 선택된 출발항
            imagePortA.gameObject.SetActive(true);
            imagePortA.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[temp_port_a].country_idx);
            textPortA.text = g.gl.PortInfo[temp_port_a].name;
            imagePortB.gameObject.SetActive(true);
            imagePortB.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[temp_port_b].country_idx);
            textPortB.text = g.gl.PortInfo[temp_port_b].name;

            // 출발항과 목적항간 거리
            float distance = g.gl.RouteDistance[temp_port_a, temp_port_b];
            // 항해속도
            float ship_nav_speed = g.gl.UserShip[g.gl.SelectedShipIdx].regular_speed * g.gl.ShipSpeedLevel[temp_ship_speed];
            // 항해일수 = 거리 / 선박속도(kn)
            float sailing_day = distance / ship_nav_speed / 24.0f;

            textDistanceAToB.text = string.Format("{0} nm", Currency.currency((int)distance));
            // 필요한 연료 = 속도별 시간당 연료소비량 x 항로의 항해일수 x 24
            float fuel = g.gl.UserShip[g.gl.SelectedShipIdx].fuel_consumption * g.gl.ShipUsedFuelBySpeed[temp_ship_speed] * sailing_day;
            bool is_sail_ess_a;
            // Each leg is checked on its own against a full tank; fuel across the whole loop is
            // not added up.
            if ((g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].fuel_tank - fuel) < 0.0f)
            {	// 연료 부족
                is_sail_ess_a = false;
                textSailingDayAToB.text = g.sub_lang.getString("impossible_sail");
                textSailingDayAToB.color = new Color(1.0f, 0.40392157f, 0.25882354f);
            }
            else
            {
                is_sail_ess_a = true;
                textSailingDayAToB.text = string.Format("{0:f1} {1}", sailing_day, g.sub_lang.getString("day"));
                textSailingDayAToB.color = Color.white;
            }

            // With a third port, the B→A return arrow is hidden and all three legs A→B, B→C and
            // C→A are computed and checked.
            if (temp_port_c >= 0)
            {
                imageArrowAToB.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                imageArrowBToA.gameObject.SetActive(false);
                imagePortC.gameObject.SetActive(true);
                imagePortC.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[temp_port_c].country_idx);
                textPortC.text = g.gl.PortInfo[temp_port_c].name;
                distance = g.gl.RouteDistance[temp_port_b, temp_port_c];
                ship_nav_speed = g.gl.UserShip[g.gl.SelectedShipIdx].regular_speed * g.gl.ShipSpeedLevel[temp_ship_speed];
                sailing_day = distance / ship_nav_speed / 24.0f;
                textDistanceBToC.text = string.Format("{0} nm", Currency.currency((int)distance));
                fuel = g.gl.UserShip[g.gl.SelectedShipIdx].fuel_consumption * g.gl.ShipUsedFuelBySpeed[temp_ship_speed] * sailing_day;

                bool is_sail_ess_b;
                if ((g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].fuel_tank - fuel) < 0.0f)
                {	// 연료 부족
                    is_sail_ess_b = false;
                    textSailingDayBToC.text = g.sub_lang.getString("impossible_sail");
                    textSailingDayBToC.color = new Color(1.0f, 0.40392157f, 0.25882354f);
                }
                else
                {
                    is_sail_ess_b = true;
                    textSailingDayBToC.text = string.Format("{0:f1} {1}", sailing_day, g.sub_lang.getString("day"));
                    textSailingDayBToC.color = Color.white;
                }

                distance = g.gl.RouteDistance[temp_port_c, temp_port_a];
                ship_nav_speed = g.gl.UserShip[g.gl.SelectedShipIdx].regular_speed * g.gl.ShipSpeedLevel[temp_ship_speed];
                sailing_day = distance / ship_nav_speed / 24.0f;
                textDistanceCToA.text = string.Format("{0} nm", Currency.currency((int)distance));
                fuel = g.gl.UserShip[g.gl.SelectedShipIdx].fuel_consumption * g.gl.ShipUsedFuelBySpeed[temp_ship_speed] * sailing_day;

                bool is_sail_ess_c;
                if ((g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].fuel_tank - fuel) < 0.0f)
                {	// 연료 부족
                    is_sail_ess_c = false;
                    textSailingDayCToA.text = g.sub_lang.getString("impossible_sail");
                    textSailingDayCToA.color = new Color(1.0f, 0.40392157f, 0.25882354f);
                }
                else
                {
                    is_sail_ess_c = true;
                    textSailingDayCToA.text = string.Format("{0:f1} {1}", sailing_day, g.sub_lang.getString("day"));
                    textSailingDayCToA.color = Color.white;
                }

                // The whole loop is sailable only if no leg runs out of fuel.
                if (is_sail_ess_a && is_sail_ess_b && is_sail_ess_c)
                    enable_sail = true;
                else
                    enable_sail = false;
                imageArrowBToC.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                imageArrowCToA.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }
            else
            {
                // For a two-port shuttle, the return arrow is shown and only the A→B leg decides
                // whether sailing is allowed; the unused legs are dimmed and blanked.
                imageArrowAToB.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                imageArrowBToA.gameObject.SetActive(true);
                enable_sail = is_sail_ess_a;
                imagePortC.gameObject.SetActive(false);
                imageArrowBToC.color = new Color(0.0f, 0.0f, 0.0f, 0.4f);
                textDistanceBToC.text = string.Empty;
                textSailingDayBToC.text = string.Empty;
                imageArrowCToA.color = new Color(0.0f, 0.0f, 0.0f, 0.4f);
                textDistanceCToA.text = string.Empty;
                textSailingDayCToA.text = string.Empty;
            }

            buttonShowRoute.gameObject.SetActive(true);
            buttonResetRoute.gameObject.SetActive(true);
        }
        else
        {	// 선택된 출발항이 없음.
            imagePortA.gameObject.SetActive(false);
            imagePortB.gameObject.SetActive(false);
            imagePortC.gameObject.SetActive(false);
            imageArrowAToB.color = new Color(0, 0, 0, 0.4f);
            imageArrowBToA.gameObject.SetActive(false);
            textDistanceAToB.text = string.Empty;
            textSailingDayAToB.text = string.Empty;
            imageArrowBToC.color = new Color(0, 0, 0, 0.4f);
            textDistanceBToC.text = string.Empty;
            textSailingDayBToC.text = string.Empty;
            imageArrowCToA.color = new Color(0, 0, 0, 0.4f);
            textDistanceCToA.text = string.Empty;
            textSailingDayCToA.text = string.Empty;
            buttonShowRoute.gameObject.SetActive(false);
            buttonResetRoute.gameObject.SetActive(false);
        }

        // Keeps the slider in step with the working speed after external changes such as a
        // reverted speed.
        sliderSpeed.value = temp_ship_speed;
        textSpeed.text = string.Format("{0:f1} kn", g.gl.UserShip[g.gl.SelectedShipIdx].regular_speed * g.gl.ShipSpeedLevel[temp_ship_speed]);	// ADD 20130304

        // During an active operation, Cancel/Confirm stay hidden when the working route still
        // equals the saved one, since there is nothing to submit. Otherwise they appear only if
        // enable_sail is true.
        if (g.gl.UserShip[g.gl.SelectedShipIdx].regular_operation == 1)
        {	// 정기선 운항 중
            if (temp_port_a == g.gl.UserShip[g.gl.SelectedShipIdx].port[2] && temp_port_b == g.gl.UserShip[g.gl.SelectedShipIdx].port[3]
                && temp_port_c == g.gl.UserShip[g.gl.SelectedShipIdx].port[4])
            {
                buttonCancel.gameObject.SetActive(false);
                buttonConfirm.gameObject.SetActive(false);
            }
            else if (enable_sail)
            {
                buttonCancel.gameObject.SetActive(true);
                buttonConfirm.gameObject.SetActive(true);
            }
            else
            {
                buttonCancel.gameObject.SetActive(false);
                buttonConfirm.gameObject.SetActive(false);
            }
        }
        else
        {	// 정기선 운항 중이 아님.
            // Without an active operation, there is nothing to confirm until port A has been
            // chosen.
            if (temp_port_a == -1)
            {
                buttonCancel.gameObject.SetActive(false);
                buttonConfirm.gameObject.SetActive(false);
            }
            else if (enable_sail)
            {
                buttonCancel.gameObject.SetActive(true);
                buttonConfirm.gameObject.SetActive(true);
            }
            else
            {
                buttonCancel.gameObject.SetActive(false);
                buttonConfirm.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns one display position per list entry, where ordering[i] is the row for
    /// longTermContractList[i]. For sorts 1 and 2, each position counts how many entries sort
    /// before that entry.
    /// </summary>
    private int[] GetOrder()
    {
        int[] ordering = new int[contract_num];
        int contract_num2 = contract_num;

        for (int i = 0; i < ordering.Length; i++)
            ordering[i] = 0;

        // Route grouping uses 0 to mean "not yet placed". Entry 0 is placed at position 0 first,
        // and the loops below start at index 1, so the two meanings never clash.
        if (sort_by == 0)
        {
            // Example with routes e0 1→2, e1 3→4, e2 2→1, e3 1→5: e0 goes first, e2 follows as the
            // reverse route, e3 is picked next because it shares origin 1, and e1 comes last
            // through the fallback. The result is [0,3,1,2].
            int next_idx = 0;	// scrollUnit Item Number
            int group_from = 0, group_to = 0;
            int port_from = -1, port_to = -1;
            bool change_sprite_flag = false;

            // A pass places the group that the pass before it chose: one pass more than entries.
            for (int k = 0; k <= contract_num2 && contract_num2 > 0; k++)
            {
                // Each pass after the first switches to the group chosen by the previous pass. It
                // flips spriteChange only if the group just finished placed something, so
                // neighbouring groups get opposite flags.
                if (k > 0)
                {
                    if (port_from != -1)
                    {
                        group_from = port_from;
                        group_to = port_to;
                        if (change_sprite_flag)
                        {
                            spriteChange = !spriteChange;
                            change_sprite_flag = false;
                        }
                    }

                    // The next group is picked first from unplaced entries that share the current
                    // group's origin port.
                    port_from = -1;
                    for (int i = 1; i < contract_num2; i++)
                    {
                        if (ordering[i] == 0 && group_from == g.gl.UserLongContract[longTermContractList[i]].port_from && group_to == g.gl.UserLongContract[longTermContractList[i]].port_to)
                        {	// 시작항과 목적항이 일치하는 화물
                            ordering[i] = next_idx;
                            spriteScrollUnit[i] = spriteChange;
                            next_idx++;
                            change_sprite_flag = true;
                        }
                    }
                    for (int i = 1; i < contract_num2; i++)
                    {
                        if (ordering[i] == 0)
                        {
                            if (group_from == g.gl.UserLongContract[longTermContractList[i]].port_to && group_to == g.gl.UserLongContract[longTermContractList[i]].port_from)
                            {	// 시작항과 목적항이 일치하는 화물
                                ordering[i] = next_idx;
                                spriteScrollUnit[i] = spriteChange;
                                next_idx++;
                            }
                            else if (port_from == -1 && group_from == g.gl.UserLongContract[longTermContractList[i]].port_from)
                            {	// 시작항만 일치하는 화물
                                port_from = g.gl.UserLongContract[longTermContractList[i]].port_from;
                                port_to = g.gl.UserLongContract[longTermContractList[i]].port_to;
                            }
                        }
                    }
                    // If no entry shares the origin, the first unplaced entry starts the next
                    // group; if none remain, port_from stays -1 and later passes place nothing.
                    if (port_from == -1)
                    {	// 시작항만 일치하는 화물도 없을 경우
                        for (int i = 1; i < contract_num2; i++)
                        {
                            if (ordering[i] == 0)
                            {
                                port_from = g.gl.UserLongContract[longTermContractList[i]].port_from;
                                port_to = g.gl.UserLongContract[longTermContractList[i]].port_to;
                                break;
                            }
                        }
                    }
                }
                else
                {	// k=0
                    // On the first pass, entry 0 takes position 0 and its route becomes the
                    // starting group.
                    ordering[k] = next_idx;
                    spriteScrollUnit[k] = spriteChange;
                    next_idx++;

                    // ordering[0] is 0 here, so this reads entry 0's own route.
                    group_from = g.gl.UserLongContract[longTermContractList[ordering[k]]].port_from;
                    group_to = g.gl.UserLongContract[longTermContractList[ordering[k]]].port_to;
                    change_sprite_flag = true;
                }
            }
        }

        if (sort_by == 1)
        {
            // Pairwise ranking: for each pair, the entry with the ordinally greater destination
            // name gains one. On a tie the later entry gains one, so ties keep list order. For
            // example, names B, A, B give [1,0,2].
            for (int i = 0; i < contract_num2 - 1; i++)
            {
                for (int k = (i + 1); k < contract_num2; k++)
                {
                    if (string.CompareOrdinal(g.gl.PortInfo[g.gl.UserLongContract[longTermContractList[i]].port_to].name, g.gl.PortInfo[g.gl.UserLongContract[longTermContractList[k]].port_to].name) > 0)
                        ordering[i] += 1;
                    else
                        ordering[k] += 1;
                }
            }
        }
        else if (sort_by == 2)
        {
            // Uses the same ranking as the destination sort, but compares origin port names.
            for (int i = 0; i < contract_num2 - 1; i++)
            {
                for (int k = (i + 1); k < contract_num2; k++)
                {
                    if (string.CompareOrdinal(g.gl.PortInfo[g.gl.UserLongContract[longTermContractList[i]].port_from].name, g.gl.PortInfo[g.gl.UserLongContract[longTermContractList[k]].port_from].name) > 0)
                        ordering[i] += 1;
                    else
                        ordering[k] += 1;
                }
            }
        }

        // Mirrors each position p to length-1-p; for example, [1,0,2] becomes [1,2,0]. A copy is
        // taken first so every new value is computed from the unmirrored positions.
        if (sort_order == 1)
        {	// reverse order
            int[] ordering1 = (int[])ordering.Clone();
            for (int i = 0; i < ordering.Length; i++)
                ordering[i] = ordering.Length - ordering1[i] - 1;
        }

        return ordering;
    }

    /// <summary>
    /// main_idx is a position in longTermContractList. Radiation-shielding and refrigeration cargo
    /// add the contract's route only if the ship has the matching upgrade; otherwise message 36 is
    /// shown and the route is left unchanged.
    /// </summary>
    public void SelectContractUnit(int main_idx)
    {
        int port_from = g.gl.UserLongContract[longTermContractList[main_idx]].port_from;
        int port_to = g.gl.UserLongContract[longTermContractList[main_idx]].port_to;
        int item = g.gl.UserLongContract[longTermContractList[main_idx]].item;

        if (Function.IsBlockingRadiationItem(item))
        {	// 차폐방사능 화물을 취급
            if (g.gl.UserShip[g.gl.SelectedShipIdx].IsBlockingRadiationUpgraded())	// 선체강화 기술을 보유
            {
                setSailRoute(port_from, port_to);
            }
            else
            {
                ShowMessageBox(1, 36, null, false);
            }
        }
        else if (Function.IsRefrigerationItem(item))
        {	// 냉동화물을 취급
            if (g.gl.UserShip[g.gl.SelectedShipIdx].IsRefrigerationUpgraded())	// 냉동강화 기술을 보유
            {
                setSailRoute(port_from, port_to);
            }
            else
            {
                ShowMessageBox(1, 36, null, false);
            }
        }
        else
        {	// 반용적화물을 취급
            setSailRoute(port_from, port_to);
        }
    }

    /// <summary>
    /// Builds the route one contract at a time. An empty route takes the contract as A→B, and a leg
    /// already in the route is ignored. A contract leaving B that does not return to A sets C, as
    /// does a contract ending at A when C is unset. Anything else restarts the route as that
    /// contract's A→B. For example, with route 1→2 and no C, contract 2→1 restarts the route as
    /// 2→1.
    /// </summary>
    private void setSailRoute(int _from_port, int _to_port)
    {
        if (temp_port_a < 0)
        {
            temp_port_a = _from_port;
            temp_port_b = _to_port;
        }
        else if ((temp_port_a == _from_port && temp_port_b == _to_port) || (temp_port_b == _from_port && temp_port_c == _to_port) || (temp_port_c == _from_port && temp_port_a == _to_port))
        {
            Debug.Log("selected route");
        }
        else if (_from_port == temp_port_b && _to_port != temp_port_a)
        {
            // Assigning temp_port_b here keeps its value, because _from_port already equals it;
            // only C changes. A C that is already set gets replaced.
            temp_port_b = _from_port;
            temp_port_c = _to_port;
            // The game tip is shown when a three-port loop forms, unless its PlayerPrefs flag is
            // set or a tip view already exists.
            if (PlayerPrefs.GetInt("GAME_TIP_120") == 0)
            {
                g.gl.GameTipIdx = 120;

                if (g.game_tip == null)
                {
                    Instantiate(Resources.Load("Subview/Misc/GameTipVC"));
                }
            }
        }
        else if (temp_port_c < 0 && _to_port == temp_port_a && _from_port != temp_port_b)
        {
            temp_port_c = _from_port;
            if (PlayerPrefs.GetInt("GAME_TIP_120") == 0)
            {
                g.gl.GameTipIdx = 120;

                if (g.game_tip == null)
                {
                    Instantiate(Resources.Load("Subview/Misc/GameTipVC"));
                }
            }
        }
        else
        {
            temp_port_a = _from_port;
            temp_port_b = _to_port;
            temp_port_c = -1;
        }
        // The scroll view is refreshed as well, so contract rows can reflect the new route.
        updateView();
        scrollView.UpdateScrollView();
    }

    public void SelectContractDetail(int main_idx)
    {
        // The selected contract's real index is stored in the shared global before the detail view
        // is created and loaded.
        g.gl.LongTermContractIdxByAlarm = longTermContractList[main_idx];

        GameObject detail_vc_obj = (GameObject)Instantiate(Resources.Load("Subview/Port/LongTermContractDetailVC"));
        LongTermContractDetailVC detail_vc = detail_vc_obj.GetComponent<LongTermContractDetailVC>();
        detail_vc.Load();
    }

    /// <summary>
    /// Toggles stop-at-next-port: sending 0 clears it, and sending the current time sets it. The
    /// ship's flag changes only after the server confirms the request.
    /// </summary>
    public void OnStopNextPort()
    {
        if (g.gl.UserShip[g.gl.SelectedShipIdx].next_port_stop_time > 0)
            port_stop = 0;
        else
            port_stop = g.gl.CurrentTime;
        request_idx = REQUEST.UPDATE_NEXT_PORT_STOP;
        string content = string.Format("{0}` {1}` {2}` {3}` {4}` {5}",
               Global.GetRequestID(), g.gl.CurrentTime, g.gl.UserShip[g.gl.SelectedShipIdx].idx, port_stop, g.gl.UserID, g.gl.Passwd);
        RequestToServer("ship/update_next_port_stop.php", content, true, -1);
    }
    /// <summary>
    /// Toggles stop-at-every-port through the same endpoint and request kind, using -1 as the
    /// "every port" marker.
    /// </summary>
    public void OnStopEveryPort()
    {
        if (g.gl.UserShip[g.gl.SelectedShipIdx].every_port_stop > 0)
            port_stop = 0;
        else
            port_stop = -1;
        request_idx = REQUEST.UPDATE_NEXT_PORT_STOP;
        string content = string.Format("{0}` {1}` {2}` {3}` {4}` {5}",
               Global.GetRequestID(), g.gl.CurrentTime, g.gl.UserShip[g.gl.SelectedShipIdx].idx, port_stop, g.gl.UserID, g.gl.Passwd);
        RequestToServer("ship/update_next_port_stop.php", content, true, -1);
    }

    /// <summary>
    /// Cycles the filter 0→1→0, updates the button to match, and rebuilds the list.
    /// </summary>
    public void OnContractState()
    {
        contract_list_type++;

        if (contract_list_type == 2)
            contract_list_type = 0;

        imageButtonContractState.sprite = spriteButtonContractState[contract_list_type];
        textButtonContractState.text = stringButtonContractState[contract_list_type];

        initData();
    }

    /// <summary>
    /// Hands the working route to a world map in regular-departure mode and hides the port panels
    /// and this screen. Both confirm and close on the map lead back through OnSelectPortDone.
    /// </summary>
    public void OnSetRoute()
    {
        tr_world_map_vc = ((GameObject)Instantiate(Resources.Load("Subview/Misc/WorldMapVC"))).transform;
        WorldMapVC map_vc = tr_world_map_vc.gameObject.GetComponent<WorldMapVC>();
        map_vc.Init(WorldMapVC.MAP_MODE.REGULAR_DEPARTURE);
        map_vc.AddTouchConfirmListener(this.OnSelectPortDone);
        map_vc.AddTouchCloseListener(this.OnSelectPortDone);
        map_vc.SetPort(temp_port_a, temp_port_b, temp_port_c);
        map_vc.SetCurrentPort(g.gl.SelectedPortIdx);
        g.port_vc._WharfInfo.gameObject.SetActive(false);       // 부두정보
        g.port_vc._PortInfo.gameObject.SetActive(false);        // 항만정보
        g.port_vc._ShipInfo.gameObject.SetActive(false);        // 선박정보
        g.port_vc.leftButtonObjects.gameObject.SetActive(false);
        g.port_vc.rightButtonObjects.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Undoes what OnSetRoute hid. The null check means a second call does not try to destroy the
    /// map again, and the redraw picks up the current working route.
    /// </summary>
    public void OnSelectPortDone()
    {
        g.port_vc._WharfInfo.gameObject.SetActive(true);        // 부두정보
        g.port_vc._PortInfo.gameObject.SetActive(true);         // 항만정보
        g.port_vc._ShipInfo.gameObject.SetActive(true);         // 선박정보
        g.port_vc.leftButtonObjects.gameObject.SetActive(true);
        g.port_vc.rightButtonObjects.gameObject.SetActive(true);
        if (tr_world_map_vc != null)
        {
            Destroy(tr_world_map_vc.gameObject);
            tr_world_map_vc = null;
        }
        gameObject.SetActive(true);
        this.updateView();
    }

    /// <summary>
    /// Clears only the working route. If an operation is active, confirming afterwards takes the
    /// cancel-operation branch in OnOk.
    /// </summary>
    public void OnResetRoute()
    {
        temp_port_a = -1;
        temp_port_b = -1;
        temp_port_c = -1;
        updateView();
        scrollView.UpdateScrollView();
    }

    /// <summary>
    /// Slider handler that reads the new level and redraws. updateView then writes the same text
    /// again and sets the slider to the same integer value.
    /// </summary>
    public void OnSetShipSpeed()
    {
        temp_ship_speed = (int)sliderSpeed.value;
        textSpeed.text = string.Format("{0:f1} kn", g.gl.UserShip[g.gl.SelectedShipIdx].regular_speed * g.gl.ShipSpeedLevel[temp_ship_speed]);	// ADD 20130304

        updateView();
    }

    /// <summary>
    /// Only the A→B leg is checked at the new speed. If its fuel exceeds the tank, message 107 is
    /// shown and the slider goes back to the ship's saved speed, which OnSetShipSpeed then applies
    /// again.
    /// </summary>
    public void changeShipSpeed()
    {
        if (temp_port_a >= 0 && temp_port_b >= 0)
        {
            float distance_a = g.gl.RouteDistance[temp_port_a, temp_port_b];
            float ship_nav_speed_a = g.gl.UserShip[g.gl.SelectedShipIdx].regular_speed * g.gl.ShipSpeedLevel[temp_ship_speed];
            float sailing_day_a = distance_a / ship_nav_speed_a / 24.0f;
            float fuel_a = g.gl.UserShip[g.gl.SelectedShipIdx].fuel_consumption * g.gl.ShipUsedFuelBySpeed[temp_ship_speed] * sailing_day_a;

            if ((g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].fuel_tank - fuel_a) < 0.0f)
            {	// 연료 부족
                ShowMessageBox(1, 107, null, false);
                sliderSpeed.value = g.gl.UserShip[g.gl.SelectedShipIdx].speed;
                OnSetShipSpeed();
            }
        }
    }

    /// <summary>
    /// Restores the route from the ship's saved ports; the working speed is left unchanged.
    /// </summary>
    public void OnCancel()
    {
        if (g.gl.UserShip[g.gl.SelectedShipIdx].regular_operation == 1)
        {
            temp_port_a = g.gl.UserShip[g.gl.SelectedShipIdx].port[2];
            temp_port_b = g.gl.UserShip[g.gl.SelectedShipIdx].port[3];
            temp_port_c = g.gl.UserShip[g.gl.SelectedShipIdx].port[4];
        }
        else
        {
            temp_port_a = -1;
            temp_port_b = -1;
            temp_port_c = -1;
        }
        updateView();
        scrollView.UpdateScrollView();
    }

    /// <summary>
    /// Picks the request from the working route and ship state. With A and B set, it starts an
    /// operation (sending the lifetime too) or changes the route; with no route, it cancels the
    /// operation. Fields are joined with a backtick and a space.
    /// </summary>
    public void OnOk()
    {
        if (temp_port_a >= 0 && temp_port_b >= 0)
        {	// 정기선 운항
            if (g.gl.UserShip[g.gl.SelectedShipIdx].regular_operation == 0)
            {	// 정기선운항 설정
                request_idx = REQUEST.SET_REGULAR_OPERATION;
                string content = string.Format("{0}` {1}` {2}` {3}` {4}` {5}` {6}` {7}` {8}` {9}",
                 Global.GetRequestID(), g.gl.UserShip[g.gl.SelectedShipIdx].idx, temp_port_a, temp_port_b, temp_port_c, temp_ship_speed,
                    g.gl.UserShip[g.gl.SelectedShipIdx].int_lifetime, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);

                RequestToServer("ship/start_regular_operation_2.php", content, true, -1);
            }
            else
            {	// 정기선 경로변경
                request_idx = REQUEST.CHANGE_REGULAR_PORT;
                string content = string.Format("{0}` {1}` {2}` {3}` {4}` {5}` {6}` {7}` {8}",
                   Global.GetRequestID(), g.gl.UserShip[g.gl.SelectedShipIdx].idx, temp_port_a, temp_port_b, temp_port_c, temp_ship_speed,
                    g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);

                RequestToServer("ship/change_regular_port_1.php", content, true, -1);
            }
        }
        else
        {	// 정기선 운항 취소
            request_idx = REQUEST.CANCEL_REGULAR_OPERATION;
            string content = string.Format("{0}` {1}` {2}` {3}` {4}", Global.GetRequestID(),
                g.gl.UserShip[g.gl.SelectedShipIdx].idx, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);

            RequestToServer("ship/cancel_regular_operation_1.php", content, true, -1);
        }
    }

    /// <summary>
    /// Message 2, which ResponseFromServer shows for the not_anchor and now_navigating replies,
    /// logs the player out so they can log in again.
    /// </summary>
    protected override void ChangeViewByMessageClose(int message_index)
    {
        base.ChangeViewByMessageClose(message_index);

        if (message_index == 2)
        {
            g.game_mgr.LogOut(GameManager.LOGOUT_TYPE.RELOGIN);
        }
    }

    /// <summary>
    /// Dispatches on request_idx. Each success writes the working values into g.gl.UserShip and
    /// refreshes the ship panel. Most failures show a network error, and some first revert the
    /// working state.
    /// </summary>
    protected override void ResponseFromServer(string content)
    {
        if (request_idx == REQUEST.SET_REGULAR_OPERATION)
        {
            if (content.Equals("start_regular_operation_ok"))
            {
                // Speed is stored before OnClose is called, so OnClose finds no speed difference
                // and closes without sending a speed-change request.
                g.gl.UserShip[g.gl.SelectedShipIdx].speed = temp_ship_speed;
                g.gl.UserShip[g.gl.SelectedShipIdx].regular_operation = 1;
                g.gl.UserShip[g.gl.SelectedShipIdx].port[2] = temp_port_a;
                g.gl.UserShip[g.gl.SelectedShipIdx].port[3] = temp_port_b;
                g.gl.UserShip[g.gl.SelectedShipIdx].port[4] = temp_port_c;

                int maintain_level;
                // Sets the maintenance threshold from the ship's lifetime. At 8,000,000 or more it
                // is 10,000,000; otherwise it drops by a quarter of the shortfall, so a lifetime
                // of 6,000,000 gives 10,000,000 − 500,000 = 9,500,000.
                if (g.gl.UserShip[g.gl.SelectedShipIdx].int_lifetime >= 8000000)
                    maintain_level = 10000000;
                else
                    maintain_level = 10000000 - (int)((8000000 - g.gl.UserShip[g.gl.SelectedShipIdx].int_lifetime) * 0.25f);
                // Exactly one of the two ready flags ends up true: maintenance if int_maintenance
                // is below the threshold, otherwise navigation.
                g.gl.UserShip[g.gl.SelectedShipIdx].maintain_ready = false;
                g.gl.UserShip[g.gl.SelectedShipIdx].navigate_ready = false;
                if (g.gl.UserShip[g.gl.SelectedShipIdx].int_maintenance < maintain_level)
                    g.gl.UserShip[g.gl.SelectedShipIdx].maintain_ready = true;
                else
                    g.gl.UserShip[g.gl.SelectedShipIdx].navigate_ready = true;

                g.port_vc._ShipInfo.updateView();

                OnClose();
            }
            else if (content.Equals("not_anchor"))
            {
                ShowMessageBox(1, 2, null, true);
            }
            else
            {
                // An unrecognised reply resets the working route to the saved state before showing
                // the error.
                this.OnCancel();
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == REQUEST.CANCEL_REGULAR_OPERATION)
        {
            if (content.Equals("cancel_regular_operation_ok"))
            {
                // Clearing the operation also clears both port-stop settings, so the check marks
                // read as off afterwards.
                g.gl.UserShip[g.gl.SelectedShipIdx].regular_operation = 0;
                g.gl.UserShip[g.gl.SelectedShipIdx].port[2] = -1;
                g.gl.UserShip[g.gl.SelectedShipIdx].port[3] = -1;
                g.gl.UserShip[g.gl.SelectedShipIdx].port[4] = -1;
                g.gl.UserShip[g.gl.SelectedShipIdx].next_port_stop_time = 0;
                g.gl.UserShip[g.gl.SelectedShipIdx].every_port_stop = 0;

                g.port_vc._ShipInfo.updateView();

                OnClose();
            }
            else if (content.Equals("now_navigating"))	// ADD 20130922
            {
                ShowMessageBox(1, 2, null, true);
            }
            else
            {
                this.OnCancel();
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == REQUEST.CHANGE_SPEED)
        {
            // Only the last token of the reply, split on a backtick and a space, is compared;
            // earlier tokens are not read.
            string[] toks = System.Text.RegularExpressions.Regex.Split(content, "` ");
            if (toks[toks.Length - 1].Equals("change_speed_ok"))
            {
                g.gl.UserShip[g.gl.SelectedShipIdx].speed = temp_ship_speed;
                g.port_vc._ShipInfo.updateView();
                g.port_vc._PortInfo.gameObject.SetActive(true);
                Destroy(gameObject);
            }
            else
            {
                // When the server rejects the speed change, the working speed goes back to the
                // saved value and the screen stays open.
                temp_ship_speed = g.gl.UserShip[g.gl.SelectedShipIdx].speed;
                this.updateView();
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == REQUEST.CHANGE_REGULAR_PORT)
        {
            if (content.Equals("change_regular_port_ok"))
            {
                g.gl.UserShip[g.gl.SelectedShipIdx].port[2] = temp_port_a;
                g.gl.UserShip[g.gl.SelectedShipIdx].port[3] = temp_port_b;
                g.gl.UserShip[g.gl.SelectedShipIdx].port[4] = temp_port_c;
                g.gl.UserShip[g.gl.SelectedShipIdx].speed = temp_ship_speed;
                // The ship becomes ready to sail again only if it is in operation, has status 0
                // and is not waiting for maintenance.
                if (g.gl.UserShip[g.gl.SelectedShipIdx].regular_operation == 1 && g.gl.UserShip[g.gl.SelectedShipIdx].status == 0 && g.gl.UserShip[g.gl.SelectedShipIdx].maintain_ready == false)
                    g.gl.UserShip[g.gl.SelectedShipIdx].navigate_ready = true;

                g.port_vc._ShipInfo.updateView();
                OnClose();
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == REQUEST.UPDATE_NEXT_PORT_STOP)
        {
            if (content.Equals("update_next_port_stop_ok"))
            {
                // Both stop flags are cleared first, so turning one on always turns the other off.
                // next_port_stop_time takes the local current time at reply, not the value that
                // was sent.
                g.gl.UserShip[g.gl.SelectedShipIdx].next_port_stop_time = 0;
                g.gl.UserShip[g.gl.SelectedShipIdx].every_port_stop = 0;
                if (port_stop > 0)
                    g.gl.UserShip[g.gl.SelectedShipIdx].next_port_stop_time = g.gl.CurrentTime;
                else if (port_stop == -1)
                    g.gl.UserShip[g.gl.SelectedShipIdx].every_port_stop = 1;

                updateView();

                // The main view's ship list is refreshed only if that view exists.
                if (g.game_main_vc != null)
                    g.game_main_vc.UpdateShipList();
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
    }

    /// <summary>
    /// If the ship is operating with status 0 and the slider speed differs from the saved speed,
    /// the screen sends a speed change and stays open; the CHANGE_SPEED reply then destroys it.
    /// Otherwise it restores the port panel, clears the global entry and destroys itself at once.
    /// </summary>
    public void OnClose()
    {
        if (g.gl.UserShip[g.gl.SelectedShipIdx].regular_operation == 1 && g.gl.UserShip[g.gl.SelectedShipIdx].status == 0 && temp_ship_speed != g.gl.UserShip[g.gl.SelectedShipIdx].speed)
        {
            request_idx = REQUEST.CHANGE_SPEED;
            string content = string.Format("{0}` {1}` {2}` {3}` {4}` {5}` {6}", Global.GetRequestID(),
                g.gl.UserShip[g.gl.SelectedShipIdx].idx, temp_ship_speed, 0, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);

            RequestToServer("ship/change_speed_1.php", content, true, -1);
        }
        else
        {
            g.port_vc._PortInfo.gameObject.SetActive(true);
            g.regular_operation_vc = null;
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Opens help page 2 through the game manager.
    /// </summary>
    public void OnHelp()
    {	// ADD 20130122
        g.gl.HelpIdx = 2;
        g.game_mgr.LoadHelpVC(-1);
    }
}
