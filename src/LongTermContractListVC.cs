/*
 * Shows the player's long-term contracts as a sortable, filterable scroll list.
 * LongTermContractListVC sorts g.gl.UserLongContract into index lists by derived ship type, works
 * out a display position for each entry and passes that order to a ScrollViewController, which
 * calls LongTermContractListUnit.UpdateUnit for each visible row. InitView registers the
 * controller in g.long_term_contract_list_vc, and rows filled through UpdateUnit read the lists,
 * the active tab and the shading flags through that global, so InitView has to run before those
 * rows update. A row reports a tap or a delete by setting selectedContractIdx and then calling the
 * controller through unit_controller. Tab and sort choices are stored in g.gl, and sort choices
 * also in PlayerPrefs, so the window reopens in the same state.
 */
using ExtensionMethods;
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// One scroll row for a single contract: main_idx holds the entry position that the scroll view
/// passes in, and array_idx holds the contract's index in g.gl.UserLongContract.
/// </summary>
public class LongTermContractListUnit : ScrollViewUnit
{
    public Image imageBackground;

    public Image frameItem;
    public Image imageItem;

    public Text textItem;
    public Image imageFromPort;
    public Text textFromPort;
    public Image imageToPort;
    public Text textToPort;
    public Image imageShipIcon;
    public Text textShipNum;
    public Text textContractTime;
    public Text textWeight;
    public Text textTotalWeight;

    public Slider sliderTime;
    public Image imageSliderTime;
    public Slider sliderShipmentWeight;
    public Image imageSliderShipmentWeight;
    public Slider sliderWeight;
    public Image imageSliderWeight;
    public Text textYearText;
    public Text textOneTimeWeight;
    public GameObject imageWeight;
    public GameObject contractState;

    public GameObject imageWarning;

    public Button buttonUnit;
    public Button buttonDelete;
    public Text textButtonDelete;

    /// <summary>
    /// Two backgrounds; route sorting alternates between them per route group.
    /// </summary>
    public Sprite[] spriteBackground;

    /// <summary>
    /// Index into g.gl.UserLongContract. It is set either through the current tab's list
    /// (UpdateUnit) or directly (UpdateUnitOfArrayIdx), always before updateView reads it.
    /// </summary>
    private int array_idx;

