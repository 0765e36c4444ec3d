/*
 * A Unity map node that is either a waypoint or a city, holding population, wealth, troops,
 * building levels, an owner, a governor, stationed officers and the ids of the units placed on it.
 * Awake finds the player, unit and node handlers by tag and hides both child models. Unless the
 * node is custom, it rolls random starting stats, then shows the model that fits its population.
 * GenerateResources is the per-turn update: it pays the owner, refills the garrison, grows the
 * population and trains officers. Most troop logic is clamped to GetGarrisonCap, which depends on
 * population, barracks level and the governor's power.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class Node : MonoBehaviour
{
    /// <summary>
    /// When true, Awake keeps the population and stats already set on the node and only writes its
    /// name onto the city label.
    /// </summary>
    public bool custom = false;

    public int id;
    public string name;
    /// <summary>
    /// Ids of neighbouring nodes. AddConnection keeps them unique, and GenerateResources looks each
    /// one up through NodeHandler to grow the population.
    /// </summary>
    public List<int> connections = new List<int>();
    public int population;
    public int wealth;
    public int troops;
    private PlayerHandler playerHandler;
    private Color32 color = new Color32(255, 255, 255, 255);
    private UnitHandler unitHandler;
    private NodeHandler nodeHandler;
    /// <summary>
    /// Child 0 of this transform. Child 1 is the city model, and its own child 0 holds the
    /// TextMeshPro name label.
    /// </summary>
    private Transform waypoint;
    private Transform city;
    public BorderBlob borderBlob;
    public string type;
    private Player owner;
    /// <summary>
    /// Kept alongside governor so the governor can be matched by id. SetGovernor resets it to -1
    /// when the governor is cleared.
    /// </summary>
    public int governorId = -1;
    private Officer governor;
    public int troopsRaised;
    public int barracksLevel;
    public int marketLevel;
    public int fortificationsLevel;
    public int academyLevel;
    public int weaponsmithLevel;
    public int armorsmithLevel;

    void Awake()
    {
        // find player handler
        playerHandler = GameObject.FindWithTag("PlayerHandler").GetComponent<PlayerHandler>();
        // find unit handler
        unitHandler = GameObject.FindWithTag("UnitHandler").GetComponent<UnitHandler>();
        // find node handler
        nodeHandler = GameObject.FindWithTag("NodeHandler").GetComponent<NodeHandler>();
        // define waypoint model
        waypoint = transform.GetChild(0);
        waypoint.gameObject.SetActive(false);
        // define city model
        city = transform.GetChild(1);
        city.gameObject.SetActive(false);
        // Random.Range with ints excludes its upper bound, so a generated population falls between
        // 0 and 11999.
        if (!custom)
        {
            ownerId = 999;

            //assign random pop
            population = Random.Range(0, 12000);
        }
        else
        {
            transform.GetChild(1).GetChild(0).transform.GetComponent<TextMeshPro>().SetText(name);
        }

        // Anything under 10000 starts as a waypoint. Generated waypoints get population/15 troops,
        // for example 6000 gives 400, and 0 to 24 wealth.
        if (population < 10000)
        {
            type = "Waypoint";
            waypoint.gameObject.SetActive(true);
            if (!custom)
            {
                //assign wealth
                int tempWealth = Random.Range(0, 25);
                ModifyTroops(population / 15);
                ModifyWealth(tempWealth);
            }
        }
        else
        {
            type = "City";
            city.gameObject.SetActive(true);

            if (!custom)
            {
                //assing wealth
                int tempWealth = Random.Range(40, 100);
                // Fills the garrison exactly to its cap. No governor exists yet, so power counts
                // as 0, giving about 1803 troops for a population of 12000 with no barracks.
                ModifyTroops(GetGarrisonCap());
                ModifyWealth(tempWealth);
            }
        }
    }

    /// <summary>
    /// Resets the visible model from the saved type string. A type other than "Waypoint" or "City"
    /// leaves both models hidden.
    /// </summary>
    public void InitializeFromLoad()
    {
        waypoint.gameObject.SetActive(false);
        city.gameObject.SetActive(false);
        switch (type)
        {
            case "Waypoint":
                waypoint.gameObject.SetActive(true);
                break;
            case "City":
                city.gameObject.SetActive(true);
                break;
        }
    }

    // find the closest node that is neither this node nor already connected
    public Node GetClosestNode()
    {
        // Compares squared 2D distances, because converting to Vector2 drops z. Returns null when
        // every node is either this one or already connected.
        GameObject[] nodes = GameObject.FindGameObjectsWithTag("Node");

        Node closest = null;
        float distance = Mathf.Infinity;
        Vector3 position = transform.position;
        foreach (GameObject nod in nodes)
        {
            int nodeId = nod.GetComponent<Node>().GetId();
            if (nodeId != id && !connections.Contains(nodeId))
            {
                Vector2 diff = nod.transform.position - position;
                float curDistance = diff.sqrMagnitude;
                if (curDistance < distance)
                {
                    distance = curDistance;
                    closest = nod.GetComponent<Node>();
                }
            }
        }
        return closest;
    }

    /// <summary>
    /// Returns the nearest node whose id is not in nodeGroup, paired with its squared 3D distance.
    /// If every node is in the group, it returns null with Mathf.Infinity.
    /// </summary>
    public KeyValuePair<Node, float> GetClosestNotInGroup(List<int> nodeGroup)
    {
        GameObject[] nodes = GameObject.FindGameObjectsWithTag("Node");

        Node closest = null;
        float distance = Mathf.Infinity;
        Vector3 position = transform.position;
        foreach (GameObject nod in nodes)
        {
            int nodeId = nod.GetComponent<Node>().GetId();
            if (!nodeGroup.Contains(nodeId))
            {
                Vector3 diff = nod.transform.position - position;
                float curDistance = diff.sqrMagnitude;
                if (curDistance < distance)
                {
                    distance = curDistance;
                    closest = nod.GetComponent<Node>();
                }
            }
        }
        return new(closest, distance);
    }

    public void SetId(int newId)
    {
        id = newId;
    }

    public int GetId()
    {
        return id;
    }

    /// <summary>
    /// Because it shares its name with System.Object.GetType, a call through a Node reference
    /// returns this type string rather than the runtime Type.
    /// </summary>
    public string GetType()
    {
        return type;
    }

    /// <summary>
    /// SetOwner treats 999 as having no previous owner to detach from. Awake sets this value for
    /// generated nodes.
    /// </summary>
    public int ownerId = 999;

    public void AddConnection(int targetId)
    {
        if (!connections.Contains(targetId))
        {
            connections.Add(targetId);
        }
    }

    public Player GetOwner()
    {
        return owner;
    }

    public int GetOwnerId()
    {
        return ownerId;
    }

    public List<int> GetConnections()
    {
        return connections;
    }

    /// <summary>
    /// Unregisters the node from its old owner, then recolours it and registers it with the new
    /// one, so each player's node list stays in step with ownerId.
    /// </summary>
    public void SetOwner(Player player)
    {
        if (ownerId != 999 && owner != null)
        {
            owner.RemoveNode(this);
        }
        owner = player;
        ownerId = player.GetPlayerId();
        SetNodeColor(owner.GetPlayerColor());
        owner.AddNode(this);
    }   

    public void SetName(string newName)
    {
        name = newName;
        transform.GetChild(1).GetChild(0).transform.GetComponent<TextMeshPro>().SetText(name);
    }

    public string GetName()
    {
        return name;
    }

    public int GetPopulation()
    {
        return population;
    }

    public int GetWealth()
    {
        return wealth;
    }

    public int GetGarrison()
    {
        return troops;
    }
 
    public int GetTroopsRaised()
    {
        return troopsRaised;
    }

    /// <summary>
    /// Clamped so it never drops below zero. Together with troops, it is counted against the
    /// garrison cap in GenerateResources.
    /// </summary>
    public void ModifyTroopsRaised(int amount)
    {
        troopsRaised += amount;
        if (troopsRaised < 0)
        {
            troopsRaised = 0;
        }
    }

    private void SetNodeColor(Color32 playerColor)
    {
        color = playerColor;
        RedrawColors();
    }

    public Color32 GetColor()
    {
        return color;
    }

    /// <summary>
    /// Unlinks the previous governor before linking the new one, so an officer governing another
    /// node is not detached here. Passing null only clears the slot.
    /// </summary>
    public void SetGovernor(Officer newGovernor)
    {
        if (governor != null)
        {
            governor.isGovernor = false;
            governor.SetGovernedNode(null);
            governorId = -1;
        }            

        governor = newGovernor;
        if (newGovernor != null)
        {
            //assinging new governor
            governor.isGovernor = true;
            governor.SetGovernedNode(this);
            governorId = governor.GetId();
        }
    }

    public Officer GetGovernor()
    {
        return governor;
    }

    public int GetGovernorId()
    {
        return governorId;
    }

    /// <summary>
    /// Clamps troops to the range from 0 to the current garrison cap. If the cap later shrinks,
    /// troops stay above it until the next call.
    /// </summary>
    public void ModifyTroops(int amount)
    {
        troops += amount;

        if (troops < 1)
        {
            troops = 0;
        } else if (troops > GetGarrisonCap())
        {
            troops = GetGarrisonCap();
        }
    }

    /// <summary>
    /// Wealth is floored at 0 but has no upper limit.
    /// </summary>
    public void ModifyWealth(int amount)
    {
        wealth += amount;

        if (wealth < 1)
        {
            wealth = 0;
        }
    }

    public void AddUnit(Unit unit)
    {
        units.Add(unit.GetId());

        RepositionUnits();
    }

    public void RemoveUnit(Unit unit)
    {
        units.Remove(unit.GetId());

        RepositionUnits();
    }

    public List<int> GetUnits()
    {
        return units;
    }

    /// <summary>
    /// Lays units out in rows of four below the node, 0.4 apart across and 0.38 apart down. For
    /// example, the fifth unit gets i=0 and j=1, placing it at x-0.5 and y-0.78. Ids the
    /// UnitHandler no longer resolves are removed after the loop, because the list cannot change
    /// while it is being enumerated.
    /// </summary>
    public void RepositionUnits()
    {
        int i = -1;
        int j = 0;
        List<int> idsToRemove = new List<int>();
        foreach (int id in units)
        {
            Unit unit = unitHandler.GetUnit(id);

            if (unit == null)
            {
                idsToRemove.Add(id);
                continue;
            }

            i++;
            if (i == 4)
            {
                j++;
                i = 0;
            }

            Vector2 newPosition = new Vector2(transform.position.x - .5f + (.4f * i), transform.position.y - .4f - (.38f * j));
            unit.gameObject.transform.position = newPosition;
        }

        foreach (int id in idsToRemove)
        {
            units.Remove(id);
        }
    }

    /// <summary>
    /// Computes the same gold that GenerateResources pays, without paying it, but still drops a
    /// governor whose player no longer owns the node. Example: with wealth 80 and magic 50, the
    /// bonus is 80*0.0005*50=2, giving 82; with Greedy, 82*1.1 gives 90.
    /// </summary>
    public int GetNodeIncome()
    {
        if (governor != null && governor.GetPlayerId() != GetOwnerId())
        {
            SetGovernor(null);
        }

        float magic = 0;
        List<string> traits = new();

        if (governor != null)
        {
            magic = governor.GetMag();
            traits = governor.GetTraits();
        }

        if (owner != null)
        {
            int ownerWealth = wealth + (int)(wealth * .0005 * magic);
            if (traits.Contains("Greedy"))
            {
                ownerWealth = (int)(ownerWealth * 1.1);
            }
            return ownerWealth;
        }
        return 0;
    }

    /// <summary>
    /// The governor check runs first, so a governor from another player gives neither bonuses nor
    /// XP. The governor's magic XP grows with magic, for example 5+12=17 XP at magic 120.
    /// </summary>
    public void GenerateResources()
    {
        if (governor != null && governor.GetPlayerId() != GetOwnerId())
        {
            SetGovernor(null);
        }

        float friendship = 0;
        float magic = 0;
        List<string> traits = new();

        if (governor != null)
        {
            friendship = governor.GetFri();
            magic = governor.GetMag();

            governor.AddXp("fri", 5);
            governor.AddXp("mag", 5 + (int)(governor.GetMag() * .1));
            governor.AddXp("pow", 5);

            traits = governor.GetTraits();
        }

        if (owner != null)
        {
            int ownerWealth = wealth + (int)(wealth * .0005 * magic);
            if (traits.Contains("Greedy"))
            {
                ownerWealth = (int)(ownerWealth * 1.1);
            }
            owner.ModifyGold(ownerWealth);
        }

        // Refill only runs while raised plus garrisoned troops are under the cap, then trims back
        // to it. Example: with cap 1000, 200 raised and 700 troops, +100 gives 800. Diligent adds
        // +20 for 820, and the trim then subtracts 20.
        if (troopsRaised + troops < GetGarrisonCap())
        {
            ModifyTroops((int)(GetGarrisonCap() * .1));
            if (traits.Contains("Diligent"))
            {
                ModifyTroops((int)(GetGarrisonCap() * .02));
            }
            if (traits.Contains("Lazy"))
            {
                ModifyTroops((int)(GetGarrisonCap() * -.02));
            }
            if (traits.Contains("Father of Monsters"))
            {
                ModifyTroops((int)(GetGarrisonCap() * .04));
            }
            if (troopsRaised + troops > GetGarrisonCap())
            {
                ModifyTroops(GetGarrisonCap() - (troopsRaised + troops));
            }
        }

        int popGrowth = 0;

        // Each neighbour adds 0.05% of its population, truncated separately, so neighbours under
        // 2000 people add nothing.
        foreach (int connection in connections)
        {
            popGrowth += (int)(nodeHandler.GetNode(connection).GetPopulation() * .0005);
        }

        switch (type)
        {
            case "City":
                popGrowth += (int)((population * .0001) + (friendship * population * .00005));
                break;
            case "Waypoint":
                popGrowth += (int)((population * .001) + (friendship * population * .00005));
                // This checks the population from before this turn's growth is added, so a
                // waypoint that crosses 10000 becomes a city on the following call.
                if (population > 9999)
                {
                    type = "City";
                    city.gameObject.SetActive(true);
                    waypoint.gameObject.SetActive(false);
                }
                break;
        }

        // Flat trait bonuses are added before the Diligent and Lazy multipliers, so those
        // percentages also scale the bonuses.
        if (traits.Contains("Mystic"))
        {
            popGrowth += 250;
        }
        if (traits.Contains("Siren"))
        {
            popGrowth += 100;
        }
        if (traits.Contains("Diligent"))
        {
            popGrowth = (int)(1.05f * popGrowth);
        }
        if (traits.Contains("Lazy"))
        {
            popGrowth = (int)(.95 * popGrowth);
        }

        population += popGrowth;

        // Each market level adds one wealth per call. Generous adds one more.
        ModifyWealth(marketLevel);
        if (traits.Contains("Generous"))
        {
            ModifyWealth(1);
        }

        //run off academy functionality 
        for (int i = 0; i < academyLevel; i++)
        {
            foreach (Officer officer in GetOwner().GetOfficers())
            {
                switch (Random.Range(0, 3))
                {
                    case 0:
                        officer.AddXp("fri", 2);
                        break;
                    case 1:
                        officer.AddXp("mag", 2);
                        break;
                    case 2:
                        officer.AddXp("pow", 2);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Base is 15% of population, plus power*0.025% of it, plus barracks giving level*1.5% of
    /// population plus a flat 0.025%. Example: with population 10000, power 40 and barracks 2, the
    /// cap is 1500+100+302.5, which truncates to 1902.
    /// </summary>
    public int GetGarrisonCap()
    {
        float power = 0;
        if (governor != null)
        {
            power = governor.GetPow();
        }
        float barracksValue = (barracksLevel * .1f) * population * .15f + (population * .00025f);

        return (int)((population * .15) + (population * power * .00025) + (barracksValue));
    }

    public int GetBarracksLevel()
    {
        return barracksLevel;
    }

    public int GetMarketLevel()
    {
        return marketLevel;
    }

    public int GetWeaponsmithLevel()
    {
        return weaponsmithLevel;
    }

    public int GetArmorsmithLevel()
    {
        return armorsmithLevel;
    }

    public int GetAcademyLevel()
    {
        return academyLevel;
    }

    public int GetFortificationsLevel()
    {
        return fortificationsLevel;
    }

    public void AddBarracksLevel()
    {
        barracksLevel = barracksLevel + 1;
    }

    public void AddMarketLevel()
    {
        marketLevel = marketLevel + 1;
    }

    public void AddWeaponsmithLevel()
    {
        weaponsmithLevel = weaponsmithLevel + 1;
    }

    public void AddArmorsmithLevel()
    {
        armorsmithLevel = armorsmithLevel + 1;
    }

    public void AddAcademyLevel()
    {
        academyLevel = academyLevel + 1;
    }

    public void AddFortificationsLevel()
    {
        fortificationsLevel = fortificationsLevel + 1;
    }

    /// <summary>
    /// Tints both models and the label with the owner colour, and passes the population to the
    /// border blob. When the HideCityNames preference is 1, the label is made fully transparent
    /// instead.
    /// </summary>
    public void RedrawColors()
    {
        transform.GetChild(0).GetComponent<SpriteRenderer>().color = color;
        transform.GetChild(1).GetComponent<SpriteRenderer>().color = color;
        borderBlob.UpdateValues(color, population);
        
        if (PlayerPrefs.GetInt("HideCityNames") == 1)
        {
            transform.GetChild(1).GetChild(0).GetComponent<TextMeshPro>().color = new Color32(0, 0, 0, 0);
        }
        else
        {
            transform.GetChild(1).GetChild(0).GetComponent<TextMeshPro>().color = color;
        }
    }

    /// <summary>
    /// Unit ids, not Unit objects. They are resolved through UnitHandler, which lets
    /// RepositionUnits prune ids that have gone stale.
    /// </summary>
    public List<int> units = new List<int>();

    public List<Officer> stationedOfficers = new List<Officer>();

    /// <summary>
    /// Adds the officer without checking for duplicates. RemoveStationedOfficer removes only the
    /// first match.
    /// </summary>
    public void AddStationedOfficer(Officer officer)
    {
        stationedOfficers.Add(officer);
    }

    public void RemoveStationedOfficer(Officer officer)
    {
        stationedOfficers.Remove(officer);
    }

    public void ClearStationedOfficers()
    {
        stationedOfficers.Clear();
    }

    public List<Officer> GetStationedOfficers()
    {
        return stationedOfficers;
    }
}
