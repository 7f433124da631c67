/*
 * Acts as the game's single persistent store of shared state: fixed limits, tuning tables, the
 * structs that describe ships, ports, contracts and messages, and the live arrays that hold them.
 * On the first instance, Awake registers the component as g.gl, keeps it across scene loads and
 * allocates every table at a fixed size. It then calls InitData, which reads saved settings and
 * per-model tables, then ReInitData, which resets transient selection state, then SetLanguageData,
 * which fills localized names. That order matters, because each step writes into arrays or reads
 * values the previous step produced. The same object also rotates background music and plays sound
 * effects from clips loaded once in Awake.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using DG.Tweening;

public class Global : MonoBehaviour 
{
	public static string SocialID = string.Empty;

#region Global Static Value
	public const string BundleVersion = "1.2.0";

	public const int DeveloperMode = 0;
	public const int RegularOperationVersion = 3;
	public const int PaidVersion = 0;

	public const float DelayInitSeconds = 0.01f;

	public const string StaticIP = "http://203.0.113.75:8284/ShipTycoon/";
	public const string DynamicIP = "http://game-server.example:8284/ShipTycoon/";
	/// <summary>
	/// Awake assigns DynamicIP here; StaticIP is not selected anywhere in this class.
	/// </summary>
	public static string IP;
	/// <summary>
	/// Counter behind GetRequestID. It is static, so one sequence is shared by the whole process.
	/// Awake seeds it with UnityEngine.Random.Range(0, ChangeUnit), which for ints gives 0..99999.
	/// </summary>
	private static int RequestID;


	/// <summary>
	/// These counts size the arrays allocated in Awake. Changing one resizes every table built from
	/// it; for example, PortNum sizes PortInfo, UserPort and both PortNum-by-PortNum route tables.
	/// </summary>
	public const int PortNum = 90;
	/// <summary>
	/// InitData writes per-model tables up to index 20, so this must stay at least 21.
	/// </summary>
	public const int ShipNum = 21; // ship kinds
	public const int MaxUserShipNum = 100;
	public const int PierNum = 4;
	/// <summary>
	/// Sizes every per-ship contract array and SelectedShipContracts; CopyUserShipData copies
	/// exactly this many entries.
	/// </summary>
	public const int MaxShortContractNumInShip = 6;
	public const int MaxLongContractNumInShip = 4;
	public const int MaxBidNum = 200;
	public const int MaxLongContractNum = 400;
	public const int MaxPortExportItemNum = 10;
	public const int MaxContractListNum = 200; // for buffering
	public const int MaxLongContractListNum = 100;
	public const int LicenseValueNum = 6;

	/// <summary>
	/// CopyUserShipData copies exactly this many port slots, matching the array Awake gives each
	/// user ship.
	/// </summary>
	public const int UserShipPortSlotNum = 5; // max ports user ship can navigate in one route

	#region Credit
	/// <summary>
	/// Fixed-point scale for the int_* fields: a lifetime of 0.75 is stored as 75000. It is also
	/// the wrap bound in GetRequestID.
	/// </summary>
	public const int ChangeUnit = 100000;
	/// <summary>
	/// Four entries, set in InitData to 4, 4, 2, 1.
	/// </summary>
	public int[] MaxWharfLevel;
	public int[,] MaxShipDWTByWharfLevel = new int[4, 5];
	public float[,] WharfValueRatio = new float[4, 5];
	
	/// <summary>
	/// The three speed tables are parallel and indexed by speed level 0..5. Level 3 is the 1.0 /
	/// 100 baseline. Level 5, for example, runs at 1.3 or 130 with a fuel factor of 1.83 from
	/// ShipUsedFuelBySpeed.
	/// </summary>
	public float[] ShipSpeedLevel;
	public int[] ShipSpeedLevel_Int;
	public float[] ShipUsedFuelBySpeed;
	
	public int BuyPortCredit;
	public int CancelOrderShipCredit;
	public int BuyFuelTankCredit;
	public int BuyWorkshopCredit;
	public int ChangeNameCredit;
	public int AddOrderShipCredit;
	public int ResetBidBlockTimeCredit;
	public int SpecialBidCredit;
	public int GetLicenseCredit;
	public int LoginBonusCredit;
	public int DailyBonusTryAgainCredit;
	public int MailToAllCredit;
	public int OpenBranchCost;
	public int BranchOperationCost;
	public int TrustRewardcredit;
	public int GameEndRewardCredit;
	public int GameEndStarPoint;
	public int MonthlyFuelTankOperationCost;
	public int MonthlyWorkshopOperationCost;
	
	public int DiscountRateOfBuyShipCostCoupon;
	public int DiscountRateOfFuelPriceCoupon;
	public int DiscountRateOfMaintenanceCostCoupon;

#endregion
#endregion

	/// <summary>
	/// Sized LicenseValueNum in Awake.
	/// </summary>
	public int[] LicenseValue;
	/// <summary>
	/// Awake allocates 64 slots. SetLanguageData fills them from index 1, so index 0 stays null and
	/// country indices are 1-based.
	/// </summary>
	public string[] CountryName;
	/// <summary>
	/// Eight region abbreviations set in InitData, with index 0 holding the world-wide entry.
	/// </summary>
	public string[] LocalInitialName;

	/// <summary>
	/// Loaded from PlayerPrefs in InitData, together with Passwd.
	/// </summary>
	public string UserID;
    public string Passwd;
    public int DeveloperLogin;
    public int Reward;
    public int ChannelNum;
	public bool SocialRegistered;
	public int PlayMode;
	public int CurrentTime;
	public int ChannelProceedTime;
	public long CurrentServerTime;
	public long ChannelEndTime;
	public int PlayEndTime;

	public int TutorialIdx;
	public bool TutorialDone;
	public bool TutorialOn;
	public int GameTipIdx;
	public int HelpIdx;

	public int CompanyIndex;
	
	public int SelectedShipIdx;
	public int SelectedPortIdx;
	public int NavigationStartShipIdx;
	/// <summary>
	/// -1 means no ship is selected.
	/// </summary>
	public int SelectedShipIdxInLongTermContractDetail = -1;
	#region Alram Noti Unread
	public bool IsNewMail;
	public bool IsNewNotice;
	public bool IsNewAlarm;
	public bool IsNewLicense;
	public bool IsNewNews;
	/// <summary>
	/// Holds the value returned by TextFileMgr.LoadRouteInfo during InitData.
	/// </summary>
	public int RoutePointsVersion;
	public bool IsConfirmEvent;
	/// <summary>
	/// ReInitData resets this to -1.
	/// </summary>
	public int LongTermContractIdxByAlarm;
	#endregion
	#region Daily Bonus
	public bool IsLoginBonus;
	public int DailyBonusType;
	public int DailyBonusAmount;
	#endregion

	public bool IsInAppPurchase;

	#region User Ship Struct
	/// <summary>
	/// Awake gives each of the MaxUserShipNum entries its own arrays. Because this is a struct
	/// holding array references, assigning one user_ship to another shares those arrays;
	/// CopyUserShipData copies element by element to avoid that.
	/// </summary>
	public struct user_ship
	{
		public int idx; // user_fleets_idx
		public int model; // ship type
		public string name;
		public int value;
		public int dwt;
		public int regular_speed; // regular time operation condition
		public int upgrade; // 1000:refrigeration~, 10000:Blocking Radiation
		public int status;
		public int regular_operation; // regular time operation mode, 0:atPort, 1:navigating

		/// <summary>
		/// Awake allocates UserShipPortSlotNum slots.
		/// </summary>
		public int[] port; // None(-1), Departure Port , [1] 거점 항 , [2] 단골 항 , Destination Port 
		public int speed;
		public int loads; // need total volume DEGREE
		public int regular_fare;
		public float avg_fuel_cost;
		public int depart_time;
		public int arrival_time;
		public int maintenance_end_time;
		public int next_port_stop_time; // when every_port_stop, navigation wait for this time(start time of ship departing to port)
		public int every_port_stop; // means waiting every ports, if 0 : to final port
		public int event_type;
		public int event_time;
		public int event_period;
		public int event_arg0;
		public int tmp_event_type;
		public int tmp_event_time;
		public int tmp_event_period;
		public int tmp_event_arg0;
		public bool maintain_ready; // Before Maitnenance Begin ( 선박 확인 화면에서 '정비'버튼이 활성화 되어 있을 때, true, 버튼이 비활성화 되었을 때 false )
		public bool navigate_ready; // Before Navigation Ready ( 선박 확인 화면에서 '운항'버튼이 활성화 되어 있을 때, true, 버튼이 비활성화 되었을 때 false )

		// user data
		public long total_volume;
		public long total_distance;
		public int[] contract_id;
		public int[] contract_item;
		public int[] contract_weight;
		public int[] contract_fare;
		public int[] contract_port_from;
		public int[] contract_port_to;
		public int[] contract_deadline;
		public int[] contract_earn_trust;
		public int[] contract_earn_exp;
		public int contract_num;
		public long[] profit;
		public long[] shipments;

		/// <summary>
		/// The float properties below convert these fixed-point values in both directions.
		/// </summary>
		public int int_lifetime; // internal data representation(100000 == 1)
		public int int_depart_lifetime;
		public int int_maintenance;
		public int int_depart_maintenance;
		public long int_fuel_level;
		public long int_depart_fuel_level;
		public int int_fuel_consumption;

		/// <summary>
		/// The getter divides by ChangeUnit, and the setter multiplies then truncates toward zero.
		/// For example, setting 0.123456 stores 12345, which reads back as 0.12345.
		/// </summary>
		public float lifetime
		{
			get { return int_lifetime / (float)ChangeUnit; }
			set { int_lifetime = (int)(value * ChangeUnit); }
		}
		public float depart_lifetime
		{
			get { return int_depart_lifetime / (float)ChangeUnit; }
			set { int_depart_lifetime = (int)(value * ChangeUnit); }
		}
		public float maintenance
		{
			get { return int_maintenance / (float)ChangeUnit; }
			set { int_maintenance = (int)(value * ChangeUnit); }
		}
		public float depart_maintenance
		{
			get { return int_depart_maintenance / (float)ChangeUnit; }
			set { int_depart_maintenance = (int)(value * ChangeUnit); }
		}
		/// <summary>
		/// The backing field is a long, unlike lifetime and maintenance, so the scaled value is not
		/// limited to the int range.
		/// </summary>
		public float fuel_level
		{
			get { return int_fuel_level / (float)ChangeUnit; }
			set { int_fuel_level = (long)(value * ChangeUnit); }
		}
		public float depart_fuel_level
		{
			get { return int_depart_fuel_level / (float)ChangeUnit; }
			set { int_depart_fuel_level = (long)(value * ChangeUnit); }
		}
		public float fuel_consumption
		{
			get { return int_fuel_consumption / (float)ChangeUnit; }
			set { int_fuel_consumption = (int)(value * ChangeUnit); }
		}

		/// <summary>
		/// Reads the thousands digit. For upgrade 11000, 11000/1000 = 11 and 11 % 10 = 1, so the
		/// result is true. For 10000, the digit is 0, so the result is false.
		/// </summary>
		public bool IsRefrigerationUpgraded()
		{
			int num = (upgrade / 1000) % 10;
			return (num == 1);
		}
		/// <summary>
		/// True only when upgrade / 10000 is exactly 1. An upgrade of 11000 gives 1 (true), while
		/// 21000 gives 2 (false).
		/// </summary>
		public bool IsBlockingRadiationUpgraded()
		{
			int num = upgrade / 10000;
			return (num == 1);
		}
		/// <summary>
		/// Status values 1, 4 and 5 count as on route; every other value does not.
		/// </summary>
		public bool IsOnRoute()
		{
			return (status == 1 || status == 4 || status == 5);
		}
	}

	#endregion

	// Company Information
	public struct user
	{
		/// <summary>
		/// Awake sizes the arrays of User: 41 slots for value_history and volume_history (0 through
		/// 400 in steps of 10), 3 for each income and expense array from freight_income to
		/// contract_penalty_exp, and 2 for the last four.
		/// </summary>
		public int user_idx;
		public string nickname;
		public string company_name;
		public long company_value;
		public long company_cash;
		public int credit;
		public int main_port;
		public int[,] company_ship_color;
		public int in_app_sum; // In-app purchased sum(USD)
		public int paid_account;
		public int ship_num; // owned ship num for user
		public int experience; // 0~500(Lv.10)
		public int trust; // 0~100%
		public int license; // 0~6(American, Brazil, Korea, Japan, China, India)
		public int trust_reward;
		public int bid_block_time; // restricted time(sec) of bidding
		public int buy_ship_cost_discount_coupon; // 구매기간이 효과가 있음.
		public int fuel_price_discount_coupon; // 구매기간이 효과가 있음.
		public int maintenance_cost_discount_coupon; // 구매기간이 효과가 있음.
		public int rank; // self rank infomation at leaderboards
		public int pre_rank; // self pre-rank infomation at leaderboards
		public int star; // user star point in leaderboards

		public long total_volume; // for picture quality proccessing: transactions*10,000DWT*km cumulative
		public long total_distance; // for picture quality proccessing: owned ship total_navigation_distance*km cumulative
		public long[] value_history; // for a graph(400days, 10day gap) 
		public long[] volume_history; // for a graph(400days, 10day gap) 
		public long[] freight_income; // for user_income_exp_detail
		public long[] subsidiary_income; // for user_income_exp_detail
		public long[] port_income; // for user_income_exp_detail
		public long[] operation_exp; // for user_income_exp_detail
		public long[] docking_exp; // for user_income_exp_detail
		public long[] sailing_exp; // for user_income_exp_detail
		public long[] fuel_exp; // for user_income_exp_detail
		public long[] maintenance_exp; // for user_income_exp_detail
		public long[] depreciation_exp; // for user_income_exp_detail
		public long[] asset_sales_loss; // for user_income_exp_detail
		public long[] contract_penalty_exp; // for user_income_exp_detail
		public long[] sellship_income; // for user_income_exp_detail
		public long[] sellasset_income; // for user_income_exp_detail
		public long[] buyship_exp; // for user_income_exp_detail
		public long[] buyasset_exp; // for user_income_exp_detail
	}
	
	// Ship Information
	public struct ship_info
	{
		public int type;
		public int _class; // 0:Small, 1:Medium, 2:Large
		public int price; // mil $
		public int dwt; // 1000tons
		public int speed; // Knot(1=1.852 km/h)

		public int daily_cost; // 1000$
		public int entry_fee; // 1000$
		public int docking_fee; // 1000$
		/// <summary>
		/// Stored as a long scaled by ChangeUnit. The (long) cast before multiplying keeps large
		/// tanks from overflowing int: 30000 * 100000 = 3,000,000,000 exceeds int's 2,147,483,647.
		/// The getter's integer division drops any fraction.
		/// </summary>
		public int fuel_tank { // 1ton
			get { return (int)(int_fuel_tank / ChangeUnit); }
			set { int_fuel_tank = ((long)value * ChangeUnit); }
		}
		/// <summary>
		/// Truncated to the scaled int on set, so a consumption of 1.5 tons is stored as 150000.
		/// </summary>
		public float fuel_consumption { // tons per 1 hour operation
			get { return ((float)int_fuel_consumption / ChangeUnit); }
			set { int_fuel_consumption = (int)(value * ChangeUnit); }
		}
		public long int_fuel_tank; //internal stored value
		public int int_fuel_consumption;

		public int length; // Meter
		public int width; // Meter
		public int delivery; // 1000tons
		public int release_date;
		public int urgent_buy_credit; // max used credit when urgent buy ship
		public int upgrade_credit;

		/* for contract position text */
		public Vector3 wharf_pos;
		/// <summary>
		/// InitData sets this only for models 0-4 and 6-11; the rest keep Vector2.zero.
		/// </summary>
		public Vector2 contract_offset;
		/// <summary>
		/// InitData sets this for every model except 5, which keeps 0.
		/// </summary>
		public float ui_size;

		/* for ship select scene */
		public float default_camera_zoom;
		public Vector3 new_ship_camera_pos;
		public Vector3 new_ship_camera_angle;
		public float new_ship_camera_zoom;
		/* for ship info - simple itemize */
		public Vector3 ship_simple_camera_pos;
		public Vector3 ship_simple_camera_rot;
	}

	// Port Information
	public struct port_info
	{
		/// <summary>
		/// Awake sizes pier_level at PierNum, total_income at PierNum + 1, pier_volume at PierNum
		/// by PierNum + 1, fuel_price at 12 and export_items at MaxPortExportItemNum. InitData
		/// fills country_idx, position and texture_type, and SetLanguageData fills name.
		/// </summary>
		public int region_idx;
		public int country_idx;
		public string name;
		public int exist; // 있음(1), 없음(0)
		public int owner_idx; // user number, privilege only
		public string owner;
		public int[] pier_level; // by pier
		public long[] total_income;
		public long[,] pier_volume;
		public int[] fuel_price; // 연료 가격표 ( size for 12 )
		public int trailer_price;
		public int warehouse_price;
		public long value;
		public int business_level; // 항구 비즈니스 레벨(1~3)
		public int[] export_items;
		public Vector3 position;
		public int texture_type;
	}

	// Port Supply&Demond Index
	public struct region_economy
	{
		public int[] trend; // [1] 1(up), 0(normal), -1(down), [2] 1(up), 0(normal), -1(down)
		/// <summary>
		/// Awake creates eight regions, each with 2 trend slots and 40 value slots.
		/// </summary>
		public float[] value;
	}

	public struct space_user_ship
	{
		/// <summary>
		/// Awake creates 50 of these, each with 4 port slots, one fewer than user_ship's route.
		/// </summary>
		public int model;
		public int regular_speed;
		public int status;
		public int[] port;
		public int speed;
		public int arrival_time;
		public int maintenance_end_time;
		public int maintenance_sec;
	}

	public struct contract_list
	{
		public int idx;
		public int item; // cargo
		public int weight; // DWT
		public int fare; // Total fare sum for weight
		public int port_from;
		public int port_to;
		public int earn_trust;
		public int earn_exp;
		public int deadline; // day
		public int active;
		public long active_time;
		public bool selected;
	}

	public struct long_contract_list
	{
		public int idx;
		public int pier;
		public int item;
		public int period;
		public int weight_year;
		public int max_bid_price;
		public int port_from;
		public int port_to;
		public long bid_end_time;
		public int bid_end_play_time;
		public int win_company_num;
		public int bid_count;
		public int bid_price;
		public int win;
		public int earn_experience;
		public bool selected;
	}

	/// <summary>
	/// Unlike the other record types this is a class. Changing a field, such as read, on an element
	/// taken from News changes the stored entry. With List&lt;alarm&gt;, the indexer returns a copy
	/// instead.
	/// </summary>
	public class news
	{
		public int msg_index;
		public int[] arg;
		public int date;
		public int read;
	}

	public struct alarm
	{
		public long idx;
		public int msg_index;
		public int[] arg;
		public int date;
	}

	public struct notice
	{
		public long idx;
		public string title;
		public long date;
		public string msg;
	}

	public struct user_news
	{
		public int news_idx;
		public string company_name;
		public int[] args;
	}
	
	public struct user_port
	{
		public int branch; // 거점 항일 시 ( 1 : 거점 항 )
		public int trailer; // 항구가 보유하고 있는 트레일러
		public int warehouse; // 항구가 보유하고 있는 창고
		public int workshop;
		public int fuel_tank;
		/// <summary>
		/// Awake gives each of the four arrays two slots.
		/// </summary>
		public long[] trailer_income;
		public long[] warehouse_income;
		public long[] workshop_save;
		public long[] fuel_tank_save;
	}


	/// <summary>
	/// Created empty in Awake.
	/// </summary>
	public Queue<user_news> UserNews;

	/// <summary>
	/// Builds the subview language table and message texts for language_idx, then reads two
	/// tab-separated resources. In each, every line is a row and column language_idx holds that
	/// language's text, so language_idx must be a valid column in both files. The final piece after
	/// splitting on "\n" is skipped, which is the empty piece left by a trailing newline.
	/// </summary>
	public void SetLanguageData(int language_idx)
	{
		g.sub_lang = new Lang("Language/subview_language", string.Format("subview_{0}", language_idx));
		MessageVC.InitMessageLanguage(language_idx);

		TextAsset country_name_data = Resources.Load<TextAsset>("Language/country_name");
		string[] country_name_line = Regex.Split(country_name_data.text, "\n");
		for (int i = 0; i < country_name_line.Length - 1; i++)
		{
			string[] column = Regex.Split(country_name_line[i], "\t");
			// Row i goes to slot i + 1, which is why GetNationalFlagSprite subtracts 1.
			CountryName[i + 1] = column[language_idx];
		}

		TextAsset port_name_data = Resources.Load<TextAsset>("Language/port_name");
		string[] port_name_line = Regex.Split(port_name_data.text, "\n");
		for (int i = 0; i < port_name_line.Length - 1; i++)
		{
			string[] column = Regex.Split(port_name_line[i], "\t");
			// Rows map to ports by position, so the file must not hold more than PortNum rows, or
			// the index runs past PortInfo.
			PortInfo[i].name = column[language_idx];
		}
	}

