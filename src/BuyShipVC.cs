/*
 * Runs the shipyard screen. Released ship models are grouped by type into a table, and the player
 * browses them with type tabs and previous/next buttons. Each change of selection rewrites the
 * stat texts and rebuilds the 3D model. Ordering checks fleet size, licence and cash, then opens a
 * confirm window with an optional discount coupon, and the order is sent to the server as a
 * normal, urgent or additional order. request_idx records the kind of order so that
 * ResponseFromServer can apply a successful reply: it charges the user, appends a new ship in
 * status -2 and shows a result message whose close handlers continue the flow.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BuyShipVC : NetworkObject
{	
	/// <summary>
	/// Index into g.gl.ShipInfo of the model on show; updateShipInfo sets it and every purchase
	/// step reads it.
	/// </summary>
	[HideInInspector] public int selected_ship_model;
	
	public Text[] textbuttonShipType = new Text[5];
	public Sprite[] spriteOnButtonShipType = new Sprite[2];
	public Sprite[] spriteShipTypeIcon = new Sprite[5];
	
	// 배 모델 변환
	public GameObject shipPosition;
	private GameObject shipObject;
	
	// 상단 부분
	public Text	textTitle;
	
	// 함선 정보 표시 부분
	public Button buttonPrevious;
	public Button buttonNext;
	
	public Text	textClass;
	
	public Image imageShipIcon;
	
	public Text	textDWTText;
	public Text	textDWT;
	
	public Image imageSpeed;
	public Text	textSpeed;
	
	public Image imageMaxFuel;
	public Text	textMaxFuel;
	
	public Text	textFuelConsumptionText;
	public Text	textFuelConsumption;
	
	public Text	textOperatingExpensesText;
	public Text	textOperatingExpenses;
	
	public Text	textLengthText;
	public Text	textLength;
	
	public Text	textWidthText;
	public Text	textWidth;
	
	public Text	textPrice;	
	public Button buttonOrder;
	public Text textButtonOrder;
	
	// 타입별 함선 인덱스
	private int[] shipTypeNum = new int[5];
	/// <summary>
	/// One row per type holding model indices in ascending model order; unused slots stay -1 and
	/// shipTypeNum counts the filled slots.
	/// </summary>
	private int[,] shipIdxInType = new int[5, 10];// maximum 10 ship in 1 type
	
	// 현재 선택된 함선의 인덱스, 현재 선택된 함선 타입
	private int selected_ship_type;
	private int selected_ship_idx;
	
	// 구매 확인 윈도우
	public GameObject BuyShipConfirmWindow;
	public Text textConfirmTitle;
	public Image imageConfirmShip;
	public Image imageConfirmShipIcon;
	public Text	textConfirmShipType;
	public Text	textConfirmShipClass;
	public Text	textConfirmBuildTimeText;
	public Text	textConfirmBuildTime;
	public Text	textConfirmUrgentText;
	public Text	textConfirmPrice;
	public Text	textConfirmCredit;
	
	public GameObject imageCoupon;
	public Toggle toggleCoupon;
	public Text textCouponNum;
	
	//Ship FX
	public Material _WaterMaterial;
	
	private enum REQUEST
	{
		NORMAL_BUY = 0,
		URGENT_BUY,
		ADD_BUY,
	}
	
	/// <summary>
	/// Set just before each RequestToServer call; ResponseFromServer acts only when it holds one of
	/// the three order kinds.
	/// </summary>
	private REQUEST request_idx;
	
	/// <summary>
	/// Credit cost of an urgent order, refreshed each time the confirm window is filled and checked
	/// by OnConfirmBuy.
	/// </summary>
	private int urgent_credit;

	/// <summary>
	/// Affects only the price shown in the confirm window; the order itself sends a coupon flag and
	/// the server returns the charged price.
	/// </summary>
	private float coupon_sail_per = 1.0f;
	
	// Use this for initialization
	void Start () {
		g.gl.PlayEffect(SFX.SHIPYARD);
		
		// Published globally while the screen is open; OnWorldMap clears it before leaving.
		g.buy_ship_vc = this;
		
		initData();
		initView();
		
		// 튜토리얼 체크
		if (g.gl.TutorialOn && g.gl.TutorialIdx == 10) {
			g.tutorial_mgr.updateNextTutorial();
		}
	}
	
	void initData ()
	{
		selected_ship_type = 0;
		selected_ship_idx = 0;
		
		// 타입별 함선인덱스 넣기
		for (int ship_type = 0; ship_type < 5; ship_type++) {
			shipTypeNum[ship_type] = 0;
			for (int ship_idx = 0; ship_idx < 10; ship_idx++) {
				shipIdxInType[ship_type, ship_idx] = -1;
			}
		}
		for (int ship_model = 0; ship_model < Global.ShipNum; ship_model ++) {
			// A model is listed when its type is non-negative and its release_date is not later
			// than CurrentTime / 100. Each type may hold at most 10 released models, the width of
			// a row.
			if (g.gl.ShipInfo[ship_model].type >= 0 && g.gl.ShipInfo[ship_model].release_date <= g.gl.CurrentTime / 100) {
				shipIdxInType[g.gl.ShipInfo[ship_model].type, shipTypeNum[g.gl.ShipInfo[ship_model].type]] = ship_model;
				shipTypeNum[g.gl.ShipInfo[ship_model].type]++;
			}
		}
		
		initView ();
		updateShipInfo ();
	}
	
	// 텍스트 갱신
	void initView()
	{
		textTitle.text = g.sub_lang.getString("buy_ship_title");
		
		for (int ship_type = 0; ship_type < 5; ship_type++) {
			textbuttonShipType[ship_type].text = g.sub_lang.getString(string.Format("ship_type_{0}", ship_type));
		}
		
		// Sprite 1 marks the selected tab and sprite 0 an unselected one.
		textbuttonShipType[selected_ship_type].GetComponentInParent<Button>().image.sprite = spriteOnButtonShipType[1];
		
		//Ship FX
		Color base_color = new Color(14.0f/255.0f, 40.0f/255.0f, 49.0f/255.0f);
		Color reflection_color = new Color(39.0f/255.0f, 54.0f/255.0f, 79.0f/255.0f);
		
		_WaterMaterial.SetColor("_BaseColor", base_color);
		_WaterMaterial.SetColor("_ReflectionColor", reflection_color);
	}
	
	// 선택된 함선 표시
	void updateShipInfo ()
	{
		// The selected type needs at least one released model, because an empty row gives -1 here.
		selected_ship_model = shipIdxInType[selected_ship_type, selected_ship_idx];
		
		textClass.text = g.sub_lang.getString(string.Format("ship_class_{0}_{1}", g.gl.ShipInfo[selected_ship_model].type, g.gl.ShipInfo[selected_ship_model]._class));
		
		imageShipIcon.sprite = spriteShipTypeIcon[selected_ship_type];

		textDWTText.text = g.sub_lang.getString("dead_weight_ton");
		textDWT.text = Currency.currency(g.gl.ShipInfo[selected_ship_model].dwt) + " ton";
		
		textSpeed.text = string.Format("{0} kn", g.gl.ShipInfo[selected_ship_model].speed);
		
		textMaxFuel.text = string.Format("{0} ton", Currency.currency(g.gl.ShipInfo[selected_ship_model].fuel_tank));
		textFuelConsumptionText.text = g.sub_lang.getString("fuel_consumption");
		textFuelConsumption.text = string.Format("{0:f1} ton / {1}", g.gl.ShipInfo[selected_ship_model].fuel_consumption, g.sub_lang.getString("day"));
		
		textOperatingExpensesText.text = g.sub_lang.getString("operating_expenses");
		textOperatingExpenses.text = string.Format("${0} / {1}", Currency.currency(g.gl.ShipInfo[selected_ship_model].daily_cost), g.sub_lang.getString("day"));
		
		textLengthText.text = g.sub_lang.getString("length");
		textLength.text = g.gl.ShipInfo[selected_ship_model].length.ToString() + " m";
		
		textWidthText.text = g.sub_lang.getString("width");
		textWidth.text = g.gl.ShipInfo[selected_ship_model].width.ToString() + " m";
		
		textPrice.text = Currency.currency(g.gl.ShipInfo[selected_ship_model].price);
		
		// order button
		textButtonOrder.text = g.sub_lang.getString("order");
		
		// The 3D model is rebuilt on every change of selection.
		changeModel();
	}
	
	public void OnSelectedShipType(int type_idx)
	{
		g.gl.PlayEffect(SFX.TAB);
		
		for (int ship_type = 0; ship_type < 5; ship_type++){
			// Every tab is reset to the unselected sprite before the chosen one is highlighted.
			textbuttonShipType[ship_type].GetComponentInParent<Button>().image.sprite = spriteOnButtonShipType[0];
		}
		textbuttonShipType[type_idx].GetComponentInParent<Button>().image.sprite = spriteOnButtonShipType[1];
		
		selected_ship_type = type_idx;
		// Switching type always starts at that type's first model.
		selected_ship_idx = 0;
		
		updateShipInfo();
		
		// Previous and next are shown only when the type has two or more models.
		if (shipTypeNum[selected_ship_type] > 1) {
			buttonNext.gameObject.SetActive(true);
			buttonPrevious.gameObject.SetActive(true);
		}
		else {
			buttonNext.gameObject.SetActive(false);
			buttonPrevious.gameObject.SetActive(false);
		}
		
		// Game tip 122 opens only for licence 3 or higher on types 2 to 4, while the GAME_TIP_122
		// preference is still 0 and no tip view is open.
		if (g.gl.User.license >= 3) {
			if (selected_ship_type == 2 || selected_ship_type == 3 || selected_ship_type == 4) {
				if (PlayerPrefs.GetInt("GAME_TIP_122", 0) == 0){
					g.gl.GameTipIdx = 122;
					if (g.game_tip == null){
						Instantiate(Resources.Load<GameObject>("Subview/Misc/GameTipVC"));
					}
				}
			}
		}
	}
	
	public void OnPrevious()
	{
		selected_ship_idx --;
		// Wraps around: with 3 models, going back from 0 lands on 2.
		if (selected_ship_idx < 0) {
			selected_ship_idx = shipTypeNum[selected_ship_type] - 1;
		}
		updateShipInfo();
	}
	
	public void OnNext()
	{
		selected_ship_idx ++;
		// Going forward from the last model wraps back to 0.
		if (selected_ship_idx > shipTypeNum[selected_ship_type] - 1) {
			selected_ship_idx = 0;
		}
		updateShipInfo();
	}
	
	public void changeModel ()
	{
		// 기존 배 삭제
		if (shipObject != null){
			// Only one displayed model exists at a time.
			Destroy(shipObject);
		}
		
		GameObject ship = Instantiate(Resources.Load<GameObject>(string.Format("Ships/Ship_{0}", selected_ship_model)));
		ship.name = string.Format("ship_{0}", selected_ship_model);
		// x and z come from the shipPosition anchor, and the height comes from the model's
		// wharf_pos.y.
		ship.transform.position = new Vector3(shipPosition.transform.position.x, g.gl.ShipInfo[selected_ship_model].wharf_pos.y, shipPosition.transform.position.z);
		ship.transform.eulerAngles = new Vector3(0, 0, 0);
		
		ShipSurface surface = ship.GetComponent<ShipSurface>();
		if (surface != null){
			surface.updateShipModel(selected_ship_model);
			surface.UpdateShipNameTexture(-1);
		}
		
		shipObject = ship;
		
		if (selected_ship_type == 0 || selected_ship_type == 4) {	// Box sip or Tanker ship 의 경우 Hatch Animation 쓰지 않음.
			Transform hatch = ship.transform.Find(string.Format("Model/ship{0}_hatch", selected_ship_model));
			if (hatch != null){
				hatch.GetComponent<Animation>().enabled = false;
			}
		}
		else if (selected_ship_type == 1) {	// Container Ship 의 경우 0번째 컨테이너 빼고 다 지움
			for (int i = 1; i < 5; i++){
				Transform added_container = ship.transform.Find(string.Format("Model/ship{0}_container0{1}", selected_ship_model, i));
				if (added_container != null){
					added_container.gameObject.SetActive(false);
				}
			}
		}
	}
	
	// 구입버튼
	public void OnBuy()	{
		if (g.gl.IsGameEnd) return;
		
		// The fleet cap is checked first; message 83 receives the cap as its added text.
		if (g.gl.User.ship_num >= Global.MaxUserShipNum){
			ShowMessageBox(1, 83, Global.MaxUserShipNum.ToString());
			return;
		}
		
		int buy_ship_license = -1;
		
		// Licence needed per type: types 0 and 1 need licence 0 and 1, and types 2, 3 and 4 need
		// 3, 4 and 5, so type 2 requires licence 3. A type outside 0..4 keeps -1, which any
		// licence meets.
		if (selected_ship_type == 0 || selected_ship_type == 1){
			buy_ship_license = selected_ship_type;
		}
		else if (selected_ship_type == 2 || selected_ship_type == 3 || selected_ship_type == 4){
			buy_ship_license = selected_ship_type + 1;
		}
		
		if (g.gl.User.license >= buy_ship_license){
			// 구매 한도 확인
			if (g.gl.User.company_cash >= g.gl.ShipInfo[selected_ship_model].price){
				g.gl.PlayEffect(SFX.OPEN_WINDOW);
				
				showBuyShipConfirm(true);
				
				// 튜토리얼 체크
				if (g.gl.TutorialOn && g.gl.TutorialIdx == 16) {
					g.tutorial_mgr.updateNextTutorial();
				}
			}else{
				ShowMessageBox(1, 30);
			}
		}
		else{
			ShowMessageBox(1, 80);
		}
	}
	
	public void OnWorldMap()
	{
		g.buy_ship_vc = null;
		
		// The global reference is cleared before main scene 0 loads.
		g.game_mgr.LoadGameMainScene (0);
	}
	
	// 구입 확인용 창 보이기
	void showBuyShipConfirm(bool _show) {
		BuyShipConfirmWindow.SetActive(_show);
		if (_show) {
			updateViewBuyShipConfirm();
		}
	}
	
	// 구입 확인용 창에 배 정보 넣기
	public void updateViewBuyShipConfirm(){
		textConfirmTitle.text = g.sub_lang.getString("buy_ship_confirm");
		
		g.ship_model_view.changeShipModel(selected_ship_model, 2);
		
		imageConfirmShipIcon.sprite = spriteShipTypeIcon[selected_ship_type];
		textConfirmShipType.text = g.sub_lang.getString(string.Format("ship_type_{0}", g.gl.ShipInfo[selected_ship_model].type));
		textConfirmShipClass.text = g.sub_lang.getString(string.Format("ship_class_{0}_{1}", g.gl.ShipInfo[selected_ship_model].type, g.gl.ShipInfo[selected_ship_model]._class));
		textConfirmBuildTimeText.text = g.sub_lang.getString("build_time");
		textConfirmBuildTime.text = string.Format("{0} {1}", g.gl.ShipInfo[selected_ship_model].delivery, g.sub_lang.getString("day"));
		textConfirmUrgentText.text = g.sub_lang.getString("urgent_buy");
		// The shown price is rounded to an integer: a list price of 1,000,000 with a 0.8
		// multiplier shows 800,000.
		textConfirmPrice.text = Currency.currencyS(Mathf.RoundToInt(g.gl.ShipInfo[selected_ship_model].price * coupon_sail_per));
		urgent_credit = g.gl.ShipInfo[selected_ship_model].urgent_buy_credit;
		textConfirmCredit.text = Currency.currency(urgent_credit);
		
		// The coupon panel appears only while the user owns at least one coupon.
		if (g.gl.User.buy_ship_cost_discount_coupon > 0) {
			imageCoupon.SetActive(true);
			textCouponNum.text = string.Format("{0}", g.gl.User.buy_ship_cost_discount_coupon);
		}
		else {
			imageCoupon.SetActive(false);
		}
	}
	
	public void OnSetCoupon()
	{
		if (toggleCoupon.isOn) {
			// The rate is a percentage: a rate of 20 gives a multiplier of 0.8.
			coupon_sail_per = 1.0f - g.gl.DiscountRateOfBuyShipCostCoupon * 0.01f;
		}
		else {
			coupon_sail_per = 1.0f;
		}
		
		// The window is refilled so the new price shows at once.
		updateViewBuyShipConfirm();
	}
	
	// 배 구입 윈도우 닫기
	public void OnCloseBuyShipConfirm() {
		showBuyShipConfirm(false);
	}
	
	// 배 구입 - 서버에
	public void OnConfirmBuy(int request_type) {
		// Type 0 places a normal order; any other value places an urgent order paid in credit.
		if (request_type == 0) {
			int shipyard_order_ship_number = 0;

			// Counts ships in status -2, the status a new order receives, and stops counting at 2.
			for (int i = 0; i < g.gl.User.ship_num; i ++) {
				if (g.gl.UserShip[i].status == -2) {
					shipyard_order_ship_number ++;

					if (shipyard_order_ship_number >= 2) break;
				}
			}

			// With two or more such ships the player must confirm an additional order through
			// message 154, which shows AddOrderShipCredit; pressing OK on it sends ADD_BUY from
			// CloseMessage_Ok.
			if (shipyard_order_ship_number >= 2) {
				ShowMessageBox(3, 154, g.gl.AddOrderShipCredit.ToString());
			} else {
				int is_apply_coupon = (toggleCoupon.isOn == true) ? 1 : 0;
				
				request_idx = REQUEST.NORMAL_BUY;
				
				// The body holds request id, model, request kind, coupon flag, current time, user
				// id and password, with the fields joined by "` ".
				string body_data = string.Format("{0}` {1}` {2}` {3}` {4}` {5}` {6}", Global.GetRequestID(), selected_ship_model, (int)request_idx, is_apply_coupon, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
				RequestToServer("ship/order_ship_1.php", body_data);
			}
		}
		else {
			// Without enough credit, message 31 appears instead, and pressing OK on it opens the
			// in-app store from CloseMessage_Ok.
			if (urgent_credit > g.gl.User.credit) {
				ShowMessageBox(3, 31);
			}
			else {
				int is_apply_coupon = (toggleCoupon.isOn == true) ? 1 : 0;
				
				request_idx = REQUEST.URGENT_BUY;
				
				string body_data = string.Format("{0}` {1}` {2}` {3}` {4}` {5}` {6}", Global.GetRequestID(), selected_ship_model, (int)request_idx, is_apply_coupon, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
				
				RequestToServer("ship/order_ship_1.php", body_data);
			}
		}
	}
	
	protected override void CloseMessage_Ok(int message_index) 
	{
		// The base call closes the box and clears message_vc first, so any box shown later by this
		// flow can open.
		base.CloseMessage_Ok(message_index);
		
		if (message_index == 154) {
			int is_apply_coupon = (toggleCoupon.isOn == true) ? 1 : 0;
				
			request_idx = REQUEST.ADD_BUY;
			
			string body_data = string.Format("{0}` {1}` {2}` {3}` {4}` {5}` {6}", Global.GetRequestID(), selected_ship_model, (int)request_idx, is_apply_coupon, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
			
			RequestToServer("ship/order_ship_1.php", body_data);
		}
		else if (message_index == 31) {
			g.game_mgr.LoadInAppVC(-1);
		}
	}
	
	protected override void ChangeViewByMessageClose(int message_index) 
	{
		base.ChangeViewByMessageClose(message_index);
		
		// Message 82 is the urgent-order success box, opened with changeView set, so closing it
		// lands here and resumes tutorial step 18, which the success path hid.
		if (message_index == 82) {
			if (g.gl.TutorialOn && g.gl.TutorialIdx == 18) {
				g.tutorial_mgr.gameObject.SetActive(true);
				g.tutorial_mgr.updateNextTutorial();
			}
		}
	}
	
	protected override void ResponseFromServer(string content)
	{
		if (request_idx == REQUEST.NORMAL_BUY || request_idx == REQUEST.URGENT_BUY || request_idx == REQUEST.ADD_BUY) {
			// The reply is split on "` ". A last field of "order_ship_ok" marks success, and
			// fields 0 to 2 hold the arrival time, the charged price and the credit spent.
			string[] result = Regex.Split (content, "` ");

			if (result [result.Length - 1].Equals ("order_ship_ok")) {
				int arrival_time = int.Parse (result [0]);
				long buy_price = long.Parse (result [1]);
				int credit = int.Parse (result [2]);

				g.gl.User.credit -= credit;
				g.gl.User.company_cash -= buy_price;
				// Company value grows by the list price minus the charged price: a 1,000,000 ship
				// charged at 800,000 adds 200,000.
				g.gl.User.company_value += g.gl.ShipInfo [selected_ship_model].price - buy_price;
				g.gl.User.buyship_exp[0] += buy_price;
				
				// 구매 쿠폰 쓰기
				if (toggleCoupon.isOn) {
					g.gl.User.buy_ship_cost_discount_coupon --;
					// The last coupon used: its panel hides, so the toggle goes off with it.
					if (g.gl.User.buy_ship_cost_discount_coupon == 0) {
						toggleCoupon.isOn = false;
						coupon_sail_per = 1.0f;
					}
				}

				// The new ship goes at the end of the array. Its idx is 1 for the first ship and
				// otherwise the previous ship's idx plus one, e.g. 7 gives 8.
				int new_ship_index = g.gl.User.ship_num;

				if (g.gl.User.ship_num == 0) {
					g.gl.UserShip [new_ship_index].idx = 1;
				}
				else {
					g.gl.UserShip [new_ship_index].idx = g.gl.UserShip [new_ship_index - 1].idx + 1;
				}

				g.gl.UserShip [new_ship_index].model = selected_ship_model;
				g.gl.UserShip [new_ship_index].name = "Building";
				g.gl.UserShip [new_ship_index].value = g.gl.ShipInfo [selected_ship_model].price;
				g.gl.UserShip [new_ship_index].dwt = g.gl.ShipInfo [selected_ship_model].dwt;
				g.gl.UserShip [new_ship_index].regular_speed = g.gl.ShipInfo [selected_ship_model].speed;
				g.gl.UserShip [new_ship_index].upgrade = 0;
				// Status -2 is the value OnConfirmBuy counts when it decides whether an additional
				// order needs confirming.
				g.gl.UserShip [new_ship_index].status = -2;
				g.gl.UserShip [new_ship_index].regular_operation = 0;

				g.gl.UserShip [new_ship_index].int_fuel_consumption = g.gl.ShipInfo [selected_ship_model].int_fuel_consumption;

				for (int i = 0; i < Global.UserShipPortSlotNum; i ++) {
					g.gl.UserShip [new_ship_index].port [i] = -1;
				}

				g.gl.UserShip [new_ship_index].speed = 3;
				g.gl.UserShip [new_ship_index].loads = 0;
				g.gl.UserShip [new_ship_index].regular_fare = 0;
				g.gl.UserShip [new_ship_index].depart_time = g.gl.CurrentTime;
				g.gl.UserShip [new_ship_index].arrival_time = arrival_time;
				g.gl.UserShip [new_ship_index].maintenance_end_time = 0;
				g.gl.UserShip [new_ship_index].next_port_stop_time = 0;
				g.gl.UserShip [new_ship_index].every_port_stop = 0;
				g.gl.UserShip [new_ship_index].event_type = 0;
				g.gl.UserShip [new_ship_index].event_time = 0;
				g.gl.UserShip [new_ship_index].event_period = 0;
				g.gl.UserShip [new_ship_index].event_arg0 = 0;
				g.gl.UserShip [new_ship_index].tmp_event_type = 0;
				g.gl.UserShip [new_ship_index].tmp_event_time = 0;
				g.gl.UserShip [new_ship_index].tmp_event_period = 0;
				g.gl.UserShip [new_ship_index].tmp_event_arg0 = 0;
				g.gl.UserShip [new_ship_index].maintain_ready = false;
				g.gl.UserShip [new_ship_index].navigate_ready = false;

				for (int i = 0; i < Global.MaxShortContractNumInShip; i ++) {
					g.gl.UserShip [new_ship_index].contract_id [i] = 0;
					g.gl.UserShip [new_ship_index].contract_item [i] = 0;
					g.gl.UserShip [new_ship_index].contract_weight [i] = 0;
					g.gl.UserShip [new_ship_index].contract_fare [i] = 0;
					g.gl.UserShip [new_ship_index].contract_port_from [i] = 0;
					g.gl.UserShip [new_ship_index].contract_port_to [i] = 0;
					g.gl.UserShip [new_ship_index].contract_deadline [i] = 0;
					g.gl.UserShip [new_ship_index].contract_earn_trust [i] = 0;
					g.gl.UserShip [new_ship_index].contract_earn_exp [i] = 0;
					g.gl.UserShip [new_ship_index].contract_num = 0;
				}

				for (int i = 0; i < 13; i ++) {
					g.gl.UserShip [new_ship_index].profit [i] = 0;
					g.gl.UserShip [new_ship_index].shipments [i] = 0;
				}

				g.gl.UserShip [new_ship_index].int_depart_lifetime = 0;
				g.gl.UserShip [new_ship_index].int_depart_maintenance = 0;
				g.gl.UserShip [new_ship_index].int_depart_fuel_level = 0;
				g.gl.UserShip [new_ship_index].int_lifetime = 10000000;
				g.gl.UserShip [new_ship_index].int_maintenance = 10000000;
				g.gl.UserShip [new_ship_index].avg_fuel_cost = 0.0f;
				g.gl.UserShip [new_ship_index].int_fuel_level = 0;

				// The urgent result uses message 82 with changeView set so that its close handler
				// fires, while the normal result uses message 81 with the delivery days.
				if (request_idx == REQUEST.URGENT_BUY) {
					ShowMessageBox (0, 82, null, true);
				} else {
					ShowMessageBox (0, 81, g.gl.ShipInfo [selected_ship_model].delivery.ToString ());
				}

				// ship_num grows only after the slot is filled, and the new idx is then mapped to
				// its array position.
				g.gl.User.ship_num ++;

				g.gl.UserShipArrayIndex.Add (g.gl.UserShip [new_ship_index].idx, new_ship_index);

				// The money display is refreshed with the new cash and credit.
				g.money_vc.UpdateValue ();

				OnCloseBuyShipConfirm ();
				
				// At tutorial step 18 the tutorial overlay is hidden until message 82 closes.
				if (g.gl.TutorialOn && g.gl.TutorialIdx == 18) {
					g.tutorial_mgr.gameObject.SetActive(false);
				}
			}
			else {
				// Any reply without the success marker is shown as a network error.
				ShowNetworkErrorMessage (content);
			}
		}
	}
}
