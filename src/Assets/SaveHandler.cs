/*
 * Writes a game session to SaveGame Free under string keys and rebuilds it from them. Each key is
 * the slot number followed by a label and, for per-item entries, an id, so slot 2 and node 5 give
 * "2node5". Save gathers state from the game, officer, unit, diplomacy and UI handlers. Load reads
 * the same keys back in a fixed order: officers, game state, players, nodes, player node
 * ownership, units, the first player turn, then diplomacy and UI.
 */
using UnityEngine;
using BayatGames.SaveGameFree;
using System.Collections.Generic;

/// <summary>
/// Holds the handlers whose state is saved and restored; all of them must be assigned before Save
/// or Load runs.
/// </summary>
public class SaveHandler : MonoBehaviour
{
    public PlayerHandler playerHandler;
    public NodeHandler nodeHandler;
    public OfficerHandler officerHandler;
    public GameHandler gameHandler;
    public UnitHandler unitHandler;
    public UiHandler uiHandler;
    public DiplomacyHandler diplomacyHandler;

    public void Save(int saveSlot)
    {
        //SAVE NODES
        Dictionary<int, GameObject> nodeDict = gameHandler.GetNodeDict();
        // Load reads node keys only for ids 0 up to nodeCount minus one.
        SaveGame.Save(saveSlot.ToString() + "nodeCount", nodeDict.Count);
        foreach (GameObject o in nodeDict.Values)
        {
            // Each node is stored under two keys: its Node component and its world position.
            SaveGame.Save(saveSlot.ToString() + "node" + o.GetComponent<Node>().id.ToString(), o.GetComponent<Node>());
            SaveGame.Save(saveSlot.ToString() + "nodepos" + o.GetComponent<Node>().id.ToString(), o.transform.position);
        }

        //SAVE OFFICERS
        Dictionary<int, Officer> officersById = officerHandler.GetOfficersById();
        foreach (Officer o in officersById.Values)
        {
            SaveGame.Save(saveSlot.ToString() + "officer" + o.id.ToString(), o);
        }
        //save officerIds list
        List<int> officerIds = new List<int>();
        // The ids are saved as a list so that Load can find each officer key.
        foreach (int officerId in officersById.Keys)
        {
            officerIds.Add(officerId);
        }
        SaveGame.Save(saveSlot.ToString() + "officerids", officerIds);


        //SAVE PLAYERS
        foreach (Player player in gameHandler.GetPlayers().Values)
        {
            // Players are keyed by their own id. Load reads ids 0 to factionAmount minus one, and
            // also 999.
            SaveGame.Save(saveSlot.ToString() + "player" + player.id.ToString(), player);
        }

        //SAVE UNITS
        Dictionary<int, Unit> managedUnits = unitHandler.managedUnits;
        // Ids and units go into two parallel lists at the same index, and Load pairs them back
        // with a running counter.
        List<int> savedUnitIds = new List<int>();
        List<Unit> savedUnits = new List<Unit>();
        foreach (int unitId in managedUnits.Keys)
        {
            // A null entry is left out of both lists together, which keeps the lists aligned.
            if (managedUnits[unitId] != null) //edge case for destroyed units
            {
                savedUnitIds.Add(unitId);
                savedUnits.Add(managedUnits[unitId]);
            }
        }
        SaveGame.Save(saveSlot.ToString() + "savedUnitIds", savedUnitIds);
        SaveGame.Save(saveSlot.ToString() + "savedUnits", savedUnits);
        // The unit counter is saved separately from the units themselves.
        SaveGame.Save(saveSlot.ToString() + "unitHandlerCounter", unitHandler.unitCounter);

        // officersByName save
        SaveGame.Save(saveSlot.ToString() + "officersByName", gameHandler.officersByName);

        //SAVE GameHandler
        SaveGame.Save(saveSlot.ToString() + "neutralOfficerNames", gameHandler.neutralOfficerNames);
        SaveGame.Save(saveSlot.ToString() + "turn", gameHandler.turn);
        SaveGame.Save(saveSlot.ToString() + "playerFactionid", gameHandler.playerFactionid);
        SaveGame.Save(saveSlot.ToString() + "factionAmount", gameHandler.factionAmount);

        //SAVE Diplomacy
        SaveGame.Save(saveSlot.ToString() + "relationDict", diplomacyHandler.relationDict);
        SaveGame.Save(saveSlot.ToString() + "proposalQueue",diplomacyHandler.proposalQueue);
        SaveGame.Save(saveSlot.ToString() + "ceasefireDict", diplomacyHandler.ceasefireDict);
        SaveGame.Save(saveSlot.ToString() + "demandedOfficerDict", diplomacyHandler.demandedOfficerDict);

        //UIHandler
        SaveGame.Save(saveSlot.ToString() + "officersVisited", uiHandler.officersVisited);
        SaveGame.Save(saveSlot.ToString() + "visitedOfficerlist", uiHandler.visitedOfficerList);
        SaveGame.Save(saveSlot.ToString() + "proposalsSentThisTurn", uiHandler.proposalsSentThisTurn);
    }

