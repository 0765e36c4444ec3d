/*
 * Runs short, branching conversations between the current player's faction leader and another
 * officer. Every line is printed through the UI handler's dialog panel, and the outcome awards
 * stat XP and friendship. StartDialogue picks a path (custom, friend-based or generic). That path
 * fills the shared participant fields and a numeric dialog id, then calls ProgressDialogue for the
 * opening stage. ProgressDialogue looks up the script by id and stage and advances the stage after
 * every call, so repeated calls continue one conversation. Button presses only record the chosen
 * side for the next call to read. Start must run first because it fills the id pools.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Keeps all conversation state in instance fields, so one conversation is tracked at a time.
/// Starting another overwrites the previous partner, player character, id and stage.
/// </summary>
public class DialogHandler : MonoBehaviour
{
    /// <summary>
    /// Resolves officers for every dialog path, by id for the partner and by name for a friend.
    /// </summary>
    public OfficerHandler officerHandler;
    /// <summary>
    /// Supplies the faction color for a player id, used both for colored names and for the color of
    /// XP and friendship messages.
    /// </summary>
    public PlayerHandler playerHandler;
    /// <summary>
    /// Receives every printed line and every pair of choice labels, and opens the officer
    /// interaction menu after a hire.
    /// </summary>
    public UiHandler uiHandler;
    /// <summary>
    /// Provides the current player, whose faction leader becomes the speaking player character, and
    /// the neutral officer name list that a hire edits.
    /// </summary>
    public GameHandler gameHandler;

    /// <summary>
    /// Filled by the path methods before the first ProgressDialogue call. friend is only assigned
    /// on the friend-based path, and only scripts 4, 5 and 7 read it; only that path selects those
    /// ids.
    /// </summary>
    private Officer conversationPartner, playerCharacter, friend;

    /// <summary>
    /// Key for the ProgressDialogue switch. The value -1, or any id without a case, lands in that
    /// switch's default branch, which prints the id.
    /// </summary>
    private int currentDialogId = -1;
    /// <summary>
    /// Officer ids that have a dedicated script. Only HasCustomDialogue reads this list.
    /// CustomDialogue then has to map each listed id to a script id, or the officer gets a generic
    /// one.
    /// </summary>
    private List<int> officersWithCustomDialog = new List<int>();
    /// <summary>
    /// Set to 0 when a conversation begins and raised by one at the end of every ProgressDialogue
    /// call, whatever the id.
    /// </summary>
    private int currentDialogStage = -1;
    // -1: no dialog active
    // 0: start of dialog; player first given choice
    // 1: end of dialog; player given choice
    // 2: end of dialog; no choice presented

    private bool leftChoice = true;
    /// <summary>
    /// Together with leftChoice, this holds the last button press. Both start true. After a "left"
    /// or "right" press, DialogButtonPressed leaves exactly one of them true, and they keep that
    /// value until the next press.
    /// </summary>
    private bool rightChoice = true;

    // generic dialog options
    private List<int> genericDialogues = new List<int>();

    // friendship-based dialog options
    private List<int> commonFriendDialogues = new List<int>();
    // bridge characters who are common friends with the player
    private List<int> uncommonFriendDialogues = new List<int>();
    // bridge characters who are not common friends with the player
    private List<int> traitDialogues = new List<int>();
    // trait-based dialog

    // highest stat-based dialog options
    private List<int> magDialogues = new List<int>(),
        powDialogues = new List<int>(),
        friDialogues = new List<int>();

    // Start is called before the first frame update
    void Start()
    {

        // generic dialog options
        genericDialogues.Add(3);
        // Each pool holds case numbers from ProgressDialogue. The path methods draw from a pool
        // with Random.Range(0, Count), whose int upper bound is exclusive. For example, the
        // generic pool {3, 6} yields index 0 or 1, so id 3 or 6. A pool that is drawn from must
        // stay non-empty, because Range(0, 0) gives index 0, which an empty list cannot serve.
        genericDialogues.Add(6);
        // friendship-based dialog options
        commonFriendDialogues.Add(4);
        // Friend-based pools. Id 4 is used when the player also lists the friend. Ids 5 and 7 are
        // used when the player does not.
        uncommonFriendDialogues.Add(5);
        // Both uncommon-friend scripts read friend in their opening stage, so they rely on
        // FriendBasedDialogue having resolved a non-null friend first.
        uncommonFriendDialogues.Add(7);
        // highest stat-based dialog options
        magDialogues.Add(0);
        // Pools for an officer's highest stat, selected in GenericDialogue by the strings "MAG",
        // "POW" and "FRI". MAG draws 0 or 9.
        magDialogues.Add(9);
        // The POW pool draws 1 or 8.
        powDialogues.Add(1);
        powDialogues.Add(8);
        // The FRI pool has one entry, so that draw always yields 2.
        friDialogues.Add(2);
        // Marks officer 3 as custom; CustomDialogue routes it to script 10.
        officersWithCustomDialog.Add(3);
    }
    /// <summary>
    /// Entry point for a conversation. The stage is reset first, so the chosen path's opening
    /// ProgressDialogue call prints the introduction rather than continuing an earlier
    /// conversation. officerTraits does not influence which path is taken here.
    /// </summary>
    public void StartDialogue(int officerId, List<string> officerTraits, List<string> officerFriends)
    {
        // used to initialize dialogue area and determine what dialog should happen

        currentDialogStage = 0;
        // A registered officer gets its custom script on a coin flip: Random.Range(0, 2) returns 0
        // or 1, so half of those starts. The other half go through the same random choice as
        // everyone else.
        if (HasCustomDialogue(officerId) && UnityEngine.Random.Range(0, 2) == 1)
        {
            CustomDialogue(officerId);

        } else {
            bool dialogFound = false;
            // Draws again until a path runs. Type 0 never ends the loop, type 1 ends it only when
            // the officer has friends, and type 2 always does. Each pass therefore finishes with
            // probability at least 1/3. With friends, the friend-based and generic paths each take
            // half the starts; without friends, every start goes generic.
            while (!dialogFound)
            {
                // The int overload excludes 3, so only types 0, 1 and 2 are drawn, and the default
                // case below is never taken.
                int dialogType = UnityEngine.Random.Range(0, 3); 
                switch (dialogType)
                {
                    // Drawing 0 just repeats the loop with a new draw.
                    case 0:
                        // trait-based dialogue is not selected
                        break;
                    case 1:
                        // FriendBasedDialogue indexes officerFriends at random. An empty list is
                        // skipped here and a new type is drawn.
                        if (officerFriends.Count != 0)
                        {
                            dialogFound = true;
                            FriendBasedDialogue(officerId, officerFriends);
                        }
                        break;
                    case 2:
                        dialogFound = true;
                        GenericDialogue(officerId);
                        break;
                    default:
                        break;
                }

            }
        
        }
    }
    /// <summary>
    /// A linear membership test against the ids registered in Start.
    /// </summary>
    private bool HasCustomDialogue(int officerId)
    {
        return officersWithCustomDialog.Contains(officerId);
    }
    /// <summary>
    /// Sets up the participants and draws a random trait, which requires officerTraits to be
    /// non-empty. The dialog id is taken from the generic pool, so it is 3 or 6. The opening stage
    /// is then printed right away.
    /// </summary>
    private void TraitBasedDialogue(int officerId, List<string> officerTraits)
    {
        // used to create trait-based dialogue

        conversationPartner = officerHandler.GetOfficerById(officerId);
        playerCharacter = gameHandler.GetCurrentPlayer().GetFactionLeader();
        string chosenTrait = officerTraits[UnityEngine.Random.Range(0, officerTraits.Count)];
        currentDialogId = genericDialogues[UnityEngine.Random.Range(0, genericDialogues.Count)];
        ProgressDialogue();
    }
    /// <summary>
    /// Resolves the partner and player character, picks one of the officer's friend names at random
    /// and resolves it by name. The pool is then chosen by how that friend relates to the player
    /// character. Each friend name has an equal chance, so a list with a duplicated name favours
    /// it.
    /// </summary>
    private void FriendBasedDialogue(int officerId, List<string> officerFriends)
    {
        // used to create friend-based dialogue

        conversationPartner = officerHandler.GetOfficerById(officerId);
        playerCharacter = gameHandler.GetCurrentPlayer().GetFactionLeader();
        // friend may come back null if the name matches no officer; the first branch below covers
        // that by falling back to a generic script.
        friend = officerHandler.GetOfficerByName(officerFriends[UnityEngine.Random.Range(0, officerFriends.Count)]);
        // determine if friend is a common friend
        if (friend == playerCharacter || friend == null)
        {
            // officer is player character's friend, or the friend is not an officer; revert to generic
            currentDialogId = genericDialogues[UnityEngine.Random.Range(0, genericDialogues.Count)];
        }
        else if (playerCharacter.friends.Contains(friend.GetName()))
        {
            // friend is a common friend
            currentDialogId = commonFriendDialogues[UnityEngine.Random.Range(0, commonFriendDialogues.Count)];
        }
        else 
        {
            // friend is not a common friend
            currentDialogId = uncommonFriendDialogues[UnityEngine.Random.Range(0, uncommonFriendDialogues.Count)];
        }
        // Prints stage 0 of the chosen script. For ids 4, 5 and 7 this is where the friend first
        // appears.
        ProgressDialogue();
    }
    /// <summary>
    /// On a coin flip, the script follows the partner's highest stat; otherwise it comes from the
    /// generic pool. For example, if Range(0, 2) returns 0 and GetHighestStatType gives "POW", the
    /// id becomes 1 or 8.
    /// </summary>
    private void GenericDialogue(int officerId)
    {
        conversationPartner = officerHandler.GetOfficerById(officerId);
        playerCharacter = gameHandler.GetCurrentPlayer().GetFactionLeader();
        switch (UnityEngine.Random.Range(0, 2))
        {
            case 0:
                // Only the three listed strings assign an id. For any other returned string,
                // currentDialogId keeps its previous value: the last conversation's id, or -1
                // before any, which ProgressDialogue's default branch reports.
                switch (conversationPartner.GetHighestStatType())
                {
                    case "MAG":
                        currentDialogId = magDialogues[UnityEngine.Random.Range(0, magDialogues.Count)];
                        break;
                    case "POW":
                        currentDialogId = powDialogues[UnityEngine.Random.Range(0, powDialogues.Count)];
                        break;
                    case "FRI":
                        currentDialogId = friDialogues[UnityEngine.Random.Range(0, friDialogues.Count)];
                        break;
                }
                break;
            case 1:
            // The default label shares case 1's body; a Range(0, 2) draw only produces 0 or 1.
            default:
                currentDialogId = genericDialogues[UnityEngine.Random.Range(0, genericDialogues.Count)];
                break;
        }
        // Resets the stage to 0, the same value StartDialogue already set, so the following call
        // prints the opening lines.
        currentDialogStage = 0;
        ProgressDialogue();

    }
    /// <summary>
    /// Maps an officer with a registered custom script to that script's case number, then prints
    /// its opening stage.
    /// </summary>
    private void CustomDialogue(int officerId)
    {
        conversationPartner = officerHandler.GetOfficerById(officerId);
        playerCharacter = gameHandler.GetCurrentPlayer().GetFactionLeader();

        // Only officer 3 has a mapping. Any other id later added to officersWithCustomDialog falls
        // through to a random generic script.
        if(officerId == 3) 
        {
            currentDialogId = 10;
        }
        else
        {
            currentDialogId = genericDialogues[UnityEngine.Random.Range(0, genericDialogues.Count)];
        }

        ProgressDialogue();
        
    }
    /// <summary>
    /// Records a choice from the UI. Only "left" and "right" are recognised; any other string keeps
    /// the previous flags. Nothing is printed here. The choice takes effect on the next
    /// ProgressDialogue call, which reads the flags.
    /// </summary>
    public void DialogButtonPressed(string button)
    {
        switch (button)
        {
            case "left":
                leftChoice = true;
                rightChoice = false;
                break;
            case "right":
                leftChoice = false;
                rightChoice = true;
                break;
            default:
                break;

        }
    }
    /// <summary>
    /// Applies XP, then posts a message in the owning faction's color with the name colored via
    /// PrintName. Callers compute amount with integer division, so a stat of 50 divided by 3 gives
    /// 16. A stat below the divisor gives 0, and that zero gain is still announced.
    /// </summary>
    private void XpGain(Officer targetOfficer, string stat, int amount)
    {
        // used to give an officer points to a stat and report that fact to the dialog panel

        targetOfficer.AddXp(stat, amount);
        uiHandler.SendDialogMessage(PrintName(targetOfficer)
                + " gained " + amount + " " + stat + " XP!", playerHandler.GetPlayerColor(targetOfficer.GetPlayerId()));

    }
    /// <summary>
    /// Raises friendship in both directions by the same amount, then posts one message colored by
    /// officer1's faction. Argument order only changes the name order and color of that message.
    /// </summary>
    private void FriendshipGain(Officer officer1, Officer officer2, int amount)
    {
        // friendship gain function

        officer1.ProgressFriendship(officer2, amount);
        officer2.ProgressFriendship(officer1, amount);
        uiHandler.SendDialogMessage("Friendship deepened between "
                + PrintName(officer1) + " and "
                + PrintName(officer2) + "!", playerHandler.GetPlayerColor(officer1.GetPlayerId()));

    }
    /// <summary>
    /// Separator printed in white between the parts of a script.
    /// </summary>
    private void EmptyLine()
    {
        uiHandler.SendDialogMessage("--------------------------------------------------", Color.white);
    }

    /// <summary>
    /// Formats red, green and blue as two uppercase hex digits each and drops alpha. For example,
    /// (255, 128, 0) becomes "#FF8000", which the callers place inside a rich-text tag.
    /// </summary>
    private string ColorToHex(Color32 color)
    {
        return "#" + color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
    }
    /// <summary>
    /// Wraps the stored name in a TextMeshPro color tag such as
    /// "&lt;#FF8000&gt;Name&lt;/color&gt;", so the name shows in its faction color inside any
    /// message string.
    /// </summary>
    private string PrintName(Officer officer)
    {
        // function that colors an officer's name dependent on their faction
        return "<" + ColorToHex(playerHandler.GetPlayerColor(officer.GetPlayerId())) 
                + ">" + officer.GetName() + "</color>";
    }
    /// <summary>
    /// Uses the same tag as PrintName but around arbitrary text. Scripts use it where they show a
    /// title or short form instead of the officer's stored name.
    /// </summary>
    private string OfficerColoredText(Officer officer, string text)
    {
        return "<" + ColorToHex(playerHandler.GetPlayerColor(officer.GetPlayerId()))
             + ">" + text + "</color>";
    }
    /// <summary>
    /// Prints the part of script currentDialogId that matches currentDialogStage and applies its XP
    /// and friendship effects. Stage 0 prints the opening and usually sets two choice labels. Stage
    /// 1 resolves the choice using leftChoice and rightChoice, and only script 3 has a stage 2. A
    /// call for a stage that a script has no case for prints nothing, but the stage still advances.
    /// </summary>
    public void ProgressDialogue()
    {
        // Case numbers here are the values stored in the id pools and by CustomDialogue; a new
        // script needs a case here and an entry in a pool or mapping.
        switch (currentDialogId)
        {
            case 0: // generic magic stat-based dialog
                switch (currentDialogStage)
                {
                    case 0:
                        uiHandler.SendDialogMessage("You run into " + PrintName(conversationPartner) + " organizing their library.", Color.white);
                        // Magic-Related Dialogue
                        uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": Ah, my apologies, I didn't notice you there. What brings you here today?", Color.white);
                        // These labels go on the left and right buttons. Stage 1 reads whichever
                        // flag the last press set.
                        uiHandler.SetDialogChoice("Literature", "Strategy");
                        break;
                    case 1:
                        if (leftChoice) 
                        {
                            uiHandler.SendDialogMessage(PrintName(playerCharacter) + ": I wanted to discuss literature with you. Have you read...", Color.white);
                            EmptyLine();
                            // Literature gives each side a third of the other's MAG. With partner
                            // MAG 60 and player MAG 45, the player gains 20 and the partner 15.
                            XpGain(playerCharacter, "MAG", conversationPartner.GetMag() / 3);
                            XpGain(conversationPartner, "MAG", playerCharacter.GetMag() / 3);
                            uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": That was an enlightening discussion. I learned a lot from you.", Color.white);
                        } else if (rightChoice) {
                            uiHandler.SendDialogMessage(PrintName(playerCharacter) + ": I wanted to discuss an aspect of military strategy with you. You see, when two armies meet...", Color.white);
                            EmptyLine();
                            // Strategy splits the gain across two stats: a quarter of the other's
                            // POW and a fifth of their MAG. POW 40 gives 10 and MAG 60 gives 12.
                            XpGain(playerCharacter, "POW", conversationPartner.GetPow() / 4);
                            XpGain(conversationPartner, "POW", playerCharacter.GetPow() / 4);
                            XpGain(playerCharacter, "MAG", conversationPartner.GetMag() / 5);
                            XpGain(conversationPartner, "MAG", playerCharacter.GetMag() / 5);
                            uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": I hadn't considered that. I'll have to keep that in mind in the future.", Color.white);
                        }
                        // A friendship gain of 20 follows whichever branch ran.
                        FriendshipGain(playerCharacter, conversationPartner, 20);
                        break;
                    default: break;
                }
                break;
            case 1: // generic pow stat-based dialog
                switch (currentDialogStage)
                {
                    case 0:
                        uiHandler.SendDialogMessage("You meet " + PrintName(conversationPartner) + " in their armory.", Color.white);
                        // Pow-Related Dialogue
                        uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": I've been developing new fighting methods. ", Color.white);
                        uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": How about a duel to hone our skills? Or would you rather discuss strategy over a cup of tea?", Color.white);
                        // "Practice" maps to leftChoice and "Theory" to rightChoice at stage 1.
                        uiHandler.SetDialogChoice("Practice", "Theory");
                        break;
                    case 1:
                        if (leftChoice)
                        {
                            uiHandler.SendDialogMessage(PrintName(playerCharacter) + ": Practice sounds great. Let's get to work.", Color.white);
                            EmptyLine();
                            // Sparring gives each side a third of the other's POW; POW 90 gives
                            // 30.
                            XpGain(playerCharacter, "POW", conversationPartner.GetPow() / 3);
                            XpGain(conversationPartner, "POW", playerCharacter.GetPow() / 3);

                        }
                        else if (rightChoice)
                        {
                            uiHandler.SendDialogMessage(PrintName(playerCharacter) + ": Let's discuss battle tactics.", Color.white);
                            EmptyLine();
                            // Theory splits the gain into a quarter of the other's POW and a fifth
                            // of their MAG. The player's gains are applied first, computed from
                            // the partner's current stats.
                            XpGain(playerCharacter, "POW", conversationPartner.GetPow() / 4);
                            XpGain(playerCharacter, "MAG", conversationPartner.GetMag() / 5);
                            XpGain(conversationPartner, "POW", playerCharacter.GetPow() / 4);
                            XpGain(conversationPartner, "MAG", playerCharacter.GetMag() / 5);
                        }
                        // The closing line and the friendship gain are shared by both choices.
                        uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": That was great! We should do this again some other time.", Color.white);
                        FriendshipGain(playerCharacter, conversationPartner, 20);
                        break;
                    default: break;
                }
                break;
            case 2: // generic friendship (fri) stat-based dialog
                switch (currentDialogStage)
                {
                    case 0:
                        uiHandler.SendDialogMessage("You meet " + PrintName(conversationPartner) + " in front of their house.", Color.white);
                        // Friendship-Related Dialogue
                        uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": Hey! I was thinking we could go to the park. ", Color.white);
                        // "Park" maps to leftChoice and "Library" to rightChoice.
                        uiHandler.SetDialogChoice("Park", "Library");
                        break;
                    case 1:
                        if (leftChoice)
                        {
                            uiHandler.SendDialogMessage(PrintName(playerCharacter) + ": Sure, let's go for a walk.", Color.white);
                            EmptyLine();
                            // The walk gives each side a third of the other's FRI; FRI 30 gives
                            // 10.
                            XpGain(playerCharacter, "FRI", conversationPartner.GetFri() / 3);
                            XpGain(conversationPartner, "FRI", playerCharacter.GetFri() / 3);
                            uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": That was great! We should do this again some other time.", Color.white);
                        }
                        else if (rightChoice)
                        {
                            uiHandler.SendDialogMessage(PrintName(playerCharacter) + ": Why don't we go to the library instead?", Color.white);
                            EmptyLine();
                            // The library splits the gain into a quarter of the other's FRI and a
                            // fifth of their MAG.
                            XpGain(playerCharacter, "FRI", conversationPartner.GetFri() / 4);
                            XpGain(playerCharacter, "MAG", conversationPartner.GetMag() / 5);
                            XpGain(conversationPartner, "FRI", playerCharacter.GetFri() / 4);
                            XpGain(conversationPartner, "MAG", playerCharacter.GetMag() / 5);
                            uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": That was fun! I found so many interesting books.", Color.white);
                        }

                        FriendshipGain(playerCharacter, conversationPartner, 20);
                        break;
                    default: break;
                }
                break;

            // Default script, drawn from the generic pool. It is the only script with three
            // stages, because stage 1 can end with a hire offer that stage 2 resolves.
            case 3: // default/generic trait-based dialog

                switch (currentDialogStage)
                {
                    case 0:
                        uiHandler.SendDialogMessage("You enter " + PrintName(conversationPartner) + "'s house through the front door.", Color.white);
                        // trait-related dialogue
                        uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": Hello. What brings you here today?", Color.white);
                        uiHandler.SetDialogChoice("Discuss", "Train");
                        break;
                    case 1:
                        if (leftChoice)
                        {
                            uiHandler.SendDialogMessage(PrintName(playerCharacter) + ": I wanted to talk about something. Did you know, that...", Color.white);
                            EmptyLine();

                            // The topic of discussion is a coin flip between FRI and MAG. Either
                            // way, each side gains a third of the other's value in that stat.
                            switch (UnityEngine.Random.Range(0,2))
                            {
                                case 0:
                                    XpGain(playerCharacter, "FRI", conversationPartner.GetFri() / 3);
                                    XpGain(conversationPartner, "FRI", playerCharacter.GetFri() / 3);
                                    break;
                                case 1:
                                default:
                                    XpGain(playerCharacter, "MAG", conversationPartner.GetMag() / 3);
                                    XpGain(conversationPartner, "MAG", playerCharacter.GetMag() / 3);
                                    break;

                            }
                            uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": How time flies when you're having fun! We should stop for today.", Color.white);
                        }
                        else if (rightChoice)
                        {
                            uiHandler.SendDialogMessage(PrintName(playerCharacter) + ": I want to test your strength. How about we spar for a round?", Color.white);
                            EmptyLine();
                            // Sparring gives each side a third of the other's POW.
                            XpGain(playerCharacter, "POW", conversationPartner.GetPow() / 3);
                            XpGain(conversationPartner, "POW", playerCharacter.GetPow() / 3);
                            uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": Impressive! You really know how to handle yourself.", Color.white);
                            uiHandler.SendDialogMessage(PrintName(playerCharacter) + ": You're not too bad yourself.", Color.white);
                        }
                        // Friendship is granted before the possible offer, so it applies even when
                        // no hire follows.
                        FriendshipGain(playerCharacter, conversationPartner, 20);

                        // Only an officer whose factionId is 999 can offer to join, and then only
                        // on a one-in-three draw: Range(0, 3) returns 0, 1 or 2, and only 1
                        // qualifies. Without the offer, this stage sets no new choice labels.
                        if (conversationPartner.factionId == 999 && UnityEngine.Random.Range(0, 3) == 1)
                        {
                            uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": You are pretty talented. I wish to help you.", Color.white);
                            uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": Will you let me join your forces?", Color.white);
                            uiHandler.SetDialogChoice("Hire", "Refuse");
                        }

                        break;
                    // Runs on the call after stage 1. The choice flags hold whatever the last
                    // button press set.
                    case 2:
                        if (leftChoice)
                        {
                            uiHandler.SendDialogMessage(PrintName(playerCharacter) + ": I could use someone of your talent.", Color.white);
                            uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": Excellent! I shall serve you with utmost loyalty.", Color.white);
                            // Hiring adds the partner to the current player's officers and removes
                            // its name from the game handler's neutral name list. It then opens
                            // the interaction menu for the new officer.
                            gameHandler.GetCurrentPlayer().AddOfficer(conversationPartner);
                            gameHandler.neutralOfficerNames.Remove(conversationPartner.GetName());
                            uiHandler.OfficerInteractMenu(conversationPartner);

                            
                        } else if (rightChoice)
                        {
                            uiHandler.SendDialogMessage(PrintName(playerCharacter) + ": I have no use for your talents right now.", Color.white);
                            uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": That's a shame. I will be here if you change your mind.", Color.white);
                        }
                        break;
                        default: break;
                }


            break;

            // Opening that shows both the partner and a friend both sides know. The choice labels
            // are the two colored names, so the player takes a side in their argument.
            case 4: // common friend-based dialogue (player and conversation partner are both friends) [player is more close to friend]

                switch (currentDialogStage)
                    {
                    case 0:
                        uiHandler.SendDialogMessage("You meet with " + PrintName(conversationPartner) + " in their garden. "
                                                    + PrintName(friend) + " is there!", Color.white);
                        uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": Hey! We're having an intense discussion with " + PrintName(friend) + ". You see, " 
                                                    + PrintName(friend) + " thinks...", Color.white);
                        uiHandler.SetDialogChoice(PrintName(conversationPartner) + " is right", PrintName(friend) + " is right");
                        break;
                    case 1:
                        if (leftChoice)
                        {
                            EmptyLine();
                            uiHandler.SendDialogMessage(PrintName(playerCharacter) + ": I agree with " + PrintName(conversationPartner) + ".", Color.white);
                            uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": I knew you would! What do you say now, " + PrintName(friend) + "?", Color.white);
                            uiHandler.SendDialogMessage(PrintName(friend) + ": No, it doesn't make any sense! You're wrong!", Color.white);
                            uiHandler.SendDialogMessage(PrintName(playerCharacter) + ": Maybe we should change the subject...", Color.white);
                            EmptyLine();
                            // Siding with the partner gives 20 between player and partner and 10
                            // for each pair that includes the friend.
                            FriendshipGain(playerCharacter, conversationPartner, 20);
                            FriendshipGain(playerCharacter, friend, 10);
                            FriendshipGain(conversationPartner, friend, 10);
                        }
                        else if (rightChoice)
                        {
                            EmptyLine();
                            uiHandler.SendDialogMessage(PrintName(playerCharacter) + ": " + PrintName(friend) + " is right!", Color.white);
                            uiHandler.SendDialogMessage(PrintName(friend) + ": See, even " + PrintName(playerCharacter) + " agrees with me!", Color.white);
                            uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": I'm still not entirely convinced... ", Color.white);
                            uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": I'll have to think about this. Thanks for your input, " + PrintName(playerCharacter) + ".", Color.white);
                            EmptyLine();
                            // Siding with the friend moves the 20 to player and friend. Partner
                            // and friend still gain 10, so every answer strengthens all three
                            // pairs.
                            FriendshipGain(playerCharacter, friend, 20);
                            FriendshipGain(playerCharacter, conversationPartner, 10);
                            FriendshipGain(conversationPartner, friend, 10);

                        }
                        break;
                        default: break;

                }

                break;

            // Script for a friend the player does not list. The partner introduces the friend,
            // describing them by their strongest stat.
            case 5: // uncommon friend-based dialogue bridge character [player is more close to conversation partner]

                switch (currentDialogStage)
                {
                    case 0:
                        uiHandler.SendDialogMessage("You meet with " + PrintName(conversationPartner) + " in their garden.", Color.white);
                        // These lines print the partner's name without PrintName, so only the
                        // friend's name is colored.
                        uiHandler.SendDialogMessage(conversationPartner.GetName() + ": Have you met my friend, " + PrintName(friend) + "?", Color.white);
                        // The description depends on the friend's highest stat, and a value
                        // strictly above 75 selects the stronger wording. MAG 80 prints
                        // "talented", while MAG 75 prints "adept". Other strings add no
                        // description, but the yes/no choice is still offered.
                        switch (friend.GetHighestStatType())
                        {
                            case "MAG":
                                if (friend.GetMag() > 75)
                                {
                                    uiHandler.SendDialogMessage(conversationPartner.GetName() + ": " + PrintName(friend) + " is talented in the magical arts.", Color.white);
                                }
                                else
                                {
                                    uiHandler.SendDialogMessage(conversationPartner.GetName() + ": " + PrintName(friend) + " is adept in the magical arts.", Color.white);
                                }
                                break;
                            case "FRI":
                                if (friend.GetFri() > 75)
                                {
                                    uiHandler.SendDialogMessage(conversationPartner.GetName() + ": " + PrintName(friend) + " is always there when I need help.", Color.white);
                                }
                                else
                                {
                                    uiHandler.SendDialogMessage(conversationPartner.GetName() + ": " + PrintName(friend) + " helped me out with some chores the other day.", Color.white);
                                }
                                break;
                            case "POW":
                                if (friend.GetPow() > 75)
                                {
                                    uiHandler.SendDialogMessage(conversationPartner.GetName() + ": " + PrintName(friend) + " beat me in a duel a few weeks ago.", Color.white);
                                }
                                else
                                {
                                    uiHandler.SendDialogMessage(conversationPartner.GetName() + ": " + PrintName(friend) + " can hold their own in a duel.", Color.white);
                                }
                                break;
                            default:
                                break; // nothing special about this character
                        }
                        uiHandler.SetDialogChoice("Yes", "No");
                        break;
                    case 1:
                        // Both answers give the same friendship: 20 between player and partner and
                        // 10 for each pair with the friend. Only the spoken lines differ.
                        EmptyLine();
                        if (leftChoice) {
                            uiHandler.SendDialogMessage(PrintName(playerCharacter) + ": I've met " + PrintName(friend) + ", but we're not very close.", Color.white);
                            uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": That's a shame! Maybe we should go do something together.", Color.white);
                        } else if (rightChoice)
                        {
                            uiHandler.SendDialogMessage(PrintName(playerCharacter) + ": I have not. Maybe you could introduce us to each other?", Color.white);
                            uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": I'll see what I can do!", Color.white);
                        }
                        EmptyLine();
                        FriendshipGain(playerCharacter, conversationPartner, 20);
                        FriendshipGain(friend, conversationPartner, 10);
                        FriendshipGain(playerCharacter, friend, 10);
                        break;
                        default: break;

                }
                break;

            // Only stage 0 prints, and no choice labels are set. Later calls for this id print
            // nothing and only advance the stage.
            case 6: // situation : player goes to conversation partner's house, but there is no answer

                if (currentDialogStage == 0)
                {
                        uiHandler.SendDialogMessage("You knock on " + PrintName(conversationPartner) + "'s door, but there is no answer.", Color.white);
                        uiHandler.SendDialogMessage("It looks like they are not home.", Color.white);
                }
                break;

            // Market scene whose item, choice labels and rewards all follow the friend's highest
            // stat.
            case 7: // item selection situation with a friend

                switch (currentDialogStage)
                {
                    case 0:
                        uiHandler.SendDialogMessage("You run into " + PrintName(conversationPartner) + " at the local marketplace. They are together with "
                                                    + PrintName(friend) + ".", Color.white);
                        uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": Oh, hello, " + PrintName(playerCharacter) + "!", Color.white);

                        // The friend's highest stat picks the item text and the choice labels. For
                        // any other string, no item is described and no choice is set.
                        switch (friend.GetHighestStatType())
                        {
                            case "MAG":
                                uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": " + PrintName(friend) + " is looking to buy a new magic wand, but we can't choose between these two. Maybe you could help us choose?", Color.white);
                                uiHandler.SetDialogChoice("The white one", "The purple one");
                                break;
                            case "FRI":
                                uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": " + PrintName(friend) + " is looking to get a new tea set, but we are spoiled for choice. Could you help us choose?", Color.white);
                                uiHandler.SetDialogChoice("The posh set", "The antique set");
                                break;
                            case "POW":
                                uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": " + PrintName(friend) + " is looking to get a new sword.", Color.white);
                                uiHandler.SendDialogMessage(friend.GetName() + ": How does this one look to you?", Color.white);
                                uiHandler.SetDialogChoice("It's a great blade", "It looks shoddy");
                                break;
                            default:
                                break;
                        }
                        break;
                    case 1:
                        // The stat is read again here, so this branch matches stage 0 as long as
                        // the friend's highest stat is still the same one.
                        switch (friend.GetHighestStatType())
                        {
                            case "MAG":
                                if (leftChoice) 
                                {
                                    uiHandler.SendDialogMessage(PrintName(playerCharacter) + ":The white one looks very capable.", Color.white);
                                    uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": I agree! You should get the white one, " + PrintName(friend) + "!", Color.white);
                                    uiHandler.SendDialogMessage(PrintName(friend) + ": Then it's settled! I'll get the white one.", Color.white);
                                    uiHandler.SendDialogMessage(PrintName(friend) + ": I'm going to go try this wand out. Wanna tag along?", Color.white);
                                } if (rightChoice) 
                                {
                                    uiHandler.SendDialogMessage(PrintName(playerCharacter) + ":The purple one looks like it holds great power", Color.white);
                                    uiHandler.SendDialogMessage(PrintName(friend) + ": You know, I was thinking the same thing. I'll get the purple one.", Color.white);
                                    uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": We should go test this new wand! You should come too, " + PrintName(playerCharacter) + "!", Color.white);
                                }
                                EmptyLine();
                                // Whichever wand was picked, each of the three gains a quarter of
                                // their own MAG; MAG 80 gives 20.
                                XpGain(friend, "MAG", friend.GetMag() / 4);
                                XpGain(playerCharacter, "MAG", playerCharacter.GetMag() / 4);
                                XpGain(conversationPartner, "MAG", conversationPartner.GetMag() / 4);
                                break;
                            case "FRI":
                                if (leftChoice)
                                {
                                    uiHandler.SendDialogMessage(PrintName(playerCharacter) + ":The posh tea set looks most enticing to me", Color.white);
                                    uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": It does, doesn't it! Get the posh one, " + PrintName(friend) + "!", Color.white);
                                    uiHandler.SendDialogMessage(PrintName(friend) + ": Well, I was on the fence, but you've convinced me. I will get the posh set!", Color.white);
                                    uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": We absolutely must test this new tea set in action!", Color.white);

                                }
                                if (rightChoice)
                                {
                                    uiHandler.SendDialogMessage(PrintName(playerCharacter) + ":I like the antique set! It looks like it was made by a master craftsman.", Color.white);
                                    uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": I agree! It is a most beautiful tea set!", Color.white);
                                    uiHandler.SendDialogMessage(PrintName(friend) + ": Both of you agree, huh? I guess I should get the antiques then.", Color.white);
                                    uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": We absolutely must test this new tea set in action!", Color.white);
                                }
                                EmptyLine();
                                // Whichever tea set was picked, each of the three gains a quarter
                                // of their own FRI.
                                XpGain(friend, "FRI", friend.GetFri() / 4);
                                XpGain(playerCharacter, "FRI", playerCharacter.GetFri() / 4);
                                XpGain(conversationPartner, "FRI", conversationPartner.GetFri() / 4);
                                break;
                            case "POW":
                                if (leftChoice)
                                {
                                    uiHandler.SendDialogMessage(PrintName(playerCharacter) + ":It looks masterfully crafted. A great blade.", Color.white);
                                    uiHandler.SendDialogMessage(PrintName(friend) + ": It is great, isn't it? We should go see how it is in action!", Color.white);
                                }
                                if (rightChoice)
                                {
                                    uiHandler.SendDialogMessage(PrintName(playerCharacter) + ":I'm not so sure about it. The steel looks fragile.", Color.white);
                                    uiHandler.SendDialogMessage(PrintName(friend) + ": You think so? Maybe we should keep looking, then.", Color.white);
                                    uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": Good thing you showed up, or " + PrintName(friend) + " would have bought a shoddy blade!", Color.white);
                                }
                                EmptyLine();
                                // Only the friend gains XP here: a third of the player character's
                                // POW, so 60 gives 20.
                                XpGain(friend, "POW", playerCharacter.GetPow() / 3);
                                break;
                            default:
                                break;
                        }
                        // Every stat case, including the default, ends with 15 friendship between
                        // each pair of the three.
                        FriendshipGain(playerCharacter, conversationPartner, 15);
                        FriendshipGain(friend, conversationPartner, 15);
                        FriendshipGain(playerCharacter, friend, 15);
                        break;
                        default: break;
                }
                break;

            // Script with a fishing trip, where the choice decides which stats grow.
            case 8: // player and conversation partner choose how to spend the day

                switch (currentDialogStage)
                {
                    case 0:
                        uiHandler.SendDialogMessage("You visit " + PrintName(conversationPartner) + "'s home, but they are not present.", Color.white);
                        uiHandler.SendDialogMessage("A servant informs you that " + PrintName(conversationPartner) + " has gone fishing.", Color.white);
                        uiHandler.SetDialogChoice("Go to the river", "Wait");
                        break;
                    case 1:
                        if (leftChoice) 
                        { // join them
                            uiHandler.SendDialogMessage("You set out for the river where " + PrintName(conversationPartner) + " has gone fishing.", Color.white);
                            EmptyLine();
                            uiHandler.SendDialogMessage("You spot " + PrintName(conversationPartner) + " pulling fish after fish out of the water. It seems the river is bustling with fish today.", Color.white);
                            uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": Hey, " + PrintName(playerCharacter) + "! The river is overflowing with fish! Come, join me!", Color.white);
                            EmptyLine();
                            uiHandler.SendDialogMessage("You spend the rest of the day fishing with " + PrintName(conversationPartner) + ". When all is said and done, you both return home with buckets full of fresh fish.", Color.white);

                            // Joining the trip gives each side a quarter of their own POW; POW 48
                            // gives 12.
                            XpGain(playerCharacter, "POW", playerCharacter.GetPow() / 4);
                            XpGain(conversationPartner, "POW", conversationPartner.GetPow() / 4);
                        }
                        if (rightChoice)
                        { // wait to receive fish
                            uiHandler.SendDialogMessage("You wait for " + PrintName(conversationPartner) + " to return from their fishing trip.", Color.white);
                            EmptyLine();
                            uiHandler.SendDialogMessage("A few hours later, " + PrintName(conversationPartner) + " returns with a bucket full of fresh fish.", Color.white);
                            uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": Hey, " + PrintName(playerCharacter) + "! The river was generous to me today!", Color.white);
                            uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": Come help me sort out all this fish.", Color.white);
                            EmptyLine();
                            // Waiting gives the player a quarter of their own FRI and the partner
                            // a quarter of their own POW.
                            XpGain(playerCharacter, "FRI", playerCharacter.GetFri() / 4);
                            XpGain(conversationPartner, "POW", conversationPartner.GetPow() / 4);
                        }
                        // Friendship of 20 follows either choice.
                        FriendshipGain(playerCharacter, conversationPartner, 20);
                        break;
                    default: break;
                }
                break;
            // Library scene with no choice: everything resolves at stage 0, and later calls for
            // this id print nothing.
            case 9: // situation : player and conversation partner meet at library

                if (currentDialogStage == 0)
                {
                    uiHandler.SendDialogMessage("You bump into " + PrintName(conversationPartner) + " at the library.", Color.white);
                    uiHandler.SendDialogMessage("They seem to be studying classical texts.", Color.white);
                    // Strictly higher player MAG selects the tutoring branch; equal values take
                    // the else branch. With player MAG 70 and partner MAG 40, the player gains
                    // 40/4 = 10, the partner gains 70/3 = 23, and friendship grows by 20.
                    if(playerCharacter.GetMag() > conversationPartner.GetMag())
                    {
                        uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": Hey, " + PrintName(playerCharacter) + "! I'm trying to understand this text, but it's all gibberish to me!", Color.white);
                        uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": You're better than me at this, could you help me out?", Color.white);
                        EmptyLine();
                        uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": That was enlightening! Thanks for your help, " + PrintName(playerCharacter) + "!", Color.white);
                        uiHandler.SendDialogMessage(PrintName(playerCharacter) + ": No problem! If you need any further help, don't be afraid to ask me!", Color.white);
                        XpGain(playerCharacter, "MAG", conversationPartner.GetMag() / 4);
                        XpGain(conversationPartner, "MAG", playerCharacter.GetMag() / 3);
                        FriendshipGain(playerCharacter, conversationPartner, 20);
                    } else {
                        uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": Hey, " + PrintName(playerCharacter) + "! I'm trying to understand this text, but it's all gibberish to me!", Color.white);
                        uiHandler.SendDialogMessage(PrintName(playerCharacter) + ": It doesn't make any sense to me, either. Maybe we should look for some lighter reading material.", Color.white);
                        uiHandler.SendDialogMessage("You look for some reading material that is more intelligible to you.", Color.white);
                        EmptyLine();
                        // Each side gains from their own MAG. With player MAG 40 and partner MAG
                        // 60, the player gains 8, the partner 15, and friendship grows by only 10.
                        XpGain(playerCharacter, "MAG", playerCharacter.GetMag() / 5);
                        XpGain(conversationPartner, "MAG", conversationPartner.GetMag() / 4);
                        FriendshipGain(playerCharacter, conversationPartner, 10);
                    }


                }
                break;
            // Custom script reached only through CustomDialogue for officer 3. Both stages compare
            // the player character's stored name against one fixed name to choose between two sets
            // of lines.
            case 10: // trixie custom dialog

                switch (currentDialogStage)
                {
                    case 0:
                        // Exact, case-sensitive string comparison: a leader with any other name
                        // gets the first set of lines.
                        if(playerCharacter.GetName() != "Starlight Glimmer")
                        {
                            // player is not helping trixie run her magic tricks
                            uiHandler.SendDialogMessage("You knock on the door of " + OfficerColoredText(conversationPartner, "Trixie")+ "'s wagon.", Color.white);
                            uiHandler.SendDialogMessage("You hear a loud bang. Moments later, the door bursts open, revealing a cloud of smoke. " + OfficerColoredText(conversationPartner, "Trixie") + " looks a bit dishevelled.", Color.white);
                            uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": " + OfficerColoredText(conversationPartner, "The Great and Powerful Trixie") + " was not expecting any visitors today.", Color.white);
                            uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": What do you want, " + PrintName(playerCharacter) + "?", Color.white);

                        } else {
                            // player is helping trixie run her magic tricks
                            uiHandler.SendDialogMessage("You knock on the door of " + OfficerColoredText(conversationPartner, "Trixie") + "'s wagon.", Color.white);
                            uiHandler.SendDialogMessage("You hear a loud bang. Moments later, the door bursts open, revealing a cloud of smoke. " + OfficerColoredText(conversationPartner, "Trixie") + " looks a bit dishevelled.", Color.white);
                            uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": There you are, " + OfficerColoredText(playerCharacter, "Starlight") + "! I need your help with the new act, I can't get this trick to work...", Color.white);
                        }
                        // can use this trick to make any dialog more personal for a character
                        uiHandler.SetDialogChoice("Offer help", "Invite for tea");
                        break;
                    case 1:
                        if (leftChoice)
                        {
                            // The same name test as stage 0, so the wording stays consistent
                            // across both stages.
                            if (playerCharacter.GetName() != "Starlight Glimmer")
                            {
                                uiHandler.SendDialogMessage(PrintName(playerCharacter) + ": It looks like you could use some help. Is there anything I can do for you?", Color.white);
                                uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": " + OfficerColoredText(conversationPartner, "Trixie") + " is working on a new act. Since her usual assistant isn't here, perhaps you could...", Color.white);
                                uiHandler.SendDialogMessage("You assist " + OfficerColoredText(conversationPartner, "Trixie") + " in her practice. You don't really understand what's happening, but she looks pleased.", Color.white);
                            } else {
                                uiHandler.SendDialogMessage(PrintName(playerCharacter) + ": I'm here to help! What do you need, " + OfficerColoredText(conversationPartner, "Trix") + "?", Color.white);
                                uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": Follow me, and I'll show you. I need you to...", Color.white);
                                uiHandler.SendDialogMessage("You assist " + OfficerColoredText(conversationPartner, "Trixie") + " in her practice. With your help, her new trick could fool even Hoofdini himself.", Color.white);
                            }
                            EmptyLine();
                        }
                        if (rightChoice)
                        {
                            if (playerCharacter.GetName() != "Starlight Glimmer")
                            {
                                uiHandler.SendDialogMessage(PrintName(playerCharacter) + ": I was thinking we should go out for tea. You look like you could use a break.", Color.white);
                                uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": " + OfficerColoredText(conversationPartner, "Trixie") + " does not really have time for tea, but she could use a break...", Color.white);
                                EmptyLine();
                                uiHandler.SendDialogMessage("You enjoy a cup of tea with " + OfficerColoredText(conversationPartner, "Trixie") + ". All the while, she boasts about how her new show is going to change the world.", Color.white);
                            } else {
                                uiHandler.SendDialogMessage(PrintName(playerCharacter) + ": " + OfficerColoredText(conversationPartner, "Trixie") + ", you need a break. Come, let's go drink some tea.", Color.white);
                                uiHandler.SendDialogMessage(PrintName(conversationPartner) + ": I guess you're right, " + OfficerColoredText(playerCharacter, "Starlight") + ". Let's go.", Color.white);
                                EmptyLine();
                                uiHandler.SendDialogMessage("You enjoy a cup of tea with " + OfficerColoredText(conversationPartner, "Trixie") + ". You discuss the new tricks and come up with some helpful suggestions.", Color.white);
                            }

                        }
                        // Both options give only a friendship gain of 20; this script awards no
                        // XP.
                        FriendshipGain(playerCharacter, conversationPartner, 20);
                        break;
                        default: break;
                }

                break;
                // Id 11 has no lines. A call with it prints nothing but still advances the stage.
                case 11: // base format for friend-based discussion

                break;

            // Reached for -1, for ids without a case, and when GenericDialogue left the id
            // unchanged. It prints the current id so the failing value shows in the panel.
            default:
                uiHandler.SendDialogMessage("Sumireko Usami: Something broke, and there is no dialogue event.", Color.white);
                uiHandler.SendDialogMessage("Sumireko Usami: Sorry.", Color.white);
                uiHandler.SendDialogMessage("Sumireko Usami: The current dialog id is "+ currentDialogId + ".", Color.white);
                uiHandler.SendDialogMessage("Sumireko Usami: You can pass that along to whoever you downloaded this mess from.", Color.white);
                break;
        }
        // Advancing after the switch means each call runs one stage's content once, and the next
        // call moves to the following stage. Ids with no case for the new stage keep counting
        // upward without printing.
        currentDialogStage++;
    }



}
