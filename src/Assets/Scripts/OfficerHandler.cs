using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using UnityEngine;

///<summary>
///Handler that manages Officers.
///</summary>
public class OfficerHandler : MonoBehaviour
{
	public GameObject Officer;
	private Dictionary<int,Officer> officersById = new Dictionary<int, Officer>(); //<officer id, officer object>
	private Dictionary<string,Officer> officersByName = new Dictionary<string, Officer>(); //<officer name, officer object>
	/// <summary>
	/// Holds the ids that CreateOfficer skips. It is filled before the character file is read and
	/// never cleared here, so repeat loads add the same ids again.
	/// </summary>
	private List<int> bannedIds = new List<int>();
	/// <summary>
	/// Method to load ALL officers from file and store in database.
	/// </summary>
	public Dictionary<string,Officer> LoadOfficers()
	{
		// These lists are read only when the PlayerPrefs flags are exactly 1. Each line must be a
		// bare integer, since int.Parse throws on anything else, including a blank line.
		if(PlayerPrefs.GetInt("baneqg",0) == 1)
		{
			//Banned eqg officer ids, read from file
			StreamReader eqg = new StreamReader(Application.streamingAssetsPath + "/eqg.txt", Encoding.Default);
			using (eqg)
			{
				string fileLine;
				do
				{
					fileLine = eqg.ReadLine();
					if(fileLine != null)
					{
						bannedIds.Add(int.Parse(fileLine));
					}
				}
				while (fileLine != null);
				eqg.Close();
			}
		}
		if(PlayerPrefs.GetInt("banoc",0) == 1)
		{
			//Banned OC ids, read from file
			StreamReader oc = new StreamReader(Application.streamingAssetsPath + "/oc.txt", Encoding.Default);
			using (oc)
			{
				string fileLine;
				do
				{
					fileLine = oc.ReadLine();
					if(fileLine != null)
					{
						bannedIds.Add(int.Parse(fileLine));
					}
				}
				while (fileLine != null);
				oc.Close();
			}
		}
		//read officer data from character data file
		StreamReader characterData = new StreamReader(Application.streamingAssetsPath + "/CharacterData.txt", Encoding.Default);
		// Each line is id;name;fri;mag;pow;faction followed by any number of friend names. Split
		// always returns at least one field, so a blank line reaches CreateOfficer and fails in
		// int.Parse.
		using (characterData)
		{
			string fileLine;
			do
			{
				fileLine = characterData.ReadLine();
				if(fileLine != null)
				{
				string[] entries = fileLine.Split(';');
					if (entries.Length > 0)
					{
						CreateOfficer(entries);
					}
				}

			}
			while (fileLine != null);
			characterData.Close();
		}
		// Must run after the character file, so officersById already holds the officers. Trait
		// lines for banned or unknown ids are ignored.
		StreamReader traits = new StreamReader(Application.streamingAssetsPath + "/CharacterTraits.txt", Encoding.Default);
		using (traits)
		{
			string fileLine;
			do
			{
			fileLine = traits.ReadLine();
				if(fileLine != null)
				{
				string[] entries = fileLine.Split(';');
					if (entries.Length > 0)
					{
						foreach (string trait in entries)
						{
							int id = int.Parse(entries[0]);
							// The first field is the id and is skipped by comparing values, so a
							// trait spelled the same as the id would be skipped too. These traits
							// are added after the stat-based ones from Initialize.
							if(trait != entries[0] && officersById.ContainsKey(id))
							{
								officersById[id].AddTrait(trait);
							}
						}
					}
				}

			}
			while (fileLine != null);
			traits.Close();
		}
		// Two officers with the same name leave only the later one in this dictionary, while both
		// stay in officersById.
		return officersByName;
	}

