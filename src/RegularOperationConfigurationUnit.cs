/*
 * Renders one row of a scrollable list of long-term contracts. The row shows the contract's item,
 * its two ports and the per-trip weight, plus a count of regular-operation ships whose route can
 * serve the contract. It also shows the contract's status, progress bars for the current year, and
 * a background that reflects sorting and the route being built in the controller. UpdateUnit reads
 * all of this from g.gl and g.regular_operation_vc, so their contract list and the user tables
 * must be filled before it runs. Click handlers pass main_idx back to the owning
 * RegularOperationConfigurationVC.
 */
using UnityEngine;
using UnityEngine.UI;

using BayatGames.SaveGameFree;
using Vectrosity;

public class RegularOperationConfigurationUnit : ScrollViewUnit
{
	public Image imageBackground;
	public Image frameItem;
	public Image imageItem;
	public Image imageFromPort;
	public Text textFromPort;
	public Image imageToPort;
	public Text textToPort;
	public Image imageShipIcon;
	public Text textShipNum;
	public Text textContractTime;
	public Slider sliderTime;
	public Image imageSliderTime;
	public Slider sliderShipmentWeight;
	public Image imageSliderShipmentWeight;
	public Slider sliderWeight;
	public Image imageSliderWeight;
	public Text textOneTimeWeight;
	public GameObject contractState;
	public GameObject imageWarning;
	public Button buttonUnit;
    public Sprite[] spriteBackground;
    private int array_idx = 0;

    public RegularOperationConfigurationUnit()
    {
    }

