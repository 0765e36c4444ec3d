/*
 * Tracks diplomacy between players as four nested dictionaries keyed by player id, each holding a
 * value for an ordered pair (first id, second id). Proposals are queued with MakeProposal and
 * resolved one sender per ProcessProposal call. Human receivers get a popup, while computer
 * receivers accept or refuse based on relation thresholds and node counts. DiploTurnChanged counts
 * ceasefires down and drifts relations each turn, and every relation change made through
 * ModifyRelation also spills part of the change onto third players. The getters insert a default
 * entry for a missing pair, so reading can grow the dictionaries.
 */
using UnityEngine;
using System.Collections.Generic;

public class DiplomacyHandler : MonoBehaviour
{
    /// <summary>
    /// relationDict[a][b] is a's relation toward b; it starts at 0 and has no clamp here, so it can
    /// grow or shrink without bound.
    /// </summary>
    public Dictionary<int, Dictionary<int, int>> relationDict = new Dictionary<int, Dictionary<int, int>>();
    /// <summary>
    /// proposalQueue[sender][receiver] holds the pending proposal id, so a sender holds at most one
    /// proposal per receiver.
    /// </summary>
    public Dictionary<int, Dictionary<int, int>> proposalQueue = new Dictionary<int, Dictionary<int, int>>();
    /// <summary>
    /// ceasefireDict[a][b] is 0 for war, 999 for a permanent alliance, and otherwise the turns left
    /// on a ceasefire; proposals set both directions together, but each direction is counted down
    /// on its own.
    /// </summary>
    public Dictionary<int, Dictionary<int, int>> ceasefireDict = new Dictionary<int, Dictionary<int, int>>();
    /// <summary>
    /// demandedOfficerDict[sender][receiver] is the officer id attached to the matching proposal,
    /// or -1 when there is none.
    /// </summary>
    public Dictionary<int, Dictionary<int, int>> demandedOfficerDict = new Dictionary<int, Dictionary<int, int>>();

    public GameHandler gameHandler;
    public PlayerHandler playerHandler;
    public UiHandler uiHandler;
    public OfficerHandler officerHandler;

    /// <summary>
    /// Registers a player by giving it fresh inner dictionaries, replacing any it had, and pairing
    /// it with every player already in relationDict at relation 0, at war, and with no demanded
    /// officer. Its empty proposalQueue entry means ProcessProposal may later pick it as a sender
    /// with nothing to resolve and just remove it.
    /// </summary>
    public void AddPlayer(int newPlayerId)
    {
        proposalQueue[newPlayerId] = new Dictionary<int, int>();
        ceasefireDict[newPlayerId] = new Dictionary<int, int>();
        demandedOfficerDict[newPlayerId] = new Dictionary<int, int>();
        relationDict[newPlayerId] = new Dictionary<int, int>();
        // The new id is already a key here, so the check skips pairing it with itself; every other
        // key must also exist in ceasefireDict and demandedOfficerDict, or the lookups below
        // throw.
        foreach (int i in relationDict.Keys)
        {
            if (newPlayerId != i)
            {
                relationDict[i][newPlayerId] = 0;
                relationDict[newPlayerId][i] = 0;
                ceasefireDict[i][newPlayerId] = 0;
                ceasefireDict[newPlayerId][i] = 0;
                demandedOfficerDict[i][newPlayerId] = -1;
                demandedOfficerDict[newPlayerId][i] = -1;
            }
        }
    }
    /// <summary>
    /// Adds amount to idOf's relation toward idTowards, creating missing entries as 0, then adjusts
    /// how each other player feels about idTowards.
    /// </summary>
    public void ModifyRelation(int idOf, int idTowards, int amount)
    {
        if (!relationDict.ContainsKey(idOf))
        {
            relationDict[idOf] = new Dictionary<int, int>();
        }
        if (!relationDict[idOf].ContainsKey(idTowards))
        {
            relationDict[idOf][idTowards] = 0;
        }
        relationDict[idOf][idTowards] += amount;
        foreach (int playerId in relationDict.Keys)
        {
            if (playerId != idOf && playerId != idTowards)
            {
                if (!relationDict.ContainsKey(playerId))
                {
                    relationDict[playerId] = new Dictionary<int, int>();
                }

                if (!relationDict[playerId].ContainsKey(idTowards))
                {
                    relationDict[playerId][idTowards] = 0;
                }
                int subRelation = relationDict[playerId][idTowards];
                // Spillover per third player, truncated toward zero by the int cast: an ally of
                // idTowards takes 60%, a player already positive toward it takes 10%, a negative
                // one moves 10% the opposite way, and one at exactly 0 is unchanged. For amount 25
                // that gives +15, +2 and -2; for amount 5 it gives +3, 0 and 0. GetDiploStatus
                // reads idTowards's side of the pair and may add a default entry.
                if (GetDiploStatus(idTowards, playerId) == "Ally")
                {
                    relationDict[playerId][idTowards] += (int)((amount) * 0.6);
                }
                else if (subRelation > 0)
                {
                    relationDict[playerId][idTowards] += (int)((amount) * 0.1);
                }
                else if (subRelation < 0)
                {
                    relationDict[playerId][idTowards] += (int)((amount) * (-0.1));
                }
            }
        }
    }

