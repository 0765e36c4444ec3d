using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// a run of the game as the start builds it, played through the console's commands
public sealed class Session
{
    private ConsolePlayer player;

    // a new run of the program; saves go to a fresh folder unless one is given
    public Session(int seed = 7, string saves = null)
    {
        // Console.Out, Random, PlayerPrefs and persistentDataPath are process-wide, which is why
        // parallel test runs are disabled.
        PlayerPrefs.DeleteAll();
        // A fixed seed (7 by default) makes the random draws repeat from run to run.
        UnityEngine.Random.InitState(seed);
        // A unique folder keeps saves from one test from showing up in another.
        Application.persistentDataPath = saves ?? Path.Combine(Path.GetTempPath(), "celestia-tests-" + Guid.NewGuid().ToString("N"));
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
        // Everything printed during the action is captured here and returned to the caller.
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            // Restored even when the action throws, so later output is not lost.
            Console.SetOut(previous);
        }
        // Any printed "Exception" fails the test, with the whole output as the message.
        Assert.False(output.ToString().Contains("Exception"), output.ToString());
        return output.ToString();
    }

    /// <summary>
    /// Relies on the console printing "No active object" for a missing or inactive path.
    /// </summary>
    public bool Visible(string path) => !Do("show " + path).Contains("No active object");

    // ends the turn and plays it out, answering what the game asks on the way; returns what it printed
    public string EndTurn(bool accept = false) => Do("click Canvas/EndTurnButton") + PlayOut(accept);

    // runs frames until the player's turn (or what stop looks for) shows, answering popups and battles
    public string PlayOut(bool accept = false, Func<string, bool> stop = null)
    {
        StringBuilder seen = new StringBuilder();
        // Stops after 2000 frames so a turn that never returns fails instead of hanging.
        for (int i = 0; i < 2000; i++)
        {
            string screen = Do("show Canvas");
            seen.Append(screen);
            if (stop != null ? stop(screen) : screen.Contains("Canvas/EndTurnButton: "))
            {
                return seen.ToString();
            }
            string answer = "wait";
            // The first button present wins. Refuse is tried before Accept unless accept is set;
            // Accept is the fallback when only Accept is shown.
            foreach (string button in new[] { accept ? "ProposalPopup/AcceptButton" : "ProposalPopup/RefuseButton", "ProposalPopup/AcceptButton",
                "OfficerGainedPopup/ConfirmButton", "Prebattle/ConfirmPrebattleButton", "BattleReport/ConfirmReportButton" })
            {
                if (answer == "wait" && screen.Contains("Canvas/" + button + ": "))
                {
                    answer = "click Canvas/" + button;
                }
            }
            // When nothing needs an answer, "wait" lets a frame run.
            seen.Append(Do(answer));
        }
        throw new Exception("the turn did not end");
    }

    public static T Find<T>(string tag) where T : Component => GameObject.FindWithTag(tag).GetComponent<T>();

    // raises a unit of the given size at Celestia's capital, officers by Autoform; returns it
    public Unit RaiseAtCapital(int size)
    {
        Do("click Node3/City", "click Canvas/LeftBar/City/RaiseButton", "click Canvas/CenterWindow/RaiseTroopsWindow/Autoform",
            "set Canvas/CenterWindow/RaiseTroopsWindow/Slider " + size, "click Canvas/CenterWindow/RaiseTroopsWindow/RaiseTheUnitButton");
        // The newly raised unit is the last id in the player's unit list.
        return Game.unitHandler.GetUnit(Game.players[3].units[Game.players[3].units.Count - 1]);
    }

    // both factions hold the same ceasefire (999: an alliance), as a signed treaty leaves them
    public static void Ceasefire(int faction, int other, int turns)
    {
        // Both directions are set, because each faction keeps its own entry.
        Game.diplomacyHandler.ceasefireDict[faction][other] = turns;
        Game.diplomacyHandler.ceasefireDict[other][faction] = turns;
    }

    /// <summary>
    /// Looked up on every use, so after a load or in a new Session it returns the current handler.
    /// </summary>
    public static GameHandler Game => Find<GameHandler>("GameHandler");

    public static Session LeaderGame(string leader = "Celestia")
    {
        Session session = new Session();
        // The leader is chosen by the name of their button on the panel.
        session.Do("click Canvas/MainMenuButtons/NewGameButton", "click Canvas/EquestriaPanel/" + leader);
        return session;
    }
}