    /// <summary>
    /// main_idx is a position in the current tab's row of userLongContractListByShipType, not a
    /// contract index. It is resolved to array_idx first because updateView reads only array_idx.
    /// </summary>
    public override void UpdateUnit(int _main_idx)       // ScrollViewController에서 직접 호출
    {
        main_idx = _main_idx;
        array_idx = g.long_term_contract_list_vc.userLongContractListByShipType[g.long_term_contract_list_vc.defaultSelectedShipType, main_idx];
        updateView();

        if (g.long_term_contract_list_vc != null)
        {
            // Alternating shading is only used with route sorting (sort_by 0), where GetOrder
            // fills spriteScrollUnit per entry; the other sort keys give every row the first
            // sprite.
            if (g.long_term_contract_list_vc.sort_by != 0)
            {
                imageBackground.sprite = spriteBackground[0];
            }
            else
            {
                if (g.long_term_contract_list_vc.spriteScrollUnit[_main_idx])
                {
                    imageBackground.sprite = spriteBackground[0];
                }
                else
                {
                    imageBackground.sprite = spriteBackground[1];
                }
            }
        }
    }
    /// <summary>
    /// Fills the widgets from the contract at array_idx. Each status branch sets the visibility of
    /// the delete button, the warning, the weight panel and the state panel itself, so a reused row
    /// never keeps the previous contract's layout.
    /// </summary>
    private void updateView()
    {
        // Derived ship type is item / 30, plus one from item 70 upward. For example, item 45 gives
        // 1, item 65 gives 2 and item 75 gives 2 + 1 = 3. checkContract uses the same rule, so the
        // frame colour matches the tab that lists the contract.
        int ship_type = g.gl.UserLongContract[array_idx].item / 30;

        if (g.gl.UserLongContract[array_idx].item >= 70)
        {
            ship_type += 1;
        }
       
        frameItem.color = g.gl.Color_Wharfs[ship_type];
        imageItem.sprite = g.gl.ContractItemSmall[g.gl.UserLongContract[array_idx].item];
        textItem.text = g.sub_lang.getString(string.Format("item_{0}", g.gl.UserLongContract[array_idx].item));
        imageFromPort.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserLongContract[array_idx].port_from].country_idx);
        textFromPort.text = g.gl.PortInfo[g.gl.UserLongContract[array_idx].port_from].name;
        imageToPort.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserLongContract[array_idx].port_to].country_idx);
        textToPort.text = g.gl.PortInfo[g.gl.UserLongContract[array_idx].port_to].name;

        // Counts the player's ships that are in regular operation, have a model of this ship type
        // and have a route containing the contract's leg from port_from to port_to.
        int serving_ship_num = 0;

        for (int i = 0; i < g.gl.User.ship_num; i++)
        {
            if (g.gl.UserShip[i].regular_operation == 1 &&
               g.gl.ShipInfo[g.gl.UserShip[i].model].type == ship_type)
            {
                // port[4] >= 0 marks a three-stop route. Its legs 2 to 3, 3 to 4 and 4 to 2 are
                // matched only in that travel direction.
                if (g.gl.UserShip[i].port[4] >= 0)
                {
                    if (g.gl.UserShip[i].port[2] == g.gl.UserLongContract[array_idx].port_from &&
                        g.gl.UserShip[i].port[3] == g.gl.UserLongContract[array_idx].port_to ||
                        g.gl.UserShip[i].port[3] == g.gl.UserLongContract[array_idx].port_from &&
                        g.gl.UserShip[i].port[4] == g.gl.UserLongContract[array_idx].port_to ||
                        g.gl.UserShip[i].port[4] == g.gl.UserLongContract[array_idx].port_from &&
                        g.gl.UserShip[i].port[2] == g.gl.UserLongContract[array_idx].port_to)
                    {
                        serving_ship_num++;
                    }
                }
                else
                {
                    // Two-stop route: the ship shuttles between port[2] and port[3], so the leg
                    // matches in either direction.
                    if (g.gl.UserShip[i].port[2] == g.gl.UserLongContract[array_idx].port_from &&
                        g.gl.UserShip[i].port[3] == g.gl.UserLongContract[array_idx].port_to ||
                        g.gl.UserShip[i].port[3] == g.gl.UserLongContract[array_idx].port_from &&
                        g.gl.UserShip[i].port[2] == g.gl.UserLongContract[array_idx].port_to)
                    {
                        serving_ship_num++;
                    }
                }
            }
        }
        // A red ship count flags that no ship currently serves this contract's leg.
        if (serving_ship_num > 0)
        {
            imageShipIcon.color = Color.white;
            textShipNum.color = Color.white;
        }
        else
        {
            imageShipIcon.color = Color.red;
            textShipNum.color = Color.red;
        }
        textShipNum.text = string.Format("{0}", serving_ship_num);

        // The per-trip tonnage is computed by Function.OneTimeWeightByLongContract from the ship
        // type, the yearly weight and both ports; only the formatting happens here.
        textOneTimeWeight.text = string.Format("{0} t", Currency.currency(Function.OneTimeWeightByLongContract(ship_type, g.gl.UserLongContract[array_idx].weight_year, g.gl.UserLongContract[array_idx].port_to, g.gl.UserLongContract[array_idx].port_from)));

        // Status 0 uses the waiting text: the time bar counts days since contract_time and is
        // drawn red, and both weight bars stay empty.
        if (g.gl.UserLongContract[array_idx].status == 0)
        {
            imageWeight.SetActive(false);
            contractState.SetActive(true);
            imageWarning.SetActive(true);
            textContractTime.text = string.Format("{0} / {1} {2}  -  {3}", g.gl.UserLongContract[array_idx].current_period, g.gl.UserLongContract[array_idx].period, g.sub_lang.getString("year"), g.sub_lang.getString("long_term_contract_wait"));
            buttonDelete.gameObject.SetActive(false);

            int contract_start = g.gl.UserLongContract[array_idx].contract_time;
            float contract_period_day = DateFunc.getDayInterval(contract_start, g.gl.CurrentTime);

            // Fraction of a 365-day year that has passed; for example, 73 days gives 0.2.
            sliderTime.value = contract_period_day / 365f;
            sliderShipmentWeight.value = 0f;
            sliderWeight.value = 0f;

            imageSliderTime.color = new Color(1f, 49f / 255f, 49f / 255f, 0.6f);

            textYearText.text = string.Format("{0}", g.sub_lang.getString("year"));
        }
        else if (g.gl.UserLongContract[array_idx].status == 2)
        {
            // Status 2 uses the completed text: only the delete button stays, and its label is
            // refreshed.
            imageWeight.SetActive(false);
            contractState.SetActive(false);
            imageWarning.SetActive(false);
            textContractTime.text = string.Format("{0} / {1} {2}  -  {3}", g.gl.UserLongContract[array_idx].current_period, g.gl.UserLongContract[array_idx].period, g.sub_lang.getString("year"), g.sub_lang.getString("long_term_contract_complete"));
            buttonDelete.gameObject.SetActive(true);
            textButtonDelete.text = g.sub_lang.getString("delete");
        }
        else if (g.gl.UserLongContract[array_idx].status == 3)
        {
            // Status 3 is a failure. current_period 0 selects the not-started text, and any later
            // period selects the not-completed text.
            imageWeight.SetActive(false);
            contractState.SetActive(false);
            imageWarning.SetActive(true);

            if (g.gl.UserLongContract[array_idx].current_period == 0)
            {
                textContractTime.text = string.Format("{0} / {1} {2}  -  {3}", g.gl.UserLongContract[array_idx].current_period, g.gl.UserLongContract[array_idx].period, g.sub_lang.getString("year"), g.sub_lang.getString("long_term_contract_fail_non_start"));
            }
            else
            {
                textContractTime.text = string.Format("{0} / {1} {2}  -  {3}", g.gl.UserLongContract[array_idx].current_period, g.gl.UserLongContract[array_idx].period, g.sub_lang.getString("year"), g.sub_lang.getString("long_term_contract_fail_non_complete"));
            }
            buttonDelete.gameObject.SetActive(true);
            textButtonDelete.text = g.sub_lang.getString("delete");
        }
        else
        {
            // Any other status is an active contract with its progress bars shown.
            buttonDelete.gameObject.SetActive(false);
            imageWeight.SetActive(true);
            contractState.SetActive(true);
            imageWarning.SetActive(false);
            textContractTime.text = string.Format("{0} / {1} {2}", g.gl.UserLongContract[array_idx].current_period, g.gl.UserLongContract[array_idx].period, g.sub_lang.getString("year"));
            textWeight.text = string.Format("{0}", Currency.currency(g.gl.UserLongContract[array_idx].complete_weight));
            textTotalWeight.text = string.Format(" / {0}t", Currency.currency(g.gl.UserLongContract[array_idx].weight_year));
            // Places the " / total" text directly after the current-weight text, whose width
            // changes with the number shown.
            textTotalWeight.rectTransform.anchoredPosition = new Vector2(textWeight.preferredWidth, 0);

            // Start of the current contract year is start_time plus 365 days for each finished
            // period; for example, current_period 3 adds 730 days. The time bar then shows how
            // much of that year has passed.
            int add_day = 365 * (g.gl.UserLongContract[array_idx].current_period - 1);
            int contract_start = DateFunc.getDateSince(g.gl.UserLongContract[array_idx].start_time, add_day);
            float contract_period_day = DateFunc.getDayInterval(contract_start, g.gl.CurrentTime);

            sliderTime.value = contract_period_day / 365f;
            // Both weight bars are fractions of weight_year: shipment_weight is drawn faint behind
            // complete_weight.
            sliderShipmentWeight.value = (float)g.gl.UserLongContract[array_idx].shipment_weight / (float)g.gl.UserLongContract[array_idx].weight_year;
            sliderWeight.value = (float)g.gl.UserLongContract[array_idx].complete_weight / (float)g.gl.UserLongContract[array_idx].weight_year;

            imageSliderTime.color = new Color(84f / 255f, 174f / 255f, 1f, 0.6f);

            // Colour rule: a reached target turns the bars light green. Otherwise, time further
            // along than delivered weight (time 0.6 against weight 0.4, for example) turns them
            // orange-red, and anything else is green.
            if (sliderWeight.value >= 1.0f)
            {
                imageSliderShipmentWeight.color = new Color(50f / 255f, 1f, 0, 0.3f);
                imageSliderWeight.color = new Color(170f / 255f, 1, 170f / 255f);
            }
            else if (sliderTime.value > sliderWeight.value)
            {
                imageSliderShipmentWeight.color = new Color(1f, 50f / 255f, 0f, 0.3f);
                imageSliderWeight.color = new Color(1f, 50f / 255f, 0);
            }
            else
            {
                imageSliderShipmentWeight.color = new Color(50f / 255f, 210f / 255f, 0, 0.3f);
                imageSliderWeight.color = new Color(50f / 255f, 210f / 255f, 0);
            }
            textYearText.text = string.Format("{0}", g.sub_lang.getString("year"));
        }
    }
    public void OnSelectUnit()
    {
        // Stores the tapped contract's index in the controller before the call, because
        // SelectContractUnit does not use main_idx.
        g.long_term_contract_list_vc.selectedContractIdx = g.long_term_contract_list_vc.userLongContractListByShipType[g.long_term_contract_list_vc.defaultSelectedShipType, main_idx];
        ((LongTermContractListVC)unit_controller).SelectContractUnit(main_idx);   // ScrollViewUnit에서 ScrollViewController에 접근
    }
    public void OnDeleteUnit()
    {
        // Same lookup as OnSelectUnit. DeleteContractUnit reads selectedContractIdx both to build
        // the request and to remove the contract, so it has to be set first.
        g.long_term_contract_list_vc.selectedContractIdx = g.long_term_contract_list_vc.userLongContractListByShipType[g.long_term_contract_list_vc.defaultSelectedShipType, main_idx];
        ((LongTermContractListVC)unit_controller).DeleteContractUnit(main_idx);   // ScrollViewUnit에서 ScrollViewController에 접근
    }
    public override void Selected(bool selected)     // unit_controller에서 자신을 셀렉트 했는지 확인
    {
        // Adds nothing to the base behaviour.
        base.Selected(selected);
    }
    /// <summary>
    /// Shows one contract by its direct index, without the tab lists, as a read-only row. After
    /// updateView the tap is disabled and the delete button and warning are hidden, overriding
    /// whatever the status branch set.
    /// </summary>
    public void UpdateUnitOfArrayIdx(int array_idx)
    {
        this.array_idx = array_idx;
        updateView();

        buttonUnit.interactable = false;
        buttonDelete.gameObject.SetActive(false);
        imageWarning.SetActive(false);
    }
}
//--------------------------------------------------------------------------
public class LongTermContractListVC : NetworkObject
{
    public GameObject objSortByExpanded;

