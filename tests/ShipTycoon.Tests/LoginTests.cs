/*
 * Drives the game's login and new-account setup end to end against the in-process game server.
 * Each test starts the game through Game, acts on the open views by calling their handlers
 * directly, and waits with Game.RunUntil or Player.RunFor before checking both sides. The server's
 * records are read and changed through Game.World. What the client loaded is read through g.gl,
 * the views and PlayerPrefs. To set up a case, tests change the server's records and then call
 * Game.Restart, which keeps the device's data folder, so the next login reads them. Game.NewDevice
 * gives a fresh folder on the same server.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ServerState;
using ServerShip = ServerState.Ship;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// J2-J5: the version check, a new player, a login with the saved ID and the social account link; J25: a new company's setup.
public class LoginTests
{
    /// <summary>
    /// Single throws unless exactly one server company has this user ID, so a test fails here if
    /// registration made none or several.
    /// </summary>
    static Company Company(string user_id) { return Game.World.Companies.Single(c => c.UserID == user_id); }

    [Fact]
    public void NewerServerVersionAsksForAnUpdateAndOkOpensTheStore()
    {
        // Cleared before the start so that the wait below counts only the URLs this run opens.
        Application.OpenedURLs.Clear();
        // The server publishes 1.3.0, newer than the game's own, so the first message names that
        // version.
        Game.Start(new ServerSettings { Version = "1.3.0" });
        Assert.Contains("1.3.0", Game.Message());
        Game.View<MessageVC>().OnOk();
        Game.RunUntil(() => Application.OpenedURLs.Count > 0);
        // OK leaves for the store, and the login does not go on to the nickname view.
        Assert.Null(Game.View<RegisterNicknameVC>());
    }

    [Theory]
    [InlineData("0.0.0")]
    [InlineData("1.2")]
    public void MaintenanceOrAMalformedVersionStopsAtMessage11(string version)
    {
        // Both versions end at the same maintenance message.
        Game.Start(new ServerSettings { Version = version });
        Assert.Contains("maintenance", Game.Message());
        // A further simulated second shows the login goes no further and no company is created on
        // the server.
        Player.RunFor(1f);
        Assert.Null(Game.View<RegisterNicknameVC>());
        Assert.Empty(Game.World.Companies);
    }

    [Fact]
    public void NewPlayerRegistersANicknameAndStartsInGameMain()
    {
        Game.Start();
        // A nickname of two spaces is refused with a message before any company exists on the
        // server.
        Game.Register("  ");
        Assert.Contains("enter a name", Game.Message());
        Assert.Empty(Game.World.Companies);

        // The box is closed first. Register notes whichever box is open when it starts and waits
        // for a different one, so a box left open could not pass for a new answer.
        Game.View<MessageVC>().OnOk();
        Game.Register("Blue Whale Lines");
        Game.RunUntilScene("GameMain");
        // The ID saved on the device must name a server company with the registered name, and the
        // saved password must be that company's.
        Company company = Company(PlayerPrefs.GetString("CHECK_USER_ID"));
        Assert.Equal("Blue Whale Lines", company.CompanyName);
        Assert.Equal(company.Passwd, PlayerPrefs.GetString("CHECK_USER_PW"));
        // g.gl's user and the money view fill in after the scene opens, so both are waited for
        // before the cash is compared. The view shows it with a dollar sign through
        // Currency.currency.
        Game.RunUntil(() => g.gl.User.company_name == "Blue Whale Lines" && g.money_vc != null);
        Assert.Equal(company.Cash, g.gl.User.company_cash);
        Assert.Equal("$" + Currency.currency(company.Cash), g.money_vc.textCash.text);
    }

    // On a device whose locale writes a decimal comma, the port file's coordinates and the server's route
    // points still read as written (a point is a group separator there: 32.8 would read as 328).
    [Fact]
    public void ADeviceWritingADecimalCommaReadsThePortFileAndTheRoutesAsWritten()
    {
        // Game.Restart sets CurrentCulture from Game.Culture, so this applies from the start
        // below. The finally puts back the invariant culture, so later tests start as usual even
        // if this one fails.
        Game.Culture = new CultureInfo("de-DE");
        try
        {
            Game.Start();
            Game.Register("Komma Lines");
            // Up to 120 simulated seconds instead of the default 30.
            Game.RunUntil(() => g.game_main_vc != null, 120f);
        }
        finally { Game.Culture = CultureInfo.InvariantCulture; }
        Assert.Equal(new Vector3(96.0f, 0, 32.8f), g.gl.PortInfo[0].position);
        Assert.Equal(new Vector2(94.2f, 35.0f), g.gl.RoutePoints[0, 1][1]);
        Assert.Equal(Game.World.Distance[0, 1], g.gl.RouteDistance[0, 1]);
    }

    [Fact]
    public void SavedIdLoginCatchesUpSkippedDaysThenShowsTheBonusPopups()
    {
        // Clock captures the variable now, so moving it forward moves the server's day without
        // waiting.
        DateTime now = DateTime.Now;
        Game.Start(new ServerSettings { Clock = () => now });
        Game.Register("Harbour Line");
        Game.RunUntil(() => Game.View<CreditBonusVC>() != null);
        string user_id = g.gl.UserID;
        // Read at the first start, to compare with the reverse route after the restart.
        float distance = g.gl.RouteDistance[3, 40];
        Assert.True(distance > 0);

        now = now.AddDays(2);
        Game.Restart();
        // After two days on the server clock, the restart first shows a message containing 48.0.
        // By then the client's time and the money view's date have come from the server.
        Assert.Contains("48.0", Game.Message());
        Assert.Equal(user_id, g.gl.UserID);
        Assert.Equal(2020021800, g.gl.CurrentTime);
        Assert.Equal("2020.02.18", g.money_vc.textDate.text);
        // The distance is the same both ways: 40 to 3 equals the 3 to 40 read before.
        Assert.Equal(distance, g.gl.RouteDistance[40, 3]);

        // The bonus popups wait behind the catch-up message: the credit bonus opens after OK, and
        // the daily bonus after the credit bonus closes.
        Game.View<MessageVC>().OnOk();
        Game.RunUntil(() => Game.View<CreditBonusVC>() != null);
        Game.View<CreditBonusVC>().OnClose();
        Game.RunUntil(() => Game.View<DailyBonusVC>() != null);
        Assert.Equal(Company(user_id).Credit, g.gl.User.credit);
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void BankruptCautionAndPlayTimeEndComeBeforeTheLoginBonus()
    {
        DateTime now = DateTime.Now;
        Game.Start(new ServerSettings { Clock = () => now });
        Game.Register("Red Tide");
        Game.RunUntil(() => Game.View<CreditBonusVC>() != null);
        Company company = Company(g.gl.UserID);
        // Negative cash and a company time at the world's play end are set on the server, so the
        // next login meets both conditions.
        company.Cash = -5;
        company.Time = Game.World.PlayEndTime;

        now = now.AddDays(1);
        Game.Restart();
        Assert.Contains("bankrupt", Game.Message());
        Game.View<MessageVC>().OnOk();
        // Waits until the newest box's text no longer says bankrupt, which covers a reused box as
        // well as a new one. The condition dereferences the box, so one must stay open meanwhile.
        Game.RunUntil(() => !Game.View<MessageVC>().textMessage.text.Contains("bankrupt"));
        Assert.Contains("play time", Game.Message());
        Game.View<MessageVC>().OnOk();
        Game.RunUntil(() => Game.View<CreditBonusVC>() != null);
    }

    [Fact]
    public void LoadFillsTheCompanysShipsContractsBidsAlarmsNoticesAndNews()
    {
        Game.Start();
        Game.Register("Full Hold");
        Game.RunUntilScene("GameMain");
        Company company = Company(g.gl.UserID);
        // The ship, contract, bid, alarm, port branch, notice and news item go straight into the
        // server's records. The restart's load must carry each into g.gl.
        ServerShip ship = new ServerShip { Idx = 4, Model = 2, Name = "Sea Lark", Value = 900, ArrivalTime = 2021010100 };
        // One cargo (item 35, weight 800, to port 12), which the client counts as one contract of
        // the ship.
        ship.CItem[0] = 35; ship.CWeight[0] = 800; ship.CTo[0] = 12;
        company.Ships.Add(ship);
        company.LongContracts.Add(new LongContract { Idx = 7, From = 1, To = 40, Item = 95, Status = 1, Period = 3, WeightYear = 12000, StartTime = 2019100100, CurrentPeriod = 1 });
        company.Bids.Add(new Bid { Idx = 3, From = 2, To = 41, Item = 64, BidEndTime = 20300101120000 });
        company.Alarms.Add(new Alarm { Idx = 11, Msg = 7, Arg0 = 4, Date = 20200101 });
        company.Ports.Add(new UserPort { Port = company.MainPort, Branch = 1 });
        // Cleared first so that Single below sees only this notice.
        Game.World.Notices.Clear();
        Game.World.Notices.Add(new Notice { Title = "Welcome", Msg = "Fair winds", Date = 20200101000000 });
        Game.World.News.Add(new News { Msg = 1, Arg1 = 40, Date = 20200101, Effect = 1 });

        Game.Restart();
        Game.RunUntilScene("GameMain");
        Assert.Equal(1, g.gl.User.ship_num);
        Assert.Equal("Sea Lark", g.gl.UserShip[0].name);
        Assert.Equal(1, g.gl.UserShip[0].contract_num);
        Assert.Equal(12, g.gl.UserShip[0].contract_port_to[0]);
        // The ship's server Idx 4 maps to its slot 0 in UserShip.
        Assert.Equal(0, g.gl.UserShipArrayIndex[4]);
        Assert.Equal(1, g.gl.UserLongContractNum);
        Assert.Equal(12000, g.gl.UserLongContract[0].weight_year);
        Assert.Equal(1, g.gl.ContractBidNum);
        Assert.Equal(64, g.gl.ContractBid[0].item);
        Assert.Contains(g.gl.Alarm, a => a.msg_index == 7 && a.arg[0] == 4);
        Assert.Equal("Fair winds", g.gl.Notice.Single().msg);
        Assert.Contains(g.gl.News, n => n.msg_index == 1 && n.arg[0] == 40);
        Assert.Equal(1, g.gl.UserPort[company.MainPort].branch);
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void EndedGameLoadsItsRewardAndOpensTheCompletion()
    {
        Game.Start();
        Game.Register("Last Port");
        Game.RunUntilScene("GameMain");
        Company company = Company(g.gl.UserID);
        // An ended game with a reward leads the restart to the completion view, found by its
        // instantiated name, and no credit bonus opens.
        company.GameEnd = true;
        company.GameEndRewardCredit = 70;

        Game.Restart();
        Game.RunUntil(() => GameObject.Find("GameCompleteVC(Clone)") != null);
        Assert.True(g.gl.IsGameEnd);
        Assert.Equal(70, g.gl.GameEndRewardCredit);
        Assert.Null(Game.View<CreditBonusVC>());
    }

    // A new player signed in as social_id registers, accepts the link, closes its "linked" box and sets up its company.
    static string RegisterLinkedTo(string social_id)
    {
        // The signed-in social account is set before Register, so the link offer comes after the
        // nickname.
        Social.LocalUserId = social_id;
        Game.Register(social_id + " Line");
        Assert.Contains("GooglePlay", Game.Message());
        Game.View<MessageVC>().OnOk();
        // ?. with == true keeps the wait false while no message box is open.
        Game.RunUntil(() => Game.View<MessageVC>()?.textMessage.text.Contains("linked") == true);
        Game.View<MessageVC>().OnOk();
        Game.SetUp(social_id + " Line");
        // The user ID the server recorded for this social account.
        return Game.World.Social[social_id];
    }

    [Fact]
    public void SocialSignInRegistersTheLinkOrRemembersARefusal()
    {
        Game.Start();
        string alice = RegisterLinkedTo("alice");
        Game.RunUntilScene("GameMain");
        // alice's linked account is the one now logged in.
        Assert.Equal(g.gl.UserID, alice);

        Game.Restart();
        // Set after Game.Restart, which puts LocalUserId back to null. bob is signed in on an
        // account that already exists, so the game offers the link, and Cancel refuses it.
        Social.LocalUserId = "bob";
        Assert.Contains("GooglePlay", Game.Message());
        Game.View<MessageVC>().OnCancel();
        Game.RunUntilScene("GameMain");
        // The refusal is kept on the device, and the server records no link for bob.
        Assert.Equal(1, PlayerPrefs.GetInt("SOCIAL_REJECTED"));
        Assert.False(Game.World.Social.ContainsKey("bob"));
    }

    [Fact]
    public void SocialAccountLinkedElsewhereIsCopiedAfterADoubleConfirm()
    {
        Game.Start();
        string alice = RegisterLinkedTo("alice");

        // A second device on the same server with a company of its own. Its restart then signs in
        // as alice, whose account is linked on the first device.
        Game.NewDevice();
        Game.Register("Second Device");
        Game.RunUntilScene("GameMain");
        Game.Restart();
        Social.LocalUserId = "alice";
        // The offer names alice's account. OK and the double confirm switch this device to that
        // account and save its ID.
        Assert.Contains(alice, Game.Message());
        Game.View<MessageVC>().OnOk();
        Game.RunUntil(() => Game.View<DoubleConfirmMessageVC>() != null);
        Game.View<DoubleConfirmMessageVC>().OnConfirm();
        Game.RunUntilScene("GameMain");
        Assert.Equal(alice, g.gl.UserID);
        Assert.Equal(alice, PlayerPrefs.GetString("CHECK_USER_ID"));
    }

    // J25: a new company's play mode, name, headquarters (with the users there) and intro, up to GameMain.
    [Fact]
    public void NewPlayerChoosesPlayModeNamesTheCompanyPicksHeadquartersAndReadsTheIntro()
    {
        Game.Start();
        Game.Register("Rival Line");
        Game.RunUntilScene("GameMain");
        // A first company exists, so the headquarters map has a user count to show. The new data
        // folder holds no saved ID, so the nickname view opens for a second player.
        Game.NewDevice();
        Game.RunUntil(() => Game.View<RegisterNicknameVC>() != null);
        Game.View<RegisterNicknameVC>().textNickname.text = "Blue Whale";
        Game.View<RegisterNicknameVC>().OnConfirm();
        Game.RunUntil(() => Game.View<SelectPlayModeVC>() != null);
        Game.View<SelectPlayModeVC>().OnSelectPlayMode(0);
        Game.RunUntil(() => Game.View<CompanyProfile>() != null);
        // A blank company name is refused. The server already holds the account at this point, but
        // with no company name yet.
        Game.View<CompanyProfile>().textCompanyName.text = " ";
        Game.View<CompanyProfile>().OnConfirm();
        Assert.Contains("enter a name", Game.Message());
        // The server's record is kept and read again after setup for MainPort.
        Company company = Company(g.gl.UserID);
        Assert.Null(company.CompanyName);

        Game.View<MessageVC>().OnOk();
        Game.View<CompanyProfile>().textCompanyName.text = "Blue Whale Lines";
        Game.View<CompanyProfile>().OnConfirm();
        Game.RunUntil(() => Game.View<WorldMapVC>()?.trPortContainer.childCount > 0);
        WorldMapVC map = Game.View<WorldMapVC>();
        map.OnTouchPort(0);
        // Port 0 shows 1 users, the first player's headquarters chosen in SetUp. Port 1 has none.
        Assert.Equal("1 users", map.textRouteDistance.text);
        map.OnTouchPort(1);
        Assert.Equal("0 users", map.textRouteDistance.text);
        // Confirm takes port 1, the last port touched, as headquarters.
        map.OnConfirm();
        Game.RunUntil(() => Game.View<IntroVC>() != null);
        Game.View<IntroVC>().OnNext();
        Game.RunUntil(() => g.game_main_vc != null && g.gl.User.company_name == "Blue Whale Lines");
        Assert.Equal(1, g.gl.User.main_port);
        Assert.Equal(1, company.MainPort);
        Assert.Empty(Player.Errors);
    }

    // check_login_1's forms as the account's stage gives them: each start resumes the setup at its step.
    [Fact]
    public void EachStartResumesTheSetUpAtTheStepTheLoginFormNames()
    {
        Game.Start();
        Game.RunUntil(() => Game.View<RegisterNicknameVC>() != null);
        Game.View<RegisterNicknameVC>().textNickname.text = "Slow Starter";
        Game.View<RegisterNicknameVC>().OnConfirm();
        Game.RunUntil(() => Game.View<SelectPlayModeVC>() != null);
        // The app restarts after the nickname and before any play mode is chosen. Each later
        // restart must reopen the setup at the step reached.
        Game.Restart();
        Game.RunUntil(() => Game.View<SelectPlayModeVC>() != null);
        // Play mode 1 this time, checked after the next restarts through g.gl.PlayMode.
        Game.View<SelectPlayModeVC>().OnSelectPlayMode(1);
        Game.RunUntilScene("CompanyProfile");

        Game.Restart();
        Game.RunUntilScene("CompanyProfile");
        Assert.Equal(1, g.gl.PlayMode);
        Game.View<CompanyProfile>().textCompanyName.text = "Slow Line";
        Game.View<CompanyProfile>().OnConfirm();
        Game.RunUntilScene("Headquarter");

        Game.Restart();
        Game.RunUntil(() => Game.View<WorldMapVC>()?.trPortContainer.childCount > 0);
        Assert.Equal(1, g.gl.PlayMode);
        Game.View<WorldMapVC>().OnTouchPort(2);
        // Under play mode 1, touching a port leaves the route-distance box hidden.
        Assert.False(Game.View<WorldMapVC>().rectTrRouteDistanceBg.gameObject.activeSelf);
        Game.View<WorldMapVC>().OnConfirm();
        Game.RunUntil(() => Game.View<IntroVC>() != null);
        Game.View<IntroVC>().OnNext();
        Game.RunUntilScene("GameMain");

        Game.Restart();
        Game.RunUntil(() => g.game_main_vc != null && g.gl.User.company_name == "Slow Line");
        // Port 2, touched before confirming, is still the headquarters after one more restart, and
        // the play mode is still 1.
        Assert.Equal(2, g.gl.User.main_port);
        Assert.Equal(1, g.gl.PlayMode);
    }

    [Fact]
    public void LoginReplyWithoutItsOkMarkerShowsTheNetworkErrorAndStartsNothing()
    {
        Game.Start();
        // A saved user ID makes the restart log in with it.
        PlayerPrefs.SetString("CHECK_USER_ID", "ABCDEFGHIJ");
        // Port 0 takes a free loopback port. The proxy set below then sends every request of the
        // game to this listener instead of the game server.
        TcpListener fake = new TcpListener(IPAddress.Loopback, 0);
        fake.Start();
        // The listener answers on a pool thread while the game's frames run on this one.
        Task.Run(() => Answer(fake, "0` server_busy"));
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)fake.LocalEndpoint).Port);
        Game.Restart();
        // The reply lacks the login's OK marker, so the message ends with the raw reply in
        // brackets.
        Assert.Equal("[0` server_busy]", Game.Message().Substring(Game.Message().IndexOf('[')));
        // Two more simulated seconds show the game stays on Title and opens no nickname view.
        Player.RunFor(2f);
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        Assert.Null(Game.View<RegisterNicknameVC>());
        // Stopping the listener makes the pending accept throw, which ends Answer's loop through
        // its catches.
        fake.Stop();
    }

    // A server that publishes the version and answers every other request with the same reply.
    static void Answer(TcpListener listener, string reply)
    {
        try
        {
            // Serves one connection at a time. Each client is disposed after its answer, matching
            // the Connection: close the answer sends.
            while (true)
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    // The head is read byte by byte up to the blank line, each byte taken as one
                    // character, which fits an ASCII head.
                    string head = "";
                    while (!head.EndsWith("\r\n\r\n")) head += (char)stream.ReadByte();
                    // The game posts a byte body, so the head carries Content-Length. The body is
                    // read and thrown away.
                    int length = int.Parse(head.Split("\r\n").First(l => l.StartsWith("Content-Length", StringComparison.OrdinalIgnoreCase)).Split(':')[1]);
                    for (int i = 0; i < length; i++) stream.ReadByte();
                    // A head that mentions check_version gets a fixed version answer, so the start
                    // gets past the check. Any other request gets reply.
                    byte[] body = Encoding.UTF8.GetBytes(head.Contains("check_version") ? "1.2.0` 0" : reply);
                    // The length is the UTF-8 body's byte count, which can exceed the reply's
                    // character count.
                    byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nConnection: close\r\nContent-Length: " + body.Length + "\r\n\r\n");
                    stream.Write(answer, 0, answer.Length);
                    stream.Write(body, 0, body.Length);
                }
        }
        catch (SocketException) { }
        catch (ObjectDisposedException) { }
    }
}
