using System;
using System.IO;
using UnityEngine;
using UnityStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// a run of the game as the start builds it, played through the console's commands
public sealed class Session
{
    private ConsolePlayer player;

    public Session(int seed = 7)
    {
        PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState(seed);
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "celestia-tests-" + Guid.NewGuid().ToString("N"));
        SceneBuilder.RegisterScenes();
        Do(() => player = new ConsolePlayer("MainMenu"));
    }

    public bool Running => player.Running;

    // runs the commands and returns what the console printed
    public string Do(params string[] commands) => Do(() =>
    {
        foreach (string command in commands)
        {
            player.Execute(command);
        }
    });

    private static string Do(Action action)
    {
        TextWriter previous = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(previous);
        }
        Assert.DoesNotContain("Exception", output.ToString());
        return output.ToString();
    }

    public static T Find<T>(string tag) where T : Component => GameObject.FindWithTag(tag).GetComponent<T>();

    public static GameHandler Game => Find<GameHandler>("GameHandler");

    public static Session LeaderGame(string leader = "Celestia")
    {
        Session session = new Session();
        session.Do("click Canvas/MainMenuButtons/NewGameButton", "click Canvas/EquestriaPanel/" + leader);
        return session;
    }
}
