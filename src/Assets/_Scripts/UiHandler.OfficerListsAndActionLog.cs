/*
 * Sorts and redraws the officer selection panels and keeps a scrolling action log for the UI.
 * SortOfficerList reorders four shared officer lists in place by one key, then
 * RefreshOfficerListing redraws whichever panel the currentCenterMenu string names, so that string
 * is the state the two share. RecruitOfficer builds one row per candidate, and each row's button
 * runs RecruitSelectedCandidate, which gives the officer to the current player and sets the menu
 * to "closed". LogMessage appends coloured lines to the log, and HideActionLog and EnableActionLog
 * swap the toggle button's listener between each other.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;



public partial class UiHandler : MonoBehaviour
{
    /// <summary>
    /// The method string picks the key: names sort ascending, while stat keys compare p2 to p1 so
    /// higher values come first, e.g. FRI values 40, 75, 60 become 75, 60, 40. A null or
    /// unrecognised string falls back to alphabetical order.
    /// </summary>
    private void SortOfficerList(string method)
    {
        Player p = gameHandler.GetCurrentPlayer();

            // The current player's officers are fetched again on each call, so the list always
            // belongs to whoever is playing before it is sorted.
            currentOfficerList = p.GetOfficers();
            if (method != null)
            {
                switch (method)
                {
                    // Matching is case-sensitive: stat keys accept an all-upper or all-lower
                    // spelling, but "alphabetical" and "total" match only in lower case, and other
                    // spellings reach the default branch.
                    case "alphabetical":
                        currentOfficerList.Sort((Officer p1, Officer p2) => p1.GetName().CompareTo(p2.GetName()));
                        currentCandidates.Sort((Officer p1, Officer p2) => p1.GetName().CompareTo(p2.GetName()));
                        foreignOfficerList.Sort((Officer p1, Officer p2) => p1.GetName().CompareTo(p2.GetName()));
                        searchedOfficersList.Sort((Officer p1, Officer p2) => p1.GetName().CompareTo(p2.GetName()));
                        break;
                    case "FRI":
                    case "fri":
                        currentOfficerList.Sort((Officer p1, Officer p2) => p2.GetFri().CompareTo(p1.GetFri()));
                        currentCandidates.Sort((Officer p1, Officer p2) => p2.GetFri().CompareTo(p1.GetFri()));
                        foreignOfficerList.Sort((Officer p1, Officer p2) => p2.GetFri().CompareTo(p1.GetFri()));
                        searchedOfficersList.Sort((Officer p1, Officer p2) => p2.GetFri().CompareTo(p1.GetFri()));
                        break;
                    case "MAG":
                    case "mag":
                        currentOfficerList.Sort((Officer p1, Officer p2) => p2.GetMag().CompareTo(p1.GetMag()));
                        currentCandidates.Sort((Officer p1, Officer p2) => p2.GetMag().CompareTo(p1.GetMag()));
                        foreignOfficerList.Sort((Officer p1, Officer p2) => p2.GetMag().CompareTo(p1.GetMag()));
                        searchedOfficersList.Sort((Officer p1, Officer p2) => p2.GetMag().CompareTo(p1.GetMag()));
                        break;
                    case "POW":
                    case "pow":
                        currentOfficerList.Sort((Officer p1, Officer p2) => p2.GetPow().CompareTo(p1.GetPow()));
                        currentCandidates.Sort((Officer p1, Officer p2) => p2.GetPow().CompareTo(p1.GetPow()));
                        foreignOfficerList.Sort((Officer p1, Officer p2) => p2.GetPow().CompareTo(p1.GetPow()));
                        searchedOfficersList.Sort((Officer p1, Officer p2) => p2.GetPow().CompareTo(p1.GetPow()));
                        break;
                    // Sorts by the sum of the three stats, highest first, e.g. an officer with
                    // 50+60+70=180 is listed above one with 90+40+40=170.
                    case "total":
                        currentOfficerList.Sort((Officer p1, Officer p2) => (p2.GetFri() + p2.GetMag() + p2.GetPow()).CompareTo(p1.GetFri() + p1.GetMag() + p1.GetPow()));
                        currentCandidates.Sort((Officer p1, Officer p2) => (p2.GetFri() + p2.GetMag() + p2.GetPow()).CompareTo(p1.GetFri() + p1.GetMag() + p1.GetPow()));
                        foreignOfficerList.Sort((Officer p1, Officer p2) => (p2.GetFri() + p2.GetMag() + p2.GetPow()).CompareTo(p1.GetFri() + p1.GetMag() + p1.GetPow()));
                        searchedOfficersList.Sort((Officer p1, Officer p2) => (p2.GetFri() + p2.GetMag() + p2.GetPow()).CompareTo(p1.GetFri() + p1.GetMag() + p1.GetPow()));
                        break;
                    case "LOY":
                    case "loy":
                        currentOfficerList.Sort((Officer p1, Officer p2) => p2.GetLoyalty().CompareTo(p1.GetLoyalty()));
                        currentCandidates.Sort((Officer p1, Officer p2) => p2.GetLoyalty().CompareTo(p1.GetLoyalty()));
                        foreignOfficerList.Sort((Officer p1, Officer p2) => p2.GetLoyalty().CompareTo(p1.GetLoyalty()));
                        searchedOfficersList.Sort((Officer p1, Officer p2) => p2.GetLoyalty().CompareTo(p1.GetLoyalty()));
                        break;
                    default:
                        currentOfficerList.Sort((Officer p1, Officer p2) => p1.GetName().CompareTo(p2.GetName()));
                        currentCandidates.Sort((Officer p1, Officer p2) => p1.GetName().CompareTo(p2.GetName()));
                        foreignOfficerList.Sort((Officer p1, Officer p2) => p1.GetName().CompareTo(p2.GetName()));
                        searchedOfficersList.Sort((Officer p1, Officer p2) => p1.GetName().CompareTo(p2.GetName()));
                        break;
                }
            }
            else
            {
                // A null method gives the same name order as the default branch.
                currentOfficerList.Sort((Officer p1, Officer p2) => p1.GetName().CompareTo(p2.GetName()));
                currentCandidates.Sort((Officer p1, Officer p2) => p1.GetName().CompareTo(p2.GetName()));
                foreignOfficerList.Sort((Officer p1, Officer p2) => p1.GetName().CompareTo(p2.GetName()));
                searchedOfficersList.Sort((Officer p1, Officer p2) => p1.GetName().CompareTo(p2.GetName()));
            }
            // The lists are sorted in place, so the open panel must be rebuilt to show the new
            // order.
            RefreshOfficerListing(); 
    }
    /// <summary>
    /// Rebuilds the panel named by currentCenterMenu. "closed", "building" and any unlisted value
    /// draw nothing.
    /// </summary>
    private void RefreshOfficerListing()
    {
        switch (currentCenterMenu)
        {
            case "viewing":
                ViewOfficers();
                break;
            case "setting governor":
                SetNodeGovernor();
                break;
            case "recruiting":
                // Passes back the candidate list that was just sorted, so the recruit panel
                // redraws in the new order.
                RecruitOfficer(currentCandidates); 
                break;
            case "raising":
                // Reuses the stored position so the unit-raising panel reopens for the same slot
                // it was sorted from.
                SetUnitOfficer(storeOfficerPosForSorting); 
                break;
            case "closed":
                break;
            case "building":
                break;
            case "training":
                TrainOfficers();
                break;
            case "selecting foreign officer":
                SelectForeignOfficer();
                break;
            case "searching officers":
                SearchOfficers();
                break;
        }
    }

    public void RecruitOfficer(List<Officer> candidates)
    {
        // The unit-raise panel is closed before the menu state is overwritten with "recruiting".
        if (currentCenterMenu == "raising")
        {
            CloseUnitRaisePanel();
        }
        // List is a reference type, so this keeps the caller's list itself; later sorts reorder
        // that same list.
        currentCandidates = candidates;
        currentCenterMenu = "recruiting";
        centerWindow.gameObject.SetActive(true);
        officerSelect.gameObject.SetActive(true);
        officerSelectButtons.gameObject.SetActive(true);
        raiseTroopsWindow.gameObject.SetActive(false);
        buildMenu.gameObject.SetActive(false);
        officerDetailMenu.gameObject.SetActive(false);
        // Old rows are removed before new ones are built, so repeated calls do not stack duplicate
        // entries.
        foreach (Transform child in officerList)
        {
            GameObject.Destroy(child.gameObject);
        }
        foreach (Officer officer in candidates)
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
            newOfficerListing.transform.Find("Button").gameObject.SetActive(true);
            // The foreach variable is scoped to each iteration, so each button's delegate recruits
            // its own row's officer.
            newOfficerListing.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate { sfxHandler.PlaySound("click"); RecruitSelectedCandidate(officer); });
            newOfficerListing.transform.Find("TrainButtons").gameObject.SetActive(false);
            // Officers who are not available show their remaining cooldown, e.g. a cooldown of 3
            // reads "UNAVAILABLE FOR 3 TURNS". Available officers get empty text.
            if (!officer.IsAvailable())
            {
                newOfficerListing.transform.Find("CooldownText").GetComponent<TextMeshProUGUI>().text = "UNAVAILABLE FOR " + officer.GetCooldown() + " TURNS";
            }
            else {
                newOfficerListing.transform.Find("CooldownText").GetComponent<TextMeshProUGUI>().text = "";
            }
            // SetParent keeps world-space values by default, which can change local scale under a
            // scaled canvas, so the scale is reset to 1.
            newOfficerListing.transform.localScale = new Vector3(1, 1, 1);
        }
    }
    /// <summary>
    /// Moves the chosen candidate to the current player and takes its name out of the neutral name
    /// pool. Setting the menu to "closed" makes a later sort refresh draw nothing.
    /// </summary>
    private void RecruitSelectedCandidate(Officer candidate)
    {
        Player p = gameHandler.GetCurrentPlayer();
        p.AddOfficer(candidate);
        gameHandler.neutralOfficerNames.Remove(candidate.GetName());
        centerWindow.gameObject.SetActive(false);
        currentCenterMenu = "closed";
        OfficerGained(candidate);
    }

    /// <summary>
    /// Adds a coloured line to the end of the log and scrolls the log view.
    /// </summary>
    public void LogMessage(string message, Color32 messageColor) {

        GameObject newLogMessage = Instantiate(ActionLogListing, new Vector3(0, 0, 0), Quaternion.identity);
        newLogMessage.transform.SetParent(actionLogList);
        newLogMessage.transform.GetComponent<TextMeshProUGUI>().text = message;
        newLogMessage.transform.GetComponent<TextMeshProUGUI>().color = messageColor;
        // SetParent adds the new line as the last child, so child 0 is the oldest. The check is
        // for exactly 100, so reaching 100 leaves 99 lines. DestroyImmediate drops the count at
        // once, so the next call sees the smaller number.
        if (actionLogList.childCount == 100) {
            DestroyImmediate(actionLogList.GetChild(0).gameObject);
        }


        newLogMessage.transform.localScale = new Vector3(1, 1, 1);
        // Scrollbar values are clamped to the 0–1 range, so -1 sets the bar to 0.
        actionLogScrollbar.value = -1;


    }

    /// <summary>
    /// Hides the log and rebinds the same button so its next click calls EnableActionLog. The label
    /// changes to "v" to match.
    /// </summary>
    private void HideActionLog() {

        actionLog.gameObject.SetActive(false);
        actionLogButton.onClick.AddListener(EnableActionLog);
        actionLogButton.onClick.RemoveListener(HideActionLog);
        actionLogButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "v";

    }
    /// <summary>
    /// Mirror of HideActionLog: shows the log, points the button back at HideActionLog and sets the
    /// label to "^".
    /// </summary>
    private void EnableActionLog()
    {

        actionLog.gameObject.SetActive(true);
        actionLogButton.onClick.AddListener(HideActionLog);
        actionLogButton.onClick.RemoveListener(EnableActionLog);
        actionLogButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "^";
    }
}
