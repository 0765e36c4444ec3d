/*
 * Covers the turn rules outside the officer screens: tactic counters and descriptions, routes
 * under ceasefires and alliances, a unit halted by a ceasefire, conquest and faction defeat,
 * per-turn node yields, a governor's revolt, and the colours of map lines and border blobs. Most
 * tests set up state directly through handlers and nodes, then call EndTurn so the AI and turn
 * resolution run before the outcome is read back. Ceasefires are set on both sides with
 * Session.Ceasefire, where 999 turns stands for an alliance.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TurnRuleTests
{
    private static Node NodeAt(int id) => Session.Game.GetNodeDict()[id].GetComponent<Node>();

    [Fact]
    public void TacticsCounterByTheirTagsUnlessBothCounterEachOther()
    {
        Session.LeaderGame();
        TacticHandler tactics = Session.Game.tacticHandler;

        // Counters run one way: Defensive counters Aggressive but not the reverse, and Piercing
        // Screech does not counter itself.
        Assert.True(tactics.TacticIsCounter("Defensive", "Aggressive"));
        Assert.False(tactics.TacticIsCounter("Aggressive", "Defensive"));
        Assert.True(tactics.TacticIsCounter("Crystal Shield", "Charge"));
        Assert.False(tactics.TacticIsCounter("Piercing Screech", "Piercing Screech"));
        Assert.False(tactics.TacticIsCounter("Adaptive", "Aggressive"));
        // A description lists its red penalty lines before its green bonus lines, and each line
        // ends with a newline.
        Assert.Equal("<#d61e49>Attack -10%</color>\n<#60f556>Defence +10%</color>\n", tactics.GetDescription("Defensive"));
        Assert.EndsWith("Defence 8% on all flanks</color>", tactics.GetDescription("Inspire"));
        Assert.Equal(new List<string> { "Aggressive", "Defensive" }, tactics.GetDefaultTactics());
    }

    [Fact]
    public void RoutesGoAroundCeasefiresButThroughAllies()
    {
        Session session = Session.LeaderGame();
        Unit unit = session.RaiseAtCapital(500);
        NodeHandler nodes = Session.Game.nodeHandler;

        // The direct route from 3 to 1 passes through node 2, and the start node is not part of
        // the result.
        Assert.Equal(new[] { 2, 1 }, nodes.RouteFromTo(NodeAt(3), NodeAt(1), unit).Select(n => n.GetId()));
        // Under a 12-turn ceasefire the route must avoid node 2 and grows to 28 nodes, while a
        // route into node 2 itself comes back empty.
        Session.Ceasefire(3, 2, 12);
        List<Node> around = nodes.RouteFromTo(NodeAt(3), NodeAt(1), unit);
        Assert.Equal(28, around.Count);
        Assert.DoesNotContain(NodeAt(2), around);
        Assert.Empty(nodes.RouteFromTo(NodeAt(3), NodeAt(2), unit));
        // A 999-turn ceasefire counts as an alliance and reopens the direct route through node 2.
        Session.Ceasefire(3, 2, 999);
        Assert.Equal(new[] { 2, 1 }, nodes.RouteFromTo(NodeAt(3), NodeAt(1), unit).Select(n => n.GetId()));
    }

    [Fact]
    public void AUnitStopsBeforeLandUnderCeasefire()
    {
        Session session = Session.LeaderGame();
        Unit unit = session.RaiseAtCapital(500);
        // Node 1 is reached through node 2, so the ceasefire set next blocks the move.
        unit.SetTargetNode(NodeAt(1));
        Session.Ceasefire(3, 2, 12);

        session.EndTurn();

        // The unit stays at its capital, and its path is cleared rather than kept for later turns.
        Assert.Same(NodeAt(3), unit.GetCurrentNode());
        Assert.Empty(unit.GetPathToTarget());
    }

    [Fact]
    public void AnUndefendedCityIsTakenAndItsOnlyOwnerDefeated()
    {
        Session session = Session.LeaderGame();
        Unit unit = session.RaiseAtCapital(1800);
        Node target = NodeAt(2);
        // Removes the whole garrison so that the city falls without a battle.
        target.ModifyTroops(-target.GetGarrison());
        unit.SetTargetNode(target);
        // The officers are copied first because the defeat empties the faction's own list.
        List<Officer> novoOfficers = new List<Officer>(Session.Game.players[2].GetOfficers());

        string played = session.EndTurn();

        Assert.Same(Session.Game.players[3], target.GetOwner());
        Assert.Null(target.GetGovernor());
        Assert.True(Session.Game.players[2].defeated);
        Assert.Contains("Novo has been defeated!", session.Do("show Canvas/ActionLog"));
        // Each of Novo's officers either joins faction 3 or returns to the neutral pool, and Novo
        // loses the leader flag.
        Assert.All(novoOfficers, officer => Assert.True(officer.factionId == 3 || Session.Game.neutralOfficerNames.Contains(officer.GetName())));
        Assert.False(novoOfficers.Single(officer => officer.GetName() == "Novo").isFactionLeader);
    }

    [Fact]
    public void ADefeatedFactionLosesItsUnitsAndItsOfficersAreCapturedOrReleased()
    {
        Session session = Session.LeaderGame();
        GameHandler game = Session.Game;
        Player luna = game.players[4];
        luna.AddOfficer(game.officerHandler.GetOfficerByName("Trixie"));
        luna.AddOfficer(game.officerHandler.GetOfficerByName("Discord"));
        game.neutralOfficerNames.Remove("Trixie");
        game.neutralOfficerNames.Remove("Discord");
        List<Officer> officers = new List<Officer>(luna.GetOfficers());
        // A Luna unit is built by hand and registered with node 4 and with Luna so that the defeat
        // has a unit to remove.
        Unit lunaUnit = Object.Instantiate(game.Unit, new Vector3(0, 0, 0), Quaternion.identity).GetComponent<Unit>();
        lunaUnit.SetOwner(luna);
        lunaUnit.SetCurrentNode(NodeAt(4));
        lunaUnit.SetOriginNode(NodeAt(4));
        NodeAt(4).AddUnit(lunaUnit);
        luna.AddUnit(lunaUnit);

        game.PlayerDefeated(luna, game.players[3]);
        // The wait lets a frame pass before the unit is checked to compare equal to null, as Unity
        // destroys objects at the end of a frame.
        session.Do("wait");

        Assert.True(luna.defeated);
        Assert.Empty(luna.GetOfficers());
        Assert.Empty(luna.units);
        Assert.True(lunaUnit == null);
        Assert.All(officers, officer =>
        {
            Assert.Equal(50, officer.GetLoyalty());
            Assert.False(officer.isFactionLeader);
            // A captured or released officer is left at loyalty 50; faction id 999 means the
            // officer is in the neutral pool, any other id means Celestia took them.
            Assert.True(officer.factionId == 999 ? game.neutralOfficerNames.Contains(officer.GetName()) : game.players[3].GetOfficers().Contains(officer));
        });
    }

    [Fact]
    public void NodesYieldGoldTroopsAndPopulation()
    {
        Session.LeaderGame();
        Node capital = NodeAt(3);
        Player celestia = Session.Game.players[3];
        Officer governor = capital.GetGovernor();
        int gold = celestia.GetGold();
        int cap = capital.GetGarrisonCap();

        capital.GenerateResources();

        // Gold grows by 70 plus a MAG bonus: with MAG 100 that is 70 * 0.0005 * 100 = 3.5,
        // truncated to 3, so 73 in all.
        Assert.Equal(gold + 70 + (int)(70 * .0005 * governor.GetMag()), celestia.GetGold());
        // The garrison grows by a tenth of its cap; a cap of 3000 would take 1800 to 2100.
        Assert.Equal(1800 + (int)(cap * .1), capital.GetGarrison());
        // Population 12000 gains 6 + 6 plus (int)(1.2 + FRI * 0.6); with FRI 90 that is 55, giving
        // 12067.
        Assert.Equal(12000 + 6 + 6 + (int)(12000 * .0001 + governor.GetFri() * 12000 * .00005), capital.GetPopulation());
        Assert.Equal(5, governor.friXp);

        // Waypoint node 20, given a population of 10000, must turn into a City and show its City
        // child.
        Node waypoint = NodeAt(20);
        waypoint.population = 10000;
        waypoint.GenerateResources();
        Assert.Equal("City", waypoint.GetType());
        Assert.True(waypoint.transform.Find("City").gameObject.activeSelf);
    }
}

public class UprisingTests
{
    [Fact]
    public void ADisloyalGovernorRevoltsWithHisCity()
    {
        Session session = Session.LeaderGame();
        GameHandler game = Session.Game;
        Officer armor = game.officerHandler.GetOfficerByName("Shining Armor");
        Node canterlot = game.GetNodeDict()[0].GetComponent<Node>();
        canterlot.SetGovernor(armor);
        armor.SetLoyalty(10);
        // a neutral friend joins the revolt; the factions keep 400 gold, too little to seek him first
        armor.friends.Add("Discord");
        // Each AI faction's gold is set to exactly 400 by adding the difference from what it
        // holds.
        foreach (Player faction in game.players.Values.Where(player => !player.isHuman))
        {
            faction.ModifyGold(400 - faction.GetGold());
        }

        session.EndTurn();

        Player rebel = canterlot.GetOwner();
        Assert.Same(armor, rebel.GetFactionLeader());
        // The rebel faction takes id 13 and raises the faction count to 14.
        Assert.Equal(13, rebel.GetPlayerId());
        Assert.Equal(14, game.factionAmount);
        Assert.DoesNotContain(armor, game.players[0].GetOfficers());
        Assert.Contains(game.officerHandler.GetOfficerByName("Discord"), rebel.GetOfficers());
        Assert.DoesNotContain("Discord", game.neutralOfficerNames);
        // Canterlot's old owner must start at a relation of -90 or lower with the rebels.
        Assert.True(game.diplomacyHandler.GetRelation(0, 13) <= -100 + 10);
        Assert.Contains("Shining Armor has revolted against their old master and raised their banner at Canterlot!", session.Do("show Canvas/ActionLog"));
        // Two more turns run with the rebel faction in play.
        session.EndTurn();
        session.EndTurn();
    }
}

public class MapColourTests
{
    private static LineRenderer LineBetween(int a, int b)
    {
        // Finds the connection whose first point lies at node a and whose second lies at node b,
        // comparing x and y only, so the order of a and b matters; returns null if none matches.
        foreach (GameObject connection in GameObject.FindGameObjectsWithTag("Connection"))
        {
            LineRenderer line = connection.GetComponent<LineRenderer>();
            Vector3 start = line.positions[0];
            Vector3 end = line.positions[1];
            Vector3 from = Session.Game.GetNodeDict()[a].transform.position;
            Vector3 to = Session.Game.GetNodeDict()[b].transform.position;
            if (start.x == from.x && start.y == from.y && end.x == to.x && end.y == to.y)
            {
                return line;
            }
        }
        return null;
    }

    [Fact]
    public void LinesTakeTheColourOfOneOwnerAndBlobsTheirOwnersColour()
    {
        Session session = Session.LeaderGame();
        Node luna = Session.Game.GetNodeDict()[4].GetComponent<Node>();
        luna.SetOwner(Session.Game.players[3]);
        session.EndTurn();

        Color32 celestia = Session.Game.players[3].GetPlayerColor();
        // After Luna's node passes to Celestia, the 3–4 line takes her colour, the 14–15 line ends
        // in white and the 2–3 line is grey.
        Assert.Equal(celestia, (Color32)LineBetween(3, 4).startColor);
        Assert.Equal(new Color32(255, 255, 255, 255), (Color32)LineBetween(14, 15).endColor);
        Assert.Equal((Color32)Color.grey, (Color32)LineBetween(2, 3).startColor);
        SpriteRenderer blob = luna.borderBlob.GetComponent<SpriteRenderer>();
        Assert.Equal(celestia, (Color32)blob.color);
        // Luna's blob is Celestia's colour and must be scaled wider than waypoint 20's blob.
        Assert.True(luna.borderBlob.transform.localScale.x > Session.Game.GetNodeDict()[20].GetComponent<Node>().borderBlob.transform.localScale.x);
    }
}
