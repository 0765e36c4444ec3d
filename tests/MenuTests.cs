/*
 * Tests the pause menu, the main menu options, the action log, sound volumes and the background
 * map through Session commands, PlayerPrefs and the running flag. The pause menu opens and closes
 * with Escape, and its options change city name colours and store settings in PlayerPrefs. Options
 * chosen in the main menu carry into the next game. The log test queues 150 messages and checks
 * that only the newest stay, in their faction colours, and that the log button toggles it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    private static GameHandler Game => Session.Game;

    [Fact]
    public void ThePauseMenuOpensClosesAndLeads()
    {
        Session session = Session.LeaderGame();
        Assert.False(session.Visible("Canvas/PauseMenu"));
        // Escape opens the pause menu with its options panel closed, and a second Escape closes it
        // again.
        Assert.Contains("Buttons/ContinueButton", session.Do("key Escape", "show Canvas/PauseMenu"));
        Assert.False(session.Visible("Canvas/PauseMenu/Options"));
        session.Do("key Escape");
        Assert.False(session.Visible("Canvas/PauseMenu"));
        session.Do("key Escape", "click Canvas/PauseMenu/Buttons/ContinueButton");
        Assert.False(session.Visible("Canvas/PauseMenu"));

        string options = session.Do("key Escape", "click Canvas/PauseMenu/Buttons/OptionsButton", "show Canvas/PauseMenu/Options");
        Assert.Contains("HideCityNames: [toggle off]", options);
        Assert.Contains("SfxVolume: [slider 0.5/1]", options);
        Assert.Contains("VoiceVolume: [slider 0.5/1]", options);
        session.Do("click Canvas/PauseMenu/Options/HideCityNames");
        // Hiding city names sets node 5's name colour to #00000000; showing them restores #105B76,
        // which the log test below shows is faction 5's colour.
        Assert.Contains("Node5/City/Name: City 5 (#00000000)", session.Do("show Node5"));
        session.Do("click Canvas/PauseMenu/Options/HideCityNames");
        Assert.Contains("Node5/City/Name: City 5 (#105B76)", session.Do("show Node5"));
        session.Do("click Canvas/PauseMenu/Options/AutoGovernor");
        // Toggling the auto governor option stores 1 under the "AutoGovernor" key.
        Assert.Equal(1, PlayerPrefs.GetInt("AutoGovernor"));
        session.Do("click Canvas/PauseMenu/Options/ReturnButton");
        Assert.False(session.Visible("Canvas/PauseMenu/Options"));

        session.Do("click Canvas/PauseMenu/Buttons/MainMenuButton");
        Assert.Contains("MainMenuButtons/NewGameButton", session.Do("show Canvas"));
        // Returning to the main menu keeps the program running, unlike Exit in the next test.
        Assert.True(session.Running);
    }

    [Fact]
    public void ExitFromThePauseMenuEndsTheProgram()
    {
        Session session = Session.LeaderGame();
        session.Do("key Escape", "click Canvas/PauseMenu/Buttons/ExitButton");
        Assert.False(session.Running);
    }

    [Fact]
    public void MainMenuOptionsShapeTheNextGame()
    {
        Session session = new Session();
        string options = session.Do("click Canvas/MainMenuButtons/OptionsButton", "show Canvas/OptionsPanel");
        Assert.Contains("BanEqg: [toggle off]", options);
        // Each toggle starts off, so one click turns hiding city names and both bans on.
        session.Do("click Canvas/OptionsPanel/HideCityNames", "click Canvas/OptionsPanel/BanEqg", "click Canvas/OptionsPanel/BanOc",
            "click Canvas/OptionsPanel/ReturnButton");
        Assert.False(session.Visible("Canvas/OptionsPanel"));
        session.Do("click Canvas/MainMenuButtons/NewGameButton", "click Canvas/EquestriaPanel/Luna");

        // With both bans on, officers 20 and 21 are absent from the new game while officer 3 is
        // present, and the hidden city names carry over into the pause options.
        Assert.Null(Game.officerHandler.GetOfficerById(20));
        Assert.Null(Game.officerHandler.GetOfficerById(21));
        Assert.NotNull(Game.officerHandler.GetOfficerById(3));
        Assert.Contains("Node0/City/Name: Canterlot (#00000000)", session.Do("show Node0"));
        Assert.Contains("HideCityNames: [toggle on]", session.Do("key Escape", "click Canvas/PauseMenu/Buttons/OptionsButton", "show Canvas/PauseMenu/Options"));
    }

    [Fact]
    public void TheLogKeepsTheLastHundredInOrderAndHides()
    {
        Session session = Session.LeaderGame();
        for (int i = 0; i < 150; i++)
        {
            // Message i is coloured by player i % 13, so message 148 gets player 5's colour and
            // message 149 gets player 6's.
            Game.uiHandler.LogMessage("message " + i, Game.players[i % 13].GetPlayerColor());
        }
        session.Do("wait");
        string[] log = session.Do("show Canvas/ActionLog").Split('\n').Where(line => line.Contains("message")).ToArray();
        // Of 150 messages, only the last 99 or 100 stay, with the newest at the bottom.
        Assert.InRange(log.Length, 99, 100);
        Assert.EndsWith("message 149 (#8B7994)", log.Last());
        Assert.Contains("message 148 (#105B76)", log[log.Length - 2]);

        // The log button alternates: the first click hides the log and sets its label to "v", and
        // the next click shows it again.
        session.Do("click Canvas/ActionLogButton");
        Assert.False(session.Visible("Canvas/ActionLog"));
        Assert.Contains("ActionLogButton/Label: v", session.Do("show Canvas/ActionLogButton"));
        session.Do("click Canvas/ActionLogButton");
        Assert.True(session.Visible("Canvas/ActionLog"));
        session.Do("click Canvas/ActionLogButton");
        Assert.False(session.Visible("Canvas/ActionLog"));
    }

    [Fact]
    public void SoundsAndVoicesPlayAtTheSetVolume()
    {
        Session session = Session.LeaderGame();
        // Sounds start at a volume of 0.5.
        Assert.Contains("[sound] Sounds/nodeselected (volume 0.5)", session.Do("click Node3/City"));
        string raised = session.Do("click Canvas/LeftBar/City/RaiseButton", "click Canvas/CenterWindow/RaiseTroopsWindow/Flank1/Button",
            "click Canvas/CenterWindow/OfficerSelect/OfficerList/3/Button", "click Canvas/CenterWindow/RaiseTroopsWindow/RaiseTheUnitButton");
        Assert.Contains("[sound] Voices/56/idle/silence", raised);
        // Moving the effects slider plays a click at the new volume of 0.25 and stores it under
        // "sfxVolume"; later sounds, such as the end turn sound, use that volume.
        string sfx = session.Do("key Escape", "click Canvas/PauseMenu/Buttons/OptionsButton", "set Canvas/PauseMenu/Options/SfxVolume 0.25");
        Assert.Contains("[sound] Sounds/click (volume 0.25)", sfx);
        Assert.Equal(0.25f, PlayerPrefs.GetFloat("sfxVolume"));
        // Moving the voice slider plays a voice sample at the new volume.
        Assert.Contains("[sound] Voices/1/idle/silence (volume 0.8)", session.Do("set Canvas/PauseMenu/Options/VoiceVolume 0.8"));
        Assert.Contains("[sound] Sounds/endturn (volume 0.25)", session.Do("key Escape", "click Canvas/EndTurnButton"));
    }

    [Fact]
    public void TheBackgroundMapShowsOnEquestriaAndToggles()
    {
        Session session = Session.LeaderGame();
        // The background map is active in the leader game on Equestria, flips with its top bar
        // button, and is not shown on a random China game.
        Assert.True(Game.backgroundMap.gameObject.activeSelf);
        session.Do("click Canvas/TopBar/BackgroundMapButton");
        Assert.False(session.Visible("BackgroundMap"));
        session.Do("click Canvas/TopBar/BackgroundMapButton");
        Assert.True(session.Visible("BackgroundMap"));

        Session china = new Session();
        china.Do("click Canvas/MainMenuButtons/NewGameButton", "click Canvas/MapSelectPanel/ChinaButton", "click Canvas/RandomPanel/PlayRandomButton");
        Assert.False(china.Visible("BackgroundMap"));
    }
}
