/*
 * Builds and queries the map graph of city nodes, keeping every node's GameObject in a dictionary
 * keyed by its integer id. GenerateMap either scatters random nodes, names them from three word
 * lists and links them so that fewer separate groups remain, or collects premade nodes from the
 * scene by tag and draws the links they already hold. Once the dictionary is filled, the
 * breadth-first searches walk node connections by id and use DiplomacyHandler to decide which
 * foreign nodes a unit may pass through or target. LoadNode rebuilds nodes one by one from saved
 * data into the same dictionary, which ResetNodes empties beforehand.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class NodeHandler : MonoBehaviour
{
    public DiplomacyHandler diplomacyHandler;
    /// <summary>
    /// Defaults for the random layout; GenerateMap overwrites all three before GenerateNodes reads
    /// them.
    /// </summary>
    private int nodesToSpawn = 100;
    private int mapWidth = 50;
    private int mapHeight = 50;
    public GameObject Node;
    public GameObject Connection;
    public PlayerHandler playerHandler;
    public OfficerHandler officerHandler;
    /// <summary>
    /// Filled by GenerateMap, LoadNode or ResetNodes; every lookup below assumes one of these has
    /// run, and ids in node connection lists must be keys here.
    /// </summary>
    Dictionary<int, GameObject> nodes;

    /// <summary>
    /// Word pools for random city names, filled once in Awake; entries that appear twice in a list
    /// are drawn twice as often.
    /// </summary>
    List<string> adjectives = new List<string>();
    List<string> firstName = new List<string>();
    List<string> secondName = new List<string>();

    /// <summary>
    /// Runs before any GenerateMap call from another object's Start, so the name lists are full by
    /// the time GenerateNodes indexes them.
    /// </summary>
    void Awake()
    {
        adjectives.Add("Sunny");
        adjectives.Add("Green");
        adjectives.Add("Bright");
        adjectives.Add("Windy");
        adjectives.Add("Dark");
        adjectives.Add("Celestial");
        adjectives.Add("Lunar");
        adjectives.Add("Deep");
        adjectives.Add("Peaceful");
        adjectives.Add("Lonely");
        adjectives.Add("Gloomy");
        adjectives.Add("Calm");
        adjectives.Add("Cloudy");
        adjectives.Add("Rainy");
        adjectives.Add("White");
        adjectives.Add("Sandy");
        adjectives.Add("Secret");
        adjectives.Add("Lucky");
        adjectives.Add("Crystal");
        adjectives.Add("Ugly");
        adjectives.Add("Wicked");
        adjectives.Add("Sleepy");
        adjectives.Add("Confusing");
        adjectives.Add("Straight");
        adjectives.Add("Tall");
        adjectives.Add("High");
        adjectives.Add("Steep");
        adjectives.Add("Creepy");
        adjectives.Add("Crazy");
        adjectives.Add("Dazzling");
        adjectives.Add("Dry");
        adjectives.Add("Froggy");
        adjectives.Add("Tiny");
        adjectives.Add("Fuzzy");
        adjectives.Add("Free");
        adjectives.Add("Grumpy");
        adjectives.Add("High");
        adjectives.Add("Hidden");
        adjectives.Add("Misty");
        adjectives.Add("Stormy");
        adjectives.Add("Snowy");
        adjectives.Add("Sweet");
        adjectives.Add("Sad");
        adjectives.Add("Old");
        adjectives.Add("New");
        adjectives.Add("Friendly");
        adjectives.Add("Haunted");
        adjectives.Add("Mystical");
        adjectives.Add("Frigid");
        adjectives.Add("Shallow");
        adjectives.Add("Lovely");
        adjectives.Add("Vivid");
        adjectives.Add("Unsightly");
        adjectives.Add("Uncouth");
        adjectives.Add("Mystical");
        adjectives.Add("Wondrous");
        adjectives.Add("Cold");
        adjectives.Add("Hot");
        adjectives.Add("Steamy");
        adjectives.Add("Burning");
        adjectives.Add("Freezing");
        adjectives.Add("Fiery");
        adjectives.Add("Frosted");
        adjectives.Add("Frozen");
        adjectives.Add("Lost");
        adjectives.Add("Big");
        adjectives.Add("Little");
        adjectives.Add("Small");
        adjectives.Add("Round");
        adjectives.Add("Ghostly");
        adjectives.Add("Tilted");
        adjectives.Add("Fallen");
        firstName.Add("Flower");
        firstName.Add("Lily");
        firstName.Add("Sandwich");
        firstName.Add("Banana");
        firstName.Add("Blueberry");
        firstName.Add("Pony");
        firstName.Add("Hoof");
        firstName.Add("Rose");
        firstName.Add("Orchid");
        firstName.Add("Violet");
        firstName.Add("Sunflower");
        firstName.Add("Seed");
        firstName.Add("Butterfly");
        firstName.Add("Cockatrice");
        firstName.Add("Lavender");
        firstName.Add("Tulip");
        firstName.Add("Strawberry");
        firstName.Add("Feather");
        firstName.Add("Melon");
        firstName.Add("Apple");
        firstName.Add("Cucumber");
        firstName.Add("Pie");
        firstName.Add("Hope");
        firstName.Add("Laughter");
        firstName.Add("Magic");
        firstName.Add("Cider");
        firstName.Add("Pudding");
        firstName.Add("Unicorn");
        firstName.Add("Pegasus");
        firstName.Add("Griffon");
        firstName.Add("Nightmare");
        firstName.Add("Snake");
        firstName.Add("Fruit");
        firstName.Add("Pear");
        firstName.Add("Donkey");
        firstName.Add("Berry");
        firstName.Add("Coconut");
        firstName.Add("Ostrich");
        firstName.Add("Hayburger");
        firstName.Add("Hay");
        firstName.Add("Coconut");
        firstName.Add("Plum");
        firstName.Add("Justice");
        firstName.Add("Peace");
        firstName.Add("Horse");
        firstName.Add("Peace");
        firstName.Add("Sealing");
        firstName.Add("Sun");
        firstName.Add("Moon");
        firstName.Add("Star");

        secondName.Add("Lakes");
        secondName.Add("Bog");

        secondName.Add("Town");
        secondName.Add("Cave");
        secondName.Add("Caves");
        secondName.Add("Lake");
        secondName.Add("Hill");
        secondName.Add("Hills");
        secondName.Add("Wood");
        secondName.Add("Woods");
        secondName.Add("Forest");
        secondName.Add("Wilds");
        secondName.Add("Mountain");
        secondName.Add("Mountains");
        secondName.Add("Pond");
        secondName.Add("River");
        secondName.Add("Crossing");
        secondName.Add("Sands");
        secondName.Add("Caverns");
        secondName.Add("Village");
        secondName.Add("Farm");
        secondName.Add("Farms");
        secondName.Add("Villages");
        secondName.Add("Plain");
        secondName.Add("Meadow");
        secondName.Add("Valley");
        secondName.Add("Cove");
        secondName.Add("Marshes");
        secondName.Add("Marsh");
        secondName.Add("Volcano");
        secondName.Add("Bay");
        secondName.Add("Cliff");
        secondName.Add("Cliffs");
        secondName.Add("Drop");
        secondName.Add("Swamp");
        secondName.Add("Grounds");
        secondName.Add("Plains");
        secondName.Add("Meadows");
        secondName.Add("Shrine");
        secondName.Add("Lands");
        secondName.Add("Hollows");
        secondName.Add("Depths");
        secondName.Add("Spires");
        secondName.Add("Gate");
        secondName.Add("Stream");
        secondName.Add("Lowlands");
        secondName.Add("Highlands");
        secondName.Add("Desert");
        secondName.Add("Oasis");
        secondName.Add("Rocks");
        secondName.Add("Sands");
    }

    // Generates Node
    public Dictionary<int, GameObject> GenerateMap(int nodeAmount, int width, int height, bool mapIsCustom)
    {
        // A new dictionary per call, so nodes from an earlier map are no longer reachable through
        // this handler.
        nodes = new Dictionary<int, GameObject>();

        if (!mapIsCustom)
        {
            // The random path copies the requested size into the fields that GenerateNodes reads,
            // then links the nodes before returning the dictionary.
            nodesToSpawn = nodeAmount;
            mapWidth = width;
            mapHeight = height;
            GenerateNodes();
            ConnectNodes();
            return nodes;
        }
        else
        {
            // Initialize the dictionary from the GameObject tag instead
            nodes = new Dictionary<int, GameObject>();
            // Premade maps take their graph from the scene: each object tagged "Node" is stored
            // under the id its Node component reports, and a repeated id keeps the object found
            // last.
            GameObject[] nodeObjects = GameObject.FindGameObjectsWithTag("Node");

            foreach (var nd in nodeObjects)
            {
                var nodeId = nd.GetComponent<Node>().GetId();
                nodes[nodeId] = nd;
            }

            // Custom nodes already carry their connection lists, so only the lines are drawn and
            // no new links are made.
            DrawPremadeConnections();
        }
        return nodes;
    }

    void GenerateNodes()
    {
        // Ids run from 0 to nodesToSpawn - 1 without gaps, which the loop over nodes[i] in
        // ConnectNodeGroups relies on.
        for (int i = 0; i < nodesToSpawn; i++)
        {
            // Positions are drawn between -mapWidth and mapWidth (and likewise for height), so the
            // area is twice the given size in each direction.
            float xPos = Random.Range(-(float)mapWidth, (float)mapWidth);
            float yPos = Random.Range(-(float)mapHeight, (float)mapHeight);
            Vector2 pos = new Vector2(xPos, yPos);
            GameObject node = Instantiate(Node, pos, transform.rotation);
            node.transform.position = pos;
            node.GetComponent<Node>().SetId(i);
            nodes[i] = node;

            // The int overload of Random.Range excludes its maximum, so nameType is 0 to 3 and
            // each list index stays below Count.
            int nameType = Random.Range(0, 4);
            string name = "citynameplaceholder";
            switch (nameType)
            {
                // Four name shapes: adjective-first-second, adjective-first, adjective-second and
                // first-second; for example, case 2 might give "Misty Cove".
                case 0:
                    name = (adjectives[Random.Range(0, adjectives.Count)] + " " +
                     firstName[Random.Range(0, firstName.Count)] + " " +
                     secondName[Random.Range(0, secondName.Count)]);
                    break;
                case 1:
                    name = (adjectives[Random.Range(0, adjectives.Count)] + " " + firstName[Random.Range(0, firstName.Count)]);
                    break;
                case 2:
                    name = (adjectives[Random.Range(0, adjectives.Count)] + " " + secondName[Random.Range(0, secondName.Count)]);
                    break;
                case 3:
                    name = (firstName[Random.Range(0, firstName.Count)] + " " + secondName[Random.Range(0, secondName.Count)]);
                    break;
            }
            // Expects the prefab to have a child named "City" whose first child carries a
            // TextMeshPro label; the same name is also stored on the Node.
            node.transform.Find("City").GetChild(0).GetComponent<TextMeshPro>().SetText(name);
            node.GetComponent<Node>().SetName(name);

            // Check if node is too close to another node
            bool tooClose = true;
            int loops = 0;
            while (tooClose)
            {
                Node n1 = node.GetComponent<Node>().GetClosestNode();
                // No closest node means there is nothing to keep apart from, so the first position
                // stands.
                if (n1 == null)
                {
                    tooClose = false;
                    break;
                }
                else if (((Vector2)n1.transform.position - pos).sqrMagnitude > 0.16 * PlayerPrefs.GetInt("mapHeight", 4))
                {
                    tooClose = false;
                    break;
                }
                if (loops == 75)
                {
                    tooClose = false;
                    break;
                }
                xPos = Random.Range(-(float)mapWidth, (float)mapWidth);
                yPos = Random.Range(-(float)mapHeight, (float)mapHeight);
                pos = new Vector2(xPos, yPos);
                // The transform moves before the next GetClosestNode call, so each check measures
                // from the newly drawn position.
                node.transform.position = pos;
                loops += 1;
            }
            node.transform.position = pos;
        }
    }

    /// <summary>
    /// Links each node to its nearest neighbour in both directions and draws a grey line for the
    /// link, which leaves several separate clusters.
    /// </summary>
    void ConnectNodes()
    {
        foreach (var node in nodes.Values)
        {
            Node n1 = node.GetComponent<Node>();
            Node n2 = n1.GetClosestNode();
            n1.AddConnection(n2.GetId());
            n2.AddConnection(n1.GetId());

            GameObject newConnection = Instantiate(Connection, transform.position, transform.rotation);
            newConnection.GetComponent<Connection>().SetNodes(n1, n2);
            LineRenderer line = newConnection.GetComponent<LineRenderer>();
            List<Vector3> vectors = new List<Vector3>();
            vectors.Add(n1.transform.position);
            vectors.Add(n2.transform.position);
            line.SetColors(Color.grey, Color.grey);
            line.startWidth = 0.1f;
            line.endWidth = 0.1f;
            line.SetPositions(vectors.ToArray());
            line.useWorldSpace = true;
        }

        // The number of group-joining passes comes from the saved preferences, not from the width
        // and height passed in; with both defaults of 25 it is 625 / 32 = 19 passes, using integer
        // division.
        int mapSize = PlayerPrefs.GetInt("mapWidth", 25) * PlayerPrefs.GetInt("mapHeight", 25);
        ConnectNodeGroups(mapSize / 32);
    }

    /// <summary>
    /// Recursive depth-first flood fill: each id not yet in nodeGroup is added and its own
    /// connections are explored, so on return nodeGroup holds every node reachable from the start.
    /// </summary>
    List<int> FindConnections(List<int> nodeConnections, List<int> nodeGroup)
    {
        foreach (var conn in nodeConnections)
        {
            if (!nodeGroup.Contains(conn))
            {
                nodeGroup.Add(conn);
                List<int> nConnections = nodes[conn].GetComponent<Node>().GetConnections();
                // The recursive call fills and returns the same list object, so every id in
                // strayConns is already in nodeGroup and the loop below adds nothing more.
                List<int> strayConns = FindConnections(nConnections, nodeGroup);
                foreach (var newConn in strayConns)
                {
                    if (!nodeGroup.Contains(newConn))
                    {
                        nodeGroup.Add(newConn);
                    }
                }
            }
        }

        return nodeGroup;
    }

    /// <summary>
    /// Each pass finds the connected groups and joins the first group to its nearest outside node
    /// with one new link, so k separate groups need k - 1 passes to become one.
    /// </summary>
    void ConnectNodeGroups(int repeatAmount)
    {
        for (int repeats = 0; repeats < repeatAmount; repeats++)
        {
            // Rebuilt every pass, because the previous pass's new link has merged two groups; j is
            // the running group index, so group 0 is the one holding the first node enumerated.
            Dictionary<int, List<int>> nodeGroups = new Dictionary<int, List<int>>();
            int j = 0;
            // Find all unconnected groups
            foreach (var g in nodes.Values)
            {
                Node node1 = g.GetComponent<Node>();

                bool alreadyFound = false;

                // A node already inside some found group is skipped, so each group is flood-filled
                // only once per pass.
                foreach (var m in nodeGroups.Values)
                {
                    if (m.Contains(node1.GetId()))
                    {
                        alreadyFound = true;
                        break;
                    }
                }

                if (!alreadyFound)
                {
                    // Track our connections
                    List<int> nodeGroup = new List<int>();
                    List<int> nodeConnections = node1.GetConnections();
                    nodeGroup.Add(node1.GetId());

                    nodeGroup = FindConnections(nodeConnections, nodeGroup);
                    nodeGroups[j] = nodeGroup;
                    j++;
                }
            }

            // Every other group is only reached through this first group, whose outward closest
            // link is the one added.
            List<int> firstGroup = nodeGroups[0];
            // Connect one node from the list to the node in a different list with the smallest distance
            if (nodeGroups.Count > 1)
            {
                // A random member and its result only seed the search; the loop then keeps the
                // member whose closest outside node has the smallest Value, and 50000 is just an
                // initial bound that any real value beats.
                Node newNode1 = nodes[firstGroup[Random.Range(0, firstGroup.Count)]].GetComponent<Node>();
                Node newNode2 = newNode1.GetClosestNotInGroup(firstGroup).Key;
                float lowestVal = 50000;
                foreach (var nodeId in firstGroup)
                {
                    Node node = nodes[nodeId].GetComponent<Node>();
                    var possibleNode = node.GetClosestNotInGroup(firstGroup);
                    if (possibleNode.Value < lowestVal)
                    {
                        lowestVal = possibleNode.Value;
                        newNode2 = possibleNode.Key;
                        newNode1 = node;
                    }
                }

                // Connect the new nodes
                newNode1.AddConnection(newNode2.GetId());
                // Links are added on both nodes so searches can cross them in either direction;
                // unlike ConnectNodes, no line colour is set here.
                newNode2.AddConnection(newNode1.GetId());

                GameObject newConnection = Instantiate(Connection, transform.position, transform.rotation);
                newConnection.GetComponent<Connection>().SetNodes(newNode1, newNode2);
                LineRenderer line = newConnection.GetComponent<LineRenderer>();
                List<Vector3> vectors = new List<Vector3>();
                vectors.Add(newNode1.transform.position);
                vectors.Add(newNode2.transform.position);
                line.startWidth = 0.1f;
                line.endWidth = 0.1f;
                line.SetPositions(vectors.ToArray());
                line.useWorldSpace = true;
            }
        }
        // Two sweeps over ids 0 to Count-1 give each node with fewer than three links a link to
        // its closest node; because a node's link count grows after the first sweep, some gain up
        // to two links this way.
        for (int j = 0; j < 2; j++)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                Node n1 = nodes[i].GetComponent<Node>();
                // If node has terrible connections
                if (n1.GetConnections().Count < 3)
                {
                    // Add a close connection, if possible
                    Node closeNode = n1.GetClosestNode();
                    // Squared distance of 15 or more, about 3.87 units, is too long, so the node
                    // keeps its few links and the sweep moves on.
                    if (((Vector2)(closeNode.transform.position - n1.transform.position)).sqrMagnitude >= 15)
                    {
                        continue;
                    }
                    n1.AddConnection(closeNode.GetId());
                    closeNode.AddConnection(n1.GetId());

                    GameObject newConnection = Instantiate(Connection, transform.position, transform.rotation);
                    newConnection.GetComponent<Connection>().SetNodes(n1, closeNode);
                    LineRenderer line = newConnection.GetComponent<LineRenderer>();
                    List<Vector3> vectors = new List<Vector3>();
                    vectors.Add(n1.transform.position);
                    vectors.Add(closeNode.transform.position);
                    line.startWidth = 0.1f;
                    line.endWidth = 0.1f;
                    line.SetPositions(vectors.ToArray());
                    line.useWorldSpace = true;
                }
            }
        }
    }

    // If nodes connected in a group, we can route a path form one to the next
    public List<Node> RouteFromTo(Node from, Node to, Unit unit)
    {
        // A* wants to do a lot of calcualtions, BFS seems easier and might have all the same result
        List<Node> returnNodes = new List<Node>();
        Queue<Node> myQueue = new Queue<Node>();
        Dictionary<Node, Node> visited = new Dictionary<Node, Node>();

        myQueue.Enqueue(from);
        returnNodes.Add(from);

        while (myQueue.Count != 0)
        {
            Node n = myQueue.Dequeue();
            foreach (var conn in n.GetConnections())
            {
                var node = nodes[conn].GetComponent<Node>();
                // Nodes owned by the unit's owner are always entered; foreign nodes are entered
                // only when the owners have no ceasefire or their status is "Ally".
                if (!returnNodes.Contains(node))
                {
                    if (node.GetOwnerId() != unit.GetOwner().GetPlayerId())
                    {
                        if (
                            !diplomacyHandler.HasCeasefire(node.GetOwnerId(), unit.GetOwner().GetPlayerId())
                            || diplomacyHandler.GetDiploStatus(node.GetOwnerId(), unit.GetOwner().GetPlayerId()) == "Ally"
                            )
                        {
                            visited[node] =n;
                            myQueue.Enqueue(node);
                            returnNodes.Add(node);
                        }
                    }
                    else
                    {
                    visited[node] =n;
                    myQueue.Enqueue(node);
                    returnNodes.Add(node);
                    }
                }
                // The target test runs for every neighbour, including ones seen before, and
                // applies the same diplomacy rule before the path is built.
                if (node == to)
                {
                    if (
                            !diplomacyHandler.HasCeasefire(node.GetOwnerId(), unit.GetOwner().GetPlayerId())
                            || diplomacyHandler.GetDiploStatus(node.GetOwnerId(), unit.GetOwner().GetPlayerId()) == "Ally"
                            )
                    {
                            // Walks parent links back from the target and reverses them, so the
                            // path starts with the first step and ends with 'to' but leaves out
                            // 'from'; for A-B-C from A to C, it collects C, then B, and returns
                            // [B, C].
                            List<Node> path = new List<Node>();
                            while (node != from)
                            {
                                path.Add(node);
                                node = visited[node];
                                if (node == from)
                                {
                                    break;
                                }
                            }
                            path.Reverse();
                            return path;
                    }
                }
            }
        }
        // An empty list means the target could not be reached under the diplomacy rules.
        return new List<Node>();
    }

    // If nodes connected in a group, we can route a path form one to its hostility
    public Node FindHostileNode(Node from, Unit unit)
    {
        List<Node> returnNodes = new List<Node>();
        Queue<Node> myQueue = new Queue<Node>();
        Dictionary<Node, Node> visited = new Dictionary<Node, Node>();

        myQueue.Enqueue(from);
        returnNodes.Add(from);

        while (myQueue.Count != 0)
        {
            Node n = myQueue.Dequeue();
            foreach (var conn in n.GetConnections())
            {
                var node = nodes[conn].GetComponent<Node>();
                if (!returnNodes.Contains(node))
                {
                    if (node.GetOwnerId() != from.GetOwnerId())
                    {
                        if (
                            !diplomacyHandler.HasCeasefire(node.GetOwnerId(), from.GetOwnerId())
                            || diplomacyHandler.GetDiploStatus(node.GetOwnerId(), from.GetOwnerId()) == "Ally"
                            )
                        {
                            visited[node] =n;
                            myQueue.Enqueue(node);
                            returnNodes.Add(node);
                        }
                    }
                    else
                    {
                    visited[node] =n;
                    myQueue.Enqueue(node);
                    returnNodes.Add(node);
                    }
                }
                // The first neighbour met that has another owner, no ceasefire with the start
                // owner and a garrison below 1.75 times the unit size is returned; for a unit of
                // size 40, the garrison must be under 70.
                if (node.GetOwner() != from.GetOwner() && !diplomacyHandler.HasCeasefire(node.GetOwnerId(), from.GetOwnerId()) && node.GetGarrison() < unit.GetSize() * 1.75)
                {
                        return node;
                }
            }
        }
        Debug.Log("Failed to find hostile node");
        // Null is returned once every reachable node has been checked and none qualifies, so
        // callers must handle it.
        return null;
    }

    // Same function but for diplomacy
    public Node FindHostileNodeDiplo(Node from, int unitSize)
    {
        List<Node> returnNodes = new List<Node>();
        Queue<Node> myQueue = new Queue<Node>();
        Dictionary<Node, Node> visited = new Dictionary<Node, Node>();

        myQueue.Enqueue(from);
        returnNodes.Add(from);

        while (myQueue.Count != 0)
        {
            Node n = myQueue.Dequeue();
            foreach (var conn in n.GetConnections())
            {
                var node = nodes[conn].GetComponent<Node>();
                if (!returnNodes.Contains(node))
                {
                    visited[node] =n;
                    myQueue.Enqueue(node);
                    returnNodes.Add(node);
                }
                // Uses the same acceptance rule as FindHostileNode, with unitSize in place of the
                // unit's size.
                if (node.GetOwner() != from.GetOwner() && !diplomacyHandler.HasCeasefire(node.GetOwnerId(), from.GetOwnerId()) && node.GetGarrison() < unitSize * 1.75)
                {
                        return node;
                }
            }
        }
        Debug.Log("Failed to find border node for diplomacy");
        return null;
    }

    /// <summary>
    /// One line is drawn for every entry in every node's connection list, so a link that both nodes
    /// list gets two overlapping lines; the lines keep the prefab's colours.
    /// </summary>
    public void DrawPremadeConnections()
    {
        foreach (var node in nodes.Values)
        {
            Node n1 = node.GetComponent<Node>();
            foreach (var connect in n1.GetConnections())
            {
                GameObject newConnection = Instantiate(Connection, transform.position, transform.rotation);
                // nodes[connect] throws if a connection names an id that is not in the dictionary,
                // so premade connection ids must match the tagged nodes' ids.
                newConnection.GetComponent<Connection>().SetNodes(n1, nodes[connect].GetComponent<Node>());
                LineRenderer line = newConnection.GetComponent<LineRenderer>();
                List<Vector3> vectors = new List<Vector3>();
                vectors.Add(n1.transform.position);
                vectors.Add(nodes[connect].transform.position);
                line.startWidth = 0.1f;
                line.endWidth = 0.1f;
                line.SetPositions(vectors.ToArray());
                line.useWorldSpace = true;
            }
        }
    }

    public Dictionary<int, GameObject> GetNodes()
    {
        return nodes;
    }

    public Node GetNode(int id)
    {
        // Dictionary indexing throws KeyNotFoundException for an unknown id rather than returning
        // null.
        return nodes[id].GetComponent<Node>();
    }

    /// <summary>
    /// Rebuilds one node from saved data: a fresh prefab instance receives each stored field and is
    /// stored under key i, not under node.id.
    /// </summary>
    public void LoadNode(Node node, int i, Vector3 nodePos)
    {
        GameObject newNode = Instantiate(Node, nodePos, transform.rotation);
        newNode.transform.position = nodePos;
        Node n = newNode.GetComponent<Node>();
        n.custom = node.custom;
        n.id = node.id;
        n.SetName(node.name);
        n.population = node.population;
        n.wealth = node.wealth;
        n.troops = node.troops;
        n.troopsRaised = node.troopsRaised;
        n.ownerId = node.ownerId;
        n.type = node.type;
        n.connections = node.GetConnections();
        // The values -1 and 99999 both skip the governor link; any other id must name an officer
        // that officerHandler can find, and that officer is marked as governor of the new node.
        if (node.governorId != -1 && node.governorId != 99999)
        {
            n.governorId = node.governorId;
            n.SetGovernor(officerHandler.GetOfficerById(node.governorId));
            officerHandler.GetOfficerById(node.governorId).isGovernor = true;
            officerHandler.GetOfficerById(node.governorId).SetGovernedNode(n);
        }
        n.barracksLevel = node.barracksLevel;
        n.marketLevel = node.marketLevel;
        n.fortificationsLevel = node.fortificationsLevel;
        n.academyLevel = node.academyLevel;
        n.weaponsmithLevel = node.weaponsmithLevel;
        n.armorsmithLevel = node.armorsmithLevel;
        // Runs only after every field, including the governor, has been copied onto the new node.
        n.InitializeFromLoad();
        n.RedrawColors();
        // Needs a dictionary already in place, so ResetNodes or GenerateMap must run before the
        // first LoadNode.
        nodes[i] = newNode;
    }

    public void ResetNodes()
    {
        // Only replaces the dictionary; GameObjects already in the scene are left as they are.
        this.nodes = new Dictionary<int, GameObject>();
    }
}
