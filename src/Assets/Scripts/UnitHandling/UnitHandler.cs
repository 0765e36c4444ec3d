/*
 * Keeps an integer-keyed registry of units and rebuilds units from stored data. AddUnit hands out
 * ids from a running counter, and GetUnit and RemoveUnit look units up or drop them by that id.
 * LoadUnit instantiates the Unit prefab, copies a stored unit's fields onto it, restores officer
 * portraits and commanding flags, names it, and registers it under the stored id.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class UnitHandler : MonoBehaviour
{
    /// <summary>
    /// Maps unit id to unit; LoadUnit can put entries here under stored ids without touching
    /// unitCounter.
    /// </summary>
    public Dictionary<int, Unit> managedUnits = new Dictionary<int, Unit>();
    public PlayerHandler playerHandler;
    public NodeHandler nodeHandler;
    public OfficerHandler officerHandler;
    /// <summary>
    /// Last id handed out by AddUnit, so starting from 0 the first unit gets id 1.
    /// </summary>
    public int unitCounter;
    public GameObject Unit;

    public int AddUnit(Unit unit)
    {
        // The counter is bumped before use, so with unitCounter at 4 the unit is stored under 5
        // and 5 is returned.
        unitCounter++;
        managedUnits[unitCounter] = unit;
        return unitCounter;
    }

    public void RemoveUnit(int id)
    {
        // Removing an id that is not present leaves the dictionary unchanged.
        managedUnits.Remove(id);
    }

    public Unit GetUnit(int id)
    {
        // Returns null instead of throwing when the id is unknown, so callers must check the
        // result.
        if (managedUnits.ContainsKey(id))
        {
            return this.managedUnits[id];
        }
        return null;
    }

    public void LoadUnit(int unitId, Unit storedUnit)
    {
        // Builds a fresh instance from the Unit prefab rather than reusing storedUnit, and takes
        // the owner from playerHandler by ownerId.
        Unit tempUnit = Instantiate(this.Unit, new Vector3(0, 0, 0), Quaternion.identity).GetComponent<Unit>();
        tempUnit.currentNode = storedUnit.currentNode;
        tempUnit.originNode = storedUnit.originNode;
        tempUnit.SetOwner(playerHandler.GetPlayer(storedUnit.ownerId));
        tempUnit.centerOfficer = storedUnit.centerOfficer;
        tempUnit.flankOfficer1 = storedUnit.flankOfficer1;
        tempUnit.flankOfficer2 = storedUnit.flankOfficer2;
        tempUnit.attack = storedUnit.attack;
        tempUnit.defence = storedUnit.defence;
        tempUnit.size = storedUnit.size;
        tempUnit.actionPoints = storedUnit.actionPoints;
        tempUnit.actionPointCap = storedUnit.actionPointCap;
        tempUnit.centerAttackBonus = storedUnit.centerAttackBonus;
        tempUnit.centerDefenceBonus = storedUnit.centerDefenceBonus;
        tempUnit.flank1AttackBonus = storedUnit.flank1AttackBonus;
        tempUnit.flank1DefenceBonus = storedUnit.flank1DefenceBonus;
        tempUnit.flank2AttackBonus = storedUnit.flank2AttackBonus;
        tempUnit.flank2DefenceBonus = storedUnit.flank2DefenceBonus;
        tempUnit.totalUnitMag = storedUnit.totalUnitMag;
        tempUnit.color = storedUnit.color;
        tempUnit.raised = storedUnit.raised;
        // Drops any entry keyed by the new instance's current id before that id is overwritten, so
        // the registry ends up holding the instance only under the stored id set at the end.
        managedUnits.Remove(tempUnit.id);
        tempUnit.id = storedUnit.id;
        tempUnit.color = storedUnit.color;

        // Officer portraits
        if (tempUnit.centerOfficer != -1)
        {
            // An officer id of -1 means the slot is empty; for each filled slot the portrait is
            // shown and that officer is marked as commanding.
            tempUnit.centerPortrait.gameObject.SetActive(true);
            tempUnit.centerPortrait.sprite = officerHandler.GetPortrait(tempUnit.centerOfficer);
            officerHandler.GetOfficerById(tempUnit.centerOfficer).isCommanding = true;
        }

        if (tempUnit.flankOfficer1 != -1)
        {
            tempUnit.flankPortrait1.gameObject.SetActive(true);
            tempUnit.flankPortrait1.sprite = officerHandler.GetPortrait(tempUnit.flankOfficer1);
            officerHandler.GetOfficerById(tempUnit.flankOfficer1).isCommanding = true;
        }

        if (tempUnit.flankOfficer2 != -1)
        {
            tempUnit.flankPortrait2.gameObject.SetActive(true);
            tempUnit.flankPortrait2.sprite = officerHandler.GetPortrait(tempUnit.flankOfficer2);
            officerHandler.GetOfficerById(tempUnit.flankOfficer2).isCommanding = true;
        }

        // Shows the unit size on the child object named Size.
        tempUnit.transform.Find("Size").GetComponent<TextMeshPro>().SetText(tempUnit.size.ToString(), true);
        // Places the unit far outside the playing area.
        tempUnit.transform.position = new Vector3(1000000000, 100000000, 999999);
        tempUnit.FindHandlers();

        // Units with a center officer are named after that officer; others are named as the origin
        // node's garrison.
        if (tempUnit.GetCenterOfficer() != null)
        {
            tempUnit.SetName(tempUnit.GetCenterOfficer().GetName() + "'s unit");
        }
        else
        {
            tempUnit.SetName(tempUnit.GetOriginNode().GetName() + " Garrison");
        }

        managedUnits[tempUnit.id] = tempUnit;
    }
}
