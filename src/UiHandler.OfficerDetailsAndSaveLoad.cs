/*
 * Runs the officer detail panel, the officer search list, the nine-slot save and load menus, and
 * the visit dialogue box. OfficerInteractMenu rebuilds the detail panel on every call, and its
 * banish, gift and bribe handlers call it again so the panel redraws with the new state. Visits
 * are limited per turn by officersVisited and visitedOfficerList, which VisitOfficer updates,
 * ResetOfficerVisits clears and LoadGame restores. VisitOfficer opens the dialog box and hands
 * control to dialogHandler, which writes lines through SendDialogMessage and offers two-way
 * choices through SetDialogChoice. Saving writes a leader name and a turn string under
 * slot-prefixed keys before calling saveHandler, while loading puts the slot in PlayerPrefs and
 * switches scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using TMPro;
using System.Collections.Generic;
using System.Linq;
using System;
using BayatGames.SaveGameFree;

public partial class UiHandler : MonoBehaviour
{
    public void OfficerInteractMenu(Officer officer)
    {
        // The dialog box is closed only when arriving from another center menu, so redraws of this
        // panel after a banish or gift leave an open dialogue alone.
        if(currentCenterMenu != "officer details")
        {
            CloseDialogBox();
        }
        // Captured once here, so every button handler added below checks gold and ownership
        // against the player current when the panel was opened.
        Player currentPlayer = gameHandler.GetCurrentPlayer();

        currentlyViewedOfficer = officer;
        currentCenterMenu = "officer details";
        officerSelect.gameObject.SetActive(false);
        officerSelectButtons.gameObject.SetActive(false);
        officerDetailMenu.gameObject.SetActive(true);

        // The three buttons are reused across calls, so old listeners are dropped first; otherwise
        // a click would also fire the handlers added for previously viewed officers.
        officerDetailMenu.transform.Find("BanishButton").GetComponent<Button>().onClick.RemoveAllListeners();
        officerDetailMenu.transform.Find("VisitButton").GetComponent<Button>().onClick.RemoveAllListeners();
        officerDetailMenu.transform.Find("GiftButton").GetComponent<Button>().onClick.RemoveAllListeners();

        // All action buttons start hidden; the block below turns on only the ones that apply to
        // this officer and player.
        officerDetailMenu.transform.Find("BanishButton").gameObject.SetActive(false);
        officerDetailMenu.transform.Find("VisitButton").gameObject.SetActive(false);
        officerDetailMenu.transform.Find("GiftButton").gameObject.SetActive(false);

        
        officerDetailMenu.transform.Find("Image").GetComponent<Image>().sprite = officer.GetPortrait();
        officerDetailMenu.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = officer.GetName();
        officerDetailMenu.transform.Find("Name").GetComponent<TextMeshProUGUI>().color = playerHandler.GetPlayerColor(officer.factionId);
        Transform stats = officerDetailMenu.transform.Find("Stats");
        stats.transform.Find("FRIValue").GetComponent<TextMeshProUGUI>().text = officer.GetFri().ToString();
        stats.transform.Find("MAGValue").GetComponent<TextMeshProUGUI>().text = officer.GetMag().ToString();
        stats.transform.Find("POWValue").GetComponent<TextMeshProUGUI>().text = officer.GetPow().ToString();
        stats.transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().text = officer.GetLoyalty().ToString();

        // Loyalty below 30 is drawn red, for example 29 is red and 30 is white; the white branch
        // is needed because the same text object keeps its color between calls.
        if (officer.GetLoyalty() < 30)
        {
            stats.transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().color = new Color32(214, 30, 73, 255);
        }
        else
        {
            stats.transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().color = new Color32(255, 255, 255, 255);
        }

        // Entries from the previously shown officer are removed before the new friends are added.
        foreach (Transform oldFriend in officerFriendsList)
        {
            Destroy(oldFriend.gameObject);
        }

        //Add officer's friends to friends list
        foreach (string friendName in officer.friends)
        {
            // Friend names with no matching officer are skipped; the same lookup is repeated for
            // the color and inside the click handler.
            if (officerHandler.GetOfficerByName(friendName) != null)
            {
                GameObject newFriend = Instantiate(FriendListing, new Vector3(0, 0, 0), Quaternion.identity);
                // SetParent keeps world scale by default, which can change the local scale under
                // the canvas, so localScale is reset to 1 after setup.
                newFriend.transform.SetParent(officerFriendsList);
                newFriend.GetComponent<TextMeshProUGUI>().text = friendName;
                newFriend.GetComponent<TextMeshProUGUI>().color = playerHandler.GetPlayerColor(officerHandler.GetOfficerByName(friendName).factionId);

                newFriend.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate
                {
                    sfxHandler.PlaySound("click");
                    CloseDialogBox();
                    // Clicking a friend closes any dialogue and redraws this panel for that
                    // friend; each loop pass captures its own friendName.
                    OfficerInteractMenu(officerHandler.GetOfficerByName(friendName));
                });
                newFriend.transform.localScale = new Vector3(1, 1, 1);
            }
        }

         foreach (Transform oldTrait in officerTraitsList)
        {
            Destroy(oldTrait.gameObject);
        }

        //Add officer traits to traits list
        foreach (string trait in officer.traits)
        {
            // Traits reuse the FriendListing prefab but get no click handler, so they are display
            // only.
            GameObject newTrait = Instantiate(FriendListing, new Vector3(0, 0, 0), Quaternion.identity);
            newTrait.transform.SetParent(officerTraitsList);
            newTrait.GetComponent<TextMeshProUGUI>().text = trait;
            newTrait.transform.localScale = new Vector3(1, 1, 1);
        }
        // In observer mode no banish, gift, bribe or visit button is shown.
        if (observerMode == false)
        {
            //Banish or give gift to own officer
            if (officer.isFactionLeader == false && officer.factionId == currentPlayer.GetPlayerId())
            {
                officerDetailMenu.transform.Find("BanishButton").gameObject.SetActive(true);
                officerDetailMenu.transform.Find("BanishButton").GetComponent<Button>().onClick.AddListener( delegate
                {
                    sfxHandler.PlaySound("click");
                    BanishOfficer(officer);
                    officerDetailMenu.transform.Find("BanishButton").gameObject.SetActive(false);
                    // The panel is rebuilt right after banishing so the buttons and name color
                    // reflect the officer's new state.
                    OfficerInteractMenu(officer);
                });
                officerDetailMenu.transform.Find("GiftButton").gameObject.SetActive(true);
                officerDetailMenu.transform.Find("GiftButton").transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "Gift (250g)";
                officerDetailMenu.transform.Find("GiftButton").GetComponent<Button>().onClick.AddListener(delegate
                {
                    sfxHandler.PlaySound("click");
                    // With less than 250 gold the click only plays the sound; nothing else
                    // happens.
                    if (currentPlayer.GetGold() >= 250)
                    {
                        GiveGiftToOfficer(officer);
                        OfficerInteractMenu(officer);
                    }
                    
                });
            }

            //Bribe other officer
            if (officer.factionId != currentPlayer.GetPlayerId() && officer.factionId != 999 && officer.isFactionLeader != true)
            {
                officerDetailMenu.transform.Find("GiftButton").gameObject.SetActive(true);
                officerDetailMenu.transform.Find("GiftButton").transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "Bribe (700g)";
                officerDetailMenu.transform.Find("GiftButton").GetComponent<Button>().onClick.AddListener(delegate
                    {
                        sfxHandler.PlaySound("click");
                        // As with the gift, a bribe needs at least 700 gold; otherwise the click
                        // does nothing beyond the sound.
                        if (currentPlayer.GetGold() >= 700)
                        {
                            BribeOfficer(officer);
                            OfficerInteractMenu(officer);
                        }
                    });
            }

            if (officer.IsAvailable() == false)
            {
                officerDetailMenu.transform.Find("VisitButton").gameObject.SetActive(false);
            }
            else
            {
                // The visit button appears only if fewer than 3 visits were made this turn, this
                // officer was not already visited, no dialogue is open, and the officer is not the
                // player's own leader; for example with officersVisited at 2 one more visit is
                // offered, after which the count reaches 3.
                if(officer.IsAvailable() && officersVisited < 3 && visitedOfficerList.Contains(officer.GetId()) == false && dialogBox.gameObject.activeInHierarchy == false && officer != currentPlayer.GetFactionLeader())
                {
                    officerDetailMenu.transform.Find("VisitButton").gameObject.SetActive(true);
                    officerDetailMenu.transform.Find("VisitButton").GetComponent<Button>().onClick.AddListener( delegate { 
                        sfxHandler.PlaySound("click");
                        // The button is hidden before the visit starts so a second click cannot
                        // start it twice.
                        officerDetailMenu.transform.Find("VisitButton").gameObject.SetActive(false);
                        VisitOfficer(officer);
                    });
                }
            }
        }
    }

    public void Save(int saveSlot)
    {
        // Keys are prefixed with the slot number, for example slot 3 gives "3playerFactionLeader"
        // and "3currentTurn"; the turn is stored as a string because the menus read it back as
        // one.
        SaveGame.Save<string>(saveSlot.ToString() + "playerFactionLeader",  gameHandler.GetCurrentPlayer().GetFactionLeader().GetName());
        SaveGame.Save<string>(saveSlot.ToString() + "currentTurn", gameHandler.GetTurn().ToString());
        saveHandler.Save(saveSlot);
    }

    public void Load(int saveSlot)
    {
        // The slot number goes into PlayerPrefs under "LoadGame" so it is still available after
        // the scene change that follows.
        PlayerPrefs.SetInt("LoadGame", saveSlot);
        SceneManager.LoadScene("LoadedGame");
    }

    void OpenLoadMenu()
    {
        saveLoadMenu.gameObject.SetActive(true);
        // Slots 1 to 9 map to children 1 to 9 of saveLoadMenu, so child 0 is never treated as a
        // slot.
        for (int i = 1; i < 10; i++)
        {
            // A per-iteration copy is needed because a for loop variable is shared across
            // iterations; capturing i directly would make every button use 10.
            int saveSlotNumber = i;
            Transform saveSlot = saveLoadMenu.GetChild(i);
            saveSlot.transform.Find("SaveButton" + i.ToString()).GetComponent<Button>().onClick.RemoveAllListeners();
            saveSlot.transform.Find("SaveButton" + i.ToString()).GetComponent<Button>().onClick.AddListener(delegate
            {
                sfxHandler.PlaySound("click");
                Load(saveSlotNumber);
            });
            saveSlot.transform.Find("SaveButton" + i.ToString()).GetChild(0).GetComponent<TextMeshProUGUI>().text = "Load";
            string name = SaveGame.Load<string>(i.ToString() + "playerFactionLeader");
            // A slot with no stored leader name is labelled "Empty", and a missing turn leaves the
            // turn text blank.
            if (name != null)
            {
                saveSlot.transform.Find("CharacterName").GetComponent<TextMeshProUGUI>().text = name;
            }
            else
            {
                saveSlot.transform.Find("CharacterName").GetComponent<TextMeshProUGUI>().text = "Empty";
            }

            string turn = SaveGame.Load<string>(i.ToString() + "currentTurn");
            if (turn != null)
            {
                saveSlot.transform.Find("TurnNumber").GetComponent<TextMeshProUGUI>().text = "Turn " + turn;
            }
            else
            {
                saveSlot.transform.Find("TurnNumber").GetComponent<TextMeshProUGUI>().text = "";
            }
        }
    }

    void OpenSaveMenu()
    {
        //Save
        saveLoadMenu.gameObject.SetActive(true);
        // Uses the same slot layout and labels as the load menu; only the button action and
        // caption differ.
        for (int i = 1; i < 10; i++)
        {
            int saveSlotNumber = i;
            Transform saveSlot = saveLoadMenu.GetChild(i);
            saveSlot.transform.Find("SaveButton" + i.ToString()).GetComponent<Button>().onClick.RemoveAllListeners();
            saveSlot.transform.Find("SaveButton" + i.ToString()).GetComponent<Button>().onClick.AddListener(delegate
            {
                sfxHandler.PlaySound("click");
                Save(saveSlotNumber);
                // Reopening the menu after saving re-reads the keys, so the saved slot shows its
                // new leader name and turn at once.
                OpenSaveMenu();
            });
            saveSlot.transform.Find("SaveButton" + i.ToString()).GetChild(0).GetComponent<TextMeshProUGUI>().text = "Save";
            string name = SaveGame.Load<string>(i.ToString() + "playerFactionLeader");
            if (name != null)
            {
                saveSlot.transform.Find("CharacterName").GetComponent<TextMeshProUGUI>().text = name;
            }
            else
            {
                saveSlot.transform.Find("CharacterName").GetComponent<TextMeshProUGUI>().text = "Empty";
            }

            string turn = SaveGame.Load<string>(i.ToString() + "currentTurn");
            if (turn != null)
            {
                saveSlot.transform.Find("TurnNumber").GetComponent<TextMeshProUGUI>().text = "Turn " + turn;
            }
            else
            {
                saveSlot.transform.Find("TurnNumber").GetComponent<TextMeshProUGUI>().text = "";
            }
        }
    }

    void SearchOfficers()
    {
        currentCenterMenu = "searching officers";
        Dictionary<string, Officer> officersByName = officerHandler.GetOfficersByName();
        // The list is filtered only while empty; a non-empty searchedOfficersList is shown as it
        // is, without checking it again against the current search text.
        if (searchedOfficersList.Count == 0)
        {
            foreach (string officerName in officersByName.Keys)
            {
                // Case-insensitive substring match, so "sol" matches "Solen"; an empty search
                // field matches every name because IndexOf of an empty string returns 0.
                if (officerName.IndexOf(officerSearchField.text, 0, StringComparison.CurrentCultureIgnoreCase) != -1)
                {
                    searchedOfficersList.Add(officersByName[officerName]);
                }
            }
        }
        centerWindow.gameObject.SetActive(true);
        officerSelect.gameObject.SetActive(true);
        officerSelectButtons.gameObject.SetActive(true);
        raiseTroopsWindow.gameObject.SetActive(false);
        buildMenu.gameObject.SetActive(false);
        officerDetailMenu.gameObject.SetActive(false);
        foreach (Transform oldOfficerListing in officerList)
        {
            Destroy(oldOfficerListing.gameObject);
        }

        foreach (Officer officer in searchedOfficersList)
        {
            GameObject newOfficerListing = Instantiate(OfficerListing, new Vector3(0, 0, 0), Quaternion.identity);
            newOfficerListing.transform.SetParent(officerList);

            newOfficerListing.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = officer.GetName();
            // The name color here comes from GetPlayerId, while the detail panel uses factionId.
            newOfficerListing.transform.Find("Name").GetComponent<TextMeshProUGUI>().color = playerHandler.GetPlayerColor(officer.GetPlayerId());
            newOfficerListing.transform.Find("Image").GetComponent<Image>().sprite = officer.GetPortrait();
            newOfficerListing.transform.Find("FRIValue").GetComponent<TextMeshProUGUI>().text = officer.GetFri().ToString();
            newOfficerListing.transform.Find("MAGValue").GetComponent<TextMeshProUGUI>().text = officer.GetMag().ToString();
            newOfficerListing.transform.Find("POWValue").GetComponent<TextMeshProUGUI>().text = officer.GetPow().ToString();
            newOfficerListing.transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().text = officer.GetLoyalty().ToString();
            if (officer.GetLoyalty() < 30)
            {
                newOfficerListing.transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().color = new Color32(214, 30, 73, 255);
            }
            else
            {
                newOfficerListing.transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().color = new Color32(255, 255, 255, 255);
            }

            
            newOfficerListing.transform.Find("Button").gameObject.SetActive(true);
            // The listing prefab also carries training controls; search results hide them and
            // offer only the Interact button.
            newOfficerListing.transform.Find("TrainButtons").gameObject.SetActive(false);
            newOfficerListing.transform.Find("Button").GetChild(0).GetComponent<TextMeshProUGUI>().text = "Interact";
            newOfficerListing.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate
            {
                sfxHandler.PlaySound("click");
                OfficerInteractMenu(officer);
            });

            if (officer.IsAvailable() == false)
            {
                // For example a cooldown of 2 reads "UNAVAILABLE FOR 2 TURNS".
                newOfficerListing.transform.Find("CooldownText").GetComponent<TextMeshProUGUI>().text = "UNAVAILABLE FOR " + officer.GetCooldown().ToString() + " TURNS";
            }
            else
            {
                newOfficerListing.transform.Find("CooldownText").GetComponent<TextMeshProUGUI>().text = "";
            }
            newOfficerListing.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    void VisitOfficer(Officer officer)
    {
        // The count and the ID list together enforce the per-turn visit limit that
        // OfficerInteractMenu checks before showing the visit button.
        officersVisited++;
        visitedOfficerList.Add(officer.GetId());
        dialogBox.gameObject.SetActive(true);

        // Lines from the previous conversation are cleared before dialogHandler starts writing new
        // ones.
        foreach (Transform oldDialog in dialogList)
        {
            Destroy(oldDialog.gameObject);
        }
        dialogHandler.StartDialogue(officer.GetId(), officer.GetTraits(), officer.friends);
    }

    public void ResetOfficerVisits()
    {
        // Clearing both lets every officer be visited again, subject to the other checks in
        // OfficerInteractMenu.
        officersVisited = 0;
        visitedOfficerList.Clear();
    }

    void CloseDialogBox()
    {
        dialogBox.gameObject.SetActive(false);
        dialogLeftButton.gameObject.SetActive(false);
        dialogRightButton.gameObject.SetActive(false);
    }

    public void LoadGame(int loadOfficersVisited, List<int> loadVisitedOfficersList, List<int> loadProposalsSent)
    {
        officersVisited = loadOfficersVisited;
        // The passed list is kept as the same object, so later visits add to the caller's list.
        visitedOfficerList = loadVisitedOfficersList;
        proposalsSentThisTurn = loadProposalsSent;
    }

    public void SendDialogMessage(string message, Color32 messageColor)
    {
        GameObject newDialogLine = Instantiate(dialogListing, new Vector3(0, 0, 0), Quaternion.identity);
        newDialogLine.transform.SetParent(dialogList);
        newDialogLine.transform.GetComponent<TextMeshProUGUI>().text = message;
        newDialogLine.transform.GetComponent<TextMeshProUGUI>().color = messageColor;
        newDialogLine.transform.localScale = new Vector3(.7529412f,.7529412f,.7529412f);
        // Values outside the scrollbar's 0 to 1 range are clamped, so this pins the scrollbar at
        // its 0 end after each new line.
        dialogBoxScrollbar.value = -1.0f;
    }

    public void SetDialogChoice(string leftButtonText, string rightButtonText)
    {
        dialogLeftButton.gameObject.SetActive(true);
        dialogRightButton.gameObject.SetActive(true);
        // Listeners are cleared so each choice button only runs the handler for the current
        // question.
        dialogLeftButton.onClick.RemoveAllListeners();
        dialogRightButton.onClick.RemoveAllListeners();
        dialogLeftButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = leftButtonText;
        dialogRightButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = rightButtonText;
        dialogLeftButton.onClick.AddListener(delegate {
            sfxHandler.PlaySound("click");
            // The buttons are hidden before the choice is recorded and the dialogue moves on, so a
            // second press cannot register twice; ProgressDialogue runs only after
            // DialogButtonPressed has stored the side.
            DisableDialogButtons();
            dialogHandler.DialogButtonPressed("left");
            dialogHandler.ProgressDialogue();
        });
        dialogRightButton.onClick.AddListener(delegate {
            sfxHandler.PlaySound("click");
            DisableDialogButtons();
            dialogHandler.DialogButtonPressed("right");
            dialogHandler.ProgressDialogue();
        });
    }

    /// <summary>
    /// Also called by both choice handlers above, which hides the choice pair until dialogHandler
    /// asks for a new one.
    /// </summary>
    public void DisableDialogButtons()
    {
        dialogLeftButton.gameObject.SetActive(false);
        dialogRightButton.gameObject.SetActive(false);
    }
}
