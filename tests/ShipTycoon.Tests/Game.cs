using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using DG.Tweening;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the host does, on a fresh engine state and a data folder of its own, with the game
// server stand-in in this process on a free loopback port; all of the game's HTTP goes to it.
public static class Game
{
    public static WebApplication Server;
    public static ServerSettings Settings;
    // The device's locale, from the next start on.
    public static CultureInfo Culture = CultureInfo.InvariantCulture;

    public static void Start(ServerSettings settings = null)
    {
        Server?.StopAsync().Wait();
        Settings = settings ?? new ServerSettings();
        Server = GameServer.Start("http://127.0.0.1:0", Settings);
        HttpClient.DefaultProxy = new WebProxy(Server.Urls.First());
        NewDevice();
    }

    // The app started on another device (a data folder of its own), on the same server.
    public static void NewDevice()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "ShipTycoonTests", Path.GetRandomFileName());
        Restart();
    }

    // The app started again on the same device and server.
    public static void Restart()
    {
        Player.Reset();
        ResetStatics(typeof(CompanyLogoVC).Assembly);
        DOTween.KillAll();
        UnityEngine.Debug.Verbose = false;
        CultureInfo.CurrentCulture = Culture;
        Social.LocalUserId = null;
        Scenes.Install();
        Player.Start();
    }

    public static ServerState.World World { get { return GameServer.WorldOf(Server); } }

    // A fresh start of the app: every static field of the game back to its first value.
    static Dictionary<FieldInfo, object> first_values;
    static void ResetStatics(Assembly assembly)
    {
        if (first_values == null)
        {
            first_values = new Dictionary<FieldInfo, object>();
            foreach (Type type in assembly.GetTypes())
                if (!type.IsGenericTypeDefinition)
                    foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsLiteral && !f.IsInitOnly) first_values[f] = f.GetValue(null);
        }
        foreach (KeyValuePair<FieldInfo, object> pair in first_values) pair.Key.SetValue(null, pair.Value);
    }

    // Runs frames until the condition holds, at most the given simulated seconds. A request on its way
    // to the server is waited for in real time, so that the game's no-answer timeout keeps its meaning.
    public static void RunUntil(Func<bool> condition, float seconds = 30f)
    {
        for (float t = 0; t < seconds && !condition(); t += Player.FrameStep)
        {
            for (int wait = 0; WWW.Unanswered > 0 && wait < 10000; wait++) Thread.Sleep(1);
            Player.Frame();
            Thread.Sleep(1);
        }
        Assert.True(condition(), "not reached in " + seconds + " s; " + string.Join(" ", Player.Roots().Select(r => r.name)) + " " + string.Join("\n", Player.Errors));
    }

    public static void RunUntilScene(string scene, float seconds = 30f)
    {
        RunUntil(() => SceneManager.GetActiveScene().name == scene, seconds);
    }

    // The newest live component of a type, as the host's `call` finds it.
    public static T View<T>() where T : MonoBehaviour
    {
        return Player.Roots().SelectMany(r => r.GetComponentsInChildren<T>()).LastOrDefault();
    }

    // Waits for a message box and answers its text.
    public static string Message()
    {
        RunUntil(() => View<MessageVC>() != null);
        return View<MessageVC>().textMessage.text;
    }

    // Title up to the open nickname view of a new player, then registers that nickname and sets up its
    // company of that name, unless a new message box comes first.
    public static void Register(string nickname)
    {
        RunUntil(() => View<RegisterNicknameVC>() != null);
        MessageVC closed = View<MessageVC>();
        View<RegisterNicknameVC>().textNickname.text = nickname;
        View<RegisterNicknameVC>().OnConfirm();
        RunUntil(() => View<SelectPlayModeVC>() != null || View<MessageVC>() != null && View<MessageVC>() != closed);
        if (View<SelectPlayModeVC>() != null) SetUp(nickname);
    }

    // A new account's steps as their views open: play mode 0, the company's name, headquarters at Busan (0), the intro.
    public static void SetUp(string company_name)
    {
        RunUntil(() => View<SelectPlayModeVC>() != null);
        View<SelectPlayModeVC>().OnSelectPlayMode(0);
        RunUntil(() => View<CompanyProfile>() != null);
        View<CompanyProfile>().textCompanyName.text = company_name;
        View<CompanyProfile>().OnConfirm();
        RunUntil(() => View<WorldMapVC>()?.trPortContainer.childCount > 0);
        View<WorldMapVC>().OnTouchPort(0);
        View<WorldMapVC>().OnConfirm();
        RunUntil(() => View<IntroVC>() != null);
        View<IntroVC>().OnNext();
    }
}
