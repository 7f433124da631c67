using System.IO;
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
        DOTween.KillAll();
        UnityEngine.Debug.Verbose = false;
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "ShipTycoonTests", Path.GetRandomFileName());
        Scenes.Install();
        Player.Start();
    }

    // Runs frames until the scene is active, at most the given simulated seconds.
    public static void RunUntilScene(string scene, float seconds = 10f)
    {
        for (float t = 0; t < seconds && SceneManager.GetActiveScene().name != scene; t += Player.FrameStep) Player.Frame();
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
    }
}
