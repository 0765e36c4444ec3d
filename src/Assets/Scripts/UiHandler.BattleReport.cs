/*
 * Fills in and opens the battle report panel after a fight between two units. It writes each
 * side's name, total, casualties and survivors, then one row per battle line: the centre and two
 * flanks. Values come from the parameters or are read from the units, and the only arithmetic is
 * adding each side's size to the opposing roll. Labels are found by child name under the panel and
 * tinted with the owning player's colour. The panel stays open until its confirm button is
 * clicked, which hides it and passes control back to the game handler.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class UiHandler : MonoBehaviour {
    /// <summary>
    /// In the parameter names, a or d means attacker or defender, and C, F1 or F2 means centre,
    /// first flank or second flank. Each Countered flag is read twice: once for its own side's
    /// tactic and once for the opposing tactic in the same pairing. Both units need an owner, since
    /// every colour is read through GetOwner(). Labels are found by exact child name with
    /// transform.Find, which returns null for a missing child, so the panel's object names must
    /// match these strings.
    /// </summary>
    public void ShowBattleReport(Unit attacker, Unit defender, int attackerRoll, int defenderRoll, int aCAttack, int aCDefence, int aF1Attack, int aF1Defence, int aF2Attack, int aF2Defence, int dCAttack, int dCDefence, int dF1Attack, int dF1Defence, int dF2Attack, int dF2Defence, string aCTactic, string dCTactic, string aF1Tactic, string dF1Tactic, string aF2Tactic, string dF2Tactic, bool aCCountered, bool aF1Countered, bool aF2Countered, bool dCCountered, bool dF1Countered, bool dF2Countered) {
        battleReport.gameObject.SetActive(true);
        // The battle is named after the node the attacker currently occupies, and the title takes
        // that node's colour rather than a player colour.
        battleReport.transform.Find("BattleName").GetComponent<TextMeshProUGUI>().text = "Battle of " + attacker.GetCurrentNode().GetName();
        battleReport.transform.Find("BattleName").GetComponent<TextMeshProUGUI>().color = attacker.GetCurrentNode().GetColor();
        // With a centre officer, the heading names that officer's unit; without one, it falls back
        // to the unit's own name, and ?? turns a null name into an empty label.
        if (attacker.GetCenterOfficer() != null) {
            battleReport.transform.Find("AttackerName").GetComponent<TextMeshProUGUI>().text = attacker.GetCenterOfficer().GetName() + "'s unit";
        } else {
            battleReport.transform.Find("AttackerName").GetComponent<TextMeshProUGUI>().text = attacker.GetName() ?? "";
        }
        if (defender.GetCenterOfficer() != null) {
            battleReport.transform.Find("DefenderName").GetComponent<TextMeshProUGUI>().text = defender.GetCenterOfficer().GetName() + "'s unit";
        } else {
            battleReport.transform.Find("DefenderName").GetComponent<TextMeshProUGUI>().text = defender.GetName() ?? "";
        }
        battleReport.transform.Find("DefenderName").GetComponent<TextMeshProUGUI>().color = defender.GetOwner().GetPlayerColor();
        battleReport.transform.Find("AttackerName").GetComponent<TextMeshProUGUI>().color = attacker.GetOwner().GetPlayerColor();
        // A side's total is its current size plus the opposing roll, which is also shown as that
        // side's casualties, so total always equals casualties plus remaining. Example: attacker
        // size 7 and defenderRoll 3 show total 10, casualties 3, remaining 7.
        battleReport.transform.Find("AttackerTotal").GetComponent<TextMeshProUGUI>().text = (attacker.GetSize() + defenderRoll).ToString();
        battleReport.transform.Find("DefenderTotal").GetComponent<TextMeshProUGUI>().text = (defender.GetSize() + attackerRoll).ToString();
        battleReport.transform.Find("AttackerTotal").GetComponent<TextMeshProUGUI>().color = attacker.GetOwner().GetPlayerColor();
        battleReport.transform.Find("DefenderTotal").GetComponent<TextMeshProUGUI>().color = defender.GetOwner().GetPlayerColor();
        battleReport.transform.Find("AttackerCasualties").GetComponent<TextMeshProUGUI>().text = defenderRoll.ToString();
        battleReport.transform.Find("DefenderCasualties").GetComponent<TextMeshProUGUI>().text = attackerRoll.ToString();
        battleReport.transform.Find("AttackerCasualties").GetComponent<TextMeshProUGUI>().color = attacker.GetOwner().GetPlayerColor();
        battleReport.transform.Find("DefenderCasualties").GetComponent<TextMeshProUGUI>().color = defender.GetOwner().GetPlayerColor();
        battleReport.transform.Find("AttackerRemaining").GetComponent<TextMeshProUGUI>().text = attacker.GetSize().ToString();
        battleReport.transform.Find("DefenderRemaining").GetComponent<TextMeshProUGUI>().text = defender.GetSize().ToString();
        battleReport.transform.Find("AttackerRemaining").GetComponent<TextMeshProUGUI>().color = attacker.GetOwner().GetPlayerColor();
        battleReport.transform.Find("DefenderRemaining").GetComponent<TextMeshProUGUI>().color = defender.GetOwner().GetPlayerColor();
        // The button is reused across reports, so old listeners are cleared first; otherwise one
        // click would run the close-and-advance closure once per earlier report.
        battleReport.transform.Find("ConfirmReportButton").GetComponent<Button>().onClick.RemoveAllListeners();
        battleReport.transform.Find("ConfirmReportButton").GetComponent<Button>().onClick.AddListener(() => {
            sfxHandler.PlaySound("click");
            battleReport.gameObject.SetActive(false);
            // The unit queue stage is advanced before PlayerInputGiven is called, so anything that
            // call triggers already sees the new stage.
            gameHandler.AdvanceUnitQueueStage();
            gameHandler.PlayerInputGiven();
            return;
            });
        // The centre, left and right panels use the same child names, so the three blocks below
        // differ only in which panel they search and which officer, values and flags they take.
        Transform center = battleReport.transform.Find("Center");
        // An empty slot still gets missingPortrait, "No commander" and the owner's colour, so
        // every slot is overwritten and no portrait or name from an earlier report remains.
        if (attacker.GetCenterOfficer() != null) {
            center.transform.Find("AttackerCenter").GetComponent<Image>().sprite = attacker.GetCenterOfficer().GetPortrait();
            center.transform.Find("AttackerCenterName").GetComponent<TextMeshProUGUI>().text = attacker.GetCenterOfficer().GetName();
            center.transform.Find("AttackerCenterName").GetComponent<TextMeshProUGUI>().color = attacker.GetOwner().GetPlayerColor();
        } else {
            center.transform.Find("AttackerCenter").GetComponent<Image>().sprite = missingPortrait;
            center.transform.Find("AttackerCenterName").GetComponent<TextMeshProUGUI>().text = "No commander";
            center.transform.Find("AttackerCenterName").GetComponent<TextMeshProUGUI>().color = attacker.GetOwner().GetPlayerColor();
        }
        center.transform.Find("AttackerBase").GetComponent<TextMeshProUGUI>().text = aCAttack.ToString();
        center.transform.Find("AttackerBlock").GetComponent<TextMeshProUGUI>().text = aCDefence.ToString();
        // Tactics are wrapped in TextMeshPro rich-text colour tags. The opponent's flag is tested
        // first, so if both tactics in a pairing were countered, #60f556 wins over #d61e49.
        // #ffffff is used when neither was countered.
        if (dCCountered) {
            center.transform.Find("AttackerTactic").GetComponent<TextMeshProUGUI>().text = "<#60f556>" + aCTactic + "</color>";
        } else if (aCCountered) {
            center.transform.Find("AttackerTactic").GetComponent<TextMeshProUGUI>().text = "<#d61e49>" + aCTactic + "</color>";
        } else {
            center.transform.Find("AttackerTactic").GetComponent<TextMeshProUGUI>().text = "<#ffffff>" + aCTactic + "</color>";
        }
        if (defender.GetCenterOfficer() != null) {
            center.transform.Find("DefenderCenter").GetComponent<Image>().sprite = defender.GetCenterOfficer().GetPortrait();
            center.transform.Find("DefenderCenterName").GetComponent<TextMeshProUGUI>().text = defender.GetCenterOfficer().GetName();
            center.transform.Find("DefenderCenterName").GetComponent<TextMeshProUGUI>().color = defender.GetOwner().GetPlayerColor();
        } else {
            center.transform.Find("DefenderCenter").GetComponent<Image>().sprite = missingPortrait;
            center.transform.Find("DefenderCenterName").GetComponent<TextMeshProUGUI>().text = "No commander";
            center.transform.Find("DefenderCenterName").GetComponent<TextMeshProUGUI>().color = defender.GetOwner().GetPlayerColor();
        }
        center.transform.Find("DefenderBase").GetComponent<TextMeshProUGUI>().text = dCAttack.ToString();
        center.transform.Find("DefenderBlock").GetComponent<TextMeshProUGUI>().text = dCDefence.ToString();
        // This mirrors the attacker check: the defender's centre tactic gets #60f556 when
        // aCCountered is set and #d61e49 when only dCCountered is set.
        if (aCCountered) {
            center.transform.Find("DefenderTactic").GetComponent<TextMeshProUGUI>().text = "<#60f556>" + dCTactic + "</color>";
        } else if (dCCountered) {
            center.transform.Find("DefenderTactic").GetComponent<TextMeshProUGUI>().text = "<#d61e49>" + dCTactic + "</color>";
        } else {
            center.transform.Find("DefenderTactic").GetComponent<TextMeshProUGUI>().text = "<#ffffff>" + dCTactic + "</color>";
        }
        // The left panel pairs the attacker's first flank with the defender's second flank, so the
        // flanks face each other crosswise.
        Transform left = battleReport.transform.Find("LeftFlank");
        if (attacker.GetFlank1Officer() != null) {
            left.transform.Find("AttackerCenter").GetComponent<Image>().sprite = attacker.GetFlank1Officer().GetPortrait();
            left.transform.Find("AttackerCenterName").GetComponent<TextMeshProUGUI>().text = attacker.GetFlank1Officer().GetName();
            left.transform.Find("AttackerCenterName").GetComponent<TextMeshProUGUI>().color = attacker.GetOwner().GetPlayerColor();
        } else {
            left.transform.Find("AttackerCenter").GetComponent<Image>().sprite = missingPortrait;
            left.transform.Find("AttackerCenterName").GetComponent<TextMeshProUGUI>().text = "No commander";
            left.transform.Find("AttackerCenterName").GetComponent<TextMeshProUGUI>().color = attacker.GetOwner().GetPlayerColor();
        }
        left.transform.Find("AttackerBase").GetComponent<TextMeshProUGUI>().text = aF1Attack.ToString();
        left.transform.Find("AttackerBlock").GetComponent<TextMeshProUGUI>().text = aF1Defence.ToString();
        // The attacker's first-flank tactic is judged against dF2Countered, the defender flank it
        // faces in this panel, not against dF1Countered.
        if (dF2Countered) {
            left.transform.Find("AttackerTactic").GetComponent<TextMeshProUGUI>().text = "<#60f556>" + aF1Tactic + "</color>";
        } else if (aF1Countered) {
            left.transform.Find("AttackerTactic").GetComponent<TextMeshProUGUI>().text = "<#d61e49>" + aF1Tactic + "</color>";
        } else {
            left.transform.Find("AttackerTactic").GetComponent<TextMeshProUGUI>().text = "<#ffffff>" + aF1Tactic + "</color>";
        }
        // The defender slot here shows the second-flank officer with dF2Attack and dF2Defence,
        // which keeps the crosswise pairing.
        if (defender.GetFlank2Officer() != null) {
            left.transform.Find("DefenderCenter").GetComponent<Image>().sprite = defender.GetFlank2Officer().GetPortrait();
            left.transform.Find("DefenderCenterName").GetComponent<TextMeshProUGUI>().text = defender.GetFlank2Officer().GetName();
            left.transform.Find("DefenderCenterName").GetComponent<TextMeshProUGUI>().color = defender.GetOwner().GetPlayerColor();
        } else {
            left.transform.Find("DefenderCenter").GetComponent<Image>().sprite = missingPortrait;
            left.transform.Find("DefenderCenterName").GetComponent<TextMeshProUGUI>().text = "No commander";
            left.transform.Find("DefenderCenterName").GetComponent<TextMeshProUGUI>().color = defender.GetOwner().GetPlayerColor();
        }
        left.transform.Find("DefenderBase").GetComponent<TextMeshProUGUI>().text = dF2Attack.ToString();
        left.transform.Find("DefenderBlock").GetComponent<TextMeshProUGUI>().text = dF2Defence.ToString();
        if (aF1Countered) {
            left.transform.Find("DefenderTactic").GetComponent<TextMeshProUGUI>().text = "<#60f556>" + dF2Tactic + "</color>";
        } else if (dF2Countered) {
            left.transform.Find("DefenderTactic").GetComponent<TextMeshProUGUI>().text = "<#d61e49>" + dF2Tactic + "</color>";
        } else {
            left.transform.Find("DefenderTactic").GetComponent<TextMeshProUGUI>().text = "<#ffffff>" + dF2Tactic + "</color>";
        }
        // The right panel uses the opposite crossing: the attacker's second flank against the
        // defender's first flank, with the aF2 and dF1 flags paired.
        Transform right = battleReport.transform.Find("RightFlank");
        if (attacker.GetFlank2Officer() != null) {
            right.transform.Find("AttackerCenter").GetComponent<Image>().sprite = attacker.GetFlank2Officer().GetPortrait();
            right.transform.Find("AttackerCenterName").GetComponent<TextMeshProUGUI>().text = attacker.GetFlank2Officer().GetName();
            right.transform.Find("AttackerCenterName").GetComponent<TextMeshProUGUI>().color = attacker.GetOwner().GetPlayerColor();
        } else {
            right.transform.Find("AttackerCenter").GetComponent<Image>().sprite = missingPortrait;
            right.transform.Find("AttackerCenterName").GetComponent<TextMeshProUGUI>().text = "No commander";
            right.transform.Find("AttackerCenterName").GetComponent<TextMeshProUGUI>().color = attacker.GetOwner().GetPlayerColor();
        }
        right.transform.Find("AttackerBase").GetComponent<TextMeshProUGUI>().text = aF2Attack.ToString();
        right.transform.Find("AttackerBlock").GetComponent<TextMeshProUGUI>().text = aF2Defence.ToString();
        if (dF1Countered) {
            right.transform.Find("AttackerTactic").GetComponent<TextMeshProUGUI>().text = "<#60f556>" + aF2Tactic + "</color>";
        } else if (aF2Countered) {
            right.transform.Find("AttackerTactic").GetComponent<TextMeshProUGUI>().text = "<#d61e49>" + aF2Tactic + "</color>";
        } else {
            right.transform.Find("AttackerTactic").GetComponent<TextMeshProUGUI>().text = "<#ffffff>" + aF2Tactic + "</color>";
        }
        // The defender's first-flank officer fills this slot, matching dF1Attack, dF1Defence and
        // the dF1Countered checks below.
        if (defender.GetFlank1Officer() != null) {
            right.transform.Find("DefenderCenter").GetComponent<Image>().sprite = defender.GetFlank1Officer().GetPortrait();
            right.transform.Find("DefenderCenterName").GetComponent<TextMeshProUGUI>().text = defender.GetFlank1Officer().GetName();
            right.transform.Find("DefenderCenterName").GetComponent<TextMeshProUGUI>().color = defender.GetOwner().GetPlayerColor();
        } else {
            right.transform.Find("DefenderCenter").GetComponent<Image>().sprite = missingPortrait;
            right.transform.Find("DefenderCenterName").GetComponent<TextMeshProUGUI>().text = "No commander";
            right.transform.Find("DefenderCenterName").GetComponent<TextMeshProUGUI>().color = defender.GetOwner().GetPlayerColor();
        }
        right.transform.Find("DefenderBase").GetComponent<TextMeshProUGUI>().text = dF1Attack.ToString();
        right.transform.Find("DefenderBlock").GetComponent<TextMeshProUGUI>().text = dF1Defence.ToString();
        if (aF2Countered) {
            right.transform.Find("DefenderTactic").GetComponent<TextMeshProUGUI>().text = "<#60f556>" + dF1Tactic + "</color>";
        } else if (dF1Countered) {
            right.transform.Find("DefenderTactic").GetComponent<TextMeshProUGUI>().text = "<#d61e49>" + dF1Tactic + "</color>";
        } else {
            right.transform.Find("DefenderTactic").GetComponent<TextMeshProUGUI>().text = "<#ffffff>" + dF1Tactic + "</color>";
        }
    }
}
