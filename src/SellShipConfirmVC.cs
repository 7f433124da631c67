/*
 * Confirmation dialog for selling the selected ship. It shows 80% of the ship's value and sends a
 * sell request on Yes. On a success reply it adjusts the user's cash and value, compacts the ship
 * list, rebuilds the idx map, resets the port view and drops matching alarms before closing
 * itself. request_idx tells ResponseFromServer how to read the reply.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Dev_Script;

public class SellShipConfirmVC : NetworkObject
{
    public GameObject _ShipStatusVC;


    public Text textTitle;
    public Text textMessage;
    public Text textPriceText;
    public Text textPrice;
    
    public Text textButtonCancel;
    public Text textButtonYes;

    private REQUEST request_idx;

    private void Start()
    {
        updateView();
    }

    public void updateView()
    {
        textTitle.text = g.sub_lang.getString("sell");
        
        textMessage.text = g.sub_lang.getString("sell_message");
        textPriceText.text = g.sub_lang.getString("sell_price");
        // Truncated to int, so a value of 1000 shows 800. Reads g.gl.SelectedShipIdx, so a ship
        // must be selected before Start runs.
        textPrice.text = Currency.currencyS((int) (g.gl.UserShip[g.gl.SelectedShipIdx].value  * 0.8f));

        textButtonCancel.text = g.sub_lang.getString("cancel");
        textButtonYes.text = g.sub_lang.getString("ok");
    }

    public void OnCancel()
    {
        Destroy(this.gameObject);
    }

    public void OnYes()
    {
        // Set before sending so the reply is parsed as a sell result.
        request_idx = REQUEST.SELL_SHIP;

        // Fields are joined by a backtick and a space, the same separator the reply is split on.
        string request_string = string.Format("{0}` {1}` {2}` {3}` {4}", Global.GetRequestID(), g.gl.UserShip[g.gl.SelectedShipIdx].idx, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
        RequestToServer("ship/sell_ship.php", request_string, true, -1);
    }

    protected override void ChangeViewByMessageClose(int message_index)
    {
        base.ChangeViewByMessageClose(message_index);
        if (message_index == 2)
        {
            g.game_mgr.LogOut(GameManager.LOGOUT_TYPE.RELOGIN);
        }
    }

    enum REQUEST
    {
        SELL_SHIP = 0
    }

    protected override void ResponseFromServer(string content)
    {
        if (request_idx == REQUEST.SELL_SHIP)
        {
            int j = 0;

            string[] data = Regex.Split(content, "` ");

            // A success reply ends with sell_ship_ok; its leading fields are cash gained and value
            // lost, read in order through j.
            if (data[data.Length - 1].Equals("sell_ship_ok"))
            {
                int company_cash = int.Parse(data[j++]);
                int company_value = int.Parse(data[j++]);

                g.gl.User.company_cash += company_cash;
                g.gl.User.company_value -= company_value;

                // The sold ship's idx and model are saved here because the shift below overwrites
                // that slot.
                int sold_ship_idx = g.gl.UserShip[g.gl.SelectedShipIdx].idx;

                int before_model = g.gl.UserShip[g.gl.SelectedShipIdx].model;
                // Moves each later ship down one slot; with 4 ships and index 1 selected, slots 2
                // and 3 move to 1 and 2.
                for (int i = g.gl.SelectedShipIdx; i < g.gl.User.ship_num - 1; i++)
                {
                    g.gl.CopyUserShipData(i, i + 1);
                }

                g.gl.User.ship_num--;
                // Rebuilt because every shifted ship now sits at a new array position.
                g.gl.UserShipArrayIndex.Clear();

                for (int i = 0; i < g.gl.User.ship_num; i++)
                {
                    g.gl.UserShipArrayIndex.Add(g.gl.UserShip[i].idx, i);
                }



                g.gl.SelectedShipIdx = -1;
                g.money_vc.UpdateValue();
                g.port_vc.selected_ship_type = -1;
                g.port_vc.updateCurrentPortData();
                g.port_vc.setDefault();

                if (g.gl.SelectedShipIdx != -1)
                {
                    if (before_model != g.gl.UserShip[g.gl.SelectedShipIdx].model)
                    {
                        Destroy(g.port_vc._PortManager._Ships[g.port_vc.selected_ship_type]);
                        g.port_vc._PortManager.updateSelectedShipModel(g.gl.UserShip[g.gl.SelectedShipIdx].model);
                    }
                }
                else
                {
                    Destroy(g.port_vc._PortManager._Ships[g.port_vc.selected_ship_type]);    
                }
                

                if (_ShipStatusVC != null)
                {
                    Destroy(_ShipStatusVC);
                }

                //일정 제거
                for (int i = g.gl.Alarm.Count - 1; i >= 0; i--)
                {
                    // Alarms with msg_index 7 whose first argument is the sold ship's idx are
                    // removed; iterating backwards keeps RemoveAt from skipping entries.
                    if (g.gl.Alarm[i].msg_index == 7)
                    {
                        if (g.gl.Alarm[i].arg[0] == sold_ship_idx)
                        {
                            g.gl.Alarm.RemoveAt(i);
                        }
                    }
                }



                OnCancel();
            }
            else if (content.Equals("not_anchor"))
            {
                ShowMessageBox(1, 2, null, true);
                return;
            }
            else
            {
                // Any other reply is shown as a network error.
                ShowNetworkErrorMessage(content);
            }
        }
    }
}
