using Dev_Script;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Port screen, loaded by GameManager once get_port_data has filled the port's data and
/// contracts. The selected ship is one of the ships lying in this port; the short-term contracts
/// its pier offers are the items named by their index in PortContract. g.port_vc is null outside Port.
/// </summary>
public class PortVC : MonoBehaviour
{
	public PortManager _PortManager;
	public GameObject _PortInfo;
	public GameObject _WharfInfo;
	public ShipInfo _ShipInfo;
	public GameObject leftButtonObjects;
	public GameObject rightButtonObjects;

	public Text textPortName;
	public Text textPortValue;
	public Text[] textPierLevel;
	public Text textLongContractNum;
	public Transform trContractItems;
	public GameObject prefabContractItem;

	public int selected_ship_type;
	public bool show_port_sub_building;

	void Awake()
	{
		g.port_vc = this;
	}

	void OnDestroy()
	{
		g.port_vc = null;
	}

	void Start()
	{
		for (int pier = 0; pier < (int)PortInfo.MAX_PIER_LEVEL; pier++)
			for (int i = 0; i < g.gl.PortContractNum[pier]; i++)
				g.gl.PortContract[pier, i].selected = false;
		setDefault();
		if (g.gl.SelectedShipIdx != -1)
			_PortManager.updateSelectedShipModel(g.gl.UserShip[g.gl.SelectedShipIdx].model);
		updateCurrentPortData();
	}

	// A ship lies in this port when it is not at sea (1, 4, 5) nor being built (-2).
	bool IsShipInPort(int ship_idx)
	{
		int status = g.gl.UserShip[ship_idx].status;
		return g.gl.UserShip[ship_idx].port[1] == g.gl.SelectedPortIdx && status != -2 && status != 1 && status != 4 && status != 5;
	}

	// Keeps the selected ship if it lies here, otherwise selects the first one that does (or none),
	// and shows its panel and the contracts its pier offers.
	public void setDefault()
	{
		if (g.gl.SelectedShipIdx < 0 || g.gl.SelectedShipIdx >= g.gl.User.ship_num || !IsShipInPort(g.gl.SelectedShipIdx))
		{
			g.gl.SelectedShipIdx = -1;
			for (int i = 0; i < g.gl.User.ship_num && g.gl.SelectedShipIdx == -1; i++)
				if (IsShipInPort(i))
					g.gl.SelectedShipIdx = i;
		}
		if (g.gl.SelectedShipIdx != -1)
			selected_ship_type = g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].type;
		else
			// no ship left: the berth of the one still shown (SellShipConfirmVC takes it away)
			for (int i = 0; i < _PortManager._Ships.Length; i++)
				if (_PortManager._Ships[i] != null)
					selected_ship_type = i;

