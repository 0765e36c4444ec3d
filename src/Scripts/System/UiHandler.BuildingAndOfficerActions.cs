/*
 * Drives the center-window panels for the selected node and the current player: the building
 * upgrade menu, the officer training list, the list of a foreign faction's officers, and the
 * banish, gift and bribe actions on a single officer. The panel methods share the fields
 * currentCenterMenu, selectedNode, currentOfficerList, foreignOfficerList and foreignFactionId,
 * and they all draw into the same centerWindow. Each one turns on its own sub-window and turns off
 * the others, then rebuilds its rows or buttons from current game state. Purchase listeners check
 * and deduct gold, change the node or officer, and then call their own panel method again so
 * labels, costs and bindings are rebuilt. The officer actions finish by calling
 * RefreshOfficerListing.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

public partial class UiHandler : MonoBehaviour
{
    /// <summary>
    /// Opens the build panel and rebinds all six building buttons. It is also the refresh path,
    /// because every successful purchase calls it again.
    /// </summary>
    private void EnableBuildUI()
    {   
        // This check has to come before currentCenterMenu is overwritten below. Otherwise the
        // earlier "raising" state would be lost and the raise panel would not be closed through
        // CloseUnitRaisePanel.
        if (currentCenterMenu == "raising")
        {
            CloseUnitRaisePanel();
        }
        
        currentCenterMenu = "building";
        
        // Only the build menu stays visible inside the center window. The officer detail, officer
        // selection and troop raising sub-windows are hidden so that panels never overlap.
        centerWindow.gameObject.SetActive(true);
        buildMenu.gameObject.SetActive(true);
        
        officerDetailMenu.gameObject.SetActive(false);
        
        officerSelect.gameObject.SetActive(false);
        officerSelectButtons.gameObject.SetActive(false);
        
        raiseTroopsWindow.gameObject.SetActive(false);
        
        //Update build option headers
        barracks.transform.Find("BuildingName").GetComponent<TextMeshProUGUI>().text = string.Format("Barracks Lv. {0}",selectedNode.GetBarracksLevel());
        marketplace.transform.Find("BuildingName").GetComponent<TextMeshProUGUI>().text = string.Format("Marketplace Lv. {0}",selectedNode.GetMarketLevel());
        academy.transform.Find("BuildingName").GetComponent<TextMeshProUGUI>().text = string.Format("Academy Lv. {0}",selectedNode.GetAcademyLevel());
        fortifications.transform.Find("BuildingName").GetComponent<TextMeshProUGUI>().text = string.Format("Fortifications Lv. {0}",selectedNode.GetFortificationsLevel());        
        armorsmith.transform.Find("BuildingName").GetComponent<TextMeshProUGUI>().text = string.Format("Armorsmith Lv. {0}",selectedNode.GetArmorsmithLevel());
        weaponsmith.transform.Find("BuildingName").GetComponent<TextMeshProUGUI>().text = string.Format("Weaponsmith Lv. {0}",selectedNode.GetWeaponsmithLevel());
        
        // Listeners are cleared on every call because each purchase re-enters this method and adds
        // them again. Without the clear, listeners would pile up, and one click could run several
        // purchases in a row.
        barracks.transform.Find("Button").GetComponent<Button>().onClick.RemoveAllListeners();
        marketplace.transform.Find("Button").GetComponent<Button>().onClick.RemoveAllListeners();
        academy.transform.Find("Button").GetComponent<Button>().onClick.RemoveAllListeners();
        fortifications.transform.Find("Button").GetComponent<Button>().onClick.RemoveAllListeners();
        armorsmith.transform.Find("Button").GetComponent<Button>().onClick.RemoveAllListeners();
        weaponsmith.transform.Find("Button").GetComponent<Button>().onClick.RemoveAllListeners();
        
        // The current player is captured once in a local, so the listeners below charge whoever
        // was current when the menu was built. selectedNode is a field, however, and it is read
        // again at click time.
        Player currentPlayer = gameHandler.GetCurrentPlayer();
        
        // Barracks top out at level 3, and at that level the button is hidden and gets no
        // listener. The cost is 1000 + 1000 × level: level 0 shows 1000g, level 1 shows 2000g and
        // level 2 shows 3000g.
        if (selectedNode.GetBarracksLevel() == 3)
        {
            barracks.transform.Find("Button").GetComponent<Button>().gameObject.SetActive(false);
        }
        else
        {
            barracks.transform.Find("Button").GetComponent<Button>().gameObject.SetActive(true);
            barracks.transform.Find("Button").GetComponent<Button>().transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = string.Format("Build ({0}g)",1000+1000*selectedNode.GetBarracksLevel());
            
            // Gold is deducted before AddBarracksLevel, so the price charged uses the pre-upgrade
            // level and matches the label. With too little gold, only the click sound plays and
            // nothing changes.
            barracks.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate {if (currentPlayer.GetGold() >= 1000 + 1000*selectedNode.GetBarracksLevel())
                                                                                                        {
                                                                                                            currentPlayer.ModifyGold(-1000 - 1000*selectedNode.GetBarracksLevel());
                                                                                                            selectedNode.AddBarracksLevel();
                                                                                                            sfxHandler.PlaySound("build");
                                                                                                            // Rebuilding the panel updates the "Lv." header and
                                                                                                            // the next price. It also rebinds this listener
                                                                                                            // against the new level.
                                                                                                            EnableBuildUI();
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            sfxHandler.PlaySound("click");
                                                                                                        }
                                                                                                        });
        }

        // The marketplace caps at level 3 and steps by 750 per level: 750g at level 0, 1500g at
        // level 1 and 2250g at level 2.
        if (selectedNode.GetMarketLevel() == 3)
        {
            marketplace.transform.Find("Button").GetComponent<Button>().gameObject.SetActive(false);
        }
        else
        {
            marketplace.transform.Find("Button").GetComponent<Button>().gameObject.SetActive(true);
            marketplace.transform.Find("Button").GetComponent<Button>().transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = string.Format("Build ({0}g)",750+750*selectedNode.GetMarketLevel());
            
            // The sound plays before AddMarketLevel here, but the gold has already been taken at
            // the old level, so the charge still matches the displayed price.
            marketplace.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate {if (currentPlayer.GetGold() >= 750 + 750*selectedNode.GetMarketLevel())
                                                                                                        {
                                                                                                            currentPlayer.ModifyGold(-750 - 750*selectedNode.GetMarketLevel());
                                                                                                            sfxHandler.PlaySound("build");
                                                                                                            selectedNode.AddMarketLevel();
                                                                                                            EnableBuildUI();
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            sfxHandler.PlaySound("click");
                                                                                                        }
                                                                                                        });
        }
        
        // The academy has the lowest cap, level 2, and the steepest step: 1500g to reach level 1
        // and 3000g to reach level 2.
        if (selectedNode.GetAcademyLevel() == 2)
        {
            academy.transform.Find("Button").GetComponent<Button>().gameObject.SetActive(false);
        }
        else
        {
            academy.transform.Find("Button").GetComponent<Button>().gameObject.SetActive(true);
            academy.transform.Find("Button").GetComponent<Button>().transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = string.Format("Build ({0}g)",1500+1500*selectedNode.GetAcademyLevel());
            
            // This is the same check, charge and rebuild pattern as the barracks, using the
            // academy's 1500-per-level price.
            academy.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate {if (currentPlayer.GetGold() >= 1500 + 1500*selectedNode.GetAcademyLevel())
                                                                                                        {
                                                                                                            currentPlayer.ModifyGold(-1500 - 1500*selectedNode.GetAcademyLevel());
                                                                                                            sfxHandler.PlaySound("build");
                                                                                                            selectedNode.AddAcademyLevel();
                                                                                                            EnableBuildUI();
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            sfxHandler.PlaySound("click");
                                                                                                        }
                                                                                                        });
        }
        
        // Fortifications share the barracks pricing and cap: 1000g, 2000g and 3000g, with the
        // button hidden at level 3.
        if (selectedNode.GetFortificationsLevel() == 3)
        {
            fortifications.transform.Find("Button").GetComponent<Button>().gameObject.SetActive(false);
        }
        else
        {
            fortifications.transform.Find("Button").GetComponent<Button>().gameObject.SetActive(true);
            fortifications.transform.Find("Button").GetComponent<Button>().transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = string.Format("Build ({0}g)",1000+1000*selectedNode.GetFortificationsLevel());
            
            // The charge is computed from GetFortificationsLevel before AddFortificationsLevel
            // raises it.
            fortifications.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate {if (currentPlayer.GetGold() >= 1000 + 1000*selectedNode.GetFortificationsLevel())
                                                                                                        {
                                                                                                            currentPlayer.ModifyGold(-1000 - 1000*selectedNode.GetFortificationsLevel());
                                                                                                            sfxHandler.PlaySound("build");
                                                                                                            selectedNode.AddFortificationsLevel();
                                                                                                            EnableBuildUI();
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            sfxHandler.PlaySound("click");
                                                                                                        }
                                                                                                        });
        }
        
        // The armorsmith allows five levels, so prices run from 1000g at level 0 up to 5000g at
        // level 4 before the button is hidden.
        if (selectedNode.GetArmorsmithLevel() == 5)
        {
            armorsmith.transform.Find("Button").GetComponent<Button>().gameObject.SetActive(false);
        }
        else
        {
            armorsmith.transform.Find("Button").GetComponent<Button>().gameObject.SetActive(true);
            armorsmith.transform.Find("Button").GetComponent<Button>().transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = string.Format("Build ({0}g)", 1000+1000*selectedNode.GetArmorsmithLevel());
            
            // Gold is checked and charged against the armorsmith level read at click time, and
            // then the panel is rebuilt.
            armorsmith.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate {if (currentPlayer.GetGold() >= 1000 + 1000*selectedNode.GetArmorsmithLevel())
                                                                                                        {
                                                                                                            currentPlayer.ModifyGold(-1000 - 1000*selectedNode.GetArmorsmithLevel());
                                                                                                            sfxHandler.PlaySound("build");
                                                                                                            selectedNode.AddArmorsmithLevel();
                                                                                                            EnableBuildUI();
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            sfxHandler.PlaySound("click");
                                                                                                        }
                                                                                                        });
        }
        
        // The weaponsmith mirrors the armorsmith: it caps at level 5 and costs 1000 + 1000 ×
        // level.
        if (selectedNode.GetWeaponsmithLevel() == 5)
        {
            weaponsmith.transform.Find("Button").GetComponent<Button>().gameObject.SetActive(false);
        } else {
            weaponsmith.transform.Find("Button").GetComponent<Button>().gameObject.SetActive(true);
            weaponsmith.transform.Find("Button").GetComponent<Button>().transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = string.Format("Build ({0}g)",1000+1000*selectedNode.GetWeaponsmithLevel());
            
            // A successful purchase rebuilds the whole build panel. That keeps all six headers and
            // prices consistent after a single upgrade.
            weaponsmith.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate {if (currentPlayer.GetGold() >= 1000 + 1000*selectedNode.GetWeaponsmithLevel())
                                                                                                        {
                                                                                                            currentPlayer.ModifyGold(-1000 - 1000*selectedNode.GetWeaponsmithLevel());
                                                                                                            sfxHandler.PlaySound("build");
                                                                                                            selectedNode.AddWeaponsmithLevel();
                                                                                                            EnableBuildUI();
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            sfxHandler.PlaySound("click");
                                                                                                        }
                                                                                                        });
        }    
    }
    
    /// <summary>
    /// Lists the current player's available officers, each with three training buttons. Each
    /// successful training call rebuilds the list through this same method.
    /// </summary>
    private void TrainOfficers()
    {
        currentCenterMenu = "training";
        Player currentPlayer = gameHandler.GetCurrentPlayer();
        
        // The player's officers are fetched only when the cached list is empty. A non-empty
        // currentOfficerList left from an earlier call is reused as it is.
        if (currentOfficerList.Count == 0)
        {
            currentOfficerList = currentPlayer.GetOfficers();
        }
        
        // Shows the officer selection window and its buttons, and hides the troop, build and
        // detail sub-windows.
        centerWindow.gameObject.SetActive(true);
        officerSelect.gameObject.SetActive(true);
        officerSelectButtons.gameObject.SetActive(true);
        
        raiseTroopsWindow.gameObject.SetActive(false);
        
        buildMenu.gameObject.SetActive(false);
        
        officerDetailMenu.gameObject.SetActive(false);
        
        // Destroy is deferred to the end of the frame in Unity, so enumerating officerList while
        // destroying its children is fine. The old rows disappear before the new ones are drawn on
        // screen.
        foreach (Transform child in officerList)
        {
            GameObject.Destroy(child.gameObject);
        }
        
        foreach (Officer officer in currentOfficerList)
        {
            // Unavailable officers are skipped entirely here, unlike the foreign list, which shows
            // them with a cooldown message.
            if (officer.IsAvailable())
            {
                // Rows are instantiated at the origin and then parented. Their layout comes from
                // the parent container, not from this position.
                GameObject displayOfficer = Instantiate(OfficerListing, new Vector3(0, 0, 0), Quaternion.identity);
                
                displayOfficer.transform.SetParent(officerList);
                
                displayOfficer.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = officer.GetName();
                // Every row in this list takes the current player's color, since all the listed
                // officers belong to that player.
                displayOfficer.transform.Find("Name").GetComponent<TextMeshProUGUI>().color = currentPlayer.GetPlayerColor();

                displayOfficer.transform.Find("Image").GetComponent<Image>().sprite = officer.GetPortrait();
                
                displayOfficer.transform.Find("FRIValue").GetComponent<TextMeshProUGUI>().text = officer.GetFri().ToString();
                displayOfficer.transform.Find("MAGValue").GetComponent<TextMeshProUGUI>().text = officer.GetMag().ToString();
                displayOfficer.transform.Find("POWValue").GetComponent<TextMeshProUGUI>().text = officer.GetPow().ToString();
                displayOfficer.transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().text = officer.GetLoyalty().ToString();

                
                // Loyalty under 30 is drawn in red: 29 shows red and 30 shows white. The white
                // branch sets the color explicitly rather than relying on the prefab's default.
                if (officer.GetLoyalty() < 30)
                {
                    displayOfficer.transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().color = new Color32(214, 30, 73, 255);
                }
                else
                {
                    displayOfficer.transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().color = new Color32(255,255,255,255);   
                }
                
                // The same listing prefab serves both lists. Here the single Button is hidden and
                // the three training buttons are shown, which is the reverse of
                // SelectForeignOfficer.
                displayOfficer.transform.Find("Button").gameObject.SetActive(false);
                displayOfficer.transform.Find("TrainButtons").gameObject.SetActive(true);

                
                            // Each delegate captures its own foreach officer, so a button trains
                            // the officer on its row. A successful click costs 300 gold, adds 100
                            // xp to the "fri" stat and rebuilds the list. The click sound plays
                            // whether or not the gold is enough.
                            displayOfficer.transform.Find("TrainButtons").transform.Find("TrainFri").GetComponent<Button>().onClick.AddListener(delegate{sfxHandler.PlaySound("click");
                                                                                                                                                        if (currentPlayer.GetGold() >= 300)
                                                                                                                                                        {
                                                                                                                                                            currentPlayer.ModifyGold(-300);
                                                                                                                                                            officer.AddXp("fri",100);
                                                                                                                                                            TrainOfficers();
                                                                                                                                                        }
                                                                                                                                                       });
                
                // This is the same 300-gold, 100-xp trade as above, applied to the "mag" stat.
                displayOfficer.transform.Find("TrainButtons").transform.Find("TrainMag").GetComponent<Button>().onClick.AddListener(delegate{sfxHandler.PlaySound("click");
                                                                                                                                                        if (currentPlayer.GetGold() >= 300)
                                                                                                                                                        {
                                                                                                                                                            currentPlayer.ModifyGold(-300);
                                                                                                                                                            officer.AddXp("mag",100);
                                                                                                                                                            TrainOfficers();
                                                                                                                                                        }
                                                                                                                                                       });
                
                // This is the same 300-gold, 100-xp trade, applied to the "pow" stat. With less
                // than 300 gold, only the sound plays.
                displayOfficer.transform.Find("TrainButtons").transform.Find("TrainPow").GetComponent<Button>().onClick.AddListener(delegate{sfxHandler.PlaySound("click");
                                                                                                                                                        if (currentPlayer.GetGold() >= 300)
                                                                                                                                                        {
                                                                                                                                                            currentPlayer.ModifyGold(-300);
                                                                                                                                                            officer.AddXp("pow",100);
                                                                                                                                                            TrainOfficers();
                                                                                                                                                        }
                                                                                                                                                       });
                // SetParent without a second argument keeps the row's world scale, which can leave
                // an odd local scale under a scaled canvas. Resetting localScale to 1 restores the
                // prefab size.
                displayOfficer.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }
    }
    
    /// <summary>
    /// Removes the officer from the current player and refunds 100 gold. It then clears any
    /// governor or unit links so that no node or unit still points at the officer.
    /// </summary>
    void BanishOfficer(Officer officer)
    {
        gameHandler.GetCurrentPlayer().RemoveOfficer(officer);
        // The officer's faction is set to 999. SelectForeignOfficer also treats 999 as an owner id
        // whose officers are not loaded.
        officer.factionId = 999;
        gameHandler.GetCurrentPlayer().ModifyGold(100);
        
        // The governed node is cleared only when the officer is flagged as a governor, so nodes
        // governed by someone else are left alone.
        if(officer.isGovernor)
        {
            officer.GetGovernedNode().SetGovernor(null);
        }
        
        // A commanding officer is taken out of their unit through the unit's own removal method.
        if (officer.isCommanding)
        {
            officer.GetCommandedUnit().RemoveOfficerFromUnit(officer);
        }
        
        RefreshOfficerListing();
    }
    

    /// <summary>
    /// Spends 250 gold to raise the officer's loyalty by 5. This method itself does not compare the
    /// player's gold with the cost before deducting it.
    /// </summary>
    void GiveGiftToOfficer(Officer officer)
    {
        gameHandler.GetCurrentPlayer().ModifyGold(-250);
        officer.ModifyLoyalty(5);
        
        RefreshOfficerListing();
    }

    /// <summary>
    /// Spends 700 gold to lower the target officer's loyalty. The drop is 5, or 10 for an officer
    /// with the "Greedy" trait. For example, a Greedy officer at loyalty 34 falls to 24, which then
    /// shows in red in the listings.
    /// </summary>
    void BribeOfficer(Officer officer)
    {
        gameHandler.GetCurrentPlayer().ModifyGold(-700);
        int lossRate = -5;
        if (officer.HasTrait("Greedy"))
        {
            lossRate = -10;
        }
        officer.ModifyLoyalty(lossRate);
        
        RefreshOfficerListing();
    }
    
    /// <summary>
    /// Lists every officer of the faction that owns the selected node, each with an Interact
    /// button. The list is cached in foreignOfficerList and keyed by foreignFactionId.
    /// </summary>
    private void SelectForeignOfficer()
    {
        currentCenterMenu = "selecting foreign officer";
        
        if (selectedNode != null)
        {
            // The list is reloaded only when the selected node's owner differs from the cached
            // faction and is not 999. Reopening the panel for the same faction, for an owner of
            // 999, or with no selected node shows the previously cached list.
            if (foreignFactionId != selectedNode.GetOwnerId() && selectedNode.GetOwnerId() != 999)
            {
                foreignOfficerList = playerHandler.GetPlayer(selectedNode.GetOwnerId()).GetOfficers();
                foreignFactionId = selectedNode.GetOwnerId();
            }
        }
        
        centerWindow.gameObject.SetActive(true);
        officerSelect.gameObject.SetActive(true);
        officerSelectButtons.gameObject.SetActive(true);
        
        raiseTroopsWindow.gameObject.SetActive(false);
        
        buildMenu.gameObject.SetActive(false);
        
        officerDetailMenu.gameObject.SetActive(false);
        
        // Old rows are cleared the same way as in TrainOfficers, because both lists share the
        // officerList container.
        foreach (Transform child in officerList)
        {
            GameObject.Destroy(child.gameObject);
        }
        
        // Unlike TrainOfficers, no availability filter is applied, so officers on cooldown are
        // listed as well.
        foreach (Officer officer in foreignOfficerList)
        {
            GameObject displayOfficer = Instantiate(OfficerListing, new Vector3(0, 0, 0), Quaternion.identity);
            
            displayOfficer.transform.SetParent(officerList);
            
            displayOfficer.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = officer.GetName();
            // The name color comes from the officer's own player id through playerHandler, not
            // from the current player.
            displayOfficer.transform.Find("Name").GetComponent<TextMeshProUGUI>().color = playerHandler.GetPlayerColor(officer.GetPlayerId());

            displayOfficer.transform.Find("Image").GetComponent<Image>().sprite = officer.GetPortrait();
            
            displayOfficer.transform.Find("FRIValue").GetComponent<TextMeshProUGUI>().text = officer.GetFri().ToString();
            displayOfficer.transform.Find("MAGValue").GetComponent<TextMeshProUGUI>().text = officer.GetMag().ToString();
            displayOfficer.transform.Find("POWValue").GetComponent<TextMeshProUGUI>().text = officer.GetPow().ToString();
            displayOfficer.transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().text = officer.GetLoyalty().ToString();
            
          
            if (officer.GetLoyalty() < 30)
            {
                displayOfficer.transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().color = new Color32(214, 30, 73, 255);
            }
            else
            {
                displayOfficer.transform.Find("LOYValue").GetComponent<TextMeshProUGUI>().color = new Color32(255,255,255,255);   
            }
            
            // The Interact button is shown and the training buttons are hidden, which is the
            // reverse of the toggles in TrainOfficers.
            displayOfficer.transform.Find("Button").gameObject.SetActive(true);
            displayOfficer.transform.Find("TrainButtons").gameObject.SetActive(false);

            displayOfficer.transform.Find("Button").GetChild(0).GetComponent<TextMeshProUGUI>().text = "Interact";
            // Each Interact button captures its own row's officer and opens OfficerInteractMenu
            // for it after the click sound.
            displayOfficer.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate{sfxHandler.PlaySound("click");OfficerInteractMenu(officer);});
 
            // An officer with a cooldown of 3 shows "UNAVAILABLE FOR 3 TURNS". Available officers
            // get an empty string so that no cooldown text is left on the row.
            if (!officer.IsAvailable())
                displayOfficer.transform.Find("CooldownText").GetComponent<TextMeshProUGUI>().text = "UNAVAILABLE FOR " + officer.GetCooldown().ToString() + " TURNS";
            else
                displayOfficer.transform.Find("CooldownText").GetComponent<TextMeshProUGUI>().text = "";
            
            // Resets the scale that SetParent may have altered, the same as in the training list.
            displayOfficer.transform.localScale = new Vector3(1f, 1f, 1f);

        }
    }
}
