/*
 * Builds and shows the pre-battle panel, where the player picks one tactic for each of three slots
 * (centre, left flank, right flank) before a fight between two units. ShowPreBattleView fills
 * every slot with both units' officer portraits, names and tactic lists. It falls back to a
 * placeholder portrait, "No Commander" and the tactic handler's default tactics wherever a slot
 * has no officer. Tactic rows are clickable and pass the clicked name to RefreshTacticList along
 * with the opposite side's column. The confirm button gathers the three player choices, sends them
 * to the game handler, hides the panel and signals that player input is done.
 */
using System.Collections.Generic;
using TMPro;
using Dan.Main;
using Dan.Models;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

public partial class UiHandler : MonoBehaviour
{
    /// <summary>
    /// Lays out the whole pre-battle panel for the given player and enemy unit and wires its
    /// buttons; it returns at once, and the battle only continues when the confirm handler runs.
    /// The panel must contain the named children used below (BattleName, Center, LeftFlank,
    /// RightFlank, ConfirmPrebattleButton and their inner labels), otherwise the Find/GetComponent
    /// chains throw. The units' owners must be non-null, as their colours are read in every slot.
    /// </summary>
    public void ShowPreBattleView(Unit playerUnit, Unit enemyUnit)
    {
        // The entry voice line depends only on the player's centre officer; flank officers and the
        // enemy unit play no part in it.
        if (playerUnit.GetCenterOfficer() != null)
        {
            // GetCenterOfficer is called again here rather than cached, so this relies on it
            // returning the same officer as in the null check just above.
            voiceHandler.PlayUnitEnterBattle(playerUnit.GetCenterOfficer().GetId());
        }
        else
        {
            // With no centre officer, a fixed id is passed to the voice handler instead of an
            // officer's id.
            voiceHandler.PlayUnitEnterBattle(123456789);
        }
        
        // The panel is switched on first; the only place in this method that switches it off again
        // is the confirm handler at the end.
        prebattle.gameObject.SetActive(true);
        // Title and colour come from the player unit's current node only; the enemy unit's node is
        // never read here.
        prebattle.transform.Find("BattleName").GetComponent<TextMeshProUGUI>().text = "Battle of " + playerUnit.GetCurrentNode().GetName();
        
        prebattle.transform.Find("BattleName").GetComponent<TextMeshProUGUI>().color = playerUnit.GetCurrentNode().GetColor();
        
        prebattle.transform.Find("PlayerUnitSize").GetComponent<TextMeshProUGUI>().color =
            playerUnit.GetOwner().GetPlayerColor();
        // Concatenating with an empty string turns the unit size into its text form, e.g. a size
        // of 120 shows as "120".
        prebattle.transform.Find("PlayerUnitSize").GetComponent<TextMeshProUGUI>().text =
            "" + playerUnit.GetSize();
        prebattle.transform.Find("EnemyUnitSize").GetComponent<TextMeshProUGUI>().color =
            enemyUnit.GetOwner().GetPlayerColor();
        prebattle.transform.Find("EnemyUnitSize").GetComponent<TextMeshProUGUI>().text =
            "" + enemyUnit.GetSize();

        #region Player Unit UI

        // if you have an officer on your unit
        if (playerUnit.GetCenterOfficer() != null)
        {
            // Each slot panel holds widgets for both sides: PlayerOfficer, AttackerOfficerName and
            // SelectedTactic* for the player, DefenderOfficer, DefenderOfficerName and
            // EnemyTactic* for the enemy, plus two tactic columns addressed by child index.
            var center = prebattle.transform.Find("Center").transform;
            center.transform.Find("PlayerOfficer").GetComponent<Image>().sprite =
                playerUnit.GetCenterOfficer().GetPortrait();
            center.transform.Find("AttackerOfficerName").GetComponent<TextMeshProUGUI>().text =
                playerUnit.GetCenterOfficer().GetName();
            center.transform.Find("AttackerOfficerName").GetComponent<TextMeshProUGUI>().color =
                playerUnit.GetOwner().GetPlayerColor();

            // These two labels are captured by the click handlers below, so every later click in
            // this slot writes into them.
            var tacticName = center.transform.Find("SelectedTacticName").GetComponent<TextMeshProUGUI>();
            var tacticDesc = center.transform.Find("SelectedTacticDesc").GetComponent<TextMeshProUGUI>();
            // "Select a tactic" is also the marker the confirm handler compares against; if the
            // wording changes here it must change there too, or an untouched slot would submit
            // this placeholder as a tactic name.
            tacticName.text = "Select a tactic";
            tacticName.color = playerUnit.GetOwner().GetPlayerColor();
            tacticDesc.text = "";

            // Child 0 of the slot leads down three levels to the player's column and child 1 to
            // the enemy's; reordering those children in the scene silently swaps the two columns.
            var playerTacticsList = center.transform.GetChild(0).GetChild(0).GetChild(0).transform;
            var opponentTacticsList = center.transform.GetChild(1).GetChild(0).GetChild(0).transform;
            
            // Rows from the previous battle are removed first. Unity's Destroy is deferred to the
            // end of the frame, so enumerating the transform while destroying its children does
            // not skip any.
            foreach (Transform child in playerTacticsList)
            {
                Destroy(child.gameObject);
            }
            
            // An officer with no tactics leaves the column empty; the label then keeps its
            // placeholder and the confirm handler picks a random tactic for this slot.
            var playerTactics = playerUnit.GetCenterOfficer().GetTactics();
            foreach (var tactic in playerTactics)
            {
                // The FriendListing prefab is reused as a tactic row; it is created at the origin
                // and only afterwards placed under the column.
                GameObject tacticListing = Instantiate(FriendListing, new Vector3(0, 0, 0), Quaternion.identity);
                // The GameObject name holds the tactic string, and the click handler reads it back
                // from there at click time.
                tacticListing.gameObject.name = tactic;
                tacticListing.transform.SetParent(playerTacticsList);
                tacticListing.GetComponent<TextMeshProUGUI>().text = tactic;
                // Rows are fresh instances, so each gets exactly one listener added here. A click
                // plays a sound, shows the tactic name and its description in this slot, and
                // passes the enemy column with the chosen name to RefreshTacticList. Clicking
                // another row overwrites the label, so the last click in a slot wins.
                tacticListing.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate
                {
                    sfxHandler.PlaySound("click");
                    tacticName.text = tacticListing.gameObject.name;
                    tacticDesc.text = tacticHandler.GetDescription(tacticListing.gameObject.name);
                    // The opposite side's column and the chosen name are handed over together;
                    // this is the only call in the file that touches the other column after a
                    // click.
                    RefreshTacticList(opponentTacticsList, tacticListing.gameObject.name);
                });
                // SetParent keeps world scale by default, which can leave a non-unit local scale
                // under a scaled canvas; resetting to 1 makes rows match the layout.
                tacticListing.transform.localScale = new Vector3(1, 1, 1);
            }
        }
        else
        {
            // Same steps as the officer branch, but rows come from the default tactic set and the
            // portrait and name show placeholders. The label set-up comes first and the portrait
            // last, which has no effect on the result.
            var center = prebattle.transform.Find("Center").transform;
            var tacticName = center.transform.Find("SelectedTacticName").GetComponent<TextMeshProUGUI>();
            var tacticDesc = center.transform.Find("SelectedTacticDesc").GetComponent<TextMeshProUGUI>();
            tacticName.text = "Select a tactic";
            tacticName.color = playerUnit.GetOwner().GetPlayerColor();
            tacticDesc.text = "";
            
            var playerTacticsList = center.transform.GetChild(0).GetChild(0).GetChild(0).transform;
            var opponentTacticsList = center.transform.GetChild(1).GetChild(0).GetChild(0).transform;
            
            foreach (Transform child in playerTacticsList)
            {
                Destroy(child.gameObject);
            }
            
            // Default tactics give an officerless slot a list to choose from, so its choice still
            // flows through the same confirm path.
            var playerTactics = tacticHandler.GetDefaultTactics();
            foreach (var tactic in playerTactics)
            {
                GameObject tacticListing = Instantiate(FriendListing, new Vector3(0, 0, 0), Quaternion.identity);
                tacticListing.gameObject.name = tactic;
                tacticListing.transform.SetParent(playerTacticsList);
                tacticListing.GetComponent<TextMeshProUGUI>().text = tactic;
                tacticListing.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate
                {
                    sfxHandler.PlaySound("click");
                    tacticName.text = tacticListing.gameObject.name;
                    tacticDesc.text = tacticHandler.GetDescription(tacticListing.gameObject.name);
                    RefreshTacticList(opponentTacticsList, tacticListing.gameObject.name);
                });
                tacticListing.transform.localScale = new Vector3(1, 1, 1);
            }
            
