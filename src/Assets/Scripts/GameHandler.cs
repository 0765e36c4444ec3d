/*
 * Runs a turn-based strategy game on a graph of map nodes, keeping the players, nodes, officers,
 * the neutral officer pool and a queue of units that all the methods read and change. Start either
 * hands off to the save loader or builds a new game: officers, map, faction leaders, rosters and
 * starting cities. Update is a frame-driven state machine. The human turn ends through
 * PlayerTurnFinished, then the AI factions act, diplomacy proposals are worked off frame by frame,
 * uprisings are checked, and units are run one stage per frame. CombatCalculation settles each
 * fight, and any fight involving a human pauses the loop until PlayerInputGiven is called.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using BayatGames.SaveGameFree;
using System.Linq;
using FullSerializer;
using UnityEngine.SceneManagement;

/// <summary>
/// Unity calls Start once when the scene begins, then Update every frame; all game progress after
/// setup happens inside Update.
/// </summary>
public class GameHandler : MonoBehaviour
{
    /// <summary>
    /// Handler references used throughout. LoadGameHandlerState looks up the officer, player, node
    /// and unit handlers again by tag, replacing whatever was assigned here.
    /// </summary>
    public NodeHandler nodeHandler;
    public PlayerHandler playerHandler;
    public OfficerHandler officerHandler;
    public DiplomacyHandler diplomacyHandler;
    public UiHandler uiHandler;
    public UnitHandler unitHandler;
    public SaveHandler saveHandler;
    public TacticHandler tacticHandler;
    public Camera mainCamera;
    /// <summary>
    /// Prefabs: Unit is instantiated by AIRaiseUnitAtNode, and Officer and Player by LoadPlayer
    /// when rebuilding a save.
    /// </summary>
    public GameObject Unit;
    public GameObject Officer;
    public GameObject Player;
    /// <summary>
    /// Officers keyed by their name. The same name strings are used in neutralOfficerNames and in
    /// each officer's friends list, so a name that is not a key here cannot be resolved.
    /// </summary>
    public Dictionary<string, Officer> officersByName = new Dictionary<string, Officer>();
    /// <summary>
    /// Node GameObjects keyed by node id. Random picks use Random.Range(0, nodes.Count) as a key,
    /// which relies on the ids running 0..Count-1, and nodes[0] is checked by name to decide on the
    /// background image.
    /// </summary>
    private Dictionary<int, GameObject> nodes;
    /// <summary>
    /// Players keyed by player id; id 999 is the neutral player that holds unowned nodes and
    /// released officers.
    /// </summary>
    public Dictionary<int, Player> players;
    private Dictionary<int, Color> playerColors;
    /// <summary>
    /// Units still to act in the current action phase. Only index 0 is worked on; a unit with
    /// action points left is appended again at stage 4, so units take one step each in turn.
    /// </summary>
    private List<Unit> unitQueue = new List<Unit>();
    private List<Connection> connections = new List<Connection>();
    /// <summary>
    /// Ids of factions known to be in play, filled as turns run and pruned in PlayerDefeated;
    /// AiTurn draws random diplomacy targets from it.
    /// </summary>
    private List<int> activePlayers = new List<int>();
    /// <summary>
    /// Names of officers who serve no faction. ChooseFactionLeaders replaces it with the names that
    /// were not picked as leaders, and Start, SeekOfficers, PlayerDefeated and ProcessUprisings add
    /// or remove names.
    /// </summary>
    public List<string> neutralOfficerNames;
    /// <summary>
    /// The default of 13 matches the thirteen fixed leader slots in ChooseFactionLeaders.
    /// </summary>
    public int factionAmount = 13;
    public int turn;
    Player currentPlayer;
    public bool randomFactions = false;
    /// <summary>
    /// Id of the human faction, used to decide where the camera starts. Start first reuses it to
    /// read the LoadGame preference before reading the real faction choice.
    /// </summary>
    public int playerFactionid = 13;
    /// <summary>
    /// Turn flags read by Update: playerTurn is true while the human may act, playerTurnFinished
    /// makes the next frame run AiTurn once, processingUnitActions keeps the queue running, and
    /// requirePlayerInput freezes Update entirely.
    /// </summary>
    public bool playerTurn = false;
    private bool playerTurnFinished = false;
    private bool processingUnitActions = false;
    public bool mapIsCustom = false;
    private bool requirePlayerInput = false;
    private string chosenCharacterName;
    public bool gameLoaded = false;
    /// <summary>
    /// Three tactic names chosen by the human for the pending fight, in the order center, flank 1,
    /// flank 2; CombatCalculation reads indexes 0 to 2.
    /// </summary>
    private List<string> combatPlayerTactics = new List<string>();
    public SpriteRenderer backgroundMap;
    private bool processingDiplomacy = false;
    private bool nonstopEnabled = false;
    /// <summary>
    /// Stage of the head unit: 0 fights at its current node, 1 resolves a stage-0 fight that
    /// involved a human, 2 moves one step and fights, 3 resolves a stage-2 human fight, 4 tries to
    /// capture and requeues.
    /// </summary>
    private int unitQueueStage = 0;
    /// <summary>
    /// Fights paused for the human are stored here. When one side is human-owned, the attacker slot
    /// always holds the human unit, because CombatCalculation reads the human's tactics for
    /// whichever side is human.
    /// </summary>
    private Unit stage0Enemy = null;
    private Unit stage0Attacker = null;
    private Unit stage1Enemy = null;
    private Unit stage1Attacker = null;
    // Start is called before the first frame update
    void Start()
    {
        // Kept hidden until the map is known; it is shown again only when the first node has the
        // expected name.
        backgroundMap.gameObject.SetActive(false);
        // A nonzero LoadGame preference means a save should be loaded; LoadGame clears it again so
        // the next scene start makes a new game.
        playerFactionid = PlayerPrefs.GetInt("LoadGame", 0);
        if (playerFactionid != 0)
        {
            //this is now a load game
            LoadGame();
            return;
        }
        // Update does nothing until this flag is true.
        gameLoaded = true;
        //two options: pick faction order and controlled faction(1) or select completely at random(2)
        //(2) allows pretend lore moments like Discord taking Shiny faction after Sombra is killed
        //(1) means the standard Order V Chaos
        officersByName = officerHandler.LoadOfficers();
        // Map size comes from preferences, with defaults of 300 nodes on a 25 by 25 area.
        nodes = nodeHandler.GenerateMap(PlayerPrefs.GetInt("nodeAmount", 300), PlayerPrefs.GetInt("mapWidth", 25), PlayerPrefs.GetInt("mapHeight", 25), mapIsCustom);
        playerFactionid = PlayerPrefs.GetInt("faction", playerFactionid);
        // A random preference of 0 keeps the fixed thirteen-faction setup; any other value draws
        // leaders at random.
        int rand = PlayerPrefs.GetInt("random", 0);
        if (rand == 0)
        {
            randomFactions = false;
            factionAmount = 13;
        }
        else
        {
            randomFactions = true;
            factionAmount = PlayerPrefs.GetInt("factionAmount", factionAmount);
            // The fallback string is not a key in officersByName, so ChooseFactionLeaders keeps
            // its random pick for slot 0 when no character was chosen.
            chosenCharacterName = PlayerPrefs.GetString("character", "this is not a name and should not exist in the dictionary");
            // In random mode the human is faction 0, whose leader slot receives the chosen
            // character; ClaimStartingCities compares owner ids with this value to place the
            // camera.
            playerFactionid = 0;
            // Clamps the faction count so that enough distinct leaders can be drawn; for example,
            // a request for 250 factions with 200 officers becomes 200.
            if (factionAmount > officersByName.Count)
            {
                factionAmount = officersByName.Count;
            }
        }
        List<Officer> factionLeaders = ChooseFactionLeaders(factionAmount);
        players = playerHandler.CreatePlayers(factionLeaders);

        // In fixed mode, every non-leader officer whose stored player id equals a faction index
        // joins that faction and leaves the neutral pool. In random mode the test is always false,
        // so every non-leader stays neutral.
        for (int i = 0; i < factionAmount; i++)
        {
            foreach (Officer ofc in officersByName.Values)
            {
                if (!randomFactions && ofc.GetPlayerId() == i && !ofc.isFactionLeader)
                {
                    players[i].AddOfficer(ofc);
                    neutralOfficerNames.Remove(ofc.GetName());
                }
            }
        }
        // Officers left in the pool are marked with the neutral faction id 999, which SeekOfficers
        // and RecruitOfficer test for.
        foreach(string ofcname in neutralOfficerNames)
        {
            officersByName[ofcname].factionId = 999;
        }
        //once cities are generated assign each faction one and give player control of the city they started with
        ClaimStartingCities();
        // The background image is shown only when the first node carries this name; PlayerTurn
        // repeats the check when a save is loaded.
        if (nodes[0].GetComponent<Node>().GetName() == "Canterlot")
        {
            backgroundMap.gameObject.SetActive(true);
        }
        // Caches every Connection so that RecolorConnections can repaint them at the start of each
        // turn.
        GameObject[] connectionObj = GameObject.FindGameObjectsWithTag("Connection");
        for (int i = 0; i < connectionObj.Length; i++)
        {
            connections.Add(connectionObj[i].GetComponent<Connection>());
        }
        // Raises turn from 0 to 1, so the salary payment in PlayerTurn is skipped on the opening
        // turn.
        PlayerTurn();
        uiHandler.UpdateUnitsList();
    }
    /// <summary>
    /// Returns one leader per faction slot, in slot order. It marks each chosen leader with
    /// isFactionLeader and, as a side effect, replaces neutralOfficerNames with the names that were
    /// not chosen.
    /// </summary>
    private List<Officer> ChooseFactionLeaders(int amount)
    {
        List<Officer> newFactionLeaders = new List<Officer>();
        List<string> offNames = new List<string>(officersByName.Keys);
        if (randomFactions)
        {
            for (int i = 0; i < amount; i++)
            {
                // Draws from the names still left; in slot 0 a valid chosen character replaces the
                // draw, and the drawn officer simply stays in the list.
                Officer newLeader = officersByName[offNames[Random.Range(0, offNames.Count)]];
                if (i == 0 && chosenCharacterName != null)
                {
                    if (officersByName.ContainsKey(chosenCharacterName))
                    {
                        newLeader = officersByName[chosenCharacterName];
                    }
                }
                // Removing the name stops one officer from leading two factions. With 200 names
                // and 13 slots, 187 names remain and become the neutral pool.
                offNames.Remove(newLeader.GetName());
                newFactionLeaders.Add(newLeader);
                newLeader.isFactionLeader = true;
            }
        } else
        {
            for (int i = 0; i < amount; i++)
            {
                int leaderOfficerId = -1;
                // Each fixed slot maps to a set officer id; a slot index above 12 leaves
                // leaderOfficerId at -1, and that value is passed to GetOfficerById unchanged.
                switch (i)
                {
                    case 0:
                        leaderOfficerId = 0;
                        break;
                    case 1:
                        leaderOfficerId = 157;
                        break;
                    case 2:
                        leaderOfficerId = 148;
                        break;
                    case 3:
                        leaderOfficerId = 6;
                        break;
                    case 4:
                        leaderOfficerId = 7;
                        break;
                    case 5:
                        leaderOfficerId = 44;
                        break;
                    case 6:
                        leaderOfficerId = 146;
                        break;
                    case 7:
                        leaderOfficerId = 150;
                        break;
                    case 8:
                        leaderOfficerId = 47;
                        break;
                    case 9:
                        leaderOfficerId = 53;
                        break;
                    case 10:
                        leaderOfficerId = 132;
                        break;
                    case 11:
                        leaderOfficerId = 145;
                        break;
                    case 12:
                        leaderOfficerId = 198;
                        break;
                }
                Officer newLeader = officerHandler.GetOfficerById(leaderOfficerId);
                offNames.Remove(newLeader.GetName());
                newFactionLeaders.Add(newLeader);
                newLeader.isFactionLeader = true;
            }
        }
        // The pool now holds the same list object that was pruned above.
        neutralOfficerNames = offNames;
        return newFactionLeaders;
    }
    private void ClaimStartingCities()
    {
        //custom maps are expected to have factions already on their home City node
        if (mapIsCustom && !randomFactions)
        {
            foreach (Player plr in players.Values)
            {
                foreach (GameObject nodeObj in nodes.Values)
                {
                    // Every player is checked against every node, so the cost grows with players
                    // times nodes.
                    if (plr.GetPlayerId() == nodeObj.GetComponent<Node>().GetOwnerId())
                    {
                        nodeObj.GetComponent<Node>().SetOwner(plr);
                        if (nodeObj.GetComponent<Node>().GetType() == "City")
                        {
                            List<Officer> tempOfficers = plr.GetOfficers();
                            // Sorts by Fri+Mag+Pow, highest first, so the strongest officer who is
                            // not yet a governor takes the city; for example, 60+40+70=170 goes
                            // before 50+50+50=150.
                            tempOfficers.Sort((p1, p2) => (p2.GetFri() + p2.GetMag() + p2.GetPow()).CompareTo(p1.GetFri() + p1.GetMag() + p1.GetPow()));
                            foreach (Officer ofc in tempOfficers)
                            {
                                if (!ofc.isGovernor)
                                {
                                    nodeObj.GetComponent<Node>().SetGovernor(ofc);
                                    break;
                                }
                            }
                        }
                        // Centers the camera on the human faction's node while keeping the
                        // camera's own z, so the view depth does not change.
                        if (nodeObj.GetComponent<Node>().GetOwnerId() == playerFactionid)
                        {
                                Vector3 position = new Vector3(nodeObj.transform.position.x, nodeObj.transform.position.y, mainCamera.transform.position.z);
                                mainCamera.transform.position = position;
                        }
                    }
                }
            }
        }
        //non custom maps will generate a new map so we need to claim our starting cities
        //and possibly be preceded by other nations, at least if they were created further up the function call
        else
        {
            //start by making every node have no owner, we'll be assigning some after
            foreach (GameObject nodeObj in nodes.Values)
            {
                // Every node is first given to the neutral player 999, so the owner test of 999
                // below means "not yet claimed".
                nodeObj.GetComponent<Node>().SetOwner(playerHandler.GetPlayer(999));
            }
            foreach (KeyValuePair<int, Player> plr in players)
            {
                // The neutral player gets no starting city.
                if (!plr.Value.isNeutral)
                {
                    bool claimed = false;
                    Node randomCityNode = nodes[Random.Range(0, nodes.Count)].GetComponent<Node>();
                    int attempts = 100;
                    int iterations = 0;
                    // Draws random nodes until it finds an unclaimed City. After more than 100
                    // draws, any unclaimed node is accepted, so a faction can start on a non-city
                    // node when few cities are free.
                    while (!claimed)
                    {
                        randomCityNode = nodes[Random.Range(0, nodes.Count)].GetComponent<Node>();
                        if (randomCityNode.GetType() == "City" && randomCityNode.GetOwnerId() == 999)
                        {
                            claimed = true;
                        }
                        if (iterations > attempts && randomCityNode.GetOwnerId() == 999)
                        {
                            claimed = true;
                        }
                        iterations++;
                    }
                    randomCityNode.SetOwner(plr.Value);
                    // The faction leader governs the starting city from the first turn.
                    randomCityNode.SetGovernor(plr.Value.GetFactionLeader());
                    string logMsg = plr.Value.GetFactionLeader().GetName() + " has raised their banner at " + randomCityNode.GetName() + "!";
                    uiHandler.LogMessage(logMsg, plr.Value.GetPlayerColor());
                    // The camera moves only for the human faction's city.
                    if (randomCityNode.GetOwnerId() == playerFactionid)
                        {
                            Vector3 location = new Vector3(randomCityNode.transform.position.x, randomCityNode.transform.position.y, mainCamera.transform.position.z);
                            mainCamera.transform.position = location;
                        }
                }
            }
        }
    }
    // Update is called once per frame
    void Update()
    {
        // requirePlayerInput halts all of the steps below while a pre-battle view or battle report
        // is open. Several steps can run in the same frame; AiTurn sets processingDiplomacy, so
        // the first proposal step happens in that same frame.
        if (gameLoaded && !requirePlayerInput)
        {
            if (playerTurnFinished)
            {
                playerTurnFinished = false;
                AiTurn();
            }
            if (processingDiplomacy)
            {
                ProcessProposal();
            }
            if (processingUnitActions)
            {
                // One stage of the head unit runs per frame. Stages 1 and 3 move on by themselves,
                // but a fight shown to the human sets requirePlayerInput, which stops the queue on
                // the next frame.
                if (unitQueue.Count != 0)
                {
                    switch (unitQueueStage)
                    {
                        case 0:
                            ProcessUnitAction(unitQueueStage);
                            break;
                        case 1:
                            ProcessStage1();
                            break;
                        case 2:
                            ProcessUnitAction(unitQueueStage);
                            break;
                        case 3:
                            ProcessStage3();
                            break;
                        case 4:
                            ProcessUnitAction(unitQueueStage);
                            // Returns to stage 0 so the next head of the queue starts with its
                            // combat check.
                            unitQueueStage = 0;
                            break;
                        default:
                            break;
                    }
                }
                // An empty queue ends the round: every node generates resources, diplomacy
                // counters advance, and the next human turn begins.
                if (unitQueue.Count == 0)
                {
                    processingUnitActions = false;
                    foreach (GameObject nodeObj in nodes.Values)
                    {
                        nodeObj.GetComponent<Node>().GenerateResources();
                    }
                    diplomacyHandler.DiploTurnChanged();
                    PlayerTurn();
                }
            }
        }
    }
    /// <summary>
    /// With load set, the turn counter, the officer cooldowns and the salaries stay untouched, so
    /// loading a save does not advance or charge the game.
    /// </summary>
    public void PlayerTurn(bool load = false)
    {
        RecolorConnections();
        uiHandler.ResetOfficerVisits();
        if (!load)
        {
            //player turn wake, each officer gets their cooldown reduced by 1
            foreach (Officer ofc in officersByName.Values)
            {
                // Cooldowns of every officer tick down, whatever faction they serve, including
                // neutral officers.
                ofc.ModifyCooldown(-1);
            }
            turn += 1;
        }
        else
        {
            if (nodes[0].GetComponent<Node>().GetName() == "Canterlot")
            {
                backgroundMap.gameObject.SetActive(true);
            }
        }
        // Clears any units left in the queue from the previous round.
        unitQueue.Clear();
        //figure out which faction is human
        //if nonstop is enabled, don't check for players turn
        if (nonstopEnabled == true)
        {
            PlayerTurnFinished();
            return;
        }
        // In observer mode no faction is set up as human; the game waits for PlayerTurnFinished.
        if (PlayerPrefs.GetInt("observer") == 1)
        {
            playerTurn = true;
            return;
        }
        // Stops at the first human player found. If no player is human, currentPlayer is left
        // pointing at the last player iterated.
        foreach (Player plr in players.Values)
        {
            currentPlayer = plr;
            if (currentPlayer.isHuman)
            {
                // A defeated human only gets the turn flag, returning before governors, salaries
                // and the active list.
                if (currentPlayer.defeated)
                {
                    playerTurn = true;
                    return;
                }
                //automated governorship
                if (PlayerPrefs.GetInt("AutoGovernor") == 1)
                {
                    currentPlayer.UpdateOwnedCitiesCount();
                    foreach(Node nd in currentPlayer.ownedNodes)
                    {
                        if (nd.GetType() == "City" && nd.GetGovernor() == null)
                        {
                            List<Officer> tempOfficers = currentPlayer.GetOfficers();
                            tempOfficers.Sort((p1, p2) => (p2.GetFri() + p2.GetMag() + p2.GetPow()).CompareTo(p1.GetFri() + p1.GetMag() + p1.GetPow()));
                            foreach (Officer ofc in tempOfficers)
                            {
                                if (!ofc.isGovernor)
                                {
                                    nd.SetGovernor(ofc);
                                    break;
                                }
                            }
                        }
                        // Waypoints are staffed only when population is above 6000, officers
                        // outnumber twice the owned cities, and more than 4 nodes are owned; for
                        // example, 3 cities, 7 officers and 5 nodes qualify.
                        if (nd.GetType() == "Waypoint" && nd.GetGovernor() == null && nd.GetPopulation() > 6000
                            && currentPlayer.GetOfficers().Count > currentPlayer.GetOwnedCitiesCount() * 2 && currentPlayer.ownedNodes.Count > 4)
                        {
                            //if we have more officers than enough to staff every city, and we control more than 4 locations,
                            //staff waypoints with officers
                            List<Officer> tempOfficers = currentPlayer.GetOfficers();
                            // The lambda parameters are swapped, so this sort runs from weakest to
                            // strongest and the weakest free officer takes the waypoint.
                            tempOfficers.Sort((p2, p1) => (p2.GetFri() + p2.GetMag() + p2.GetPow()).CompareTo(p1.GetFri() + p1.GetMag() + p1.GetPow()));
                            foreach (Officer ofc in tempOfficers)
                            {
                                if (!ofc.isGovernor)
                                {
                                    nd.SetGovernor(ofc);
                                    break;
                                }
                            }
                        }
                    }
                }
                playerTurn = true;
                //pay officer salaries unless it's the starting turn as player would have no gold
                //and would be auto defeated, if loading a save we also must skip this
                if (turn != 1 && !load)
                {
                    currentPlayer.PayOfficerSalaries();
                }
                if (!activePlayers.Contains(currentPlayer.GetPlayerId()) && !currentPlayer.defeated)
                {
                    activePlayers.Add(currentPlayer.GetPlayerId());
                }
                // The break below ends the search after the first human player.
                uiHandler.UpdateUnitsList();
                break;
            }
        }
    }
    /// <summary>
    /// Runs every AI faction that is not defeated and not neutral, in dictionary order. Each one
    /// pays salaries, may seek officers, appoints governors, may build, disbands and raises units,
    /// retargets siege units and may make a diplomacy proposal. processingDiplomacy is set only
    /// after all of them are done.
    /// </summary>
    private void AiTurn()
    {
        //cycle to each AI faction first, we will do decision making for each of them
        foreach (Player plr in players.Values)
        {
            currentPlayer = plr;
            if (!currentPlayer.isHuman && !currentPlayer.defeated && !currentPlayer.isNeutral)
            {
                if (!activePlayers.Contains(currentPlayer.GetPlayerId()))
                {
                    activePlayers.Add(currentPlayer.GetPlayerId());
                }
                currentPlayer.PayOfficerSalaries();
                //seek more officers if we control more locations than our officer count
                if (currentPlayer.ownedNodes.Count + 6 > currentPlayer.GetOfficers().Count && currentPlayer.GetGold() > 400)
                {
                    SeekOfficers();
                }
                currentPlayer.UpdateOwnedCitiesCount();
                foreach (Node nd in currentPlayer.ownedNodes)
                {
                    if (nd.GetType() == "City" && nd.GetGovernor() == null)
                    {
                        List<Officer> tempOfficers = currentPlayer.GetOfficers();
                        tempOfficers.Sort((p1, p2) => (p2.GetFri() + p2.GetMag() + p2.GetPow()).CompareTo(p1.GetFri() + p1.GetMag() + p1.GetPow()));
                        foreach (Officer ofc in tempOfficers)
                        {
                            if (!ofc.isGovernor)
                            {
                                nd.SetGovernor(ofc);
                                break;
                            }
                        }
                    }
                    if (nd.GetType() == "Waypoint" && nd.GetGovernor() == null && nd.GetPopulation() > 6000
                        && currentPlayer.GetOfficers().Count > currentPlayer.GetOwnedCitiesCount() * 2 && currentPlayer.ownedNodes.Count > 4)
                    {
                        //if we have more officers than enough to staff every city, and we control more than 4 locations,
                        //staff waypoints with officers
                        List<Officer> tempOfficers = currentPlayer.GetOfficers();
                        tempOfficers.Sort((p2, p1) => (p2.GetFri() + p2.GetMag() + p2.GetPow()).CompareTo(p1.GetFri() + p1.GetMag() + p1.GetPow()));
                        foreach (Officer ofc in tempOfficers)
                        {
                            if (!ofc.isGovernor)
                            {
                                nd.SetGovernor(ofc);
                                break;
                            }
                        }
                    }
                }
                // Up to four build attempts. The second pair runs only if gold is still above 2000
                // after the first, and each attempt may build nothing: the node may not be a city,
                // the building may be capped, or the cost may not be covered.
                if (currentPlayer.GetGold() > 2000)
                {
                    AiBuildBuilding();
                    AiBuildBuilding();
                    if (currentPlayer.GetGold() > 2000)
                    {
                        AiBuildBuilding();
                        AiBuildBuilding();
                    }
                }
                //first loop, we go through their troops, we disband defensive units that have no enemies at their node,
                //then raise new armies if cities meet military cap or enemies are adjacent
                List<Unit> unitToDisband = new List<Unit>();
                // Defensive units (AIGoal 1) whose node holds no unit of another owner are
                // collected, then disbanded after the scan so the lists being walked are not
                // changed during the loop.
                foreach (int id in currentPlayer.units)
                {
                    Unit tempUnit = unitHandler.GetUnit(id);
                    if (tempUnit != null && tempUnit.AIGoal == 1)
                    {
                        Node currNode = tempUnit.GetCurrentNode();
                        bool onlyOwnUnits = true;
                        foreach (int uid in currNode.units)
                        {
                            if (unitHandler.GetUnit(uid) != null && unitHandler.GetUnit(uid).GetOwner() != tempUnit.GetOwner())
                            {
                                onlyOwnUnits = false;
                                break;
                            }
                        }
                        if (onlyOwnUnits)
                        {
                            unitToDisband.Add(tempUnit);
                        }
                    }
                }
                foreach (Unit unit in unitToDisband)
                {
                    unit.Disband();
                }
                foreach (Node nd in currentPlayer.ownedNodes)
                {
                    // A guard unit is raised when the garrison is above 80% of its cap and above
                    // 500; for example, cap 1000 with 850 troops raises a unit of 850, and the
                    // garrison drops to 0.
                    if (nd.GetGarrison() > nd.GetGarrisonCap() * 0.8 && nd.GetGarrison() > 500)
                    {
                        //raise guard unit
                        Unit newUnit = AIRaiseUnitAtNode(nd);
                        newUnit.AIGoal = 0;
                        List<Officer> tempOfficers = currentPlayer.GetOfficers();
                        tempOfficers.Sort((p1, p2) => (p2.GetFri() + p2.GetMag() + p2.GetPow()).CompareTo(p1.GetFri() + p1.GetMag() + p1.GetPow()));
                        bool c = false;
                        bool f1 = false;
                        bool f2 = false;
                        // The strongest officers who are available and not commanding fill center,
                        // then flank 1, then flank 2; once all three flags are set, later officers
                        // are passed over.
                        foreach (Officer ofc in tempOfficers)
                        {
                            if (!ofc.isCommanding && ofc.IsAvailable())
                            {
                                if (!c)
                                {
                                    newUnit.SetCenterOfficer(ofc);
                                    ofc.ResetTactics();
                                    c = true;
                                }
                                else if (!f1)
                                {
                                    newUnit.SetFlankOfficer1(ofc);
                                    ofc.ResetTactics();
                                    f1 = true;
                                }
                                else if (!f2)
                                {
                                    newUnit.SetFlankOfficer2(ofc);
                                    ofc.ResetTactics();
                                    f2 = true;
                                }
                            }
                        }
                    }
                    //raise army if enemy units are in connected nodes
                    if (nd.GetGarrison() > 500)
                    {
                        foreach (int con in nd.connections)
                        {
                            List<int> tempList = nodes[con].GetComponent<Node>().units;
                            if (tempList.Count > 0)
                            {
                                foreach (int id in tempList)
                                {
                                    // Any foreign unit on a neighbouring node triggers a defensive
                                    // unit. Raising it empties the garrison, so the > 500 test
                                    // stops a second raise from the remaining neighbours.
                                    if (unitHandler.GetUnit(id) != null && unitHandler.GetUnit(id).GetOwner() != currentPlayer && nd.GetGarrison() > 500)
                                    {
                                        //raise defensive unit
                                        Unit newUnit = AIRaiseUnitAtNode(nd);
                                        newUnit.AIGoal = 1;
                                        List<Officer> tempOfficers = currentPlayer.GetOfficers();
                                        tempOfficers.Sort((p1, p2) => (p2.GetFri() + p2.GetMag() + p2.GetPow()).CompareTo(p1.GetFri() + p1.GetMag() + p1.GetPow()));
                                        bool c = false;
                                        bool f1 = false;
                                        bool f2 = false;
                                        foreach (Officer ofc in tempOfficers)
                                        {
                                            if (!ofc.isCommanding && ofc.IsAvailable())
                                            {
                                                if (!c)
                                                {
                                                    newUnit.SetCenterOfficer(ofc);
                                                    ofc.ResetTactics();
                                                    c = true;
                                                }
                                                else if (!f1)
                                                {
                                                    newUnit.SetFlankOfficer1(ofc);
                                                    ofc.ResetTactics();
                                                    f1 = true;
                                                }
                                                else if (!f2)
                                                {
                                                    newUnit.SetFlankOfficer2(ofc);
                                                    ofc.ResetTactics();
                                                    f2 = true;
                                                }
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                //second troop loop, we check for targets for expedition units, we disband expedition units if the targets are captured
                //decide if any units sieging targets have reached required size to capture it, if not, disband them and expect them to be
                //reraised in the units loop
                List<Unit> unitsToDisband = new List<Unit>();
                foreach (int id in currentPlayer.units)
                {
                    Unit tempUnit = unitHandler.GetUnit(id);
                    if (tempUnit != null)
                    {
                        switch (tempUnit.AIGoal)
                        {
                            // A defensive unit checks the neighbours of its origin node. With no
                            // foreign unit there, a unit under 80% of the origin's cap becomes a
                            // siege unit, and a larger one is disbanded.
                            case 1:
                                bool defence = true;
                                foreach (int con in tempUnit.GetOriginNode().connections)
                                {
                                    List<int> tempList = nodes[con].GetComponent<Node>().units;
                                    if (tempList.Count > 0)
                                    {
                                        foreach (int id2 in tempList)
                                        {
                                            if(unitHandler.GetUnit(id2) != null && unitHandler.GetUnit(id2).GetOwner() != currentPlayer)
                                            {
                                                defence = false;
                                            }
                                        }
                                    }
                                }
                                if (defence)
                                {
                                    if (tempUnit.GetSize() < 0.8 * tempUnit.GetOriginNode().GetGarrisonCap())
                                    {
                                        tempUnit.AIGoal = 0;
                                    } else
                                    {
                                        unitsToDisband.Add(tempUnit);
                                    }
                                }
                                break;
                            default:
                                //AI seige unit goal
                                if (tempUnit.GetPathToTarget().Count == 0 || tempUnit.GetPathToTarget()[tempUnit.GetPathToTarget().Count - 1].GetOwnerId() == currentPlayer.GetPlayerId())
                                {
                                    Node nd = nodeHandler.FindHostileNode(tempUnit.GetOriginNode(), tempUnit);
                                    tempUnit.SetTargetNode(nd);
                                }
                                // A siege unit is disbanded when it is under 50% of its origin's
                                // cap, or under 80% while it has no center officer (id -1). For
                                // example, with cap 1000, a unit of 600 without a center officer
                                // is disbanded.
                                if (tempUnit.GetSize() < 0.5 * tempUnit.GetOriginNode().GetGarrisonCap() || (tempUnit.GetSize() < (0.8 * tempUnit.GetOriginNode().GetGarrisonCap()) && tempUnit.centerOfficer == -1))
                                {
                                    bool any = false;
                                    foreach (int iD in tempUnit.GetCurrentNode().GetUnits())
                                    {
                                        Unit tempu = unitHandler.GetUnit(iD);
                                        if (tempu != null && tempu.GetOwner() != currentPlayer)
                                        {
                                            any = true;
                                        }
                                    }
                                    // AIGoal is reset to 0 only when no foreign unit shares its
                                    // node.
                                    if (!any)
                                    {
                                        tempUnit.AIGoal = 0;
                                    }
                                    unitsToDisband.Add(tempUnit);
                                }
                                break;
                        }
                    }
                }
                foreach (Unit unit in unitsToDisband)
                {
                    unit.Disband();
                }
                // A single roll of 0..19 drives three separate branches: under 3 (15%), exactly 5
                // (5%) and exactly 7 (5%).
                int diploRoll = Random.Range(0, 20);
                //3 in 20 chance to make a proposal to the owner of a hostile node
                if (diploRoll < 3)
                {
                    Node randNode = null;
                    if (currentPlayer.ownedNodes.Count > 0)
                    {
                        randNode = nodeHandler.FindHostileNodeDiplo(currentPlayer.ownedNodes[Random.Range(0, currentPlayer.ownedNodes.Count)], 9999999);
                    } else
                    {
                        // A faction with no owned nodes is flagged as defeated here instead of
                        // making a proposal.
                        currentPlayer.defeated = true;
                    }
                    if (randNode != null)
                    {
                        int proposerId = currentPlayer.GetPlayerId();
                        int receiverId = randNode.GetOwnerId();
                        // The receiver must be neither the neutral id nor flagged neutral, and its
                        // ceasefire counter must be under 3 and not the value 999.
                        if (receiverId != 999 && diplomacyHandler.GetCeasefireInt(proposerId, receiverId) < 3 && diplomacyHandler.GetCeasefireInt(proposerId, receiverId) != 999 && !players[receiverId].isNeutral)
                        {
                            int relval = diplomacyHandler.GetRelation(proposerId, receiverId);
                            // The relation value picks the proposal type: -40..50 gives 1, 50..150
                            // gives 2, 150..250 gives 3, over 500 gives 4. The open bounds mean
                            // values of exactly 50 or 150, anything from 250 to 500, or anything
                            // at or below -40 produce no proposal.
                            if (relval < 50 && relval > -40)
                            {
                                diplomacyHandler.MakeProposal(proposerId, receiverId, 1);
                            }
                            else if (relval < 150 && relval > 50)
                            {
                                diplomacyHandler.MakeProposal(proposerId, receiverId, 2);
                            }
                            else if (relval < 250 && relval > 150)
                            {
                                diplomacyHandler.MakeProposal(proposerId, receiverId, 3);
                            }
                            else if (relval > 500)
                            {
                                diplomacyHandler.MakeProposal(proposerId, receiverId, 4);
                            }
                        }
                    }
                }
                //5% chance to make a proposal to a random active faction
                if (diploRoll == 5)
                {
                    int proposerId = currentPlayer.GetPlayerId();
                    // The list always contains the current AI, because it was added above; the
                    // check below drops self-picks and defeated targets.
                    int receiverId = activePlayers[Random.Range(0, activePlayers.Count)];
                    if (!players[receiverId].defeated && players[receiverId] != currentPlayer)
                    {
                        if (diplomacyHandler.GetCeasefireInt(proposerId, receiverId) != 999)
                        {
                            int relval = diplomacyHandler.GetRelation(proposerId, receiverId);
                            if (relval < 50 && relval > -40)
                            {
                                diplomacyHandler.MakeProposal(proposerId, receiverId, 1);
                            }
                            else if (relval < 150 && relval > 50)
                            {
                                diplomacyHandler.MakeProposal(proposerId, receiverId, 2);
                            }
                            else if (relval < 250 && relval > 150)
                            {
                                diplomacyHandler.MakeProposal(proposerId, receiverId, 3);
                            }
                            else if (relval > 250)
                            {
                                diplomacyHandler.MakeProposal(proposerId, receiverId, 4);
                            }
                        }
                    }
                }
                //a rare event to try to do a different diplomacy action, based on relationship values
                if (diploRoll == 7)
                {
                    int proposerId = currentPlayer.GetPlayerId();
                    int receiverId = activePlayers[Random.Range(0, activePlayers.Count)];
                    if (!players[receiverId].defeated && players[receiverId] != currentPlayer && diplomacyHandler.GetCeasefireInt(proposerId, receiverId) != 999
                        && !players[receiverId].isNeutral)
                    {
                        int relval = diplomacyHandler.GetRelation(proposerId, receiverId);
                        // prop is 0, 1 or 2. With relation under 50: 0 or 1 gives type 8, and 2
                        // targets one of the receiver's non-leader officers when it has more than
                        // 3. With relation over 150 the switch below applies; from 50 to 150
                        // nothing happens.
                        int prop = Random.Range(0, 3);
                        if (relval < 50)
                        {
                            if (prop < 2)
                            {
                                diplomacyHandler.MakeProposal(proposerId, receiverId, 8);
                            }
                            else if (prop == 2)
                            {
                                List<Officer> tempOfficers = playerHandler.GetPlayer(receiverId).officers;
                                if (tempOfficers.Count > 3)
                                {
                                    Officer targOff = tempOfficers[Random.Range(0, playerHandler.GetPlayer(receiverId).officers.Count)];
                                    if (!targOff.isFactionLeader)
                                    {
                                        diplomacyHandler.MakeProposal(proposerId, receiverId, 9, targOff.GetOfficerId()); //TARGETED OFFICER PURCHASE
                                    }
                                }
                            }
                        }
                        else if (relval > 150)
                        {
                            switch (prop)
                            {
                                default:
                                    break;
                                case 0:
                                    if (currentPlayer.GetGold() > 2000)
                                    {
                                        diplomacyHandler.MakeProposal(proposerId, receiverId, 6); //ANON OFFICER PURCHASE
                                    }
                                    break;
                                case 1:
                                    // Offers one of its own non-leader officers only when officers
                                    // exceed owned nodes by more than 5.
                                    if (currentPlayer.officers.Count > currentPlayer.ownedNodes.Count + 5)
                                    {
                                        Officer targOff = currentPlayer.officers[Random.Range(0, currentPlayer.officers.Count)];
                                        if (!targOff.isFactionLeader)
                                        {
                                            diplomacyHandler.MakeProposal(proposerId, receiverId, 7, targOff.GetOfficerId()); //TARGETED OFFICER FAVOR PURCHASE
                                        }
                                    }
                                    break;
                                case 2:
                                    if (currentPlayer.GetGold() < 2000)
                                    {
                                        diplomacyHandler.MakeProposal(proposerId, receiverId, 8);
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
        }
        // Update now calls ProcessProposal every frame until the diplomacy handler reports that it
        // is done.
        processingDiplomacy = true;
    }
    private void ActionPhase()
    {
        //gets us ready for moving units each turn, we make a list of all units (including ones captured or disbanded)
        foreach (GameObject unitObj in GameObject.FindGameObjectsWithTag("Unit"))
        {
            unitQueue.Add(unitObj.GetComponent<Unit>());
        }
        //we move to unit action loop now, combat and movement occurs
        processingUnitActions = true;
    }
    /// <summary>
    /// Resolves the stage-0 fight that was paused for the human. It must run after the pre-battle
    /// view has closed, because CombatCalculation reads combatPlayerTactics, which
    /// SelectPlayerTactics sets.
    /// </summary>
    private void ProcessStage1()
    {
        //we should process player battle report for stage 0 here, we want to pause at this stage
        if (stage0Enemy != null)
        {
            Unit attacker = stage0Attacker;
            List<Unit> forDisband = new List<Unit>();
            CombatCalculation(attacker, stage0Enemy);
            // Units under one troop are disbanded, and capture is then tried from the node of each
            // of the two units.
            if (stage0Enemy.GetSize() < 1)
            {
                forDisband.Add(stage0Enemy);
            }
            if (attacker.GetSize() < 1)
            {
                forDisband.Add(attacker);
            }
            foreach (Unit val in forDisband)
            {
                val.Disband();
            }
            if (stage0Attacker != null)
            {
                TryCaptureNode(stage0Attacker);
            }
            if (stage0Enemy != null)
            {
                TryCaptureNode(stage0Enemy);
            }
        }
        // Moves to stage 2 directly; AdvanceUnitQueueStage only acts on stages 1 and 3, so a later
        // call to it does not skip stage 2.
        unitQueueStage = 2;
        return;
    }
    /// <summary>
    /// Same as ProcessStage1, but for the fight stored during the movement stage, then moves on to
    /// stage 4.
    /// </summary>
    private void ProcessStage3()
    {
        //we should process player battle report for stage 1 here, we want to pause at this stage as well
        if (stage1Enemy != null)
        {
            Unit attacker = stage1Attacker;
            List<Unit> forDisband = new List<Unit>();
            CombatCalculation(attacker, stage1Enemy);
            if (stage1Enemy.GetSize() < 1)
            {
                forDisband.Add(stage1Enemy);
            }
            if (attacker.GetSize() < 1)
            {
                forDisband.Add(attacker);
            }
            foreach (Unit val in forDisband)
            {
                val.Disband();
            }
            if (stage1Attacker != null)
            {
                TryCaptureNode(stage1Attacker);
            }
            if (stage1Enemy != null)
            {
                TryCaptureNode(stage1Enemy);
            }
        }
        unitQueueStage = 4;
        return;
    }
    /// <summary>
    /// A node changes hands only when no unit of its current owner with size above 0 is present.
    /// The first unit in the node's list that has no ceasefire with the owner takes it, and the
    /// break stops at one capture.
    /// </summary>
    private void TryCaptureNode(Unit currentUnit)
    {
        //make sure node has no enemies before capturing it
        Node enterNode = currentUnit.GetCurrentNode();
        List<int> potentialEnemies = enterNode.GetUnits();
        if (potentialEnemies.Count > 0)
        {
            bool friendlyExist = false;
            foreach (int unitId in potentialEnemies)
            {
                Unit enemyUnit = unitHandler.GetUnit(unitId);
                if (enemyUnit != null && enemyUnit.GetOwner() == enterNode.GetOwner() && enemyUnit.GetSize() > 0)
                {
                    friendlyExist = true;
                }
            }
            if (!friendlyExist)
            {
                foreach (int unitId in potentialEnemies)
                {
                    Unit enemyUnit = unitHandler.GetUnit(unitId);
                    if (enemyUnit != null && !diplomacyHandler.HasCeasefire(enemyUnit.GetOwner().GetPlayerId(), enterNode.GetOwnerId()))
                    {
                        // The capture clears the governor, sets the capturer's action points to 0
                        // so it stops this round, and costs 10 relation with the old owner.
                        Player oldOwner = enterNode.GetOwner();
                        enterNode.SetOwner(enemyUnit.GetOwner());
                        oldOwner.ownedNodes.Remove(enterNode);
                        enterNode.SetGovernor(null);
                        enemyUnit.SetActionPoints(0);
                        diplomacyHandler.ModifyRelation(oldOwner.GetPlayerId(), enemyUnit.GetOwner().GetPlayerId(), -10);
                        // Losing the last node defeats a non-neutral owner, which also disbands
                        // its units and hands out its officers.
                        if (oldOwner.ownedNodes.Count == 0 && !oldOwner.isNeutral)
                        {
                            string logMsg = oldOwner.GetFactionLeader().GetName() + " has been defeated!";
                            uiHandler.LogMessage(logMsg, oldOwner.GetPlayerColor());
                            PlayerDefeated(oldOwner, enemyUnit.GetOwner());
                        }
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Handles stage 0, 2 or 4 for the head unit unitQueue[0]; stages 1 and 3 are handled
    /// elsewhere.
    /// </summary>
    private void ProcessUnitAction(int stage)
    {
        Unit currentUnit = unitQueue[0];
        switch (stage)
        {
            default:
                break;
            case 0:
                // The stage-0 pair is cleared first, so ProcessStage1 only resolves a fight found
                // during this call.
                stage0Enemy = null;
                stage0Attacker = null;
                //battles are at node where unit currently is
                if (currentUnit != null)
                {
                    Node battleNode = currentUnit.GetCurrentNode();
                    List<int> enemies = battleNode.GetUnits();
                    // Only units with action points start fights.
                    if (currentUnit.GetActionPoints() > 0)
                    {
                        List<Unit> forDisband = new List<Unit>();
                        foreach (int enemyId in enemies)
                        {
                            Unit enemyUnit = unitHandler.GetUnit(enemyId);
                            if (enemyUnit != null && enemyUnit.GetOwner() != currentUnit.GetOwner()
                                && !diplomacyHandler.HasCeasefire(enemyUnit.GetOwner().GetPlayerId(), currentUnit.GetOwner().GetPlayerId()))
                            {
                                // At most one fight per unit per stage, because of the break
                                // below. If a human owns either side, the fight is stored and
                                // shown in the pre-battle view for stage 1 to resolve; AI-only
                                // fights are resolved at once.
                                if (currentUnit != null && enemyUnit != null && currentUnit.GetSize() > 0 && enemyUnit.GetSize() > 0)
                                {
                                    //stage 0 combat uses combat decisions if a human unit is involved
                                    if (currentUnit.GetOwner().isHuman)
                                    {
                                        stage0Enemy = enemyUnit;
                                        stage0Attacker = currentUnit;
                                        PreBattle(currentUnit, enemyUnit);
                                    }
                                    else if (enemyUnit.GetOwner().isHuman)
                                    {
                                        stage0Enemy = currentUnit;
                                        stage0Attacker = enemyUnit;
                                        PreBattle(enemyUnit, currentUnit);
                                    }
                                    else
                                    {
                                        CombatCalculation(currentUnit, enemyUnit);
                                        if (enemyUnit.GetSize() < 1)
                                        {
                                            forDisband.Add(enemyUnit);
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                        // The acting unit is added to the disband list too if the fight left it
                        // with under one troop.
                        if (currentUnit.GetSize() < 1)
                        {
                            forDisband.Add(currentUnit);
                        }
                        foreach (Unit val in forDisband)
                        {
                            val.Disband();
                        }
                    }
                }
                // Stage 1 always follows, even when no fight was found; it then does nothing.
                unitQueueStage = 1;
                break;
            case 2:
                stage1Enemy = null;
                stage1Attacker = null;
                if (currentUnit != null)
                {
                    Node battleNode = currentUnit.GetCurrentNode();
                    List<int> enemies = battleNode.GetUnits();
                    List<Node> movePath = currentUnit.GetPathToTarget();
                    // A unit moves only while it has action points and a non-empty path.
                    if (currentUnit.GetActionPoints() > 0 && movePath.Count > 0)
                    {
                        //movement phase as long as unit has AP
                        if (currentUnit.GetOwner().GetPlayerId() != movePath[0].GetOwnerId()
                            && diplomacyHandler.HasCeasefire(movePath[0].GetOwnerId(), currentUnit.GetOwner().GetPlayerId())
                            && diplomacyHandler.GetDiploStatus(movePath[0].GetOwnerId(), currentUnit.GetOwner().GetPlayerId()) != "Ally")
                        {
                            currentUnit.UpdatePath(new List<Node>());
                        }
                        else
                        {
                            // The unit leaves the old node's list, enters the new one, and that
                            // node is dropped from the front of its path.
                            currentUnit.GetCurrentNode().RemoveUnit(currentUnit);
                            currentUnit.SetCurrentNode(movePath[0]);
                            currentUnit.GetCurrentNode().AddUnit(currentUnit);
                            movePath.Remove(currentUnit.GetCurrentNode());
                            currentUnit.UpdatePath(movePath);
                        }
                        // One action point is spent whether the unit moved or had its path
                        // cleared.
                        currentUnit.SetActionPoints(currentUnit.GetActionPoints() - 1);
                        battleNode = currentUnit.GetCurrentNode();
                        //once at new node, the node owner raises its garrison to contest it
                        enemies = battleNode.GetUnits();
                        
                        // Entering a hostile node with troops makes its owner raise the whole
                        // garrison as a unit, with the governor as center officer if he is free.
                        if (battleNode.GetOwner() != currentUnit.GetOwner() && !diplomacyHandler.HasCeasefire(battleNode.GetOwnerId(), currentUnit.GetOwner().GetPlayerId()) && battleNode.GetGarrison() > 0)
                        {
                            Unit newUnit = AIRaiseUnitAtNode(battleNode);
                            if (battleNode.GetGovernor() != null)
                            {
                                if (!battleNode.GetGovernor().isCommanding && battleNode.GetGovernor().IsAvailable())
                                {
                                    newUnit.SetCenterOfficer(battleNode.GetGovernor());
                                    if (newUnit.GetCenterOfficer() != null)
                                    {
                                        newUnit.GetCenterOfficer().ResetTactics();
                                    }
                                }
                            }
                        }
                        //list to prevent modifying collection errors in the enemy loop
                        List<Unit> forDisband = new List<Unit>();
                        // As in stage 0, a human-involved fight is stored for stage 3. The break
                        // sits outside the size test, so the loop stops at the first hostile unit
                        // even when either side has size 0.
                        foreach (int enemyId in enemies)
                        {
                            Unit enemyUnit = unitHandler.GetUnit(enemyId);
                            if (enemyUnit != null && enemyUnit.GetOwner() != currentUnit.GetOwner()
                                && !diplomacyHandler.HasCeasefire(enemyUnit.GetOwner().GetPlayerId(), currentUnit.GetOwner().GetPlayerId()))
                            {
                                if (currentUnit != null && enemyUnit != null && currentUnit.GetSize() > 0 && enemyUnit.GetSize() > 0)
                                {
                                    if (currentUnit.GetOwner().isHuman)
                                    {
                                        stage1Enemy = enemyUnit;
                                        stage1Attacker = currentUnit;
                                        PreBattle(currentUnit, enemyUnit);
                                    }
                                    else if (enemyUnit.GetOwner().isHuman)
                                    {
                                        stage1Enemy = currentUnit;
                                        stage1Attacker = enemyUnit;
                                        PreBattle(enemyUnit, currentUnit);
                                    }
                                    else
                                    {
                                        CombatCalculation(currentUnit, enemyUnit);
                                        if (enemyUnit.GetSize() < 1)
                                        {
                                            forDisband.Add(enemyUnit);
                                        }
                                    }
                                }
                                break;
                            }
                        }
                        if (currentUnit.GetSize() < 1)
                        {
                            forDisband.Add(currentUnit);
                        }
                        foreach (Unit val in forDisband)
                        {
                            val.Disband();
                        }
                    }
                }
                // Stage 3 always follows.
                unitQueueStage = 3;
                break;
            case 4:
                if (currentUnit != null)
                {
                    // Capture is checked at the end of every step, not only at the end of the
                    // path.
                    TryCaptureNode(currentUnit);
                    // A stationary unit loses an extra action point here, so units without a path
                    // still leave the queue.
                    if (currentUnit.GetPathToTarget().Count == 0)
                    {
                        currentUnit.SetActionPoints(currentUnit.GetActionPoints() - 1);
                    }
                    // A unit with points left goes to the back of the queue; otherwise its points
                    // are refilled to the cap for the next round.
                    if (currentUnit.GetActionPoints() > 0)
                    {
                        unitQueue.Add(currentUnit);
                    }
                    else
                    {
                        currentUnit.SetActionPoints(currentUnit.GetActionPointCap());
                    }
                }
                // Remove takes the first matching entry, which is the head, so a requeued unit
                // keeps only its new copy at the end.
                unitQueue.Remove(currentUnit);
                break;
        }
    }
    /// <summary>
    /// Fights one exchange between two units. Base losses come from the unit sizes; each of the six
    /// officer pairings adds the part of one side's power roll that beats the other side's
    /// friendship roll. Fortifications, clamping and officer capture follow, and a human-involved
    /// fight ends with a report that pauses the game.
    /// </summary>
    private void CombatCalculation(Unit attacker, Unit defender)
    {
        //each combat should slightly deteriorate relations
        diplomacyHandler.ModifyRelation(defender.GetOwner().GetPlayerId(), attacker.GetOwner().GetPlayerId(), -4);
        Node enterNode = attacker.GetCurrentNode(); //battle node
        float attack = 1 + (attacker.GetAttack() - (int)(0.6 * defender.GetDefence())) / 60; //plus for attacker, minus for defender
        float defence = 1 + (defender.GetAttack() - (int)(0.6 * attacker.GetDefence())) / 60;
        // Base damage is 12% of a random troop count between 60% and 100% of size, scaled by the
        // stat factor. For example, size 1000 draws from 600..999 (the int Random.Range excludes
        // the maximum); a roll of 800 with factor 1 gives 96.
        int refAttackD = (int)(.12 * Random.Range((int)(attacker.GetSize() * .6), attacker.GetSize()) * attack);
        int refDefenceD = (int)(.12 * Random.Range((int)(defender.GetSize() * .6), defender.GetSize()) * defence);
        Officer centerOfficer = attacker.GetCenterOfficer();
        Officer flank1Officer = attacker.GetFlank1Officer();
        Officer flank2Officer = attacker.GetFlank2Officer();
        Officer dCenterOfficer = defender.GetCenterOfficer();
        Officer dFlank1Officer = defender.GetFlank1Officer();
        Officer dFlank2Officer = defender.GetFlank2Officer();
        int aCenterPow = 0;
        int dCenterFri = 0;
        int aFlank1Pow = 0;
        int dFlank1Fri = 0;
        int aFlank2Pow = 0;
        int dFlank2Fri = 0;
        int dCenterPow = 0;
        int aCenterFri = 0;
        int dFlank1Pow = 0;
        int aFlank1Fri = 0;
        int dFlank2Pow = 0;
        int aFlank2Fri = 0;
        string aCenterTactic = "None";
        string dCenterTactic = "None";
        string aFlank1Tactic = "None";
        string dFlank1Tactic = "None";
        string aFlank2Tactic = "None";
        string dFlank2Tactic = "None";
        float aCenterTacticAttackBonus = 1f;
        float aCenterTacticDefenceBonus = 1f;
        float aFlank1TacticAttackBonus = 1f;
        float aFlank1TacticDefenceBonus = 1f;
        float aFlank2TacticAttackBonus = 1f;
        float aFlank2TacticDefenceBonus = 1f;
        float dCenterTacticAttackBonus = 1f;
        float dCenterTacticDefenceBonus = 1f;
        float dFlank1TacticAttackBonus = 1f;
        float dFlank1TacticDefenceBonus = 1f;
        float dFlank2TacticAttackBonus = 1f;
        float dFlank2TacticDefenceBonus = 1f;
        // AI sides draw a random remaining tactic per position, and each drawn tactic is removed
        // from its officer. A human side uses combatPlayerTactics and removes those tactics from
        // its officers.
        if (!attacker.GetOwner().isHuman)
        {
            aCenterTactic = ChooseCombatTactic(centerOfficer);
            aFlank1Tactic = ChooseCombatTactic(flank1Officer);
            aFlank2Tactic = ChooseCombatTactic(flank2Officer);
        }
        else
        {
            aCenterTactic = combatPlayerTactics[0];
            aFlank1Tactic = combatPlayerTactics[1];
            aFlank2Tactic = combatPlayerTactics[2];
            if (attacker.GetCenterOfficer() != null)
            {
                attacker.GetCenterOfficer().RemoveTactic(combatPlayerTactics[0]);
            }
            if (attacker.GetFlank1Officer() != null)
            {
                attacker.GetFlank1Officer().RemoveTactic(combatPlayerTactics[1]);
            }
            if (attacker.GetFlank2Officer() != null)
            {
                attacker.GetFlank2Officer().RemoveTactic(combatPlayerTactics[2]);
            }
        }
        // Tactic names map to attack and defence multipliers; 1 stands for no bonus.
        aCenterTacticAttackBonus = tacticHandler.GetTacticAttackBonus(aCenterTactic);
        aCenterTacticDefenceBonus = tacticHandler.GetTacticDefenceBonus(aCenterTactic);
        aFlank1TacticAttackBonus = tacticHandler.GetTacticAttackBonus(aFlank1Tactic);
        aFlank1TacticDefenceBonus = tacticHandler.GetTacticDefenceBonus(aFlank1Tactic);
        aFlank2TacticAttackBonus = tacticHandler.GetTacticAttackBonus(aFlank2Tactic);
        aFlank2TacticDefenceBonus = tacticHandler.GetTacticDefenceBonus(aFlank2Tactic);
        if (!defender.GetOwner().isHuman)
        {
            dCenterTactic = ChooseCombatTactic(dCenterOfficer);
            dFlank1Tactic = ChooseCombatTactic(dFlank1Officer);
            dFlank2Tactic = ChooseCombatTactic(dFlank2Officer);
        }
        else
        {
            dCenterTactic = combatPlayerTactics[0];
            dFlank1Tactic = combatPlayerTactics[1];
            dFlank2Tactic = combatPlayerTactics[2];
            if (defender.GetCenterOfficer() != null)
            {
                defender.GetCenterOfficer().RemoveTactic(combatPlayerTactics[0]);
            }
            if (defender.GetFlank1Officer() != null)
            {
                defender.GetFlank1Officer().RemoveTactic(combatPlayerTactics[1]);
            }
            if (defender.GetFlank2Officer() != null)
            {
                defender.GetFlank2Officer().RemoveTactic(combatPlayerTactics[2]);
            }
        }
        dCenterTacticAttackBonus = tacticHandler.GetTacticAttackBonus(dCenterTactic);
        dCenterTacticDefenceBonus = tacticHandler.GetTacticDefenceBonus(dCenterTactic);
        dFlank1TacticAttackBonus = tacticHandler.GetTacticAttackBonus(dFlank1Tactic);
        dFlank1TacticDefenceBonus = tacticHandler.GetTacticDefenceBonus(dFlank1Tactic);
        dFlank2TacticAttackBonus = tacticHandler.GetTacticAttackBonus(dFlank2Tactic);
        dFlank2TacticDefenceBonus = tacticHandler.GetTacticDefenceBonus(dFlank2Tactic);
        //COUNTER TACTIC FLAGS
        //this should be run first to the tactics are update based on counter tactics
        bool aCenterCounter = false;
        bool dCenterCounter = false;
        bool aFlank1Counter = false;
        bool dFlank1Counter = false;
        bool aFlank2Counter = false;
        bool dFlank2Counter = false;
        // Counters are checked on opposing positions: center against center, attacker flank 1
        // against defender flank 2, attacker flank 2 against defender flank 1. A countered
        // position has its bonuses capped at 1 and is flagged.
        if (tacticHandler.TacticIsCounter(aCenterTactic, dCenterTactic))
        {
            if (dCenterTacticAttackBonus > 1)
            {
                dCenterTacticAttackBonus = 1;
            }
            if (dCenterTacticDefenceBonus > 1)
            {
                dCenterTacticDefenceBonus = 1;
            }
            dCenterCounter = true;
        }
        if (tacticHandler.TacticIsCounter(dCenterTactic, aCenterTactic))
        {
            if (aCenterTacticAttackBonus > 1)
            {
                aCenterTacticAttackBonus = 1;
            }
            if (aCenterTacticDefenceBonus > 1)
            {
                aCenterTacticDefenceBonus = 1;
            }
            aCenterCounter = true;
        }
        if (tacticHandler.TacticIsCounter(aFlank1Tactic, dFlank2Tactic))
        {
            if (dFlank2TacticAttackBonus > 1)
            {
                dFlank2TacticAttackBonus = 1;
            }
            if (dFlank2TacticDefenceBonus > 1)
            {
                dFlank2TacticDefenceBonus = 1;
            }
            dFlank2Counter = true;
        }
        if (tacticHandler.TacticIsCounter(dFlank2Tactic, aFlank1Tactic))
        {
            if (aFlank1TacticAttackBonus > 1)
            {
                aFlank1TacticAttackBonus = 1;
            }
            if (aFlank1TacticDefenceBonus > 1)
            {
                aFlank1TacticDefenceBonus = 1;
            }
            aFlank1Counter = true;
        }
        if (tacticHandler.TacticIsCounter(aFlank2Tactic, dFlank1Tactic))
        {
            if (dFlank1TacticAttackBonus > 1)
            {
                dFlank1TacticAttackBonus = 1;
            }
            if (dFlank1TacticDefenceBonus > 1)
            {
                dFlank1TacticDefenceBonus = 1;
            }
            dFlank1Counter = true;
        }
        if (tacticHandler.TacticIsCounter(dFlank1Tactic, aFlank2Tactic))
        {
            if (aFlank2TacticAttackBonus > 1)
            {
                aFlank2TacticAttackBonus = 1;
            }
            if (aFlank2TacticDefenceBonus > 1)
            {
                aFlank2TacticDefenceBonus = 1;
            }
            aFlank2Counter = true;
        }
        // Runs after the counter checks, so special effects add to the capped values. Each tactic
        // that was not countered applies its effect to all three positions of its own side, and
        // effects stack; for example, Inspire on two positions gives each position +0.16.
        if (!aCenterCounter)
        {
            List<float> calcs = ProcessTacticBonusEffects(attacker, aCenterTacticAttackBonus, aCenterTacticDefenceBonus, aFlank1TacticAttackBonus, aFlank1TacticDefenceBonus,
                aFlank2TacticAttackBonus, aFlank2TacticDefenceBonus, aCenterTactic);
            aCenterTacticAttackBonus = calcs[0];
            aCenterTacticDefenceBonus = calcs[1];
            aFlank1TacticAttackBonus = calcs[2];
            aFlank1TacticDefenceBonus = calcs[3];
            aFlank2TacticAttackBonus = calcs[4];
            aFlank2TacticDefenceBonus = calcs[5];
        }
        if (!dCenterCounter)
        {
            List<float> calcs = ProcessTacticBonusEffects(defender, dCenterTacticAttackBonus, dCenterTacticDefenceBonus, dFlank1TacticAttackBonus, dFlank1TacticDefenceBonus,
                dFlank2TacticAttackBonus, dFlank2TacticDefenceBonus, dCenterTactic);
            dCenterTacticAttackBonus = calcs[0];
            dCenterTacticDefenceBonus = calcs[1];
            dFlank1TacticAttackBonus = calcs[2];
            dFlank1TacticDefenceBonus = calcs[3];
            dFlank2TacticAttackBonus = calcs[4];
            dFlank2TacticDefenceBonus = calcs[5];
        }
        if (!aFlank1Counter)
        {
            List<float> calcs = ProcessTacticBonusEffects(attacker, aCenterTacticAttackBonus, aCenterTacticDefenceBonus, aFlank1TacticAttackBonus, aFlank1TacticDefenceBonus,
                    aFlank2TacticAttackBonus, aFlank2TacticDefenceBonus, aFlank1Tactic);
            aCenterTacticAttackBonus = calcs[0];
            aCenterTacticDefenceBonus = calcs[1];
            aFlank1TacticAttackBonus = calcs[2];
            aFlank1TacticDefenceBonus = calcs[3];
            aFlank2TacticAttackBonus = calcs[4];
            aFlank2TacticDefenceBonus = calcs[5];
        }
        if (!dFlank1Counter)
        {
            List<float> calcs = ProcessTacticBonusEffects(defender, dCenterTacticAttackBonus, dCenterTacticDefenceBonus, dFlank1TacticAttackBonus, dFlank1TacticDefenceBonus,
                dFlank2TacticAttackBonus, dFlank2TacticDefenceBonus, dFlank1Tactic);
            dCenterTacticAttackBonus = calcs[0];
            dCenterTacticDefenceBonus = calcs[1];
            dFlank1TacticAttackBonus = calcs[2];
            dFlank1TacticDefenceBonus = calcs[3];
            dFlank2TacticAttackBonus = calcs[4];
            dFlank2TacticDefenceBonus = calcs[5];
        }
        if (!aFlank2Counter)
        {
            List<float> calcs = ProcessTacticBonusEffects(attacker, aCenterTacticAttackBonus, aCenterTacticDefenceBonus, aFlank1TacticAttackBonus, aFlank1TacticDefenceBonus,
                aFlank2TacticAttackBonus, aFlank2TacticDefenceBonus, aFlank2Tactic);
            aCenterTacticAttackBonus = calcs[0];
            aCenterTacticDefenceBonus = calcs[1];
            aFlank1TacticAttackBonus = calcs[2];
            aFlank1TacticDefenceBonus = calcs[3];
            aFlank2TacticAttackBonus = calcs[4];
            aFlank2TacticDefenceBonus = calcs[5];
        }
        if (!dFlank2Counter)
        {
            List<float> calcs = ProcessTacticBonusEffects(defender, dCenterTacticAttackBonus, dCenterTacticDefenceBonus, dFlank1TacticAttackBonus, dFlank1TacticDefenceBonus,
                dFlank2TacticAttackBonus, dFlank2TacticDefenceBonus, dFlank2Tactic);
            dCenterTacticAttackBonus = calcs[0];
            dCenterTacticDefenceBonus = calcs[1];
            dFlank1TacticAttackBonus = calcs[2];
            dFlank1TacticDefenceBonus = calcs[3];
            dFlank2TacticAttackBonus = calcs[4];
            dFlank2TacticDefenceBonus = calcs[5];
        }
        //OFFICER ATTACK COMPUTATION
        //default stat used when a position has no officer
        int defOff = 25;
        if (centerOfficer != null)
        {
            // The power roll multiplies by 2 or 3 and the friendship roll by 1 or 2. For example,
            // power 80 times 3 gives 240 against friendship 70 times 2 giving 140; the surplus of
            // 100 is added to damage, and a negative surplus counts as 0.
            aCenterPow = (int)(centerOfficer.GetPow() * UnityEngine.Random.Range(2, 4) * attack * aCenterTacticAttackBonus);
            int overloadRemainder = aCenterPow;
            // Experience gained is 10 plus 10% of the stat used; power 80 gives 18.
            centerOfficer.AddXp("pow", 10 + (int)(centerOfficer.GetPow() * 0.1));
            if (dCenterOfficer != null)
            {
                dCenterFri = (int)(dCenterOfficer.GetFri() * UnityEngine.Random.Range(1, 3) * defence * dCenterTacticDefenceBonus);
                overloadRemainder -= dCenterFri;
                dCenterOfficer.AddXp("fri", 10 + (int)(dCenterOfficer.GetFri() * 0.1));
            }
            else
            {
                dCenterFri = (int)(defOff * UnityEngine.Random.Range(1, 3) * defence * dCenterTacticDefenceBonus);
                overloadRemainder -= dCenterFri;
            }
            if (overloadRemainder < 0)
            {
                overloadRemainder = 0;
            }
            refAttackD += overloadRemainder;
            // Serving together in a fight raises friendship between the center and both flanks by
            // 5.
            centerOfficer.ProgressFriendship(flank1Officer, 5);
            centerOfficer.ProgressFriendship(flank2Officer, 5);
        }
        else
        {
            aCenterPow = (int)(defOff * UnityEngine.Random.Range(2, 4) * attack * aCenterTacticAttackBonus);
            int overloadRemainder = aCenterPow;
            if (dCenterOfficer != null)
            {
                dCenterFri = (int)(dCenterOfficer.GetFri() * UnityEngine.Random.Range(1, 3) * defence * dCenterTacticDefenceBonus);
                overloadRemainder -= dCenterFri;
                dCenterOfficer.AddXp("fri", 10 + (int)(dCenterOfficer.GetFri() * 0.1));
            }
            else
            {
                dCenterFri = (int)(defOff * UnityEngine.Random.Range(1, 3) * defence * dCenterTacticDefenceBonus);
                overloadRemainder -= dCenterFri;
            }
            if (overloadRemainder < 0)
            {
                overloadRemainder = 0;
            }
            refAttackD += overloadRemainder;
        }
        if (flank1Officer != null)
        {
            aFlank1Pow = (int)(flank1Officer.GetPow() * UnityEngine.Random.Range(2, 4) * attack * aFlank1TacticAttackBonus);
            int overloadRemainder = aFlank1Pow;
            flank1Officer.AddXp("pow", 10 + (int)(flank1Officer.GetPow() * 0.1));
            if (dFlank2Officer != null)
            {
                dFlank2Fri = (int)(dFlank2Officer.GetFri() * UnityEngine.Random.Range(1, 3) * defence * dFlank2TacticDefenceBonus);
                overloadRemainder -= dFlank2Fri;
                dFlank2Officer.AddXp("fri", 10 + (int)(dFlank2Officer.GetFri() * 0.1));
            }
            else
            {
                dFlank2Fri = (int)(defOff * UnityEngine.Random.Range(1, 3) * defence * dFlank2TacticDefenceBonus);
                overloadRemainder -= dFlank2Fri;
            }
            if (overloadRemainder < 0)
            {
                overloadRemainder = 0;
            }
            refAttackD += overloadRemainder;
            flank1Officer.ProgressFriendship(centerOfficer, 5);
            flank1Officer.ProgressFriendship(flank2Officer, 5);
        }
        else
        {
            aFlank1Pow = (int)(defOff * UnityEngine.Random.Range(2, 4) * attack * aFlank1TacticAttackBonus);
            int overloadRemainder = aFlank1Pow;
            if (dFlank2Officer != null)
            {
                dFlank2Fri = (int)(dFlank2Officer.GetFri() * UnityEngine.Random.Range(1, 3) * defence * dFlank2TacticDefenceBonus);
                overloadRemainder -= dFlank2Fri;
                dFlank2Officer.AddXp("fri", 10 + (int)(dFlank2Officer.GetFri() * 0.1));
            }
            else
            {
                dFlank2Fri = (int)(defOff * UnityEngine.Random.Range(1, 3) * defence * dFlank2TacticDefenceBonus);
                overloadRemainder -= dFlank2Fri;
            }
            if (overloadRemainder < 0)
            {
                overloadRemainder = 0;
            }
            refAttackD += overloadRemainder;
        }
        if (flank2Officer != null)
        {
            aFlank2Pow = (int)(flank2Officer.GetPow() * UnityEngine.Random.Range(2, 4) * attack * aFlank2TacticAttackBonus);
            int overloadRemainder = aFlank2Pow;
            flank2Officer.AddXp("pow", 10 + (int)(flank2Officer.GetPow() * 0.1));
            if (dFlank1Officer != null)
            {
                dFlank1Fri = (int)(dFlank1Officer.GetFri() * UnityEngine.Random.Range(1, 3) * defence * dFlank1TacticDefenceBonus);
                overloadRemainder -= dFlank1Fri;
                dFlank1Officer.AddXp("fri", 10 + (int)(dFlank1Officer.GetFri() * 0.1));
            }
            else
            {
                dFlank1Fri = (int)(defOff * UnityEngine.Random.Range(1, 3) * defence * dFlank1TacticDefenceBonus);
                overloadRemainder -= dFlank1Fri;
            }
            if (overloadRemainder < 0)
            {
                overloadRemainder = 0;
            }
            refAttackD += overloadRemainder;
            flank2Officer.ProgressFriendship(centerOfficer, 5);
            flank2Officer.ProgressFriendship(flank1Officer, 5);
        }
        else
        {
            aFlank2Pow = (int)(defOff * UnityEngine.Random.Range(2, 4) * attack * aFlank2TacticAttackBonus);
            int overloadRemainder = aFlank2Pow;
            if (dFlank1Officer != null)
            {
                dFlank1Fri = (int)(dFlank1Officer.GetFri() * UnityEngine.Random.Range(1, 3) * defence * dFlank1TacticDefenceBonus);
                overloadRemainder -= dFlank1Fri;
                dFlank1Officer.AddXp("fri", 10 + (int)(dFlank1Officer.GetFri() * 0.1));
            }
            else
            {
                dFlank1Fri = (int)(defOff * UnityEngine.Random.Range(1, 3) * defence * dFlank1TacticDefenceBonus);
                overloadRemainder -= dFlank1Fri;
            }
            if (overloadRemainder < 0)
            {
                overloadRemainder = 0;
            }
            refAttackD += overloadRemainder;
        }
        // The same six pairings run in reverse. Defender power against attacker friendship adds to
        // refDefenceD, the damage the attacker takes.
        if (dCenterOfficer != null)
        {
            dCenterPow = (int)(dCenterOfficer.GetPow() * UnityEngine.Random.Range(2, 4) * defence * dCenterTacticAttackBonus);
            int overloadRemainder = dCenterPow;
            dCenterOfficer.AddXp("pow", 10 + (int)(dCenterOfficer.GetPow() * 0.1));
            if (centerOfficer != null)
            {
                aCenterFri = (int)(centerOfficer.GetFri() * UnityEngine.Random.Range(1, 3) * attack * aCenterTacticDefenceBonus);
                overloadRemainder -= aCenterFri;
                centerOfficer.AddXp("fri", 10 + (int)(centerOfficer.GetFri() * 0.1));
            }
            else
            {
                aCenterFri = (int)(defOff * UnityEngine.Random.Range(1, 3) * attack * aCenterTacticDefenceBonus);
                overloadRemainder -= aCenterFri;
            }
            if (overloadRemainder < 0)
            {
                overloadRemainder = 0;
            }
            refDefenceD += overloadRemainder;
            dCenterOfficer.ProgressFriendship(dFlank1Officer, 5);
            dCenterOfficer.ProgressFriendship(dFlank2Officer, 5);
        }
        else
        {
            dCenterPow = (int)(defOff * UnityEngine.Random.Range(2, 4) * defence * dCenterTacticAttackBonus);
            int overloadRemainder = dCenterPow;
            if (centerOfficer != null)
            {
                aCenterFri = (int)(centerOfficer.GetFri() * UnityEngine.Random.Range(1, 3) * attack * aCenterTacticDefenceBonus);
                overloadRemainder -= aCenterFri;
                centerOfficer.AddXp("fri", 10 + (int)(centerOfficer.GetFri() * 0.1));
            } else
            {
                aCenterFri = (int)(defOff * UnityEngine.Random.Range(1, 3) * attack * aCenterTacticDefenceBonus);
                overloadRemainder -= aCenterFri;
            }
            if (overloadRemainder < 0)
            {
                overloadRemainder = 0;
            }
            refDefenceD += overloadRemainder;
        }
        if (dFlank1Officer != null)
        {
            dFlank1Pow = (int)(dFlank1Officer.GetPow() * UnityEngine.Random.Range(2, 4) * defence * dFlank1TacticAttackBonus);
            int overloadRemainder = dFlank1Pow;
            dFlank1Officer.AddXp("pow", 10 + (int)(dFlank1Officer.GetPow() * 0.1));
            if (flank2Officer != null)
            {
                aFlank2Fri = (int)(flank2Officer.GetFri() * UnityEngine.Random.Range(1, 3) * attack * aFlank2TacticDefenceBonus);
                overloadRemainder -= aFlank2Fri;
                flank2Officer.AddXp("fri", 10 + (int)(flank2Officer.GetFri() * 0.1));
            }
            else
            {
                aFlank2Fri = (int)(defOff * UnityEngine.Random.Range(1, 3) * attack * aFlank2TacticDefenceBonus);
                overloadRemainder -= aFlank2Fri;
            }
            if (overloadRemainder < 0)
            {
                overloadRemainder = 0;
            }
            refDefenceD += overloadRemainder;
            dFlank1Officer.ProgressFriendship(dCenterOfficer, 5);
            dFlank1Officer.ProgressFriendship(dFlank2Officer, 5);
        }
        else
        {
            dFlank1Pow = (int)(defOff * UnityEngine.Random.Range(2, 4) * defence * dFlank1TacticAttackBonus);
            int overloadRemainder = dFlank1Pow;
            if (flank2Officer != null)
            {
                aFlank2Fri = (int)(flank2Officer.GetFri() * UnityEngine.Random.Range(1, 3) * attack * aFlank2TacticDefenceBonus);
                overloadRemainder -= aFlank2Fri;
                flank2Officer.AddXp("fri", 10 + (int)(flank2Officer.GetFri() * 0.1));
            }
            else
            {
                aFlank2Fri = (int)(defOff * UnityEngine.Random.Range(1, 3) * attack * aFlank2TacticDefenceBonus);
                overloadRemainder -= aFlank2Fri;
            }
            if (overloadRemainder < 0)
            {
                overloadRemainder = 0;
            }
            refDefenceD += overloadRemainder;
        }
        if (dFlank2Officer != null)
        {
            dFlank2Pow = (int)(dFlank2Officer.GetPow() * UnityEngine.Random.Range(2, 4) * defence * dFlank2TacticAttackBonus);
            int overloadRemainder = dFlank2Pow;
            dFlank2Officer.AddXp("pow", 10 + (int)(dFlank2Officer.GetPow() * 0.1));
            if (flank1Officer != null)
            {
                // Random.Range(1, 2) always returns 1, so flank 1's defending friendship is never
                // doubled against the defender's flank 2.
                aFlank1Fri = (int)(flank1Officer.GetFri() * UnityEngine.Random.Range(1, 2) * attack * aFlank1TacticDefenceBonus);
                overloadRemainder -= aFlank1Fri;
                flank1Officer.AddXp("fri", 10 + (int)(flank1Officer.GetFri() * 0.1));
            } else
            {
                aFlank1Fri = (int)(defOff * UnityEngine.Random.Range(1, 2) * attack * aFlank1TacticDefenceBonus);
                overloadRemainder -= aFlank1Fri;
            }
            if (overloadRemainder < 0)
            {
                overloadRemainder = 0;
            }
            refDefenceD += overloadRemainder;
            dFlank2Officer.ProgressFriendship(dCenterOfficer, 5);
            dFlank2Officer.ProgressFriendship(dFlank1Officer, 5);
        }
        else
        {
            dFlank2Pow = (int)(defOff * UnityEngine.Random.Range(2, 4) * defence * dFlank2TacticAttackBonus);
            int overloadRemainder = dFlank2Pow;
            if (flank1Officer != null)
            {
                aFlank1Fri = (int)(flank1Officer.GetFri() * UnityEngine.Random.Range(1, 2) * attack * aFlank1TacticDefenceBonus);
                overloadRemainder -= aFlank1Fri;
                flank1Officer.AddXp("fri", 10 + (int)(flank1Officer.GetFri() * 0.1));
            }
            else
            {
                aFlank1Fri = (int)(defOff * UnityEngine.Random.Range(1, 2) * attack * aFlank1TacticDefenceBonus);
                overloadRemainder -= aFlank1Fri;
            }
            if (overloadRemainder < 0)
            {
                overloadRemainder = 0;
            }
            refDefenceD += overloadRemainder;
        }
        // fortifications of the battle node reduce damage to its owner
        float defenderFortBonus = 1f;
        float attackerFortBonus = 1f;
        // Only the side owning the battle node is protected; losses scale by 1 - level/10. At
        // level 3, 200 damage becomes 140.
        if (attacker.GetOwner() == enterNode.GetOwner())
        {
            defenderFortBonus = 1 - (enterNode.GetFortificationsLevel() / 10f);
        } else if (defender.GetOwner() == enterNode.GetOwner())
        {
            attackerFortBonus = 1 - (enterNode.GetFortificationsLevel() / 10f);
        }
        refAttackD = (int)(refAttackD * attackerFortBonus);
        refDefenceD = (int)(refDefenceD * defenderFortBonus);
        // Damage is capped at the opposing unit's size, so sizes never go below 0, and it is
        // floored at 0.
        if (refAttackD > defender.GetSize())
        {
            refAttackD = defender.GetSize();
        }
        if (refDefenceD > attacker.GetSize())
        {
            refDefenceD = attacker.GetSize();
        }
        if (refAttackD < 0)
        {
            refAttackD = 0;
        }
        if (refDefenceD < 0)
        {
            refDefenceD = 0;
        }
        if (defender != null)
        {
            defender.ModifySize(-refAttackD);
            // Both sides lose 2 action points per fight.
            defender.SetActionPoints(defender.GetActionPoints() - 2);
        }
        if (attacker != null)
        {
            attacker.ModifySize(-refDefenceD);
            attacker.SetActionPoints(attacker.GetActionPoints() - 2);
        }
        // Each officer of a destroyed unit gets 3 turns of cooldown and loses 20 loyalty. If
        // loyalty is then under 25, there is a 50% chance he joins the winner with +15; for
        // example, 40 drops to 20 and may become 35 under the new owner.
        if (attacker.GetSize() == 0)
        {
            //officers of a destroyed unit may be captured and persuaded to join the winner
            if (centerOfficer != null)
            {
                centerOfficer.ModifyCooldown(3);
                centerOfficer.ModifyLoyalty(-20);
                if (centerOfficer.GetLoyalty() < 25)
                {
                    if (Random.Range(0, 2) == 0)
                    {
                        defender.GetOwner().AddOfficer(centerOfficer);
                        attacker.GetOwner().RemoveOfficer(centerOfficer);
                        centerOfficer.ModifyLoyalty(+15);
                        if (defender.GetOwner().isHuman)
                        {
                            uiHandler.OfficerGained(centerOfficer);
                        }
                        if (attacker.GetOwner().isHuman)
                        {
                            string logMsg = centerOfficer.GetName() + " was captured and persuaded to join " + defender.GetOwner().GetFactionLeader().GetName() + "!";
                            uiHandler.LogMessage(logMsg, defender.GetOwner().GetPlayerColor());
                        }
                    }
                }
            }
            if (flank1Officer != null)
            {
                flank1Officer.ModifyCooldown(3);
                flank1Officer.ModifyLoyalty(-20);
                if (flank1Officer.GetLoyalty() < 25)
                {
                    if (Random.Range(0, 2) == 0)
                    {
                        defender.GetOwner().AddOfficer(flank1Officer);
                        attacker.GetOwner().RemoveOfficer(flank1Officer);
                        flank1Officer.ModifyLoyalty(+15);
                        if (defender.GetOwner().isHuman)
                        {
                            uiHandler.OfficerGained(flank1Officer);
                        }
                        if (attacker.GetOwner().isHuman)
                        {
                            string logMsg = flank1Officer.GetName() + " was captured and persuaded to join " + defender.GetOwner().GetFactionLeader().GetName() + "!";
                            uiHandler.LogMessage(logMsg, defender.GetOwner().GetPlayerColor());
                        }
                    }
                }
            }
            if (flank2Officer != null)
            {
                flank2Officer.ModifyCooldown(3);
                flank2Officer.ModifyLoyalty(-20);
                if (flank2Officer.GetLoyalty() < 25)
                {
                    if (Random.Range(0, 2) == 0)
                    {
                        defender.GetOwner().AddOfficer(flank2Officer);
                        attacker.GetOwner().RemoveOfficer(flank2Officer);
                        flank2Officer.ModifyLoyalty(+15);
                        if (defender.GetOwner().isHuman)
                        {
                            uiHandler.OfficerGained(flank2Officer);
                        }
                        if (attacker.GetOwner().isHuman)
                        {
                            string logMsg = flank2Officer.GetName() + " was captured and persuaded to join " + defender.GetOwner().GetFactionLeader().GetName() + "!";
                            uiHandler.LogMessage(logMsg, defender.GetOwner().GetPlayerColor());
                        }
                    }
                }
            }
        }
        if (defender.GetSize() == 0)
        {
            if (dCenterOfficer != null)
            {
                dCenterOfficer.ModifyCooldown(3);
                dCenterOfficer.ModifyLoyalty(-20);
                if (dCenterOfficer.GetLoyalty() < 25)
                {
                    if (Random.Range(0, 2) == 0)
                    {
                        attacker.GetOwner().AddOfficer(dCenterOfficer);
                        defender.GetOwner().RemoveOfficer(dCenterOfficer);
                        dCenterOfficer.ModifyLoyalty(+15);
                        if (attacker.GetOwner().isHuman)
                        {
                            uiHandler.OfficerGained(dCenterOfficer);
                        }
                        if (defender.GetOwner().isHuman)
                        {
                            string logMsg = dCenterOfficer.GetName() + " was captured and persuaded to join " + attacker.GetOwner().GetFactionLeader().GetName() + "!";
                            uiHandler.LogMessage(logMsg, attacker.GetOwner().GetPlayerColor());
                        }
                    }
                }
            }
            if (dFlank1Officer != null)
            {
                dFlank1Officer.ModifyCooldown(3);
                dFlank1Officer.ModifyLoyalty(-20);
                if (dFlank1Officer.GetLoyalty() < 25)
                {
                    if (Random.Range(0, 2) == 0)
                    {
                        attacker.GetOwner().AddOfficer(dFlank1Officer);
                        defender.GetOwner().RemoveOfficer(dFlank1Officer);
                        dFlank1Officer.ModifyLoyalty(+15);
                        if (attacker.GetOwner().isHuman)
                        {
                            uiHandler.OfficerGained(dFlank1Officer);
                        }
                        if (defender.GetOwner().isHuman)
                        {
                            string logMsg = dFlank1Officer.GetName() + " was captured and persuaded to join " + attacker.GetOwner().GetFactionLeader().GetName() + "!";
                            uiHandler.LogMessage(logMsg, attacker.GetOwner().GetPlayerColor());
                        }
                    }
                }
            }
            if (dFlank2Officer != null)
            {
                dFlank2Officer.ModifyCooldown(3);
                dFlank2Officer.ModifyLoyalty(-20);
                if (dFlank2Officer.GetLoyalty() < 25)
                {
                    if (Random.Range(0, 2) == 0)
                    {
                        attacker.GetOwner().AddOfficer(dFlank2Officer);
                        defender.GetOwner().RemoveOfficer(dFlank2Officer);
                        dFlank2Officer.ModifyLoyalty(+15);
                        if (attacker.GetOwner().isHuman)
                        {
                            uiHandler.OfficerGained(dFlank2Officer);
                        }
                        if (defender.GetOwner().isHuman)
                        {
                            string logMsg = dFlank2Officer.GetName() + " was captured and persuaded to join " + attacker.GetOwner().GetFactionLeader().GetName() + "!";
                            uiHandler.LogMessage(logMsg, attacker.GetOwner().GetPlayerColor());
                        }
                    }
                }
            }
        }
        // The report sets requirePlayerInput, so the queue waits until PlayerInputGiven is called.
        if (attacker.GetOwner().isHuman || defender.GetOwner().isHuman)
        {
            uiHandler.ShowBattleReport(attacker, defender, refAttackD, refDefenceD, aCenterPow, aCenterFri, aFlank1Pow, aFlank1Fri, aFlank2Pow, aFlank2Fri, dCenterPow, dCenterFri,
                dFlank1Pow, dFlank1Fri, dFlank2Pow, dFlank2Fri, aCenterTactic, dCenterTactic, aFlank1Tactic, dFlank1Tactic, aFlank2Tactic, dFlank2Tactic,
                aCenterCounter, aFlank1Counter, aFlank2Counter, dCenterCounter, dFlank1Counter, dFlank2Counter);
            requirePlayerInput = true;
        }
    }
    public int GetTurn()
    {
        return turn;
    }
    public Player GetCurrentPlayer()
    {
        return currentPlayer;
    }
    /// <summary>
    /// Costs 400 gold and does nothing with less gold or an empty pool. It prefers neutral friends
    /// of the faction's officers and otherwise picks uniformly from the pool.
    /// </summary>
    public void SeekOfficers()
    {
        if (currentPlayer.GetGold() < 400 || neutralOfficerNames.Count <= 0)
        {
            return;
        }
        currentPlayer.ModifyGold(-400);
        List<string> potentialFriends = new List<string>();
        //seek an officer friend of an officer that remains in the pool of neutral officers still
        foreach (Officer ofc in currentPlayer.GetOfficers())
        {
            foreach (string ofc2 in ofc.friends)
            {
                if (officersByName.ContainsKey(ofc2))
                {
                    Officer tempOfficer = officersByName[ofc2];
                    if (tempOfficer.factionId == 999)
                    {
                        potentialFriends.Add(tempOfficer.GetName());
                    }
                }
                else
                {
                    // A friend name that is not a key in officersByName is only logged and
                    // skipped.
                    Debug.Log(ofc.name + " has incorrect friend " + ofc2);
                }
            }
        }
        Officer newOff = null;
        if (potentialFriends.Count > 0)
        {
            // A neutral officer named as a friend by several officers appears several times in
            // potentialFriends, so he is more likely to be picked.
            string choice = potentialFriends[Random.Range(0, potentialFriends.Count)];
            if (officersByName.ContainsKey(choice))
            {
                //random friend of faction picked
                newOff = officersByName[choice];
                currentPlayer.AddOfficer(newOff);
                neutralOfficerNames.Remove(newOff.GetName());
            }
        }
        else
        {
            //globbed together list of all neutral officers
            string choice = neutralOfficerNames[Random.Range(0, neutralOfficerNames.Count)];
            if (officersByName.ContainsKey(choice))
            {
                //anonymous neutral pick
                newOff = officersByName[choice];
                currentPlayer.AddOfficer(newOff);
                neutralOfficerNames.Remove(newOff.GetName());
            }
        }
        if (currentPlayer.isHuman)
        {
            uiHandler.OfficerGained(newOff);
        }
    }
    /// <summary>
    /// Disbands every unit of the defeated player and clears its nodes. Each of its officers then
    /// goes to the winner or back to the neutral pool; their loyalty is set to 50, the leader flag
    /// is removed, and finally the roster is emptied.
    /// </summary>
    public void PlayerDefeated(Player dead, Player winner)
    {
        dead.defeated = true;
        activePlayers.Remove(dead.GetPlayerId());
        //disband the dead player's units
        List<Unit> deadUnits = new List<Unit>();
        // Units are gathered first and disbanded after, so dead.units is not changed while being
        // walked.
        foreach (int unit in dead.units)
        {
            deadUnits.Add(unitHandler.GetUnit(unit));
        }
        foreach (Unit p in deadUnits)
        {
            p.Disband();
        }
        dead.ownedNodes.Clear();
        //dead player's officers get captured or neutralized
        //50/50 chance to capture or release their officers
        foreach (Officer ofc in dead.GetOfficers())
        {
            // Random.Range(0,10) > 4 is true for 5..9, an even chance of joining the winner.
            if (Random.Range(0,10) > 4)
            {
                winner.AddOfficer(ofc);
                if (winner.isHuman)
                {
                    uiHandler.OfficerGained(ofc);
                }
            }
            else
            {
                //add officer to neutral player
                players[999].AddOfficer(ofc);
                ofc.factionId = 999;
                neutralOfficerNames.Add(ofc.GetName());
            }
            ofc.SetLoyalty(50);
            if (ofc.isFactionLeader)
            {
                ofc.isFactionLeader = false;
            }
        }
        if (dead.isHuman)
        {
            uiHandler.HumanPlayerDefeated();
        }
        dead.ClearOfficers();
    }
    /// <summary>
    /// Costs 1000 gold and needs more than 5 neutral officers. It builds five distinct candidates:
    /// one neutral friend of the faction if any exists, plus random picks from a copy of the pool.
    /// The real pool is not changed here, and only a human gets the choice shown.
    /// </summary>
    public void RecruitOfficer()
    {
        if (currentPlayer.GetGold() < 1000 || neutralOfficerNames.Count <= 5)
        {
            return;
        }
        currentPlayer.ModifyGold(-1000);
        int randRange = 5;
        // Picks are removed from the copy so no candidate repeats; for example, with 6 neutral
        // names and one friend found, the other 4 come from the remaining 5.
        List<string> neutralCopy = new List<string>(neutralOfficerNames);
        List<Officer> candidates = new List<Officer>();
        //this tries to get an officer that is connected to an already existing officer
        List<string> friendList = new List<string>();
        foreach (Officer ofc in currentPlayer.GetOfficers())
        {
            foreach (string fr in ofc.friends)
            {
                if (officersByName.TryGetValue(fr, out Officer tempOff) && tempOff.factionId == 999)
                {
                    friendList.Add(tempOff.GetName());
                }
            }
        }
        if (friendList.Count != 0)
        {
            Officer newOfficer = officersByName[friendList[Random.Range(0, friendList.Count)]];
            neutralCopy.Remove(newOfficer.GetName());
            candidates.Add(newOfficer);
            randRange--;
        }
        for (int i = 0; i < randRange; i++)
        {
            Officer newOfficer = officersByName[neutralCopy[Random.Range(0, neutralCopy.Count)]];
            neutralCopy.Remove(newOfficer.GetName());
            candidates.Add(newOfficer);
        }
        if (currentPlayer.isHuman)
        {
            uiHandler.RecruitOfficer(candidates);
        }
    }
    /// <summary>
    /// Places the unit at the node's position with z -1. The owner, current node and origin node
    /// all come from the node. The unit takes the whole garrison, which is then set to 0.
    /// </summary>
    private Unit AIRaiseUnitAtNode(Node node)
    {
        Unit newUnit = Instantiate(Unit, new Vector3(node.transform.position.x, node.transform.position.y, -1), UnityEngine.Quaternion.identity).GetComponent<Unit>();
        newUnit.SetOwner(node.GetOwner());
        newUnit.SetCurrentNode(node);
        newUnit.SetOriginNode(node);
        node.AddUnit(newUnit);
        node.GetOwner().AddUnit(newUnit);
        newUnit.ModifySize(node.GetGarrison());
        newUnit.UnitRaised();
        // The name is chosen before any caller assigns officers, so it uses a center officer only
        // if UnitRaised set one.
        if (newUnit.GetCenterOfficer() != null)
        {
            newUnit.SetName(newUnit.GetCenterOfficer().GetName() + "'s unit");
        }
        else
        {
            newUnit.SetName(newUnit.GetOriginNode().GetName() + " Garrison");
        }
        node.ModifyTroops(-node.GetGarrison());
        return newUnit;
    }
    //AI BUILDS LIMITED BUILDINGS
    //buildings give permanent increases on income/growth (some on consumption)/army raising & limit/weaponsmithing level/armorsmith/defence (fort level)
    private void AiBuildBuilding()
    {
        if (currentPlayer.ownedNodes.Count == 0)
        {
            return;
        }
        Node chosenNode = currentPlayer.ownedNodes[Random.Range(0, currentPlayer.ownedNodes.Count)];
        if (chosenNode.GetType() != "City")
        {
            return;
        }
        switch(Random.Range(0, 6))
        {
            default:
                break;
            case 0:
                if (chosenNode.GetBarracksLevel() >= 3 || currentPlayer.GetGold() <= 1000 + 1000 * chosenNode.GetBarracksLevel())
                {
                    break;
                }
                currentPlayer.ModifyGold(-1000 - 1000 * chosenNode.GetBarracksLevel());
                chosenNode.AddBarracksLevel();
                break;
            case 1:
                // For example, a market at level 1 costs 1500 and is built only when gold is above
                // 1500.
                if (chosenNode.GetMarketLevel() >= 3 || currentPlayer.GetGold() <= 750 + 750 * chosenNode.GetMarketLevel())
                {
                    break;
                }
                currentPlayer.ModifyGold(-750 - 750 * chosenNode.GetMarketLevel());
                chosenNode.AddMarketLevel();
                break;
            case 2:
                if (chosenNode.GetAcademyLevel() >= 2 || currentPlayer.GetGold() <= 1500 + 1500 * chosenNode.GetAcademyLevel())
                {
                    break;
                }
                currentPlayer.ModifyGold(-1500 - 1500 * chosenNode.GetAcademyLevel());
                chosenNode.AddAcademyLevel();
                break;
            case 3:
                if (chosenNode.GetWeaponsmithLevel() >= 5 || currentPlayer.GetGold() <= 1000 + 1000 * chosenNode.GetWeaponsmithLevel())
                {
                    break;
                }
                currentPlayer.ModifyGold(-1000 - 1000 * chosenNode.GetWeaponsmithLevel());
                chosenNode.AddWeaponsmithLevel();
                break;
            case 4:
                if (chosenNode.GetArmorsmithLevel() >= 5 || currentPlayer.GetGold() <= 1000 + 1000 * chosenNode.GetArmorsmithLevel())
                {
                    break;
                }
                currentPlayer.ModifyGold(-1000 - 1000 * chosenNode.GetArmorsmithLevel());
                chosenNode.AddArmorsmithLevel();
                break;
            case 5:
                if (chosenNode.GetFortificationsLevel() >= 3 || currentPlayer.GetGold() <= 1000 + 1000 * chosenNode.GetFortificationsLevel())
                {
                    break;
                }
                currentPlayer.ModifyGold(-1000 - 1000 * chosenNode.GetFortificationsLevel());
                chosenNode.AddFortificationsLevel();
                break;
        }
    }
    /// <summary>
    /// Update runs AiTurn on the next frame that is not paused.
    /// </summary>
    public void PlayerTurnFinished()
    {
        //stop accepting map input
        playerTurn = false;
        playerTurnFinished = true;
    }
    public void PlayerInputGiven()
    {
        requirePlayerInput = false;
    }
    //play button on battle report calls this
    public void AdvanceUnitQueueStage()
    {
        if (unitQueueStage == 1 || unitQueueStage == 3)
        {
            unitQueueStage++;
        }
    }
    public void PlayerInputRequired()
    {
        requirePlayerInput = true;
    }
    /// <summary>
    /// A city governor with loyalty of 20 or less breaks away as a new faction, and his node is
    /// given the new faction plus troops equal to its garrison cap. Neutral friends follow him, as
    /// do host officers with loyalty of 30 or less, who bring their governed nodes with 75% of cap
    /// troops. The two sides start at -100 relation each way.
    /// </summary>
    private void ProcessUprisings()
    {
        foreach (GameObject nodeObj in nodes.Values)
        {
            Node tempNode = nodeObj.GetComponent<Node>();
            if (tempNode.GetType() == "City" && tempNode.GetGovernor() != null)
            {
                Officer tempGov = tempNode.GetGovernor();
                if (tempGov.GetLoyalty() <= 20)
                {
                    factionAmount++;
                    Player host = players[tempGov.GetPlayerId()];
                    host.RemoveOfficer(tempGov);
                    Player revoltPlayer = playerHandler.CreatePlayerMidGame(tempGov);
                    // players must be refreshed here, because CreatePlayerMidGame adds the new
                    // faction to the player handler's dictionary.
                    UpdatePlayers();
                    tempNode.SetOwner(revoltPlayer);
                    tempNode.ModifyTroops(tempNode.GetGarrisonCap());
                    tempGov.SetLoyalty(100);
                    foreach (string offName in tempGov.friends)
                    {
                        if (neutralOfficerNames.Contains(offName))
                        {
                            revoltPlayer.AddOfficer(officersByName[offName]);
                            neutralOfficerNames.Remove(offName);
                        }
                    }
                    //the host's low loyalty officers also jump off with the revolt
                    List<Officer> disloyalOfficers = new List<Officer>();
                    // Leavers are collected and removed after the loop so host.officers is not
                    // changed during iteration; the governor himself was already removed above.
                    foreach (Officer tempHostOff in host.officers)
                    {
                        if (tempHostOff.GetLoyalty() <= 30)
                        {
                            if (tempHostOff.isGovernor)
                            {
                                tempHostOff.GetGovernedNode().SetOwner(revoltPlayer);
                                tempHostOff.GetGovernedNode().ModifyTroops((int)(tempHostOff.GetGovernedNode().GetGarrisonCap() * 0.75));
                            }
                            revoltPlayer.AddOfficer(tempHostOff);
                            disloyalOfficers.Add(tempHostOff);
                            tempHostOff.SetLoyalty(60);
                        }
                    }
                    foreach (Officer ofc in disloyalOfficers)
                    {
                        host.RemoveOfficer(ofc);
                    }
                    //new player created in diplomacy, old player is hostile to new player
                    diplomacyHandler.AddPlayer(revoltPlayer.GetPlayerId());
                    diplomacyHandler.ModifyRelation(revoltPlayer.GetPlayerId(), host.GetPlayerId(), -100);
                    diplomacyHandler.ModifyRelation(host.GetPlayerId(), revoltPlayer.GetPlayerId(), -100);
                    string logMsgRev = revoltPlayer.GetFactionLeader().GetName() + " has revolted against their old master and raised their banner at " + tempNode.GetName() + "!";
                    uiHandler.LogMessage(logMsgRev, revoltPlayer.GetPlayerColor());
                }
            }
        }
    }
    public Dictionary<int, GameObject> GetNodeDict()
    {
        return nodeHandler.GetNodes();
    }
    /// <summary>
    /// Refreshes from the player handler first, so factions made mid-game are included.
    /// </summary>
    public Dictionary<int, Player> GetPlayers()
    {
        UpdatePlayers();
        return players;
    }
    public void LoadGame()
    {
        saveHandler.Load();
        PlayerPrefs.SetInt("LoadGame", 0);
    }
    /// <summary>
    /// Rebuilds a live Player from saved data. Officers are matched by name to the live objects in
    /// officersByName, which must already be loaded. Owned nodes start empty and are filled by
    /// LoadPlayerNodes, and the neutral player gets a placeholder leader.
    /// </summary>
    public void LoadPlayer(Player newPlayerData, int id)
    {
        Player newPlayer = Instantiate(Player, transform.position, transform.rotation).GetComponent<Player>();
        newPlayer.id = newPlayerData.id;
        newPlayer.playerColor = newPlayerData.playerColor;
        newPlayer.gold = newPlayerData.gold;
        newPlayer.troops = newPlayerData.troops;
        newPlayer.ownedNodes = new List<Node>();
        newPlayer.units = newPlayerData.units;
        if (newPlayer.id == 999)
        {
            GameObject newGov = Instantiate(Officer, transform.position, transform.rotation);
            newGov.GetComponent<Officer>().Initialize(99999, "Neutral", 0, 0, 0, 999, new List<string>());
            newPlayer.SetFactionLeader(newGov.GetComponent<Officer>());
        }
        else
        {
            newPlayer.factionLeader = officersByName[newPlayerData.factionLeader.GetName()];
            newPlayer.officers = new List<Officer>();
            foreach (Officer ofc in newPlayerData.officers)
            {
                newPlayer.officers.Add(officersByName[ofc.GetName()]);
                officersByName[ofc.GetName()].factionId = newPlayer.id;
            }
            // A defeated faction's former leader loses the leader flag, matching what
            // PlayerDefeated does.
            if (newPlayerData.defeated)
            {
                officersByName[newPlayerData.factionLeader.GetName()].isFactionLeader = false;
            }
        }
        newPlayer.isHuman = newPlayerData.isHuman;
        newPlayer.isNeutral = newPlayerData.isNeutral;
        newPlayer.defeated = newPlayerData.defeated;
        playerHandler.players[id] = newPlayer;
        playerHandler.playerColors[id] = newPlayer.playerColor;
    }
    public void LoadPlayerNodes(Player newPlayerData, int id)
    {
        // Node ids from the save are resolved through the node handler's dictionary, which must
        // already hold the loaded map.
        if (!newPlayerData.defeated)
        {
            foreach (Node nd in newPlayerData.ownedNodes)
            {
                nodeHandler.GetNodes()[nd.GetId()].GetComponent<Node>().SetOwner(playerHandler.players[id]);
            }
        }
    }
    public void LoadGameHandlerState(int saveSlot)
    {
        // Keys carry the slot number as a prefix; slot 2 reads "2turn".
        neutralOfficerNames = SaveGame.Load<List<string>>(saveSlot.ToString() + "neutralOfficerNames");
        turn = SaveGame.Load<int>(saveSlot.ToString() + "turn");
        playerFactionid = SaveGame.Load<int>(saveSlot.ToString() + "playerFactionid");
        factionAmount = SaveGame.Load<int>(saveSlot.ToString() + "factionAmount");
        unitQueue.Clear();
        officerHandler = GameObject.FindWithTag("OfficerHandler").GetComponent<OfficerHandler>();
        playerHandler = GameObject.FindWithTag("PlayerHandler").GetComponent<PlayerHandler>();
        nodeHandler = GameObject.FindWithTag("NodeHandler").GetComponent<NodeHandler>();
        unitHandler = GameObject.FindWithTag("UnitHandler").GetComponent<UnitHandler>();
    }
    public void UpdatePlayers()
    {
        players = playerHandler.players;
    }
    public void UpdateNodes()
    {
        nodes = nodeHandler.GetNodes();
    }
    public void UpdateOfficers()
    {
        officersByName = officerHandler.GetOfficersByName();
    }
    private void RecolorConnections()
    {
        // Fills the cache lazily when it is empty, for the load path where Start returns before
        // caching.
        if (connections.Count == 0)
        {
            GameObject[] connectionObj = GameObject.FindGameObjectsWithTag("Connection");
            for (int i = 0; i < connectionObj.Length; i++)
            {
                connections.Add(connectionObj[i].GetComponent<Connection>());
            }
        }
        foreach (Connection conn in connections)
        {
            conn.RecolorLine();
        }
    }
    public void ToggleBackgroundMap()
    {
        if (backgroundMap.gameObject.activeInHierarchy)
        {
            backgroundMap.gameObject.SetActive(false);
        } else
        {
            backgroundMap.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// An officer's tactic is drawn at random from his remaining list and removed from it, so each
    /// tactic is used once until ResetTactics; a missing officer picks Aggressive or Defensive.
    /// </summary>
    private string ChooseCombatTactic(Officer officer)
    {
        List<string> tactics = new List<string>();
        if (officer != null)
        {
            tactics = officer.GetTactics();
        }
        else
        {
            tactics.Add("Aggressive");
            tactics.Add("Defensive");
        }
        string result = tactics[Random.Range(0, tactics.Count)];
        if (officer != null)
        {
            officer.RemoveTactic(result);
        }
        return result;
    }
    private void ProcessProposal()
    {
        // Once the diplomacy handler reports that it is done, the round goes on to uprisings and
        // then to unit actions, in that order.
        if (diplomacyHandler.ProcessProposal())
        {
            processingDiplomacy = false;
            ProcessUprisings();
            ActionPhase();
        }
    }
    public void ToggleNonstop()
    {
        if (nonstopEnabled)
        {
            nonstopEnabled = false;
        }
        else
        {
            nonstopEnabled = true;
        }
    }
    private void PreBattle(Unit playerUnit, Unit opponentUnit)
    {
        // Centers the camera on the human unit's node, opens the pre-battle view and pauses Update
        // until PlayerInputGiven.
        mainCamera.transform.position = new Vector3(playerUnit.GetCurrentNode().transform.position.x, playerUnit.GetCurrentNode().transform.position.y, mainCamera.transform.position.z);
        uiHandler.ShowPreBattleView(playerUnit, opponentUnit);
        requirePlayerInput = true;
    }
    public void SelectPlayerTactics(List<string> selectedTactics)
    {
        // Stores the list as given; the order must be center, flank 1, flank 2.
        combatPlayerTactics = selectedTactics;
    }
    //calculate any node effects on tactics while making proper tactical counter flag adjustments (in main combat calculations)
    private List<float> ProcessTacticBonusEffects(Unit unit, float centerAttack, float centerDefence,
        float f1Attack, float f1Defence, float f2Attack, float f2Defence, string tactic)
    {
        switch (tactic)
        {
            default:
                break;
            case "Pillage":
                // Pillage takes 5 gold per point of the node's wealth and removes 20% of that
                // wealth; for example, wealth 40 yields 200 gold and leaves 32.
                int pillagedGold = unit.GetCurrentNode().GetWealth() * 5;
                unit.GetOwner().ModifyGold(pillagedGold);
                unit.GetCurrentNode().ModifyWealth((int)(unit.GetCurrentNode().GetWealth() * -0.2f));
                if (unit.GetOwner().isHuman)
                {
                    string msg = string.Format("{0} pillaged {1} for {2} gold!", unit.GetName(), unit.GetCurrentNode().GetName(), pillagedGold);
                    uiHandler.LogMessage(msg, unit.GetOwner().GetPlayerColor());
                }
                break;
            case "Smokescreen":
                centerDefence += 0.25f;
                f1Defence += 0.25f;
                f2Defence += 0.25f;
                break;
            case "Inspire":
                centerAttack += 0.08f;
                centerDefence += 0.08f;
                f1Attack += 0.08f;
                f1Defence += 0.08f;
                f2Attack += 0.08f;
                f2Defence += 0.08f;
                break;
            case "Inspiring Speech":
                centerAttack += 0.15f;
                centerDefence += 0.15f;
                f1Attack += 0.15f;
                f1Defence += 0.15f;
                f2Attack += 0.15f;
                f2Defence += 0.15f;
                break;
        }
        List<float> calcs = new List<float>();
        calcs.Add(centerAttack);
        calcs.Add(centerDefence);
        calcs.Add(f1Attack);
        calcs.Add(f1Defence);
        calcs.Add(f2Attack);
        calcs.Add(f2Defence);
        return calcs;
    }
}
