/*
 * Represents one army unit on the map. It has three officer slots (a center and two flanks) and
 * derives its attack, defence and action point cap from those officers and from the smith levels
 * of its origin node. It also keeps the origin node's troops-raised count in step with its own
 * size. Awake looks up the handlers by tag, registers the unit with UnitHandler to get its id and
 * hides the portraits. Each officer setter or remover changes the slot bonuses and totalUnitMag
 * and then calls CalculateStats, which reads the origin node every time it runs. Movement keeps a
 * route from NodeHandler and a target that is cleared on arrival or when the path runs out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class Unit : MonoBehaviour
{
    private OfficerHandler officerHandler;
    private PlayerHandler playerHandler;
    private NodeHandler nodeHandler;
    private GameHandler gameHandler;
    private UnitHandler unitHandler;
    private Player owner;
    public int id;
    public int ownerId;

    public SpriteRenderer centerPortrait;
    public SpriteRenderer flankPortrait1;
    public SpriteRenderer flankPortrait2;

    public int size;
    public int centerAttackBonus;
    public int centerDefenceBonus;
    public int flank1AttackBonus;
    public int flank1DefenceBonus;
    public int flank2AttackBonus;
    public int flank2DefenceBonus;
    /// <summary>
    /// Sum of MAG over the assigned officers; CalculateStats turns it into actionPointCap.
    /// </summary>
    public int totalUnitMag;
    public Color32 color;
    /// <summary>
    /// Set by UnitRaised; once true, removing an officer puts that officer on cooldown.
    /// </summary>
    public bool raised;
    private string unitName = "Unit name";

    /// <summary>
    /// Officer ids, resolved through OfficerHandler; -1 marks an empty slot.
    /// </summary>
    public int centerOfficer = -1;
    public int flankOfficer1 = -1;
    public int flankOfficer2 = -1;

    public int attack = 50;
    public int defence = 50;
    public int actionPoints = 3;
    public int actionPointCap = 3;

    /// <summary>
    /// Route returned by NodeHandler.RouteFromTo or passed to UpdatePath.
    /// </summary>
    private List<Node> pathToTarget = new List<Node>();
    private Node targetNode;
    /// <summary>
    /// Node ids resolved through nodeHandler.GetNode rather than stored references; -1 until set.
    /// </summary>
    public int currentNode = -1;
    public int originNode = -1;
    private SpriteRenderer unitSprite;

    public int AIGoal = -1;

    private void Awake()
    {
        officerHandler = GameObject.FindWithTag("OfficerHandler").GetComponent<OfficerHandler>();
        playerHandler = GameObject.FindWithTag("PlayerHandler").GetComponent<PlayerHandler>();
        nodeHandler = GameObject.FindWithTag("NodeHandler").GetComponent<NodeHandler>();
        gameHandler = GameObject.FindWithTag("GameHandler").GetComponent<GameHandler>();
        unitHandler = GameObject.FindWithTag("UnitHandler").GetComponent<UnitHandler>();
        // The unit's id comes from UnitHandler's registry, and Disband later removes it by that
        // same id.
        id = unitHandler.AddUnit(this);
        unitSprite = transform.Find("UnitSprite").GetComponent<SpriteRenderer>();

        // Relies on child order: children 1 to 3 must be the center, flank 1 and flank 2 portrait
        // sprites.
        centerPortrait = transform.GetChild(1).GetComponent<SpriteRenderer>();
        flankPortrait1 = transform.GetChild(2).GetComponent<SpriteRenderer>();
        flankPortrait2 = transform.GetChild(3).GetComponent<SpriteRenderer>();

        // Portraits stay hidden until an officer fills their slot.
        centerPortrait.gameObject.SetActive(false);
        flankPortrait1.gameObject.SetActive(false);
        flankPortrait2.gameObject.SetActive(false);
    }

    public void SetCenterOfficer(Officer officer)
    {
        centerOfficer = officer.GetId();
        centerPortrait.gameObject.SetActive(true);
        centerPortrait.sprite = officer.GetPortrait();
        officer.isCommanding = true;
        officer.SetCommandedUnit(this);
        // The center weights POW at 0.6, while the flanks use 0.35. Casting truncates, so POW 85
        // gives 51 and FRI 70 gives 24 (from 24.5).
        centerAttackBonus = (int)(0.6 * officer.GetPow());
        centerDefenceBonus = (int)(0.35 * officer.GetFri());
        // Adds to the running MAG total, which decides the action point cap in CalculateStats.
        totalUnitMag += officer.GetMag();
        CalculateStats();
    }

    public void SetFlankOfficer1(Officer officer)
    {
        flankOfficer1 = officer.GetId();
        flankPortrait1.gameObject.SetActive(true);
        flankPortrait1.sprite = officer.GetPortrait();
        officer.isCommanding = true;
        officer.SetCommandedUnit(this);
        // Flank officers give 0.35 of POW and 0.35 of FRI; for example, POW 60 gives 21.
        flank1AttackBonus = (int)(0.35 * officer.GetPow());
        flank1DefenceBonus = (int)(0.35 * officer.GetFri());
        totalUnitMag += officer.GetMag();
        CalculateStats();
    }

    public void SetFlankOfficer2(Officer officer)
    {
        flankOfficer2 = officer.GetId();
        flankPortrait2.gameObject.SetActive(true);
        flankPortrait2.sprite = officer.GetPortrait();
        officer.isCommanding = true;
        officer.SetCommandedUnit(this);
        flank2AttackBonus = (int)(0.35 * officer.GetPow());
        flank2DefenceBonus = (int)(0.35 * officer.GetFri());
        totalUnitMag += officer.GetMag();
        CalculateStats();
    }

    /// <summary>
    /// If the slot is empty or its id no longer resolves to an officer, nothing is cleared, but the
    /// stats are still recalculated.
    /// </summary>
    public void RemoveCenterOfficer()
    {
        if (centerOfficer != -1)
        {
            Officer officerToUnassign = officerHandler.GetOfficerById(centerOfficer);
            if (officerToUnassign != null)
            {
                // Add action point cooldown
                if (raised == true)
                {
                    officerToUnassign.ModifyCooldown(1);
                }
                officerToUnassign.isCommanding = false;
                officerToUnassign.SetCommandedUnit(null);
                // Subtracting the officer's MAG can lower the action point cap on the next
                // recalculation.
                this.totalUnitMag -= officerToUnassign.GetMag();
                centerOfficer = -1;
                centerAttackBonus = 0;
                centerDefenceBonus = 0;

                if (centerPortrait.gameObject != null)
                {
                    centerPortrait.gameObject.SetActive(false);
                }
            }
        }

        CalculateStats();
    }

    public void RemoveFlank1()
    {
        if (flankOfficer1 != -1)
        {
            Officer officerToUnassign = officerHandler.GetOfficerById(flankOfficer1);
            if (officerToUnassign != null)
            {
                if (raised == true)
                {
                    officerToUnassign.ModifyCooldown(1);
                }
                officerToUnassign.isCommanding = false;
                officerToUnassign.SetCommandedUnit(null);
                this.totalUnitMag -= officerToUnassign.GetMag();
                this.flankOfficer1 = -1;
                this.flank1AttackBonus = 0;
                this.flank1DefenceBonus = 0;
                this.flankPortrait1.gameObject.SetActive(false);
            }
        }

        this.CalculateStats();
    }

    public void RemoveFlank2()
    {
        if (flankOfficer2 != -1)
        {
            Officer officerToUnassign = officerHandler.GetOfficerById(flankOfficer2);
            if (officerToUnassign != null)
            {
                if (raised == true)
                {
                    officerToUnassign.ModifyCooldown(1);
                }
                officerToUnassign.isCommanding = false;
                officerToUnassign.SetCommandedUnit(null);
                this.totalUnitMag -= officerToUnassign.GetMag();
                this.flankOfficer2 = -1;
                this.flank2AttackBonus = 0;
                this.flank2DefenceBonus = 0;
                this.flankPortrait2.gameObject.SetActive(false);
            }
        }

        this.CalculateStats();
    }

    /// <summary>
    /// Adds the amount to the size, rewrites the Size label and recolours it in the owner's colour.
    /// Growth is not added to the origin node here, because UnitRaised records the size at raising.
    /// </summary>
    public void ModifySize(int amount)
    {
        this.size = this.size + amount;
        this.transform.Find("Size").GetComponent<TextMeshPro>().SetText(this.size.ToString(), true);
        this.transform.Find("Size").GetComponent<TextMeshPro>().color = playerHandler.GetPlayerColor(ownerId);

        // Remove troops raised
        if (amount < 0)
        {
            // Losses come off the origin node's troops-raised count, so a negative amount lowers
            // it by the same number.
            Node originNode = this.GetOriginNode();
            originNode.ModifyTroopsRaised(amount);
        }
    }

    /// <summary>
    /// The owner's colour is applied to the unit sprite right away.
    /// </summary>
    public void SetOwner(Player player)
    {
        this.owner = player;
        this.ownerId = player.GetPlayerId();
        this.color = owner.GetPlayerColor();
        unitSprite.color = color;
    }

    /// <summary>
    /// Officers are released first, with a cooldown if the unit was raised. Troops then go back to
    /// the origin node: the full size if the unit stands on a node its owner holds, otherwise half,
    /// truncated, so 25 returns 12. The troops-raised count always drops by the full size.
    /// </summary>
    public void Disband()
    {
        RemoveCenterOfficer();
        RemoveFlank1();
        RemoveFlank2();
        if (nodeHandler.GetNode(this.currentNode).GetOwner() == this.owner)
        {
            this.GetOriginNode().ModifyTroops(this.size);
        }
        else
        {
            this.GetOriginNode().ModifyTroops((int)(0.5 * this.size));
        }
        this.GetOriginNode().ModifyTroopsRaised(-this.size);
        // Removes the unit from UnitHandler, from its current node and from its owner before the
        // GameObject is destroyed.
        unitHandler.RemoveUnit(this.id);
        nodeHandler.GetNode(this.currentNode).RemoveUnit(this);
        this.owner.RemoveUnit(this.id);
        // Unity's overloaded equality treats a destroyed object as null, so this skips a second
        // Destroy.
        if (this != null)
        {
            Destroy(this.gameObject);
        }
    }

    public int GetAttack()
    {
        return this.attack;
    }

    public int GetSize()
    {
        return this.size;
    }

    public int GetDefence()
    {
        return this.defence;
    }

    public int GetActionPoints()
    {
        return this.actionPoints;
    }

    public int GetActionPointCap()
    {
        return this.actionPointCap;
    }

    public Player GetOwner()
    {
        return this.owner;
    }

    public Node GetCurrentNode()
    {
        return nodeHandler.GetNode(this.currentNode);
    }

    /// <summary>
    /// Arriving at the target node clears the target.
    /// </summary>
    public void SetCurrentNode(Node node)
    {
        this.currentNode = node.GetId();
        if (this.GetCurrentNode() == this.targetNode)
        {
            this.targetNode = null;
        }
    }

    public void SetOriginNode(Node node)
    {
        this.originNode = node.GetId();
        this.CalculateStats();
    }

    public Node GetOriginNode()
    {
        return nodeHandler.GetNode(this.originNode);
    }

    public Officer GetCenterOfficer()
    {
        return officerHandler.GetOfficerById(this.centerOfficer);
    }

    public Officer GetFlank1Officer()
    {
        return officerHandler.GetOfficerById(this.flankOfficer1);
    }

    public Officer GetFlank2Officer()
    {
        return officerHandler.GetOfficerById(this.flankOfficer2);
    }

    /// <summary>
    /// The path is replaced even when routing fails. The target is cleared if it equals the current
    /// node, and a null or cleared target is logged as a navigation failure.
    /// </summary>
    public void SetTargetNode(Node target)
    {
        this.pathToTarget = nodeHandler.RouteFromTo(this.GetCurrentNode(), target, this);
        this.targetNode = target;
        if (targetNode == GetCurrentNode())
        {
            targetNode = null;
        }
        if (targetNode == null)
        {
            Debug.Log("Failed to navigate to target");
        }
    }

    /// <summary>
    /// Adds the full size to the origin node's troops-raised count, which ModifySize and Disband
    /// later subtract from. Also resets the tactics of every officer assigned at this point.
    /// </summary>
    public void UnitRaised()
    {
        this.GetOriginNode().ModifyTroopsRaised(this.size);
        this.raised = true;

        if (this.GetCenterOfficer() != null)
        {
            this.GetCenterOfficer().ResetTactics();
        }

        if (this.GetFlank1Officer() != null)
        {
            this.GetFlank1Officer().ResetTactics();
        }

        if (this.GetFlank2Officer() != null)
        {
            this.GetFlank2Officer().ResetTactics();
        }
    }

    public List<Node> GetPathToTarget()
    {
        return this.pathToTarget;
    }

    /// <summary>
    /// Negative amounts clamp to 0; the value is not checked against actionPointCap.
    /// </summary>
    public void SetActionPoints(int amount)
    {
        this.actionPoints = amount;
        if (actionPoints < 0)
        {
            actionPoints = 0;
        }
    }

    /// <summary>
    /// An empty path means there is nowhere left to go, so the target is cleared.
    /// </summary>
    public void UpdatePath(List<Node> newPath)
    {
        this.pathToTarget = newPath;
        if (newPath.Count == 0)
        {
            this.targetNode = null;
        }
    }

    /// <summary>
    /// Attack and defence start at 50, add the three slot bonuses and add 10 per weaponsmith or
    /// armorsmith level of the origin node. For example, a center with POW 80 gives 48, a flank
    /// with POW 60 gives 21, and weaponsmith level 2 gives 20, for attack 139. The cap is 3 at 300
    /// or more total MAG, 2 from 150 to 299, otherwise 1. Current actionPoints are not changed.
    /// </summary>
    private void CalculateStats()
    {
        this.attack = 50 + centerAttackBonus + flank1AttackBonus + flank2AttackBonus + 10 * GetOriginNode().GetWeaponsmithLevel();
        this.defence = 50 + centerDefenceBonus + flank1DefenceBonus + flank2DefenceBonus + 10 * GetOriginNode().GetArmorsmithLevel();
        if (this.totalUnitMag >= 300)
        {
            this.actionPointCap = 3;
        }
        else if (this.totalUnitMag >= 150)
        {
            this.actionPointCap = 2;
        }
        else
        {
            this.actionPointCap = 1;
        }
    }

    /// <summary>
    /// Compares against the officers resolved from the slot ids and removes only the first slot
    /// that matches.
    /// </summary>
    public void RemoveOfficerFromUnit(Officer officer)
    {
        if(officer == GetCenterOfficer())
        {
            RemoveCenterOfficer();
        } else if (officer == GetFlank1Officer())
        {
            RemoveFlank1();
        } else if (officer == GetFlank2Officer())
        {
            RemoveFlank2();
        }
    }

    public int GetId()
    {
        return id;
    }

    /// <summary>
    /// Looks up the handlers again by tag. ModifySize(0) rewrites and recolours the size label
    /// without touching the troops-raised count.
    /// </summary>
    public void FindHandlers()
    {
        this.ModifySize(0);
        officerHandler = GameObject.FindWithTag("OfficerHandler").GetComponent<OfficerHandler>();
        playerHandler = GameObject.FindWithTag("PlayerHandler").GetComponent<PlayerHandler>();
        nodeHandler = GameObject.FindWithTag("NodeHandler").GetComponent<NodeHandler>();
        gameHandler = GameObject.FindWithTag("GameHandler").GetComponent<GameHandler>();
        unitHandler = GameObject.FindWithTag("UnitHandler").GetComponent<UnitHandler>();
    }

    public string GetName()
    {
        return unitName;
    }

    public void SetName(string name)
    {
        this.unitName = name;
    }

    public Node GetTargetNode()
    {
        return targetNode;
    }
}