    public Text textTitle;
    public Button buttonAll;
    public Text textButtonAll;
    public Button[] buttonShipType;
    public Sprite[] spriteButtonShipType;
    public Image[] imageContractNum;
    public Text[] textContractNum;
    //-----
    public Text textSortBy;
    public Button[] buttonSortBy;
    public Sprite[] spriteSortBy;
    //-----
    public RectTransform rectTrSortOrder;

    /// <summary>
    /// Scroll view that lays out rows in the order GetOrder returns.
    /// </summary>
    public ScrollViewController scrollView;
    //-----
    private int sort_order;
    [HideInInspector]
    public int sort_by;
    /// <summary>
    /// Whether the sort-key panel is open; updateView mirrors this value.
    /// </summary>
    private bool show_sort_by;
    private string[] string_sort_by;
    [HideInInspector]
    public int defaultSelectedShipType = 0;

    [HideInInspector]
    public int[] userLongContractNumByShipType = new int[5];
    [HideInInspector]
    public int[,] userLongContractListByShipType = new int[5, Global.MaxLongContractNum];
    [HideInInspector]
    public int selectedContractIdx = -1;

    /// <summary>
    /// 0 lists all contracts and 1 lists only those with the selected port at either end;
    /// OnSearchContract toggles it.
    /// </summary>
    private int contract_list_type;
    [HideInInspector]
    public bool[] spriteScrollUnit = new bool[Global.MaxLongContractNum];
    /// <summary>
    /// Current shading flag during route sorting. It flips between groups and keeps its value
    /// between calls.
    /// </summary>
    private bool spriteChange;

