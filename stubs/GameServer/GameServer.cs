using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using ServerState;

// Stand-in of the game's server: answers POST /ShipTycoon/<endpoint>.php (also in the absolute form a
// proxy receives). The form field `weltarel` carries the body as base64url of its UTF-8 text (the TGlib
// stand-in's encoding); body and reply fields are joined with "` ". One entry per endpoint in `endpoints`.
public static partial class GameServer
{
    public static void Main(string[] args)
    {
        string url = "http://127.0.0.1:8284";
        ServerSettings settings = new ServerSettings();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--urls") url = args[i + 1];
            else if (args[i] == "--version") settings.Version = args[i + 1];
            else if (args[i] == "--channel-minutes") settings.ChannelMinutes = int.Parse(args[i + 1]);
        }
        WebApplication app = Start(url, settings);
        Console.WriteLine("Game server stand-in listening on " + string.Join(", ", app.Urls));
        app.WaitForShutdown();
    }

    // Starts the server (url like http://127.0.0.1:0 picks a free port: read app.Urls) and returns it.
    public static WebApplication Start(string url, ServerSettings settings)
    {
        World world = new World(settings);
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls(url);
        builder.Services.AddSingleton(world);
        WebApplication app = builder.Build();
        app.Run(context => Serve(context, world));
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }

    public static World WorldOf(WebApplication app) { return app.Services.GetRequiredService<World>(); }

    static async Task Serve(HttpContext context, World world)
    {
        const string root = "/ShipTycoon/";
        string path = context.Request.Path.Value ?? "";
        string reply = null;
        if (HttpMethods.IsPost(context.Request.Method) && path.StartsWith(root) && path.EndsWith(".php"))
        {
            string form = await new StreamReader(context.Request.Body, Encoding.UTF8).ReadToEndAsync();
            string body = Decode(QueryHelpers.ParseQuery(form).TryGetValue("weltarel", out var v) ? v.ToString() : "");
            lock (world) reply = Answer(world, path.Substring(root.Length), body.Split("` "));
        }
        if (reply == null) { context.Response.StatusCode = 404; return; }
        context.Response.ContentType = "text/plain; charset=utf-8";
        await context.Response.WriteAsync(reply);
    }

    // base64url (RFC 4648 §5, no padding) of UTF-8 text, back to the text.
    public static string Decode(string s)
    {
        s = s.Replace('-', '+').Replace('_', '/');
        return Encoding.UTF8.GetString(Convert.FromBase64String(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '=')));
    }

    // One entry per endpoint: (world, the caller's company or null before a login, body fields) -> reply.
    static readonly Dictionary<string, Func<World, Company, string[], string>> endpoints = new()
    {
        ["login/check_version.php"] = (w, c, f) => J(w.Settings.Version, w.Settings.MaintenanceTime),
        ["login/check_account.php"] = CheckAccount,
        ["account/copy_social_account.php"] = CopySocialAccount,
        ["account/register_social.php"] = RegisterSocial,
        ["login/register_nickname.php"] = RegisterNickname,
        ["login/check_login_1.php"] = CheckLogin,
        ["login/update_user_data_2.php"] = UpdateUserData,
        ["login/load_user_data1_6.php"] = LoadUserData1,
        ["login/load_user_data2_3.php"] = LoadUserData2,
        ["login/load_user_data3_8.php"] = LoadUserData3,
        ["login/load_user_data4_2.php"] = LoadUserData4,
        ["login/load_user_data5_4.php"] = LoadUserData5,
        // a new company's setup, after the nickname (LoginEndpoints.cs)
        ["login/select_play_mode.php"] = SelectPlayMode,
        ["login/register_company_name.php"] = RegisterCompanyName,
        ["login/load_port_user_num.php"] = LoadPortUserNum,
        ["login/register_headquarter.php"] = RegisterHeadquarter,
        // the main screen and the clock (MainEndpoints.cs)
        ["info/get_server_time.php"] = GetServerTime,
        ["company/update_play_time.php"] = UpdatePlayTime,
        ["company/update_tutorial_done.php"] = UpdateTutorialDone,
        ["company/update_company_data_1.php"] = UpdateCompanyData,
        ["message/check_message.php"] = CheckMessage,
        ["change_user_info/remove_userinfo_in_channel_1.php"] = RemoveUserinfoInChannel,
        ["ship/update_regular_operation.php"] = UpdateRegularOperation,
        ["company/get_license.php"] = GetLicense,

        // ships and voyages (ShipEndpoints.cs)
        ["ship/order_ship_1.php"] = ShipOrder,
        ["ship/deploy_new_ship.php"] = ShipDeploy,
        ["ship/update_next_port_stop.php"] = ShipNextPortStop,
        ["ship/change_speed_1.php"] = ShipChangeSpeed,
        ["ship/change_ship_name.php"] = ShipRename,
        ["ship/navigate_done_2.php"] = ShipNavigateDone,
        ["ship/maintain_done_1.php"] = ShipMaintainDone,
        ["ship/make_event.php"] = ShipMakeEvent,
        ["ship/trigger_event.php"] = ShipTriggerEvent,
        ["ship/navigate_start.php"] = ShipNavigateStart,
        ["ship/maintain_start.php"] = ShipMaintainStart,

        // port, long-term contracts and regular routes (PortEndpoints.cs)
        ["port/get_port_data_3.php"] = GetPortData,
        ["port/get_contract_bidding_result_1.php"] = GetContractBiddingResult,
        ["port/bid_long_term_contract.php"] = BidLongTermContract,
        ["port/delete_long_term_contract.php"] = DeleteLongTermContract,
        ["ship/start_regular_operation_2.php"] = StartRegularOperation,
        ["ship/change_regular_port_1.php"] = ChangeRegularPort,
        ["ship/cancel_regular_operation_1.php"] = CancelRegularOperation,
        ["ship/sell_ship.php"] = SellShip,

        // rank and alarms (InfoEndpoints.cs)
        ["info/get_rank_1.php"] = GetRank,
        ["info/delete_alarm.php"] = DeleteAlarm,
    };

    // Endpoints reached before a login; every other one ends its body with UserID, Passwd.
    static readonly HashSet<string> open = new HashSet<string> { "login/check_version.php", "login/check_account.php",
        "login/check_login_1.php", "login/register_nickname.php", "account/copy_social_account.php" };

    static string Answer(World w, string endpoint, string[] f)
    {
        if (!endpoints.TryGetValue(endpoint, out var answer)) return null;
        Company c = null;
        if (!open.Contains(endpoint))
        {
            c = f.Length >= 2 ? w.Find(f[f.Length - 2], f[f.Length - 1]) : null;
            if (c == null) return "userinfo_mismatch";
        }
        string reply = answer(w, c, f);
        if (c != null) c.Seen = w.Settings.Clock();
        return reply;
    }

    // Reply fields joined with "` "; arrays (and arrays of records' fields) are spread in order.
    static string J(params object[] fields)
    {
        List<string> list = new List<string>();
        Spread(list, fields);
        return string.Join("` ", list);
    }

    static void Spread(List<string> list, object value)
    {
        if (value is IEnumerable e && !(value is string)) foreach (object x in e) Spread(list, x);
        else list.Add(Convert.ToString(value, CultureInfo.InvariantCulture));
    }
}

public class ServerSettings
{
    public string Version = "1.2.0";          // above "1.2.0": the client's update prompt; "0.0.0": maintenance
    public long MaintenanceTime;              // yyyyMMddHHmmss of the next maintenance, 0 = none
    public double SecondsPerGameDay = 3600;   // real seconds away that make one skipped game day
    public int ChannelMinutes = 30 * 24 * 60; // real minutes from the start to the channel's end, 0 = no end
    public string SeedFile = Path.Combine(AppContext.BaseDirectory, "seed.txt");
    public string PortFile = Path.Combine(AppContext.BaseDirectory, "port.txt"); // the client's Data/port.txt
    public Func<DateTime> Clock = () => DateTime.Now;
    public bool Tutorial;                     // new companies get the tutorial (else theirs is done)
}