    /// <summary>
    /// Returns idOf's relation toward idTowards, storing 0 for a pair never seen before.
    /// </summary>
    public int GetRelation(int idOf, int idTowards)
    {
        if (!relationDict.ContainsKey(idOf))
        {
            relationDict[idOf] = new Dictionary<int, int>();
        }
        if (!relationDict[idOf].ContainsKey(idTowards))
        {
            relationDict[idOf][idTowards] = 0;
        }

        return relationDict[idOf][idTowards];
    }

    /// <summary>
    /// Resolves every queued proposal from one sender and removes that sender from the queue.
    /// Returns true only when the queue is empty, otherwise false after handling that single
    /// sender. Proposal ids 1 to 9 have outcomes below; any other id is dropped without effect.
    /// </summary>
    public bool ProcessProposal()
    {
        List<int> allPlayerIds = new List<int>(proposalQueue.Keys);
        if (allPlayerIds.Count == 0)
        {
            return true;
        }
        // The sender is whichever key the dictionary enumerates first, which is not guaranteed to
        // match the order in which proposals were made.
        int currentPlayerId = allPlayerIds[0];
        foreach (int playerId in proposalQueue[currentPlayerId].Keys)
        {
            // A human receiver only gets the popup and a request for input; the proposal is not
            // applied here, and it is still removed from the queue along with the rest.
            if (playerHandler.GetPlayer(playerId).isHuman)
            {
                uiHandler.DisplayProposalPopup(proposalQueue[currentPlayerId][playerId], currentPlayerId, demandedOfficerDict[currentPlayerId][playerId]);
                gameHandler.PlayerInputRequired();
            }
            else
            {
                if (!relationDict.ContainsKey(playerId))
                {
                    relationDict[playerId] = new Dictionary<int, int>();
                }
                // Most decisions below depend on the receiver's relation toward the sender; this
                // lookup expects the pair to exist already, as AddPlayer or an earlier relation
                // call would have created it.
                int relationTowards = relationDict[playerId][currentPlayerId];
                switch (proposalQueue[currentPlayerId][playerId])
                {
                    default:
                        break;
                    // 12-turn ceasefire, accepted at relation -20 or higher, so even a mildly
                    // hostile receiver agrees.
                    case 1:
                        {
                            if (relationTowards >= -20)
                            {
                                ceasefireDict[currentPlayerId][playerId] = 12;
                                ceasefireDict[playerId][currentPlayerId] = 12;
                                string s = playerHandler.GetPlayer(currentPlayerId).GetFactionLeader().GetName() + " has signed a 12 turn ceasefire with " + playerHandler.GetPlayer(playerId).GetFactionLeader().GetName() + "!";
                                uiHandler.LogMessage(s, playerHandler.GetPlayerColor(currentPlayerId));

                            }
                            break;
                        }
                    // 24-turn ceasefire, which needs a relation above 50.
                    case 2:
                        {
                            if (relationTowards > 50)
                            {
                                ceasefireDict[currentPlayerId][playerId] = 24;
                                ceasefireDict[playerId][currentPlayerId] = 24;
                                string s = playerHandler.GetPlayer(currentPlayerId).GetFactionLeader().GetName() + " has signed a 24 turn ceasefire with " + playerHandler.GetPlayer(playerId).GetFactionLeader().GetName() + "!";
                                uiHandler.LogMessage(s, playerHandler.GetPlayerColor(currentPlayerId));
                            }
                            break;
                        }
                    // Alliance, stored as the 999 value that DiploTurnChanged never counts down;
                    // it needs a relation above 150.
                    case 3:
                        {
                            if (relationTowards > 150)
                            {
                                ceasefireDict[currentPlayerId][playerId] = 999;
                                ceasefireDict[playerId][currentPlayerId] = 999;
                                string s = playerHandler.GetPlayer(currentPlayerId).GetFactionLeader().GetName() + " has entered a permanent alliance with " + playerHandler.GetPlayer(playerId).GetFactionLeader().GetName() + "!";
                                uiHandler.LogMessage(s, playerHandler.GetPlayerColor(currentPlayerId));
                            }
                            break;
                        }
                    // Integration, which needs a relation above 100: all of the receiver's nodes
                    // and officers move to the sender, and the receiver is reported defeated to
                    // the game handler.
                    case 4:
                        {
                            if (relationTowards > 100)
                            {
                                Player losingPlayer = playerHandler.GetPlayer(playerId);
                                Player gainingPlayer = playerHandler.GetPlayer(currentPlayerId);
                                // Both loops run over copies of the lists, so any changes SetOwner
                                // or RemoveOfficer make to the originals cannot disturb the
                                // enumeration.
                                foreach (Node node in new List<Node>(losingPlayer.ownedNodes))
                                {
                                    node.SetOwner(gainingPlayer);
                                }
                                foreach (Officer officer in new List<Officer>(losingPlayer.officers))
                                {
                                    losingPlayer.RemoveOfficer(officer);
                                    gainingPlayer.AddOfficer(officer);
                                }
                                string s = playerHandler.GetPlayer(currentPlayerId).GetFactionLeader().GetName() + " has integrated " + playerHandler.GetPlayer(playerId).GetFactionLeader().GetName() + " into their faction!";
                                uiHandler.LogMessage(s, playerHandler.GetPlayerColor(currentPlayerId));
                                gameHandler.PlayerDefeated(losingPlayer, gainingPlayer);
                            }
                            break;
                        }
                    // Cancels an alliance with no acceptance check, leaving a 10-turn ceasefire in
                    // both directions instead of dropping straight to war.
                    case 5:
                        {
                            ceasefireDict[currentPlayerId][playerId] = 10;
                            ceasefireDict[playerId][currentPlayerId] = 10;
                            string s = "The alliance between " + playerHandler.GetPlayer(currentPlayerId).GetFactionLeader().GetName() + " and " + playerHandler.GetPlayer(playerId).GetFactionLeader().GetName() + " has been cancelled!";
                            uiHandler.LogMessage(s, playerHandler.GetPlayerColor(currentPlayerId));
                            break;
                        }
                    // Gift of 1000 gold, always accepted: the receiver gains the gold and its
                    // relation toward the sender rises by 25, with spillover. No gold is taken
                    // from the sender here.
                    case 6:
                        {
                            playerHandler.GetPlayer(playerId).ModifyGold(1000);
                            ModifyRelation(playerId, currentPlayerId, 25);
                            break;
                        }
                    // Moves the demanded officer from the sender to the receiver unconditionally
                    // and raises the receiver's relation toward the sender by 25.
                    case 7:
                        {
                            playerHandler.GetPlayer(currentPlayerId).RemoveOfficer(officerHandler.GetOfficerById(demandedOfficerDict[currentPlayerId][playerId]));
                            playerHandler.GetPlayer(playerId).AddOfficer(officerHandler.GetOfficerById(demandedOfficerDict[currentPlayerId][playerId]));
                            ModifyRelation(playerId, currentPlayerId, 25);
                            break;
                        }
                    // Demand for 1000 gold. The receiver pays only if it holds at least 1000 and
                    // either likes the sender (relation above 50) or is outsized by it. Paying
                    // raises the sender's relation by 10 and lowers the receiver's by 25; refusing
                    // lowers both by 25.
                    case 8:
                        {
                            if (playerHandler.GetPlayer(playerId).GetGold() >= 1000)
                            {
                                if (GetRelation(playerId, currentPlayerId) > 50)
                                {
                                    playerHandler.GetPlayer(currentPlayerId).ModifyGold(1000);
                                    playerHandler.GetPlayer(playerId).ModifyGold(-1000);
                                    ModifyRelation(currentPlayerId, playerId, 10);
                                    ModifyRelation(playerId, currentPlayerId, -25);
                                    break;
                                }
                                // Outsized means the sender's node count exceeds the receiver's
                                // count plus a third of it, using integer division: a receiver
                                // with 9 nodes gives 9 + 3 = 12, so the sender needs 13 or more.
                                if (playerHandler.GetPlayer(playerId).ownedNodes.Count + playerHandler.GetPlayer(playerId).ownedNodes.Count / 3 < playerHandler.GetPlayer(currentPlayerId).ownedNodes.Count)
                                {
                                    playerHandler.GetPlayer(currentPlayerId).ModifyGold(1000);
                                    playerHandler.GetPlayer(playerId).ModifyGold(-1000);
                                    ModifyRelation(currentPlayerId, playerId, 10);
                                    ModifyRelation(playerId, currentPlayerId, -25);
                                    break;
                                }
                                ModifyRelation(currentPlayerId, playerId, -25);
                                ModifyRelation(playerId, currentPlayerId, -25);
                                break;
                            }
                            ModifyRelation(currentPlayerId, playerId, -25);
                            ModifyRelation(playerId, currentPlayerId, -25);
                            break;
                        }
                    // Demand for an officer, accepted when the sender's nodes exceed the
                    // receiver's plus a fifth and the receiver's relation is above -30. For a
                    // receiver with 10 nodes that is 10 + 2 = 12, so the sender needs 13.
                    // Accepting moves the officer, raises the sender's relation by 25 and lowers
                    // the receiver's by 25; any refusal lowers both by 25.
                    case 9:
                        {
                            if (playerHandler.GetPlayer(playerId).ownedNodes.Count + playerHandler.GetPlayer(playerId).ownedNodes.Count / 5 < playerHandler.GetPlayer(currentPlayerId).ownedNodes.Count)
                            {
                                if (relationTowards > -30)
                                {
                                    playerHandler.GetPlayer(playerId).RemoveOfficer(officerHandler.GetOfficerById(demandedOfficerDict[currentPlayerId][playerId]));
                                    playerHandler.GetPlayer(currentPlayerId).AddOfficer(officerHandler.GetOfficerById(demandedOfficerDict[currentPlayerId][playerId]));
                                    ModifyRelation(currentPlayerId, playerId, 25);
                                    ModifyRelation(playerId, currentPlayerId, -25);
                                    break;
                                }
                                ModifyRelation(currentPlayerId, playerId, -25);
                                ModifyRelation(playerId, currentPlayerId, -25);
                                break;
                            }
                            ModifyRelation(currentPlayerId, playerId, -25);
                            ModifyRelation(playerId, currentPlayerId, -25);
                            break;
                        }
                }
            }
        }
        // Removal happens after all receivers, including human ones, have been handled, so a
        // sender's proposals are not processed again on the next call.
        proposalQueue.Remove(currentPlayerId);

        return false;
    }
    /// <summary>
    /// Runs two passes: first it counts every non-alliance ceasefire down by one, stopping at 0,
    /// then it adjusts the relation for each ordered pair of players.
    /// </summary>
    public void DiploTurnChanged()
    {
        foreach (int player1Id in ceasefireDict.Keys)
        {
            foreach (int player2Id in ceasefireDict.Keys)
            {
                if (player1Id != player2Id)
                {
                    if (!ceasefireDict.ContainsKey(player1Id))
                    {
                        ceasefireDict[player1Id] = new Dictionary<int, int>();
                    }
                    if (!ceasefireDict[player1Id].ContainsKey(player2Id))
                    {
                        ceasefireDict[player1Id][player2Id] = 0;
                    }
                    int cease = ceasefireDict[player1Id][player2Id];
                    if (cease != 999)
                    {
                        int newVal = cease - 1;
                        if (newVal < 0)
                        {
                            newVal = 0;
                        }
                        ceasefireDict[player1Id][player2Id] = newVal;
                    }
                }
            }
        }
        // Each change goes through ModifyRelation, so every step here also spills onto third
        // players, and the order in which pairs are visited can affect the final numbers.
        foreach (int player1Id in relationDict.Keys)
        {
            foreach (int player2Id in relationDict.Keys)
            {
                if (player1Id != player2Id)
                {
                    // Any nonzero ceasefire, alliances included, adds 5. Otherwise the relation
                    // drifts back toward 0: positive values lose 1 and negative ones gain 2, so -1
                    // becomes +1 while +1 becomes 0.
                    if (HasCeasefire(player1Id, player2Id))
                    {
                        ModifyRelation(player1Id, player2Id, 5);
                    }
                    else
                    {
                        int rel = GetRelation(player1Id, player2Id);
                        if (rel != 0)
                        {
                            if (rel > 0)
                            {
                                ModifyRelation(player1Id, player2Id, -1);
                            }
                            else
                            {
                                ModifyRelation(player1Id, player2Id, 2);
                            }
                        }
                    }
                    // Each "Honest" or "Friendly" trait on player2's faction leader adds 2 to
                    // player1's relation toward player2, whatever the diplomatic state.
                    foreach (string trait in playerHandler.GetPlayer(player2Id).factionLeader.traits)
                    {
                        switch (trait)
                        {
                            default:
                                break;
                            case "Honest":
                                ModifyRelation(player1Id, player2Id, 2);
                                break;
                            case "Friendly":
                                ModifyRelation(player1Id, player2Id, 2);
                                break;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// True for any nonzero value, so an alliance (999) counts as a ceasefire; a missing pair is
    /// stored as 0 and reads as war.
    /// </summary>
    public bool HasCeasefire(int player1, int player2)
    {
        if (!ceasefireDict.ContainsKey(player1))
        {
            ceasefireDict[player1] = new Dictionary<int, int>();
        }
        if (!ceasefireDict[player1].ContainsKey(player2))
        {
            ceasefireDict[player1][player2] = 0;
        }
        if (ceasefireDict[player1][player2] != 0)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Queues a proposal; a second proposal to the same receiver before processing replaces the
    /// first, along with its officer id. The receiver needs no existing entry.
    /// </summary>
    public void MakeProposal(int sender, int receiver, int proposalId, int officerId = -1)
    {
        if (!proposalQueue.ContainsKey(sender))
        {
            proposalQueue[sender] = new Dictionary<int, int>();
        }
        if (!demandedOfficerDict.ContainsKey(sender))
        {
            demandedOfficerDict[sender] = new Dictionary<int, int>();
        }
        demandedOfficerDict[sender][receiver] = officerId;
        proposalQueue[sender][receiver] = proposalId;
    }
    /// <summary>
    /// Maps player1's ceasefire value toward player2 to "Ally" for 999, "War" for 0, or "Ceasefire
    /// " followed by the turns left, such as "Ceasefire 7". ModifyRelation relies on the exact
    /// "Ally" text.
    /// </summary>
    public string GetDiploStatus(int player1, int player2)
    {
        if (!ceasefireDict.ContainsKey(player1))
        {
            ceasefireDict[player1] = new Dictionary<int, int>();
        }
        if (!ceasefireDict[player1].ContainsKey(player2))
        {
            ceasefireDict[player1][player2] = 0;
        }

        int diplomacyStatus = ceasefireDict[player1][player2];
        if (diplomacyStatus == 999)
        {
            return "Ally";
        }
        else if (diplomacyStatus == 0)
        {
            return "War";
        }
        else
        {
            return "Ceasefire " + diplomacyStatus;
        }
    }
    /// <summary>
    /// Returns the raw ceasefire value (0, 999 or the turns left), creating a 0 entry for an unseen
    /// pair.
    /// </summary>
    public int GetCeasefireInt(int player1, int player2)
    {
        if (!ceasefireDict.ContainsKey(player1))
        {
            ceasefireDict[player1] = new Dictionary<int, int>();
        }
        if (!ceasefireDict[player1].ContainsKey(player2))
        {
            ceasefireDict[player1][player2] = 0;
        }

        return ceasefireDict[player1][player2];
    }
    /// <summary>
    /// Replaces all four tables with the given dictionary objects themselves rather than copies, so
    /// later changes made here alter those same objects.
    /// </summary>
    public void LoadGame(Dictionary<int, Dictionary<int, int>> loadRelationDict, Dictionary<int, Dictionary<int, int>> loadProposalQueue, Dictionary<int, Dictionary<int, int>> loadCeasefireDict, Dictionary<int, Dictionary<int, int>> loadDemandedOfficerDict)
    {
        relationDict = loadRelationDict;
        proposalQueue = loadProposalQueue;
        ceasefireDict = loadCeasefireDict;
        demandedOfficerDict = loadDemandedOfficerDict;
    }
}
