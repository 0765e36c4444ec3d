/*
 * Builds the diplomacy window for one faction and the popup that shows the player an incoming
 * proposal. DisplayDiplomacy rebuilds two lists from prefabs, a faction list and a row of
 * relations per other faction, and each row's button calls DisplayDiplomacy again for its faction.
 * It then shows proposal buttons only when the viewed faction is not human, has not been sent a
 * proposal this turn and observer mode is off. Each button charges gold where a price is set,
 * calls diplomacyHandler.MakeProposal with a numeric kind, adds the faction to
 * proposalsSentThisTurn and redraws, which hides the buttons for that faction.
 * DisplayProposalPopup maps the same kinds to a message and to accept and refuse handlers that
 * change ceasefireDict, gold, officers or relations.
 */
using System.Collections.Generic;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
 
public partial class UiHandler : MonoBehaviour
{
	/// <summary>
	/// Redraws the whole window each call, so any button inside it can refresh the view by calling
	/// this method again with a faction id.
	/// </summary>
	public void DisplayDiplomacy(int factionId)
	{
		// The id 999 is swapped for the current player's id outside observer mode; in observer
		// mode it is used as given.
		if (factionId == 999 && observerMode == false)
		{
			factionId = gameHandler.GetCurrentPlayer().GetPlayerId();
		}
		diploCurrentlyViewedFaction = factionId;
		diplomacyWindow.gameObject.SetActive(true);
		Dictionary<int, Player> players = playerHandler.players;
		// Indexing the dictionary throws KeyNotFoundException if the id has no player, so callers
		// must pass an existing id.
		Player currentPlayer = players[factionId];

		//delete old list of players
		foreach (Transform child in diploFactionList)
		{
			// Unity's Destroy is deferred to the end of the frame, so removing children while
			// enumerating the transform does not disturb the loop.
			GameObject.Destroy(child.gameObject);
		}
		foreach (Player player in players.Values)
		{
			// Players with id 999 and defeated players are left out; unlike the relation list
			// below, this list includes the viewed faction itself.
			if (player.GetPlayerId() != 999 && player.defeated == false)
			{
				GameObject descriptor = Instantiate(FriendListing, new Vector3(0, 0, 0), Quaternion.identity);
				descriptor.transform.SetParent(diploFactionList);
				descriptor.transform.GetComponent<TextMeshProUGUI>().text = player.GetFactionLeader().GetName();
				descriptor.transform.GetComponent<TextMeshProUGUI>().color = player.GetPlayerColor();
				// The foreach variable is a fresh copy on each pass, so each lambda opens the
				// faction of its own row rather than the last one.
				descriptor.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() => { sfxHandler.PlaySound("click"); DisplayDiplomacy(player.GetPlayerId()) ; });

				// SetParent keeps world scale by default and so changes the local scale; resetting
				// it to 1 keeps the listing at prefab size.
				descriptor.transform.localScale = new Vector3(1, 1, 1);
			}
		}

		diplomacyWindow.Find("FactionHeader").transform.GetComponent<TextMeshProUGUI>().text = players[factionId].GetFactionLeader().GetName();
		diplomacyWindow.Find("FactionHeader").transform.GetComponent<TextMeshProUGUI>().color = players[factionId].GetPlayerColor();