    public UnityEvent close_event;





    /// <summary>
    /// Labels for the filter toggle button, indexed by contract_list_type.
    /// </summary>
    string[] stringButtonContractState = new string[2];

    /// <summary>
    /// Creating the event here lets listeners added right after instantiation attach before Start
    /// runs; it replaces any instance set in the Inspector.
    /// </summary>
    private void Awake ()
    {
        close_event = new UnityEvent();
    }
    void Start ()
    {
        // Order matters here: InitView registers the global and fills the sort labels that
        // updateView reads, and updateContractList needs the counts built there.
        g.gl.PlayEffect(SFX.OPEN_WINDOW);

        // Each opening mode keeps its own saved tab. Only the non-port mode restores the saved
        // scroll offset, and it calls ScrollViewDidScroll once the list is set up.
        if(g.gl.LongTermContractListByPort == false)
        {
            defaultSelectedShipType = g.gl.SaveLongContractShipType;
            scrollView.rectTrScrollLayer.anchoredPosition = new Vector2(0, g.gl.SaveContractBidScrollOffset);
        }
        else
        {
            defaultSelectedShipType = g.gl.SaveAllLongContractShipType;
        }

        InitView();
        updateView();
        updateContractList(defaultSelectedShipType);
        if (g.gl.LongTermContractListByPort == false)
        {
            scrollView.ScrollViewDidScroll();
        }
    }

    void OnDestroy()
    {
        // Drops any listeners still attached when the window is destroyed.
        if (close_event != null)
            close_event.RemoveAllListeners();
    }

