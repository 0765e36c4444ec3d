using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;



public partial class UiHandler : MonoBehaviour
{

    /// <summary>
    /// Child names must equal the tactic names, because the name is both the lookup key and the
    /// displayed text. The text is rebuilt from the name each time, so repeated calls never nest
    /// color tags. When both tactics counter each other, green wins.
    /// </summary>
    void RefreshTacticList(Transform oppositeTacticsList, string selectedTactic)
    {
        foreach (Transform child in oppositeTacticsList)
        {
            // Get the name of the tactic in the list item
            string tacticName = child.name;

            // Check if the list item represents a counterable tactic
            if (tacticHandler.TacticIsCounter(selectedTactic, tacticName))
            {
                // Update the text color to green to indicate advantage against selected tactic
                child.GetComponent<TextMeshProUGUI>().text = "<#60f556>" + tacticName + "</color>";
            }
            // Check if the list item represents a tactic countering the selected tactic
            else if (tacticHandler.TacticIsCounter(tacticName, selectedTactic))
            {
                // Update the text color to red to indicate disadvantage against selected tactic
                child.GetComponent<TextMeshProUGUI>().text = "<#d61e49>" + tacticName + "</color>";
            }
            else
            {
                // Update the text color to white to indicate neutral status against selected tactic
                child.GetComponent<TextMeshProUGUI>().text = "<#ffffff>" + tacticName + "</color>";
            }
        }
    }

    public void UpdateIncome()
    {
        Player humanPlayer = null;
        foreach (Player player in this.gameHandler.GetPlayers().Values)
        {
            if (player.isHuman == true)
            {
                humanPlayer = player;
                break;
            }
        }

        int income = 0;
        // Only the first human player found is used.
        foreach (Node ownedNode in humanPlayer.ownedNodes)
        {
            income += ownedNode.GetNodeIncome();
        }
        // The first officer is free, and each additional officer costs 20. Example: node income
        // 150 with 4 officers gives 150 - 3*20 = 90.
        income -= (humanPlayer.officers.Count - 1) * 20;

        string incomeColourCode = "#ffffff";
        if (income > 0)
        {
            incomeColourCode = "#60f556";
        }
        // Mathf.Sign(0) returns 1, so zero income stays white and only strictly negative income
        // turns red.
        if (Mathf.Sign(income) == -1)
        {
            incomeColourCode = "#d61e49";
        }

        if (this.topIncome != null)
        {
            this.topIncome.text = "Income: <" + incomeColourCode + ">" + income + "</color>";
        }

    }

    private List<Officer> newOfficersList = new List<Officer>();
    private List<Officer> currentOfficerList = new List<Officer>();
    private List<Officer> foreignOfficerList = new List<Officer>();
    private List<Officer> searchedOfficersList = new List<Officer>();
    /// <summary>
    /// -1 means no faction is selected.
    /// </summary>
    private int foreignFactionId = -1;
    private List<Officer> currentCandidates = new List<Officer>();

    public List<int> visitedOfficerList = new List<int>();

    private int diploCurrentlyViewedFaction = -1;

    /// <summary>
    /// Factions already sent a proposal this turn. DisplayDiplomacy hides the proposal buttons for
    /// any faction in this list.
    /// </summary>
    public List<int> proposalsSentThisTurn = new List<int>();
}
