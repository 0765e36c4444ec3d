/*
 * Runs the troop-raising and officer-selection panels of the center window, plus the unit-move and
 * end-turn steps. EnableArmyRaiseUI spawns a provisional Unit at selectedNode, stores it in
 * currentUnit, resets three officer slots (Center, Flank1, Flank2) and wires the size slider, the
 * Autoform button and the raise button. SetUnitOfficer swaps the raise window for a list of
 * eligible officers; picking one writes that officer into currentUnit and the matching slot, then
 * shows the raise window again. The unit only joins the node and the player when the raise button
 * is pressed with a non-zero size; with zero it is disbanded. MoveToNextSelectedNode and EndTurn
 * only set shared fields and hand work to other handlers.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public partial class UiHandler : MonoBehaviour
{
	/// <summary>
	/// Opening the window replaces currentUnit, so a unit from an earlier opening that was never
	/// raised is disbanded first. A unit that was raised is left alone and only stops being
	/// referenced here.
	/// </summary>
	private void EnableArmyRaiseUI() {
		if (currentUnit != null) {
			if (currentUnit.raised == false) {
				currentUnit.Disband();
			}
		}
		// The raise button's listener later sets this back to "closed".
		currentCenterMenu = "raising";
		centerWindow.gameObject.SetActive(true);
		officerSelect.gameObject.SetActive(false);
		officerSelectButtons.gameObject.SetActive(false);
		raiseTroopsWindow.gameObject.SetActive(true);
		buildMenu.gameObject.SetActive(false);
		officerDetailMenu.gameObject.SetActive(false);

		Player currentPlayer = gameHandler.GetCurrentPlayer();

		// Uses the node's x and y, but a fixed z of -1 rather than the node's own z.
		Vector3 spawnPosition = new Vector3(selectedNode.transform.position.x, selectedNode.transform.position.y, -1);
        GameObject unitGO = Instantiate(Unit, spawnPosition, Quaternion.identity);
		// The unit exists before the player confirms, so the officer slots and the Autoform button
		// have something to write into. It is added to the node and the player only in the raise
		// button's listener.
		currentUnit = unitGO.GetComponent<Unit>();
		currentUnit.SetOwner(currentPlayer);
		currentUnit.SetCurrentNode(selectedNode);
		currentUnit.SetOriginNode(selectedNode);
		// Provisional name. It is set again on raise, from the center officer if there is one.
		currentUnit.SetName(currentUnit.GetOriginNode().GetName() + " Garrison");

		// Children are looked up by name on every call. Transform.Find returns null for a renamed
		// or missing child, and the GetComponent call on it then throws.
		Slider unitSizeSlider = raiseTroopsWindow.transform.Find("Slider").GetComponent<Slider>();
		TextMeshProUGUI headerText = raiseTroopsWindow.transform.Find("HeaderText").GetComponent<TextMeshProUGUI>();
		TextMeshProUGUI unitSizeIndicator = raiseTroopsWindow.transform.Find("UnitSize").GetComponent<TextMeshProUGUI>();

		headerText.text = "Raising troops at " + selectedNode.GetName();
		headerText.color = currentPlayer.GetPlayerColor();
		// The slider spans 0 to the node's garrison and starts at the full amount. With a garrison
		// of 40 the range is 0..40 and the start value is 40.
		unitSizeSlider.maxValue = selectedNode.GetGarrison();
		unitSizeSlider.value = selectedNode.GetGarrison();
		// The method runs each time the window opens, so old runtime listeners are removed first.
		// Without this each opening would add one more listener.
		unitSizeSlider.onValueChanged.RemoveAllListeners();
		unitSizeSlider.onValueChanged.AddListener(delegate(float a){
			unitSizeIndicator.text = unitSizeSlider.value.ToString();
		});
		// The listener was added after the value was set, so it has not fired yet and the label is
		// filled by hand.
		unitSizeIndicator.text = unitSizeSlider.value.ToString();

		// The new unit has no officers, so all three slots show the missing portrait, "No officer"
		// and zero stats until an officer is assigned.
		raiseTroopsWindow.transform.Find("Center").GetComponent<Image>().sprite = missingPortrait;
		raiseTroopsWindow.transform.Find("Flank1").GetComponent<Image>().sprite = missingPortrait;
		raiseTroopsWindow.transform.Find("Flank2").GetComponent<Image>().sprite = missingPortrait;
		raiseTroopsWindow.transform.Find("Center").transform.Find("OfficerName").GetComponent<TextMeshProUGUI>().text = "No officer";
		raiseTroopsWindow.transform.Find("Center").transform.Find("POWValue").GetComponent<TextMeshProUGUI>().text = "0";
		raiseTroopsWindow.transform.Find("Center").transform.Find("MAGValue").GetComponent<TextMeshProUGUI>().text = "0";
		raiseTroopsWindow.transform.Find("Center").transform.Find("FRIValue").GetComponent<TextMeshProUGUI>().text = "0";
		raiseTroopsWindow.transform.Find("Center").transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().text = "0";
		raiseTroopsWindow.transform.Find("Flank1").transform.Find("OfficerName").GetComponent<TextMeshProUGUI>().text = "No officer";
		raiseTroopsWindow.transform.Find("Flank1").transform.Find("POWValue").GetComponent<TextMeshProUGUI>().text = "0";
		raiseTroopsWindow.transform.Find("Flank1").transform.Find("MAGValue").GetComponent<TextMeshProUGUI>().text = "0";
		raiseTroopsWindow.transform.Find("Flank1").transform.Find("FRIValue").GetComponent<TextMeshProUGUI>().text = "0";
		raiseTroopsWindow.transform.Find("Flank1").transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().text = "0";
		raiseTroopsWindow.transform.Find("Flank2").transform.Find("OfficerName").GetComponent<TextMeshProUGUI>().text = "No officer";
		raiseTroopsWindow.transform.Find("Flank2").transform.Find("POWValue").GetComponent<TextMeshProUGUI>().text = "0";
		raiseTroopsWindow.transform.Find("Flank2").transform.Find("MAGValue").GetComponent<TextMeshProUGUI>().text = "0";
		raiseTroopsWindow.transform.Find("Flank2").transform.Find("FRIValue").GetComponent<TextMeshProUGUI>().text = "0";
		raiseTroopsWindow.transform.Find("Flank2").transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().text = "0";

		// Listeners are cleared for the same reason as the slider's. The Autoform closure captures
		// this call's currentPlayer, so a stale listener would assign the wrong player's officers.
		raiseTroopsWindow.transform.Find("Autoform").GetComponent<Button>().onClick.RemoveAllListeners();
		raiseTroopsWindow.transform.Find("Autoform").GetComponent<Button>().onClick.AddListener(delegate{
			sfxHandler.PlaySound("click");
			List<Officer> playerOfficers = currentPlayer.GetOfficers();
			// Sorts descending by FRI+MAG+POW; loyalty plays no part. With A at 20+20+20=60 and B
			// at 10+15+20=45, A goes to the center and B to Flank1. List.Sort reorders the list
			// GetOfficers returned in place.
			playerOfficers.Sort((Officer p1, Officer p2) => (p2.GetFri() + p2.GetMag() + p2.GetPow()).CompareTo(p1.GetFri() + p1.GetMag() + p1.GetPow()));
			bool centerOfficerSet = false;
			bool flankOfficer1Set = false;
			bool flankOfficer2Set = false;
			// Eligible officers (available and not commanding) fill center, then Flank1, then
			// Flank2, and the rest are ignored. With fewer than three eligible officers, the slots
			// not reached keep whatever they showed before, including a manual pick.
			foreach (Officer o in playerOfficers) {
				if (o.IsAvailable() && o.isCommanding == false) {
					if (centerOfficerSet == false) {
						// The slot is cleared on the unit before the new officer is set.
						currentUnit.RemoveCenterOfficer();
						currentUnit.SetCenterOfficer(o);
						raiseTroopsWindow.transform.Find("Center").GetComponent<Image>().sprite = o.GetPortrait();
						raiseTroopsWindow.transform.Find("Center").transform.Find("OfficerName").GetComponent<TextMeshProUGUI>().text = o.GetName();
						raiseTroopsWindow.transform.Find("Center").transform.Find("OfficerName").GetComponent<TextMeshProUGUI>().color = currentPlayer.GetPlayerColor();
						raiseTroopsWindow.transform.Find("Center").transform.Find("POWValue").GetComponent<TextMeshProUGUI>().text = o.GetPow().ToString();
						raiseTroopsWindow.transform.Find("Center").transform.Find("MAGValue").GetComponent<TextMeshProUGUI>().text = o.GetMag().ToString();
						raiseTroopsWindow.transform.Find("Center").transform.Find("FRIValue").GetComponent<TextMeshProUGUI>().text = o.GetFri().ToString();
						raiseTroopsWindow.transform.Find("Center").transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().text = o.GetLoyalty().ToString();
						// Loyalty below 30 gets the highlight color. 30 and above is shown in
						// white.
						if (o.GetLoyalty() < 30) {
							raiseTroopsWindow.transform.Find("Center").transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().color = new Color32(214,30,73,255);
						} else {
							raiseTroopsWindow.transform.Find("Center").transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().color = new Color32(255,255,255,255);
						}
						centerOfficerSet = true;
					} else {
						if (flankOfficer1Set == false) {
							currentUnit.RemoveFlank1();
							currentUnit.SetFlankOfficer1(o);
							raiseTroopsWindow.transform.Find("Flank1").GetComponent<Image>().sprite = o.GetPortrait();
							raiseTroopsWindow.transform.Find("Flank1").transform.Find("OfficerName").GetComponent<TextMeshProUGUI>().text = o.GetName();
							raiseTroopsWindow.transform.Find("Flank1").transform.Find("OfficerName").GetComponent<TextMeshProUGUI>().color = currentPlayer.GetPlayerColor();
							raiseTroopsWindow.transform.Find("Flank1").transform.Find("POWValue").GetComponent<TextMeshProUGUI>().text = o.GetPow().ToString();
							raiseTroopsWindow.transform.Find("Flank1").transform.Find("MAGValue").GetComponent<TextMeshProUGUI>().text = o.GetMag().ToString();
							raiseTroopsWindow.transform.Find("Flank1").transform.Find("FRIValue").GetComponent<TextMeshProUGUI>().text = o.GetFri().ToString();
							raiseTroopsWindow.transform.Find("Flank1").transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().text = o.GetLoyalty().ToString();
							if (o.GetLoyalty() < 30) {
								raiseTroopsWindow.transform.Find("Flank1").transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().color = new Color32(214,30,73,255);
							} else {
								raiseTroopsWindow.transform.Find("Flank1").transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().color = new Color32(255,255,255,255);
							}
							flankOfficer1Set = true;
						} else {
							if (flankOfficer2Set == false) {
								currentUnit.RemoveFlank2();
								currentUnit.SetFlankOfficer2(o);
								raiseTroopsWindow.transform.Find("Flank2").GetComponent<Image>().sprite = o.GetPortrait();
								raiseTroopsWindow.transform.Find("Flank2").transform.Find("OfficerName").GetComponent<TextMeshProUGUI>().text = o.GetName();
								raiseTroopsWindow.transform.Find("Flank2").transform.Find("OfficerName").GetComponent<TextMeshProUGUI>().color = currentPlayer.GetPlayerColor();
								raiseTroopsWindow.transform.Find("Flank2").transform.Find("POWValue").GetComponent<TextMeshProUGUI>().text = o.GetPow().ToString();
								raiseTroopsWindow.transform.Find("Flank2").transform.Find("MAGValue").GetComponent<TextMeshProUGUI>().text = o.GetMag().ToString();
								raiseTroopsWindow.transform.Find("Flank2").transform.Find("FRIValue").GetComponent<TextMeshProUGUI>().text = o.GetFri().ToString();
								raiseTroopsWindow.transform.Find("Flank2").transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().text = o.GetLoyalty().ToString();
								if (o.GetLoyalty() < 30) {
									raiseTroopsWindow.transform.Find("Flank2").transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().color = new Color32(214,30,73,255);
								} else {
									raiseTroopsWindow.transform.Find("Flank2").transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().color = new Color32(255,255,255,255);
								}
								flankOfficer2Set = true;
							}
						}
					}
				}
			}
		});

		raiseTroopsWindow.transform.Find("RaiseTheUnitButton").GetComponent<Button>().onClick.RemoveAllListeners();
		// Its closure captures this call's unitSizeSlider and currentPlayer, which is another
		// reason the old listeners are removed first.
		raiseTroopsWindow.transform.Find("RaiseTheUnitButton").GetComponent<Button>().onClick.AddListener(delegate{
			sfxHandler.PlaySound("click");
			// The menu state is set to "closed" whether or not the unit is raised.
			currentCenterMenu = "closed";
			// A size of 0 disbands the provisional unit and adds nothing. Otherwise the unit is
			// registered on the node and the player, and the troops are moved.
			if (unitSizeSlider.value != 0) {
				selectedNode.AddUnit(currentUnit);
				currentPlayer.AddUnit(currentUnit);
				// Both calls use the same truncated int. With a slider value of 25 the node gets
				// -25 and the unit +25; a fractional value such as 12.7 becomes 12 in both calls,
				// so the two amounts stay equal.
				selectedNode.ModifyTroops((int)-unitSizeSlider.value);
				currentUnit.ModifySize((int)unitSizeSlider.value);
				// A freshly raised unit starts at its full action point cap.
				currentUnit.SetActionPoints(currentUnit.GetActionPointCap());
				currentUnit.UnitRaised();
				// Renames the unit after its center officer if one was assigned; otherwise it
				// keeps the origin-node garrison name.
				if (currentUnit.GetCenterOfficer() != null) {
					currentUnit.SetName(currentUnit.GetCenterOfficer().GetName() + "'s unit");
				} else {
					currentUnit.SetName(currentUnit.GetOriginNode().GetName() + " Garrison");
				}
				DisplayUnitInfo(currentUnit);
				UpdateUnitsList();
				// Plays the center officer's idle voice by officer id. Without a center officer, a
				// fixed id is passed instead.
				if (currentUnit.GetCenterOfficer() != null) {
					voiceHandler.PlayUnitIdle(currentUnit.GetCenterOfficer().GetId());
				} else {
					voiceHandler.PlayUnitIdle(123456789);
				}
			} else {
				currentUnit.Disband();
			}
			// Closes the center window in both branches.
			centerWindow.gameObject.SetActive(false);
		});

		// Shows the info panel for the provisional unit as soon as the window opens.
		DisplayUnitInfo(currentUnit);
	}

	/// <summary>
	/// position is expected to be "center", "flank1" or "flank2". Any other value assigns nobody,
	/// but a click on a listing still refreshes the unit info and returns to the raise window.
	/// </summary>
	private void SetUnitOfficer(string position) {
        // The current player's officers are loaded only when currentOfficerList is empty.
        // Otherwise the list's existing contents and order are used as they are.
        if (currentOfficerList.Count == 0) {
            currentOfficerList = gameHandler.GetCurrentPlayer().GetOfficers();
        }
        storeOfficerPosForSorting = position;
		Player currentPlayer = gameHandler.GetCurrentPlayer();
		centerWindow.gameObject.SetActive(true);
		officerSelect.gameObject.SetActive(true);
		officerSelectButtons.gameObject.SetActive(true);
		raiseTroopsWindow.gameObject.SetActive(false);
		buildMenu.gameObject.SetActive(false);
		officerDetailMenu.gameObject.SetActive(false);

		// Destroy is deferred to the end of the frame, so removing children while iterating the
		// transform does not disturb the loop.
		foreach (Transform child in officerList) {
			Destroy(child.gameObject);
		}

		// Instantiating the Listings
		foreach (Officer o in currentOfficerList) {

			// Uses the same eligibility test as Autoform.
			if (o.isCommanding == false && o.IsAvailable()) {
				// Spawned at the world origin and then parented. The scale is reset afterwards
				// because SetParent keeps the world transform by default, which can change the
				// local scale under a scaled canvas.
				GameObject newOfficerListing = Instantiate(OfficerListing, new Vector3(0, 0, 0), Quaternion.identity);
				newOfficerListing.transform.SetParent(officerList);
				newOfficerListing.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = o.GetName();
				// Colored by the officer's own player via playerHandler, while the raise-window
				// slots use the current player's color.
				newOfficerListing.transform.Find("Name").GetComponent<TextMeshProUGUI>().color = playerHandler.GetPlayerColor(o.GetPlayerId());
				newOfficerListing.transform.Find("Image").GetComponent<Image>().sprite = o.GetPortrait();
				newOfficerListing.transform.Find("FRIValue").GetComponent<TextMeshProUGUI>().text = o.GetFri().ToString();
				newOfficerListing.transform.Find("MAGValue").GetComponent<TextMeshProUGUI>().text = o.GetMag().ToString();
				newOfficerListing.transform.Find("POWValue").GetComponent<TextMeshProUGUI>().text = o.GetPow().ToString();
				newOfficerListing.transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().text = o.GetLoyalty().ToString();
				if (o.GetLoyalty() < 30) {
					newOfficerListing.transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().color = new Color32(214,30,73,255);
				} else {
					newOfficerListing.transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().color = new Color32(255,255,255,255);
				}
				// The listing prefab is shared with other uses, so the select button is shown and
				// TrainButtons is hidden here.
				newOfficerListing.transform.Find("Button").gameObject.SetActive(true);
				newOfficerListing.transform.Find("TrainButtons").gameObject.SetActive(false);

                // This is all done in managing the button
                newOfficerListing.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate {
					// Each listing's closure captures its own o, because a C# foreach variable is
					// fresh for each iteration, and it also captures this call's position.
					sfxHandler.PlaySound("click");
					switch (position) {
						case "center":
							// Same clear-then-set order as Autoform, applied only to the chosen
							// slot.
							currentUnit.RemoveCenterOfficer();
							currentUnit.SetCenterOfficer(o);
							raiseTroopsWindow.transform.Find("Center").GetComponent<Image>().sprite = o.GetPortrait();
							raiseTroopsWindow.transform.Find("Center").transform.Find("OfficerName").GetComponent<TextMeshProUGUI>().text = o.GetName();
							raiseTroopsWindow.transform.Find("Center").transform.Find("OfficerName").GetComponent<TextMeshProUGUI>().color = currentPlayer.GetPlayerColor();
							raiseTroopsWindow.transform.Find("Center").transform.Find("POWValue").GetComponent<TextMeshProUGUI>().text = o.GetPow().ToString();
							raiseTroopsWindow.transform.Find("Center").transform.Find("MAGValue").GetComponent<TextMeshProUGUI>().text = o.GetMag().ToString();
							raiseTroopsWindow.transform.Find("Center").transform.Find("FRIValue").GetComponent<TextMeshProUGUI>().text = o.GetFri().ToString();
							raiseTroopsWindow.transform.Find("Center").transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().text = o.GetLoyalty().ToString();
							raiseTroopsWindow.transform.Find("Center").transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().color = o.GetLoyalty() < 30 ? new Color32(214,30,73,255) : new Color32(255,255,255,255);
							break;
						case "flank1":
							currentUnit.RemoveFlank1();
							currentUnit.SetFlankOfficer1(o);
							raiseTroopsWindow.transform.Find("Flank1").GetComponent<Image>().sprite = o.GetPortrait();
							raiseTroopsWindow.transform.Find("Flank1").transform.Find("OfficerName").GetComponent<TextMeshProUGUI>().text = o.GetName();
							raiseTroopsWindow.transform.Find("Flank1").transform.Find("OfficerName").GetComponent<TextMeshProUGUI>().color = currentPlayer.GetPlayerColor();
							raiseTroopsWindow.transform.Find("Flank1").transform.Find("POWValue").GetComponent<TextMeshProUGUI>().text = o.GetPow().ToString();
							raiseTroopsWindow.transform.Find("Flank1").transform.Find("MAGValue").GetComponent<TextMeshProUGUI>().text = o.GetMag().ToString();
							raiseTroopsWindow.transform.Find("Flank1").transform.Find("FRIValue").GetComponent<TextMeshProUGUI>().text = o.GetFri().ToString();
							raiseTroopsWindow.transform.Find("Flank1").transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().text = o.GetLoyalty().ToString();
							raiseTroopsWindow.transform.Find("Flank1").transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().color = o.GetLoyalty() < 30 ? new Color32(214,30,73,255) : new Color32(255,255,255,255);
							break;
						case "flank2":
							currentUnit.RemoveFlank2();
							currentUnit.SetFlankOfficer2(o);
							raiseTroopsWindow.transform.Find("Flank2").GetComponent<Image>().sprite = o.GetPortrait();
							raiseTroopsWindow.transform.Find("Flank2").transform.Find("OfficerName").GetComponent<TextMeshProUGUI>().text = o.GetName();
							raiseTroopsWindow.transform.Find("Flank2").transform.Find("OfficerName").GetComponent<TextMeshProUGUI>().color = currentPlayer.GetPlayerColor();
							raiseTroopsWindow.transform.Find("Flank2").transform.Find("POWValue").GetComponent<TextMeshProUGUI>().text = o.GetPow().ToString();
							raiseTroopsWindow.transform.Find("Flank2").transform.Find("MAGValue").GetComponent<TextMeshProUGUI>().text = o.GetMag().ToString();
							raiseTroopsWindow.transform.Find("Flank2").transform.Find("FRIValue").GetComponent<TextMeshProUGUI>().text = o.GetFri().ToString();
							raiseTroopsWindow.transform.Find("Flank2").transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().text = o.GetLoyalty().ToString();
							raiseTroopsWindow.transform.Find("Flank2").transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().color = o.GetLoyalty() < 30 ? new Color32(214,30,73,255) : new Color32(255,255,255,255);
							break;
					}
					// Hides the picker and shows the raise window again; centerWindow stays active
					// throughout.
					DisplayUnitInfo(currentUnit);
					officerSelect.gameObject.SetActive(false);
					officerSelectButtons.gameObject.SetActive(false);
					raiseTroopsWindow.gameObject.SetActive(true);
                });

				newOfficerListing.transform.localScale = new Vector3(1,1,1);
			}
		}
	}

	/// <summary>
	/// Performs no move. It relabels the move button, stores the unit in unitBeingMoved and raises
	/// the awaiting-target flag for a later node selection to act on.
	/// </summary>
	private void MoveToNextSelectedNode(Unit unit) {
		unitMoveButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "Select target";
		unitBeingMoved = unit;
		awaitingMovementTargetNodeSelection = true;
	}

	/// <summary>
	/// Clears this turn's sent proposals before handing the turn over.
	/// </summary>
	private void EndTurn() {
		proposalsSentThisTurn.Clear();
		gameHandler.PlayerTurnFinished();
		// The open diplomacy view is redrawn after PlayerTurnFinished, so it reflects whatever
		// that call changed.
		if (diplomacyWindow.gameObject.activeInHierarchy) {
			DisplayDiplomacy(diploCurrentlyViewedFaction);
		}
		// turnInitialized is reset last, after the turn has been handed over.
		turnInitialized = false;
	}
}