	///<summary>
	///Method to create an officer object and store it in the database.
	///</summary>
	private void CreateOfficer(string[] entries)
	{
		// Fewer than six fields throws IndexOutOfRangeException. Example: "12;Name;40;55;70;3;A;B"
		// gives relations A and B.
		int id = int.Parse(entries[0]);
		if(bannedIds.Contains(id))
		{
			Debug.Log(string.Format("Officer {0} was fucking banned",id));
			return;
		}
		string name = entries[1];
		int friendship = int.Parse(entries[2]);
		int magic = int.Parse(entries[3]);
		int power = int.Parse(entries[4]);
		int faction = int.Parse(entries[5]);
		List<string> relations = new List<string>();
		if(entries.Length > 5)
		{
			for (int i = 6; i < entries.Length; i++)
			{
				relations.Add(entries[i]);
			}
		}
		var officerObject = Instantiate(Officer,transform.position,transform.rotation);
		officerObject.GetComponent<Officer>().Initialize(id,name, friendship, magic, power, faction, relations);
		officersById[id] = officerObject.GetComponent<Officer>();
		officersByName[name] = officerObject.GetComponent<Officer>();
	}
	/// <summary>
	/// Method to get the portrait image for the specified officer.
	/// </summary>
	/// <param name="officerId">Officer ID for the desired portrait.</param>
	/// <returns>The portrait texture or a blank sprite if it does not exist.</returns>
	public Sprite GetPortrait(int officerId)
	{
		Sprite temp = Resources.Load<Sprite>("Portraits/" + officerId);
		if(temp == null)
		{
			// Resources.Load returns null for a missing path, so unknown ids fall back to the
			// shared placeholder portrait.
			temp = Resources.Load<Sprite>("Portraits/portraitMissing");
		}
		return temp;
	}
	public Officer GetOfficerByName(string officerName)
	{
		if (officersByName.ContainsKey(officerName))
		{
			return officersByName[officerName];
		}
		Debug.Log("officersByName does not contain" + officerName);
		return null;
	}
	public Officer GetOfficerById(int officerId)
	{
		if(officersById.ContainsKey(officerId))
		{
			return officersById[officerId];
		}
		else
		{
			return null;
		}
	}
	public Dictionary<int, Officer> GetOfficersById()
	{
		return officersById;
	}
	/// <summary>
	/// Create new officer for save file loading
	/// </summary>
	public void LoadOfficer(Officer newData, int id)
	{
		// Bypasses Initialize, so no starting traits are added and every value comes from newData.
		// Posts are cleared and must be assigned again. The private cooldown is not carried over,
		// so the officer starts available.
		var officerObject = Instantiate(Officer,transform.position,transform.rotation);
		Officer officer = officerObject.GetComponent<Officer>();
		officer.id = newData.id;
		officer.name = newData.name;
		officer.friendship = newData.friendship;
		officer.magic = newData.magic;
		officer.power = newData.power;
		officer.friends = newData.friends;
		officer.traits = newData.traits;
		officer.factionId = newData.factionId;
		officer.isCommanding = false;
		officer.isGovernor = false;
		officer.isFactionLeader = newData.isFactionLeader;
		officer.magXp = newData.magXp;
		officer.friXp = newData.friXp;
		officer.powXp = newData.powXp;
		officer.friXpCap = newData.friXpCap;
		officer.magXpCap = newData.magXpCap;
		officer.powXpCap = newData.powXpCap;
		officer.loyalty = newData.loyalty;
		officer.portrait = GetPortrait(officer.id);
		officer.FindPlayerHandler();
		// These lists and dictionaries are shared with newData, not copied.
		officer.friendProgressDict = newData.friendProgressDict;
		officer.tactics = newData.tactics;
		// Keyed by the id argument, not by newData.id.
		officersById[id] = officer;
		officersByName[officer.name] = officer;
	}
	/// <summary>
	/// Method to get the officers loaded in the database keyed by name
	/// </summary>
	/// <returns>Dictionary of officer objectssorted by name.</returns>
	public Dictionary<string, Officer> GetOfficersByName()
	{
		return officersByName;
	}
}
