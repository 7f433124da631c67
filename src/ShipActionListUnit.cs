/*
 * Shows one notice in the ship action list: a ship's name, a localized message and buttons for one
 * finished ship action. Init must run before the listener methods, because it decides which
 * buttons are active and they wire only active buttons. The owning list reads ShipIdx and
 * ActionType to act on confirm.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShipActionListUnit : MonoBehaviour
{
	public enum ShipActionType
	{
		NavigationDone,
		MaintainDone,
		RegularDone,
		OrderDone
	}

	public	Image	imageShip;
	public	Text	textShipName;
	public	Text	textMessage;
	public	Button	buttonClose, buttonConfirm;
	public	CanvasGroup canvas_group;

	public	RectTransform	RectTr {get; private set;}
	/// <summary>
	/// Holds the index the list passes in, which is mapped through UserShipArrayIndex before
	/// UserShip is read.
	/// </summary>
	private	int		ship_idx;
	private	ShipActionType	action_type;

	public	int		ShipIdx	{get {return ship_idx;}}
	public	ShipActionType	ActionType	{get {return action_type;}}

	void	Awake ()
	{
		RectTr = GetComponent<RectTransform>();
	}

	void	OnDestroy()
	{
		// Clears the listeners the owning list added.
		buttonClose.onClick.RemoveAllListeners();
		buttonConfirm.onClick.RemoveAllListeners();
	}

	public	void	Init(int _ship_idx, ShipActionType _action_type)
	{
		ship_idx = _ship_idx;
		action_type = _action_type;

		var user_idx = g.gl.UserShipArrayIndex[ship_idx];

		if(_action_type == ShipActionType.OrderDone)
			textShipName.text = "New Ship";
		else
			textShipName.text = g.gl.UserShip[user_idx].name;

		// Also switches the shared ship model view to this ship's model.
		g.ship_model_view.changeShipModel(g.gl.UserShip[user_idx].model, (int)last_shipview_mode.SHIP_PLAYER);

		// The close button stays hidden unless the action is RegularDone.
		buttonClose.gameObject.SetActive(false);

		switch(action_type)
		{
			case ShipActionType.OrderDone:
				var ship_type = g.gl.ShipInfo[g.gl.UserShip[user_idx].model].type;
				var ship_type_name = g.sub_lang.getString(string.Format("ship_type_{0}", ship_type));
				var dwt = g.gl.ShipInfo[g.gl.UserShip[user_idx].model].dwt;
				// The order message shows the ship type name and its dwt formatted by
				// Currency.currency.
				textMessage.text = string.Format("{0}\n{1} - {2} ton", g.sub_lang.getString("order_done"), ship_type_name, Currency.currency(dwt));
				break;
			case ShipActionType.NavigationDone:
				// navigation_done and regular_done take the ship name and then the port, while
				// maintain_done takes the port first.
				textMessage.text = string.Format(g.sub_lang.getString("navigation_done"), g.gl.UserShip[user_idx].name, g.gl.PortInfo[g.gl.UserShip[user_idx].port[1]].name);
				break;
			case ShipActionType.RegularDone:
				buttonClose.gameObject.SetActive(true);
				textMessage.text = string.Format(g.sub_lang.getString("regular_done"), g.gl.UserShip[user_idx].name, g.gl.PortInfo[g.gl.UserShip[user_idx].port[1]].name);
				break;
			case ShipActionType.MaintainDone:
				textMessage.text = string.Format(g.sub_lang.getString("maintain_done"), g.gl.PortInfo[g.gl.UserShip[user_idx].port[1]].name, g.gl.UserShip[user_idx].name);
				break;
		}

		// Order notices confirm with "ok", and all others offer going to the port.
		if(action_type == ShipActionType.OrderDone)
			buttonConfirm.GetComponentInChildren<Text>().text = g.sub_lang.getString("ok");
		else
			buttonConfirm.GetComponentInChildren<Text>().text = g.sub_lang.getString("go_port");
	}

	public	void	AddCloseListener(UnityEngine.Events.UnityAction func)
	{
		if(buttonClose.gameObject.activeSelf)
			buttonClose.onClick.AddListener(func);
	}

	public	void	AddConfirmListener(UnityEngine.Events.UnityAction func)
	{
		if(buttonConfirm.gameObject.activeSelf)
			buttonConfirm.onClick.AddListener(func);
	}

	public	void	SetButtonInteractable(bool interactable)
	{
		if(buttonClose.gameObject.activeSelf)
			buttonClose.interactable = interactable;
		if(buttonConfirm.gameObject.activeSelf)
			buttonConfirm.interactable = interactable;
	}

	public void SetAlpha(float alpha) {
		alpha = Mathf.Clamp01(alpha);
		canvas_group.alpha = alpha;
	}
}
