/*
 * Runs the login sequence against server scripts under login/ and account/: a version check, an
 * optional social-account check, a login check, a server-side user data update, and then five user
 * data loads whose replies are parsed field by field into g.gl before g.game_mgr.StartGame runs.
 * Each request stores its kind in request_idx before calling RequestToServer, and the single
 * ResponseFromServer override branches on that field, so only one request can be outstanding at a
 * time and each handler starts the next step. Request bodies and replies are flat strings whose
 * fields are joined by a backtick followed by a space, and replies carry a status token, usually
 * the last one. Message boxes raised along the way come back through the CloseMessage overrides,
 * which resume the chain according to their message index. One loading view is opened around the
 * network steps and is closed whenever an error message is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;

/// <summary>
/// Derives from NetworkObject; it calls RequestToServer and the message box helpers and overrides
/// the reply and message-close hooks.
/// </summary>
public class Login : NetworkObject
{
    /// <summary>
    /// Holds the one loading view instance; null means none is open, which LoadLoadingVC and
    /// CloseLoadingVC rely on so repeated calls neither stack views nor destroy twice.
    /// </summary>
    GameObject loading_vc;
    /// <summary>
    /// Kind of the request last sent; ResponseFromServer reads it to decide how to parse the reply,
    /// so it must be assigned before every RequestToServer call, and each new request overwrites
    /// it.
    /// </summary>
    REQUEST request_idx;

    /// <summary>
    /// Numbering begins at 95 and each later member is one higher, so CHECK_ACCOUNT is 96 and
    /// LOAD_USER_DATA_5 is 105.
    /// </summary>
    private enum REQUEST
    {
        CHECK_VERSION = 95,
        CHECK_ACCOUNT,
        CHECK_LOGIN,
        COPY_SOCIAL_ACCOUNT,
        REGISTER_SOCIAL,
        UPDATE_USER_DATA,
        LOAD_USER_DATA_1,
        LOAD_USER_DATA_2,
        LOAD_USER_DATA_3,
        LOAD_USER_DATA_4,
        LOAD_USER_DATA_5,
    };

    #region Request & Response
    /// <summary>
    /// Entry point of the chain. Opens the loading view with re_login as its background flag and
    /// sends an empty body; the reply is handled in the CHECK_VERSION branch of ResponseFromServer.
    /// </summary>
    public void CheckVersion(bool re_login)
    {
        LoadLoadingVC(re_login);

        request_idx = REQUEST.CHECK_VERSION;

        RequestToServer("login/check_version.php", string.Empty, false);
    }

    /// <summary>
    /// Sends the login check; its reply decides whether to open play mode selection, load a scene
    /// or continue into the data loads. Callers coming back from a message box reopen the loading
    /// view first, because it was closed before the box appeared.
    /// </summary>
    void CheckLogin()
    {
        request_idx = REQUEST.CHECK_LOGIN;
        // Body is DeveloperLogin, the literal 3, UserID and Passwd, joined with the same
        // backtick-space separator that replies are split on.
        string submit = string.Format("{0}` {1}` {2}` {3}", g.gl.DeveloperLogin, 3, g.gl.UserID, g.gl.Passwd);

        RequestToServer("login/check_login_1.php", submit);
    }

    /// <summary>
    /// Sends one of the five user data requests. Every body ends with UserID and Passwd, and the
    /// first two kinds put extra fields in front. Any REQUEST value other than the five load kinds
    /// sets request_idx but sends nothing.
    /// </summary>
    void RequestUserData(REQUEST idx)
    {
        // Only the first load opens the loading view; it stays open through loads 2 to 5 and is
        // not closed here on success.
        if (idx == REQUEST.LOAD_USER_DATA_1) {
            LoadLoadingVC();
        }

        request_idx = idx;
        string submit = string.Format("{0}` {1}", g.gl.UserID, g.gl.Passwd);
        const int velvovik_id = 1;

        if (request_idx == REQUEST.LOAD_USER_DATA_1)
        {
            // With UserID u and Passwd p the body becomes 1` 0` Language` DeveloperLogin` u` p,
            // velvovik_id supplying the leading 1.
            submit = string.Format("{0}` {1}` {2}` {3}` {4}", velvovik_id, 0, g.gl.Language, g.gl.DeveloperLogin, submit);

            RequestToServer("login/load_user_data1_6.php", submit);
        }
        else if (request_idx == REQUEST.LOAD_USER_DATA_2)
        {
            // The client's RoutePointsVersion goes first; the LOAD_USER_DATA_2 parser skips the
            // route block whenever the returned version equals this one.
            submit = string.Format("{0}` {1}", g.gl.RoutePointsVersion, submit);

            RequestToServer("login/load_user_data2_3.php", submit);
        }
        else if (request_idx == REQUEST.LOAD_USER_DATA_3)
        {
            RequestToServer("login/load_user_data3_8.php", submit);
        }
        else if (request_idx == REQUEST.LOAD_USER_DATA_4)
        {
            RequestToServer("login/load_user_data4_2.php", submit);
        }
        else if (request_idx == REQUEST.LOAD_USER_DATA_5)
        {
            RequestToServer("login/load_user_data5_4.php", submit);
        }
    }
	
    /// <summary>
    /// Parses one load reply into g.gl and returns true, or shows a network error and returns false
    /// when the last token is not load_ok. Fields are read strictly in order through the cursor i,
    /// so the order here must match the reply exactly; a count that disagrees shifts every later
    /// field. A non-numeric token makes int.Parse or long.Parse throw FormatException and reading
    /// past the end throws IndexOutOfRangeException; neither is caught here.
    /// </summary>
    bool LoadUserData(string content, REQUEST req_idx)
    {
        int i = 0, j;
		// Regex.Split treats the backtick and space literally, since neither is a regex
		// metacharacter; an empty content yields one empty token, which fails the load_ok test.
		string[] split_content = Regex.Split(content, "` ");

        // The status is the final token; data fields start at index 0 and the status token itself
        // is never parsed, so extra tokens before it are ignored.
        if (split_content[split_content.Length - 1].Equals("load_ok"))
        {
            if (req_idx == REQUEST.LOAD_USER_DATA_1){
                g.gl.TutorialDone    = int.Parse(split_content[i++]) == 1;
                g.gl.SocialRegistered= int.Parse(split_content[i++]) == 1;
                g.gl.User.star       = int.Parse(split_content[i++]);
                g.gl.CurrentServerTime = long.Parse(split_content[i++]);
                g.gl.ChannelNum      = int.Parse(split_content[i++]);
                g.gl.Reward          = int.Parse(split_content[i++]);
                g.gl.ChannelProceedTime  = int.Parse(split_content[i++]);
                // The received value is multiplied by 100 before it is stored; ContractBid
                // bid_end_time below uses the same factor.
                g.gl.ChannelEndTime  = long.Parse(split_content[i++]) * 100;

                g.gl.User.user_idx      = int.Parse(split_content[i++]);
                g.gl.User.nickname      = split_content[i++];
                g.gl.User.company_name  = split_content[i++];
                g.gl.User.company_cash  = long.Parse(split_content[i++]);
                g.gl.User.company_value = long.Parse(split_content[i++]);
                g.gl.User.credit        = int.Parse(split_content[i++]);
                g.gl.User.main_port     = int.Parse(split_content[i++]);
                g.gl.User.total_volume  = long.Parse(split_content[i++]);
                g.gl.User.total_distance= long.Parse(split_content[i++]);

                // Each of the two ship colours arrives as one packed integer split into three
                // bytes, lowest byte first: 1193046 (0x123456) gives 86, 52 and 18.
                for (j = 0; j < 2; j++)
                {
                    int tmp_color = int.Parse(split_content[i++]);
                    g.gl.User.company_ship_color[j, 0] = tmp_color % 256;
                    g.gl.User.company_ship_color[j, 1] = (tmp_color / 256) % 256;
                    g.gl.User.company_ship_color[j, 2] = (tmp_color / 65536) % 256;
                }

                g.gl.CurrentTime       = int.Parse(split_content[i++]);
                g.gl.User.experience   = int.Parse(split_content[i++]);
                g.gl.User.trust        = int.Parse(split_content[i++]);
                g.gl.User.license      = int.Parse(split_content[i++]);
                g.gl.User.trust_reward = int.Parse(split_content[i++]);
                g.gl.User.bid_block_time = int.Parse(split_content[i++]);

                g.gl.User.buy_ship_cost_discount_coupon = int.Parse(split_content[i++]);
                g.gl.User.fuel_price_discount_coupon = int.Parse(split_content[i++]);
                g.gl.User.maintenance_cost_discount_coupon = int.Parse(split_content[i++]);

                for (j = 0; j < 3; j++) {
                    g.gl.User.freight_income[j] = long.Parse(split_content[i++]);
                }
                // This loop, like those for operation_exp and depreciation_exp, starts at 1, so
                // only indexes 1 and 2 are filled and index 0 keeps whatever it held before.
                for (j = 1; j < 3; j++)
                {
                    g.gl.User.subsidiary_income[j] = long.Parse(split_content[i++]);
                }

                for (j = 0; j < 3; j++)
                {
                    g.gl.User.port_income[j] = long.Parse(split_content[i++]);
                }

                for (j = 1; j < 3; j++)
                {
                    g.gl.User.operation_exp[j] = long.Parse(split_content[i++]);
                }
                for (j = 0; j < 3; j++)
                {
                    g.gl.User.docking_exp[j] = long.Parse(split_content[i++]);
                }
                for (j = 0; j < 3; j++)
                {
                    g.gl.User.sailing_exp[j] = long.Parse(split_content[i++]);
                }
                for (j = 0; j < 3; j++)
                {
                    g.gl.User.fuel_exp[j] = long.Parse(split_content[i++]);
                }
                for (j = 0; j < 3; j++)
                {
                    g.gl.User.maintenance_exp[j] = long.Parse(split_content[i++]);
                }
                for (j = 1; j < 3; j++)
                {
                    g.gl.User.depreciation_exp[j] = long.Parse(split_content[i++]);
                }
                for (j = 0; j < 3; j++)
                {
                    g.gl.User.asset_sales_loss[j] = long.Parse(split_content[i++]);
                }
                for (j = 0; j < 3; j++)
                {
                    g.gl.User.contract_penalty_exp[j] = long.Parse(split_content[i++]);
                }
                // These four arrays take two values each rather than three.
                for (j = 0; j < 2; j++)
                {
                    g.gl.User.sellship_income[j] = long.Parse(split_content[i++]);
                }
                for (j = 0; j < 2; j++)
                {
                    g.gl.User.sellasset_income[j] = long.Parse(split_content[i++]);
                }
                for (j = 0; j < 2; j++)
                {
                    g.gl.User.buyship_exp[j] = long.Parse(split_content[i++]);
                }
                for (j = 0; j < 2; j++)
                {
                    g.gl.User.buyasset_exp[j] = long.Parse(split_content[i++]);
                }

                // Any positive count sets the new-mail flag; zero or a negative value clears it.
                g.gl.IsNewMail = (int.Parse(split_content[i++]) > 0);

                // Two fixed runs of 41 values each follow, with no count field in front of them.
                for (j = 0; j < 41; j++)
                {
                    g.gl.User.value_history[j] = long.Parse(split_content[i++]);
                }

                for (j = 0; j < 41; j++)
                {
                    g.gl.User.volume_history[j] = long.Parse(split_content[i++]);
                }

                // Only the value 1 counts as true; the bonus type and amount are read whatever the
                // flag is.
                g.gl.IsLoginBonus = (int.Parse(split_content[i++]) == 1);
                g.gl.DailyBonusType = int.Parse(split_content[i++]);
                g.gl.DailyBonusAmount = int.Parse(split_content[i++]);

                g.gl.User.rank = int.Parse(split_content[i++]);
                g.gl.User.pre_rank = int.Parse(split_content[i++]);

                // The two game-end fields are present only when this flag is 1, so the position of
                // PlayMode and every field after it depends on the flag.
                g.gl.IsGameEnd = (int.Parse(split_content[i++]) == 1);
                if (g.gl.IsGameEnd)
                {
                    g.gl.GameEndRewardCredit = int.Parse(split_content[i++]);
                    g.gl.GameEndStarPoint = int.Parse(split_content[i++]);
                }

                g.gl.PlayMode = int.Parse(split_content[i++]);
                g.gl.User.paid_account = int.Parse(split_content[i++]);
                g.gl.User.in_app_sum= int.Parse(split_content[i++]);
            }
            else if(req_idx == REQUEST.LOAD_USER_DATA_2) {
                // The route block follows only when new_version differs from the client's
                // RoutePointsVersion; when they are equal, the next token read is the contract bid
                // count.
                int new_version = int.Parse(split_content[i++]);
                if (g.gl.RoutePointsVersion != new_version)
                {
                    // Clears only the pairs whose from index is below the to index before the
                    // points are refilled.
                    for (j = 0; j < Global.PortNum - 1; j++)
                    {
                        for (int k = j + 1; k < Global.PortNum; k++)
                        {
                            g.gl.RoutePoints[j, k].Clear();
                        }
                    }

                    // Each point is four tokens, from port, to port, x and y; the coordinates use
                    // the invariant culture, so the dot is the decimal separator whatever the
                    // device locale.
                    int point_num = int.Parse(split_content[i++]);
                    for (j = 0; j < point_num; j++)
                    {
                        int from = int.Parse(split_content[i++]);
                        int to = int.Parse(split_content[i++]);

                        Vector2 route_point;
                        route_point.x = float.Parse(split_content[i++], CultureInfo.InvariantCulture);
                        route_point.y = float.Parse(split_content[i++], CultureInfo.InvariantCulture);
                        g.gl.RoutePoints[from, to].Add(route_point);
                    }

                    int distance_num = int.Parse(split_content[i++]);
                    for (j = 0; j < distance_num; j++)
                    {
                        int from = int.Parse(split_content[i++]);
                        int to = int.Parse(split_content[i++]);

                        // Each distance is stored in both directions, keeping RouteDistance
                        // symmetric for every pair received.
                        g.gl.RouteDistance[from, to] = float.Parse(split_content[i++], CultureInfo.InvariantCulture);
                        g.gl.RouteDistance[to, from] = g.gl.RouteDistance[from, to];
                    }

                    // The version is updated only after the whole block has been parsed, and is
                    // then passed to TextFileMgr.SaveRouteInfo.
                    g.gl.RoutePointsVersion = new_version;
                    TextFileMgr.SaveRouteInfo(new_version);
                }

                // Bids fill ContractBid from index 0 up to ContractBidNum, 14 tokens each; entries
                // beyond the count are not cleared.
                g.gl.ContractBidNum = int.Parse(split_content[i++]);
                // Reset before the loop so it ends equal to the number of received bids with win
                // 0; bids with win values 0, 1, 0 leave it at 2.
                g.gl.ContractBidWaitingNum = 0;

                for (j = 0; j < g.gl.ContractBidNum; j++)
                {
                    g.gl.ContractBid[j].idx = int.Parse(split_content[i++]);
                    g.gl.ContractBid[j].port_from = int.Parse(split_content[i++]);
                    g.gl.ContractBid[j].port_to = int.Parse(split_content[i++]);
                    g.gl.ContractBid[j].item = int.Parse(split_content[i++]);
                    g.gl.ContractBid[j].bid_price = int.Parse(split_content[i++]);
                    g.gl.ContractBid[j].bid_end_play_time = int.Parse(split_content[i++]);
                    g.gl.ContractBid[j].win = int.Parse(split_content[i++]);
                    g.gl.ContractBid[j].period = int.Parse(split_content[i++]);
                    g.gl.ContractBid[j].weight_year = int.Parse(split_content[i++]);
                    g.gl.ContractBid[j].max_bid_price = int.Parse(split_content[i++]);
                    g.gl.ContractBid[j].bid_end_time = long.Parse(split_content[i++]) * 100;
                    g.gl.ContractBid[j].win_company_num = int.Parse(split_content[i++]);
                    g.gl.ContractBid[j].bid_count = int.Parse(split_content[i++]);
                    g.gl.ContractBid[j].earn_experience = int.Parse(split_content[i++]);

                    if (g.gl.ContractBid[j].win == 0)
                    {
                        g.gl.ContractBidWaitingNum++;
                    }
                }

                // Long contracts fill UserLongContract from index 0, 14 tokens each, in the same
                // way as the bids.
                g.gl.UserLongContractNum = int.Parse(split_content[i++]);
                for (j = 0; j < g.gl.UserLongContractNum; j++)
                {
                    g.gl.UserLongContract[j].idx = int.Parse(split_content[i++]);
                    g.gl.UserLongContract[j].port_from = int.Parse(split_content[i++]);
                    g.gl.UserLongContract[j].port_to = int.Parse(split_content[i++]);
                    g.gl.UserLongContract[j].item = int.Parse(split_content[i++]);
                    g.gl.UserLongContract[j].status = int.Parse(split_content[i++]);
                    g.gl.UserLongContract[j].period = int.Parse(split_content[i++]);
                    g.gl.UserLongContract[j].weight_year = int.Parse(split_content[i++]);
                    g.gl.UserLongContract[j].fare_year = int.Parse(split_content[i++]);
                    g.gl.UserLongContract[j].contract_time = int.Parse(split_content[i++]);
                    g.gl.UserLongContract[j].start_time = int.Parse(split_content[i++]);
                    g.gl.UserLongContract[j].current_period = int.Parse(split_content[i++]);
                    g.gl.UserLongContract[j].shipment_weight = int.Parse(split_content[i++]);
                    g.gl.UserLongContract[j].complete_weight = int.Parse(split_content[i++]);
                    g.gl.UserLongContract[j].earn_experience = int.Parse(split_content[i++]);
                }
            }
            else if(req_idx == REQUEST.LOAD_USER_DATA_3) {
                // Every ship type is first marked with type -1, so types absent from the reply
                // stay at -1 after parsing.
                for (j = 0; j < (int)MyConstants.SHIP_TYPE.NUM; j++)
                {
                    g.gl.ShipInfo[j].type = -1;
                }
                // Rebuilt below with one entry per owned ship, mapping its idx to its position j
                // in UserShip.
                g.gl.UserShipArrayIndex.Clear();

                int ship_info_num = int.Parse(split_content[i++]);

                // Each ship info record is its array index followed by 16 fields.
                for (j = 0; j < ship_info_num; j++)
                {
                    int ship_index = int.Parse(split_content[i++]);
                    g.gl.ShipInfo[ship_index].type = int.Parse(split_content[i++]);
                    g.gl.ShipInfo[ship_index]._class = int.Parse(split_content[i++]);
                    g.gl.ShipInfo[ship_index].price = int.Parse(split_content[i++]);
                    g.gl.ShipInfo[ship_index].dwt = int.Parse(split_content[i++]);
                    g.gl.ShipInfo[ship_index].speed = int.Parse(split_content[i++]);
                    g.gl.ShipInfo[ship_index].int_fuel_tank = long.Parse(split_content[i++]);
                    g.gl.ShipInfo[ship_index].int_fuel_consumption = int.Parse(split_content[i++]);
                    g.gl.ShipInfo[ship_index].daily_cost = int.Parse(split_content[i++]);
                    g.gl.ShipInfo[ship_index].entry_fee = int.Parse(split_content[i++]);
                    g.gl.ShipInfo[ship_index].docking_fee = int.Parse(split_content[i++]);
                    g.gl.ShipInfo[ship_index].length = int.Parse(split_content[i++]);
                    g.gl.ShipInfo[ship_index].width = int.Parse(split_content[i++]);
                    g.gl.ShipInfo[ship_index].delivery = int.Parse(split_content[i++]);
                    g.gl.ShipInfo[ship_index].release_date = int.Parse(split_content[i++]);
                    g.gl.ShipInfo[ship_index].urgent_buy_credit = int.Parse(split_content[i++]);
                    g.gl.ShipInfo[ship_index].upgrade_credit = int.Parse(split_content[i++]);
                }

                g.gl.User.ship_num = int.Parse(split_content[i++]);

                // UserShip fills from index 0 up to ship_num. The record length per ship depends
                // on Global.UserShipPortSlotNum, MyConstants.ITEM.NUM and
                // Global.MaxShortContractNumInShip, so those constants must agree with the reply.
                for (j = 0; j < g.gl.User.ship_num; j++)
                {
                    g.gl.UserShip[j].idx     = int.Parse(split_content[i++]);
                    g.gl.UserShip[j].model   = int.Parse(split_content[i++]);
                    g.gl.UserShip[j].name    = split_content[i++];
                    g.gl.UserShip[j].value   = int.Parse(split_content[i++]);
                    g.gl.UserShip[j].int_lifetime = int.Parse(split_content[i++]);
                    g.gl.UserShip[j].int_depart_lifetime = int.Parse(split_content[i++]);
                    g.gl.UserShip[j].dwt     = int.Parse(split_content[i++]);
                    g.gl.UserShip[j].regular_speed = int.Parse(split_content[i++]);
                    g.gl.UserShip[j].int_fuel_consumption = int.Parse(split_content[i++]);
                    g.gl.UserShip[j].upgrade = int.Parse(split_content[i++]);
                    g.gl.UserShip[j].status  = int.Parse(split_content[i++]);
                    g.gl.UserShip[j].regular_operation = int.Parse(split_content[i++]);

                    for (int k = 0; k < Global.UserShipPortSlotNum; k++)
                    {
                        g.gl.UserShip[j].port[k] = int.Parse(split_content[i++]);
                    }

                    g.gl.UserShip[j].speed   = int.Parse(split_content[i++]);
                    g.gl.UserShip[j].loads   = int.Parse(split_content[i++]);
                    g.gl.UserShip[j].regular_fare = int.Parse(split_content[i++]);
                    g.gl.UserShip[j].int_fuel_level = long.Parse(split_content[i++]);
                    g.gl.UserShip[j].int_depart_fuel_level = long.Parse(split_content[i++]);
                    // The average fuel cost is the only float in the ship record and is parsed
                    // with the invariant culture like the other floats.
                    g.gl.UserShip[j].avg_fuel_cost = float.Parse(split_content[i++], CultureInfo.InvariantCulture);
                    g.gl.UserShip[j].int_maintenance = int.Parse(split_content[i++]);
                    g.gl.UserShip[j].maintenance_end_time = int.Parse(split_content[i++]);
                    g.gl.UserShip[j].int_depart_maintenance = int.Parse(split_content[i++]);
                    g.gl.UserShip[j].depart_time = int.Parse(split_content[i++]);
                    g.gl.UserShip[j].arrival_time = int.Parse(split_content[i++]);
                    g.gl.UserShip[j].next_port_stop_time = int.Parse(split_content[i++]);
                    g.gl.UserShip[j].every_port_stop = int.Parse(split_content[i++]);
                    g.gl.UserShip[j].event_type = int.Parse(split_content[i++]);
                    g.gl.UserShip[j].event_time = int.Parse(split_content[i++]);
                    g.gl.UserShip[j].event_period = int.Parse(split_content[i++]);
                    g.gl.UserShip[j].event_arg0 = int.Parse(split_content[i++]);
                    g.gl.UserShip[j].maintain_ready = (int.Parse(split_content[i++]) == 1);
                    g.gl.UserShip[j].navigate_ready = (int.Parse(split_content[i++]) == 1);
                    g.gl.UserShip[j].total_volume = long.Parse(split_content[i++]);
                    g.gl.UserShip[j].total_distance= long.Parse(split_content[i++]);

                    // Shipments and profit are read per item type, then nine contract arrays of
                    // Global.MaxShortContractNumInShip slots each, all before contract_num is
                    // derived from them.
                    for (int k = 0; k < (int)MyConstants.ITEM.NUM; k++)
                    {
                        g.gl.UserShip[j].shipments[k] = long.Parse(split_content[i++]);
                    }

                    for (int k = 0; k < (int)MyConstants.ITEM.NUM; k++)
                    {
                        g.gl.UserShip[j].profit[k] = long.Parse(split_content[i++]);
                    }

                    for (int k = 0; k < Global.MaxShortContractNumInShip; k++)
                    {
                        g.gl.UserShip[j].contract_item[k] = int.Parse(split_content[i++]);
                    }

                    for (int k = 0; k < Global.MaxShortContractNumInShip; k++)
                    {
                        g.gl.UserShip[j].contract_weight[k] = int.Parse(split_content[i++]);
                    }

                    for (int k = 0; k < Global.MaxShortContractNumInShip; k++)
                    {
                        g.gl.UserShip[j].contract_fare[k] = int.Parse(split_content[i++]);
                    }

                    for (int k = 0; k < Global.MaxShortContractNumInShip; k++)
                    {
                        g.gl.UserShip[j].contract_port_from[k] = int.Parse(split_content[i++]);
                    }

                    for (int k = 0; k < Global.MaxShortContractNumInShip; k++)
                    {
                        g.gl.UserShip[j].contract_port_to[k] = int.Parse(split_content[i++]);
                    }

                    for (int k = 0; k < Global.MaxShortContractNumInShip; k++)
                    {
                        g.gl.UserShip[j].contract_deadline[k] = int.Parse(split_content[i++]);
                    }

                    for (int k = 0; k < Global.MaxShortContractNumInShip; k++)
                    {
                        g.gl.UserShip[j].contract_earn_trust[k] = int.Parse(split_content[i++]);
                    }

                    for (int k = 0; k < Global.MaxShortContractNumInShip; k++)
                    {
                        g.gl.UserShip[j].contract_earn_exp[k] = int.Parse(split_content[i++]);
                    }

                    for (int k = 0; k < Global.MaxShortContractNumInShip; k++)
                    {
                        g.gl.UserShip[j].contract_id[k] = int.Parse(split_content[i++]);
                    }

                    // The tmp_event fields are not part of the reply and are zeroed for every
                    // loaded ship.
                    g.gl.UserShip[j].tmp_event_type = 0;
                    g.gl.UserShip[j].tmp_event_time = 0;
                    g.gl.UserShip[j].tmp_event_period = 0;
                    g.gl.UserShip[j].tmp_event_arg0 = 0;

                    // Counts leading slots whose contract item is positive and stops at the first
                    // empty one: items 3, 5, 0, 2 give 2, since the slot after the gap is not
                    // counted.
                    g.gl.UserShip[j].contract_num = 0;
                    for (int k = 0; k < Global.MaxShortContractNumInShip; k++)
                    {
                        if (g.gl.UserShip[j].contract_item[k] > 0)
                        {
                            g.gl.UserShip[j].contract_num++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    g.gl.UserShipArrayIndex.Add(g.gl.UserShip[j].idx, j);
                }
                g.gl.SpaceUserShipNum = int.Parse(split_content[i++]);
            }
            else if(req_idx == REQUEST.LOAD_USER_DATA_4) {
                // Every port is reset first, so ports missing from the lists below end with exist,
                // pier levels, facilities and their incomes and savings at zero.
                for (j = 0; j < (int)MapInfo.PORT.NUM; j++)
                {
                    g.gl.PortInfo[j].exist = 0;
                    for (int k = 0; k < (int)MyConstants.PORT_WHARF_SIZE.NUM; k++)
                    {
                        g.gl.PortInfo[j].pier_level[k] = 0;
                    }

                    g.gl.UserPort[j].branch = 0;
                    g.gl.UserPort[j].trailer = 0;
                    g.gl.UserPort[j].warehouse = 0;
                    g.gl.UserPort[j].workshop = 0;
                    g.gl.UserPort[j].fuel_tank = 0;
                    for (int k = 0; k < 2; k++)
                    {
                        g.gl.UserPort[j].trailer_income[k] = 0;
                        g.gl.UserPort[j].warehouse_income[k] = 0;
                        g.gl.UserPort[j].workshop_save[k] = 0;
                        g.gl.UserPort[j].fuel_tank_save[k] = 0;
                    }
                }

                // First list: ports with their exist flag, value and one pier level for each wharf
                // size.
                int port_info_num = int.Parse(split_content[i++]);
                for (j = 0; j < port_info_num; j++)
                {
                    int port_index                   = int.Parse(split_content[i++]);
                    g.gl.PortInfo[port_index].exist  = int.Parse(split_content[i++]);
                    g.gl.PortInfo[port_index].value  = long.Parse(split_content[i++]);
                    for (int k = 0; k < (int)MyConstants.PORT_WHARF_SIZE.NUM; k++)
                    {
                        g.gl.PortInfo[port_index].pier_level[k] = int.Parse(split_content[i++]);
                    }
                }

                // The second list reuses port_info_num for its own count and carries region,
                // business level, two prices and Global.MaxPortExportItemNum export items per
                // port.
                port_info_num = int.Parse(split_content[i++]);
                for (j = 0; j < port_info_num; j++) {
                    int port_index = int.Parse(split_content[i++]);
                    g.gl.PortInfo[port_index].region_idx = int.Parse(split_content[i++]);
                    g.gl.PortInfo[port_index].business_level = int.Parse(split_content[i++]);
                    g.gl.PortInfo[port_index].trailer_price = int.Parse(split_content[i++]);
                    g.gl.PortInfo[port_index].warehouse_price = int.Parse(split_content[i++]);
                    for (int k = 0; k < Global.MaxPortExportItemNum; k++) {
                        g.gl.PortInfo[port_index].export_items[k] = int.Parse(split_content[i++]);
                    }
                }

                // Fuel prices have no count field: exactly Global.PortNum entries are read, each a
                // port index and 12 prices.
                for (j = 0; j < Global.PortNum; j++) {
                    int port_index = int.Parse(split_content[i++]);
                    for (int k = 0; k < 12; k++) {
                        g.gl.PortInfo[port_index].fuel_price[k] = int.Parse(split_content[i++]);
                    }
                }

                // Each user port record is an index, five facility values and four pairs of longs,
                // 14 tokens; the read order is branch, workshop, fuel_tank, trailer, warehouse,
                // then the savings before the incomes.
                int user_port_info_num = int.Parse(split_content[i++]);
                for (j = 0; j < user_port_info_num; j++) {
                    int port_index = int.Parse(split_content[i++]);
                    g.gl.UserPort[port_index].branch = int.Parse(split_content[i++]);
                    g.gl.UserPort[port_index].workshop = int.Parse(split_content[i++]);
                    g.gl.UserPort[port_index].fuel_tank = int.Parse(split_content[i++]);
                    g.gl.UserPort[port_index].trailer = int.Parse(split_content[i++]);
                    g.gl.UserPort[port_index].warehouse = int.Parse(split_content[i++]);
                    for (int k = 0; k < 2; k++) {
                        g.gl.UserPort[port_index].workshop_save[k] = long.Parse(split_content[i++]);
                    }

                    for (int k = 0; k < 2; k++) {
                        g.gl.UserPort[port_index].fuel_tank_save[k] = long.Parse(split_content[i++]);
                    }

                    for (int k = 0; k < 2; k++) {
                        g.gl.UserPort[port_index].trailer_income[k] = long.Parse(split_content[i++]);
                    }

                    for (int k = 0; k < 2; k++) {
                        g.gl.UserPort[port_index].warehouse_income[k] = long.Parse(split_content[i++]);
                    }
                }

                // Each region record is an index, two trend values and 40 floats.
                int region_economy_num = int.Parse(split_content[i++]);
                for (j = 0; j < region_economy_num; j++) {
                    int region_index = int.Parse(split_content[i++]);
                    g.gl.RegionEconomy[region_index].trend[0] = int.Parse(split_content[i++]);
                    g.gl.RegionEconomy[region_index].trend[1] = int.Parse(split_content[i++]);

                    for (int k = 0; k < 40; k++) {
                        g.gl.RegionEconomy[region_index].value[k] = float.Parse(split_content[i++], CultureInfo.InvariantCulture);
                    }
                }
            }
            else if (req_idx == REQUEST.LOAD_USER_DATA_5)
            {
                // news
                int check_news_date = PlayerPrefs.GetInt("CHECK_NEWS_DATE");
                // The news flag starts false and turns true if any entry's date lies after the
                // CHECK_NEWS_DATE preference (0 when never set) and no later than CurrentTime /
                // 100; with CurrentTime 12345678 the upper bound is 123456.
                g.gl.IsNewNews = false;
                g.gl.News.Clear();
                int news_num = int.Parse(split_content[i++]);
                for (j = 0; j < news_num; j++) {
                    int msg_idx = int.Parse(split_content[i++]);
                    int arg1 = int.Parse(split_content[i++]);
                    int arg2 = int.Parse(split_content[i++]);
                    int arg3 = int.Parse(split_content[i++]);
                    int arg4 = int.Parse(split_content[i++]);
                    int date = int.Parse(split_content[i++]);
                    int effect = int.Parse(split_content[i++]);

                    // Every received entry is added through AddNewNews whatever its date; the date
                    // only affects the unread flag.
                    g.game_mgr.AddNewNews(msg_idx, date, effect, arg1, arg2, arg3, arg4);

                    if (check_news_date < date && date <= g.gl.CurrentTime / 100){
                        g.gl.IsNewNews = true;
                    }
                }

                // Ship models with a positive release_date also produce NEW_RELEASE news when that
                // date is greater than CurrentTime / 100 minus 50000, and they go through the same
                // unread test as server news.
                for (j = 0; j < Global.ShipNum; j++) {
                    if (g.gl.ShipInfo[j].release_date > 0) {
                        if (g.gl.ShipInfo[j].release_date > (g.gl.CurrentTime / 100) - 50000) {
                            g.game_mgr.AddNewNews((int)MyConstants.NEWS.NEW_RELEASE, g.gl.ShipInfo[j].release_date, 0, j, 0, 0, 0);
                        }

                        if (check_news_date < g.gl.ShipInfo[j].release_date && g.gl.ShipInfo[j].release_date <= g.gl.CurrentTime / 100)
                        {
                            g.gl.IsNewNews = true;
                        }
                    }
                }

                // alarm 
                int check_alarm_date = PlayerPrefs.GetInt("CHECK_ALARM_DATE");
                // Set when any alarm date is greater than the CHECK_ALARM_DATE preference; unlike
                // news, there is no upper bound on the date.
                g.gl.IsNewAlarm = false;
                g.gl.Alarm.Clear();
                int alarm_num = int.Parse(split_content[i++]);
                for (j = 0; j < alarm_num; j++) {
                    // Each alarm is six tokens: a long idx, the message index, three arguments and
                    // a date. Because each one goes to the front, Alarm ends in reverse reply
                    // order.
                    Global.alarm alarm = new Global.alarm();
                    alarm.idx = long.Parse(split_content[i++]);
                    alarm.msg_index = int.Parse(split_content[i++]);

                    alarm.arg = new int[3];
                    alarm.arg[0] = int.Parse(split_content[i++]);
                    alarm.arg[1] = int.Parse(split_content[i++]);
                    alarm.arg[2] = int.Parse(split_content[i++]);
                    alarm.date = int.Parse(split_content[i++]);

                    // add at first index
                    g.gl.Alarm.Insert(0, alarm);

                    if (alarm.date > check_alarm_date)
                    {
                        g.gl.IsNewAlarm = true;
                    }
                }

                // notice
                long check_notice_date = long.Parse(PlayerPrefs.GetString("NOTICE_DATE", "0"));
                // The notice preference is stored as a string and parsed as a long, defaulting to
                // 0 when absent.
                g.gl.IsNewNotice = false;
                g.gl.Notice.Clear();
                int notice_num = int.Parse(split_content[i++]);
                for (j = 0; j < notice_num; j++)
                {
                    Global.notice notice = new Global.notice();
                    notice.title = split_content[i++];
                    notice.msg = split_content[i++];
                    notice.date = long.Parse(split_content[i++]);

                    // Notices whose date is 2017 or less are neither listed nor counted as unread;
                    // their three tokens are still consumed, so the cursor stays aligned.
                    if (notice.date > 2017)
                    {
                        g.gl.Notice.Add(notice);

                        if (check_notice_date < notice.date)
                        {
                            g.gl.IsNewNotice = true;
                        }
                    }
                }

                // Each user news entry is four tokens and is enqueued in reply order.
                g.gl.UserNews.Clear();
                int user_news_num = int.Parse(split_content[i++]);
                for (j = 0; j < user_news_num; j++)
                {
                    Global.user_news news;
                    news = new Global.user_news();
                    news.company_name = split_content[i++];
                    news.news_idx = int.Parse(split_content[i++]);
                    news.args = new int[2];
                    news.args[0] = int.Parse(split_content[i++]);
                    news.args[1] = int.Parse(split_content[i++]);

                    g.gl.UserNews.Enqueue(news);
                }

                // Each wharf entry is a level, a ship type, a maximum DWT and a ratio, stored in
                // two tables indexed by level and ship type.
                int wharf_value_num = int.Parse(split_content[i++]);
                for (j = 0; j < wharf_value_num; ++j)
                {
                    int lv = int.Parse(split_content[i++]);
                    int ship_type = int.Parse(split_content[i++]);

                    g.gl.MaxShipDWTByWharfLevel[lv, ship_type] = int.Parse(split_content[i++]);
                    g.gl.WharfValueRatio[lv, ship_type] = float.Parse(split_content[i++], CultureInfo.InvariantCulture);
                }

                // From here the reply is a fixed list of scalar values with no counts, apart from
                // MyConstants.SHIP_LICENSE.NUM license values, and PlayEndTime is the last field
                // read before load_ok.
                g.gl.BuyPortCredit = int.Parse(split_content[i++]);
                g.gl.CancelOrderShipCredit = int.Parse(split_content[i++]);
                g.gl.BuyFuelTankCredit = int.Parse(split_content[i++]);
                g.gl.BuyWorkshopCredit = int.Parse(split_content[i++]);
                g.gl.ChangeNameCredit = int.Parse(split_content[i++]);
                g.gl.AddOrderShipCredit = int.Parse(split_content[i++]);
                g.gl.MonthlyFuelTankOperationCost = int.Parse(split_content[i++]);
                g.gl.MonthlyWorkshopOperationCost = int.Parse(split_content[i++]);
                g.gl.ResetBidBlockTimeCredit = int.Parse(split_content[i++]);
                g.gl.SpecialBidCredit = int.Parse(split_content[i++]);
                g.gl.GetLicenseCredit = int.Parse(split_content[i++]);
                g.gl.LoginBonusCredit = int.Parse(split_content[i++]);
                g.gl.DiscountRateOfBuyShipCostCoupon = int.Parse(split_content[i++]);
                g.gl.DiscountRateOfFuelPriceCoupon = int.Parse(split_content[i++]);
                g.gl.DiscountRateOfMaintenanceCostCoupon = int.Parse(split_content[i++]);
                g.gl.DailyBonusTryAgainCredit = int.Parse(split_content[i++]);
                g.gl.MailToAllCredit = int.Parse(split_content[i++]);
                g.gl.OpenBranchCost = int.Parse(split_content[i++]);
                g.gl.BranchOperationCost = int.Parse(split_content[i++]);
                for (j = 0; j < (int)MyConstants.SHIP_LICENSE.NUM; j++) {
                    g.gl.LicenseValue[j] = int.Parse(split_content[i++]);
                }
                g.gl.TrustRewardcredit = int.Parse(split_content[i++]);
                g.gl.GameOverCash = long.Parse(split_content[i++]);
                g.gl.GameOverValuePercent = int.Parse(split_content[i++]);
                g.gl.PlayEndTime = int.Parse(split_content[i++]);
            }

            return true;
        }
        else
        {
            ShowNetworkErrorMessage(content);
            return false;
        }
    }

    /// <summary>
    /// Handles every reply, choosing the branch by request_idx; each successful branch sends the
    /// next request, opens a view or loads a scene, and each failure shows an error message, which
    /// also closes the loading view.
    /// </summary>
    protected override void ResponseFromServer(string content)
    {
        if (request_idx == REQUEST.CHECK_VERSION)
        {
            string[] split_content = Regex.Split(content, "` ");
            // The reply must be exactly two tokens, a version string and the maintenance time; any
            // other count is reported with message 11.
            if (split_content.Length == 2) {
                string current_version = split_content[0];
                g.game_mgr.MaintenanceTime = long.Parse(split_content[1]);

                // Only five-character versions are accepted. string.Compare orders the strings
                // under the current culture: bundle 1.0.9 against server 1.1.0 compares less, so
                // message 10 offers the update, and its OK calls UpdateApp.
                if (current_version.Length == 5) {
                    if (string.Compare(Global.BundleVersion, current_version) < 0){
                        CloseLoadingVC();
                        ShowMessageBox((int)MyConstants.MESSAGE_TYPE.THREE, 10, current_version);
                    }
                    else if (string.Compare(current_version, "0.0.0") == 0){
                        CloseLoadingVC();
                        ShowMessageBox((int)MyConstants.MESSAGE_TYPE.ONE, 11);
                    }
                    else{
                        // With the version accepted, the route is chosen in this order: developer
                        // login, then the social account check if a SocialID exists and
                        // SOCIAL_REJECTED is 0, then nickname registration if the stored
                        // CHECK_USER_ID is not 10 characters, else a plain login check.
                        string userID = PlayerPrefs.GetString("CHECK_USER_ID");
                        int rejected = PlayerPrefs.GetInt("SOCIAL_REJECTED");

                        if (g.gl.DeveloperLogin > 0){
						    CheckLogin();
                        }
                        else if (Global.SocialID.Length > 0 && rejected == 0){
                            int action = 1;
                            // action is sent as 1, ahead of SocialID, UserID and Passwd.
                            string submit = string.Format("{0}` {1}` {2}` {3}", action, Global.SocialID, g.gl.UserID, g.gl.Passwd);
                            request_idx = REQUEST.CHECK_ACCOUNT;
                            RequestToServer("login/check_account.php", submit);
                        }
                        else if (userID.Length != 10){
                            CloseLoadingVC();
                            GameObject titleVC = GameObject.Find("TitleVC");
                            titleVC.SendMessage("LoadRegisterNicknameVC", false, SendMessageOptions.DontRequireReceiver);
                        }
						else{
						    CheckLogin();
                        }
                    }
                }
                else {
                    CloseLoadingVC();
                    ShowMessageBox((int)MyConstants.MESSAGE_TYPE.ONE, 11);
                }
            }
            else {
                CloseLoadingVC();
                ShowMessageBox((int)MyConstants.MESSAGE_TYPE.ONE, 11);
            }
        }
        else if (request_idx == REQUEST.CHECK_ACCOUNT)
        {
            // check_account_ok, empty_social and no_userid must be the whole reply, while
            // exist_social_id is matched as the last token, with the existing user ID as the
            // first.
            string[] split_content = Regex.Split(content, "` ");

            if (content.Equals("check_account_ok"))
            {
                CheckLogin();
            }
            else if (split_content[split_content.Length - 1].Equals("exist_social_id"))
            {
                CloseLoadingVC();
                string userID = split_content[0];
                // Message 12 carries that user ID; its OK and Cancel continue in CloseMessage_Ok
                // and CloseMessage_Cancel.
                ShowMessageBox((int)MyConstants.MESSAGE_TYPE.THREE, 12, userID);
            }
            else if (content.Equals("empty_social"))
            {
                CloseLoadingVC();
                string social_name = "GooglePlay";
                // Message 13 offers registering the social account: OK sends register_social,
                // while Cancel records SOCIAL_REJECTED so later version checks skip the account
                // check.
                ShowMessageBox((int)MyConstants.MESSAGE_TYPE.THREE, 13, social_name);
            }
            else if (content.Equals("no_userid"))
            {
                CloseLoadingVC();
                GameObject titleVC = GameObject.Find("TitleVC");
                // true is the show-social flag passed to the title view, as in the no_userid
                // branch of CHECK_LOGIN.
                titleVC.SendMessage("LoadRegisterNicknameVC", true, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == REQUEST.COPY_SOCIAL_ACCOUNT)
        {
            string[] split_content = Regex.Split(content, "` ");
            if (split_content[split_content.Length - 1].Equals("copy_social_account_ok"))
            {
                // The returned user ID replaces the current one and is saved to CHECK_USER_ID at
                // once, then login is retried with a fresh loading view, since the earlier one was
                // closed before the message box.
                g.gl.UserID = split_content[0];
                PlayerPrefs.SetString("CHECK_USER_ID", g.gl.UserID);
                PlayerPrefs.Save();

                LoadLoadingVC (false);
                CheckLogin();
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == REQUEST.REGISTER_SOCIAL)
        {
            if (content.Equals("register_social_ok"))
            {
                string social_name = "GooglePlay";
                // Message 14 reports success; ChangeViewByMessageClose continues with a login
                // check when it closes.
                ShowMessageBox((int)MyConstants.MESSAGE_TYPE.ONE, 14, social_name, true);
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == REQUEST.CHECK_LOGIN)
        {
            string[] split_content = Regex.Split(content, "` ");

            // A single-token reply counts as an error; every success form has its status last and
            // one value at index 1.
            if (split_content.Length > 1)
            {
                if (split_content[split_content.Length - 1].Equals("login_ok"))
                {
                    // After login_ok the flow continues in the play mode selection view rather
                    // than loading user data here.
                    g.gl.User.paid_account= int.Parse(split_content[1]);

                    CloseLoadingVC();
                    Object.Instantiate(Resources.Load<GameObject>("Subview/Title/SelectPlayModeVC"));
                }
                else if (split_content[split_content.Length - 1].Equals("login_ok_ch"))
                {
                    // The _ch and _ch_co forms store PlayMode and hand off to the CompanyProfile
                    // and Headquarter scenes; only _ch_hq continues the data load chain from this
                    // class.
                    g.gl.PlayMode = int.Parse(split_content[1]);

                    CloseLoadingVC();
                    SceneManager.LoadScene("CompanyProfile");
                }
                else if (split_content[split_content.Length - 1].Equals("login_ok_ch_co"))
                {
                    g.gl.PlayMode = int.Parse(split_content[1]);

                    CloseLoadingVC();
                    SceneManager.LoadScene("Headquarter");
                }
                else if (split_content[split_content.Length - 1].Equals("login_ok_ch_hq"))
                {
                    g.gl.PlayMode = int.Parse(split_content[1]);

                    request_idx = REQUEST.UPDATE_USER_DATA;
                    // Body is Global.GetRequestID(), DeveloperLogin, UserID and Passwd.
                    string submit = string.Format("{0}` {1}` {2}` {3}", Global.GetRequestID(), g.gl.DeveloperLogin, g.gl.UserID, g.gl.Passwd);
                    RequestToServer("login/update_user_data_2.php", submit);
                }
                else if (split_content[split_content.Length - 1].Equals("no_userid"))
                {
                    CloseLoadingVC();

                    // The stored ID is cleared so the next version check leads to nickname
                    // registration; the title view is refreshed and asked to open registration,
                    // with the social option when a SocialID is present.
                    PlayerPrefs.SetString("CHECK_USER_ID", string.Empty);
                    GameObject titleVC = GameObject.Find("TitleVC");
                    if (titleVC != null)
                    {
                        titleVC.SendMessage("UpdateView", SendMessageOptions.DontRequireReceiver);
                        bool show_social = Global.SocialID.Length > 0;
                        titleVC.SendMessage("LoadRegisterNicknameVC", show_social, SendMessageOptions.DontRequireReceiver);
                    }
                }
                else
                {
                    ShowNetworkErrorMessage(content);
                }
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == REQUEST.UPDATE_USER_DATA)
        {
            string[] split_content = Regex.Split(content, "` ");

            if (split_content[split_content.Length - 1].Equals("update_user_data_ok"))
            {
                // The first token is parsed with the invariant culture into SkippedDays before the
                // first data load is sent.
                g.game_mgr.SkippedDays = float.Parse(split_content[0], CultureInfo.InvariantCulture);
                RequestUserData(REQUEST.LOAD_USER_DATA_1);
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == REQUEST.LOAD_USER_DATA_1)
        {
            // The five load branches form a chain: each successful parse sends the next load and
            // the fifth calls StartGame. A failed parse stops the chain without a retry.
            if (LoadUserData(content, request_idx)) {
                RequestUserData(REQUEST.LOAD_USER_DATA_2);
            }
            else {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == REQUEST.LOAD_USER_DATA_2)
        {
            if (LoadUserData(content, request_idx)) {
                RequestUserData(REQUEST.LOAD_USER_DATA_3);
            }
            else {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == REQUEST.LOAD_USER_DATA_3)
        {
            if (LoadUserData(content, request_idx)) {
                RequestUserData(REQUEST.LOAD_USER_DATA_4);
            }
            else {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == REQUEST.LOAD_USER_DATA_4)
        {
            if (LoadUserData(content, request_idx)) {
                RequestUserData(REQUEST.LOAD_USER_DATA_5);
            }
            else {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == REQUEST.LOAD_USER_DATA_5)
        {
            if (LoadUserData(content, request_idx)) {
                g.game_mgr.StartGame();
            }
            else {
                ShowNetworkErrorMessage(content);
            }
        }
    }

    /// <summary>
    /// Reacts to OK on message boxes raised in this class; the base handler runs first.
    /// </summary>
    protected override void CloseMessage_Ok(int message_index)
    {
        base.CloseMessage_Ok(message_index);

        if (message_index == 10)
        {
            g.game_mgr.UpdateApp();
        }
        else if (message_index == 12)
        {
            // Without a stored 10-character ID the social account is copied at once; otherwise a
            // double confirmation view opens, whose confirm copies the account and whose cancel
            // logs in with the current ID.
            string userID = PlayerPrefs.GetString("CHECK_USER_ID");
            if (userID.Length != 10)
            {
                int social_id = 1;
                string submit = string.Format("{0}` {1}` {2}` {3}", social_id, Global.SocialID, g.gl.UserID, g.gl.Passwd);
                request_idx = REQUEST.COPY_SOCIAL_ACCOUNT;
                RequestToServer("account/copy_social_account.php", submit, true);
            }
            else
            {
                GameObject go = Instantiate(Resources.Load<GameObject>("SubView/Misc/DoubleConfirmMessageVC"));
                DoubleConfirmMessageVC vc = go.GetComponent<DoubleConfirmMessageVC>();
                vc.UpdateView(0);
                vc.AddCofirmListener(OnConfirmFromDoubleConfirmMessage);
                vc.AddCancelListener(OnCancelFromDoubleConfirmMessage);
            }
        }
        else if (message_index == 13)
        {
            int social_id = 1;
            string submit = string.Format("{0}` {1}` {2}` {3}", social_id, Global.SocialID, g.gl.UserID, g.gl.Passwd);
            request_idx = REQUEST.REGISTER_SOCIAL;
            RequestToServer("account/register_social.php", submit, true);
        }
    }

    /// <summary>
    /// Cancel on message 12 leads either to nickname registration or to a login with the stored ID;
    /// Cancel on message 13 records the refusal.
    /// </summary>
    protected override void CloseMessage_Cancel(int message_index)
    {
        base.CloseMessage_Cancel(message_index);

        if (message_index == 12)
        {
            string userID = PlayerPrefs.GetString("CHECK_USER_ID");
            if (userID.Length != 10)
            {
                CloseLoadingVC();
                GameObject titleVC = GameObject.Find("TitleVC");
                titleVC.SendMessage("LoadRegisterNicknameVC", false, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                LoadLoadingVC(false);
                CheckLogin();
            }
        }
        else if (message_index == 13)
        {
            // With SOCIAL_REJECTED at 1, later runs of the CHECK_VERSION branch no longer send
            // check_account while the preference is kept.
            PlayerPrefs.SetInt("SOCIAL_REJECTED", 1);
            PlayerPrefs.Save();

            GameObject titleVC = GameObject.Find("TitleVC");
            if (titleVC != null)
            {
                titleVC.SendMessage("UpdateView", SendMessageOptions.DontRequireReceiver);
            }

            LoadLoadingVC(false);
            CheckLogin();
        }
    }

    /// <summary>
    /// Message 14 leads straight into a login check once the success message closes.
    /// </summary>
    protected override void ChangeViewByMessageClose(int message_index)
    {
        base.ChangeViewByMessageClose(message_index);

        if (message_index == 14)
        {
            LoadLoadingVC(false);
            CheckLogin();
        }
    }

    /// <summary>
    /// Sends the same copy request as the message 12 OK path; the reply replaces the stored
    /// CHECK_USER_ID and then logs in.
    /// </summary>
    public void OnConfirmFromDoubleConfirmMessage()
    {
        int social_id = 1;
        string submit = string.Format("{0}` {1}` {2}` {3}", social_id, Global.SocialID, g.gl.UserID, g.gl.Passwd);
        request_idx = REQUEST.COPY_SOCIAL_ACCOUNT;
        RequestToServer("account/copy_social_account.php", submit, true);
    }

    public void OnCancelFromDoubleConfirmMessage()
    {
        LoadLoadingVC(false);
        CheckLogin();
    }
    #endregion

    #region Start new user data
    /// <summary>
    /// Starts the chain at the first data load, skipping the version, login and update steps; it
    /// relies on UserID and Passwd already being set.
    /// </summary>
    public void StartRequestLoadUserData()
    {
        RequestUserData(REQUEST.LOAD_USER_DATA_1);
    }
    #endregion

    #region Message Box //
    /// <summary>
    /// Both overrides close the loading view after the base shows its message, so every error path
    /// leaves no loading view open.
    /// </summary>
    protected override void ShowNotConnectedMessage(string error, bool change_view = false)
    {
        base.ShowNotConnectedMessage(error, change_view);
        CloseLoadingVC();
    }
    protected override void ShowNetworkErrorMessage(string error)
    {
        base.ShowNetworkErrorMessage(error);
        CloseLoadingVC();
    }
    /// <summary>
    /// Creates the loading view only when none exists; while one is open, a call does nothing and
    /// its show_background_img is ignored.
    /// </summary>
    void LoadLoadingVC(bool show_background_img = false)
    {
        if (loading_vc == null){
            Object prefab = Resources.Load("Subview/Misc/LoadingVC");
            loading_vc = Instantiate(prefab) as GameObject;

            LoadingVC vc = loading_vc.GetComponent<LoadingVC>();
            vc.Init(show_background_img);
        }
    }
    /// <summary>
    /// Does nothing when no view is open, and clears the field so the next LoadLoadingVC creates a
    /// new view.
    /// </summary>
    void CloseLoadingVC()
    {
        if (loading_vc != null)
        {
            Destroy(loading_vc);
            loading_vc = null;
        }
    }
    #endregion
}
