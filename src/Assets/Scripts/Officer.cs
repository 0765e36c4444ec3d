using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

///<summary>
///A character card object
///</summary>
public class Officer : MonoBehaviour
{
	/// <summary>
	/// Order matters: ResetTactics walks this list front to back, so tactics appear in trait order.
	/// AddTrait does not check for duplicates, so callers test Contains first.
	/// </summary>
	public List<string> traits = new List<string>();
	public int loyalty = 50; //officer's loyalty percentage. Lower gives higher chance to defect/desert.
	private PlayerHandler playerHandler;
	private UiHandler uiHandler;
	public int id; //officer ID number
	public string name; //officer name
	public int friendship; //friendship stat
	public int magic; //magic stat
	public int power; //power stat
	public List<string> friends; //known friends
	/// <summary>
	/// Keyed by the other officer's id. The value is progress built up through ProgressFriendship,
	/// and the other officer becomes a friend once it passes 99.
	/// </summary>
	public Dictionary<int, int> friendProgressDict = new Dictionary<int, int>();
	public int factionId; //office's faction(nation) ID
	public Sprite portrait; //face sprite
	private OfficerHandler officerHandler;
	public bool isCommanding; //true if assigned as a unit commander
	public bool isGovernor; //true if assigned as a node governor
	public bool isFactionLeader; //true if is a faction leader
	public int magXp; //current Magic XP
	public int friXp; //current Friendship XP
	public int powXp; //currect Power XP
	public int friXpCap; //Friendship XP needed to increment stat
	public int magXpCap; //Magic XP needed to increment stat
	public int powXpCap; //Power XP needed to increment stat
	private Node governedNode; //Node governed. Null if not a governor
	private Unit commandedUnit; //Unit commanded. Null if not a general
	public List<string> tactics = new List<string>();
	/// <summary>
	/// ModifyCooldown keeps this at zero or above, and IsAvailable relies on that by testing for
	/// exactly zero.
	/// </summary>
	private int unavailableCooldown = 0; //number of turns officer is unavailable to be tasked

	private void Awake()
	{
		// FindWithTag returns null when no object carries the tag, so all three tagged handlers
		// must exist before an Officer is instantiated. Initialize reads officerHandler, so it
		// must run after this.
		officerHandler = GameObject.FindWithTag("OfficerHandler").GetComponent<OfficerHandler>();
		playerHandler = GameObject.FindWithTag("PlayerHandler").GetComponent<PlayerHandler>();
		uiHandler = GameObject.FindWithTag("UiHandler").GetComponent<UiHandler>();
	}
	/// <summary>
	/// Method to initialize officer after they've been created in the officer handler.
	/// </summary>
	/// <param name="officerId">The Officer's Id.</param>
	/// <param name="officerName">The Officer's Name.</param>
	/// <param name="fri">The Officer's Friendship.</param>
	/// <param name="mag">The Officer's Magic.</param>
	/// <param name="pow">The Officer's Power ("Strength").</param>
	/// <param name="faction">The Officer's Faction ID. Hardcoded at 999 for unaffiliated officers.</param>
	/// <param name="relations">List of names of Officers that this Officer is friends with.</param>
	public void Initialize(int officerId, string officerName, int fri, int mag, int pow, int faction, List<string> relations)
	{
		//declare and set variables
		id = officerId;
		name = officerName;
		friendship = fri;
		magic = mag;
		power = pow;
		// Stores the caller's list itself, so later AddFriend calls also change that list.
		friends = relations;
		factionId = faction;
		portrait = officerHandler.GetPortrait(id);
		// A stat of 40 needs 30 + 5 * 40 = 230 XP to rise by one. AddXp recomputes this after
		// every level-up.
		friXpCap = 30 + (5 * fri); //conversion to XP
		magXpCap = 30 + (5 * mag); //conversion to XP
		powXpCap = 30 + (5 * pow); //conversion to XP
		// Officers in a faction other than 999 start at 80 loyalty. Those with 999 keep the field
		// default of 50.
		if(factionId != 999)
		{
			loyalty = 80;
		}
		// Runs last because it reads the stats assigned above.
		AddStartingTraits();
	}

