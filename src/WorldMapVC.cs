/*
 * Runs a touch-driven world map for picking ports and showing ship routes in one of four modes.
 * Init sets the mode and labels, and SetPort and SetSelectedShipIdx store the ports and ship.
 * Start reads all of these to build port buttons, info panels and route lines, so they need to run
 * before it. Each frame Update turns one-finger drags and two-finger pinches into map_center and
 * map_scale, which DrawMap and UpdateInfoPosition apply. The map wraps sideways: port buttons and
 * route lines get copies one map width apart, and panels move to the copy nearest the view. A tap
 * reaches OnTouchPort, and OnConfirm either posts a deploy request answered in ResponseFromServer
 * or raises the confirm event.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Vectrosity;

/// <summary>
/// Derives from NetworkObject for RequestToServer, ResponseFromServer and ShowNetworkErrorMessage;
/// the one request sent from here is the new-ship deployment.
/// </summary>
public class WorldMapVC : NetworkObject
{
    /// <summary>
    /// The mode picks the labels, buttons and tap behaviour. REGULAR_DEPARTURE ignores taps and
    /// shows a fixed route. In SELECT_HEADQUARTER, Start does not build port buttons and
    /// ShowPortInfo hides fuel prices.
    /// </summary>
    public enum MAP_MODE
    {
        SELECT_HEADQUARTER,
        DEPLOY_NEW_SHIP,
        UNREGULAR_DEPARTURE,
        REGULAR_DEPARTURE
    }
    /// <summary>
    /// Remembers which request is pending so that ResponseFromServer knows how to read the reply.
    /// </summary>
    private enum REQUEST
    {
        DEPLOY_NEW_SHIP,
    }
    /// <summary>
    /// Width of one map copy in anchored units. DrawMap wraps the pan position by this width times
    /// the scale, and InitPortDots places each port's second button this far to the side.
    /// </summary>
    private const float Map_Width = 1280.0f;
    /// <summary>
    /// Used for min_scale so the map fills the canvas height. For example, a canvas 1600 units high
    /// gives 1600 / 800 = 2.
    /// </summary>
    private const float Map_Height = 800.0f;
    private const float Selection_Enable_Zoom = 1.0f;

    [SerializeField]
    private class TouchEntityEvent : UnityEvent<int>
    {
    }
    public Transform prefabButtonPort;
    public Transform prefabHeadquarterDot;
    public Transform prefabBranchDot;

    public RectTransform rectTrCanvas;
    public RectTransform rectTrWorldMap;
    public RectTransform rectTrVectorLineFrame;
    public RectTransform rectTrRouteDistanceBg;
    public RectTransform rectTrExportItemGroup;
    public RectTransform[] rectTrPortInfo;
    public RectTransform[] rectTrPortSelection;
    public RectTransform[] rectTrExportItemsBg;
    public RectTransform[] rectTrFuelPriceBg;

    public Transform trPortContainer;

    public Text textTitle;
    public Text textDescription;
    public Text textShipInfo;
    public Text textRouteDistance;
    public Text[] textPortName;
    public Text[] textFuelPrice;

    public Image[] imageNationalFlag;
    public Image[] imageExportItems;

    public Button buttonConfirm;
    public Button buttonClose;
    public Button buttonLongContractList;

    /// <summary>
    /// Holds every VectorLine made by CreateVectorLine, so that RemoveRouteLine can destroy them
    /// before a new route is drawn.
    /// </summary>
    private List<VectorLine> route_lines;

    private Vector2 touch_pos;
    private Vector2 prev_touch_pos;
    private Vector2 touch_start_pos;
    /// <summary>
    /// Last per-frame drag delta in screen pixels. After a release, Update keeps applying it with
    /// decay so the map coasts.
    /// </summary>
    private Vector2 touch_vec;
    private float zoom_speed;
    private float drag_threshold;
    /// <summary>
    /// Set when a single touch ends, including after a drag, which starts the coasting in Update. A
    /// new pinch clears it, and so does a new single touch.
    /// </summary>
    private bool touch_end;

    /// <summary>
    /// Anchored position of the world map in canvas units; map_scale is its uniform local scale.
    /// </summary>
    private Vector2 map_center;
    private float map_scale;
    /// <summary>
    /// Converts screen pixels to canvas units so the map follows the finger whatever the screen
    /// resolution.
    /// </summary>
    private float canvas2screen_ratio;
    private Vector2 view_size;

    private UnityEngine.EventSystems.PointerEventData pointer_event_data;
    private List<UnityEngine.EventSystems.RaycastResult> raycast_results;

    private TouchEntityEvent touch_port_event;
    private UnityEvent touch_confirm_event;
    private UnityEvent touch_close_event;

    private MAP_MODE map_mode;
    /// <summary>
    /// A value of -1 means no port. port_from is the origin, port_to and port_to_next are the legs
    /// of a fixed route, selected_port is the last accepted tap, and current_port is the port under
    /// the pulsing rings.
    /// </summary>
    private int port_from = -1;
    private int port_to = -1;
    private int port_to_next = -1;
    private int selected_port = -1;
    private int current_port = -1;
    /// <summary>
    /// Map-space anchor of the port each info panel shows. Slot 0 is the origin, slot 1 is the
    /// tapped port or destination, and slot 2 is the third port of a regular route.
    /// </summary>
    private Vector2[] port_info_pos;
    /// <summary>
    /// Full width of the distance box, captured in Start so that TouchPortAnimation can grow the
    /// box back from zero to this width.
    /// </summary>
    private float route_distance_rect_width;
    private float min_scale = 1.0f, max_scale = 6.0f;
    private int selected_ship_idx = -1;

    private REQUEST request_idx;
    /// <summary>
    /// While the long-term contract list is open, Update skips all touch handling. OnSubviewClose
    /// clears the flag.
    /// </summary>
    private bool is_subview_loaded;

    #region Base Methods
    /// <summary>
    /// Start calls this before anything can reach a touch handler, and the handlers depend on
    /// raycast_results and pointer_event_data. Example: a canvas 1280 wide on a 2560-pixel screen
    /// gives a ratio of 0.5, so a 10-pixel drag moves the map 5 units, and the tap threshold is
    /// 25.6 px.
    /// </summary>
    private void InitTouchVariables()
    {
        view_size = rectTrCanvas.sizeDelta;
        canvas2screen_ratio = rectTrCanvas.sizeDelta.x / Screen.width;

        touch_vec = Vector2.zero;
        map_center = Vector2.zero;
        // At least 1, and large enough for the 800-unit map height to cover the canvas. For
        // example, a canvas 1000 high gives 1.25.
        min_scale = Mathf.Max(1, rectTrCanvas.sizeDelta.y / Map_Height);
        map_scale = min_scale;

        zoom_speed = 6.0f;
        drag_threshold = Screen.width * 0.01f;

        pointer_event_data = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
        raycast_results = new List<UnityEngine.EventSystems.RaycastResult>();
    }
    /// <summary>
    /// Acts only when exactly one touch is in the Began phase. It records the start point for the
    /// tap test in TouchEnded and raycasts the UI under the finger once, so the hits from
    /// touch-down decide which port a later tap selects.
    /// </summary>
    private void TouchBegan()
    {
        if (Input.touchCount != 1)
        {
            return;
        }
        if (Input.GetTouch(0).phase != TouchPhase.Began)    // if touch begin
        {
            return;
        }

        touch_end = false;
        // A finger down stops the drift of an earlier drag.
        touch_vec = Vector2.zero;
        touch_pos = Input.GetTouch(0).position;
        prev_touch_pos = touch_start_pos = touch_pos;

        // RaycastAll appends to the list, so the previous touch's hits must be cleared first.
        raycast_results.Clear();
        pointer_event_data.position = touch_pos;
        UnityEngine.EventSystems.EventSystem.current.RaycastAll(pointer_event_data, raycast_results);
    }
    /// <summary>
    /// Pans by the movement since the last frame. During the tutorial the map does not pan, but
    /// prev_touch_pos still advances, so the map does not jump once the tutorial ends.
    /// </summary>
    private void TouchMoved()
    {
        if (Input.touchCount != 1)
        {
            return;
        }
        if (Input.GetTouch(0).phase != TouchPhase.Moved)    // if touch stay
        {
            return;
        }

        touch_pos = Input.GetTouch(0).position;
        touch_vec = touch_pos - prev_touch_pos;

        if (touch_vec.sqrMagnitude > float.Epsilon && !g.gl.TutorialOn)
        {
            // Adding the converted delta moves the map with the finger. DrawMap then wraps and
            // clamps the position, and UpdateInfoPosition keeps the panels and rings with their
            // ports.
            map_center += touch_vec * canvas2screen_ratio;

            DrawMap();
            UpdateInfoPosition();
        }

        prev_touch_pos = touch_pos;
    }
    /// <summary>
    /// A release counts as a tap only if the finger moved less than drag_threshold from where it
    /// went down and the EventSystem has no selected object. The nearest port among the touch-down
    /// hits is then chosen.
    /// </summary>
    private void TouchEnded()
    {
        if (Input.touchCount != 1)
        {
            return;
        }
        if (Input.GetTouch(0).phase != TouchPhase.Ended)        // if touch end
        {
            return;
        }

        // Set for drags as well as taps, so Update starts coasting with the last touch_vec.
        touch_end = true;

        Vector2 touch_end_pos = Input.GetTouch(0).position;

        if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == null)
        {
            float distance = Vector2.Distance(touch_start_pos, touch_end_pos);
            if (distance < drag_threshold)
            {
                if (raycast_results.Count > 0)
                {
                    int idx = GetClosestRaycastResultIdx();
                    if (idx >= 0)
                    {
                        g.gl.PlayEffect(SFX.SHIP_PORT_SELECT);
                        // The index comes from the object name that InitPortDots gives each port
                        // button. Both wrapped copies share that name, so tapping either copy
                        // selects the same port.
                        OnTouchPort(int.Parse(raycast_results[idx].gameObject.name));
                    }
                }
            }
        }
    }
    /// <summary>
    /// Handles two fingers: pinch zoom around their midpoint and a pan that follows the midpoint.
    /// </summary>
    private void MultiTouch()
    {
        if (Input.touchCount != 2)
        {
            return;
        }

        Touch firstTouch = Input.touches[0];
        Touch secondTouch = Input.touches[1];

        touch_end = false;

        Vector2 touch_pos = (firstTouch.position + secondTouch.position) / 2.0f;

        // if touch begin
        if (firstTouch.phase == TouchPhase.Began || secondTouch.phase == TouchPhase.Began)
        {
            // When a second finger lands, the reference becomes the new midpoint, so the pan delta
            // does not jump from the old one-finger position.
            prev_touch_pos = (firstTouch.position + secondTouch.position) / 2.0f;
        }
        // if touch stay
        if (firstTouch.phase == TouchPhase.Moved || secondTouch.phase == TouchPhase.Moved)
        {
            // scaling
            float now_touch_distance = Vector2.Distance(firstTouch.position, secondTouch.position);
            // The spread one frame earlier (position minus deltaPosition).
            float prev_touch_distance = Vector2.Distance(firstTouch.position - firstTouch.deltaPosition, secondTouch.position - secondTouch.deltaPosition);

            // Compared to float.Epsilon so that a pinch whose finger spread did not change leaves
            // the scale alone.
            float deltaMagnitudeDiff = now_touch_distance - prev_touch_distance;

            // Ratio of current to previous finger spread, raised to zoom_speed (6). Example:
            // fingers moving from 200 to 202 px apart gives 202/200 = 1.01, and 1.01^6 ≈ 1.062,
            // so the scale grows by about 6%.
            float scalling_speed = Mathf.Pow(now_touch_distance / prev_touch_distance, zoom_speed);

            // If the new scale leaves the allowed range, scalling_speed is reset to 1, so the
            // zoom-around-point shift below becomes zero. Example: a scale of 5.8 times 1.062
            // gives 6.16, which is clamped to 6 with no centre shift.
            if (Mathf.Abs(deltaMagnitudeDiff) > float.Epsilon)
            {
                map_scale *= scalling_speed;
                if (map_scale < min_scale || map_scale > max_scale)
                {
                    scalling_speed = 1.0f;
                }
                map_scale = Mathf.Clamp(map_scale, min_scale, max_scale);
            }

            // moving
            touch_vec = touch_pos - prev_touch_pos;
            // prev_touch_pos advances only when the midpoint actually moved, so sub-epsilon moves
            // are not lost but add up.
            if (touch_vec.sqrMagnitude > float.Epsilon)
            {
                map_center += touch_vec * canvas2screen_ratio;
                prev_touch_pos = touch_pos;
            }

            // Keeps the map point under the fingers still while zooming. The offset of map_center
            // from the touch midpoint, in canvas units measured from the screen centre, grows by
            // the same factor. Example: map_center.x of 100, a midpoint at the screen centre and a
            // factor of 1.1 add 10, giving 110.
            Vector2 diff_center;
            diff_center.x = (map_center.x - (touch_pos.x - (Screen.width / 2.0f)) * canvas2screen_ratio) * (scalling_speed - 1.0f);
            diff_center.y = (map_center.y - (touch_pos.y - (Screen.height / 2.0f)) * canvas2screen_ratio) * (scalling_speed - 1.0f);
            map_center += diff_center;

            DrawMap();
            UpdateInfoPosition();
        }
        // When one finger lifts, the remaining finger becomes the reference, so TouchMoved
        // continues panning from it without a jump.
        if (firstTouch.phase == TouchPhase.Ended || secondTouch.phase == TouchPhase.Ended)
        {
            if (firstTouch.phase == TouchPhase.Ended)
            {
                prev_touch_pos = secondTouch.position;
            }
            else if (secondTouch.phase == TouchPhase.Ended)
            {
                prev_touch_pos = firstTouch.position;
            }
        }
    }
    #endregion

    #region Main Methods
    /// <summary>
    /// Clamps the scale, wraps x by one scaled map width once the centre passes the edge of the
    /// duplicated copy, clamps y, and then applies the result. Example: at scale 2 the x bound is
    /// 1280 * 1.5 = 1920, so an x of 2000 becomes 2000 - 2560 = -560.
    /// </summary>
    private void DrawMap()
    {
        map_scale = Mathf.Clamp(map_scale, min_scale, max_scale);
        if (map_center.x < -(Map_Width * (map_scale - 0.5f)))
        {
            map_center.x += (Map_Width * map_scale);
        }
        else if (map_center.x > Map_Width * (map_scale - 0.5f))
        {
            map_center.x -= (Map_Width * map_scale);
        }
        // The vertical pan range grows with zoom above min_scale. At min_scale it is zero, and one
        // step above min_scale it is ±400.
        float max_height = 400.0f * (map_scale - min_scale);
        if (map_center.y < -(max_height))
        {
            map_center.y = -max_height;
        }
        else if (map_center.y > max_height)
        {
            map_center.y = max_height;
        }
        
        rectTrWorldMap.localScale = Vector3.one * map_scale;
        rectTrWorldMap.anchoredPosition = map_center;
    }
    /// <summary>
    /// Among the hits tagged Port, returns the one whose screen position is nearest the touch-down
    /// point, or -1 if none is tagged. With a null camera, WorldToScreenPoint takes the world
    /// position as the screen position.
    /// </summary>
    private int GetClosestRaycastResultIdx()
    {
        int idx = -1;
        float distance = float.MaxValue;

        for (int i = 0; i < raycast_results.Count; i++)
        {
            if (raycast_results[i].gameObject.CompareTag("Port"))
            {
                Vector2 position = RectTransformUtility.WorldToScreenPoint(null, raycast_results[i].gameObject.transform.position);
                float magnitude_sqr = (pointer_event_data.position - position).sqrMagnitude;
                if (magnitude_sqr < distance)
                {
                    idx = i;
                    distance = magnitude_sqr;
                }
            }
        }

        return idx;
    }
    #endregion

    #region Base Methods - Unity
    /// <summary>
    /// Awake runs during Instantiate, so the events exist before a caller adds listeners right
    /// after creating the view.
    /// </summary>
    private void Awake()
    {
        touch_port_event = new TouchEntityEvent();
        touch_confirm_event = new UnityEvent();
        touch_close_event = new UnityEvent();

        route_lines = new List<VectorLine>();
    }
    /// <summary>
    /// Builds the view from the mode and ports that were set beforehand. It hides all panels,
    /// starts the selection rings, shows the route or origin for the mode, and applies the deploy
    /// and tutorial setup.
    /// </summary>
    private void Start()
    {
        InitTouchVariables();
        
        DrawMap();

        if (g.gl != null && map_mode != MAP_MODE.SELECT_HEADQUARTER)
        {
            InitPortDots();
        }
        else
        {
            textTitle.transform.parent.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }

        // Allocated here, so ShowPortInfo and UpdateInfoPosition, which index it, work only from
        // Start onward.
        port_info_pos = new Vector2[rectTrPortInfo.Length];
        route_distance_rect_width = rectTrRouteDistanceBg.sizeDelta.x;

        // Indexes rectTrFuelPriceBg with the same i, so that array needs at least as many entries
        // as rectTrPortInfo.
        for (int i = 0; i < rectTrPortInfo.Length; i++)
        {
            rectTrPortInfo[i].gameObject.SetActive(false);
            rectTrFuelPriceBg[i].gameObject.SetActive(false);
        }
        rectTrRouteDistanceBg.gameObject.SetActive(false);
        rectTrPortSelection[0].gameObject.SetActive(false);
        rectTrPortSelection[1].gameObject.SetActive(false);

        if (map_mode == MAP_MODE.DEPLOY_NEW_SHIP && g.gl.User.license >= 2
            && selected_ship_idx >= 0 && g.gl.ShipInfo[g.gl.UserShip[selected_ship_idx].model].type > 0)
        {
            buttonLongContractList.gameObject.SetActive(true);
            buttonLongContractList.GetComponentInChildren<Text>().text = g.sub_lang.getString("regular_list");
        }
        else
        {
            rectTrExportItemGroup.gameObject.SetActive(false);
            buttonLongContractList.gameObject.SetActive(false);
        }

        if (map_mode == MAP_MODE.DEPLOY_NEW_SHIP || map_mode == MAP_MODE.UNREGULAR_DEPARTURE)
        {
            rectTrExportItemGroup.gameObject.SetActive(true);
        }
        else
        {
            rectTrExportItemGroup.gameObject.SetActive(false);
        }

        // In REGULAR_DEPARTURE, current_port keeps the value from SetCurrentPort; in the other
        // modes the rings mark the origin.
        if (map_mode != MAP_MODE.REGULAR_DEPARTURE)
        {
            current_port = port_from;
        }

        if (current_port != -1)
        {
            rectTrPortSelection[0].gameObject.SetActive(true);
            rectTrPortSelection[1].gameObject.SetActive(true);

            // Both rings start at zero scale at the port. Each grows to full size over 3 s while
            // fading to transparent, and repeats forever. The second starts 1.5 s later, so the
            // two pulses alternate.
            rectTrPortSelection[1].localScale = rectTrPortSelection[0].localScale = Vector3.zero;

            rectTrPortSelection[1].anchoredPosition = rectTrPortSelection[0].anchoredPosition = GetPortAnchorPosition(current_port);

            rectTrPortSelection[0].DOScale(Vector3.one, 3).SetLoops(-1);
            rectTrPortSelection[1].DOScale(Vector3.one, 3).SetDelay(1.5f).SetLoops(-1);

            Color target_color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

            rectTrPortSelection[0].GetComponent<Image>().DOColor(target_color, 3).SetEase(Ease.InQuart).SetLoops(-1);
            rectTrPortSelection[1].GetComponent<Image>().DOColor(target_color, 3).SetDelay(1.5f).SetEase(Ease.InQuart).SetLoops(-1);
        }

        // With a third port the three legs form a loop (from to to, to to next, next back to
        // from), and the view frames all three ports. Otherwise one leg is drawn.
        if (map_mode == MAP_MODE.REGULAR_DEPARTURE && port_from >= 0 && port_to >= 0)
        {
            ShowPortInfo(0, port_from);
            ShowPortInfo(1, port_to);
            AddRouteLine(port_from, port_to);

            if (port_to_next < 0)
            {
                FocusRouteLine(port_from, port_to);
            }
            else
            {
                ShowPortInfo(2, port_to_next);
                AddRouteLine(port_to, port_to_next);
                AddRouteLine(port_to_next, port_from);
                FocusRouteLine(port_from, port_to, port_to_next);
            }
        }
        else
        {
            if (port_from != -1)
            {
                ShowPortInfo(0, port_from);
            }

            // When the view opens in UNREGULAR_DEPARTURE with a destination already set, it frames
            // the route and selects the destination as if tapped, which draws the line and the
            // distance.
            if (port_from != -1 && port_to != -1 && map_mode == MAP_MODE.UNREGULAR_DEPARTURE)
            {
                FocusRouteLine(port_from, port_to);
                OnTouchPort(port_to);
            }
        }

        textShipInfo.gameObject.SetActive(false);
        if (map_mode == MAP_MODE.DEPLOY_NEW_SHIP)
        {
            if (selected_ship_idx >= 0)
            {
                string ship_type_string = g.sub_lang.getString(string.Format("ship_type_{0}", g.gl.ShipInfo[g.gl.UserShip[selected_ship_idx].model].type));
                int ship_dwt = g.gl.ShipInfo[g.gl.UserShip[selected_ship_idx].model].dwt;
                textShipInfo.gameObject.SetActive(true);
                textShipInfo.text = string.Format("{0} - {1} ton", ship_type_string, Currency.currency(ship_dwt));
            }

            if (g.game_timer != null)
            {
                g.game_timer.SetTimeControlButtonEnable(false);
            }
        }

        // At one tutorial step the map zooms fully onto g.gl.User.main_port and the tutorial
        // advances.
        if (g.gl.TutorialOn)
        {
            if (g.gl.TutorialIdx == 22)
            {
                FocusPort(g.gl.User.main_port);
                g.tutorial_mgr.updateNextTutorial();
            }
        }
    }
    private void OnDestroy()
    {
        if (touch_port_event != null)
        {
            touch_port_event.RemoveAllListeners();
        }
        if (touch_confirm_event != null)
        {
            touch_confirm_event.RemoveAllListeners();
        }
        if (touch_close_event != null)
        {
            touch_close_event.RemoveAllListeners();
        }
    }
    /// <summary>
    /// Runs the one-finger handlers, then the pinch handler. After a release it coasts, scaling
    /// touch_vec by 0.85 each frame while its squared length exceeds 1. Example: a last delta of 20
    /// px moves the map 17, then 14.45 px and so on, for about 19 frames.
    /// </summary>
    private void Update()
    {
        if (is_subview_loaded)
        {
            return;
        }

        TouchBegan();
        TouchMoved();
        TouchEnded();
        MultiTouch();

        if (touch_end && touch_vec.sqrMagnitude > 1.0f && !g.gl.TutorialOn)
        {
            touch_vec *= 0.85f;
            map_center += touch_vec * canvas2screen_ratio;

            DrawMap();
            UpdateInfoPosition();
        }
    }
    #endregion

    #region Main Methods - Unity
    /// <summary>
    /// Must come before Start, which reads map_mode. Confirm starts disabled in the deploy and
    /// unregular modes until OnTouchPort enables it. In both departure modes the ship index is
    /// taken from g.gl.SelectedShipIdx, while deploy mode needs SetSelectedShipIdx.
    /// </summary>
    public void Init(MAP_MODE mode)
    {
        map_mode = mode;

        if (mode == MAP_MODE.SELECT_HEADQUARTER)
        {
            textTitle.text = g.sub_lang.getString("headquarter_title");
            textDescription.text = g.sub_lang.getString("select_headquarter");
            buttonConfirm.GetComponentInChildren<Text>().text = g.sub_lang.getString("next");
            rectTrRouteDistanceBg.gameObject.SetActive(false);
            buttonClose.gameObject.SetActive(false);
        }
        else if (mode == MAP_MODE.DEPLOY_NEW_SHIP)
        {
            textTitle.text = g.sub_lang.getString("port_selection");
            textDescription.text = g.sub_lang.getString("deploy_new_ship");
            rectTrRouteDistanceBg.gameObject.SetActive(false);
            buttonConfirm.GetComponentInChildren<Text>().text = g.sub_lang.getString("select");
            buttonClose.gameObject.SetActive(false);
            SetGui.SetButtonDisable(buttonConfirm);
        }
        else
        {
            textDescription.gameObject.SetActive(false);
            textRouteDistance.text = string.Empty;
            buttonConfirm.GetComponentInChildren<Text>().text = g.sub_lang.getString("ok");
            
            if (mode == MAP_MODE.REGULAR_DEPARTURE)
            {
                textTitle.text = g.sub_lang.getString("regular_route");
                buttonClose.GetComponentInChildren<Text>().text = g.sub_lang.getString("close");
                buttonConfirm.gameObject.SetActive(false);
            }
            else
            {
                textTitle.text = g.sub_lang.getString("port_selection");
                buttonClose.GetComponentInChildren<Text>().text = g.sub_lang.getString("cancel");
                SetGui.SetButtonDisable(buttonConfirm);
            }

            SetSelectedShipIdx(g.gl.SelectedShipIdx);
        }
    }
    /// <summary>
    /// The listener receives the port index whenever OnTouchPort accepts a new port other than the
    /// origin. OnDestroy removes all listeners from the three events.
    /// </summary>
    public void AddTouchPortListener(UnityAction<int> func)
    {
        touch_port_event.AddListener(func);
    }
    public void AddTouchConfirmListener(UnityAction func)
    {
        touch_confirm_event.AddListener(func);
    }
    public void AddTouchCloseListener(UnityAction func)
    {
        touch_close_event.AddListener(func);
    }
    /// <summary>
    /// For each port whose exist flag is 1, creates two buttons one Map_Width apart, the second on
    /// the opposite side of the centre, so the port appears on both wrapped copies. Ports with no
    /// pier of the ship's size are greyed, and ports with a positive branch value get a dot.
    /// </summary>
    public void InitPortDots()
    {
        int ship_pier_size = -1;
        if (map_mode != MAP_MODE.SELECT_HEADQUARTER && selected_ship_idx >= 0)
        {
            ship_pier_size = g.gl.ShipInfo[g.gl.UserShip[selected_ship_idx].model].type;
            // Type values from 3 upward are shifted down by one before indexing pier_level, so
            // types 2 and 3 read the same slot.
            if (ship_pier_size >= 3)
            {
                ship_pier_size--;
            }
        }
        Color disabled_color = new Color(0.5f, 0.5f, 0.5f, 1);

        for (int i = 0; i < Global.PortNum; i++)
        {
            if (g.gl.PortInfo[i].exist == 1)
            {
                Vector2 point_pos = GetPortAnchorPosition(i);
                
                Transform port_obj = Instantiate(prefabButtonPort);
                port_obj.SetParent(trPortContainer, false);
                port_obj.gameObject.name = i.ToString();
                port_obj.GetComponent<RectTransform>().anchoredPosition = point_pos;

                Transform port_add_obj = Instantiate(prefabButtonPort);
                port_add_obj.SetParent(trPortContainer, false);
                port_add_obj.gameObject.name = i.ToString();
                if (point_pos.x < 0)
                {
                    port_add_obj.GetComponent<RectTransform>().anchoredPosition = point_pos + new Vector2(Map_Width, 0.0f);
                }
                else
                {
                    port_add_obj.GetComponent<RectTransform>().anchoredPosition = point_pos + new Vector2(-Map_Width, 0.0f);
                }

                if (ship_pier_size >= 0 && g.gl.PortInfo[i].pier_level[ship_pier_size] <= 0)
                {
                    port_obj.GetChild(0).GetComponent<Image>().color = disabled_color;
                    port_add_obj.GetChild(0).GetComponent<Image>().color = disabled_color;
                }

                if (map_mode != MAP_MODE.SELECT_HEADQUARTER)
                {
                    if (g.gl.UserPort[i].branch > 0)
                    {
                        Transform dot_prefab;
                        // A branch value of 1 gets the headquarters dot, and any higher value gets
                        // the branch dot.
                        if (g.gl.UserPort[i].branch == 1)
                        {
                            dot_prefab = prefabHeadquarterDot;
                        }
                        else
                        {
                            dot_prefab = prefabBranchDot;
                        }

                        Transform port_dot_obj = Instantiate(dot_prefab);
                        port_dot_obj.SetParent(trPortContainer, false);
                        port_dot_obj.GetComponent<RectTransform>().anchoredPosition = point_pos + new Vector2(0.0f, 5.4f);

                        Transform port_add_dot_obj = Instantiate(dot_prefab);
                        port_add_dot_obj.SetParent(trPortContainer, false);
                        port_add_dot_obj.gameObject.name = i.ToString();
                        if (point_pos.x < 0)
                        {
                            port_add_dot_obj.GetComponent<RectTransform>().anchoredPosition = point_pos + new Vector2(Map_Width, 5.4f);
                        }
                        else
                        {
                            port_add_dot_obj.GetComponent<RectTransform>().anchoredPosition = point_pos + new Vector2(-Map_Width, 5.4f);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Only stores the indices. Start and OnConfirm read them, so this call needs to come before
    /// Start to shape the opening view.
    /// </summary>
    public void SetPort(int _port_from, int _port_to = -1, int _port_to_next = -1)
    {
        port_from = _port_from;
        port_to = _port_to;
        port_to_next = _port_to_next;
    }
    public void SetCurrentPort(int _current_port)
    {
        current_port = _current_port;
    }
    /// <summary>
    /// RoutePoints is read with the smaller port index first, so the two ports are ordered. The
    /// points are turned into anchored positions, and copies shifted one view width left or right
    /// are added when the endpoints reach across x = 0. Example: endpoints at x -50 and 30 give
    /// three lines.
    /// </summary>
    private void AddRouteLine(int _port_from, int _port_to)
    {
        int a, b;
        if (_port_from < _port_to)
        {
            a = _port_from; b = _port_to;
        }
        else
        {
            b = _port_from; a = _port_to;
        }

        List<Vector2> points = new List<Vector2>();
        for (int i = 0; i < g.gl.RoutePoints[a, b].Count; i++)
        {
            Vector2 map_point = GetAnchorPosition(g.gl.RoutePoints[a, b][i]);
            points.Add(map_point);
        }

        CreateVectorLine(points);

        float min_x = Mathf.Min(g.gl.RoutePoints[a, b][0].x, g.gl.RoutePoints[a, b][g.gl.RoutePoints[a, b].Count - 1].x);
        float max_x = Mathf.Max(g.gl.RoutePoints[a, b][0].x, g.gl.RoutePoints[a, b][g.gl.RoutePoints[a, b].Count - 1].x);
        if (min_x < 0.0f)
        {
            List<Vector2> points_to_right = new List<Vector2>();
            for (int i = 0; i < points.Count; i++)
            {
                Vector2 point_to_right = points[i] + new Vector2(view_size.x, 0.0f);
                points_to_right.Add(point_to_right);
            }

            CreateVectorLine(points_to_right);
        }
        if (max_x > 0.0f)
        {
            List<Vector2> points_to_left = new List<Vector2>();
            for (int i = 0; i < points.Count; i++)
            {
                Vector2 point_to_left = points[i] + new Vector2(-view_size.x, 0.0f);
                points_to_left.Add(point_to_left);
            }

            CreateVectorLine(points_to_left);
        }
    }
    /// <summary>
    /// Destroys each line's game object and empties the list, so the next AddRouteLine starts from
    /// a blank route.
    /// </summary>
    private void RemoveRouteLine()
    {
        for (int i = route_lines.Count - 1; i >= 0; i--)
        {
            Destroy(route_lines[i].rectTransform.gameObject);
        }
        route_lines.Clear();
    }
    /// <summary>
    /// Zooms fully in and centres the port. The map scales about its own anchor, so a centre of
    /// -position * scale puts the port in the middle, for example (-600, -300) for a port at (100,
    /// 50) at scale 6.
    /// </summary>
    private void FocusPort(int port_idx)
    {
        map_scale = max_scale;
        Vector2 port_pos = GetPortAnchorPosition(port_idx);
        map_center = -port_pos * map_scale;
        DrawMap();
    }
    /// <summary>
    /// Picks a scale so the larger side of the ports' bounding box, plus 100, fills the canvas
    /// height. With two ports, the origin stands in for the third. The centre comes from the route
    /// endpoints rather than the ports.
    /// </summary>
    private void FocusRouteLine(int _port_from, int _port_to, int _port_to_next = -1)
    {
        Vector2 pos_port_from = GetPortAnchorPosition(_port_from);
        Vector2 pos_port_to = GetPortAnchorPosition(_port_to);
        Vector2 pos_port_to_next;
        if (_port_to_next >= 0)
        {
            pos_port_to_next = GetPortAnchorPosition(_port_to_next);
        }
        else
        {
            pos_port_to_next = GetPortAnchorPosition(_port_from);
        }
        
        // determine map-scale
        float min_x = Mathf.Min(new float[] { pos_port_from.x, pos_port_to.x, pos_port_to_next.x });
        // Example: ports spanning 300 wide and 100 tall on a canvas 800 high give 800 / (300 +
        // 100) = 2 before clamping.
        float max_x = Mathf.Max(new float[] { pos_port_from.x, pos_port_to.x, pos_port_to_next.x });
        float min_y = Mathf.Min(new float[] { pos_port_from.y, pos_port_to.y, pos_port_to_next.y });
        float max_y = Mathf.Max(new float[] { pos_port_from.y, pos_port_to.y, pos_port_to_next.y });
        float max_size = Mathf.Max(Mathf.Abs(max_x - min_x), Mathf.Abs(max_y - min_y)) + 100.0f;

        map_scale = view_size.y / max_size;
        map_scale = Mathf.Clamp(map_scale, min_scale, max_scale);

        // determine map-center
        if (_port_to_next < 0)
        {
            // Centres on the midpoint of the route's first and last points, which the same
            // ordered-index lookup as AddRouteLine finds.
            int smaller_port_idx, bigger_port_idx;
            if (_port_from < _port_to)
            {
                smaller_port_idx = _port_from; bigger_port_idx = _port_to;
            }
            else
            {
                smaller_port_idx = _port_to; bigger_port_idx = _port_from;
            }
            Vector2 pos_route_start = GetAnchorPosition(g.gl.RoutePoints[smaller_port_idx, bigger_port_idx][0]);
            Vector2 pos_route_end = GetAnchorPosition(g.gl.RoutePoints[smaller_port_idx, bigger_port_idx][g.gl.RoutePoints[smaller_port_idx, bigger_port_idx].Count - 1]);
            
            Vector2 center_index_point = (pos_route_start + pos_route_end) * 0.5f;
            map_center = -center_index_point * map_scale;
        }
        else
        {
            int smaller_port_idx, bigger_port_idx;
            if (_port_from < _port_to)
            {
                smaller_port_idx = _port_from; bigger_port_idx = _port_to;
            }
            else
            {
                smaller_port_idx = _port_to; bigger_port_idx = _port_from;
            }
            Vector2 pos_route_start = GetAnchorPosition(g.gl.RoutePoints[smaller_port_idx, bigger_port_idx][0]);
            Vector2 pos_route_end = GetAnchorPosition(g.gl.RoutePoints[smaller_port_idx, bigger_port_idx][g.gl.RoutePoints[smaller_port_idx, bigger_port_idx].Count - 1]);

            if (_port_to < _port_to_next)
            {
                smaller_port_idx = _port_to; bigger_port_idx = _port_to_next;
            }
            else
            {
                smaller_port_idx = _port_to_next; bigger_port_idx = _port_to;
            }
            Vector2 pos_next_route_end = GetAnchorPosition(g.gl.RoutePoints[smaller_port_idx, bigger_port_idx][g.gl.RoutePoints[smaller_port_idx, bigger_port_idx].Count - 1]);

            // For a three-port route, centres on the average of the first leg's two ends and the
            // second leg's last point.
            Vector2 center_index_point = (pos_route_start + pos_route_end + pos_next_route_end) / 3.0f;
            map_center = -center_index_point * map_scale;
        }

        DrawMap();
        UpdateInfoPosition();
    }
    /// <summary>
    /// Shows a port's name and flag in the given panel slot. It sizes the panel to fit and, outside
    /// headquarters mode, attaches the fuel price beside it.
    /// </summary>
    private void ShowPortInfo(int idx, int port_idx)
    {
        rectTrPortInfo[idx].gameObject.SetActive(true);

        port_info_pos[idx] = GetPortAnchorPosition(port_idx);

        textPortName[idx].text = g.gl.PortInfo[port_idx].name;
        imageNationalFlag[idx].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[port_idx].country_idx);

        // Panel width is the flag width plus the text width plus 30. Example: a flag of 40 and a
        // name of 100 give a width of 170, the name at -70 + 40 + 3 = -27, and the flag at -33.
        float fWidth = imageNationalFlag[idx].rectTransform.sizeDelta.x + textPortName[idx].preferredWidth;
        rectTrPortInfo[idx].sizeDelta = new Vector2(fWidth + 30, rectTrPortInfo[idx].sizeDelta.y);
        Vector2 pos = Vector2.zero;
        pos.x = -fWidth * 0.5f + imageNationalFlag[idx].rectTransform.sizeDelta.x + 3;
        textPortName[idx].rectTransform.anchoredPosition = pos;
        pos.x -= 6;
        imageNationalFlag[idx].rectTransform.anchoredPosition = pos;

        if (map_mode != MAP_MODE.SELECT_HEADQUARTER)
        {
            rectTrFuelPriceBg[idx].gameObject.SetActive(true);
            rectTrFuelPriceBg[idx].anchoredPosition = new Vector2(rectTrPortInfo[idx].sizeDelta.x, 0.0f);
            // Shows the first entry of the port's fuel_price array.
            textFuelPrice[idx].text = string.Format("${0} /ton", Currency.currency(g.gl.PortInfo[port_idx].fuel_price[0]));
        }

        UpdateInfoPosition();
    }
    /// <summary>
    /// Moves the panels, distance box, export items and rings to their ports on the wrapped copy
    /// nearest the view.
    /// </summary>
    private void UpdateInfoPosition()
    {
        for (int i = 0; i < rectTrPortInfo.Length; i++)
        {
            if (rectTrPortInfo[i].gameObject.activeSelf)
            {
                // A local scale of 1/map_scale cancels the map zoom, so panels keep their screen
                // size, and offsets divided by map_scale stay constant on screen. Example: at
                // scale 2 the panel sits 3 + 1 = 4 units above the port.
                rectTrPortInfo[i].anchoredPosition = port_info_pos[i] + new Vector2(GetAnchorPosOffsetX(port_info_pos[i].x), 3 + 2 / map_scale);
                rectTrPortInfo[i].localScale = Vector3.one / map_scale;
            }
        }
        if (rectTrRouteDistanceBg.gameObject.activeSelf)
        {
            // The distance box is centred above the slot 1 port, half its width to the left in map
            // units and 40 screen-scaled units up.
            rectTrRouteDistanceBg.anchoredPosition = port_info_pos[1] + new Vector2(-route_distance_rect_width * 0.5f / map_scale + GetAnchorPosOffsetX(port_info_pos[1].x), 3 + 40 / map_scale);
            rectTrRouteDistanceBg.localScale = Vector3.one / map_scale;
        }
        if (map_mode == MAP_MODE.DEPLOY_NEW_SHIP || map_mode == MAP_MODE.UNREGULAR_DEPARTURE)
        {
            // The export items sit above the slot 1 port, 5 units higher in the unregular mode.
            Vector2 pos = port_info_pos[1] + new Vector2(GetAnchorPosOffsetX(port_info_pos[1].x), 0.2f + 40 / map_scale);
            if (map_mode == MAP_MODE.UNREGULAR_DEPARTURE)
            {
                pos.y += 5;
            }
            rectTrExportItemGroup.anchoredPosition = pos;
            rectTrExportItemGroup.localScale = Vector3.one / map_scale;
        }

        // The rings follow current_port to whichever wrapped copy is nearest the view centre.
        if (current_port >= 0 && rectTrPortSelection[0].gameObject.activeSelf)
        {
            Vector2 port_anchor_pos = GetPortAnchorPosition(current_port);
            port_anchor_pos.x += GetAnchorPosOffsetX(port_anchor_pos.x);
            rectTrPortSelection[1].anchoredPosition = rectTrPortSelection[0].anchoredPosition = port_anchor_pos;
        }
    }

    /// <summary>
    /// Scales route and port coordinates linearly into map anchored units, in proportion to the
    /// canvas width, and shifts x by 3. Example: a canvas 1280 wide maps x = 26.78 to 128 + 3 =
    /// 131.
    /// </summary>
    private Vector2 GetAnchorPosition(Vector2 point)
    {
        Vector2 anchorPos;
        anchorPos.x = point.x * view_size.x / 267.8f + 3;
        anchorPos.y = point.y * view_size.x / 267.8f;

        return anchorPos;
    }
    private Vector2 GetPortAnchorPosition(int port_idx)
    {
        // Uses the x and z of the port's 3D position as the map's x and y.
        Vector2 port_pos = new Vector2(g.gl.PortInfo[port_idx].position.x, g.gl.PortInfo[port_idx].position.z);
        port_pos = GetAnchorPosition(port_pos);

        return port_pos;
    }
    /// <summary>
    /// map_center / map_scale is the map's shift in map units. If a point lies more than half a map
    /// width past the view centre, the offset moves it to the other copy. Example: scale 2 and
    /// center.x 800 give a shift of 400, so a point at 300 reaches 700, over 640, and gets -1280.
    /// </summary>
    private float GetAnchorPosOffsetX(float anchor_pos_x)
    {
        float offset = 0.0f;
        if ((anchor_pos_x + map_center.x / map_scale) > (Map_Width / 2.0f))
        {
            offset = -Map_Width;
        }
        else if (anchor_pos_x + map_center.x / map_scale < -(Map_Width / 2.0f))
        {
            offset = Map_Width;
        }

        return offset;
    }

    private void CreateVectorLine(List<Vector2> points)
    {
        float width = 1.2f;

        VectorLine vector_line = new VectorLine("Route", points, null, width, LineType.Continuous);
        vector_line.color = new Color(20 / 255.0f, 255 / 255.0f, 0, 1);

        vector_line.joins = Joins.Fill;

        vector_line.Draw();

        vector_line.rectTransform.SetParent(rectTrVectorLineFrame.transform, false);
        vector_line.rectTransform.localScale = Vector2.one;
        vector_line.rectTransform.localPosition = Vector2.zero;

        route_lines.Add(vector_line);
    }

    /// <summary>
    /// Destroying the object triggers OnDestroy, which removes the event listeners.
    /// </summary>
    public void Close()
    {
        Destroy(gameObject);
    }
    private void TouchPortAnimation(int idx)
    {
        // Killing the running tween first lets rapid taps restart the pop from 20% of the target
        // size. The panel grows to 1/map_scale in 0.3 s with an overshoot.
        rectTrPortInfo[idx].DOKill();
        float fScale = 1 / map_scale;
        rectTrPortInfo[idx].localScale = Vector3.one * fScale * 0.2f;
        rectTrPortInfo[idx].DOScale(Vector3.one * fScale, 0.3f).SetEase(Ease.OutBack);

        if (rectTrRouteDistanceBg.gameObject.activeSelf)
        {
            // The distance box then widens from zero to its full width, starting after the 0.3 s
            // panel pop.
            rectTrRouteDistanceBg.DOKill();
            rectTrRouteDistanceBg.sizeDelta = new Vector2(0, rectTrRouteDistanceBg.sizeDelta.y);
            Vector2 desiredSize = new Vector2(route_distance_rect_width, rectTrRouteDistanceBg.sizeDelta.y);
            rectTrRouteDistanceBg.DOSizeDelta(desiredSize, 0.3f).SetDelay(0.3f);
        }
    }
    /// <summary>
    /// Reuses the route distance text to show a user count.
    /// </summary>
    public void UpdateUserNum(int user_num)
    {
        textRouteDistance.text = string.Format("{0} {1}", user_num, g.sub_lang.getString("users"));
    }
    public void SetSelectedShipIdx(int ship_idx)
    {
        selected_ship_idx = ship_idx;
    }
    #endregion

    #region Event Handler
    public void OnSubviewClose()
    {
        is_subview_loaded = false;
    }
    /// <summary>
    /// Rejects taps in regular mode, at restricted tutorial steps, on ports lacking a pier for the
    /// ship, and on the current or origin port. An accepted port raises the event, enables confirm,
    /// updates the route, distance and export items, and pops the slot 1 panel.
    /// </summary>
    public void OnTouchPort(int port_idx)
    {
        if (map_mode == MAP_MODE.REGULAR_DEPARTURE)
        {
            return;
        }
        if (g.gl.TutorialOn)
        {
            if (g.gl.TutorialIdx == 24)
            {
                if (port_idx != g.gl.User.main_port)
                {
                    return;
                }
                g.tutorial_mgr.updateNextTutorial();
            }
            else if (g.gl.TutorialIdx == 26)
            {
                return;
            }
        }

        if (map_mode != MAP_MODE.SELECT_HEADQUARTER && selected_ship_idx >= 0)
        {
            int ship_pier_size = -1;
            if (map_mode != MAP_MODE.SELECT_HEADQUARTER && selected_ship_idx >= 0)
            {
                ship_pier_size = g.gl.ShipInfo[g.gl.UserShip[selected_ship_idx].model].type;
                if (ship_pier_size >= 3)
                {
                    ship_pier_size--;
                }
            }
            // Applies the same pier rule that greys ports in InitPortDots, so a grey port shows a
            // message box instead of being selected.
            if (ship_pier_size >= 0 && g.gl.PortInfo[port_idx].pier_level[ship_pier_size] <= 0)
            {
                ShowMessageBox(1, 140);
                return;
            }
        }

        if (selected_port != port_idx && port_from != port_idx)
        {
            selected_port = port_idx;

            touch_port_event.Invoke(port_idx);

            if (!buttonConfirm.IsInteractable())
            {
                SetGui.SetButtonEnable(buttonConfirm);
            }

            if (map_mode == MAP_MODE.UNREGULAR_DEPARTURE)
            {
                if (port_from < 0)
                {
                    Debug.LogError("port_from must be '>= 0'");
                }
                rectTrRouteDistanceBg.gameObject.SetActive(true);
                // The stored distance is truncated to an int before it is formatted with the nm
                // suffix.
                textRouteDistance.text = Currency.currency((int)g.gl.RouteDistance[port_from, port_idx]) + " nm";

                RemoveRouteLine();
                AddRouteLine(port_from, port_idx);
            }
            else if (map_mode == MAP_MODE.SELECT_HEADQUARTER)
            {
                if (g.gl.PlayMode == 0)
                {
                    rectTrRouteDistanceBg.gameObject.SetActive(true);
                }
                else
                {
                    rectTrRouteDistanceBg.gameObject.SetActive(false);
                }
            }

            if (map_mode == MAP_MODE.DEPLOY_NEW_SHIP || map_mode == MAP_MODE.UNREGULAR_DEPARTURE)
            {
                // Reads export_items until the first entry that is not positive and keeps those
                // the ship's model can carry. The kept items are packed into the first nCount
                // slots, and the remaining slots are hidden.
                int nCount = 0;
                for (int i = 0; i < Global.MaxPortExportItemNum; i++)
                {
                    if (g.gl.PortInfo[selected_port].export_items[i] > 0)
                    {
                        if (Function.IsValidShipment(g.gl.UserShip[selected_ship_idx].model, g.gl.PortInfo[selected_port].export_items[i]))
                        {
                            rectTrExportItemsBg[nCount].gameObject.SetActive(true);
                            imageExportItems[nCount].sprite = g.gl.ContractItemSmall[g.gl.PortInfo[selected_port].export_items[i]];
                            nCount++;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                for (int i = nCount; i < Global.MaxPortExportItemNum; i++)
                {
                    rectTrExportItemsBg[i].gameObject.SetActive(false);
                }

                int nTotalItems = nCount;
                int nSize = 50;
                float fInterval = 3.0f;
                Vector2 pos = Vector2.zero;
                // Lays the items out in 50-unit slots 3 apart. Example: 3 items start at -(2 * 50)
                // / 2 - 3 * 1 = -53 and land at -53, 0 and 53.
                pos.x = -(nTotalItems - 1) * nSize / 2 - fInterval * (nTotalItems / 2);
                for (int i = 0; i < nTotalItems; i++)
                {
                    rectTrExportItemsBg[i].anchoredPosition = pos;
                    pos.x += nSize + fInterval;
                }
            }

            ShowPortInfo(1, port_idx);
            UpdateInfoPosition();

            TouchPortAnimation(1);
        }
    }
    /// <summary>
    /// In deploy mode this sends the server request and does not raise the confirm event. In
    /// regular mode the route ports are copied to g.regular_operation_vc before the event fires.
    /// </summary>
    public void OnConfirm()
    {
        if (map_mode == MAP_MODE.DEPLOY_NEW_SHIP)
        {
            DeployNewShip();
        }
        else
        {
            if (map_mode == MAP_MODE.REGULAR_DEPARTURE)
            {
                if (g.regular_operation_vc != null && port_from >= 0 && port_to >= 0)
                {
                    g.regular_operation_vc.temp_port_a = port_from;
                    g.regular_operation_vc.temp_port_b = port_to;
                }
            }

            touch_confirm_event.Invoke();
        }
    }
    /// <summary>
    /// Listeners run before the view is destroyed, while its state can still be read.
    /// </summary>
    public void OnClose()
    {
        touch_close_event.Invoke();
        Close();
    }
    /// <summary>
    /// Opens the long-term contract list one sorting order above this canvas. The flag pauses touch
    /// handling until the list's close_event calls OnSubviewClose.
    /// </summary>
    public void OnLoadLongContractList()
    {
        g.gl.LongTermContractListByPort = false;

        GameObject subViewRes = Instantiate(Resources.Load("Subview/Port/LongTermContractListVC") as GameObject);
        subViewRes.GetComponent<Canvas>().sortingOrder = rectTrCanvas.GetComponent<Canvas>().sortingOrder + 1;
        LongTermContractListVC popup_vc = subViewRes.GetComponent<LongTermContractListVC>();
        popup_vc.close_event.AddListener(OnSubviewClose);
        is_subview_loaded = true;
    }
    #endregion

    #region Network
    /// <summary>
    /// Sends the selected ship and port, with the request id, the current time and the user fields,
    /// as one string separated by backtick and space. Confirm becomes interactable only after a
    /// tap, which sets selected_port.
    /// </summary>
    public void DeployNewShip()
    {
        request_idx = REQUEST.DEPLOY_NEW_SHIP;

        string param = string.Format("{0}` {1}` {2}` {3}` {4}` {5}", Global.GetRequestID(), g.gl.UserShip[selected_ship_idx].idx, selected_port, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
        RequestToServer("ship/deploy_new_ship.php", param);
    }
    /// <summary>
    /// The exact reply deploy_new_ship_ok counts as success. Any other content is shown as a
    /// network error, and the view stays open.
    /// </summary>
    protected override void ResponseFromServer(string content)
    {
        if (request_idx == REQUEST.DEPLOY_NEW_SHIP)
        {
            if (content.Equals("deploy_new_ship_ok"))
            {
                // On success the ship gets status -1 and both port entries set to the chosen port.
                // That port is selected, the time controls that Start disabled are re-enabled, and
                // the game moves to the port view.
                g.gl.UserShip[selected_ship_idx].status = -1;
                g.gl.UserShip[selected_ship_idx].port[0] = g.gl.UserShip[selected_ship_idx].port[1] = selected_port;
                g.gl.SelectedPortIdx = g.gl.UserShip[selected_ship_idx].port[1];
                if (g.game_timer != null)
                {
                    g.game_timer.SetTimeControlButtonEnable(true);
                }
                g.game_mgr.GoPort();
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
    }
    #endregion
}
