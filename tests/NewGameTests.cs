/*
 * Tests how a new game is set up, comparing the screen text with the game state. A leader start on
 * Equestria gives faction 3 to the human, with every faction owning the node of its own id and
 * governed by one of its officers. A random start follows the faction count, leader name and map
 * size typed in: the count is cut to the number of officers, a blank count stays at the default of
 * 13, and an unknown leader name is not used. Node inspection differs for own, foreign and neutral
 * nodes.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class NewGameTests
{
    [Fact]
    public void LeaderStartOpensEquestriaWithEveryFactionAtHome()
    {
        Session session = Session.LeaderGame("Celestia");

        string top = session.Do("show Canvas/TopBar");
        Assert.Contains("FactionLeaderName: Celestia", top);
        Assert.Contains("Gold: 3000", top);
        Assert.Contains("TurnIndicator: Turn 1", top);
        Assert.Contains("Income: ", top);
        Assert.Contains("Node0/City/Name: Canterlot", session.Do("show Node0"));
        GameHandler game = Session.Game;
        Assert.Equal(3, game.playerFactionid);
        Assert.True(game.players[3].isHuman);
        // For each of the 13 factions, the home node has the same id as the faction, and its
        // governor is one of that faction's officers.
        for (int faction = 0; faction < 13; faction++)
        {
            Node home = game.GetNodeDict()[faction].GetComponent<Node>();
            Assert.Same(game.players[faction], home.GetOwner());
            Assert.Contains(home.GetGovernor(), game.players[faction].GetOfficers());
        }
        Assert.True(game.backgroundMap.gameObject.activeSelf);

        // with no land and no officer to pay, the income is neither a gain nor a loss
        Player celestia = game.players[3];
        // The list is copied with ToList, so officers can be removed while it is walked. Only the
        // leader is kept, and then node 3 is handed to faction 4.
        foreach (Officer officer in celestia.GetOfficers().Where(officer => officer != celestia.GetFactionLeader()).ToList())
        {
            celestia.RemoveOfficer(officer);
        }
        game.GetNodeDict()[3].GetComponent<Node>().SetOwner(game.players[4]);
        // With no nodes and no salaries, the income shows as a plain 0, neither a gain nor a loss.
        Assert.Contains("Income: <#ffffff>0</color>", session.Do("show Canvas/TopBar"));
    }

    [Fact]
    public void RandomFactionsOnAGeneratedMapFollowTheSetup()
    {
        Session session = new Session();
        session.Do("click Canvas/MainMenuButtons/NewGameButton", "click Canvas/MapSelectPanel/RandomButton",
            "type Canvas/RandomPanel/FactionAmount 4", "type Canvas/RandomPanel/OfficerName Trixie",
            "type Canvas/RandomPanel/NodeAmount 40", "type Canvas/RandomPanel/MapWidth 12", "type Canvas/RandomPanel/MapHeight 12",
            "click Canvas/RandomPanel/PlayRandomButton");

        Assert.Contains("FactionLeaderName: Trixie", session.Do("show Canvas/TopBar"));
        // Each faction logs exactly one "has raised their banner at" line when it starts, so
        // counting the lines counts the factions.
        Assert.Equal(4, session.Do("show Canvas/ActionLog").Split('\n').Count(line => line.Contains("has raised their banner at")));
        GameHandler game = Session.Game;
        Assert.Equal(40, game.GetNodeDict().Count);
        // Every generated node has at least one connection. For a width of 12, every x position
        // lies between -12 and 12.
        Assert.All(game.GetNodeDict().Values, node => Assert.NotEmpty(node.GetComponent<Node>().GetConnections()));
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Connection"));
        Assert.All(game.GetNodeDict().Values, node => Assert.InRange(node.transform.position.x, -12, 12));
    }

    [Fact]
    public void RandomFactionCountIsCutToTheOfficersAndAnUnknownNameLeadsAtRandom()
    {
        Session session = new Session();
        session.Do("click Canvas/MainMenuButtons/NewGameButton", "click Canvas/MapSelectPanel/ChinaButton",
            "type Canvas/RandomPanel/FactionAmount 99", "type Canvas/RandomPanel/OfficerName Nobody",
            "click Canvas/RandomPanel/PlayRandomButton");

        GameHandler game = Session.Game;
        int officers = game.officerHandler.GetOfficersById().Count;
        // A count of 99 is cut to the number of officers, and each of those factions logs its
        // start.
        Assert.Equal(officers, game.factionAmount);
        Assert.Equal(officers, session.Do("show Canvas/ActionLog").Split('\n').Count(line => line.Contains("has raised their banner at")));
        // The name "Nobody" matches no officer, so the top bar shows whoever leads player 0.
        Assert.Contains("FactionLeaderName: " + game.players[0].GetFactionLeader().GetName(), session.Do("show Canvas/TopBar"));
    }

    [Fact]
    public void AnEmptyFactionCountKeepsTheDefault()
    {
        Session session = new Session();
        session.Do("click Canvas/MainMenuButtons/NewGameButton", "click Canvas/MapSelectPanel/ChinaButton",
            "click Canvas/RandomPanel/PlayRandomButton");

        Assert.Equal(13, Session.Game.factionAmount);
        // On the China map, node 0 is not named Canterlot.
        Assert.DoesNotContain("Canterlot", session.Do("show Node0"));
    }

    [Fact]
    public void InspectingNodesShowsOwnForeignAndNeutralDetails()
    {
        Session session = Session.LeaderGame("Celestia");

        // Faction 3's home node shows a population of 12000, a garrison of 1800, wealth of 70, and
        // a governor with loyalty 100; both the raise and build buttons are offered.
        string own = session.Do("click Node3/City", "show Canvas");
        Assert.Contains("CityName: City 3", own);
        Assert.Contains("Population: 12000", own);
        Assert.Contains("Garrison: 1800/", own);
        Assert.Contains("Wealth: 70", own);
        Assert.Contains("Owner: Celestia", own);
        Assert.Contains("OfficerTitle: Governor: Celestia", own);
        Assert.Contains("Governor/LOYValue: 100", own);
        Assert.Contains("RaiseButton/Label: Raise Troops", own);
        Assert.Contains("BuildButton/Label: Build", own);

        // A foreign node shows the diplomatic status, and its raise button becomes "View officers"
        // with no build button. Listing the officers shows that faction's officers, not Celestia.
        string foreign = session.Do("click Node0/City", "show Canvas");
        Assert.Contains("NodeDiploStatus: Status: War", foreign);
        Assert.Contains("RaiseButton/Label: View officers", foreign);
        Assert.DoesNotContain("BuildButton", foreign);
        string officers = session.Do("click Canvas/LeftBar/City/RaiseButton", "show Canvas/CenterWindow/OfficerSelect");
        Assert.Contains("Name: Cadance", officers);
        Assert.Contains("Name: Shining Armor", officers);
        Assert.DoesNotContain("Celestia", officers);

        // Node 13 is a neutral waypoint, with no governor shown.
        string neutral = session.Do("click Node13/Waypoint", "show Canvas/SelectedObjectPanel");
        Assert.Contains("Owner: Neutral", neutral);
        Assert.DoesNotContain("Governor", neutral);
    }

    [Fact]
    public void QuitFromTheMainMenuEndsTheProgram()
    {
        Session session = new Session();
        Assert.True(session.Running);
        session.Do("click Canvas/MainMenuButtons/QuitButton");
        Assert.False(session.Running);
    }
}