    void InitView ()
    {
        // Registration needs to happen before the scroll view creates rows, because rows reach
        // this controller through the global.
        g.long_term_contract_list_vc = this;
        string_sort_by = new string[3];
        string_sort_by[0] = g.sub_lang.getString("route");
        string_sort_by[1] = g.sub_lang.getString("arrival_city");
        string_sort_by[2] = g.sub_lang.getString("departure_city");
        for (int i = 0; i < 3; i++)
            buttonSortBy[i].GetComponentInChildren<Text>().text = string_sort_by[i];

        for(int i = 0; i<5;i++)
        {
            userLongContractNumByShipType[i] = 0;
        }
        // Row 0 starts at the total count; checkContract recomputes all the counts right after.
        userLongContractNumByShipType[0] = g.gl.UserLongContractNum;

        if (g.gl.LongTermContractListByPort == false)
        {
            // Outside port mode the toggle is hidden and contract_list_type keeps its initial 0,
            // so every contract is listed.
            sort_by = g.gl.SaveAllLongContractSortType;
            sort_order = g.gl.SaveAllLongContractSortReverse;
            buttonAll.gameObject.SetActive(false);

            checkContract();
        }
        else
        {
            sort_by = g.gl.SaveLongContractSortType;
            sort_order = g.gl.SaveLongContractSortReverse;
            buttonAll.gameObject.SetActive(true);
            // 계약리스트 버튼 초기화
            stringButtonContractState[0] = g.sub_lang.getString("all");
            stringButtonContractState[1] = g.sub_lang.getString("current_port");
            contract_list_type = g.gl.SaveLongContractListShowType;
            searchContractByType(contract_list_type);
        }
        // The count and order come from the tab restored in Start; GetOrder also saves the current
        // sort settings.
        scrollView.Init(this, 14, userLongContractNumByShipType[defaultSelectedShipType],GetOrder()); //unit_controller에 자신을 등록
    }

    public void OnSearchContract()
    {
        // Toggles between 0 and 1; the choice is saved only in g.gl, not in PlayerPrefs.
        contract_list_type = (contract_list_type + 1) % 2;
        g.gl.SaveLongContractListShowType = contract_list_type;
        searchContractByType(contract_list_type);
    }

    /// <summary>
    /// Both callers pass contract_list_type. type picks the button label, while checkContract reads
    /// the field itself to choose the filter.
    /// </summary>
    void searchContractByType(int type)
    {
        for (int i = 0; i < 5; i++)
        {
            userLongContractNumByShipType[i] = 0;
        }    
        checkContract();

        textButtonAll.text = stringButtonContractState[type];
        updateContractList(defaultSelectedShipType);
    }

    /// <summary>
    /// Resets all counts, rebuilds every row from the contracts and then updates each tab's badge
    /// and tint.
    /// </summary>
    void checkContract()
    {
        for (int i = 0; i < 5; i++)
        {
            userLongContractNumByShipType[i] = 0;
        }

        if (contract_list_type == 0)
        {
            // All contracts: row 0 is the identity list, so three contracts give 0, 1, 2.
            for (int i = 0; i < g.gl.UserLongContractNum; i++)
            {
                int ship_type = g.gl.UserLongContract[i].item / 30;
                if (g.gl.UserLongContract[i].item >= 70)
                {
                    ship_type += 1;
                }
                userLongContractListByShipType[0, i] = i;
                userLongContractListByShipType[ship_type, userLongContractNumByShipType[ship_type]] = i;
                userLongContractNumByShipType[0] += 1;
                userLongContractNumByShipType[ship_type] += 1;
            }
        }
        else
        {
            for (int i = 0; i < g.gl.UserLongContractNum; i++)
            {
                // Port filter: contracts whose two ports are the same are skipped, and the rest
                // are kept when either end is the selected port.
                if (g.gl.UserLongContract[i].port_from != g.gl.UserLongContract[i].port_to)
                {
                    if (g.gl.UserLongContract[i].port_from == g.gl.SelectedPortIdx ||
                        g.gl.UserLongContract[i].port_to == g.gl.SelectedPortIdx)
                    {
                        int ship_type = g.gl.UserLongContract[i].item / 30;
                        if (g.gl.UserLongContract[i].item >= 70)
                        {
                            ship_type += 1;
                        }
                        userLongContractListByShipType[0, userLongContractNumByShipType[0]] = i;
                        userLongContractListByShipType[ship_type, userLongContractNumByShipType[ship_type]] = i;
                        userLongContractNumByShipType[0] += 1;
                        userLongContractNumByShipType[ship_type] += 1;
                    }
                }
            }
        }


        for (int i = 0; i < 5; i++)
        {
            // A tab with contracts shows its count badge in white; an empty tab is greyed and has
            // no badge.
            if (userLongContractNumByShipType[i] > 0)
            {
                imageContractNum[i].gameObject.SetActive(true);
                textContractNum[i].text = userLongContractNumByShipType[i].ToString();

                buttonShipType[i].image.color = Color.white;
            }
            else
            {
                imageContractNum[i].gameObject.SetActive(false);
                buttonShipType[i].image.color = Color.gray;
            }
        }
    }

