/*
 * Plays whole games through console commands and checks raising, moving and disbanding units, turn
 * passing, battles, fortifications, observer mode and auto governors, both by the text the screen
 * prints and by the game state read through the static Session.Game. Each test builds its own
 * Session, either directly or through a helper. Most tests start from a game led by Celestia.
 * RaisedUnit raises a unit at the capital, and BattleAtNovosCity builds on it and plays on to a
 * pre-battle view, which DefenderCasualties then confirms and reads.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ArmyTests
{
    /// <summary>
    /// Path prefix of the raise-troops window; commands append a child such as Slider, Autoform or
    /// a flank's name to it.
    /// </summary>
    private const string Raise = "Canvas/CenterWindow/RaiseTroopsWindow/";

    /// <summary>
    /// The size defaults to 1200, and the session is returned so a test can go on from the raised
    /// unit.
    /// </summary>
    private static Session RaisedUnit(int size = 1200)
    {
        Session session = Session.LeaderGame("Celestia");
        session.RaiseAtCapital(size);
        return session;
    }

    /// <summary>
    /// Single() throws unless player 3, whose units the Celestia tests check, owns exactly one
    /// unit; the stored id is turned into a Unit by the unit handler.
    /// </summary>
    private static Unit PlayerUnit() => Session.Game.unitHandler.GetUnit(Session.Game.players[3].units.Single());

    [Fact]
    public void RaisingTroopsFormsANamedUnitFromTheGarrison()
    {
        Session session = Session.LeaderGame("Celestia");
        // The window names the city clicked first, and the slider both starts at and tops out at
        // 1800, the same garrison that the zero-slider test finds left untouched.
        string window = session.Do("click Node3/City", "click Canvas/LeftBar/City/RaiseButton", "show Canvas/CenterWindow/RaiseTroopsWindow");
        Assert.Contains("HeaderText: Raising troops at City 3", window);
        Assert.Contains("Slider: [slider 1800/1800]", window);
        string list = session.Do("click " + Raise + "Flank2/Button", "click Canvas/CenterWindow/OfficerSelectButtons/SortPOW", "show Canvas/CenterWindow/OfficerSelect");
        Assert.True(list.IndexOf("Flash Sentry") < list.IndexOf("Twilight Sparkle"));
        // After the POW sort, index 1 of the officer list is expected to be Flash Sentry, which
        // the next show confirms along with a loyalty of 80.
        session.Do("click Canvas/CenterWindow/OfficerSelect/OfficerList/1/Button");
        string picked = session.Do("show " + Raise + "Flank2");
        Assert.Contains("Flank2/OfficerName: Flash Sentry", picked);
        Assert.Contains("Flank2/LOYValue: 80", picked);
        // Autoform replaces the hand-picked officer, so Flank2 then holds Starlight Glimmer rather
        // than Flash Sentry; the slider is lowered to 1200 to set the unit size.
        string formed = session.Do("click " + Raise + "Autoform", "set " + Raise + "Slider 1200", "show Canvas/CenterWindow/RaiseTroopsWindow");
        Assert.Contains("Center/OfficerName: Celestia", formed);
        Assert.Contains("Flank1/OfficerName: Twilight Sparkle", formed);
        Assert.Contains("Flank2/OfficerName: Starlight Glimmer", formed);
        Assert.Contains("UnitSize: 1200", formed);

        // Raising 1200 of the 1800 garrison leaves 1800 - 1200 = 600 in the city, and the new unit
        // is listed on the map as Unit(Clone) with its size.
        string raised = session.Do("click " + Raise + "RaiseTheUnitButton", "show Canvas/SelectedObjectPanel");
        Assert.Contains("UnitName: Celestia's unit", raised);
        Assert.Contains("AttackValue: 129", raised);
        Assert.Contains("SizeValue: 1200", raised);
        Assert.Contains("Actions: 2/2", raised);
        Assert.Contains("Unit(Clone)/Size: 1200", session.Do("show"));
        // The garrison is read through dictionary key 3, the node whose city was clicked to raise
        // the unit.
        Node city = Session.Game.GetNodeDict()[3].GetComponent<Node>();
        Assert.Equal(600, city.GetGarrison());
        Assert.Contains(PlayerUnit().GetId(), city.GetUnits());
    }

    [Fact]
    public void ASliderAtZeroOrTheCloseButtonLeavesNoUnit()
    {
        Session session = Session.LeaderGame("Celestia");
        // With the slider at 0 the raise button forms nothing, and the second opening autoforms
        // officers and then closes; the asserts check that neither path leaves a unit, moves
        // troops or leaves an officer commanding.
        session.Do("click Node3/City", "click Canvas/LeftBar/City/RaiseButton", "set " + Raise + "Slider 0", "click " + Raise + "RaiseTheUnitButton");
        session.Do("click Canvas/LeftBar/City/RaiseButton", "click " + Raise + "Autoform", "click " + Raise + "CloseButton");

        Assert.Empty(Session.Game.players[3].units);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Unit"));
        Assert.Equal(1800, Session.Game.GetNodeDict()[3].GetComponent<Node>().GetGarrison());
        Assert.All(Session.Game.players[3].GetOfficers(), officer => Assert.False(officer.isCommanding));
    }

    [Fact]
    public void AUnitIsSelectedFromTheMapOrTheListAndMovedOrDisbanded()
    {
        Session session = RaisedUnit();
        session.Do("click Canvas/SelectedObjectPanel/CloseButton");
        string selected = session.Do("click Canvas/LeftBar/UnitsList/FriendListing(Clone)/Button", "show Canvas/SelectedObjectPanel");
        Assert.Contains("UnitOwner: Celestia", selected);
        Assert.Contains("Origin: City 3", selected);
        Assert.Contains("Target: No target", selected);
        // Move mode followed by a click on City 1 sets the target; the route passes City 2 first,
        // so Next shows City 2 while Target shows City 1.
        string moved = session.Do("click Canvas/SelectedObjectPanel/UnitDetails/ButtonMove", "click Node1/City", "show Canvas/SelectedObjectPanel");
        Assert.Contains("Voices/6/set_target", moved);
        Assert.Contains("Next: City 2", moved);
        Assert.Contains("Target: City 1", moved);
        // Clicking the unit's sprite on the map selects it, and the printed output shows this as
        // the unitselected sound.
        Assert.Contains("[sound] Sounds/unitselected", session.Do("click Unit(Clone)/UnitSprite"));

        // Disbanding at home returns all 1200 troops, so the garrison goes back to 1800.
        string disbanded = session.Do("click Canvas/SelectedObjectPanel/UnitDetails/ButtonDisband");
        Assert.Contains("Voices/6/disband_friendly", disbanded);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Unit"));
        Assert.Equal(1800, Session.Game.GetNodeDict()[3].GetComponent<Node>().GetGarrison());
    }

    [Fact]
    public void ADisbandOnForeignGroundSendsHalfTheTroopsHome()
    {
        RaisedUnit(1000);
        Unit unit = PlayerUnit();
        Node home = unit.GetOriginNode();
        // The unit is taken off its node and placed on node 2 by hand, so Disband finds it away
        // from its origin without any move being played.
        unit.GetCurrentNode().RemoveUnit(unit);
        unit.SetCurrentNode(Session.Game.GetNodeDict()[2].GetComponent<Node>());

        unit.Disband();

        // Worked numbers: 1800 - 1000 raised leaves 800 at home, and half of the 1000 comes back,
        // giving 1300.
        Assert.Equal(800 + 500, home.GetGarrison());
    }

    [Fact]
    public void TwentyTurnsPassOnThePremadeMap()
    {
        Session session = Session.LeaderGame("Celestia");
        // Twenty end turns take the counter from 1 to 21; accept is true on even turns and false
        // on odd ones, and the top bar must show the matching turn each time.
        for (int turn = 2; turn <= 21; turn++)
        {
            session.EndTurn(accept: turn % 2 == 0);
            Assert.Equal(turn, Session.Game.GetTurn());
            Assert.Contains("TurnIndicator: Turn " + turn, session.Do("show Canvas/TopBar"));
        }
    }

    [Fact]
    public void TwentyTurnsPassOnAGeneratedMapAndTheNextTurnPaysItsWay()
    {
        Session session = new Session();
        session.Do("click Canvas/MainMenuButtons/NewGameButton", "click Canvas/MapSelectPanel/RandomButton",
            "type Canvas/RandomPanel/NodeAmount 60", "type Canvas/RandomPanel/MapWidth 14", "type Canvas/RandomPanel/MapHeight 14",
            "click Canvas/RandomPanel/PlayRandomButton");
        // On a generated map the checks use players[0]; after ModifyCooldown(2), one end turn must
        // leave a cooldown of 1.
        Player player = Session.Game.players[0];
        Officer officer = player.GetOfficers()[0];
        officer.ModifyCooldown(2);
        // Income is summed before the turn ends, so the gold afterwards must be exactly 3000 plus
        // that sum; for example, nodes paying 200 and 150 give 3350.
        int income = player.ownedNodes.Sum(node => node.GetNodeIncome());

        session.EndTurn();

        Assert.Equal(3000 + income, player.GetGold());
        Assert.Equal(1, officer.GetCooldown());
        Assert.Contains("Gold: " + player.GetGold(), session.Do("show Canvas/TopBar"));
        for (int turn = 3; turn <= 21; turn++)
        {
            // Accept is true only on turns divisible by 3, and the loop must still reach turn 21.
            session.EndTurn(accept: turn % 3 == 0);
        }
        Assert.Equal(21, Session.Game.GetTurn());
    }

    // a unit of 1800 sent against Novo's city, played on to the battle's pre-battle view
    private static Session BattleAtNovosCity()
    {
        Session session = RaisedUnit(1800);
        // The unit of 1800 is ordered to Node2's city and the turn is ended; PlayOut then
        // continues until a shown screen contains the pre-battle panel.
        session.Do("click Canvas/SelectedObjectPanel/UnitDetails/ButtonMove", "click Node2/City", "click Canvas/EndTurnButton");
        session.PlayOut(stop: screen => screen.Contains("Canvas/Prebattle/"));
        return session;
    }

    [Fact]
    public void APlayerBattleChoosesTacticsAndReports()
    {
        Session session = BattleAtNovosCity();
        string prebattle = session.Do("show Canvas/Prebattle");
        Assert.Contains("BattleName: Battle of City 2", prebattle);
        Assert.Contains("PlayerUnitSize: 1800", prebattle);
        Assert.Contains("Center/AttackerOfficerName: Celestia", prebattle);
        // Only the label is checked for the defender's officer, so any name, or none, passes.
        Assert.Contains("Center/DefenderOfficerName: ", prebattle);
        Assert.Contains("Center/PlayerTactics/View/List/To The Moon/Button: [button]", prebattle);

        // Choosing Defensive must show its +10% defence bonus, while the enemy's Aggressive tactic
        // is shown wrapped in a colour tag.
        string chosen = session.Do("click Canvas/Prebattle/Center/PlayerTactics/View/List/Defensive/Button", "show Canvas/Prebattle/Center");
        Assert.Contains("SelectedTacticName: Defensive", chosen);
        Assert.Contains("Defence +10%", chosen);
        Assert.Contains("EnemyTactics/View/List/Aggressive: <#60f556>Aggressive</color>", chosen);
        // Three frames run after the confirm click before the report is read.
        string report = session.Do("click Canvas/Prebattle/ConfirmPrebattleButton", "wait 3", "show Canvas/BattleReport");
        Assert.Contains("BattleName: Battle of City 2", report);
        Assert.Contains("AttackerTotal: 1800", report);
        Assert.Contains("Center/AttackerTactic: <#", report);
        Assert.Contains(">Defensive</color>", report);
        Unit unit = PlayerUnit();
        // The unit's size after the battle must equal 1800 minus the attacker casualties parsed
        // from the report; for example, 350 casualties leave 1450.
        Assert.Equal(1800 - int.Parse(report.Split("AttackerCasualties: ")[1].Split(' ')[0]), unit.GetSize());

        session.Do("click Canvas/BattleReport/ConfirmReportButton");
        session.PlayOut(stop: screen => screen.Contains("Canvas/Prebattle/"));
        // the next battle's Confirm runs once: one click sound, not one per battle so far
        Assert.Equal(1, session.Do("click Canvas/Prebattle/ConfirmPrebattleButton").Split('\n').Count(line => line.Contains("Sounds/click")));
        // PlayOut here has no stop condition, and the game is then expected to stand at turn 2.
        session.PlayOut();
        Assert.Equal(2, Session.Game.GetTurn());
    }

    // what the battle at Novo's city costs its defenders, the city fortified to the given level once the battle is set
    private static int DefenderCasualties(int fortifications)
    {
        Session session = BattleAtNovosCity();
        // The level is set between the battle's setup and its confirm click, so it applies to this
        // battle alone.
        Session.Game.GetNodeDict()[2].GetComponent<Node>().fortificationsLevel = fortifications;
        string report = session.Do("click Canvas/Prebattle/ConfirmPrebattleButton", "wait 3", "show Canvas/BattleReport");
        // The number is the first word after the label in the report text.
        return int.Parse(report.Split("DefenderCasualties: ")[1].Split(' ')[0]);
    }

    [Fact]
    public void FortificationsCutTheDamageTheirOwnerTakes()
    {
        int open = DefenderCasualties(0);
        // Level 3 must cut losses by 30%, truncated to an int: 400 open casualties give (int)(400
        // * 0.7) = 280.
        Assert.Equal((int)(open * (1 - 3 / 10f)), DefenderCasualties(3));
    }

    [Fact]
    public void TheObserverWatchesNonstopTurns()
    {
        Session session = new Session();
        // Observer is switched on in the options before a new game, and the main menu then has no
        // load button.
        session.Do("click Canvas/MainMenuButtons/OptionsButton", "click Canvas/OptionsPanel/Observer", "click Canvas/OptionsPanel/ReturnButton");
        Assert.DoesNotContain("LoadGameButton", session.Do("show Canvas/MainMenuButtons"));
        session.Do("click Canvas/MainMenuButtons/NewGameButton", "click Canvas/EquestriaPanel/Celestia");

        string screen = session.Do("show Canvas");
        Assert.Contains("FactionLeaderName: Observer", screen);
        Assert.Contains("OfficersRecruitButton/Label: Toggle nonstop", screen);
        Assert.DoesNotContain("OfficersSeekButton", screen);
        Assert.DoesNotContain("OfficersViewButton", screen);
        Assert.All(Session.Game.players.Values, player => Assert.False(player.isHuman));
        // In observer mode the recruit button becomes Toggle nonstop; after one click, 400 frames
        // must carry the game past turn 2 with no further input.
        session.Do("click Canvas/LeftBar/Officers/OfficersRecruitButton", "wait 400");
        Assert.True(Session.Game.GetTurn() > 2);
    }

    [Fact]
    public void ADefeatedPlayerTurnsObserver()
    {
        Session session = Session.LeaderGame("Celestia");
        GameHandler game = Session.Game;
        // Player 3 is defeated by player 2, and after one frame the top bar shows Observer and the
        // left bar shows the nonstop toggle.
        game.PlayerDefeated(game.players[3], game.players[2]);
        session.Do("wait");

        Assert.Contains("FactionLeaderName: Observer", session.Do("show Canvas/TopBar"));
        Assert.Contains("Toggle nonstop", session.Do("show Canvas/LeftBar"));
    }

    [Fact]
    public void AutoGovernorsStaffCitiesAtTheStartOfTheTurn()
    {
        Session session = new Session();
        session.Do("click Canvas/MainMenuButtons/OptionsButton", "click Canvas/OptionsPanel/AutoGovernor", "click Canvas/OptionsPanel/ReturnButton",
            "click Canvas/MainMenuButtons/NewGameButton", "click Canvas/EquestriaPanel/Celestia");
        // After the set-governor window is opened and closed, the city has no governor; with
        // AutoGovernor on, the next turn's start must seat Celestia there.
        session.Do("click Node3/City", "click Canvas/SelectedObjectPanel/CityDetails/ButtonSetGovernor", "click Canvas/CenterWindow/CloseButton");
        Node city = Session.Game.GetNodeDict()[3].GetComponent<Node>();
        Assert.Null(city.GetGovernor());

        session.EndTurn();

        Assert.Equal("Celestia", city.GetGovernor().GetName());
    }
}
