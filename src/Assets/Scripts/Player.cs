using System.Collections.Generic;
using UnityEngine;
///<summary>
///Player contains information about each player and how they interact with other systems.
///</summary>
public class Player : MonoBehaviour
{
	public List<Officer> officers = new List<Officer>();
	public List<int> units = new List<int>();
	private UiHandler uiHandler;
	public int id; //id number. 0 = player 1... 4
	public Color32 playerColor; //color of player.
	public int gold; //current gold count
	public int troops; //current troops count
	public List<Node> ownedNodes; //list of owned nodes
	public Officer factionLeader;
	public bool isHuman; //human controlled player
	public bool isNeutral; //Neutral faction flag
	public bool defeated = false; //True once faction has been defeated
	private int ownedCitiesCount; //Number of cities the player owns
	
	private void Awake()
	{
		uiHandler = GameObject.FindWithTag("UiHandler").GetComponent<UiHandler>();
		// Every player starts with 3000 gold.
		gold = 3000;
	}
	public void SetId(int newId)
	{
		id = newId;
	}
	/// <summary>
	/// Sets <c>playerColor</c>.
	/// </summary>
	/// <param name="newColor">The new Player color.</param>
	public void SetPlayerColor(Color newColor)
	{
		playerColor = newColor;
	}
	/// <summary>
	/// Method to get the <c>playerColor</c>.
	/// </summary>
	/// <returns>The Player's color as Color32.</returns>
	public Color32 GetPlayerColor()
	{
		return playerColor;
	}
	/// <summary>
	/// Method to Add/Subtract <c>gold</c>.
	/// Clamps <c>gold</c> in the range of 0-Max Int.
	/// </summary>
	/// <param name="amount">Amount to modify gold by.</param>
	public void ModifyGold(int amount)
	{
		gold += amount;
		// Floored at zero, so a cost larger than the balance just empties it.
		if(gold < 0)
		{
			gold = 0;
		}
		if(isHuman)
		{
			uiHandler.UpdateTopBar();
		}
	}
	/// <summary>
	/// Method to Add/Subtract <c>troops</c>.
	/// </summary>
	/// <param name="amount">Amount to modify troops by.</param>
	public void ModifyTroops(int amount)
	{
		troops += amount;
	}
	public void UpdateOwnedCitiesCount()
	{
		// Recounted from scratch, which is why AddNode and RemoveNode call this after every change
		// to ownedNodes.
		ownedCitiesCount = 0;
		foreach(Node node in ownedNodes)
		{
			if(node.GetType() == "City")
			{
				ownedCitiesCount++;
			}
		}
	}
	public int GetOwnedCitiesCount()
	{
		return ownedCitiesCount;
	}
	public void SetFactionLeader(Officer officer)
	{
		factionLeader = officer;
		// Unlike AddOfficer, this adds without a duplicate check and leaves isFactionLeader as it
		// is. Adding 100 lifts loyalty to the 100 cap from any value.
		officer.factionId = id;
		officers.Add(factionLeader);
		factionLeader.ModifyLoyalty(100);
	}
	public Officer GetFactionLeader()
	{
		return factionLeader;
	}
	/// <summary>
	/// Method to get <c>id</c>.
	/// </summary>
	/// <returns>The player's <c>id</c>.</returns>
	public int GetPlayerId()
	{
		return id;
	}
	/// <summary>
	/// Method to add a node to the list <c>ownedNode</c>.
	/// </summary>
	/// <param name="node">The node to be added.</param>
	public void AddNode(Node node)
	{
		ownedNodes.Add(node);
		if(isHuman)
		{
			uiHandler.UpdateIncome();
		}
		UpdateOwnedCitiesCount();
	}
	/// <summary>
	/// Method to remove a node from list <c>ownedNode</c>.
	/// </summary>
	/// <param name="node">The node to be removed.</param>
	public void RemoveNode(Node node)
	{
		ownedNodes.Remove(node);
		if(isHuman)
		{
			uiHandler.UpdateIncome();
		}
		UpdateOwnedCitiesCount();
	}
	/// <summary>
	/// Method to get <c>troops</c>.
	/// </summary>
	/// <returns>The <c>troops</c> as an int.</returns>
	public int GetTroops()
	{
		return troops;
	}
	/// <summary>
	/// Method to get <c>gold</c>.
	/// </summary>
	/// <returns><c>gold</c> as an int</returns>
	public int GetGold()
	{
		return gold;
	}
	/// <summary>
	/// Method to retrieve list of officers.
	/// </summary>
	/// <returns>The <c>officers</c> list object.</returns>
	public List<Officer> GetOfficers()
	{
		return officers;
	}
	/// <summary>
	/// Method to add new officers to a player's <c>officers</c> list.
	/// </summary>
	/// <param name="newOfficer">Officer to add to the list.</param>
	public void AddOfficer(Officer newOfficer)
	{
		//check if officer is already in an officer list
		if(!officers.Contains(newOfficer))
		{
			// Contains compares references. A repeat add only logs and leaves factionId unchanged.
			newOfficer.factionId = id;
			officers.Add(newOfficer);
		}
		else
		{
			Debug.Log(string.Format("Tried to add {0} to {1}, she is in {2}",newOfficer.GetName(),id,newOfficer.factionId));
		}
		if(isHuman)
		{
			uiHandler.UpdateIncome();
		}
	}
	/// <summary>
	/// Method to remove officers from a player's <c>officers</c> list.
	/// </summary>
	/// <param name="officer">Officer to remove from the list.</param>
	public void RemoveOfficer(Officer officer)
	{
		//remove the officer from whatever post they have
		if(officer != null)
		{
			// Only the command is released here. Governorship and factionId are left to the
			// caller, as PayOfficerSalaries handles them.
			if(officer.isCommanding && officer.GetCommandedUnit() != null)
			{
				officer.GetCommandedUnit().RemoveOfficerFromUnit(officer);
			}
		}
		officers.Remove(officer);
		if(isHuman)
		{
			uiHandler.UpdateIncome();
		}
	}
	/// <summary>
	/// Method to add a unit to list of units under command.
	/// </summary>
	/// <param name="unit">The Unit to be added.</param>
	public void AddUnit(Unit unit)
	{
		units.Add(unit.GetId());
	}
	/// <summary>
	/// Method to remove a unit Under command.
	/// </summary>
	/// <param name="id">The ID of the unit to remove.</param>
	public void RemoveUnit(int id)
	{
		//the unit died or disbanded
		//find a unit with that id
		//remove that unit from list
		if(!units.Remove(id))
		{
			// List.Remove drops only the first matching id. On a miss, the remaining ids are
			// logged.
			Debug.Log("Failed to remove ID " + id);
			foreach (var unit in units)
			{
				Debug.Log("unit" + unit);
			}
		}
	}
	/// <summary>
	/// Method to manage loyalty of officers. Officers will start disliking their ruler if they are unpaid.
	/// </summary>
	public void PayOfficerSalaries()
	{
		// Officers who leave are collected and removed after the loop, because changing officers
		// during the foreach would throw InvalidOperationException.
		List<Officer> badOfficers = new List<Officer>();
		foreach(Officer officer in officers)
		{
			if(!officer.isFactionLeader)
			{
				// Paid in list order at 20 gold each. With 50 gold and three officers, two are
				// paid, leaving 10, and the third loses 20 loyalty, or 12 if Loyal.
				if(gold >= 20)
				{
					ModifyGold(-20);
					officer.ModifyLoyalty(1);
				}
				else
				{
					officer.ModifyLoyalty(-20);
					// After ModifyLoyalty's floor, this means loyalty has reached 0.
					if(officer.GetLoyalty() < 1)
					{
						badOfficers.Add(officer);
					}
				}
			}
		}
		foreach(Officer officer in badOfficers)
		{
			RemoveOfficer(officer);
			// 999 marks the officer as unaffiliated, and leavers restart at 40 loyalty below.
			officer.factionId = 999;
			if(officer.isGovernor == true)
			{
				officer.GetGovernedNode().SetGovernor(null);
			}
			if(officer.isCommanding == true)
			{
				if(officer.GetCommandedUnit() != null)
				{
					officer.GetCommandedUnit().RemoveOfficerFromUnit(officer);
				}
				officer.isCommanding = false;
			}
			officer.SetLoyalty(40);
			if(isHuman == true)
			{
				uiHandler = GameObject.FindWithTag("UiHandler").GetComponent<UiHandler>();
				string message = officer.GetName() + " has become dissatisfied with your rule and left your faction!";
				uiHandler.LogMessage(message,GetPlayerColor());
			}
		}
	}
	/// <summary>
	/// Method to clear <c>player.officers</c> without removing the assignment data.
	/// </summary>
	public void ClearOfficers()
	{
		// Only empties the list; each officer's factionId and posts stay as they were.
		officers.Clear();
	}
}