    public void updateView()
    {
        textTitle.text = string.Format("{0}", g.sub_lang.getString("long_term_contract_list"));

        // Refreshes the sort header: panel visibility, arrow direction, key label and the
        // highlighted key button.
        objSortByExpanded.SetActive(show_sort_by);

        // Ascending shows the arrow unrotated; descending turns it by 180 degrees.
        if (sort_order == 0)
            rectTrSortOrder.localRotation = Quaternion.identity;
        else
            rectTrSortOrder.localRotation = Quaternion.Euler(0f, 0f, 180f);

        textSortBy.text = string_sort_by[sort_by];

        for (int i = 0; i < 3; i++)
        {
            if (i == sort_by)
                buttonSortBy[i].image.sprite = spriteSortBy[1];
            else
                buttonSortBy[i].image.sprite = spriteSortBy[0];
        }
    }

    public void updateContractList(int ship_type)
    {
        // Highlights only the chosen tab.
        for (int i = 0; i < 5; i++)
        {
            buttonShipType[i].image.sprite = spriteButtonShipType[0];
        }

        buttonShipType[ship_type].image.sprite = spriteButtonShipType[1];

        if (g.gl.LongTermContractListByPort == false)
        {
            g.gl.SaveLongContractShipType = ship_type;
        }
        else
        {
            g.gl.SaveAllLongContractShipType = ship_type;
        }

        // defaultSelectedShipType has to be set before GetOrder, which sizes and fills its result
        // from that tab's row.
        defaultSelectedShipType = ship_type;

        scrollView.SetItemOrder(GetOrder());
    }

    public void SelectedShipType(int ship_type)
    {
        // Scrolls back to the top before switching tabs.
        g.gl.PlayEffect(SFX.TAB);

        scrollView.rectTrScrollLayer.anchoredPosition = Vector2.zero;
        scrollView.ScrollViewDidScroll();
        updateContractList(ship_type);
    }

    /// <summary>
    /// Returns each entry's display position for the current tab: order_list[k] = p puts entry k at
    /// row p. As a side effect it saves the sort settings to g.gl and PlayerPrefs.
    /// </summary>
    private int[] GetOrder()
    {
        int[] order_list = new int[userLongContractNumByShipType[defaultSelectedShipType]];
        int list_num = userLongContractNumByShipType[defaultSelectedShipType];

        for (int i = 0; i < order_list.Length; i++)
            order_list[i] = 0;

        // In route sorting, 0 also marks an entry as unplaced. Entry 0 always takes position 0 in
        // the first pass, so every later scan starts at j = 1.
        if (sort_by == 0)     // 항로별 정렬
        {
            int list_order = 0;
            int from_port = 0;
            int to_port = 0;

            // Route chosen to start the next group; -1 means none has been picked in this pass.
            int from_port_line = -1;
            int to_port_line = -1;

            // Set once the current group has placed entries, so that adopting the next group flips
            // the shading.
            bool first_add = false;

            // 항로별 출도착항 정렬
            // A pass places the group that the pass before it chose: one pass more than rows.
            for (int i = 0; i <= list_num && list_num > 0; i++)
            {
                if (i > 0)  // 두번째 부터
                {
                    // Adopts the group chosen in the previous pass, flipping the shading if the
                    // finished group placed entries so neighbouring groups alternate backgrounds.
                    // No group is chosen yet in the second pass, so the first contract's route is
                    // scanned for matches there.
                    if (from_port_line != -1)
                    {
                        from_port = from_port_line;
                        to_port = to_port_line;

                        if (first_add == true)
                        {
                            spriteChange = !spriteChange;
                            first_add = false;
                        }
                           
                    }

                    from_port_line = -1;

                    // Places every unplaced entry that has the same route as the current group.
                    for (int j = 1; j < list_num; j++)        //왕복   (같은항로)
                    {
                        if (order_list[j] == 0)
                        {
                            if(from_port == g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, j]].port_from && 
                                to_port == g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, j]].port_to)
                            {             
                                order_list[j] = list_order;
                                spriteScrollUnit[j] = spriteChange;
                                list_order += 1;

                                first_add = true;
                            }
                        }
                    }


