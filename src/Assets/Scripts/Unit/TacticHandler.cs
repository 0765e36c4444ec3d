/*
 * Keeps a catalogue of named unit tactics. Start fills two dictionaries: one maps each tactic name
 * to the tags it carries, the other maps it to the tags it counters. Start also records Aggressive
 * and Defensive as the default tactics. Attack and defence multipliers are hard-coded in two
 * lookup methods, which return 1 for null or unknown names. GetDescription turns those
 * multipliers, plus a few fixed special effects, into colour-tagged text. TacticIsCounter compares
 * the tag lists directly, so Start must have registered both names before it is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class TacticHandler : MonoBehaviour
{
	/// <summary>
	/// Unity calls Start once, before the component's first Update, so TacticIsCounter used earlier
	/// finds empty dictionaries and throws. Every name must appear in both dictionaries, because
	/// TacticIsCounter reads each name from both. The multiplier methods and GetDescription do not
	/// depend on this setup.
	/// </summary>
	private void Start()
	{
		// Only the two names added here go into defaultTactics, and they stay in the order they
		// are added.
		this.defaultTactics.Add("Aggressive");
		// Indexer assignment replaces an existing key instead of throwing as Add would, so a name
		// repeated below keeps only its last list.
		this.tacticTags["Aggressive"] = new List<string>
		{
			"melee",
			"offensive"
		};
		this.tacticEffectiveAgainst["Aggressive"] = new List<string>
		{
			"support"
		};
		this.defaultTactics.Add("Defensive");
		this.tacticTags["Defensive"] = new List<string>
		{
			"melee",
			"defensive"
		};
		this.tacticEffectiveAgainst["Defensive"] = new List<string>
		{
			"offensive"
		};
		this.tacticTags["Inspire"] = new List<string>
		{
			"support"
		};
		this.tacticEffectiveAgainst["Inspire"] = new List<string>
		{
			"defensive"
		};
		this.tacticTags["Alluring Song"] = new List<string>
		{
			"magic"
		};
		this.tacticEffectiveAgainst["Alluring Song"] = new List<string>
		{
			"melee"
		};
		this.tacticTags["Piercing Screech"] = new List<string>
		{
			"magic"
		};
		this.tacticEffectiveAgainst["Piercing Screech"] = new List<string>
		{
			"magic"
		};
		this.tacticTags["Nightmare"] = new List<string>
		{
			"magic"
		};
		this.tacticEffectiveAgainst["Nightmare"] = new List<string>
		{
			"melee",
			"support"
		};
		this.tacticTags["To The Moon"] = new List<string>
		{
			"magic"
		};
		this.tacticEffectiveAgainst["To The Moon"] = new List<string>
		{
			"magic",
			"melee"
		};
		this.tacticTags["Crystal Shield"] = new List<string>
		{
			"crystal"
		};
		this.tacticEffectiveAgainst["Crystal Shield"] = new List<string>
		{
			"magic",
			"melee",
			"offensive"
		};
		this.tacticTags["Friendship Laser"] = new List<string>
		{
			"friendship"
		};
		this.tacticEffectiveAgainst["Friendship Laser"] = new List<string>
		{
			"magic",
			"melee"
		};
		this.tacticTags["Smokescreen"] = new List<string>
		{
			"magic"
		};
		this.tacticEffectiveAgainst["Smokescreen"] = new List<string>
		{
			"offensive"
		};
		this.tacticTags["Smash"] = new List<string>
		{
			"melee",
			"offensive"
		};
		this.tacticEffectiveAgainst["Smash"] = new List<string>
		{
			"support",
			"defensive"
		};
		this.tacticTags["Crush"] = new List<string>
		{
			"melee",
			"offensive"
		};
		this.tacticEffectiveAgainst["Crush"] = new List<string>
		{
			"magic"
		};
		this.tacticTags["Lightning Strike"] = new List<string>
		{
			"magic",
			"air"
		};
		this.tacticEffectiveAgainst["Lightning Strike"] = new List<string>
		{
			"melee",
			"support"
		};
		this.tacticTags["Decoy"] = new List<string>
		{
			"melee",
			"offensive"
		};
		this.tacticEffectiveAgainst["Decoy"] = new List<string>
		{
			"offensive"
		};
		// This tactic is tagged only with its own name, and no tactic in this table lists that
		// name among its targets, so no other tactic can counter it.
		this.tacticTags["Grogar's Bell"] = new List<string>
		{
			"Grogar's Bell"
		};
		this.tacticEffectiveAgainst["Grogar's Bell"] = new List<string>
		{
			"magic",
			"friendship"
		};
		// With both lists empty, Adaptive counters nothing and is never countered.
		this.tacticTags["Adaptive"] = new List<string>();
		this.tacticEffectiveAgainst["Adaptive"] = new List<string>();
		this.tacticTags["Night Raid"] = new List<string>
		{
			"melee",
			"offensive"
		};
		this.tacticEffectiveAgainst["Night Raid"] = new List<string>
		{
			"support"
		};
		this.tacticTags["Fearless Charge"] = new List<string>
		{
			"melee",
			"offensive"
		};
		this.tacticEffectiveAgainst["Fearless Charge"] = new List<string>
		{
			"support",
			"offensive"
		};
		this.tacticTags["Breathe Fire"] = new List<string>
		{
			"magic",
			"fire"
		};
		// The "clothing" target matches the New Uniforms tag, and no New Uniforms target matches
		// "magic" or "fire", so TacticIsCounter("Breathe Fire", "New Uniforms") is true.
		this.tacticEffectiveAgainst["Breathe Fire"] = new List<string>
		{
			"defensive",
			"clothing"
		};
		this.tacticTags["Chocolate Rain"] = new List<string>
		{
			"magic"
		};
		this.tacticEffectiveAgainst["Chocolate Rain"] = new List<string>
		{
			"fire"
		};
		this.tacticTags["Rainstorm"] = new List<string>
		{
			"magic",
			"water"
		};
		this.tacticEffectiveAgainst["Rainstorm"] = new List<string>
		{
			"fire"
		};
		this.tacticTags["Nirik Form"] = new List<string>
		{
			"offensive",
			"melee"
		};
		this.tacticEffectiveAgainst["Nirik Form"] = new List<string>
		{
			"offensive",
			"fire"
		};
		this.tacticTags["Ambush"] = new List<string>
		{
			"defensive",
			"melee"
		};
		this.tacticEffectiveAgainst["Ambush"] = new List<string>
		{
			"offensive"
		};
		this.tacticTags["Drain Love"] = new List<string>
		{
			"magic"
		};
		this.tacticEffectiveAgainst["Drain Love"] = new List<string>
		{
			"crystal",
			"magic",
			"melee"
		};
		this.tacticTags["Fortify"] = new List<string>
		{
			"defensive",
			"melee"
		};
		this.tacticEffectiveAgainst["Fortify"] = new List<string>
		{
			"offensive"
		};
		this.tacticTags["Charge"] = new List<string>
		{
			"offensive",
			"melee"
		};
		this.tacticEffectiveAgainst["Charge"] = new List<string>
		{
			"offensive"
		};
		this.tacticTags["Bombard"] = new List<string>
		{
			"support"
		};
		this.tacticEffectiveAgainst["Bombard"] = new List<string>
		{
			"defensive",
			"support"
		};
		this.tacticTags["Pincer"] = new List<string>
		{
			"offensive",
			"melee"
		};
		this.tacticEffectiveAgainst["Pincer"] = new List<string>
		{
			"melee"
		};
		this.tacticTags["Earthquake"] = new List<string>
		{
			"magic",
			"earth"
		};
		this.tacticEffectiveAgainst["Earthquake"] = new List<string>
		{
			"melee",
			"water"
		};
		this.tacticTags["Pyromancy"] = new List<string>
		{
			"magic",
			"fire"
		};
		this.tacticEffectiveAgainst["Pyromancy"] = new List<string>
		{
			"melee",
			"clothing"
		};
		// No tactic targets "time" and Stop Time targets nothing, so it never takes part in a
		// counter in either direction.
		this.tacticTags["Stop Time"] = new List<string>
		{
			"time"
		};
		this.tacticEffectiveAgainst["Stop Time"] = new List<string>();
		this.tacticTags["Inspiring Speech"] = new List<string>
		{
			"support"
		};
		this.tacticEffectiveAgainst["Inspiring Speech"] = new List<string>();
		this.tacticTags["Invoke Spirits"] = new List<string>
		{
			"magic"
		};
		this.tacticEffectiveAgainst["Invoke Spirits"] = new List<string>
		{
			"magic",
			"melee"
		};
		this.tacticTags["Elemental Barrier"] = new List<string>
		{
			"crystal"
		};
		this.tacticEffectiveAgainst["Elemental Barrier"] = new List<string>
		{
			"magic"
		};
		this.tacticTags["New Uniforms"] = new List<string>
		{
			"clothing"
		};
		this.tacticEffectiveAgainst["New Uniforms"] = new List<string>
		{
			"water"
		};
		this.tacticTags["Sonic Rainboom"] = new List<string>
		{
			"friendship"
		};
		this.tacticEffectiveAgainst["Sonic Rainboom"] = new List<string>
		{
			"melee",
			"magic"
		};
		this.tacticTags["Sandstorm"] = new List<string>
		{
			"magic",
			"earth"
		};
		this.tacticEffectiveAgainst["Sandstorm"] = new List<string>
		{
			"water",
			"melee"
		};
		this.tacticTags["Master Spark"] = new List<string>
		{
			"magic"
		};
		this.tacticEffectiveAgainst["Master Spark"] = new List<string>
		{
			"magic",
			"melee"
		};
		this.tacticTags["Pillage"] = new List<string>
		{
			"melee",
			"offensive"
		};
		this.tacticEffectiveAgainst["Pillage"] = new List<string>();
		this.tacticTags["Hide"] = new List<string>
		{
			"defensive"
		};
		this.tacticEffectiveAgainst["Hide"] = new List<string>
		{
			"offensive"
		};
	}

	/// <summary>
	/// Returns the internal list itself, so a caller that adds or removes entries changes the
	/// defaults for every later caller.
	/// </summary>
	public List<string> GetDefaultTactics()
	{
		return this.defaultTactics;
	}

	/// <summary>
	/// Builds up to three lines: attack change, defence change, then a special effect. Worked
	/// example for Aggressive: attack 1.1 gives sign 1, |110 - 100| = 10, so "+10%" in green;
	/// defence 0.9 gives "-10%" in red. Stop Time: attack -10 gives |-1000 - 100| = 1100, so
	/// "-1100%"; defence 10 gives "+900%".
	/// </summary>
	public string GetDescription(string tactic)
	{
		string attackSign = "";
		string attackColour = "#ffffff";
		// Mathf.Sign returns 1 for zero as well, so a multiplier of exactly 1 gets "+" and green
		// here; that line is then dropped by the check before it is appended.
		if (Mathf.Sign(this.GetTacticAttackBonus(tactic) - 1f) == 1f)
		{
			attackSign = "+";
			attackColour = "#60f556";
		}
		if (Mathf.Sign(this.GetTacticAttackBonus(tactic) - 1f) == -1f)
		{
			attackSign = "-";
			attackColour = "#d61e49";
		}
		string defenceSign = "";
		string defenceColour = "#ffffff";
		if (Mathf.Sign(this.GetTacticDefenceBonus(tactic) - 1f) == 1f)
		{
			defenceSign = "+";
			defenceColour = "#60f556";
		}
		if (Mathf.Sign(this.GetTacticDefenceBonus(tactic) - 1f) == -1f)
		{
			defenceSign = "-";
			defenceColour = "#d61e49";
		}
		// Rounding absorbs float error such as 1.1f * 100 - 100 not being exactly 10; the sign
		// comes from the step above, not from this value.
		string attackText = attackSign + Mathf.RoundToInt(Mathf.Abs(this.GetTacticAttackBonus(tactic) * 100f - 100f)).ToString() + "%";
		// The colour code sits inside angle brackets as a rich-text opening tag, and "</color>"
		// closes it.
		attackText = string.Concat(new string[]
		{
			"<",
			attackColour,
			">Attack ",
			attackText,
			"</color>"
		});
		string defenceText = defenceSign + Mathf.RoundToInt(Mathf.Abs(this.GetTacticDefenceBonus(tactic) * 100f - 100f)).ToString() + "%";
		defenceText = string.Concat(new string[]
		{
			"<",
			defenceColour,
			">Defence ",
			defenceText,
			"</color>"
		});
		// The nested negated comparisons pick one fixed text for Pillage, Smokescreen, Inspire or
		// Inspiring Speech; every other name, or null, leaves the text empty. These percentages
		// are literal text and are not read from the multiplier methods.
		string effectText = "";
		if (tactic != null)
		{
			if (!(tactic == "Pillage"))
			{
				if (!(tactic == "Smokescreen"))
				{
					if (tactic == "Inspire")
					{
						effectText = "<#60f556>Attack 8% on all flanks\nDefence 8% on all flanks</color>";
					}
					else if (tactic == "Inspiring Speech")
					{
						effectText = "<#60f556>Attack 15% on all flanks\nDefence 15% on all flanks</color>";
					}
				}
				else
				{
					effectText = "<#60f556>Defence 25% on all flanks</color>";
				}
			}
			else
			{
				// Unlike the other effect texts, this one has no colour tag.
				effectText = "Pillage wealth from current node";
			}
		}
		string description = "";
		// A stat line is shown only when its rounded percentage is non-zero. Inspire has both
		// multipliers at 1, so its description is just its effect line. An unknown name gives an
		// empty string.
		if (Mathf.RoundToInt(Mathf.Abs(this.GetTacticAttackBonus(tactic) * 100f - 100f)) != 0)
		{
			// Each stat line ends with a newline; the effect text is appended last without one.
			description = description + attackText + "\n";
		}
		if (Mathf.RoundToInt(Mathf.Abs(this.GetTacticDefenceBonus(tactic) * 100f - 100f)) != 0)
		{
			description = description + defenceText + "\n";
		}
		if (effectText != "")
		{
			description += effectText;
		}
		return description;
	}

	/// <summary>
	/// Returns a multiplier where 1 means no change, 1.1 means +10% and 0.8 means -20%. Names are
	/// matched exactly, case-sensitively and in order, and anything unmatched, including null,
	/// falls through to 1.
	/// </summary>
	public float GetTacticAttackBonus(string tactic)
	{
		if (tactic != null)
		{
			if (tactic == "Aggressive")
			{
				return 1.1f;
			}
			if (tactic == "Defensive")
			{
				return 0.9f;
			}
			if (tactic == "Decoy")
			{
				return 1.15f;
			}
			if (tactic == "Inspire")
			{
				return 1f;
			}
			if (tactic == "Alluring Song")
			{
				return 1.25f;
			}
			if (tactic == "Piercing Screech")
			{
				return 1.5f;
			}
			if (tactic == "Nightmare")
			{
				return 1.7f;
			}
			if (tactic == "To The Moon")
			{
				return 2f;
			}
			if (tactic == "Crystal Shield")
			{
				return 1f;
			}
			if (tactic == "Friendship Laser")
			{
				return 1.8f;
			}
			if (tactic == "Smokescreen")
			{
				return 0.9f;
			}
			if (tactic == "Smash")
			{
				return 1.2f;
			}
			if (tactic == "Crush")
			{
				return 1.3f;
			}
			if (tactic == "Lightning Strike")
			{
				return 1.75f;
			}
			if (tactic == "Grogar's Bell")
			{
				return 2f;
			}
			if (tactic == "Adaptive")
			{
				return 1.1f;
			}
			if (tactic == "Night Raid")
			{
				return 1.3f;
			}
			if (tactic == "Fearless Charge")
			{
				return 1.5f;
			}
			if (tactic == "Breathe Fire")
			{
				return 1.35f;
			}
			if (tactic == "Chocolate Rain")
			{
				return 1.2f;
			}
			if (tactic == "Rainstorm")
			{
				return 1.1f;
			}
			if (tactic == "Nirik Form")
			{
				return 1.2f;
			}
			if (tactic == "Ambush")
			{
				return 1.15f;
			}
			if (tactic == "Drain Love")
			{
				return 1.6f;
			}
			if (tactic == "Fortify")
			{
				return 0.8f;
			}
			if (tactic == "Charge")
			{
				return 1.35f;
			}
			if (tactic == "Bombard")
			{
				return 1.15f;
			}
			if (tactic == "Pincer")
			{
				return 1.4f;
			}
			if (tactic == "Pyromancy")
			{
				return 1.5f;
			}
			if (tactic == "Earthquake")
			{
				return 1.3f;
			}
			// This is the only negative multiplier in the table, and it pairs with a defence
			// multiplier of 10.
			if (tactic == "Stop Time")
			{
				return -10f;
			}
			if (tactic == "Inspiring Speech")
			{
				return 1f;
			}
			if (tactic == "Invoke Spirits")
			{
				return 1.2f;
			}
			if (tactic == "Elemental Barrier")
			{
				return 1f;
			}
			if (tactic == "New Uniforms")
			{
				return 1f;
			}
			if (tactic == "Sandstorm")
			{
				return 1.15f;
			}
			if (tactic == "Sonic Rainboom")
			{
				return 1.6f;
			}
			if (tactic == "Master Spark")
			{
				return 1.8f;
			}
			if (tactic == "Pillage")
			{
				return 1.1f;
			}
			if (tactic == "Hide")
			{
				return 0.2f;
			}
		}
		return 1f;
	}

	/// <summary>
	/// Uses the same matching and fallback of 1 as GetTacticAttackBonus. Crystal Shield's 2.5
	/// appears in GetDescription as "+150%".
	/// </summary>
	public float GetTacticDefenceBonus(string tactic)
	{
		if (tactic != null)
		{
			if (tactic == "Aggressive")
			{
				return 0.9f;
			}
			if (tactic == "Defensive")
			{
				return 1.1f;
			}
			if (tactic == "Decoy")
			{
				return 0.95f;
			}
			if (tactic == "Inspire")
			{
				return 1f;
			}
			if (tactic == "Alluring Song")
			{
				return 1.25f;
			}
			if (tactic == "Piercing Screech")
			{
				return 1f;
			}
			if (tactic == "Nightmare")
			{
				return 1.2f;
			}
			if (tactic == "To The Moon")
			{
				return 1f;
			}
			if (tactic == "Crystal Shield")
			{
				return 2.5f;
			}
			if (tactic == "Friendship Laser")
			{
				return 1.5f;
			}
			if (tactic == "Smokescreen")
			{
				return 1f;
			}
			if (tactic == "Smash")
			{
				return 1f;
			}
			if (tactic == "Crush")
			{
				return 0.9f;
			}
			if (tactic == "Lightning Strike")
			{
				return 1f;
			}
			if (tactic == "Grogar's Bell")
			{
				return 2f;
			}
			if (tactic == "Adaptive")
			{
				return 1.1f;
			}
			if (tactic == "Night Raid")
			{
				return 1f;
			}
			if (tactic == "Fearless Charge")
			{
				return 0.7f;
			}
			if (tactic == "Breathe Fire")
			{
				return 0.9f;
			}
			if (tactic == "Chocolate Rain")
			{
				return 1.2f;
			}
			if (tactic == "Rainstorm")
			{
				return 1.1f;
			}
			if (tactic == "Nirik Form")
			{
				return 1.2f;
			}
			if (tactic == "Ambush")
			{
				return 1.1f;
			}
			if (tactic == "Drain Love")
			{
				return 1.6f;
			}
			if (tactic == "Fortify")
			{
				return 1.25f;
			}
			if (tactic == "Charge")
			{
				return 0.8f;
			}
			if (tactic == "Bombard")
			{
				return 1.1f;
			}
			if (tactic == "Pincer")
			{
				return 1.2f;
			}
			if (tactic == "Pyromancy")
			{
				return 0.75f;
			}
			if (tactic == "Earthquake")
			{
				return 1.3f;
			}
			if (tactic == "Stop Time")
			{
				return 10f;
			}
			if (tactic == "Inspiring Speech")
			{
				return 1f;
			}
			if (tactic == "Invoke Spirits")
			{
				return 1.3f;
			}
			if (tactic == "Elemental Barrier")
			{
				return 1.5f;
			}
			if (tactic == "New Uniforms")
			{
				return 1.3f;
			}
			if (tactic == "Sandstorm")
			{
				return 1.15f;
			}
			if (tactic == "Sonic Rainboom")
			{
				return 1.2f;
			}
			if (tactic == "Master Spark")
			{
				return 1f;
			}
			if (tactic == "Pillage")
			{
				return 0.8f;
			}
			if (tactic == "Hide")
			{
				return 1.5f;
			}
		}
		return 1f;
	}

	/// <summary>
	/// Returns true only when some target tag of tactic1 is among tactic2's tags and no target tag
	/// of tactic2 is among tactic1's tags, so mutual counters cancel out. Example: Defensive
	/// against Aggressive gives true, because "offensive" is an Aggressive tag while "support" is
	/// not a Defensive tag. Charge against Charge gives false, because both checks match. Any
	/// tactic compared with itself gives false.
	/// </summary>
	public bool TacticIsCounter(string tactic1, string tactic2)
	{
		bool firstCountersSecond = false;
		// The dictionary indexer throws for a name Start never registered, and for null, so both
		// arguments must be registered names.
		foreach (string counteredTag in this.tacticEffectiveAgainst[tactic1])
		{
			foreach (string tacticTag in this.tacticTags[tactic2])
			{
				if (tacticTag == counteredTag)
				{
					firstCountersSecond = true;
					// The break leaves only the inner loop; the outer loop keeps scanning, but the
					// flag cannot go back to false once it is set.
					break;
				}
			}
		}
		bool secondCountersFirst = false;
		foreach (string counteredTag in this.tacticEffectiveAgainst[tactic2])
		{
			foreach (string tacticTag in this.tacticTags[tactic1])
			{
				if (tacticTag == counteredTag)
				{
					secondCountersFirst = true;
					break;
				}
			}
		}
		// The two flags are computed independently; only the combination decides the result.
		return firstCountersSecond && !secondCountersFirst;
	}

	/// <summary>
	/// Filled once in Start and handed out by reference through GetDefaultTactics.
	/// </summary>
	private List<string> defaultTactics = new List<string>();

	/// <summary>
	/// Maps each tactic name to the tags that describe it; TacticIsCounter matches these against
	/// the other tactic's targets.
	/// </summary>
	private Dictionary<string, List<string>> tacticTags = new Dictionary<string, List<string>>();

	/// <summary>
	/// Maps each tactic name to the tags it counters. A target such as "water" or "clothing"
	/// matters only because some tactic carries that tag.
	/// </summary>
	private Dictionary<string, List<string>> tacticEffectiveAgainst = new Dictionary<string, List<string>>();
}