	/// <summary>
	/// Returns <c>portrait</c>.
	/// </summary>
	public Sprite GetPortrait()
	{
		return portrait;
	}
	/// <summary>
	/// Returns <c>name</c>.
	/// </summary>
	public string GetName()
	{
		return name;
	}
	/// <summary>
	/// Returns <c>friendship</c>.
	/// </summary>
	public int GetFri()
	{
		return friendship;
	}
	/// <summary>
	/// Returns <c>magic</c>.
	/// </summary>
	public int GetMag()
	{
		return magic;
	}
	/// <summary>
	/// Returns <c>power</c>.
	/// </summary>
	public int GetPow()
	{
		return power;
	}
	public int GetLoyalty()
	{
		return loyalty;
	}
	public int GetPlayerId()
	{
		return factionId;
	}
	public int GetOfficerId()
	{
		return id;
	}
	public int GetId()
	{
		return id;
	}
	/// <summary>
	/// Adds Xp to the stat counters
	/// </summary>
	/// <param name="type">The type of XP as a string</param>
	/// <param name="amount">Amount of XP to add</param>
	/// <param name="bookwormBonus">Whether a Bookworm gains 1 more; not for XP carried over a level-up</param>
	public void AddXp(string type, int amount, bool bookwormBonus = true)
	{
		// Only the outermost call gets the Bookworm point. Carry-over calls pass false, so
		// leftover XP is not boosted again.
		if(bookwormBonus && HasTrait("Bookworm"))
		{
			amount++;
		}
		// Only these three spellings per stat are matched. Any other type string adds nothing and
		// raises no error.
		switch(type)
		{
			case "pow":
			case "POW":
			case "Pow":
				powXp += amount;
				if(powXp >= powXpCap)
				{
					// The stat must rise before the cap is recomputed, so the new cap uses the new
					// value. Example: POW 40 with cap 230 and 220 XP, plus 20, gives 240. POW
					// becomes 41, the cap becomes 235, and the 10 left over is added again.
					ModifyStat("pow",1);					
					int xpOver = powXp - powXpCap;
					powXp = 0;
					powXpCap = 30 + (5 * power);
					// The recursion lets one large award raise the stat several times, each step
					// against the next, higher cap.
					AddXp("pow",xpOver,false);
				}
				break;
			case "Fri":
			case "fri":
			case "FRI":
				friXp += amount;
				if(friXp >= friXpCap)
				{
					ModifyStat("fri",1);
					int xpOver = friXp - friXpCap;
					friXp = 0;
					friXpCap = 30 + (5 * friendship);
					AddXp("fri",xpOver,false);
				}
				break;
			case "Mag":
			case "mag":
			case "MAG":
				magXp += amount;
				if(magXp >= magXpCap)
				{
					ModifyStat("mag",1);
					int xpOver = magXp - magXpCap;
					magXp = 0;
					magXpCap = 30 + (5 * magic);
					AddXp("mag",xpOver,false);
				}
				break;
		}
	}
	/// <summary>
	/// Method to modify POW, FRI or MAG.
	/// </summary>
	/// <param name="type">The stat type as a string.</param>
	/// <param name="amount">Amount to modify stat by.</param>
	private void ModifyStat(string type, int amount)
	{
		switch(type)
		//increment stat by the specified amount, and grant traits at certain thresholds.
		{
			// Above 75 and below 95 grants the Adept trait once. At 95 or more, Adept is swapped
			// for Expert. A stat of exactly 75 grants nothing, and a falling stat never removes a
			// trait here. These thresholds match AddStartingTraits.
			case "POW" or "pow" or "Pow":
				power += amount;
				if(playerHandler.GetPlayer(factionId).isHuman == true)
				{
					string message = string.Format("{0} has raised their POW to {1}!", GetName(), power);
					uiHandler.LogMessage(message, playerHandler.GetPlayer(factionId).GetPlayerColor());
				}
				if(power > 75 && power < 95)
				{
					if(!traits.Contains("Adept Commander") && !traits.Contains("Expert Commander"))
					{
						AddTrait("Adept Commander");
					}
				}
				else if(power >=95 && !traits.Contains("Expert Commander"))
				{
					if(traits.Contains("Adept Commander"))
					{
						traits.Remove("Adept Commander");
					}
					AddTrait("Expert Commander");
				}
				break;
			// Traits are matched as plain strings, so "Examplary Leader" must be spelled the same
			// here, in AddStartingTraits and in ResetTactics.
			case "FRI" or "fri" or "Fri":
				friendship += amount;
				if(playerHandler.GetPlayer(factionId).isHuman == true)
				{
					string message = string.Format("{0} has raised their FRI to {1}!", GetName(), friendship);
					uiHandler.LogMessage(message, playerHandler.GetPlayer(factionId).GetPlayerColor());
				}
				if(friendship > 75 && friendship < 95)
				{
					if(!traits.Contains("Inspiring Leader") && !traits.Contains("Examplary Leader"))
					{
						AddTrait("Inspiring Leader");
					}
				}
				else if(friendship >= 95 && !traits.Contains("Examplary Leader"))
				{
					if(traits.Contains("Inspiring Leader"))
					{
						traits.Remove("Inspiring Leader");
					}
					AddTrait("Examplary Leader");
				}
				break;
			case "MAG" or "mag" or "Mag":
				magic += amount;
				if(playerHandler.GetPlayer(factionId).isHuman == true)
				{
					string message = string.Format("{0} has raised their MAG to {1}!", GetName(), magic);
					uiHandler.LogMessage(message, playerHandler.GetPlayer(factionId).GetPlayerColor());
				}
				if(magic > 75 && magic < 95)
				{
					if(!traits.Contains("Adept Mage") && !traits.Contains("Expert Mage"))
					{
					AddTrait("Adept Mage");
					}
				}
				else if(magic >= 95 && !traits.Contains("Expert Mage"))
				{
					if(traits.Contains("Adept Mage"))
					{
						traits.Remove("Adept Mage");
					}
					AddTrait("Expert Mage");
				}
				break;
		}
		// Unity's integer Random.Range excludes the upper bound, so this is a 1-in-100 chance per
		// stat change, whatever the stat or amount.
		if(Random.Range(0,100) == 50)
		{
			string trait = "";
			// Draws 0 to 7, so every outcome sets one of the eight cases. A trait already held is
			// not granted again.
			switch(Random.Range(0,8))
			{
				case 0:
					trait = "Loyal";  break;
				case 1:
					trait = "Calm"; break;
				case 2:
					trait = "Brave";  break;
				case 3:
					trait = "Diligent";  break;
				case 4:
					trait = "Honest";  break;
				case 5:
					trait = "Friendly";  break;
				case 6:
					trait = "Greedy";  break;
				case 7:
					trait = "Bookworm";  break;
			}
			if(!traits.Contains(trait))
			{
				AddTrait(trait);
			}
		}
	}
	/// <summary>
	/// Method to add traits based on starting stat values.
	/// </summary>
	private void AddStartingTraits()
	{
		// Same tier rules as ModifyStat, applied once to the starting values. Keep both in step.
		if(power > 75 && power < 95)
		{
			if(!traits.Contains("Adept Commander") && !traits.Contains("Expert Commander"))
			{
				AddTrait("Adept Commander");
			}
		}
		else if(power >= 95 && !traits.Contains("Expert Commander"))
		{
			if(traits.Contains("Adept Commander"))
			{
				traits.Remove("Adept Commander");
			}
			AddTrait("Expert Commander");
		}
		if(friendship > 75 && friendship < 95)
		{
			if(!traits.Contains("Inspiring Leader") && !traits.Contains("Examplary Leader"))
			{
				AddTrait("Inspiring Leader");
			}
		}
		else if(friendship >= 95 && !traits.Contains("Examplary Leader"))
		{
			if(traits.Contains("Inspiring Leader"))
			{
				traits.Remove("Inspiring Leader");
			}
			AddTrait("Examplary Leader");
		}
		if(magic > 75 && magic < 95)
		{
			if(!traits.Contains("Adept Mage") && !traits.Contains("Expert Mage"))
			{
					AddTrait("Adept Mage");
			}
		}
		else if(magic >= 95 && !traits.Contains("Expert Mage"))
		{
			if(traits.Contains("Adept Mage"))
			{
				traits.Remove("Adept Mage");
			}
			AddTrait("Expert Mage");
		}
	}
	/// <summary>
	/// Sets <c>governedNode</c>.
	/// </summary>
	/// <param name="node">The Officer's new <c>governedNode</c>.</param>
	public void SetGovernedNode(Node node)
	{
		governedNode = node;
	}
	/// <summary>
	/// Returns <c>governedNode</c>.
	/// </summary>
	public Node GetGovernedNode()
	{
		return governedNode;
	}
	/// <summary>
	/// Sets <c>commandedUnit</c>.
	/// </summary>
	/// <param name="unit">The Officer's new <c>commandedUnit</c>.</param>
	public void SetCommandedUnit(Unit unit)
	{
		commandedUnit = unit;
	}
	/// <summary>
	/// Returns <c>commandedUnit</c>.
	/// </summary>
	public Unit GetCommandedUnit()
	{
		return commandedUnit;
	}
	/// <summary>
	/// Method to increment or decrement <c>loyalty</c>.
	/// </summary>
	/// <param name="amount">Amount to modify loyalty.</param>
	public void ModifyLoyalty(int amount)
	{
		// A Loyal officer takes 60% of any loss, truncated toward zero: -20 becomes -12 and -1
		// becomes 0. Gains are unchanged.
		if(HasTrait("Loyal")&&(amount < 0))
		{
			amount = (int)(0.6*amount);
		}
		loyalty += amount;
		if(loyalty <= 0)
		{
			loyalty = 0;
		}
		// A faction leader is pinned to 100 whatever the amount, even for a loss.
		if(loyalty > 100 || isFactionLeader)
		{
			loyalty = 100;
		}
	}
	/// <summary>
	/// Method to set <c>loyalty</c>.
	/// </summary>
	/// <param name="newLoyalty">The new loyalty value.</param>
	public void SetLoyalty(int newLoyalty)
	{
		// Sets the value as given, with no 0-100 clamp and no faction-leader pin.
		loyalty = newLoyalty;
	}
	/// <summary>
	/// Method to add a friend to the <c>friends</c> list.
	/// </summary>
	/// <param name="name">The friend's name to be added.</param>
	public void AddFriend(string name)
	{
		friends.Add(name);
	}
	/// <summary>
	/// Method to add a trait to the <c>traits</c> list.
	/// </summary>
	/// <param name="trait">The trait to be added as a string.</param>
	public void AddTrait(string trait)
	{
		traits.Add(trait);
		// Announcements are skipped while the player list is empty, and only human players get
		// them.
		if(playerHandler.players.Count != 0)
		{
			if(playerHandler.GetPlayer(factionId).isHuman)
			{
				string message = GetName() + " has gained the " + trait + " trait!";
				uiHandler.LogMessage(message,playerHandler.GetPlayer(factionId).GetPlayerColor());
			}	
		}
		// Drops one empty entry, so a blank field passed in does not stay as a trait.
		traits.Remove("");
	}
	/// <summary>
	/// Method to determine if officer has a given trait.
	/// </summary>
	/// <param name="trait">Trait to compare against.</param>
	/// <returns>True if the officer has the specified trait.</returns>
	public bool HasTrait(string trait)
	{
		// Exact, case-sensitive match against the stored trait names.
		return traits.Contains(trait);
	}
	public List<string> GetTraits()
	{
		return traits;
	}
	/// <summary>
	/// Method to apply friendship progression to this officer and another officer.
	/// </summary>
	/// <param name="officer">The officer to progress friendship with.</param>
	public void ProgressFriendship(Officer officer, int amount)
	{
		// Only this officer's progress and friends list change; the other officer's records are
		// left as they are. A null officer is ignored.
		if(officer != null)
		{
			if(friendProgressDict.ContainsKey(officer.GetId()))
			{
				int progression = friendProgressDict[officer.GetId()] + amount;
				friendProgressDict[officer.GetId()] = progression;
			}
			else
			{
				friendProgressDict[officer.GetId()] = amount;
			}
			// Friendship forms above 99: 60 progress plus 45 gives 105 and adds the other
			// officer's name. The name check keeps it from being listed twice.
			if(friendProgressDict[officer.GetId()] > 99)
			{
				if(!friends.Contains(officer.GetName()))
				{
					friends.Add(officer.GetName());
				}
			}
		}
	}
	public void FindPlayerHandler()
	{
		playerHandler = GameObject.FindWithTag("PlayerHandler").GetComponent<PlayerHandler>();
	}
	/// <summary>
	/// Method to determine the highest stat card for the officer.
	/// </summary>
	/// <returns>The highest stat's name.</returns>
	public string GetHighestStatType()
	{
		// Ties go to MAG, then POW: MAG 80, POW 80, FRI 60 returns "MAG".
		if(magic >= power && magic >= friendship)
		{
			return "MAG";
		}
		else if(power >= magic && power >= friendship)
		{
			return "POW";
		}
		else if(friendship >= magic && friendship >= power)
		{
			return "FRI";
		}
		else
		{
			return "FRI";
		}
	}
	/// <summary>
	/// Method to modify availiability cooldown.
	/// </summary>
	/// <param name="turns">Number of turns cooldown is to be increased or decreased by.</param>
	public void ModifyCooldown(int turns)
	{
		unavailableCooldown += turns;
		// Clamped at zero, so a reduction larger than the remaining cooldown just leaves the
		// officer available.
		if(unavailableCooldown < 0)
		{
			unavailableCooldown = 0;
		}
	}
	/// <summary>
	/// Method to retrieve <c>unavailableCooldown</c>.
	/// </summary>
	/// <returns>Amount of cooldown in turns.</returns>
	public int GetCooldown()
	{
		return unavailableCooldown;
	}
	/// <summary>
	/// Method to determine if officer is able to be tasked at this time.
	/// </summary>
	/// <returns>True if officer is available to be tasked.</returns>
	public bool IsAvailable()
	{
		return unavailableCooldown == 0;
	}
	/// <summary>
	/// Method to remove a tactic from the officer's abilities.
	/// </summary>
	/// <param name="tactic">The tactic to be removed.</param>
	public void RemoveTactic(string tactic)
	{
		// These four are never removed. ResetTactics always adds Aggressive and Defensive, while
		// Nirik Form and Pillage come from the Kirin and Greedy traits.
		if(tactic != "Aggressive" && tactic != "Defensive" && tactic != "Nirik Form" && tactic != "Pillage")
		{
			tactics.Remove(tactic);
		}
	}
	public List<string> GetTactics()
	{
		return tactics;
	}
	public void ResetTactics()
	{
		// Rebuilds from the current traits, so tactics taken away with RemoveTactic come back. The
		// list may hold duplicates, such as Smokescreen twice for Great and Powerful, or Inspire
		// from several traits.
		tactics.Clear();
		foreach(string trait in traits)
		{
			switch(trait)
			{
				case "Brave":
					tactics.Add("Fearless Charge");
					tactics.Add("Night Raid");
					break;
				case "Calm":
					tactics.Add("Adaptive");
					break;
				case "Siren":
					tactics.Add("Alluring Song");
					tactics.Add("Piercing Screech");
					break;
				case "Princess of the Moon":
					tactics.Add("Nightmare");
					break;
				case "Princess of the Sun":
					tactics.Add("To The Moon");
					break;
				case "Princess of Love":
					tactics.Add("Crystal Shield");
					break;
				case "Princess of Friendship":
					tactics.Add("Friendship Laser");
					break;
				case "Great and Powerful":
					tactics.Add("Smokescreen");
					tactics.Add("Smokescreen");
					break;
				case "God of Chaos":
					tactics.Add("Chocolate Rain");
					tactics.Add("Stop Time");
					break;
				case "Yak":
					tactics.Add("Smash");
					tactics.Add("Crush");
					break;
				case "Dragon":
					tactics.Add("Smokescreen");
					tactics.Add("Breathe Fire");
					break;
				case "Alicorn":
					tactics.Add("Elemental Barrier");
					break;
				case "Kirin":
					tactics.Add("Nirik Form");
					break;
				case "Changeling":
					tactics.Add("Ambush");
					break;
				case "Adept Commander":
					tactics.Add("Charge");
					tactics.Add("Bombard");
					break;
				case "Expert Commander":
					tactics.Add("Charge");
					tactics.Add("Bombard");
					tactics.Add("Pincer");
					break;
				case "Adept Mage":
					tactics.Add("Rainstorm");
					tactics.Add("Pyromancy");
					break;
				case "Expert Mage":
					tactics.Add("Rainstorm");
					tactics.Add("Pyromancy");
					tactics.Add("Earthquake");
					// Elemental Barrier needs MAG above 100, not just the Expert Mage trait.
					if(magic > 100)
					{
						tactics.Add("Elemental Barrier");
					}
					break;
				case "Charged":
					tactics.Add("Lightning Strike");
					break;
				case "Musician":
					tactics.Add("Inspire");
					break;
				case "Trickster":
					tactics.Add("Decoy");
					break;
				case "Queen of the Changelings":
					tactics.Add("Drain Love");
					break;
				case "Timelord":
					tactics.Add("Stop Time");
					break;
				case "Cutie Mark Crusader":
					tactics.Add("Inspire");
					break;
				case "Father of Monsters":
					tactics.Add("Grogar's Bell");
					break;
				case "Mystic":
					tactics.Add("Invoke Spirits");
					break;
				case "Cheerleader":
					tactics.Add("Inspire");
					break;
				case "Inspiring Leader":
					tactics.Add("Fortify");
					tactics.Add("Inspiring Speech");
					break;
				case "Examplary Leader":
					tactics.Add("Fortify");
					tactics.Add("Inspiring Speech");
					tactics.Add("Ambush");
					break;
				case "Hippogryph":
					tactics.Add("Adaptive");
					break;
				case "Fashionista":
					tactics.Add("New Uniforms");
					break;
				case "Supersonic":
					tactics.Add("Sonic Rainboom");
					break;
				case "Desert Dweller":
					tactics.Add("Sandstorm");
					break;
				case "Greedy":
					tactics.Add("Pillage");
					break;
				case "Shy":
					tactics.Add("Hide");
					break;
			}
		}
		// Matched on the exact officer name, whatever the traits.
		switch (name)
		{
			case "Starlight Glimmer":
				tactics.Add("Master Spark");
				break;
		}
		// Always added last, so every officer keeps these two base tactics.
		tactics.Add("Aggressive");
		tactics.Add("Defensive");
	}
}