                    // Entries on the reverse route join the same group and shading. Among the
                    // others, the first unplaced entry leaving the same departure port is chosen
                    // to start the next group.
                    for (int j = 1; j < list_num; j++)        //왕복   (같은항로)
                    {
                        if (order_list[j] == 0)
                        {
                            if (from_port == g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, j]].port_to && to_port == g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, j]].port_from)
                            {
                                order_list[j] = list_order;
                                spriteScrollUnit[j] = spriteChange;
                                list_order += 1;
                            }
                            else
                            {
                                if (from_port_line == -1)//같은 출발항가진 항구정렬
                                {
                                    if (from_port == g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, j]].port_from)
                                    {
                                        from_port_line = g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, j]].port_from;     // from_port - 획인된 토탈 리스트만큼들어가있음
                                        to_port_line = g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, j]].port_to;
                                    }
                                }
                            }
                        }
                    }


                    if (from_port_line == -1)
                    {
                        // If no entry shares the departure port, the first unplaced entry starts
                        // the next group. Once all entries are placed, from_port_line stays -1 and
                        // the remaining passes add nothing.
                        for (int j = 1; j < list_num; j++)      //같은 항로가 더이상 없을때 
                        {
                            if (order_list[j] == 0)
                            {
                                from_port_line = g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, j]].port_from;     // from_port - 획인된 토탈 리스트만큼들어가있음
                                to_port_line = g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, j]].port_to;
                                break;
                            }
                        }
                    }
                        
                }
                else      // _idx == 0
                {       
                    // order_list[0] is 0 here, so the lookups read entry 0's route.
                    order_list[i] = list_order;

                    from_port = g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, order_list[i]]].port_from;     //from_port - 계약의 수만큼 들어가있음
                    to_port = g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, order_list[i]]].port_to;
                    spriteScrollUnit[i] = spriteChange;
                    list_order += 1;

                    first_add = true;
                }
            }

            // Current-port list only: while positions remain, entries ending at the last group's
            // departure port take the next positions, and each one flips the shading.
            if (contract_list_type == 1)
            {
                for (int i = 0; i < list_num; i++)
                {//왔던 항구로 돌아감
                    if (list_order < list_num)
                    {
                        if (order_list[i] == 0 && from_port == g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, i]].port_to)
                        {
                            order_list[i] = list_order;
                            spriteChange = !spriteChange;
                            spriteScrollUnit[i] = spriteChange;
                            list_order += 1;
                        }
                    }
                    else
                    {
                        break;
                    }                
                }
            }
        }
        else if (sort_by == 1)    // 도착항 별 정렬
        {
            // Pairwise ranking by arrival name. In each pair, the entry whose name sorts later
            // (ordinal comparison) gains one, so each value counts the entries placed before it,
            // and ties keep the earlier entry first. For example, names C, A, B give 2, 0, 1.
            for (int i = 0; i < list_num - 1; i++)
            {
                for (int j = i + 1; j < list_num; j++)
                {
                    if (string.CompareOrdinal(g.gl.PortInfo[g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, i]].port_to].name, g.gl.PortInfo[g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, j]].port_to].name) > 0)
                        order_list[i] += 1;
                    else
                        order_list[j] += 1;
                }
            }
        }
        else if (sort_by == 2)   // 출발 도착항 정렬
        {

            // Same ranking, using the departure port name.
            for (int i = 0; i < list_num - 1; i++)
            {
                for (int j = i + 1; j < list_num; j++)
                {
                    if (string.CompareOrdinal(g.gl.PortInfo[g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, i]].port_from].name, g.gl.PortInfo[g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, j]].port_from].name) > 0)
                        order_list[i] += 1;
                    else
                        order_list[j] += 1;
                }
            }
        }

        // Mirrors the positions for descending order; with 3 entries, 2, 0, 1 becomes 0, 2, 1.
        // This applies to route sorting too.
        if (sort_order == 1)
        {
            int[] order_list_to_asc = (Int32[])order_list.Clone();
            for (int i = 0; i < order_list.Length; i++)
            {
                order_list[i] = order_list.Length - order_list_to_asc[i] - 1;
            }
        }

        // Each opening mode has its own saved pair, written both to g.gl and to PlayerPrefs.
        if (g.gl.LongTermContractListByPort == false)
        {
            g.gl.SaveAllLongContractSortType = sort_by;
            g.gl.SaveAllLongContractSortReverse = sort_order;
            PlayerPrefs.SetInt("SAVE_ALL_LONG_CONTRACT_TYPE", sort_by);
            PlayerPrefs.SetInt("SAVE_ALL_LONG_CONTRACT_REVERSE", sort_order);
        }
        else
        {
            g.gl.SaveLongContractSortType = sort_by;
            g.gl.SaveLongContractSortReverse = sort_order;

            PlayerPrefs.SetInt("SAVE_LONG_CONTRACT_TYPE", sort_by);
            PlayerPrefs.SetInt("SAVE_LONG_CONTRACT_REVERSE", sort_order);
        }

        return order_list;
    }

    public void SelectContractUnit(int main_idx)
    {
        // Opens the detail window above this one by giving its canvas the next sorting order.
        GameObject objView = GameObject.Instantiate(Resources.Load<GameObject>("Subview/Port/LongTermContractDetailVC"));
        objView.GetComponent<Canvas>().sortingOrder = GetComponent<Canvas>().sortingOrder + 1;
        LongTermContractDetailVC vcView = objView.GetComponent<LongTermContractDetailVC>();
        vcView.Load();
    }
    /// <summary>
    /// Records which request ResponseFromServer is answering; deletion is the only kind.
    /// </summary>
    private enum REQUEST { DELETE_CONTRACT };
    private REQUEST request_idx;
    public void DeleteContractUnit(int main_idx)
    {
        request_idx = REQUEST.DELETE_CONTRACT;

        // Fields are joined with a backtick and a space, the same separator that
        // ResponseFromServer splits on.
        string query = string.Format("{0}` {1}` {2}` {3}` {4}",
           Global.GetRequestID(),
           g.gl.UserLongContract[g.long_term_contract_list_vc.selectedContractIdx].idx,
           g.gl.CurrentTime,
           g.gl.UserID, 
           g.gl.Passwd);
        base.RequestToServer("port/delete_long_term_contract.php", query, false, -1);

        // Runs without waiting for the reply. It removes alarms with msg_index up to 6 whose first
        // argument is this contract's idx, walking backwards so RemoveAt does not skip an element.
        // It has to run before the shift below, which moves another contract into
        // selectedContractIdx.
        for (int i = g.gl.Alarm.Count - 1; i >= 0; i--)     // 계약관련 알람 지우기
        {
            if (g.gl.Alarm[i].msg_index <= 6)
            {
                if (g.gl.Alarm[i].arg[0] == g.gl.UserLongContract[g.long_term_contract_list_vc.selectedContractIdx].idx)
                {
                    g.gl.Alarm.RemoveAt(i);
                }
            }
        }

        // Removing the last entry only shrinks the count. Otherwise later entries move down one:
        // removing index 1 of 4 copies 2 to 1 and 3 to 2, and the count drops to 3.
        if (g.long_term_contract_list_vc.selectedContractIdx == g.gl.UserLongContractNum - 1)
        {
            g.gl.UserLongContractNum -= 1;
        }
        else
        {
            for (int j = g.long_term_contract_list_vc.selectedContractIdx; j < g.gl.UserLongContractNum - 1; j++)
            {
                g.gl.UserLongContract[j] = g.gl.UserLongContract[j + 1];
            }
            g.gl.UserLongContractNum -= 1;
        }

        // Stored indices no longer match after the shift, so the rows are rebuilt and the order
        // recomputed.
        checkContract();
        updateContractList(defaultSelectedShipType);
    }


    protected override void ResponseFromServer(string content)
    {
        // The list was already changed in DeleteContractUnit, so a successful reply needs no
        // further work; any other reply is shown as a network error.
        switch (request_idx)
        {
            case REQUEST.DELETE_CONTRACT:
                string[] result;
                // The last backtick-space field carries the status word.
                result = Regex.Split(content, "` ");
                if (result[result.Length - 1].Equals("delete_long_term_contract_ok"))
                { 
                    ;
                }
                else
                {
                    ShowNetworkErrorMessage(content);
                }
                break;
        }
    }

    public void HighlightContractUnit(int main_idx)      // scrollViewUnit에서 자기 셀을 선택
    {
        // Marks the row as selected in the scroll view and scrolls it into view.
        scrollView.SelectedMainIdx = main_idx;
        scrollView.SetContentOffset(main_idx);
    }
    
    public void UpdateScrollView()
    {
        scrollView.UpdateScrollView();
    }




    public void OnChangeSortOrder()
    {
        g.gl.PlayEffect(SFX.SORT);

        // Toggles between 0 and 1, turns the arrow and reorders the rows.
        sort_order = 1 - sort_order;
        updateView();
        scrollView.SetItemOrder(GetOrder());
    }

    public void OnShowSortBy()
    {
        // Only opens or closes the panel; the order stays the same until a key is chosen.
        show_sort_by = !show_sort_by;
        updateView();
    }

    public void OnChangeSortBy(int _sort_by)
    {
        g.gl.PlayEffect(SFX.SORT);

        sort_by = _sort_by;
        // Choosing a key also closes the panel.
        show_sort_by = false;
        updateView();
        scrollView.SetItemOrder(GetOrder());
    }

    public void OnClose()
    {
        // Clears the registration made in InitView. If a ship is selected, the port info panel
        // comes back, and the ship panel does too unless a port sub-building is shown. Listeners
        // run before the object is destroyed.
        g.long_term_contract_list_vc = null;

        if (g.port_vc != null && g.gl.SelectedShipIdx != -1)
        {
            g.port_vc._PortInfo.gameObject.SetActive(true);
            if (g.gl.SelectedShipIdx != -1 && g.port_vc.show_port_sub_building == false)
                g.port_vc._ShipInfo.gameObject.SetActive(true);
        }

        close_event.Invoke();
        Destroy(gameObject);
    }
    public void OnHelp()
    {
        // Sets the help topic index, then opens the help view.
        g.gl.HelpIdx = 5;
        g.game_mgr.LoadHelpVC(-1);
    }
}
