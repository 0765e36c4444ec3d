/*
 * Builds three parts of the UI handler's screen state: a picker listing another faction's officers
 * for a diplomatic proposal, the switch into observer mode after the human player is defeated, and
 * the left-bar list of the current player's units that are waiting for orders. Both lists are
 * rebuilt from scratch. The old children of the container are destroyed, then one prefab is
 * instantiated per entry. Each row's button gets a closure over that entry. Proposal clicks go
 * through diplomacyHandler, record a player id in proposalsSentThisTurn and then redraw the
 * diplomacy view.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Image = UnityEngine.UI.Image;

public partial class UiHandler : MonoBehaviour
{

    /// <summary>
    /// Lists every officer of targetFactionId except the faction leader. Each row's button reads
    /// "Gift" when that faction is human and "Demand" otherwise.
    /// </summary>
    private void ChooseOfficerForProposal(int targetFactionId, int humanPlayerId)
    {
        currentCenterMenu = "choosing officer for proposal";
        foreignOfficerList = playerHandler.GetPlayer(targetFactionId).GetOfficers(); 
        Player currentPlayer = playerHandler.GetPlayer(humanPlayerId);

        centerWindow.gameObject.SetActive(true);
        officerSelect.gameObject.SetActive(true);
        officerSelectButtons.gameObject.SetActive(true);
        raiseTroopsWindow.gameObject.SetActive(false);
        buildMenu.gameObject.SetActive(false);
        officerDetailMenu.gameObject.SetActive(false);
        
        // Destroy only takes effect at the end of the frame, so the old rows still exist while the
        // new ones are added after them.
        foreach (Transform child in officerList)
        {
            Destroy(child.gameObject);
        }

        foreach (Officer officer in foreignOfficerList)
        {
            // Faction leaders get no row, so they can never be gifted or demanded.
            if (!officer.isFactionLeader)
            {
                GameObject newOfficerListing = Instantiate(OfficerListing, new Vector3(0, 0, 0), Quaternion.identity);
                newOfficerListing.transform.SetParent(officerList);

                newOfficerListing.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = officer.GetName();
                newOfficerListing.transform.Find("Name").GetComponent<TextMeshProUGUI>().color = playerHandler.GetPlayerColor(officer.GetPlayerId());
                newOfficerListing.transform.Find("Image").GetComponent<Image>().sprite = officer.GetPortrait();
                newOfficerListing.transform.Find("FRIValue").GetComponent<TextMeshProUGUI>().text = officer.GetFri().ToString();
                newOfficerListing.transform.Find("MAGValue").GetComponent<TextMeshProUGUI>().text = officer.GetMag().ToString();
                newOfficerListing.transform.Find("POWValue").GetComponent<TextMeshProUGUI>().text = officer.GetPow().ToString();
                newOfficerListing.transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().text = officer.GetLoyalty().ToString();

                // Low loyalty is shown in red: 29 is red, while 30 and above is white. Both
                // branches set the color explicitly rather than relying on the prefab default.
                if (officer.GetLoyalty() < 30)
                {
                    newOfficerListing.transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().color = new Color32(214, 30, 73, 255);
                }
                else
                {
                    newOfficerListing.transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().color = new Color32(255, 255, 255, 255);
                }

             
  
                newOfficerListing.transform.Find("Button").gameObject.SetActive(true);
                newOfficerListing.transform.Find("TrainButtons").gameObject.SetActive(false);
             


                // The two branches swap the first two MakeProposal arguments and use different
                // codes. With a human target it is (target, current, 7). With an AI target it is
                // (current, target, 9). The id added to proposalsSentThisTurn also differs: the
                // current player's id in the first case and the target's id in the second.
                if (playerHandler.GetPlayer(targetFactionId).isHuman)
                {
                    newOfficerListing.transform.Find("Button").GetChild(0).GetComponent<TextMeshProUGUI>().text = "Gift";
                    // The foreach variable is fresh on each iteration, so each button's closure
                    // keeps its own officer.
                    newOfficerListing.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
                    {
                        sfxHandler.PlaySound("click");
                        diplomacyHandler.MakeProposal(targetFactionId, currentPlayer.GetPlayerId(), 7, officer.GetOfficerId());
                        proposalsSentThisTurn.Add(currentPlayer.GetPlayerId());
                        DisplayDiplomacy(currentPlayer.GetPlayerId());


                    });

                }
                else
                {
                    newOfficerListing.transform.Find("Button").GetChild(0).GetComponent<TextMeshProUGUI>().text = "Demand";
                    newOfficerListing.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
                    {
                        sfxHandler.PlaySound("click");
                        diplomacyHandler.MakeProposal(currentPlayer.GetPlayerId(), targetFactionId, 9, officer.GetOfficerId());
                        proposalsSentThisTurn.Add(targetFactionId);
                        DisplayDiplomacy(targetFactionId);

                    });
                }

                    // SetParent keeps the world scale by default, which can distort the local
                    // scale under a scaled canvas, so the local scale is reset to 1.
                    newOfficerListing.transform.localScale = new Vector3(1, 1, 1);
            }
        }

    }

    /// <summary>
    /// Does nothing until startupDone is set. After that it enters observer mode, hiding the
    /// officer, save, load and city action controls.
    /// </summary>
    public void HumanPlayerDefeated()
    {
        if (startupDone)
        {

            observerMode = true;
            buttonTrainOfficers.gameObject.SetActive(false);
            buttonSeekOfficers.gameObject.SetActive(false);
            buttonViewOfficers.gameObject.SetActive(false);
            pauseSaveButton.gameObject.SetActive(false);
            pauseLoadButton.gameObject.SetActive(false);
            cityActionMenu.gameObject.SetActive(false);

            // The old listeners must be cleared first, or a click would still run the recruit
            // action alongside the new one.
            buttonRecruitOfficers.GetComponent<Button>().onClick.RemoveAllListeners(); //remove "recruit offcier"
            buttonRecruitOfficers.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "Toggle nonstop";
            // Each click flips nonstop mode in gameHandler and then ends the current turn right
            // away.
            buttonRecruitOfficers.GetComponent<Button>().onClick.AddListener(() =>
            {
                sfxHandler.PlaySound("click");
                gameHandler.ToggleNonstop();
                EndTurn();
            });

            // An observer has no faction, so the top bar shows the placeholder portrait and turn
            // number, with gold and income left blank.
            topFactionLeaderImage.sprite = missingPortrait;
            topName.text = "Observer";
            topName.color = Color.white;
            topTurn.text = "Turn " + gameHandler.GetTurn().ToString();
            topGold.text = "";
            topIncome.text = "";

            // Empties the unit list because the defeated player has no units left to select.
            foreach (Transform child in leftBarUnitsList)
            {
                Destroy(child.gameObject);
            }



        }
    }

    /// <summary>
    /// Rebuilds the left bar on every call. It is left empty when the "observer" PlayerPrefs value
    /// is 1. Otherwise it lists only the current player's units that have no target node and still
    /// have action points.
    /// </summary>
    public void UpdateUnitsList()
    {
        foreach (Transform child in leftBarUnitsList)
        {
            Destroy(child.gameObject);
        }

     
            //PlayerPrefs don't save booleans, so we'll use an int: 1 = observer
            if (PlayerPrefs.GetInt("observer") != 1)
            {
                GameObject unitListing;

                foreach (int unitId in gameHandler.GetCurrentPlayer().units)
                {

                    Unit unit = unitHandler.GetUnit(unitId);

                    // A unit with a target node is already moving, so it is skipped. A stationary
                    // unit with 0 action points is skipped as well.
                    if (unit.GetTargetNode() == null) //on fortify/sentry
                    {
                        if (unit.GetActionPoints() > 0)
                        {
                            unitListing = Instantiate(FriendListing, new Vector3(0, 0, 0), Quaternion.identity);
                            unitListing.transform.SetParent(leftBarUnitsList);

                            unitListing.GetComponent<TextMeshProUGUI>().text = unit.GetName();
                            unitListing.GetComponent<TextMeshProUGUI>().color =
                                gameHandler.GetCurrentPlayer().GetPlayerColor();

                            // A separate local is used so that the closure can later destroy its
                            // own row.
                            GameObject thisListing = unitListing;
                            unitListing.transform.Find("Button").GetComponent<Button>().onClick
                                .AddListener(() =>
                                {
                                    sfxHandler.PlaySound("click");
                                    // Unit exposes a transform, so == null also catches a
                                    // destroyed Unity object. In that case the stale row removes
                                    // itself instead of moving the camera.
                                    if (unit != null)
                                    {
                                        // Only x and y are taken from the unit; the camera keeps
                                        // its own z so its depth relative to the map is unchanged.
                                        Vector3 newPos = new Vector3(unit.transform.position.x,
                                            unit.transform.position.y,
                                            gameHandler.mainCamera.transform.position.z);
                                        gameHandler.mainCamera.transform.position = newPos;
                                        // A unit led by a center officer plays that officer's idle
                                        // line; otherwise a fixed id is used.
                                        if (unit.GetCenterOfficer() != null)
                                        {
                                            voiceHandler.PlayUnitIdle(unit.GetCenterOfficer().GetId());
                                        }
                                        else
                                        {
                                            voiceHandler.PlayUnitIdle(123456789); //laughing
                                        }

                                        DisplayUnitInfo(unit);
                                    }
                                    else
                                    {
                                        Destroy(thisListing);
                                    }

                                });

                            unitListing.transform.localScale = new Vector3(1, 1, 1);
                        }
                    }
                }
            }
        }

}
