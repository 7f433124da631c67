using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared static handles to the open views and game state. Views register themselves: AlarmVC sets
/// alarm_vc in Start and clears it in OnClose.
/// </summary>
public static class g
{
    //GameRegistry를 사용하여 객체들을 불러오는 것을 허용함

    public static GameManager game_mgr;             //메인 게임 진행시 도우미 매니저
    public static GameTimer game_timer;             //게임내 타이머
    public static MoneyVC money_vc;                 //돈 VC
    public static UIParticle ui_particle;           //파티클 VC
    public static GameMainManager gm_mgr;   //게임 메인 매니저
    public static GameMainVC game_main_vc; //게임 메인 VC, 하단의 메뉴 탭
    public static ShipDetail1VC ship_detail1_vc;     //메인에서 볼 수 있는 하단 닷컴 UI (운항속도, 연비 등등... 항해를 더 잘나타낼 UI)
    public static WaterAnimator water_animator;     //물 애니메이터
    public static ShipActionList ship_action_list_vc;     //선박의 이벤트 및 선박 정보 출력 VC
    public static PortVC port_vc;                   //항구 VC
    public static BuyShipVC buy_ship_vc;            //구매한 배 VC
    public static BiddingListVC bidding_list_vc;    //입찰 List VC
    public static BiddingDetailVC bidding_detail_vc;       //입찰 상세 VC
    public static LongTermContractListVC long_term_contract_list_vc;   //장기 계약 List VC
    public static LongTermContractDetailVC long_term_contract_detail_vc; //장기 계약 상세 VC
    public static RegularOperationConfigurationVC regular_operation_vc; //정기 운항 선박 선정 VC   
    /// <summary>
    /// AlarmListUnit reads this without a null check, so alarm rows may only update while the alarm
    /// window is open.
    /// </summary>
    public static AlarmVC alarm_vc;         //알림 창 VC
    public static RankVC rank_vc;                   //순위 변동 알림 VC
    public static NewsVC news_vc;                   //중국현황 알림 VC
    public static NewsAlarmVC news_alarm_vc;        //중국현황 알림 설정 VC
    public static MailVC mail_vc;                   //메일 보기 VC
    public static UrgentShippmentRequestVC urgent_shippment_request_vc;            //긴급 건 요청VC

    public static ShipModelView ship_model_view;    //선박 보는 VC

    public static TutorialManager tutorial_mgr;     //튜토리얼 매니저
    public static WELTAREL.Advertisement.ADmanager ad_mgr;       //광고 매니저
    public static GameTipVC game_tip;               //게임 팁 VC

    /// <summary>
    /// Every localized label in the alarm window goes through this, so it must be set before any
    /// such window starts.
    /// </summary>
    public static Lang sub_lang;                    //lang에서 사용하고자 하는 string으로 바꿔 리턴
    public static EndingVC ending_vc;               

    /// <summary>
    /// Starts null and is dereferenced by the alarm window and request code, so it must be assigned
    /// before they run.
    /// </summary>
    public static Global gl = null;                 //global choose

}