#region Sort
	/// <summary>
	/// Editor context-menu action. Each sprite name has "flag_" removed and the rest is parsed as
	/// an int, so the order is numeric: flag_10 sorts after flag_9, not after flag_1. A name whose
	/// remainder is not a number throws a FormatException.
	/// </summary>
	[ContextMenu("Sort NationalFlag by Name")]
	private void DoSortNationalFlag()
	{
		System.Array.Sort(NationalFlag, delegate (Sprite a, Sprite b) {
			return int.Parse(a.name.Replace("flag_", string.Empty)).CompareTo(int.Parse(b.name.Replace("flag_", string.Empty)));
		});
		Debug.Log(this.gameObject.name + ".NationalFlag have been sorted alphabetically.");
	}
#endregion

#region Data
	/// <summary>
	/// Allocation must come before InitData, which writes into ShipInfo, PortInfo, MaxWharfLevel,
	/// LocalInitialName and the other tables. InitData must come before SetLanguageData, which
	/// reads the Language value InitData loads.
	/// </summary>
	private void Awake()
	{
		// awake_count is static, so it survives scene loads. Any later copy of this object
		// destroys itself and returns before replacing g.gl or resetting state.
		if (awake_count > 0)
		{
			Destroy(this.gameObject);
			return;
		}
		DontDestroyOnLoad(this.gameObject);
		awake_count++;

		// InitData reads g.gl.GraphicLevel, so this assignment must happen before it runs.
		g.gl = this;

		IP = DynamicIP;
		RequestID = UnityEngine.Random.Range(0, ChangeUnit);

		MaxWharfLevel = new int[4];
		ShipSpeedLevel = new float[6];
		ShipSpeedLevel_Int = new int[6];
		ShipUsedFuelBySpeed = new float[6];
		CountryName = new string[64];
		LocalInitialName = new string[8];

		User = new user();
		User.company_ship_color = new int[2, 3];
		User.value_history = new long[41];
		User.volume_history = new long[41];
		User.freight_income = new long[3];
		User.subsidiary_income = new long[3];
		User.port_income = new long[3];
		User.operation_exp = new long[3];
		User.docking_exp = new long[3];
		User.sailing_exp = new long[3];
		User.fuel_exp = new long[3];
		User.maintenance_exp = new long[3];
		User.depreciation_exp = new long[3];
		User.asset_sales_loss = new long[3];
		User.contract_penalty_exp = new long[3];
		User.sellship_income = new long[2];
		User.sellasset_income = new long[2];
		User.buyship_exp = new long[2];
		User.buyasset_exp = new long[2];

		// Ports
		PortInfo = new port_info[PortNum];
		// Each port gets its own arrays, so ports never share per-pier or price data.
		for (int i = 0; i < PortNum; i++)
		{
			PortInfo[i] = new port_info();
			PortInfo[i].pier_level = new int[PierNum];
			PortInfo[i].total_income = new long[PierNum + 1];
			PortInfo[i].pier_volume = new long[PierNum, PierNum + 1];
			PortInfo[i].fuel_price = new int[12];
			PortInfo[i].export_items = new int[MaxPortExportItemNum];
		}
		
		RegionEconomy = new region_economy[8];
		for (int i = 0; i < 8; i++)
		{
			RegionEconomy[i] = new region_economy();
			RegionEconomy[i].trend = new int[2];
			RegionEconomy[i].value = new float[40];
		}


		// Ships
		ShipInfo = new ship_info[ShipNum];
		for (int i = 0; i < ShipNum; i++)
		{
			ShipInfo[i] = new ship_info();
		}


		// User ships
		UserShip = new user_ship[MaxUserShipNum]; // indexing by number of user ships
		for (int i = 0; i < MaxUserShipNum; i++)
		{
			UserShip[i] = new user_ship();
			UserShip[i].port = new int[UserShipPortSlotNum];
			UserShip[i].contract_id = new int[MaxShortContractNumInShip];
			UserShip[i].contract_item = new int[MaxShortContractNumInShip];
			UserShip[i].contract_weight = new int[MaxShortContractNumInShip];
			UserShip[i].contract_fare = new int[MaxShortContractNumInShip];
			UserShip[i].contract_port_from = new int[MaxShortContractNumInShip];
			UserShip[i].contract_port_to = new int[MaxShortContractNumInShip];
			UserShip[i].contract_deadline = new int[MaxShortContractNumInShip];
			UserShip[i].contract_earn_trust = new int[MaxShortContractNumInShip];
			UserShip[i].contract_earn_exp = new int[MaxShortContractNumInShip];
			UserShip[i].profit = new long[13];
			UserShip[i].shipments = new long[13];
		}

		// User ships Index<user_ship_idx, order>
		UserShipArrayIndex = new Dictionary<int, int>();

		// User own ports
		UserPort = new user_port[PortNum];
		for (int i = 0; i < PortNum; i++)
		{
			UserPort[i] = new user_port();
			UserPort[i].trailer_income = new long[2];
			UserPort[i].warehouse_income = new long[2];
			UserPort[i].workshop_save = new long[2];
			UserPort[i].fuel_tank_save = new long[2];
		}


		// All infomation of bidding
		ContractBid = new contract_bid[MaxLongContractNum];
		for (int i = 0; i < MaxLongContractNum; i++)
		{
			ContractBid[i] = new contract_bid();
		}

		UserLongContract = new user_long_contract[MaxLongContractNum];
		for (int i = 0; i < MaxLongContractNum; i++)
		{
			UserLongContract[i] = new user_long_contract();
		}

		// Only pairs with i < j get a list; [i, j] with i >= j stays null. A route between ports 7
		// and 3 is therefore read at [3, 7]. RouteDistance, by contrast, is a full square.
		RoutePoints = new List<Vector2> [PortNum - 1, PortNum];
		for (int i = 0; i < PortNum - 1; i++)
		{
			for (int j = i + 1; j < PortNum; j++)
			{
				RoutePoints[i, j] = new List<Vector2>();
			}
		}
		RouteDistance = new float[PortNum, PortNum];

		News = new List<news>();
		Alarm = new List<alarm>();
		Notice = new List<notice>();

		// Contract List
		PortContract = new contract_list[PierNum, MaxContractListNum];
		// Both tables have one row per pier, each with room for MaxContractListNum contracts.
		TempPortContract = new contract_list[PierNum, MaxContractListNum];

		PortContractNum = new int[PierNum];
		SelectedContractList = new contract_list[MaxContractListNum];
		SelectedShipContracts = new contract_list[MaxShortContractNumInShip];

		// Long-term Contract List
		PortLongContract = new long_contract_list[PierNum + 1, MaxLongContractNum];
		PortLongContractNum = new int[PierNum + 1];

		UrgentShippment = new urgent_shippment();

		UserNews = new Queue<user_news>();

		// Space for 50 entries.
		SpaceUserShip = new space_user_ship[50];
		for (int i = 0; i < 50; i++)
		{
			SpaceUserShip[i] = new space_user_ship();
			SpaceUserShip[i].port = new int[4];
		}


		LicenseValue = new int[LicenseValueNum];

		InitData();
		ReInitData();

		SetLanguageData(Language);

		// Filled lazily by GetShipTopSprite.
		ship_top = new Sprite[ShipNum];

		this.sfxs = new List<AudioClip>();
		// Enum.GetValues returns values sorted by value. The list position therefore equals
		// (int)sfx, as PlayEffect assumes, only while SFX values run consecutively from zero. Each
		// clip loads from Sound/effect/ by the enum name.
		foreach (var sfx in Enum.GetValues(typeof(SFX)))
		{
			string name = sfx.ToString();
			this.sfxs.Add(Resources.Load<AudioClip>("Sound/effect/" + name));
		}
	}

	/// <summary>
	/// Reads saved settings, using a default for any missing key, and applies the quality level. It
	/// then fills fixed per-model tables and loads port positions. ShipInfo, PortInfo and the other
	/// arrays must already be allocated.
	/// </summary>
	private void InitData()
	{
		UserID = PlayerPrefs.GetString("CHECK_USER_ID");
		Passwd = PlayerPrefs.GetString("CHECK_USER_PW");

		GraphicLevel = PlayerPrefs.GetInt("GRAPHIC_LEVEL", 1);
		OnBGM = PlayerPrefs.GetInt("ON_BGM", 1);
		VolumeBGM = PlayerPrefs.GetFloat("VOLUME_BGM", 1);
		OnEffect = PlayerPrefs.GetInt("ON_EFFECT", 1);
		VolumeEffect = PlayerPrefs.GetFloat("VOLUME_EFFECT", 1);
		// GetSystemLanguage runs even when a saved value exists; its result is used only when no
		// language has been saved yet.
		Language = PlayerPrefs.GetInt("CHECK_LANGUAGE", GetSystemLanguage());
		AutoTimePlay = (PlayerPrefs.GetInt("AUTO_TIME_PLAY", 1) == 1);
		ShowSpaceUserShip = (PlayerPrefs.GetInt("SHOW_SPACE_USER_SHIP", 1) == 1);
		OnNotification = (PlayerPrefs.GetInt("ON_NOTIFICATION", 1) == 1);

		QualitySettings.SetQualityLevel(g.gl.GraphicLevel);

		SaveContractBidSortReverse = PlayerPrefs.GetInt("SAVE_CONTRACT_BID_REVERSE", 0);
		SaveContractBidSortType = PlayerPrefs.GetInt("SAVE_CONTRACT_BID_TYPE", 0);
		SaveUserContractBidSortReverse = PlayerPrefs.GetInt("SAVE_USER_CONTRACT_BID_REVERSE", 0);
		SaveUserContractBidSortType = PlayerPrefs.GetInt("SAVE_USER_CONTRACT_BID_TYPE", 0);

		SaveContractSortReverse = PlayerPrefs.GetInt("SAVE_CONTRACT_REVERSE", 0);
		// The only sort type here whose default is 2 rather than 0.
		SaveContractSortType = PlayerPrefs.GetInt("SAVE_CONTRACT_TYPE", 2);

		SaveLongContractSortReverse = PlayerPrefs.GetInt("SAVE_LONG_CONTRACT_REVERSE", 0);
		SaveLongContractSortType = PlayerPrefs.GetInt("SAVE_LONG_CONTRACT_TYPE", 0);
		SaveAllLongContractSortReverse = PlayerPrefs.GetInt("SAVE_ALL_LONG_CONTRACT_REVERSE", 0);
		SaveAllLongContractSortType = PlayerPrefs.GetInt("SAVE_ALL_LONG_CONTRACT_TYPE", 0);

		LocalInitialName[0] = "World";
		LocalInitialName[1] = "EA";
		LocalInitialName[2] = "SEA";
		LocalInitialName[3] = "ME";
		LocalInitialName[4] = "EU";
		LocalInitialName[5] = "SA";
		LocalInitialName[6] = "NA";
		LocalInitialName[7] = "AF";

		MaxWharfLevel[0] = 4;
		MaxWharfLevel[1] = 4;
		MaxWharfLevel[2] = 2;
		MaxWharfLevel[3] = 1;

		ShipSpeedLevel[0] = 0.4f;
		ShipSpeedLevel[1] = 0.6f;
		ShipSpeedLevel[2] = 0.8f;
		ShipSpeedLevel[3] = 1.0f;
		ShipSpeedLevel[4] = 1.15f;
		ShipSpeedLevel[5] = 1.3f;

		ShipSpeedLevel_Int[0] = 40;
		ShipSpeedLevel_Int[1] = 60;
		ShipSpeedLevel_Int[2] = 80;
		ShipSpeedLevel_Int[3] = 100;
		ShipSpeedLevel_Int[4] = 115;
		ShipSpeedLevel_Int[5] = 130;

		ShipUsedFuelBySpeed[0] = 0.13f;
		ShipUsedFuelBySpeed[1] = 0.31f;
		ShipUsedFuelBySpeed[2] = 0.60f;
		ShipUsedFuelBySpeed[3] = 1.0f;
		ShipUsedFuelBySpeed[4] = 1.38f;
		ShipUsedFuelBySpeed[5] = 1.83f;

		// Model index 5 is skipped across these tables, so its entries keep zero vectors and zero
		// sizes.
		ShipInfo[ 0].wharf_pos = new Vector3(50, 41, 923);
		ShipInfo[ 1].wharf_pos = new Vector3(50, 40, 925);
		ShipInfo[ 2].wharf_pos = new Vector3(50, 40, 929);
		ShipInfo[ 3].wharf_pos = new Vector3(50, 38, 931);
		ShipInfo[ 4].wharf_pos = new Vector3(50, 35, 933);
		ShipInfo[ 6].wharf_pos = new Vector3(50, 39, 427);
		ShipInfo[ 7].wharf_pos = new Vector3(50, 34, 431);
		ShipInfo[ 8].wharf_pos = new Vector3(50, 35, 431);
		ShipInfo[ 9].wharf_pos = new Vector3(50, 35, 436);
		ShipInfo[10].wharf_pos = new Vector3(50, 35, 436);
		ShipInfo[11].wharf_pos = new Vector3(50, 35, 443);
		ShipInfo[12].wharf_pos = new Vector3(50, 35, -25);
		ShipInfo[13].wharf_pos = new Vector3(50, 35, -23);
		ShipInfo[14].wharf_pos = new Vector3(50, 31, -21);
		ShipInfo[15].wharf_pos = new Vector3(50, 31, -19);
		ShipInfo[16].wharf_pos = new Vector3(50, 34, -21);
		ShipInfo[17].wharf_pos = new Vector3(50, 34, -17);
		ShipInfo[18].wharf_pos = new Vector3(50, 32, -15);
		ShipInfo[19].wharf_pos = new Vector3(50, 32, -555);
		ShipInfo[20].wharf_pos = new Vector3(50, 32, -561);

		ShipInfo[ 0].contract_offset = new Vector2(22, 25);
		ShipInfo[ 1].contract_offset = new Vector2(23, 25);
		ShipInfo[ 2].contract_offset = new Vector2(10, 25);
		ShipInfo[ 3].contract_offset = new Vector2(16, 25);
		ShipInfo[ 4].contract_offset = new Vector2(22, 30);
		ShipInfo[ 6].contract_offset = new Vector2(28, 36);
		ShipInfo[ 7].contract_offset = new Vector2(28, 41);
		ShipInfo[ 8].contract_offset = new Vector2(-25, 47);
		ShipInfo[ 9].contract_offset = new Vector2(20, 51);
		ShipInfo[10].contract_offset = new Vector2(39, 51);
		ShipInfo[11].contract_offset = new Vector2(-35, 55);

		ShipInfo[ 0].ui_size = 0.8f;
		ShipInfo[ 1].ui_size = 0.8f;
		ShipInfo[ 2].ui_size = 0.9f;
		ShipInfo[ 3].ui_size = 0.95f;
		ShipInfo[ 4].ui_size = 1.3f;
		ShipInfo[ 6].ui_size = 1.1f;
		ShipInfo[ 7].ui_size = 1.3f;
		ShipInfo[ 8].ui_size = 1.6f;
		ShipInfo[ 9].ui_size = 1.9f;
		ShipInfo[10].ui_size = 2.0f;
		ShipInfo[11].ui_size = 2.05f;
		ShipInfo[12].ui_size = 1.3f;
		ShipInfo[13].ui_size = 1.5f;
		ShipInfo[14].ui_size = 1.7f;
		ShipInfo[15].ui_size = 1.95f;
		ShipInfo[16].ui_size = 1.5f;
		ShipInfo[17].ui_size = 1.7f;
		ShipInfo[18].ui_size = 2.0f;
		ShipInfo[19].ui_size = 1.3f;
		ShipInfo[20].ui_size = 1.6f;

		ShipInfo[ 0].default_camera_zoom = -120;
		ShipInfo[ 1].default_camera_zoom = -125;
		ShipInfo[ 2].default_camera_zoom = -130;
		ShipInfo[ 3].default_camera_zoom = -135;
		ShipInfo[ 4].default_camera_zoom = -160;
		ShipInfo[ 6].default_camera_zoom = -150;
		ShipInfo[ 7].default_camera_zoom = -160;
		ShipInfo[ 8].default_camera_zoom = -180;
		ShipInfo[ 9].default_camera_zoom = -200;
		ShipInfo[10].default_camera_zoom = -220;
		ShipInfo[11].default_camera_zoom = -240;
		ShipInfo[12].default_camera_zoom = -160;
		ShipInfo[13].default_camera_zoom = -170;
		ShipInfo[14].default_camera_zoom = -190;
		ShipInfo[15].default_camera_zoom = -210;
		ShipInfo[16].default_camera_zoom = -170;
		ShipInfo[17].default_camera_zoom = -190;
		ShipInfo[18].default_camera_zoom = -220;
		ShipInfo[19].default_camera_zoom = -180;
		ShipInfo[20].default_camera_zoom = -210;

		ShipInfo[ 0].new_ship_camera_pos = new Vector3(71, 66, 918);
		ShipInfo[ 0].new_ship_camera_angle = new Vector3(340, 221, 0);
		ShipInfo[ 0].new_ship_camera_zoom = -57;
		ShipInfo[ 1].new_ship_camera_pos = new Vector3(73, 66, 918);
		ShipInfo[ 1].new_ship_camera_angle = new Vector3(345, 222, 0);
		ShipInfo[ 1].new_ship_camera_zoom = -66;
		ShipInfo[ 2].new_ship_camera_pos = new Vector3(77, 67, 918);
		ShipInfo[ 2].new_ship_camera_angle = new Vector3(347, 221, 0);
		ShipInfo[ 2].new_ship_camera_zoom = -76;
		ShipInfo[ 3].new_ship_camera_pos = new Vector3(82, 64, 918);
		ShipInfo[ 3].new_ship_camera_angle = new Vector3(350, 221, 0);
		ShipInfo[ 3].new_ship_camera_zoom = -77;
		ShipInfo[ 4].new_ship_camera_pos = new Vector3(105, 61, 918);
		ShipInfo[ 4].new_ship_camera_angle = new Vector3(357, 224, 0);
		ShipInfo[ 4].new_ship_camera_zoom = -87;
		ShipInfo[ 6].new_ship_camera_pos = new Vector3(78, 61, 412);
		ShipInfo[ 6].new_ship_camera_angle = new Vector3(359, 220, 0);
		ShipInfo[ 6].new_ship_camera_zoom = -90;
		ShipInfo[ 7].new_ship_camera_pos = new Vector3(97, 58, 416);
		ShipInfo[ 7].new_ship_camera_angle = new Vector3(359, 225, 0);
		ShipInfo[ 7].new_ship_camera_zoom = -85;
		ShipInfo[ 8].new_ship_camera_pos = new Vector3(64, 66, 356);
		ShipInfo[ 8].new_ship_camera_angle = new Vector3(358, 223, 0);
		ShipInfo[ 8].new_ship_camera_zoom = -193;
		ShipInfo[ 9].new_ship_camera_pos = new Vector3(70, 78, 356);
		ShipInfo[ 9].new_ship_camera_angle = new Vector3(356, 223, 0);
		ShipInfo[ 9].new_ship_camera_zoom = -217;
		ShipInfo[10].new_ship_camera_pos = new Vector3(72, 80, 356);
		ShipInfo[10].new_ship_camera_angle = new Vector3(356, 225, 0);
		ShipInfo[10].new_ship_camera_zoom = -217;
		ShipInfo[11].new_ship_camera_pos = new Vector3(74, 75, 356);
		ShipInfo[11].new_ship_camera_angle = new Vector3(358, 225, 0);
		ShipInfo[11].new_ship_camera_zoom = -233;
		ShipInfo[12].new_ship_camera_pos = new Vector3(89, 78, -40);
		ShipInfo[12].new_ship_camera_angle = new Vector3(345, 220, 0);
		ShipInfo[12].new_ship_camera_zoom = -104;
		ShipInfo[13].new_ship_camera_pos = new Vector3(102, 79, -38);
		ShipInfo[13].new_ship_camera_angle = new Vector3(353, 220, 0);
		ShipInfo[13].new_ship_camera_zoom = -124;
		ShipInfo[14].new_ship_camera_pos = new Vector3(112, 59, -36);
		ShipInfo[14].new_ship_camera_angle = new Vector3(7, 218, 0);
		ShipInfo[14].new_ship_camera_zoom = -131;
		ShipInfo[15].new_ship_camera_pos = new Vector3(111, 75, -34);
		ShipInfo[15].new_ship_camera_angle = new Vector3(359, 219, 0);
		ShipInfo[15].new_ship_camera_zoom = -167;
		ShipInfo[16].new_ship_camera_pos = new Vector3(96, 73, -36);
		ShipInfo[16].new_ship_camera_angle = new Vector3(356, 221, 0);
		ShipInfo[16].new_ship_camera_zoom = -119;
		ShipInfo[17].new_ship_camera_pos = new Vector3(112, 72, -32);
		ShipInfo[17].new_ship_camera_angle = new Vector3(355, 219, 0);
		ShipInfo[17].new_ship_camera_zoom = -132;
		ShipInfo[18].new_ship_camera_pos = new Vector3(118, 85, -30);
		ShipInfo[18].new_ship_camera_angle = new Vector3(351, 216, 0);
		ShipInfo[18].new_ship_camera_zoom = -170;
		ShipInfo[19].new_ship_camera_pos = new Vector3(82, 82, -570);
		ShipInfo[19].new_ship_camera_angle = new Vector3(353, 219, 0);
		ShipInfo[19].new_ship_camera_zoom = -116;
		ShipInfo[20].new_ship_camera_pos = new Vector3(107, 80, -570);
		ShipInfo[20].new_ship_camera_angle = new Vector3(356, 221, 0);
		ShipInfo[20].new_ship_camera_zoom = -126;

		ShipInfo[ 0].ship_simple_camera_pos = new Vector3(10.00f, 15.2f, 71.6f);
		ShipInfo[ 0].ship_simple_camera_rot = new Vector3(9.679f, 194f, 0);
		ShipInfo[ 1].ship_simple_camera_pos = new Vector3(11.40f, 14.6f, 82.1f);
		ShipInfo[ 1].ship_simple_camera_rot = new Vector3(2.80744f, 194f, 0);
		ShipInfo[ 2].ship_simple_camera_pos = new Vector3(14.51f, 21.0f, 97.56f);
		ShipInfo[ 2].ship_simple_camera_rot = new Vector3(7.57528f, 194f, 0);
		ShipInfo[ 3].ship_simple_camera_pos = new Vector3(15.62f, 25.6f, 112.35f);
		ShipInfo[ 3].ship_simple_camera_rot = new Vector3(8.8857f, 194f, 0);
		ShipInfo[ 4].ship_simple_camera_pos = new Vector3(20.68f, 31.78f, 150.17f);
		ShipInfo[ 4].ship_simple_camera_rot = new Vector3(9.4277f, 194f, 0);
		ShipInfo[ 6].ship_simple_camera_pos = new Vector3(14.14f, 26.68f, 106.42f);
		ShipInfo[ 6].ship_simple_camera_rot = new Vector3(12.211f, 194f, 0f);
		ShipInfo[ 7].ship_simple_camera_pos = new Vector3(18.00f, 27.7f, 129.1f);
		ShipInfo[ 7].ship_simple_camera_rot = new Vector3(8.706f, 194f, 0);
		ShipInfo[ 8].ship_simple_camera_pos = new Vector3(15.30f, 25f, 166.5f);
		ShipInfo[ 8].ship_simple_camera_rot = new Vector3(6.078f, 194f, 0);
		ShipInfo[ 9].ship_simple_camera_pos = new Vector3(19.2f, 32.8f, 190.4f);
		ShipInfo[ 9].ship_simple_camera_rot = new Vector3(8.706f, 194f, 0);
		ShipInfo[10].ship_simple_camera_pos = new Vector3(18.25f, 35.3f, 207.84f);
		ShipInfo[10].ship_simple_camera_rot = new Vector3(7.258f, 194f, 0);
		ShipInfo[11].ship_simple_camera_pos = new Vector3(21.86f, 43.51f, 224.88f);
		ShipInfo[11].ship_simple_camera_rot = new Vector3(8.8563f, 194f, 0);
		ShipInfo[12].ship_simple_camera_pos = new Vector3(17.30f, 24.4f, 134.1f);
		ShipInfo[12].ship_simple_camera_rot = new Vector3(8.706f, 194f, 0);
		ShipInfo[13].ship_simple_camera_pos = new Vector3(18.11f, 25.54f, 161.54f);
		ShipInfo[13].ship_simple_camera_rot = new Vector3(8.706f, 194f, 0);
		ShipInfo[14].ship_simple_camera_pos = new Vector3(21.17f, 28.86f, 182.08f);
		ShipInfo[14].ship_simple_camera_rot = new Vector3(8.706f, 194f, 0);
		ShipInfo[15].ship_simple_camera_pos = new Vector3(21.53f, 30.1f, 204.91f);
		ShipInfo[15].ship_simple_camera_rot = new Vector3(7.78f, 194f, 0);
		ShipInfo[16].ship_simple_camera_pos = new Vector3(18.8f, 40.8f, 161.5f);
		ShipInfo[16].ship_simple_camera_rot = new Vector3(11.537f, 194f, 0);
		ShipInfo[17].ship_simple_camera_pos = new Vector3(23.2f, 48.5f, 190.2f);
		ShipInfo[17].ship_simple_camera_rot = new Vector3(11.1653f, 194f, 0);
		ShipInfo[18].ship_simple_camera_pos = new Vector3(26.2f, 46.31f, 219.69f);
		ShipInfo[18].ship_simple_camera_rot = new Vector3(8.385f, 194f, 0);
		ShipInfo[19].ship_simple_camera_pos = new Vector3(19.31f, 51.64f, 156.85f);
		ShipInfo[19].ship_simple_camera_rot = new Vector3(11.1653f, 194f, 0);
		ShipInfo[20].ship_simple_camera_pos = new Vector3(17.05f, 49.18f, 115.88f);
		ShipInfo[20].ship_simple_camera_rot = new Vector3(15.49f, 194f, 0);

		// Each row is tab-separated: column 0 gives the country, columns 3 and 4 the x and z map
		// position, and column 5 the texture type. Invariant culture makes "12.5" parse as 12.5
		// even on devices whose decimal separator is a comma. y is fixed at 0, so ports lie on a
		// flat plane.
		TextAsset port_data = Resources.Load<TextAsset>("Data/port");
		string[] port_line = Regex.Split(port_data.text, "\n");
		for (int i = 0; i < port_line.Length - 1; i++)
		{
			string[] column = Regex.Split(port_line[i], "\t");
			PortInfo[i].country_idx = int.Parse(column[0]);
			Vector3 pos;
			pos.x = float.Parse(column[3], CultureInfo.InvariantCulture);
			pos.z = float.Parse(column[4], CultureInfo.InvariantCulture);
			pos.y = 0;
			PortInfo[i].position = pos;
			PortInfo[i].texture_type = int.Parse(column[5]);
		}
		
		RoutePointsVersion = TextFileMgr.LoadRouteInfo();

		// This array is not allocated in this class, so it must already hold at least five entries
		// when InitData runs.
		Color_Wharfs[0] = new Color(1, 208 / 255.0f, 143 / 255.0f);
		Color_Wharfs[1] = new Color(197 / 255.0f, 1, 198 / 255.0f);
		Color_Wharfs[2] = Color.white;
		Color_Wharfs[3] = new Color(1, 1, 158 / 255.0f);
		Color_Wharfs[4] = new Color(195 / 255.0f, 223 / 255.0f, 1);
	}

	/// <summary>
	/// Next rotation track, cycling 1..6. PlayBGM advances it each time it picks a non-title track.
	/// </summary>
	private int bgm_idx = 1;

	/// <summary>
	/// Called by Awake after InitData, and public so a new session can clear per-session
	/// selections. -1 values mean nothing is selected. It also restores the global DOTween time
	/// scale to normal speed.
	/// </summary>
	public void ReInitData()
	{
		CompanyIndex = 0;
		SelectedShipIdx = -1;
		NavigationStartShipIdx = -1;
		IsInAppPurchase = false;
		LongTermContractIdxByAlarm = -1;
		IsConfirmEvent = false;
		DOTween.timeScale = 1.0f;
	}

	public static string GetLocalFilePath()
	{
		return Application.persistentDataPath;
	}

	/// <summary>
	/// Converts a 1-based country index to an array slot: country 1 maps to element 0, and values
	/// below 1 clamp to element 0.
	/// </summary>
	public Sprite GetNationalFlagSprite(int country_idx)
	{
		country_idx = Mathf.Clamp(country_idx - 1, 0, NationalFlag.Length);
		return NationalFlag[country_idx];
	}

	/// <summary>
	/// Loads the sprite from Resources on the first request for a model and caches it in ship_top.
	/// A model whose sprite does not load stays null and is retried on every call. ship_model must
	/// lie in 0..ShipNum-1.
	/// </summary>
	public Sprite GetShipTopSprite(int ship_model)
	{
		if (ship_top[ship_model] == null)
		{
			ship_top[ship_model] = Resources.Load<Sprite>(string.Format("Ships_Top/ship_{0}", ship_model));
		}
		return ship_top[ship_model];
	}

	/// <summary>
	/// The result lies in 0..ChangeUnit inclusive. For example, 99999 becomes 100000 and is
	/// returned; the next call reaches 100001, which exceeds ChangeUnit, so it resets and returns
	/// 0.
	/// </summary>
	public static int GetRequestID()
	{
		RequestID++;
		if (RequestID > ChangeUnit)
		{
			RequestID = 0;
		}
		return RequestID;
	}

	/// <summary>
	/// Maps the platform language name to the column index used by SetLanguageData. Any language
	/// not listed falls back to 1, and both simplified and generic Chinese map to 4.
	/// </summary>
	private int GetSystemLanguage() 
	{
		string language = Application.systemLanguage.ToString();
		
		int lang_idx = 1;
		
		if (language.Equals("Korean"))
		{
			lang_idx = 0;
		}
		else if (language.Equals("English"))
		{
			lang_idx = 1;
		}
		else if (language.Equals("Spanish"))
		{
			lang_idx = 2;
		}
		else if (language.Equals("German"))
		{
			lang_idx = 3;
		}
		else if (language.Equals("ChineseSimplified") || language.Equals("Chinese"))
		{
			lang_idx = 4;
		}
		else if (language.Equals("ChineseTraditional"))
		{
			lang_idx = 5;
		}
		else if (language.Equals("Japanese"))
		{
			lang_idx = 6;
		}

		return lang_idx;
	}

	/// <summary>
	/// Copies ship src_idx into slot dest_idx field by field. Arrays are copied element by element
	/// into the arrays dest already owns, so the two slots never share arrays. total_volume and
	/// total_distance are not copied, so dest keeps its previous values for them. When dest_idx
	/// equals src_idx, each array is copied onto itself and nothing changes.
	/// </summary>
	public void CopyUserShipData(int dest_idx, int src_idx)
	{
		// src is a copy of the struct, but its array fields still refer to the arrays stored in
		// UserShip[src_idx].
		user_ship src = UserShip[src_idx];

		UserShip[dest_idx].idx = src.idx;
		UserShip[dest_idx].model = src.model;
		UserShip[dest_idx].name = src.name;
		UserShip[dest_idx].value = src.value;
		UserShip[dest_idx].dwt = src.dwt;
		UserShip[dest_idx].regular_speed = src.regular_speed;
		UserShip[dest_idx].upgrade = src.upgrade;
		UserShip[dest_idx].status = src.status;
		UserShip[dest_idx].regular_operation = src.regular_operation;
		System.Array.Copy(src.port, UserShip[dest_idx].port, UserShipPortSlotNum);
		UserShip[dest_idx].speed = src.speed;
		UserShip[dest_idx].loads = src.loads;
		UserShip[dest_idx].regular_fare = src.regular_fare;
		UserShip[dest_idx].avg_fuel_cost = src.avg_fuel_cost;
		UserShip[dest_idx].depart_time = src.depart_time;
		UserShip[dest_idx].arrival_time = src.arrival_time;
		UserShip[dest_idx].maintenance_end_time = src.maintenance_end_time;
		UserShip[dest_idx].next_port_stop_time = src.next_port_stop_time;
		UserShip[dest_idx].every_port_stop = src.every_port_stop;
		UserShip[dest_idx].event_type = src.event_type;
		UserShip[dest_idx].event_time = src.event_time;
		UserShip[dest_idx].event_period = src.event_period;
		UserShip[dest_idx].event_arg0 = src.event_arg0;
		UserShip[dest_idx].tmp_event_type = src.tmp_event_type;
		UserShip[dest_idx].tmp_event_time = src.tmp_event_time;
		UserShip[dest_idx].tmp_event_period = src.tmp_event_period;
		UserShip[dest_idx].tmp_event_arg0 = src.tmp_event_arg0;
		UserShip[dest_idx].maintain_ready = src.maintain_ready;
		UserShip[dest_idx].navigate_ready = src.navigate_ready;

		System.Array.Copy(src.contract_id, UserShip[dest_idx].contract_id, MaxShortContractNumInShip);
		System.Array.Copy(src.contract_item, UserShip[dest_idx].contract_item, MaxShortContractNumInShip);
		System.Array.Copy(src.contract_weight, UserShip[dest_idx].contract_weight, MaxShortContractNumInShip);
		System.Array.Copy(src.contract_fare, UserShip[dest_idx].contract_fare, MaxShortContractNumInShip);
		System.Array.Copy(src.contract_port_from, UserShip[dest_idx].contract_port_from, MaxShortContractNumInShip);
		System.Array.Copy(src.contract_port_to, UserShip[dest_idx].contract_port_to, MaxShortContractNumInShip);
		System.Array.Copy(src.contract_deadline, UserShip[dest_idx].contract_deadline, MaxShortContractNumInShip);
		System.Array.Copy(src.contract_earn_trust, UserShip[dest_idx].contract_earn_trust, MaxShortContractNumInShip);
		System.Array.Copy(src.contract_earn_exp, UserShip[dest_idx].contract_earn_exp, MaxShortContractNumInShip);
		UserShip[dest_idx].contract_num = src.contract_num;

		// 13 matches the length Awake gives profit and shipments.
		System.Array.Copy(src.profit, UserShip[dest_idx].profit, 13);
		System.Array.Copy(src.shipments, UserShip[dest_idx].shipments, 13);

		UserShip[dest_idx].int_lifetime = src.int_lifetime;
		UserShip[dest_idx].int_depart_lifetime = src.int_depart_lifetime;
		UserShip[dest_idx].int_maintenance = src.int_maintenance;
		UserShip[dest_idx].int_depart_maintenance = src.int_depart_maintenance;
		UserShip[dest_idx].int_fuel_level = src.int_fuel_level;
		UserShip[dest_idx].int_depart_fuel_level = src.int_depart_fuel_level;
		UserShip[dest_idx].int_fuel_consumption = src.int_fuel_consumption;
	}

	// User Information
	public user User;
	// Ports Infomation
	public port_info[] PortInfo;
	// Oil Index
	public region_economy[] RegionEconomy;
	// Ships' type Information
	public ship_info[] ShipInfo;
	// User's own
	public user_ship[] UserShip;
	// Map<user_ship_idx, user_ship Array Idx_by position>
	public Dictionary<int, int> UserShipArrayIndex;
	// User's own ports
	public user_port[] UserPort;
	// Bidding List
	public contract_bid[] ContractBid;
	public int ContractBidNum;
	public int ContractBidWaitingNum;
	/// <summary>
	/// The four sort settings are loaded from PlayerPrefs in InitData with default 0; the ShipType
	/// and ScrollOffset fields are not loaded there.
	/// </summary>
	public int SaveContractBidSortType;
	public int SaveContractBidSortReverse;
	public int SaveUserContractBidSortType;
	public int SaveUserContractBidSortReverse;
	public int SaveContractBidShipType;
	public int SaveUserContractBidShipType;
	public float SaveContractBidScrollOffset;
	// User's Long-term Contract List
	public user_long_contract[] UserLongContract;
	public int UserLongContractNum;
	public int SelectedLongContractShipType;
	public bool BiddingListByPort;
	public int SaveLongContractSortType;
	public int SaveLongContractSortReverse;
	public int SaveAllLongContractSortType;
	public int SaveAllLongContractSortReverse;
	public int SaveLongContractListShowType;
	public int SaveLongContractShipType;
	public int SaveAllLongContractShipType;

	// Pre-route
	public List<Vector2>[,] RoutePoints;
	/// <summary>
	/// Full PortNum-by-PortNum matrix allocated in Awake.
	/// </summary>
	public float[,] RouteDistance;

	public List<news> News;
	public List<alarm> Alarm;
	public List<notice> Notice;

	public contract_list[,] PortContract;
	public contract_list[,] TempPortContract;

	/// <summary>
	/// One entry per pier row of PortContract.
	/// </summary>
	public int[] PortContractNum;

	public contract_list[] SelectedContractList;
	public int SelectedContractListNum;
	public bool IsChangedContractList;
	public contract_list[] SelectedShipContracts;
	public int SelectedShipContractNum;
	public int SelectedContractInShip;
	public int SaveContractSortType;
	public int SaveContractSortReverse;

	// Long-term Contract List
	public long_contract_list[,] PortLongContract;
	/// <summary>
	/// One entry per row of PortLongContract, PierNum + 1 in all.
	/// </summary>
	public int[] PortLongContractNum;

	#region BiddingOrderInformation
	/// <summary>
	/// ContractBid holds MaxLongContractNum of these, created in Awake.
	/// </summary>
	public struct contract_bid
	{
		public int idx;
		public int port_from;
		public int port_to;
		public int item;
		public int period; // cycle
		public int weight_year;
		public int bid_price; // 낙찰가(최종가격)
		public int max_bid_price; // 경매최고가
		public long bid_end_time; // 경매 마감 시간(UtcNow.ToUnixTime) UTC Time 기준(초 단위)
		public int bid_end_play_time; // 낙찰 게임 시간(초 단위)
		public int win_company_num; // 낙찰자 회사번호
		public int bid_count; // 참여 경매사 수
		public int win; // 낙찰여부 낙찰(1), 실패(0)
		public int earn_experience;
	}
	public struct contract_bidding_result
	{
		public int[] port;
		public int item;
		public int period;
		public int weight_year;
		public int bidders_num;

		public int winner_num;
		public string[] winner_name;
		public long[] win_price;
	}
	#endregion

	#region Long-term Contract
	public struct user_long_contract
	{
		public int idx; // Index in long-term contract list
		public int item; // 화물
		public int port_from; // 출발 항구
		public int port_to; // 도착 항구
		public int status; // state of progression(0 : 미할당, 1 : 진행중, 2 : ); 
	public int period; // 의뢰 기간(월 단위)
		public int weight_year; // 연간 화물량
		public int fare_year; // 연간 운임
		public int start_time; // 운송 시작 시간(게임 타임)
		public int current_period; // 현재 운송분기(월단위)
		public int shipment_weight; // 현재 운송분기에 운송해야하는 총 화물량
		public int complete_weight; // 운송분기 내 완료 운송 화물량
		public int contract_time; // long_contract_initialize에서 초기화모드에서 실제 낙찰 시간
		public int earn_experience;
	}
	public int SelectedBiddingIdx;
	public bool LongTermContractListByPort;
	#endregion

	#region Port Building Type
	public int CompleteWindowsType; // 0 : 선박건조, 1 : 항구 건설, 2 : 수리점, 3 : 급유선
	public int SelectedPortSubBuildingType; // 0 : 트레일러, 1 : 창고, 2 : 급유선, 3 : 수리공장
	#endregion

	#region UrgentShipment
	/// <summary>
	/// A single instance, created in Awake.
	/// </summary>
	public struct urgent_shippment
	{
		public int idx;
		public int port_from;
		public int port_to;
		public int item;
		public int weight;
		public int fare;
		public int trust;
		public int deadline;
	};
	public urgent_shippment UrgentShippment;
	#endregion

	// First field of change_user_info/remove_userinfo_in_channel_1 (bankruptcy sends 1).
	public enum CHANGE_USER_INFO_TYPE
	{
		LOGOUT_BUY_MIDDLE = 2,
	}
	
	/// <summary>
	/// Fixed at 50 entries in Awake.
	/// </summary>
	public space_user_ship[] SpaceUserShip;
	public int SpaceUserShipNum;

	
	/* Game Option(Setting) */
	/* Graphic Quality : 0=Simple 1=Good */
	public int GraphicLevel;

	/* Sound */
	public float VolumeBGM;
	public float VolumeEffect;
	/// <summary>
	/// 0 turns music off; PlayBGM then returns without starting anything. The same applies to sound
	/// effects when OnEffect is 0.
	/// </summary>
	public int OnBGM;
	public int OnEffect;

	public int Language; // 0:kor, 1:eng, 2:spa

	public bool AutoTimePlay;
	public bool ShowSpaceUserShip;
	public bool OnNotification;
	/* Sound Object */
	public AudioSource SpeakerEffect;
	public AudioSource SpeakerBGM;

	/// <summary>
	/// InitData writes indices 0 to 4.
	/// </summary>
	public Color[] Color_Wharfs;
	public Color Color_Yellow = new Color(1, 204 / 255.0f, 26 / 255.0f, 1);
	public Color Color_Blue = new Color(45 / 255.0f, 176 / 255.0f, 1, 1);
	public Color Color_Green = new Color(55 / 255.0f, 246 / 255.0f, 59 / 255.0f, 1);
	public Sprite[] NationalFlag;
	public Sprite[] ContractItem;
	public Sprite[] ContractItemSmall;
	/// <summary>
	/// Lazy cache owned by GetShipTopSprite, one slot per ship model.
	/// </summary>
	private Sprite[] ship_top;

	public bool IsGameEnd;
	public bool ShowEnding;
	public long GameOverCash;
	public int GameOverValuePercent;
	
	/// <summary>
	/// Effect clips in enum-value order, indexed by PlayEffect.
	/// </summary>
	private List<AudioClip> sfxs;
	/// <summary>
	/// Static, so only the first Awake in the process initializes state.
	/// </summary>
	private static int awake_count = 0;

