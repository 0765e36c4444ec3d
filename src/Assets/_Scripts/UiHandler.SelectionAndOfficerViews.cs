/*
 * Fills the selection and officer panels of the strategy UI from the game model, and wires their
 * buttons. Node and unit clicks come into DisplayNodeInfo and DisplayUnitInfo, which share
 * selectedNode, selectedUnit and the pending-move state. The centre window's officer listings
 * (governor choice, viewing, foreign officers) switch on the string currentCenterMenu, which
 * CloseListing uses to decide where "back" leads. Newly gained officers are queued by
 * OfficerGained and shown one at a time by DisplayNewOfficerPopup. Once that queue is empty,
 * CloseOfficerPopup calls gameHandler.PlayerInputGiven.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

public partial class UiHandler : MonoBehaviour
{
    /// <summary>
    /// Shows a clicked node, unless a move order is waiting for its target, in which case the click
    /// becomes that target. Each call rebuilds the city action buttons from scratch, so listeners
    /// never pile up over repeated clicks.
    /// </summary>
    public void DisplayNodeInfo(Node node)
    {

        // While a move is pending, the click sets unitBeingMoved's target instead of selecting the
        // node. The flag is cleared at once, so the next click selects normally.
        if (awaitingMovementTargetNodeSelection == true)
        {
            unitBeingMoved.SetTargetNode(node);
            awaitingMovementTargetNodeSelection = false;
            // The unit panel and unit list are redrawn after SetTargetNode, so they show the new
            // path. unitBeingMoved is still set at this point and is only nulled afterwards.
            DisplayUnitInfo(unitBeingMoved);
            UpdateUnitsList();
            if (unitBeingMoved.GetCenterOfficer() != null)
            {
                // The voice line is keyed by the centre officer's id. A unit without a centre
                // officer passes the fixed id in the else branch instead.
                voiceHandler.PlayUnitTargetSet(unitBeingMoved.GetCenterOfficer().GetId());
            } else
            {
                voiceHandler.PlayUnitTargetSet(123456789);
            }

            unitBeingMoved = null;
            return;
        }

        // Node clicks are ignored while the raise-troops menu is open, so selectedNode stays on
        // the city being raised from.
        if (currentCenterMenu == "raising")
        {
            return;
        }

        selectedNode = node;
        SelectedObjectPanel.gameObject.SetActive(true);
        unitDetailPanel.gameObject.SetActive(false);
        nodeDetailPanel.gameObject.SetActive(true);

        nodeName.text = node.GetName();
        nodePopulation.text = "Population: " + node.GetPopulation().ToString();
        nodeGarrison.text = "Garrison: " + node.GetGarrison().ToString() + "/" + node.GetGarrisonCap().ToString();
        nodeWealth.text = "Wealth: " + node.GetWealth().ToString();

        // Every optional control is hidden and stripped of its listeners first. Only the branches
        // below that apply to this node turn them back on.
        nodeSetGovernorButton.gameObject.SetActive(false);

        cityActionMenu.gameObject.SetActive(false);
        cityActionMenu.transform.Find("BuildButton").gameObject.SetActive(false);
        cityActionMenu.transform.Find("BuildButton").GetComponent<Button>().onClick.RemoveAllListeners();
        cityActionMenu.transform.Find("RaiseButton").GetComponent<Button>().onClick.RemoveAllListeners();
        nodeOwnerName.text = "";

        // The code treats owner id 999 as having no owner. Such a node shows "Neutral" and no
        // governor, and no action menu is enabled for it.
        if (node.GetOwnerId() == 999)
        {
            nodeOwnerName.text = "Neutral";
            nodeOfficerName.text = "";
            nodeDetailGovernor.gameObject.SetActive(false);
            nodeDiploStatus.text = "";
        }
        else
        {
            nodeOwnerName.text = node.GetOwner().GetFactionLeader().GetName();
            nodeOwnerName.color = node.GetOwner().GetPlayerColor();
            // A governorId of -1 means the node has no governor, and the governor box is hidden.
            if (node.governorId != -1)
            {
                nodeDetailGovernor.gameObject.SetActive(true);
                nodeOfficerName.text = "Governor: " + node.GetGovernor().GetName();
                nodeGovernorImage.sprite = node.GetGovernor().GetPortrait();

                nodeFriValue.text = node.GetGovernor().GetFri().ToString();
                nodeMagValue.text = node.GetGovernor().GetMag().ToString();
                nodePowValue.text = node.GetGovernor().GetPow().ToString();
                nodeDetailGovernor.transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().text = node.GetGovernor().GetLoyalty().ToString();

                // Loyalty below 30 is drawn red. For example, 29 is red and 30 is white.
                if (node.GetGovernor().GetLoyalty() < 30)
                {
                    nodeDetailGovernor.transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().color = new Color32(214, 30, 73, 255);
                } else
                {
                    nodeDetailGovernor.transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().color = new Color32(255, 255, 255, 255);
                }
                


            } else
            {
                nodeDetailGovernor.gameObject.SetActive(false);
            }

            cityActionMenu.gameObject.SetActive(true);
            cityActionMenu.transform.Find("RaiseButton").gameObject.SetActive(false);

            // Only the current player, outside observer mode, gets the governor button and the
            // build and raise actions. Everyone else sees the diplomatic status, and RaiseButton
            // is reused as "View officers".
            if (node.GetOwner() == gameHandler.GetCurrentPlayer() && observerMode == false)
            {
                nodeDiploStatus.text = "";

                nodeSetGovernorButton.gameObject.SetActive(true);

                cityActionMenu.transform.Find("CityText").GetComponent<TextMeshProUGUI>().text = node.GetName();
                cityActionMenu.transform.Find("CityText").GetComponent<TextMeshProUGUI>().color = node.GetOwner().GetPlayerColor();

                // Node exposes its own GetType that is compared to the string "City". Only City
                // nodes offer raising and building.
                if (node.GetType() == "City")
                {
                    cityActionMenu.transform.Find("RaiseButton").gameObject.SetActive(true);
                    cityActionMenu.transform.Find("RaiseButton").GetComponent<Button>().onClick.AddListener(delegate { EnableArmyRaiseUI(); sfxHandler.PlaySound("click"); });
                    cityActionMenu.transform.Find("RaiseButton").transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "Raise Troops";

                    cityActionMenu.transform.Find("BuildButton").gameObject.SetActive(true);
                    cityActionMenu.transform.Find("BuildButton").transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "Build";
                    cityActionMenu.transform.Find("BuildButton").GetComponent<Button>().onClick.AddListener(delegate { EnableBuildUI(); sfxHandler.PlaySound("click"); });
                }
            } else
            {
                // The diplomatic status is looked up between gameHandler.playerFactionid and the
                // node owner's player id.
                nodeDiploStatus.text = "Status: "+diplomacyHandler.GetDiploStatus(gameHandler.playerFactionid, node.GetOwner().GetPlayerId());
                nodeDiploStatus.color = node.GetOwner().GetPlayerColor();

                cityActionMenu.transform.Find("CityText").GetComponent<TextMeshProUGUI>().text = node.GetName();
                cityActionMenu.transform.Find("CityText").GetComponent<TextMeshProUGUI>().color = node.GetOwner().GetPlayerColor();

                cityActionMenu.transform.Find("RaiseButton").gameObject.SetActive(true);
                cityActionMenu.transform.Find("RaiseButton").transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "View officers";
                cityActionMenu.transform.Find("RaiseButton").GetComponent<Button>().onClick.AddListener(delegate { 
                    SelectForeignOfficer();
                    sfxHandler.PlaySound("click"); });
            }
        }

        // These run after both branches, so the name, owner and governor texts finally take the
        // node's colour. That overrides the owner colour set earlier.
        nodeName.color = node.GetColor();
        nodeOwnerName.color = node.GetColor();
        nodeOfficerName.color = node.GetColor();

    }

    /// <summary>
    /// Shows a unit's stats, path and officer portraits, and offers Move and Disband only for the
    /// current player's raised units. Both buttons are hidden and cleared at the start, so no stale
    /// handler from an earlier unit survives.
    /// </summary>
    public void DisplayUnitInfo(Unit unit)
    {
        selectedUnit = unit;

        SelectedObjectPanel.gameObject.SetActive(true);
        unitDetailPanel.gameObject.SetActive(true);
        nodeDetailPanel.gameObject.SetActive(false);
        unitMoveButton.gameObject.SetActive(false);
        unitDisbandButton.gameObject.SetActive(false);

        unitDisbandButton.onClick.RemoveAllListeners();
        unitMoveButton.onClick.RemoveAllListeners();

        unitAttackValue.text = unit.GetAttack().ToString();
        unitDefenceValue.text = unit.GetDefence().ToString();
        unitSizeValue.text = unit.GetSize().ToString();

        // The default title is "<origin> Garrison". A centre officer, further down, replaces it
        // with "<name>'s unit".
        unitName.text = unit.GetOriginNode().GetName() + " Garrison";
        unitName.color = unit.GetOwner().GetPlayerColor();
        unitOwnerName.text = unit.GetOwner().GetFactionLeader().GetName();
        unitOwnerName.color = unit.GetOwner().GetPlayerColor();
        unitActionPoints.text = "Actions: " + unit.GetActionPoints() + "/" + unit.GetActionPointCap();
        unitOriginNode.text = "Origin: " + unit.GetOriginNode().GetName();
        unitOriginNode.color = unit.GetOriginNode().GetColor();

        // The diplomatic status line is shown only for raised units. The owner check further down
        // blanks it again for the current player's own raised units.
        if (unit.raised == true)
        {
            unitDiploStatus.text = "Status: " + diplomacyHandler.GetDiploStatus(gameHandler.playerFactionid, unit.GetOwner().GetPlayerId());
            unitDiploStatus.color = unit.GetOriginNode().GetColor();
        }
        else
        {
            unitDiploStatus.text = "";
        }
        

        // The path runs from the next step to the final target. For [A, B, C] this shows "Next: A"
        // and "Target: C", and a one-node path shows the same node twice.
        List<Node> path = unit.GetPathToTarget();
        if (path.Count > 0)
        {
            unitTargetNode.text = "Target: " + path[path.Count - 1].GetName();
            unitNextNode.text = "Next: " + path[0].GetName();
            unitTargetNode.color = path[path.Count - 1].GetColor();
            unitNextNode.color = path[0].GetColor();

        } else
        {
            unitTargetNode.text = "Target: No target";
            unitNextNode.text = "Next: No target";
            unitTargetNode.color = new Color32(255, 255, 255, 255);
            unitNextNode.color = new Color32(255, 255, 255, 255);

        }

        // Each officer slot holds -1 when empty. The portrait is hidden in that case instead of
        // keeping the previous unit's sprite.
        if (unit.flankOfficer1 != -1)
        {
            unitFlank1Portrait.sprite = unit.GetFlank1Officer().GetPortrait();
            unitFlank1Portrait.gameObject.SetActive(true);
        } else
        {
            unitFlank1Portrait.gameObject.SetActive(false);
        }

        if (unit.flankOfficer2 != -1)
        {
            unitFlank2Portrait.sprite = unit.GetFlank2Officer().GetPortrait();
            unitFlank2Portrait.gameObject.SetActive(true);
        } else
        {
            unitFlank2Portrait.gameObject.SetActive(false);
        }

        if (unit.centerOfficer != -1)
        {
            unitCenterPortrait.sprite = unit.GetCenterOfficer().GetPortrait();
            unitCenterPortrait.gameObject.SetActive(true);
            unitName.text = unit.GetCenterOfficer().GetName() + "'s unit";
        } else
        {
            unitCenterPortrait.gameObject.SetActive(false);
        }

        unitSprite.color = unit.GetOwner().GetPlayerColor();


        // Move and Disband capture this unit in their delegates, so they act on the unit shown
        // when the panel was built.
        if (unit.GetOwner() == gameHandler.GetCurrentPlayer() && unit.raised == true)
        {
            unitDiploStatus.text = "";
            unitMoveButton.gameObject.SetActive(true);
            unitMoveButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "Move";
            unitMoveButton.onClick.AddListener(delegate {
                sfxHandler.PlaySound("click");
                MoveToNextSelectedNode(unit);
            });

            unitDisbandButton.gameObject.SetActive(true);
            unitDisbandButton.onClick.AddListener(delegate {
                sfxHandler.PlaySound("click");
                // The disband voice line depends on whether the unit stands on a node owned by its
                // own owner (friendly) or not (hostile). Units without a centre officer use the
                // fixed id.
                if (unit.GetCenterOfficer() != null)
                {
                    if (unit.GetCurrentNode().GetOwner() == unit.GetOwner())
                    {
                        voiceHandler.PlayUnitDisbandFriendly(unit.GetCenterOfficer().GetId());
                    }
                    else
                    {
                        voiceHandler.PlayUnitDisbandHostile(unit.GetCenterOfficer().GetId());
                    }
                }
                else
                {
                    if (unit.GetCurrentNode().GetOwner() == unit.GetOwner())
                    {
                        voiceHandler.PlayUnitDisbandFriendly(123456789);
                    }
                    else
                    {
                        voiceHandler.PlayUnitDisbandHostile(123456789);
                    }
                }

                // The voice plays before Disband, while the centre officer and current node are
                // still read from the unit. After that the panel is closed and the list refreshed,
                // so nothing keeps showing the disbanded unit.
                unit.Disband();
                CloseSelectionPanel();
                UpdateUnitsList();
            });
        }


    }

    /// <summary>
    /// Refreshes the leader portrait, name, gold and turn counter only while playerTurn is true. On
    /// other turns the bar keeps its last values.
    /// </summary>
    public void UpdateTopBar()
    {
        if (gameHandler.playerTurn == true)
        {
            Player player = gameHandler.GetCurrentPlayer();

            topFactionLeaderImage.sprite = player.GetFactionLeader().GetPortrait();
            topName.text = player.GetFactionLeader().GetName();
            topName.color = player.GetPlayerColor();
            topGold.text = "Gold: " + player.GetGold().ToString();
            topTurn.text = "Turn " + gameHandler.GetTurn().ToString();
        }
    }

    /// <summary>
    /// Opens the officer listing in governor-choice mode. Picking an officer makes it governor of
    /// selectedNode, which must have been set by DisplayNodeInfo.
    /// </summary>
    private void SetNodeGovernor()
    {
        currentCenterMenu = "setting governor";
        Player player = gameHandler.GetCurrentPlayer();

        // The player's officers are loaded only when currentOfficerList is empty. Otherwise the
        // list already held there is reused as it stands.
        if (currentOfficerList.Count == 0)
        {
            currentOfficerList = player.GetOfficers();
        }

        centerWindow.gameObject.SetActive(true);
        officerSelect.gameObject.SetActive(true);
        officerSelectButtons.gameObject.SetActive(true);
        raiseTroopsWindow.gameObject.SetActive(false);
        buildMenu.gameObject.SetActive(false);
        officerDetailMenu.gameObject.SetActive(false);

        // Old listings are removed with Destroy, which Unity defers to the end of the frame.
        foreach (Transform child in officerList)
        {
            Destroy(child.gameObject);
        }

        foreach (Officer officer in currentOfficerList)
        {
            // Officers already serving as governors are left out of this listing.
            if (officer.isGovernor == true)
            {
                continue;
            }
            GameObject newListing = Instantiate(OfficerListing, new Vector3(0, 0, 0), Quaternion.identity);
            // SetParent keeps the world transform by default, which can distort the local scale
            // under a scaled canvas. That is why localScale is reset to 1 at the end of the loop.
            newListing.transform.SetParent(officerList);

            newListing.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = officer.GetName();
            newListing.transform.Find("Image").GetComponent<Image>().sprite = officer.GetPortrait();
            newListing.transform.Find("FRIValue").GetComponent<TextMeshProUGUI>().text = officer.GetFri().ToString();
            newListing.transform.Find("MAGValue").GetComponent<TextMeshProUGUI>().text = officer.GetMag().ToString();
            newListing.transform.Find("POWValue").GetComponent<TextMeshProUGUI>().text = officer.GetPow().ToString();
            newListing.transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().text = officer.GetLoyalty().ToString();

            if (officer.GetLoyalty() < 30)
            {
                newListing.transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().color = new Color32(214, 30, 73, 255);
            }
            else
            {
                newListing.transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().color = new Color32(255, 255, 255, 255);
            }

            newListing.transform.Find("Button").gameObject.SetActive(true);
            newListing.transform.Find("TrainButtons").gameObject.SetActive(false);

            newListing.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate {
                sfxHandler.PlaySound("click");

                // The handler assigns the governor, redraws the node panel so the new governor
                // appears, and then closes the centre window. It does not change
                // currentCenterMenu.
                selectedNode.SetGovernor(officer);
                DisplayNodeInfo(selectedNode);
                centerWindow.gameObject.SetActive(false);
            });

            // The cooldown is only shown as text. The assign button stays active for every listed
            // officer.
            if (officer.IsAvailable() == false)
            {
                newListing.transform.Find("CooldownText").GetComponent<TextMeshProUGUI>().text = "UNAVAILABLE FOR " + officer.GetCooldown() + " TURNS";
            }
            else
            {
                newListing.transform.Find("CooldownText").GetComponent<TextMeshProUGUI>().text = "";
            }

            newListing.transform.localScale = new Vector3(1, 1, 1);
        }

    }

    /// <summary>
    /// Asks gameHandler to look for officers, then redraws the open listing so any officers gained
    /// appear in it.
    /// </summary>
    private void SeekOfficers()
    {
        gameHandler.SeekOfficers();
        RefreshOfficerListing();
    }

    /// <summary>
    /// Only queues the officer. The popup is shown later, one officer per call, by
    /// DisplayNewOfficerPopup.
    /// </summary>
    public void OfficerGained(Officer newOfficer)
    {
        newOfficersList.Add(newOfficer);
    }

    private void DisplayNewOfficerPopup()
    {
        // Takes the oldest queued officer, so officers are shown in the order they were gained.
        // The queue must hold at least one officer, since indexing an empty list throws.
        Officer newOfficer = newOfficersList[0];
        newOfficersList.Remove(newOfficer);

        officerGainedPopup.gameObject.SetActive(true);

        officerGainedPopup.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = newOfficer.GetName();
        officerGainedPopup.transform.Find("Name").GetComponent<TextMeshProUGUI>().color = playerHandler.GetPlayerColor(newOfficer.GetPlayerId());

        officerGainedPopup.transform.Find("OfficerImage").GetComponent<Image>().sprite = newOfficer.GetPortrait();
        officerGainedPopup.transform.Find("FRIValue").GetComponent<TextMeshProUGUI>().text = newOfficer.GetFri().ToString();
        officerGainedPopup.transform.Find("MAGValue").GetComponent<TextMeshProUGUI>().text = newOfficer.GetMag().ToString();
        officerGainedPopup.transform.Find("POWValue").GetComponent<TextMeshProUGUI>().text = newOfficer.GetPow().ToString();
        officerGainedPopup.transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().text = newOfficer.GetLoyalty().ToString();

        // The confirm button is reused for each popup, so its listeners are cleared before the new
        // one is added.
        officerGainedPopup.transform.Find("ConfirmButton").GetComponent<Button>().onClick.RemoveAllListeners();
        officerGainedPopup.transform.Find("ConfirmButton").GetComponent<Button>().onClick.AddListener(delegate {
            sfxHandler.PlaySound("click");
            CloseOfficerPopup();
        });

        RefreshOfficerListing();

    }

    /// <summary>
    /// Hides the popup. gameHandler.PlayerInputGiven is called only when no queued officers remain,
    /// so the game waits until every queued officer has been shown.
    /// </summary>
    private void CloseOfficerPopup()
    {
        officerGainedPopup.gameObject.SetActive(false);

        if (newOfficersList.Count == 0)
        {
            gameHandler.PlayerInputGiven();
        }
        
    }

    /// <summary>
    /// Lists currentOfficerList in viewing mode, with an "Interact" button per officer that opens
    /// OfficerInteractMenu.
    /// </summary>
    private void ViewOfficers()
    {
        // Leaving the raise menu this way goes through CloseUnitRaisePanel, which disbands
        // currentUnit.
        if (currentCenterMenu == "raising")
        {
            CloseUnitRaisePanel();
        }

        currentCenterMenu = "viewing";

        if (currentOfficerList.Count == 0)
        {
            currentOfficerList = gameHandler.GetCurrentPlayer().GetOfficers();
        }

        centerWindow.gameObject.SetActive(true);
        officerSelect.gameObject.SetActive(true);
        officerSelectButtons.gameObject.SetActive(true);
        raiseTroopsWindow.gameObject.SetActive(false);
        buildMenu.gameObject.SetActive(false);
        officerDetailMenu.gameObject.SetActive(false);

        foreach (Transform child in officerList)
        {
            Destroy(child.gameObject);
        }

        foreach (Officer officer in currentOfficerList)
        {
            GameObject newListing = Instantiate(OfficerListing, new Vector3(0, 0, 0), Quaternion.identity);
            newListing.transform.SetParent(officerList);

            newListing.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = officer.GetName();
            // The name is coloured by the officer's own player, so officers of other factions
            // stand out if the list holds them.
            newListing.transform.Find("Name").GetComponent<TextMeshProUGUI>().color = playerHandler.GetPlayerColor(officer.GetPlayerId());

            newListing.transform.Find("Image").GetComponent<Image>().sprite = officer.GetPortrait();
            newListing.transform.Find("FRIValue").GetComponent<TextMeshProUGUI>().text = officer.GetFri().ToString();
            newListing.transform.Find("MAGValue").GetComponent<TextMeshProUGUI>().text = officer.GetMag().ToString();
            newListing.transform.Find("POWValue").GetComponent<TextMeshProUGUI>().text = officer.GetPow().ToString();
            newListing.transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().text = officer.GetLoyalty().ToString();

            if (officer.GetLoyalty() < 30)
            {
                newListing.transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().color = new Color32(214, 30, 73, 255);
            }
            else
            {
                newListing.transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().color = new Color32(255, 255, 255, 255);
            }

            newListing.transform.Find("Button").gameObject.SetActive(true);
            // The train buttons and each of their three children are hidden here. The listing
            // prefab is shared with other modes that may show them.
            newListing.transform.Find("TrainButtons").gameObject.SetActive(false);
            newListing.transform.Find("TrainButtons").transform.Find("TrainPow").gameObject.SetActive(false);
            newListing.transform.Find("TrainButtons").transform.Find("TrainFri").gameObject.SetActive(false);
            newListing.transform.Find("TrainButtons").transform.Find("TrainMag").gameObject.SetActive(false);

            newListing.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate {
                sfxHandler.PlaySound("click");
                
                OfficerInteractMenu(officer);
            });

            newListing.transform.Find("Button").transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "Interact";

            if (officer.IsAvailable() == false)
            {
                newListing.transform.Find("CooldownText").GetComponent<TextMeshProUGUI>().text = "UNAVAILABLE FOR " + officer.GetCooldown() + " TURNS";
            } else
            {
                newListing.transform.Find("CooldownText").GetComponent<TextMeshProUGUI>().text = "";
            }

            newListing.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    /// <summary>
    /// Acts as the back button, and its effect depends on currentCenterMenu. In raising mode it
    /// returns to the raise window. From officer details it returns to the listing. In any other
    /// mode it closes the centre window.
    /// </summary>
    private void CloseListing()
    {
        if (currentCenterMenu == "raising")
        {
            centerWindow.gameObject.SetActive(true);
            officerSelect.gameObject.SetActive(false);
            officerSelectButtons.gameObject.SetActive(false);

            raiseTroopsWindow.gameObject.SetActive(true);

        }
        else if (currentCenterMenu == "officer details")
        {
            officerDetailMenu.gameObject.SetActive(false);
            officerSelect.gameObject.SetActive(true);
            // The mode restored after closing officer details depends on the viewed officer.
            // Officers of the current player return to "viewing", all others to "selecting foreign
            // officer", and RefreshOfficerListing then redraws in that mode.
            if (currentlyViewedOfficer.factionId == gameHandler.GetCurrentPlayer().GetPlayerId())
            {
                currentCenterMenu = "viewing";
            }
            else
            {
                currentCenterMenu = "selecting foreign officer";
            }
               
            RefreshOfficerListing();

        }
        else
        {
            centerWindow.gameObject.SetActive(false);
            currentCenterMenu = "closed";
        }
    }

    private void CloseSelectionPanel()
    {
        SelectedObjectPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Closing the raise panel also disbands currentUnit, so the unit being prepared is discarded,
    /// not kept.
    /// </summary>
    private void CloseUnitRaisePanel()
    {
        raiseTroopsWindow.gameObject.SetActive(false);
        centerWindow.gameObject.SetActive(false);
        currentCenterMenu = "closed";
        currentUnit.Disband();
    }
}