		//delete old list of relations
		foreach (Transform child in diploRelationList)
		{
			GameObject.Destroy(child.gameObject);
		}
		foreach (Player player in players.Values)
		{
			if (player.GetPlayerId() != 999 && player.defeated == false && player.GetPlayerId() != currentPlayer.GetPlayerId())
			{
				GameObject descriptor = Instantiate(RelationListing, new Vector3(0, 0, 0), Quaternion.identity);
				descriptor.transform.SetParent(diploRelationList);

				descriptor.transform.Find("FactionLeaderName").GetComponent<TextMeshProUGUI>().text = player.GetFactionLeader().GetName();	
				descriptor.transform.Find("FactionLeaderName").GetComponent<TextMeshProUGUI>().color = player.GetPlayerColor();
				// Our opinion is read as GetRelation(other, viewed) and their opinion with the
				// arguments swapped; keep this order if the columns are changed.
				descriptor.transform.Find("OurOpinion").GetComponent<TextMeshProUGUI>().text = diplomacyHandler.GetRelation(player.GetPlayerId(), factionId).ToString();
				descriptor.transform.Find("TheirOpinion").GetComponent<TextMeshProUGUI>().text = diplomacyHandler.GetRelation(factionId, player.GetPlayerId()).ToString();
				descriptor.transform.Find("CeasefireValue").GetComponent<TextMeshProUGUI>().text = diplomacyHandler.GetDiploStatus(player.GetPlayerId(), factionId);

				descriptor.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() => { sfxHandler.PlaySound("click"); DisplayDiplomacy(player.GetPlayerId()); });
				descriptor.transform.localScale = new Vector3(1,1,1);
			}
		}

		// Here currentPlayer is the viewed faction and humanPlayer is the player acting, so every
		// proposal below goes from humanPlayer to currentPlayer.
		if (currentPlayer.isHuman == false && !proposalsSentThisTurn.Contains(currentPlayer.GetPlayerId()) && !observerMode) 
		{
			Player humanPlayer = gameHandler.GetCurrentPlayer();
			// All ceasefire buttons and their header are hidden first, so only those the ally
			// state and relation thresholds below turn on stay visible.
			ceasefire12Button.gameObject.SetActive(false);
			ceasefire24Button.gameObject.SetActive(false);
			ceasefirePermanentButton.gameObject.SetActive(false);
			ceasefireHeader.gameObject.SetActive(false);
			
			// 999 is the value that accepting proposal 3 writes into ceasefireDict, so this branch
			// shows the allied options: Cancel, which sends kind 5, and Integrate.
			if (diplomacyHandler.GetCeasefireInt(humanPlayer.GetPlayerId() , currentPlayer.GetPlayerId()) == 999)
			{
				allyHeader.gameObject.SetActive(true);
				diploAllyButtons.gameObject.SetActive(true);
				ceasefire12Button.gameObject.SetActive(false);
				ceasefire24Button.gameObject.SetActive(false);
				ceasefirePermanentButton.gameObject.SetActive(true);
				ceasefirePermanentButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "Cancel";
				// The buttons persist between calls, so old listeners are removed before new ones
				// are added; otherwise one click would fire every handler from earlier views.
				ceasefirePermanentButton.onClick.RemoveAllListeners();
				ceasefirePermanentButton.onClick.AddListener(() => { 
					sfxHandler.PlaySound("click");
					if (humanPlayer.GetGold() >= 500)
					{
						humanPlayer.ModifyGold(-500);
						diplomacyHandler.MakeProposal(humanPlayer.GetPlayerId(), currentPlayer.GetPlayerId(), 5);
						proposalsSentThisTurn.Add(currentPlayer.GetPlayerId());
						DisplayDiplomacy(currentPlayer.GetPlayerId()); 
					}
				});
				
				integrateButton.gameObject.SetActive(true);
				integrateButton.onClick.RemoveAllListeners();
				// The price is appended with no space, so a faction owning 3 nodes gives the label
				// "Integrate3000".
				integrateButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "Integrate" + (currentPlayer.ownedNodes.Count * 1000).ToString();
				integrateButton.onClick.AddListener(() => { 
					sfxHandler.PlaySound("click");
					// The price is recomputed from the node count at click time, not taken from
					// the label, so it follows any change in owned nodes.
					if (humanPlayer.GetGold() >= currentPlayer.ownedNodes.Count * 1000)
					{
						humanPlayer.ModifyGold(-currentPlayer.ownedNodes.Count * 1000);
						diplomacyHandler.MakeProposal(humanPlayer.GetPlayerId(), currentPlayer.GetPlayerId(), 4);
						proposalsSentThisTurn.Add(currentPlayer.GetPlayerId());
						DisplayDiplomacy(currentPlayer.GetPlayerId()); 
					}
				});
			}
			else 
			{
				diploAllyButtons.gameObject.SetActive(false);
			}
			
			// Thresholds on this relation value: above -40 shows the 12-turn ceasefire, above 50
			// the 24-turn one, above 150 the alliance. For example, a relation of 60 shows both
			// ceasefires but not the alliance.
			int relation = diplomacyHandler.GetRelation(humanPlayer.GetPlayerId(), currentPlayer.GetPlayerId());
			if (relation > -40)
			{
				ceasefireHeader.gameObject.SetActive(true);
				ceasefire12Button.gameObject.SetActive(true);
				
				ceasefire12Button.onClick.RemoveAllListeners();
				ceasefire12Button.onClick.AddListener(() => { 
					sfxHandler.PlaySound("click");
					if (humanPlayer.GetGold() >= 500)
					{
						humanPlayer.ModifyGold(-500);
						diplomacyHandler.MakeProposal(humanPlayer.GetPlayerId(), currentPlayer.GetPlayerId(), 1);
						proposalsSentThisTurn.Add(currentPlayer.GetPlayerId());
						DisplayDiplomacy(currentPlayer.GetPlayerId()); 
					}
				});
			}
			if (relation > 50)
			{
				ceasefire24Button.gameObject.SetActive(true);

				ceasefire24Button.onClick.RemoveAllListeners();
				ceasefire24Button.onClick.AddListener(() => { 
					sfxHandler.PlaySound("click");
					if (humanPlayer.GetGold() >= 500)
					{
						humanPlayer.ModifyGold(-500);
						diplomacyHandler.MakeProposal(humanPlayer.GetPlayerId(), currentPlayer.GetPlayerId(), 2);
						proposalsSentThisTurn.Add(currentPlayer.GetPlayerId());
						DisplayDiplomacy(currentPlayer.GetPlayerId()); 
					}
				});
			}
			// The check against 999 keeps an existing alliance's Cancel setup on this shared
			// button from being replaced by the Alliance offer.
			if (relation > 150 && diplomacyHandler.GetCeasefireInt(humanPlayer.GetPlayerId() , currentPlayer.GetPlayerId()) != 999)
			{
				ceasefirePermanentButton.gameObject.SetActive(true);
				ceasefirePermanentButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "Alliance";
				ceasefirePermanentButton.onClick.RemoveAllListeners();
				ceasefirePermanentButton.onClick.AddListener(() => { 
					sfxHandler.PlaySound("click");
					if (humanPlayer.GetGold() >= 500)
					{
						humanPlayer.ModifyGold(-500);
						diplomacyHandler.MakeProposal(humanPlayer.GetPlayerId(), currentPlayer.GetPlayerId(), 3);
						proposalsSentThisTurn.Add(currentPlayer.GetPlayerId());
						DisplayDiplomacy(currentPlayer.GetPlayerId()); 
					}
				});
			}
			
			
			// Gifting gold costs 1000 and sends kind 6; the click does nothing when the player
			// holds less.
			giftGoldButton.gameObject.SetActive(true);
			giftGoldButton.onClick.RemoveAllListeners();
			giftGoldButton.onClick.AddListener(() => { 
				sfxHandler.PlaySound("click");
				if (humanPlayer.GetGold() >= 1000)
				{
					humanPlayer.ModifyGold(-1000);
					diplomacyHandler.MakeProposal(humanPlayer.GetPlayerId(), currentPlayer.GetPlayerId(), 6);
					proposalsSentThisTurn.Add(currentPlayer.GetPlayerId());
					DisplayDiplomacy(currentPlayer.GetPlayerId()); 
				}
			});
			giftOfficerButton.gameObject.SetActive(true);
			giftOfficerButton.onClick.RemoveAllListeners();
			giftOfficerButton.onClick.AddListener(() => { 
				sfxHandler.PlaySound("click");
				// At least two officers are required, so a faction cannot give away its last
				// officer; this path hands off to ChooseOfficerForProposal and closes the window
				// instead of recording the proposal here.
				if (humanPlayer.officers.Count > 1) 
				{
					ChooseOfficerForProposal(humanPlayer.GetPlayerId(), currentPlayer.GetPlayerId());
					diplomacyWindow.gameObject.SetActive(false);
				}
			});


			demandGoldButton.gameObject.SetActive(true);
			demandGoldButton.onClick.RemoveAllListeners();
			demandGoldButton.onClick.AddListener(() => { 
				sfxHandler.PlaySound("click");
				// Demanding gold has no cost and no gold check, and it sends kind 8 straight away.
				diplomacyHandler.MakeProposal(humanPlayer.GetPlayerId(), currentPlayer.GetPlayerId(), 8);
				proposalsSentThisTurn.Add(currentPlayer.GetPlayerId());
				DisplayDiplomacy(currentPlayer.GetPlayerId()); 
			
			});
			demandOfficerButton.gameObject.SetActive(true);
			demandOfficerButton.onClick.RemoveAllListeners();
			demandOfficerButton.onClick.AddListener(() => { 
				sfxHandler.PlaySound("click");
				if (currentPlayer.officers.Count > 1)
				{
					// The ids are reversed compared with the gift button: the viewed faction comes
					// first as giver and the human player second.
					ChooseOfficerForProposal(currentPlayer.GetPlayerId(), humanPlayer.GetPlayerId());
					diplomacyWindow.gameObject.SetActive(false);
				}
			});

			giftHeader.gameObject.SetActive(true);
			demandHeader.gameObject.SetActive(true);
		}
		else
		{
			// Reached for a human faction, in observer mode, or after a proposal was already sent
			// to this faction this turn; every action button and header is hidden.
			ceasefire12Button.gameObject.SetActive(false);
			ceasefire24Button.gameObject.SetActive(false);
			ceasefirePermanentButton.gameObject.SetActive(false);
			integrateButton.gameObject.SetActive(false);
			giftOfficerButton.gameObject.SetActive(false);
			giftGoldButton.gameObject.SetActive(false);
			demandOfficerButton.gameObject.SetActive(false);
			demandGoldButton.gameObject.SetActive(false);

			giftHeader.gameObject.SetActive(false);
			allyHeader.gameObject.SetActive(false);
			ceasefireHeader.gameObject.SetActive(false);
			demandHeader.gameObject.SetActive(false);
		}

	}

	/// <summary>
	/// proposalId uses the same numbering as MakeProposal: 1 and 2 ceasefires, 3 alliance, 4
	/// integration, 5 alliance cancelled, 6 gold gift, 7 officer offered, 8 gold demand, 9 officer
	/// demand. demandedOfficerId is read by kinds 7 and 9.
	/// </summary>
	public void DisplayProposalPopup(int proposalId, int proposerId, int demandedOfficerId = -1)
	{
		int currentPlayerId = gameHandler.playerFactionid;
		// When an officer id is given and that officer's factionId is not the player's,
		// PlayerInputGiven is called before the popup is shown.
		if (demandedOfficerId != -1)
		{
			if (officerHandler.GetOfficerById(demandedOfficerId).factionId != currentPlayerId)
			{
				gameHandler.PlayerInputGiven();
			}
		}
		proposalPopup.gameObject.SetActive(true);

		// The popup is reused, so both buttons are cleared here, before the switch adds the
		// handlers for this proposal.
		proposalPopup.Find("AcceptButton").GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
		proposalPopup.Find("RefuseButton").GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();

		proposalPopup.Find("Header").GetComponent<TextMeshProUGUI>().text = PrintName(playerHandler.GetPlayer(proposerId).GetFactionLeader()) + " has sent us a proposal:";
		// Both buttons are reactivated because kinds 5 and 6 hide Refuse, and that would otherwise
		// carry over to the next popup.
		proposalPopup.Find("RefuseButton").gameObject.SetActive(true);
		proposalPopup.Find("AcceptButton").gameObject.SetActive(true);
		switch (proposalId)
		{
			case 1:
				proposalPopup.Find("Message").GetComponent<TextMeshProUGUI>().text = "We would like to sign a 12-turn ceasefire with you";
				proposalPopup.Find("AcceptButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => {
					sfxHandler.PlaySound("click");
					// Both directions of ceasefireDict are written so the ceasefire reads the same
					// from either side.
					diplomacyHandler.ceasefireDict[currentPlayerId][proposerId] = 12;
					diplomacyHandler.ceasefireDict[proposerId][currentPlayerId] = 12;
					string message = playerHandler.GetPlayer(proposerId).GetFactionLeader().GetName() + " has signed a 12 turn ceasefire with " + playerHandler.GetPlayer(currentPlayerId).GetFactionLeader().GetName() + "!";
					LogMessage(message, playerHandler.GetPlayerColor(proposerId));
					gameHandler.PlayerInputGiven();
					proposalPopup.gameObject.SetActive(false);
				});
				proposalPopup.Find("RefuseButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => {sfxHandler.PlaySound("click");gameHandler.PlayerInputGiven(); proposalPopup.gameObject.SetActive(false);});
				break;
			case 2:
				proposalPopup.Find("Message").GetComponent<TextMeshProUGUI>().text = "We would like to sign a 24-turn ceasefire with you";
				proposalPopup.Find("AcceptButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => {
					sfxHandler.PlaySound("click");
					diplomacyHandler.ceasefireDict[currentPlayerId][proposerId] = 24;
					diplomacyHandler.ceasefireDict[proposerId][currentPlayerId] = 24;
					string message = playerHandler.GetPlayer(proposerId).GetFactionLeader().GetName() + " has signed a 24 turn ceasefire with " + playerHandler.GetPlayer(currentPlayerId).GetFactionLeader().GetName() + "!";
					LogMessage(message, playerHandler.GetPlayerColor(proposerId));
					gameHandler.PlayerInputGiven();
					proposalPopup.gameObject.SetActive(false);
				});
				proposalPopup.Find("RefuseButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => {sfxHandler.PlaySound("click");gameHandler.PlayerInputGiven(); proposalPopup.gameObject.SetActive(false);});
				break;
			case 3:
				proposalPopup.Find("Message").GetComponent<TextMeshProUGUI>().text = "We would like to sign a permanent alliance with you";
				proposalPopup.Find("AcceptButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => {
					// 999 here is the value DisplayDiplomacy checks to show the allied options.
					diplomacyHandler.ceasefireDict[currentPlayerId][proposerId] = 999;
					diplomacyHandler.ceasefireDict[proposerId][currentPlayerId] = 999;
					string message = playerHandler.GetPlayer(proposerId).GetFactionLeader().GetName() + " has entered a permanent alliance with " + playerHandler.GetPlayer(currentPlayerId).GetFactionLeader().GetName() + "!";
					LogMessage(message, playerHandler.GetPlayerColor(proposerId));
					gameHandler.PlayerInputGiven();
					proposalPopup.gameObject.SetActive(false);
				});
				proposalPopup.Find("RefuseButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => {sfxHandler.PlaySound("click");gameHandler.PlayerInputGiven(); proposalPopup.gameObject.SetActive(false);});
				break;
			case 4:
				proposalPopup.Find("Message").GetComponent<TextMeshProUGUI>().text = "We would like to integrate you into our faction";
				proposalPopup.Find("AcceptButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => {
					sfxHandler.PlaySound("click");
					Player defeatedPlayer = playerHandler.GetPlayer(currentPlayerId);
					Player humanPlayer = playerHandler.GetPlayer(proposerId);
					// Loops over copies of the lists, so the loops stay valid even if SetOwner or
					// RemoveOfficer change ownedNodes or officers while they run.
					foreach (Node node in new List<Node>(defeatedPlayer.ownedNodes))
					{
						node.SetOwner(humanPlayer);
					}
					foreach (Officer officer in new List<Officer>(defeatedPlayer.officers))
					{
						defeatedPlayer.RemoveOfficer(officer);
						humanPlayer.AddOfficer(officer);
					}
					string message = playerHandler.GetPlayer(proposerId).GetFactionLeader().GetName() + " has integrated " + playerHandler.GetPlayer(currentPlayerId).GetFactionLeader().GetName() + " into their faction!";
					LogMessage(message, playerHandler.GetPlayerColor(proposerId));
					// PlayerDefeated is called only after every node and officer has moved to the
					// proposer.
					gameHandler.PlayerDefeated(defeatedPlayer, humanPlayer);
					gameHandler.PlayerInputGiven();
					proposalPopup.gameObject.SetActive(false);
				});
				proposalPopup.Find("RefuseButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => {sfxHandler.PlaySound("click");gameHandler.PlayerInputGiven(); proposalPopup.gameObject.SetActive(false);});
				break;
			case 5:
				proposalPopup.Find("Message").GetComponent<TextMeshProUGUI>().text = "We have cancelled our alliance with you";
				proposalPopup.Find("RefuseButton").gameObject.SetActive(false);
				proposalPopup.Find("AcceptButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => {
					sfxHandler.PlaySound("click");
					gameHandler.PlayerInputGiven();
					// Cancelling sets 10 in both directions; any value other than 999 removes the
					// allied options in DisplayDiplomacy.
					diplomacyHandler.ceasefireDict[currentPlayerId][proposerId] = 10;
					diplomacyHandler.ceasefireDict[proposerId][currentPlayerId] = 10;
					string message = "The alliance between " + playerHandler.GetPlayer(proposerId).GetFactionLeader().GetName() + " and " + playerHandler.GetPlayer(currentPlayerId).GetFactionLeader().GetName() + " has been cancelled!";
					LogMessage(message, playerHandler.GetPlayerColor(proposerId));
					proposalPopup.gameObject.SetActive(false);
				});
				break;
			case 6:
				// Kind 6 shows only Accept, and accepting adds 1000 gold and raises the relation
				// by 25 with the player's id as the first argument.
				proposalPopup.Find("Message").GetComponent<TextMeshProUGUI>().text = "We have sent you a gift of 1000 gold";
				proposalPopup.Find("RefuseButton").gameObject.SetActive(false);
				proposalPopup.Find("AcceptButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => {
					sfxHandler.PlaySound("click");
					gameHandler.PlayerInputGiven();
					playerHandler.GetPlayer(currentPlayerId).ModifyGold(1000);
					diplomacyHandler.ModifyRelation(currentPlayerId, proposerId, 25);
					proposalPopup.gameObject.SetActive(false);
				});
				break;
			case 7:
				proposalPopup.Find("Message").GetComponent<TextMeshProUGUI>().text = "We offer you the service of " + PrintName(officerHandler.GetOfficerById(demandedOfficerId));
				proposalPopup.Find("RefuseButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => {sfxHandler.PlaySound("click"); gameHandler.PlayerInputGiven(); proposalPopup.gameObject.SetActive(false);});
				proposalPopup.Find("AcceptButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => {
					sfxHandler.PlaySound("click");
					gameHandler.PlayerInputGiven();
					// The same officer object is removed from the proposer and added to the
					// player, then passed to OfficerGained.
					playerHandler.GetPlayer(proposerId).RemoveOfficer(officerHandler.GetOfficerById(demandedOfficerId));
					playerHandler.GetPlayer(currentPlayerId).AddOfficer(officerHandler.GetOfficerById(demandedOfficerId));
					diplomacyHandler.ModifyRelation(currentPlayerId, proposerId, 25);
					OfficerGained(officerHandler.GetOfficerById(demandedOfficerId));
					proposalPopup.gameObject.SetActive(false);
				});
				break;
			case 8:
				proposalPopup.Find("Message").GetComponent<TextMeshProUGUI>().text = "We demand that you send us 1000 gold";
				proposalPopup.Find("AcceptButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => {
					// With less than 1000 gold, Accept does nothing: no sound, no input given, and
					// the popup stays open until the player refuses.
					if (playerHandler.GetPlayer(currentPlayerId).GetGold() >= 1000)
					{
						sfxHandler.PlaySound("click");
						gameHandler.PlayerInputGiven();
						playerHandler.GetPlayer(currentPlayerId).ModifyGold(-1000);
						playerHandler.GetPlayer(proposerId).ModifyGold(1000);
						diplomacyHandler.ModifyRelation(currentPlayerId, proposerId, -15);
						proposalPopup.gameObject.SetActive(false);
					}
				});
				// Refusing the demand lowers the relation by 25 in both directions, while paying
				// lowers only the player-first direction, by 15.
				proposalPopup.Find("RefuseButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => { gameHandler.PlayerInputGiven();sfxHandler.PlaySound("click"); diplomacyHandler.ModifyRelation(currentPlayerId, proposerId, -25); diplomacyHandler.ModifyRelation(proposerId, currentPlayerId, -25); proposalPopup.gameObject.SetActive(false);});
				break;
			case 9:
				proposalPopup.Find("Message").GetComponent<TextMeshProUGUI>().text = "We demand that you send us " + PrintName(officerHandler.GetOfficerById(demandedOfficerId));
				// Refusing the officer demand lowers only the proposer-first relation by 25;
				// accepting lowers the player-first relation by 25 and raises the proposer-first
				// relation by 25.
				proposalPopup.Find("RefuseButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => {sfxHandler.PlaySound("click");gameHandler.PlayerInputGiven();  diplomacyHandler.ModifyRelation(proposerId, currentPlayerId, -25); proposalPopup.gameObject.SetActive(false);});
				proposalPopup.Find("AcceptButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => {
					sfxHandler.PlaySound("click");
					gameHandler.PlayerInputGiven();
					playerHandler.GetPlayer(currentPlayerId).RemoveOfficer(officerHandler.GetOfficerById(demandedOfficerId));
					playerHandler.GetPlayer(proposerId).AddOfficer(officerHandler.GetOfficerById(demandedOfficerId));
					diplomacyHandler.ModifyRelation(currentPlayerId, proposerId, -25);
					diplomacyHandler.ModifyRelation(proposerId, currentPlayerId, 25);
					proposalPopup.gameObject.SetActive(false);
				});
				break;
			default:
				// For an unknown id only the message text is set and no click handlers are
				// attached.
				proposalPopup.Find("Message").GetComponent<TextMeshProUGUI>().text = $"Missing proposal id {proposalId}";
				break;
		}
	}

	string ColorToHex(Color32 color)
	{
		// Each Color32 channel is a byte written as two uppercase hex digits and alpha is dropped,
		// so (255, 128, 0) becomes "#FF8000".
		return "#" + color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
	}
	string PrintName(Officer officer)
	{
		// Builds a TextMeshPro rich-text color tag from the owner's player color, for example
		// "<#FF8000>Name</color>".
		return "<" + ColorToHex(playerHandler.GetPlayerColor(officer.GetPlayerId())) + ">" + officer.GetName() + "</color>";
	}

	string OfficerColoredText(Officer officer, string text)
	{
		// Same color wrapping as PrintName, but around any text instead of the officer's name.
		return "<" + ColorToHex(playerHandler.GetPlayerColor(officer.GetPlayerId())) + ">" + text + "</color>";
	}
}
