/*
 * Checks that saving and loading restore the game: saving and loading twice within one run without
 * duplicating units, and loading in a fresh Session that reads the same save folder.
 * SavedGameTests turns the loaded state into a text Snapshot of officers, players, nodes, live
 * units, the diplomacy tables and the turn's visit and proposal records. Everything in the
 * snapshot is sorted by id or key, so collection order cannot make two equal games compare
 * unequal. Before saving, the game is played for several turns and pushed into varied state, so
 * the comparison covers a defeated player, a building, proposals, friendship progress and a visit.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveLoadTests
{
    private const string Slots = "Canvas/PauseMenu/SaveLoadMenu/";

    private static GameHandler Game => Session.Game;

    /// <summary>
    /// Opens the pause menu, saves into the slot, closes the save menu and unpauses; the slot
    /// number selects both the Slot child and its SaveButton suffix.
    /// </summary>
    private static void SaveIn(Session session, int slot) =>
        session.Do("key Escape", "click Canvas/PauseMenu/Buttons/SaveButton", "click " + Slots + "Slot" + slot + "/SaveButton" + slot, "click " + Slots + "CloseButton", "key Escape");

    /// <summary>
    /// Unlike SaveIn, it neither closes the menu nor presses Escape after the load.
    /// </summary>
    private static void LoadFrom(Session session, int slot) =>
        session.Do("key Escape", "click Canvas/PauseMenu/Buttons/LoadButton", "click " + Slots + "Slot" + slot + "/SaveButton" + slot);

    [Fact]
    public void SavingAndLoadingTwiceKeepsEachUnitOnce()
    {
        Session session = Session.LeaderGame();
        session.RaiseAtCapital(1000);
        session.EndTurn();
        // The capital's troopsRaised is read after a turn has passed, and it must survive two save
        // and load cycles.
        int raised = Game.GetNodeDict()[3].GetComponent<Node>().troopsRaised;
        SaveIn(session, 1);
        LoadFrom(session, 1);
        Assert.Equal(2, Game.GetTurn());
        SaveIn(session, 1);
        LoadFrom(session, 1);

        // No unit may sit under two ids, and the scene's Unit-tagged objects must match the
        // players' unit lists, so a repeated load must not leave copies behind.
        Assert.Equal(Game.unitHandler.managedUnits.Values.Distinct().Count(), Game.unitHandler.managedUnits.Count);
        Assert.Equal(Game.players.Values.Sum(p => p.units.Count), GameObject.FindGameObjectsWithTag("Unit").Length);
        Node capital = Game.GetNodeDict()[3].GetComponent<Node>();
        Assert.Equal(raised, capital.troopsRaised);
    }
}

public class SavedGameTests
{
    private static GameHandler Game => Session.Game;

    // what load reads back, as text that two games can be compared by
    private static string Snapshot()
    {
        System.Text.StringBuilder s = new System.Text.StringBuilder("turn " + Game.GetTurn() + "\n");
        foreach (Officer o in Game.officerHandler.GetOfficersById().Values.OrderBy(o => o.id))
        {
            // Each officer becomes one line of its fields, with lists joined by commas and
            // friendship progress sorted by friend name.
            s.AppendLine(string.Join(";", o.name, o.factionId, o.friendship, o.magic, o.power, o.friXp, o.magXp, o.powXp, o.powXpCap, o.loyalty, o.isFactionLeader,
                o.isGovernor, o.isCommanding, string.Join(",", o.traits), string.Join(",", o.tactics), string.Join(",", o.friends),
                string.Join(",", o.friendProgressDict.OrderBy(p => p.Key).Select(p => p.Key + ":" + p.Value))));
        }
        foreach (Player p in Game.GetPlayers().Values.OrderBy(p => p.id))
        {
            // Neutral players print an empty officer field, and GetFactionLeader must return an
            // officer for every player, defeated ones included, or GetName throws.
            s.AppendLine(string.Join(";", p.id, p.gold, p.GetFactionLeader().GetName(), p.defeated, p.isHuman, p.isNeutral ? "" : string.Join(",", p.officers.Select(o => o.name)),
                string.Join(",", p.ownedNodes.Select(n => n.id).OrderBy(n => n)), string.Join(",", p.units.OrderBy(u => u))));
        }
        foreach (Node n in Game.GetNodeDict().Values.Select(g => g.GetComponent<Node>()).OrderBy(n => n.id))
        {
            s.AppendLine(string.Join(";", n.id, n.name, n.GetOwnerId(), n.governorId, n.population, n.troops, n.troopsRaised, n.wealth, n.type, n.barracksLevel, n.marketLevel,
                n.academyLevel, n.fortificationsLevel, n.armorsmithLevel, n.weaponsmithLevel, string.Join(",", n.connections), n.transform.position.x, n.transform.position.y,
                string.Join(",", n.units.OrderBy(u => u))));
        }
        // Units that compare equal to null, as destroyed Unity objects do, are skipped.
        foreach (Unit u in Game.unitHandler.managedUnits.Values.Where(u => u != null).OrderBy(u => u.id))
        {
            s.AppendLine(string.Join(";", u.id, u.ownerId, u.size, u.centerOfficer, u.flankOfficer1, u.flankOfficer2, u.originNode, u.currentNode,
                u.actionPoints, u.actionPointCap, u.attack, u.defence, u.raised));
        }
        DiplomacyHandler d = Game.diplomacyHandler;
        // The four diplomacy tables are nested dictionaries, and both levels are sorted by key
        // before printing.
        foreach (var table in new[] { d.relationDict, d.ceasefireDict, d.proposalQueue, d.demandedOfficerDict })
        {
            s.AppendLine(string.Join(" ", table.OrderBy(p => p.Key).Select(p => p.Key + ":" + string.Join(",", p.Value.OrderBy(q => q.Key).Select(q => q.Key + "=" + q.Value)))));
        }
        UiHandler ui = Game.uiHandler;
        // The turn's visit count, visited officers and sent proposals are saved state as well.
        s.AppendLine(ui.officersVisited + " " + string.Join(",", ui.visitedOfficerList) + " " + string.Join(",", ui.proposalsSentThisTurn));
        return s.ToString();
    }

    [Fact]
    public void ASavedGameLoadsAsItWasInANewRun()
    {
        Session session = Session.LeaderGame();
        session.RaiseAtCapital(900);
        session.Do("click Canvas/LeftBar/City/BuildButton", "click Canvas/CenterWindow/BuildMenu/Marketplace/Button");
        // Four EndTurns take the game from turn 1 to turn 5, the turn the save slot must show.
        for (int turn = 0; turn < 4; turn++)
        {
            session.EndTurn();
        }
        Assert.Contains(Game.players.Values, player => player.defeated);
        // A proposal, friendship progress, a diplomatic gift and an officer visit are added so
        // that the snapshot holds state that only a full load would restore.
        Game.diplomacyHandler.MakeProposal(5, 3, 2);
        Game.officerHandler.GetOfficerByName("Twilight Sparkle").ProgressFriendship(Game.officerHandler.GetOfficerByName("Flash Sentry"), 40);
        session.Do("click Canvas/LeftBar/Diplomacy/ViewDiploButton", "click Canvas/DiplomacyWindow/Factions/4/Button", "click Canvas/DiplomacyWindow/Offers/GiftButton",
            "click Canvas/DiplomacyWindow/CloseButton", "click Canvas/LeftBar/Officers/OfficersViewButton", "click Canvas/CenterWindow/OfficerSelect/OfficerList/1/Button",
            "click Canvas/CenterWindow/OfficerDetailMenu/VisitButton", "click Canvas/CenterWindow/CloseButton", "click Canvas/CenterWindow/CloseButton");
        string before = Snapshot();
        string slots = session.Do("key Escape", "click Canvas/PauseMenu/Buttons/SaveButton", "click Canvas/PauseMenu/SaveLoadMenu/Slot4/SaveButton4",
            "show Canvas/PauseMenu/SaveLoadMenu");
        // Slot 4 must show the leader and the turn, while slot 5 stays Empty.
        Assert.Contains("Slot4/CharacterName: Celestia", slots);
        Assert.Contains("Slot4/TurnNumber: Turn 5", slots);
        Assert.Contains("Slot5/CharacterName: Empty", slots);

        // A new Session on the same folder stands for restarting the program: PlayerPrefs are
        // cleared, Random is reseeded and the main menu is rebuilt.
        Session rerun = new Session(saves: UnityEngine.Application.persistentDataPath);
        string menu = rerun.Do("click Canvas/MainMenuButtons/LoadGameButton", "show Canvas/SaveLoadMenu");
        Assert.Contains("Slot4/SaveButton4/Label: Load", menu);
        Assert.Contains("Slot4/TurnNumber: Turn 5", menu);
        rerun.Do("click Canvas/SaveLoadMenu/Slot4/SaveButton4");

        // The loaded game must match the snapshot taken before saving, field for field.
        Assert.Equal(before, Snapshot());
        Assert.Contains("FactionLeaderName: Celestia", rerun.Do("show Canvas/TopBar"));
        Assert.True(Game.backgroundMap.gameObject.activeSelf);
        // Two more turns run on the loaded game, and Session.Do fails the test if any of their
        // output mentions an Exception.
        rerun.EndTurn();
        rerun.EndTurn();
    }
}