#endregion
	/// <summary>
	/// Type 0 plays the looping title track at full music volume. Any other type plays the next of
	/// bgm1..bgm6 once at half volume and schedules RotateBGM to start the following track. The
	/// early return when music is off does not stop a track already playing.
	/// </summary>
	public void PlayBGM(int type, bool fade)
	{
		if (this.OnBGM == 0 || this.VolumeBGM <= float.Epsilon)
		{
			return;
		}

		// With fade on, the current track fades out over 0.5 s and pauses, then PlayBGM runs
		// again. Because the speaker is now paused, isPlaying is false and the second call goes
		// straight to loading the new track.
		if (this.SpeakerBGM.isPlaying && fade)
		{
			this.SpeakerBGM.DOKill();
			this.SpeakerBGM.DOFade(0, 0.5f).SetEase(Ease.Linear).OnComplete(() =>
			{
				this.SpeakerBGM.Pause();

				this.PlayBGM(type, true);
			});
			return;
		}

		string prev_bgm_name = string.Empty;
		if (this.SpeakerBGM.clip != null)
		{
			prev_bgm_name = this.SpeakerBGM.clip.name;
		}

		string bgm_name = string.Empty;
		float volumn = this.VolumeBGM;

		if (type == 0)
		{
			bgm_name = "title";
		}
		else
		{
			// For example, with bgm_idx at 6 this plays bgm6 and wraps the index back to 1. The
			// index advances even if the same-track check below then returns early.
			bgm_name = string.Format("bgm{0}", this.bgm_idx);
			this.bgm_idx++;
			if (this.bgm_idx > 6) { this.bgm_idx = 1; }

			volumn = this.VolumeBGM * 0.5f;
		}

		// Reached only without a fade or when nothing is playing. Asking for the title while it
		// already plays therefore does not restart it.
		if (prev_bgm_name.Equals(bgm_name) && this.SpeakerBGM.isPlaying)
		{
			return;
		}

		this.SpeakerBGM.clip = Resources.Load<AudioClip>(string.Format("Sound/BGM/{0}", bgm_name));
		// A previous fade-out leaves the volume at 0, so it must be set again before playing.
		this.SpeakerBGM.volume = volumn;

		if (type == 0)
		{
			// A coroutine started by its string name can only be stopped by the same string, so
			// both calls use "RotateBGM". Stopping first keeps at most one rotation pending.
			this.StopCoroutine("RotateBGM");
			this.SpeakerBGM.loop = true;
			this.SpeakerBGM.Play();
		}
		else
		{
			this.SpeakerBGM.loop = false;
			this.SpeakerBGM.Play();

			this.StopCoroutine("RotateBGM");
			this.StartCoroutine("RotateBGM");
		}
	}

	/// <summary>
	/// Waits for the rest of the clip plus one second; for a 180 s clip at time 0, that is 181 s.
	/// The track has then ended, so PlayBGM skips the fade and loads the next track.
	/// </summary>
	private IEnumerator RotateBGM()
	{
		yield return new WaitForSeconds(SpeakerBGM.clip.length - SpeakerBGM.time + 1.0f);
		
		this.PlayBGM(1, true);
	}

	/// <summary>
	/// Cancels the pending rotation and any running fade, then fades out over 0.5 s and pauses. The
	/// volume stays at 0 until the next PlayBGM sets it again.
	/// </summary>
	public void PauseBGM()
	{
		this.StopCoroutine("RotateBGM");

		this.SpeakerBGM.DOKill();
		this.SpeakerBGM.DOFade(0, 0.5f).SetEase(Ease.Linear).OnComplete(() =>
		{
			this.SpeakerBGM.Pause();
		});
	}

	/// <summary>
	/// PlayOneShot layers the clip over any effect already playing, at the current effect volume.
	/// </summary>
	public void PlayEffect(SFX sfx)
	{
		if (this.OnEffect == 0)
		{
			return;
		}

		this.SpeakerEffect.PlayOneShot(this.sfxs[(int)sfx], this.VolumeEffect);
	}
}
