/*
 * Shows the ranking window, which has two tabs: company value and container traffic. Start clears
 * the player's own fields, sets localized labels, starts the scroll view with an empty order,
 * allocates a 2×100 rank table and sends the rank request. ResponseFromServer splits the reply on
 * "` " and accepts it only when the last token is "get_rank_ok". It then fills the player's stats
 * and one or two ranked lists, resets the scroll order and refreshes the labels. sort_by picks the
 * tab, and the window registers itself in g.rank_vc until OnClose clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using DG.Tweening;
using System;

public class RankVC : NetworkObject {

	public Text textTitle;
	public RectTransform rectSelectedButton;
	public Text textChannel;
	public Text textUserNumber;
	public Text textButtonValue;
	public Text textButtonTraffic;
	public Text textNameText;
	public Text textValueText;
	public Text textShipsText;
	public Text textTrafficText;
	public Text textFinishText;

	public ScrollViewController scrollView;

	public Text textMyRank;
	public Text textMyName;
	public Text textMyValue;
	public Text textMyShips;
	public Text textMyTraffic;
	public Text textMyFinish;

	/// <summary>
	/// Anchored positions for the tab highlight, indexed by sort_by.
	/// </summary>
	private Vector2[] selected_button_pos = new Vector2[2];
	private int sort_order = 0;
	/// <summary>
	/// 0 selects the company value tab and 1 the container traffic tab; it indexes both my_rank and
	/// selected_button_pos.
	/// </summary>
	public int sort_by = 0;
	
	public struct rank_info
	{
		public int user_idx;
		public string company_name;
		public string nickname;
		public Int64 company_value;
		public int total_ships;
		public Int64 total_tons;
		public Int64 container_traffic;
		public int finish;
	};

	/// <summary>
	/// The first index picks the list and the second the rank position, so each list holds up to
	/// 100 entries.
	/// </summary>
	public rank_info [,] rankInfo;			// 1. company value [0-99] / 2. container traffic [0-99]

	/// <summary>
	/// userNum is rewritten for each parsed list and then sizes GetOrder; user_num is the total
	/// user count shown in the header.
	/// </summary>
	private int userNum;
	private int user_num;
	private int[] my_rank;
	private Int64 my_container_traffic;
	private int my_star;
	private long my_total_tons;

	private enum REQUEST
	{
		GET_RANK
	}

	private REQUEST request_idx;
	
	[HideInInspector]
	public int selected_unit_idx;
	
	// Use this for initialization
	void Start () 
	{
		g.gl.PlayEffect (SFX.OPEN_WINDOW);

		g.rank_vc = this;

		// Index 0 is the value tab and index 1 the traffic tab.
		selected_button_pos [0] = new Vector2 (195,-4);
		selected_button_pos [1] = new Vector2 (440f,-4);

		textChannel.text = string.Empty;
		textUserNumber.text = string.Empty;
		textMyRank.text = string.Empty;
		textMyName.text = string.Empty;
		textMyValue.text = string.Empty;
		textMyShips.text = string.Empty;
		textMyTraffic.text = string.Empty;
		textMyFinish.text = string.Empty;

		setLang ();
		// No response exists yet, so userNum is 0 and the scroll view starts with an empty order.
		InitView ();

		my_rank = new int[2];
		rankInfo = new rank_info[2,100];
		for (int i=0; i<2; i++) {
			for (int j=0; j<100; j++) {
				rankInfo [i, j] = new rank_info ();
			}
		}
		
		// After the game ends only the value list arrives, so the traffic tab is hidden.
		if (g.gl.IsGameEnd) {
			textButtonTraffic.transform.parent.parent.gameObject.SetActive(false);
		}

		getRankInfo ();
	}

	private void setLang ()
	{
		textTitle.text = g.sub_lang.getString ("ranking");
		
		textButtonValue.text = g.sub_lang.getString ("company_value");
		textButtonTraffic.text = g.sub_lang.getString ("volume");
		textNameText.text = g.sub_lang.getString ("company_name");
		textValueText.text = g.sub_lang.getString ("company_value");
		textShipsText.text = string.Format ("{0}/{1}", g.sub_lang.getString ("total_ships"), g.sub_lang.getString ("total_tons"));
		textTrafficText.text = g.sub_lang.getString ("container_traffic");
		textFinishText.text = g.sub_lang.getString ("point");
	}

	private void getRankInfo ()
	{
		request_idx = REQUEST.GET_RANK;
		
		// The same "` " separator is used to split the reply.
		var sendPacket = string.Format ("{0}` {1}` {2}", g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
		RequestToServer ("info/get_rank_1.php", sendPacket, true);
	}
	
	protected override void ResponseFromServer (string content)
	{
		if (request_idx == REQUEST.GET_RANK) 
		{
			int idx = 0;
			
			// Reply layout: company value, traffic, value rank, traffic rank, star, tons, then
			// each list as a count plus eight fields per user, then the total users and the ok
			// marker. For example, one list with 2 users gives 6 + 1 + 16 + 1 + 1 = 25 tokens.
			var packet = Regex.Split (content, "` ");
			if (packet [packet.Length - 1].Equals ("get_rank_ok")) {

				g.gl.User.company_value = long.Parse (packet [idx++]);
				
				my_container_traffic = Int64.Parse (packet [idx++]);
				
				my_rank [0] = int.Parse (packet [idx++]);
				my_rank [1] = int.Parse (packet [idx++]);

				my_star = int.Parse (packet [idx++]);

				my_total_tons = long.Parse (packet [idx++]);

				// Reads only the first list once the game has ended.
				int endIndex = (g.gl.IsGameEnd) ? 1 : 2;
				for (int l=0; l<endIndex; l++) 
				{
					userNum = int.Parse (packet [idx++]);
				
					for (int i=0; i<userNum; i++) 
					{
						rankInfo [l,i].user_idx = int.Parse (packet [idx++]);
						rankInfo [l,i].nickname = packet [idx++];
						rankInfo [l,i].company_name = packet [idx++];
						rankInfo [l,i].company_value = Int64.Parse (packet [idx++]);
						rankInfo [l,i].total_ships = Int32.Parse (packet [idx++]);
						rankInfo [l,i].container_traffic = Int64.Parse (packet [idx++]);
						rankInfo [l,i].finish = Int32.Parse (packet [idx++]);
						rankInfo [l,i].total_tons = long.Parse (packet [idx++]);

					} // for loop
				} // for loop
				
				user_num = int.Parse (packet [idx++]);

				// Row i shows rankInfo entry i, so the server's order is kept.
				scrollView.SetItemOrder(GetOrder());

				updateView ();
				
			} 
			else {
				ShowNetworkErrorMessage (content);
			}
		}
	}
	
	private void InitView ()
	{
		scrollView.Init (this, 23, 0, GetOrder());
	}
	
	private int[] GetOrder ()
	{
		int[] order = new int[this.userNum];
		for (int i = 0; i < order.Length; i++) {
			order [i] = i;
		}
		return order;
	}

	public void updateView ()
	{
		scrollView.UpdateScrollView ();
		
		textChannel.text = string.Format ("{0} : {1}", g.sub_lang.getString ("channel"), g.gl.ChannelNum);
		textUserNumber.text = string.Format ("{0} : {1}", g.sub_lang.getString ("user_num"), user_num);
		
		// sort_by picks which of the two ranks to show.
		textMyRank.text = my_rank [sort_by].ToString ();
		textMyName.text = g.gl.User.company_name;
		// The value is divided by 1000 and cast to int before formatting: 12,345,678 becomes 12345
		// and is shown with a K suffix.
		textMyValue.text = string.Format ("{0}K", Currency.currencyL((int)(g.gl.User.company_value/1000)));
		textMyShips.text = string.Format ("{0} / {1} ton", g.gl.User.ship_num, Currency.currency(my_total_tons));
		textMyTraffic.text = string.Format ("{0}K ton", Currency.currencyL((int)(my_container_traffic/1000)));
		textMyFinish.text = my_star.ToString ();
	}
	
	public void OnChangeSortBy (int _sort_by)
	{
		// Only one list exists after the game ends, so tab changes are ignored.
		if (g.gl.IsGameEnd)
			return;

		g.gl.PlayEffect (SFX.TAB);
		
		sort_by = _sort_by;
		// Slides the highlight to the chosen tab over 0.1 seconds.
		rectSelectedButton.DOAnchorPos (selected_button_pos [sort_by], 0.1f, false);

		updateView ();

		scrollView.SetItemOrder(GetOrder());
	}



	public void OnResendMail (int main_idx)
	{
		// Stored before the mail window is created.
		selected_unit_idx = main_idx;
		g.gl.PlayEffect (SFX.NORMAL_BUTTON);

		Instantiate (Resources.Load<GameObject> ("SubView/Mail/SendMailVC"));
	}
	
	public void OnClose ()
	{	
		// The global reference is cleared and the game manager notified before this object is
		// destroyed.
		g.rank_vc = null;
		g.game_mgr.OnSubviewClose (gameObject.GetInstanceID (), true);
		
		Destroy (gameObject);
	}
}