    public void Load()
    {
        // The slot comes from the "LoadGame" player preference and is 1 when that preference is
        // unset.
        int saveSlot = PlayerPrefs.GetInt("LoadGame", 1);

        List<int> officerList = SaveGame.Load<List<int>>(saveSlot.ToString() + "officerids"); //load officer ids
        foreach (int officerId in officerList)
        {
            Officer officer = SaveGame.Load<Officer>(saveSlot.ToString() + "officer" + officerId.ToString());
            officerHandler.LoadOfficer(officer, officer.id);
        }
        // Runs after every saved officer is loaded, so the game handler sees the full set.
        gameHandler.UpdateOfficers();

        // Load gameHandler state
        gameHandler.LoadGameHandlerState(saveSlot);
        

        //player load
        for (int i = 0; i < SaveGame.Load<int>(saveSlot.ToString() + "factionAmount"); i++)
        {
            // The loop bound reads factionAmount from the save again on each pass; with 3 factions
            // this loads players 0, 1 and 2.
            Player playerObject = SaveGame.Load<Player>(saveSlot.ToString() + "player" + i.ToString());
            gameHandler.LoadPlayer(playerObject, i);
        }
        //Player 999
        Player NeutralPlayerObject = SaveGame.Load<Player>(saveSlot.ToString() + "player999");
        // Player 999 lies outside the faction range, so it is loaded on its own.
        gameHandler.LoadPlayer(NeutralPlayerObject, 999);

        //Node load
        nodeHandler.ResetNodes();
        int nodeCount = SaveGame.Load<int>(saveSlot.ToString() + "nodeCount");
        for (int i = 0; i < nodeCount; i++)
        {
            // Node ids come from the loop index, so nodeCount 4 reads "node0" to "node3" and their
            // positions.
            Node node = SaveGame.Load<Node>(saveSlot.ToString() + "node" + i.ToString());
            Vector3 position = SaveGame.Load<Vector3>(saveSlot.ToString() + "nodepos" + i.ToString());
            nodeHandler.LoadNode(node, i, position);
        }
        // Connections are drawn and nodes updated only after every node exists.
        nodeHandler.DrawPremadeConnections();
        gameHandler.UpdateNodes();

        //Player's nodes load (999 separately)
        Player neutralPlayerObject = SaveGame.Load<Player>(saveSlot.ToString() + "player" + 999.ToString());
        // Players are read again because LoadPlayerNodes runs only once the nodes have been
        // rebuilt. Player 999 comes first.
        gameHandler.LoadPlayerNodes(neutralPlayerObject, 999);
        for (int i = 0; i < SaveGame.Load<int>(saveSlot.ToString() + "factionAmount"); i++)
        {
            Player playerObject = SaveGame.Load<Player>(saveSlot.ToString() + "player" + i.ToString());
            gameHandler.LoadPlayerNodes(playerObject, i);
        }

        //Units load
        unitHandler.unitCounter = SaveGame.Load<int>(saveSlot.ToString() + "unitHandlerCounter");
        List<int> savedUnitIds = SaveGame.Load<List<int>>(saveSlot.ToString() + "savedUnitIds");
        List<Unit> savedUnits = SaveGame.Load<List<Unit>>(saveSlot.ToString() + "savedUnits");
        int counter = 0;
        foreach (int unitId in savedUnitIds)
        {
            unitHandler.LoadUnit(unitId, savedUnits[counter]);
            // Each unit's id is added to the units list of the node named by its currentNode, so
            // that node must already be loaded.
            nodeHandler.GetNode(savedUnits[counter].currentNode).units.Add(unitId);
            counter++;
        }
        // Repositioning runs after all units are placed, so each node lays out its complete set.
        foreach (GameObject n in nodeHandler.GetNodes().Values) //reposition units in nodes based on loaded units
        {
            n.GetComponent<Node>().RepositionUnits();
        }

        gameHandler.UpdatePlayers();
        gameHandler.gameLoaded = true;
        // gameLoaded is set before PlayerTurn is called. Diplomacy and UI state are restored only
        // after this turn starts.
        gameHandler.PlayerTurn(true);

        //Load diplomacy handler
        Dictionary<int, Dictionary<int, int>> relationDict = SaveGame.Load<Dictionary<int, Dictionary<int, int>>>(saveSlot.ToString() + "relationDict");
        Dictionary<int, Dictionary<int,int>> proposalQueue = SaveGame.Load<Dictionary<int, Dictionary<int, int>>>(saveSlot.ToString() + "proposalQueue");
        Dictionary<int, Dictionary<int, int>> ceasefireDict = SaveGame.Load<Dictionary<int, Dictionary<int, int>>>(saveSlot.ToString() + "ceasefireDict");
        Dictionary<int, Dictionary<int, int>> demandedOfficerDict = SaveGame.Load<Dictionary<int, Dictionary<int, int>>>(saveSlot.ToString() + "demandedOfficerDict");
        // The four diplomacy tables are nested int dictionaries, read under the same keys Save
        // used.
        diplomacyHandler.LoadGame(relationDict, proposalQueue, ceasefireDict, demandedOfficerDict);

        // Load UI handler
        int officersVisited = SaveGame.Load<int>(saveSlot.ToString() + "officersVisited");
        List<int> visitedOfficerList = SaveGame.Load<List<int>>(saveSlot.ToString() + "visitedOfficerlist");
        List<int> proposalsSentThisTurn = SaveGame.Load<List<int>>(saveSlot.ToString() + "proposalsSentThisTurn");
        // The visit count, the visited officer list and the proposals sent this turn go back to
        // the UI handler last.
        uiHandler.LoadGame(officersVisited, visitedOfficerList, proposalsSentThisTurn);
    }
}