		_ShipInfo.gameObject.SetActive(g.gl.SelectedShipIdx != -1 && show_port_sub_building == false);
		if (g.gl.SelectedShipIdx != -1)
			_ShipInfo.updateView();
		updateContractItems();
	}

	public void updateCurrentPortData()
	{
		int p = g.gl.SelectedPortIdx;
		textPortName.text = g.gl.PortInfo[p].name;
		textPortValue.text = "$" + Currency.currency(g.gl.PortInfo[p].value);
		for (int i = 0; i < (int)PortInfo.MAX_PIER_LEVEL; i++)
			textPierLevel[i].text = g.gl.PortInfo[p].pier_level[i].ToString();

		int long_num = 0;
		for (int i = 0; i < (int)PortInfo.MAX_PIER_LEVEL; i++)
			long_num += g.gl.PortLongContractNum[i];
		textLongContractNum.text = long_num.ToString();
	}

	// The pier of the selected ship's type: the kind less one, as the contract sizes count.
	public int SelectedPier()
	{
		return Mathf.Max(selected_ship_type - 1, 0);
	}

	void updateContractItems()
	{
		for (int i = trContractItems.childCount - 1; i >= 0; i--)
			Destroy(trContractItems.GetChild(i).gameObject);
		if (g.gl.SelectedShipIdx == -1)
			return;

		int pier = SelectedPier();
		for (int i = 0; i < g.gl.PortContractNum[pier]; i++)
		{
			int item_no = g.gl.PortContract[pier, i].item;
			if (Function.IsValidShipment(g.gl.UserShip[g.gl.SelectedShipIdx].model, item_no) == false
				|| Function.IsBlockingRadiationItem(item_no) && g.gl.UserShip[g.gl.SelectedShipIdx].IsBlockingRadiationUpgraded() == false
				|| Function.IsRefrigerationItem(item_no) && g.gl.UserShip[g.gl.SelectedShipIdx].IsRefrigerationUpgraded() == false)
				continue;
			GameObject item = Instantiate(prefabContractItem, trContractItems);
			item.name = i.ToString();
			updateContractItem(item, i);
		}
	}

	void updateContractItem(GameObject item, int i)
	{
		Global.contract_list c = g.gl.PortContract[SelectedPier(), i];
		item.GetComponentInChildren<Text>().text = string.Format("{0}{1} {2}t > {3} ${4}", c.selected ? "* " : "",
			g.sub_lang.getString("item_" + c.item), Currency.currency(c.weight), g.gl.PortInfo[c.port_to].name, Currency.currency(c.fare));
	}

	// A tap on a contract item picks it for the selected ship's cargo, or puts it back.
	public void OnItems(int item_idx)
	{
		int pier = SelectedPier();
		g.gl.PortContract[pier, item_idx].selected = !g.gl.PortContract[pier, item_idx].selected;

		g.gl.SelectedContractListNum = 0;
		for (int i = 0; i < g.gl.PortContractNum[pier]; i++)
			if (g.gl.PortContract[pier, i].selected)
				g.gl.SelectedContractList[g.gl.SelectedContractListNum++] = g.gl.PortContract[pier, i];
		g.gl.IsChangedContractList = true;

		updateContractItem(trContractItems.Find(item_idx.ToString()).gameObject, item_idx);
	}

	// The next ship lying in this port.
	public void OnNextShip()
	{
		for (int k = 1; k <= g.gl.User.ship_num; k++)
		{
			int i = (g.gl.SelectedShipIdx + k) % g.gl.User.ship_num;
			if (IsShipInPort(i))
			{
				g.gl.SelectedShipIdx = i;
				setDefault();
				_PortManager.updateSelectedShipModel(g.gl.UserShip[i].model);
				return;
			}
		}
	}

	public void OnLongTermContractList()
	{
		g.gl.LongTermContractListByPort = true;
		// the list gives the panels back on closing only when a ship is selected
		if (g.gl.SelectedShipIdx != -1)
		{
			_PortInfo.SetActive(false);
			_ShipInfo.gameObject.SetActive(false);
		}
		Instantiate(Resources.Load<GameObject>("Subview/Port/LongTermContractListVC"));
	}

	public void OnPortLongContractList()
	{
		Instantiate(Resources.Load<GameObject>("Subview/Port/PortLongContractListVC"));
	}

	public void OnBiddingList()
	{
		g.gl.BiddingListByPort = true;
		Instantiate(Resources.Load<GameObject>("Subview/Port/BiddingListVC"));
	}

	public void OnRegularOperation()
	{
		if (g.gl.SelectedShipIdx == -1)
			return;
		_PortInfo.SetActive(false);
		Instantiate(Resources.Load<GameObject>("Subview/Port/RegularOperationConfigurationVC"));
	}

	public void OnSellShip()
	{
		if (g.gl.SelectedShipIdx == -1)
			return;
		Instantiate(Resources.Load<GameObject>("Subview/Port/SellShipConfirmVC"));
	}

	public void OnGameMain()
	{
		g.game_mgr.LoadGameMainScene(0);
	}
}