    /// <summary>
    /// Rebuilds every visual of the row from current game state each time it is called; nothing is
    /// cached between calls apart from main_idx.
    /// </summary>
    public override void UpdateUnit( int _main_idx )
    {
        main_idx = _main_idx;

        // main_idx is a position in the controller's list, while cur_idx is the index into
        // UserLongContract that every later lookup uses.
        int cur_idx = g.regular_operation_vc.longTermContractList[ main_idx ];
        // The item id is turned into a category: integer division by 30, plus one from item 70
        // upward. For example, item 45 gives 1, item 65 gives 2 and item 75 gives 3. The same
        // category picks the frame color, the ship type matched below and the one-time weight.
        int tidx = g.gl.UserLongContract[cur_idx].item / 30;
        
        if( g.gl.UserLongContract[cur_idx].item >= 70)
        {
            tidx += 1;
        }
        frameItem.color = g.gl.Color_Wharfs[tidx];

        imageItem.sprite = g.gl.ContractItemSmall[g.gl.UserLongContract[cur_idx].item];
        imageFromPort.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserLongContract[cur_idx].port_from].country_idx);
        textFromPort.text = g.gl.PortInfo[g.gl.UserLongContract[cur_idx].port_from].name;
        imageToPort.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserLongContract[cur_idx].port_to].country_idx);
        textToPort.text = g.gl.PortInfo[g.gl.UserLongContract[cur_idx].port_to].name;

        textOneTimeWeight.text = string.Format("{0} t", Currency.currency(Function.OneTimeWeightByLongContract(tidx, g.gl.UserLongContract[cur_idx].weight_year, g.gl.UserLongContract[cur_idx].port_to, g.gl.UserLongContract[cur_idx].port_from)));
        
        int total_ship_num = 0;

        // Counts ships with regular_operation set to 1 whose model type equals the contract
        // category and whose route covers the contract's ports.
        for (int i = 0; i < g.gl.User.ship_num; i++)
		{
			if (g.gl.UserShip[i].regular_operation == 1 && g.gl.ShipInfo[g.gl.UserShip[i].model].type == tidx)
			{
                bool ship_check = false;

                // Items that need blocking radiation or refrigeration only count ships carrying
                // that upgrade; any other item accepts every ship of the category.
                if (Function.IsBlockingRadiationItem(g.gl.UserLongContract[cur_idx].item))
                {
                    if (g.gl.UserShip[i].IsBlockingRadiationUpgraded())
                    {
                        ship_check = true;
                    }
                }
                else if (Function.IsRefrigerationItem(g.gl.UserLongContract[cur_idx].item))
                {
                    if (g.gl.UserShip[i].IsRefrigerationUpgraded())
                    {
                        ship_check = true;
                    }
                }
                else
                {
                    ship_check = true;
                }

                // A non-negative port[4] marks a three-stop loop. There the contract must match
                // one leg in travel order: 2 to 3, 3 to 4, or 4 back to 2. Slots 0 and 1 are not
                // checked.
                if (g.gl.UserShip[i].port[4] >= 0)
                {
                    if (ship_check)
                    {
                        if ((g.gl.UserShip[i].port[2] == g.gl.UserLongContract[cur_idx].port_from && g.gl.UserShip[i].port[3] == g.gl.UserLongContract[cur_idx].port_to) ||
                            (g.gl.UserShip[i].port[3] == g.gl.UserLongContract[cur_idx].port_from && g.gl.UserShip[i].port[4] == g.gl.UserLongContract[cur_idx].port_to) ||
                            (g.gl.UserShip[i].port[4] == g.gl.UserLongContract[cur_idx].port_from && g.gl.UserShip[i].port[2] == g.gl.UserLongContract[cur_idx].port_to))
                        {
                            ++total_ship_num;
                        }
                    }
                }
                else
                {
                    // Two-stop routes run back and forth, so the contract matches in either
                    // direction between port[2] and port[3].
                    if (ship_check)
                    {
                        if ((g.gl.UserShip[i].port[2] == g.gl.UserLongContract[cur_idx].port_from && g.gl.UserShip[i].port[3] == g.gl.UserLongContract[cur_idx].port_to) ||
                            (g.gl.UserShip[i].port[3] == g.gl.UserLongContract[cur_idx].port_from && g.gl.UserShip[i].port[2] == g.gl.UserLongContract[cur_idx].port_to))
                        {
                            ++total_ship_num;
                        }
                    }
                }
            }
		}

        // Red icon and count warn that no ship can serve the contract yet.
        if ( total_ship_num > 0 )
        {
            imageShipIcon.color = Color.white;
            textShipNum.color = Color.white;
        }
        else
        {
            imageShipIcon.color = Color.red;
            textShipNum.color = Color.red;
        }

        textShipNum.text = string.Format( "{0}", total_ship_num );
        
        if( g.gl.UserLongContract[cur_idx].status == 0 )
        {
            imageSliderTime.color = new Color(1f, 49f / 255f, 49f / 255f, 0.6f);
        }
        else
        {
            imageSliderTime.color = new Color(84f / 255f, 174f / 255f, 1f, 0.6f);
        }

        // Status 0 is waiting, 2 is complete and 3 is failed; any other value is treated as
        // running and shows the year counter and the progress bars.
        if (g.gl.UserLongContract[cur_idx].status == 0)
        {
            contractState.SetActive(false);
            imageWarning.SetActive(true);
            textContractTime.text = g.sub_lang.getString("long_term_contract_wait");
        }
        else if (g.gl.UserLongContract[cur_idx].status == 2)
        {
            contractState.SetActive(false);
            imageWarning.SetActive(false);
            textContractTime.text = g.sub_lang.getString("long_term_contract_complete");
        }
        else if (g.gl.UserLongContract[cur_idx].status == 3)
        {
            contractState.SetActive(false);
            imageWarning.SetActive(true);
            textContractTime.text = g.sub_lang.getString("long_term_contract_fail");
        }
        else
        {
            contractState.SetActive(true);
            imageWarning.SetActive(false);

            textContractTime.text = string.Format("{0}/{1} {2}", g.gl.UserLongContract[cur_idx].current_period, g.gl.UserLongContract[cur_idx].period, g.sub_lang.getString("year"));
            
            int start_date;
            int end_date;
            
            // The current contract year starts 365 days per finished year after start_time. For
            // current_period 3, that is start_time plus 730 days.
            if (g.gl.UserLongContract[cur_idx].current_period > 1)
            {
                start_date = DateFunc.getDateSince(g.gl.UserLongContract[cur_idx].start_time, 365 * (g.gl.UserLongContract[cur_idx].current_period - 1));
            }
            else
            {
                start_date = g.gl.UserLongContract[cur_idx].start_time;
            }

            // end_date only feeds the log line below.
            end_date = DateFunc.getDateSince(start_date, 365f);
            float day_interval = DateFunc.getDayInterval(start_date, g.gl.CurrentTime);
            // Fraction of the current year already elapsed; 73 days gives 0.2.
            float day_rate = day_interval / 365;
            
            Debug.Log("start / end : " + start_date + "/" + end_date);

            sliderTime.value = day_rate;
            // Both bars are fractions of the yearly weight: shipment_weight is cargo sent,
            // complete_weight is cargo delivered.
            sliderShipmentWeight.value = (float)g.gl.UserLongContract[cur_idx].shipment_weight / (float)g.gl.UserLongContract[cur_idx].weight_year;
            sliderWeight.value = (float)g.gl.UserLongContract[cur_idx].complete_weight / (float)g.gl.UserLongContract[cur_idx].weight_year;

            // Delivery reaching the yearly weight shows light green. Otherwise, elapsed time ahead
            // of delivery shows red-orange: time 0.5 against delivered 0.4 is behind schedule.
            // Every other case shows green.
            if (sliderWeight.value >= 1f)
			{
				imageSliderShipmentWeight.color = new Color(50f / 255f, 1f, 0f, 0.3f);
				imageSliderWeight.color = new Color(170f / 255f, 1f, 170f / 255f);
			}
			else if (sliderTime.value > sliderWeight.value)
			{
				imageSliderShipmentWeight.color = new Color(1f, 50f / 255f, 0f, 0.3f);
				imageSliderWeight.color = new Color(1f, 50f / 255f, 0f);
			}
			else
            {
                imageSliderShipmentWeight.color = new Color(50f / 255f, 210f / 255f, 0f, 0.3f);
                imageSliderWeight.color = new Color(50f / 255f, 210f / 255f, 0f);
            }
        }

        if (g.regular_operation_vc != null)
        {
            // Any non-zero sort mode uses the plain sprite; the default sort alternates sprites 0
            // and 1 by the controller's per-row flag.
            if (g.regular_operation_vc.sort_by != 0)
            {
                imageBackground.sprite = spriteBackground[0];
            }
            else
            {
                if (g.regular_operation_vc.spriteScrollUnit[_main_idx] == true)
                {
                    imageBackground.sprite = spriteBackground[0];
                }
                else
                {
                    imageBackground.sprite = spriteBackground[1];
                }
            }
        }

        // A set temp_port_a with temp_port_c still negative means a two-port route is being built;
        // these highlights replace the background chosen above.
        if (g.regular_operation_vc.temp_port_a >= 0 && g.regular_operation_vc.temp_port_c < 0)
        {
            // Sprite 2 marks a contract that shares an endpoint with the route in progress without
            // matching it: its origin is port b, or its destination is port a.
            if ((g.regular_operation_vc.temp_port_b == g.gl.UserLongContract[ cur_idx ].port_from && g.regular_operation_vc.temp_port_a != g.gl.UserLongContract[cur_idx].port_to) ||
                (g.regular_operation_vc.temp_port_a == g.gl.UserLongContract[ cur_idx ].port_to && g.regular_operation_vc.temp_port_b != g.gl.UserLongContract[cur_idx].port_from))
            {
                imageBackground.sprite = spriteBackground[2];
            }

            // An exact match in either direction takes sprite 3, overriding sprite 2, because this
            // check runs second.
            if ((g.regular_operation_vc.temp_port_a == g.gl.UserLongContract[ cur_idx ].port_from && g.regular_operation_vc.temp_port_b == g.gl.UserLongContract[cur_idx].port_to) ||
			    (g.regular_operation_vc.temp_port_a == g.gl.UserLongContract[ cur_idx ].port_to && g.regular_operation_vc.temp_port_b == g.gl.UserLongContract[cur_idx].port_from))
			{
				imageBackground.sprite = spriteBackground[3];
			}
        }
        else
        {
            // For a three-port loop, only legs in loop order (a to b, b to c, c to a) get sprite
            // 3; partial matches get no sprite 2 here.
            if ((g.regular_operation_vc.temp_port_a == g.gl.UserLongContract[ cur_idx ].port_from && g.regular_operation_vc.temp_port_b == g.gl.UserLongContract[cur_idx].port_to) ||
                (g.regular_operation_vc.temp_port_b == g.gl.UserLongContract[ cur_idx ].port_from && g.regular_operation_vc.temp_port_c == g.gl.UserLongContract[cur_idx].port_to) ||
                (g.regular_operation_vc.temp_port_c == g.gl.UserLongContract[ cur_idx ].port_from && g.regular_operation_vc.temp_port_a == g.gl.UserLongContract[cur_idx].port_to))
            {
                imageBackground.sprite = spriteBackground[3];
            }
        }
    }

    /// <summary>
    /// Tells the controller which list position was chosen; main_idx is the value set by the last
    /// UpdateUnit.
    /// </summary>
    public void OnSelectUnit()
    {
        ( ( RegularOperationConfigurationVC )unit_controller ).SelectContractUnit( main_idx );
    }

    /// <summary>
    /// Opens the controller's detail view for the same list position.
    /// </summary>
    public void OnDetail()
    {
        ( ( RegularOperationConfigurationVC )unit_controller ).SelectContractDetail( main_idx );
    }

    public override void Selected( bool selected )
    {
        base.Selected( selected );
    }
}