            // missingPortrait and the "No Commander" text mark the empty slot; the name still
            // takes the player colour so both sides stay told apart.
            center.transform.Find("PlayerOfficer").GetComponent<Image>().sprite =
                missingPortrait;
            center.transform.Find("AttackerOfficerName").GetComponent<TextMeshProUGUI>().text =
                "No Commander";
            center.transform.Find("AttackerOfficerName").GetComponent<TextMeshProUGUI>().color =
                playerUnit.GetOwner().GetPlayerColor();
        }
        
        // if you have an officer on your left flank
        if (playerUnit.GetFlank1Officer() != null)
        {
            // The player's left flank panel shows the unit's first flank officer.
            var flank = prebattle.transform.Find("LeftFlank").transform;
            flank.transform.Find("PlayerOfficer").GetComponent<Image>().sprite =
                playerUnit.GetFlank1Officer().GetPortrait();
            flank.transform.Find("AttackerOfficerName").GetComponent<TextMeshProUGUI>().text =
                playerUnit.GetFlank1Officer().GetName();
            flank.transform.Find("AttackerOfficerName").GetComponent<TextMeshProUGUI>().color =
                playerUnit.GetOwner().GetPlayerColor();
            
            // As in the centre, these labels are captured per slot, so clicks here never change
            // the centre or right-flank labels.
            var tacticName = flank.transform.Find("SelectedTacticName").GetComponent<TextMeshProUGUI>();
            var tacticDesc = flank.transform.Find("SelectedTacticDesc").GetComponent<TextMeshProUGUI>();
            tacticName.text = "Select a tactic";
            tacticName.color = playerUnit.GetOwner().GetPlayerColor();
            tacticDesc.text = "";

            // Same child layout as the centre: index 0 is the player column, index 1 the enemy
            // column.
            var playerTacticsList = flank.transform.GetChild(0).GetChild(0).GetChild(0).transform;
            var opponentTacticsList = flank.transform.GetChild(1).GetChild(0).GetChild(0).transform;
            
            foreach (Transform child in playerTacticsList)
            {
                Destroy(child.gameObject);
            }
            
            // Tactics come from the flank officer, not the centre officer, so each slot can offer
            // a different list.
            var playerTactics = playerUnit.GetFlank1Officer().GetTactics();
            foreach (var tactic in playerTactics)
            {
                GameObject tacticListing = Instantiate(FriendListing, new Vector3(0, 0, 0), Quaternion.identity);
                tacticListing.gameObject.name = tactic;
                tacticListing.transform.SetParent(playerTacticsList);
                tacticListing.GetComponent<TextMeshProUGUI>().text = tactic;
                tacticListing.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate
                {
                    sfxHandler.PlaySound("click");
                    tacticName.text = tacticListing.gameObject.name;
                    tacticDesc.text = tacticHandler.GetDescription(tacticListing.gameObject.name);
                    // The left flank's enemy column is refreshed, matching the panel where this
                    // row was clicked.
                    RefreshTacticList(opponentTacticsList, tacticListing.gameObject.name);
                });
                tacticListing.transform.localScale = new Vector3(1, 1, 1);
            }
        }
        else
        {
            // Left flank without an officer: default tactics plus placeholder portrait and name.
            var flank = prebattle.transform.Find("LeftFlank").transform;
            var tacticName = flank.transform.Find("SelectedTacticName").GetComponent<TextMeshProUGUI>();
            var tacticDesc = flank.transform.Find("SelectedTacticDesc").GetComponent<TextMeshProUGUI>();
            tacticName.text = "Select a tactic";
            tacticName.color = playerUnit.GetOwner().GetPlayerColor();
            tacticDesc.text = "";
            
            var playerTacticsList = flank.transform.GetChild(0).GetChild(0).GetChild(0).transform;
            var opponentTacticsList = flank.transform.GetChild(1).GetChild(0).GetChild(0).transform;
            
            foreach (Transform child in playerTacticsList)
            {
                Destroy(child.gameObject);
            }
            
            // The same default set is used for every officerless slot, on both sides.
            var playerTactics = tacticHandler.GetDefaultTactics();
            foreach (var tactic in playerTactics)
            {
                GameObject tacticListing = Instantiate(FriendListing, new Vector3(0, 0, 0), Quaternion.identity);
                tacticListing.gameObject.name = tactic;
                tacticListing.transform.SetParent(playerTacticsList);
                tacticListing.GetComponent<TextMeshProUGUI>().text = tactic;
                tacticListing.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate
                {
                    sfxHandler.PlaySound("click");
                    tacticName.text = tacticListing.gameObject.name;
                    tacticDesc.text = tacticHandler.GetDescription(tacticListing.gameObject.name);
                    RefreshTacticList(opponentTacticsList, tacticListing.gameObject.name);
                });
                tacticListing.transform.localScale = new Vector3(1, 1, 1);
            }
            
            flank.transform.Find("PlayerOfficer").GetComponent<Image>().sprite =
                missingPortrait;
            flank.transform.Find("AttackerOfficerName").GetComponent<TextMeshProUGUI>().text =
                "No Commander";
            flank.transform.Find("AttackerOfficerName").GetComponent<TextMeshProUGUI>().color =
                playerUnit.GetOwner().GetPlayerColor();
        }
        
        // if you have an officer on your right flank
        if (playerUnit.GetFlank2Officer() != null)
        {
            // The player's right flank panel shows the unit's second flank officer.
            var flank = prebattle.transform.Find("RightFlank").transform;
            flank.transform.Find("PlayerOfficer").GetComponent<Image>().sprite =
                playerUnit.GetFlank2Officer().GetPortrait();
            flank.transform.Find("AttackerOfficerName").GetComponent<TextMeshProUGUI>().text =
                playerUnit.GetFlank2Officer().GetName();
            flank.transform.Find("AttackerOfficerName").GetComponent<TextMeshProUGUI>().color =
                playerUnit.GetOwner().GetPlayerColor();
            
            var tacticName = flank.transform.Find("SelectedTacticName").GetComponent<TextMeshProUGUI>();
            var tacticDesc = flank.transform.Find("SelectedTacticDesc").GetComponent<TextMeshProUGUI>();
            tacticName.text = "Select a tactic";
            tacticName.color = playerUnit.GetOwner().GetPlayerColor();
            tacticDesc.text = "";

            // The enemy column is looked up before the player column here, unlike the other
            // branches; the order of these two look-ups does not affect the result.
            var opponentTacticsList = flank.transform.GetChild(1).GetChild(0).GetChild(0).transform;
            
            var playerTacticsList = flank.transform.GetChild(0).GetChild(0).GetChild(0).transform;
            foreach (Transform child in playerTacticsList)
            {
                Destroy(child.gameObject);
            }
            
            // Second-flank officer tactics fill this column.
            var playerTactics = playerUnit.GetFlank2Officer().GetTactics();
            foreach (var tactic in playerTactics)
            {
                GameObject tacticListing = Instantiate(FriendListing, new Vector3(0, 0, 0), Quaternion.identity);
                tacticListing.gameObject.name = tactic;
                tacticListing.transform.SetParent(playerTacticsList);
                tacticListing.GetComponent<TextMeshProUGUI>().text = tactic;
                tacticListing.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate
                {
                    sfxHandler.PlaySound("click");
                    tacticName.text = tacticListing.gameObject.name;
                    tacticDesc.text = tacticHandler.GetDescription(tacticListing.gameObject.name);
                    RefreshTacticList(opponentTacticsList, tacticListing.gameObject.name);
                });
                tacticListing.transform.localScale = new Vector3(1, 1, 1);
            }
            
        }
        else
        {
            // Right flank without an officer: default tactics plus placeholder portrait and name.
            var flank = prebattle.transform.Find("RightFlank").transform;
            var tacticName = flank.transform.Find("SelectedTacticName").GetComponent<TextMeshProUGUI>();
            var tacticDesc = flank.transform.Find("SelectedTacticDesc").GetComponent<TextMeshProUGUI>();
            tacticName.text = "Select a tactic";
            tacticName.color = playerUnit.GetOwner().GetPlayerColor();
            tacticDesc.text = "";
            
            var playerTacticsList = flank.transform.GetChild(0).GetChild(0).GetChild(0).transform;
            var opponentTacticsList = flank.transform.GetChild(1).GetChild(0).GetChild(0).transform;
            
            foreach (Transform child in playerTacticsList)
            {
                Destroy(child.gameObject);
            }
            
            // Rows built here behave exactly like the officer rows, so a default pick is submitted
            // the same way.
            var playerTactics = tacticHandler.GetDefaultTactics();
            foreach (var tactic in playerTactics)
            {
                GameObject tacticListing = Instantiate(FriendListing, new Vector3(0, 0, 0), Quaternion.identity);
                tacticListing.gameObject.name = tactic;
                tacticListing.transform.SetParent(playerTacticsList);
                tacticListing.GetComponent<TextMeshProUGUI>().text = tactic;
                tacticListing.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate
                {
                    sfxHandler.PlaySound("click");
                    tacticName.text = tacticListing.gameObject.name;
                    tacticDesc.text = tacticHandler.GetDescription(tacticListing.gameObject.name);
                    RefreshTacticList(opponentTacticsList, tacticListing.gameObject.name);
                });
                tacticListing.transform.localScale = new Vector3(1, 1, 1);
            }
            
            flank.transform.Find("PlayerOfficer").GetComponent<Image>().sprite =
                missingPortrait;
            flank.transform.Find("AttackerOfficerName").GetComponent<TextMeshProUGUI>().text =
                "No Commander";
            flank.transform.Find("AttackerOfficerName").GetComponent<TextMeshProUGUI>().color =
                playerUnit.GetOwner().GetPlayerColor();
        }

        #endregion

        #region Enemy Unit UI

        // if the enemy has an officer on its unit
        if (enemyUnit.GetCenterOfficer() != null)
        {
            // Enemy slots write to the Defender* and EnemyTactic* widgets in the same three panels
            // the player side already filled.
            var center = prebattle.transform.Find("Center").transform;
            center.transform.Find("DefenderOfficer").GetComponent<Image>().sprite =
                enemyUnit.GetCenterOfficer().GetPortrait();
            center.transform.Find("DefenderOfficerName").GetComponent<TextMeshProUGUI>().text =
                enemyUnit.GetCenterOfficer().GetName();
            center.transform.Find("DefenderOfficerName").GetComponent<TextMeshProUGUI>().color =
                enemyUnit.GetOwner().GetPlayerColor();
            
            var tacticName = center.transform.Find("EnemyTactic").GetComponent<TextMeshProUGUI>();
            var tacticDesc = center.transform.Find("EnemyTacticDesc").GetComponent<TextMeshProUGUI>();
            // The enemy's real choice is never shown; these labels only preview what a clicked row
            // would mean. The confirm handler never reads them.
            tacticName.text = "Unknown tactic";
            tacticName.color = enemyUnit.GetOwner().GetPlayerColor();
            tacticDesc.text = "Select tactic from list to preview";

            // Indices are swapped relative to the player side: the enemy column is child 1 and the
            // column passed on as the opponent's is child 0, the player's.
            var enemyTacticsList = center.transform.GetChild(1).GetChild(0).GetChild(0).transform;
            var opponentTacticsList = center.transform.GetChild(0).GetChild(0).GetChild(0).transform;

            // Only the enemy column is cleared here; the player column filled above in this slot
            // is left alone.
            foreach (Transform child in enemyTacticsList)
            {
                Destroy(child.gameObject);
            }
            
            // The enemy centre officer's own tactics are listed for previewing.
            var enemyTactics = enemyUnit.GetCenterOfficer().GetTactics();
            foreach (var tactic in enemyTactics)
            {
                GameObject tacticListing = Instantiate(FriendListing, new Vector3(0, 0, 0), Quaternion.identity);
                tacticListing.gameObject.name = tactic;
                tacticListing.transform.SetParent(enemyTacticsList);
                tacticListing.GetComponent<TextMeshProUGUI>().text = tactic;
                tacticListing.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate
                {
                    sfxHandler.PlaySound("click");
                    // The trailing "?" marks the label as a guess about the enemy, not a choice.
                    tacticName.text = tacticListing.gameObject.name + "?";
                    tacticDesc.text = tacticHandler.GetDescription(tacticListing.gameObject.name);
                    // The player's column in this slot is passed as the opponent list, the mirror
                    // image of the player-side handlers.
                    RefreshTacticList(opponentTacticsList, tacticListing.gameObject.name);
                });
                tacticListing.transform.localScale = new Vector3(1, 1, 1);
            }
        }
        else
        {
            // Enemy centre without an officer: default tactics are listed and the defender
            // portrait and name show placeholders.
            var center = prebattle.transform.Find("Center").transform;
            var tacticName = center.transform.Find("EnemyTactic").GetComponent<TextMeshProUGUI>();
            var tacticDesc = center.transform.Find("EnemyTacticDesc").GetComponent<TextMeshProUGUI>();
            tacticName.text = "Unknown tactic";
            tacticName.color = enemyUnit.GetOwner().GetPlayerColor();
            tacticDesc.text = "Select tactic from list to preview";
            
            var enemyTacticsList = center.transform.GetChild(1).GetChild(0).GetChild(0).transform;
            var opponentTacticsList = center.transform.GetChild(0).GetChild(0).GetChild(0).transform;
            
            foreach (Transform child in enemyTacticsList)
            {
                Destroy(child.gameObject);
            }
            
            // Default tactics stand in for the enemy's list, so the player can still preview them.
            var enemyTactics = tacticHandler.GetDefaultTactics();
            foreach (var tactic in enemyTactics)
            {
                GameObject tacticListing = Instantiate(FriendListing, new Vector3(0, 0, 0), Quaternion.identity);
                tacticListing.gameObject.name = tactic;
                tacticListing.transform.SetParent(enemyTacticsList);
                tacticListing.GetComponent<TextMeshProUGUI>().text = tactic;
                tacticListing.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate
                {
                    sfxHandler.PlaySound("click");
                    tacticName.text = tacticListing.gameObject.name + "?";
                    tacticDesc.text = tacticHandler.GetDescription(tacticListing.gameObject.name);
                    RefreshTacticList(opponentTacticsList, tacticListing.gameObject.name);
                });
                tacticListing.transform.localScale = new Vector3(1, 1, 1);
            }
            
            center.transform.Find("DefenderOfficer").GetComponent<Image>().sprite =
                missingPortrait;
            center.transform.Find("DefenderOfficerName").GetComponent<TextMeshProUGUI>().text =
                "No Commander";
            center.transform.Find("DefenderOfficerName").GetComponent<TextMeshProUGUI>().color =
                enemyUnit.GetOwner().GetPlayerColor();
        }

        // if the enemy has an officer facing your left flank
        if (enemyUnit.GetFlank2Officer() != null)
        {
            // Enemy flank officers are mirrored: the enemy's second flank officer is shown on the
            // player's LeftFlank panel, because the armies face each other.
            var flank = prebattle.transform.Find("LeftFlank").transform;
            flank.transform.Find("DefenderOfficer").GetComponent<Image>().sprite =
                enemyUnit.GetFlank2Officer().GetPortrait();
            flank.transform.Find("DefenderOfficerName").GetComponent<TextMeshProUGUI>().text =
                enemyUnit.GetFlank2Officer().GetName();
            flank.transform.Find("DefenderOfficerName").GetComponent<TextMeshProUGUI>().color =
                enemyUnit.GetOwner().GetPlayerColor();
            
            var tacticName = flank.transform.Find("EnemyTactic").GetComponent<TextMeshProUGUI>();
            var tacticDesc = flank.transform.Find("EnemyTacticDesc").GetComponent<TextMeshProUGUI>();
            tacticName.text = "Unknown tactic";
            tacticName.color = enemyUnit.GetOwner().GetPlayerColor();
            tacticDesc.text = "Select tactic from list to preview";
            
            // Same swapped indices as the enemy centre: child 1 is the enemy column, child 0 the
            // player column.
            var enemyTacticsList = flank.transform.GetChild(1).GetChild(0).GetChild(0).transform;
            var opponentTacticsList = flank.transform.GetChild(0).GetChild(0).GetChild(0).transform;

            foreach (Transform child in enemyTacticsList)
            {
                Destroy(child.gameObject);
            }
            
            // Tactics of the enemy's second flank officer, matching the officer shown in this
            // panel.
            var enemyTactics = enemyUnit.GetFlank2Officer().GetTactics();
            foreach (var tactic in enemyTactics)
            {
                GameObject tacticListing = Instantiate(FriendListing, new Vector3(0, 0, 0), Quaternion.identity);
                tacticListing.gameObject.name = tactic;
                tacticListing.transform.SetParent(enemyTacticsList);
                tacticListing.GetComponent<TextMeshProUGUI>().text = tactic;
                tacticListing.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate
                {
                    sfxHandler.PlaySound("click");
                    // Preview clicks only change the enemy labels and refresh the player column;
                    // they never alter the player's selection labels.
                    tacticName.text = tacticListing.gameObject.name + "?";
                    tacticDesc.text = tacticHandler.GetDescription(tacticListing.gameObject.name);
                    RefreshTacticList(opponentTacticsList, tacticListing.gameObject.name);
                });
                tacticListing.transform.localScale = new Vector3(1, 1, 1);
            }
        }
        else
        {
            // Enemy side facing the player's left flank without an officer: default tactics and
            // placeholders.
            var flank = prebattle.transform.Find("LeftFlank").transform;
            var tacticName = flank.transform.Find("EnemyTactic").GetComponent<TextMeshProUGUI>();
            var tacticDesc = flank.transform.Find("EnemyTacticDesc").GetComponent<TextMeshProUGUI>();
            tacticName.text = "Unknown tactic";
            tacticName.color = enemyUnit.GetOwner().GetPlayerColor();
            tacticDesc.text = "Select tactic from list to preview";
            
            var enemyTacticsList = flank.transform.GetChild(1).GetChild(0).GetChild(0).transform;
            var opponentTacticsList = flank.transform.GetChild(0).GetChild(0).GetChild(0).transform;
            
            foreach (Transform child in enemyTacticsList)
            {
                Destroy(child.gameObject);
            }
            
            var enemyTactics = tacticHandler.GetDefaultTactics();
            foreach (var tactic in enemyTactics)
            {
                GameObject tacticListing = Instantiate(FriendListing, new Vector3(0, 0, 0), Quaternion.identity);
                tacticListing.gameObject.name = tactic;
                tacticListing.transform.SetParent(enemyTacticsList);
                tacticListing.GetComponent<TextMeshProUGUI>().text = tactic;
                tacticListing.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate
                {
                    sfxHandler.PlaySound("click");
                    tacticName.text = tacticListing.gameObject.name + "?";
                    tacticDesc.text = tacticHandler.GetDescription(tacticListing.gameObject.name);
                    RefreshTacticList(opponentTacticsList, tacticListing.gameObject.name);
                });
                tacticListing.transform.localScale = new Vector3(1, 1, 1);
            }
            
            flank.transform.Find("DefenderOfficer").GetComponent<Image>().sprite =
                missingPortrait;
            flank.transform.Find("DefenderOfficerName").GetComponent<TextMeshProUGUI>().text =
                "No Commander";
            flank.transform.Find("DefenderOfficerName").GetComponent<TextMeshProUGUI>().color =
                enemyUnit.GetOwner().GetPlayerColor();
        }

        // if the enemy has an officer facing your right flank
        if (enemyUnit.GetFlank1Officer() != null)
        {
            // The enemy's first flank officer is shown on the player's RightFlank panel,
            // completing the mirror.
            var flank = prebattle.transform.Find("RightFlank").transform;
            flank.transform.Find("DefenderOfficer").GetComponent<Image>().sprite =
                enemyUnit.GetFlank1Officer().GetPortrait();
            flank.transform.Find("DefenderOfficerName").GetComponent<TextMeshProUGUI>().text =
                enemyUnit.GetFlank1Officer().GetName();
            flank.transform.Find("DefenderOfficerName").GetComponent<TextMeshProUGUI>().color =
                enemyUnit.GetOwner().GetPlayerColor();
            
            var tacticName = flank.transform.Find("EnemyTactic").GetComponent<TextMeshProUGUI>();
            var tacticDesc = flank.transform.Find("EnemyTacticDesc").GetComponent<TextMeshProUGUI>();
            tacticName.text = "Unknown tactic";
            tacticName.color = enemyUnit.GetOwner().GetPlayerColor();
            tacticDesc.text = "Select tactic from list to preview";
            
            var enemyTacticsList = flank.transform.GetChild(1).GetChild(0).GetChild(0).transform;
            var opponentTacticsList = flank.transform.GetChild(0).GetChild(0).GetChild(0).transform;
            
            foreach (Transform child in enemyTacticsList)
            {
                Destroy(child.gameObject);
            }
            
            // Tactics of the enemy's first flank officer, matching the portrait shown above.
            var enemyTactics = enemyUnit.GetFlank1Officer().GetTactics();
            foreach (var tactic in enemyTactics)
            {
                GameObject tacticListing = Instantiate(FriendListing, new Vector3(0, 0, 0), Quaternion.identity);
                tacticListing.gameObject.name = tactic;
                tacticListing.transform.SetParent(enemyTacticsList);
                tacticListing.GetComponent<TextMeshProUGUI>().text = tactic;
                tacticListing.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate
                {
                    sfxHandler.PlaySound("click");
                    tacticName.text = tacticListing.gameObject.name + "?";
                    tacticDesc.text = tacticHandler.GetDescription(tacticListing.gameObject.name);
                    RefreshTacticList(opponentTacticsList, tacticListing.gameObject.name);
                });
                tacticListing.transform.localScale = new Vector3(1, 1, 1);
            }
        }
        else
        {
            // Enemy side facing the player's right flank without an officer: default tactics and
            // placeholders.
            var flank = prebattle.transform.Find("RightFlank").transform;
            var tacticName = flank.transform.Find("EnemyTactic").GetComponent<TextMeshProUGUI>();
            var tacticDesc = flank.transform.Find("EnemyTacticDesc").GetComponent<TextMeshProUGUI>();
            tacticName.text = "Unknown tactic";
            tacticName.color = enemyUnit.GetOwner().GetPlayerColor();
            tacticDesc.text = "Select tactic from list to preview";
            
            var enemyTacticsList = flank.transform.GetChild(1).GetChild(0).GetChild(0).transform;
            var opponentTacticsList = flank.transform.GetChild(0).GetChild(0).GetChild(0).transform;
            
            foreach (Transform child in enemyTacticsList)
            {
                Destroy(child.gameObject);
            }
            
            // The default tactic list again fills the enemy column of this panel.
            var enemyTactics = tacticHandler.GetDefaultTactics();
            foreach (var tactic in enemyTactics)
            {
                GameObject tacticListing = Instantiate(FriendListing, new Vector3(0, 0, 0), Quaternion.identity);
                tacticListing.gameObject.name = tactic;
                tacticListing.transform.SetParent(enemyTacticsList);
                tacticListing.GetComponent<TextMeshProUGUI>().text = tactic;
                tacticListing.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate
                {
                    sfxHandler.PlaySound("click");
                    tacticName.text = tacticListing.gameObject.name + "?";
                    tacticDesc.text = tacticHandler.GetDescription(tacticListing.gameObject.name);
                    RefreshTacticList(opponentTacticsList, tacticListing.gameObject.name);
                });
                tacticListing.transform.localScale = new Vector3(1, 1, 1);
            }
            
            flank.transform.Find("DefenderOfficer").GetComponent<Image>().sprite =
                missingPortrait;
            flank.transform.Find("DefenderOfficerName").GetComponent<TextMeshProUGUI>().text =
                "No Commander";
            flank.transform.Find("DefenderOfficerName").GetComponent<TextMeshProUGUI>().color =
                enemyUnit.GetOwner().GetPlayerColor();
        }

        #endregion
        
        // The panel is reused for every battle, so old confirm handlers are cleared first; without
        // this each showing would add another handler, and one click would submit tactics and
        // signal input several times.
        prebattle.transform.Find("ConfirmPrebattleButton").GetComponent<Button>().onClick.RemoveAllListeners();
        prebattle.transform.Find("ConfirmPrebattleButton").GetComponent<Button>().onClick.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            // Filled in a fixed order: centre, then left flank, then right flank. Each of the
            // three blocks adds exactly one entry, so the list always holds three tactics.
            var tactics = new List<string>();
            // Each slot's player label is re-read at click time from the panel, so it holds the
            // last row clicked in that slot, or the placeholder if none was.
            var centerTactic = prebattle.transform.Find("Center").transform.Find("SelectedTacticName")
                .GetComponent<TextMeshProUGUI>();
            // An exact text match with the placeholder means the player made no pick here; any
            // other text is taken as the chosen tactic name.
            if (centerTactic.text != "Select a tactic")
            {
                tactics.Add(centerTactic.text);
            }
            else
            {
                // The integer form of Random.Range excludes its upper bound, so this yields 0 or 1
                // and one of the two cases always runs. For example, a pick of T in the centre
                // with both flanks untouched gives [T, r1, r2], where each r is Aggressive for a
                // roll of 0 or Defensive for a roll of 1.
                switch (Random.Range(0, 2))
                {
                    case 0:
                        tactics.Add("Aggressive");
                        break;
                    case 1:
                        tactics.Add("Defensive");
                        break;
                }
            }
            
            // The left flank uses the same placeholder test and random fallback as the centre.
            var leftTactic = prebattle.transform.Find("LeftFlank").transform.Find("SelectedTacticName")
                .GetComponent<TextMeshProUGUI>();
            if (leftTactic.text != "Select a tactic")
            {
                tactics.Add(leftTactic.text);
            }
            else
            {
                switch (Random.Range(0, 2))
                {
                    case 0:
                        tactics.Add("Aggressive");
                        break;
                    case 1:
                        tactics.Add("Defensive");
                        break;
                }
            }
            
            // The right flank follows the same rule and is added last, so it ends up third in the
            // list.
            var rightTactic = prebattle.transform.Find("RightFlank").transform.Find("SelectedTacticName")
                .GetComponent<TextMeshProUGUI>();
            if (rightTactic.text != "Select a tactic")
            {
                tactics.Add(rightTactic.text);
            }
            else
            {
                switch (Random.Range(0, 2))
                {
                    case 0:
                        tactics.Add("Aggressive");
                        break;
                    case 1:
                        tactics.Add("Defensive");
                        break;
                }
            }
            
            // The tactics are handed over before the panel is hidden and before input is
            // signalled, so the game handler has them when it resumes.
            gameHandler.SelectPlayerTactics(tactics);
            
            // Hiding the panel here is what closes the pre-battle view; showing it again rebuilds
            // every slot from scratch.
            prebattle.gameObject.SetActive(false);
            gameHandler.PlayerInputGiven();
        });
    }
}
