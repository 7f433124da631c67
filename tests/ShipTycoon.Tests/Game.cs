using System;
using System.IO;
using System.Reflection;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the host does, on a fresh engine state and a data folder of its own.
public static class Game
{
    public static void Start()
    {
        Player.Reset();
        ResetStatics(typeof(CompanyLogoVC).Assembly);
        DOTween.KillAll();
        UnityEngine.Debug.Verbose = false;
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "ShipTycoonTests", Path.GetRandomFileName());
        Scenes.Install();
        Player.Start();
    }

    // A fresh start of the app: every static field of the game back to its initial value.
    static void ResetStatics(Assembly assembly)
    {
        foreach (Type type in assembly.GetTypes())
        {
            if (type.IsGenericTypeDefinition) continue;
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            type.TypeInitializer?.Invoke(null, null);
        }
    }

    // Runs frames until the scene is active, at most the given simulated seconds.
    public static void RunUntilScene(string scene, float seconds = 10f)
    {
        for (float t = 0; t < seconds && SceneManager.GetActiveScene().name != scene; t += Player.FrameStep) Player.Frame();
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
    }
}
