/*
 * Spawns one Player object per faction leader passed to CreatePlayers, keyed by list position,
 * plus a neutral player under id 999. Each player's colour comes from a fixed table keyed by the
 * leader's officer id, or is random when the leader has no entry. The players and playerColors
 * dictionaries are shared by CreatePlayers, the lookups and CreatePlayerMidGame. Awake fills the
 * colour table, so it must run before either creation method for table colours to be used.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerHandler : MonoBehaviour
{
    /// <summary>
    /// Player id to component: 0 to count-1 for starting factions, 999 for the neutral player, then
    /// ids added mid-game.
    /// </summary>
    public Dictionary<int, Player> players = new Dictionary<int, Player>();
    /// <summary>
    /// Colour per player id, kept alongside players so GetPlayerColor needs no Player lookup;
    /// rebuilt at the start of CreatePlayers.
    /// </summary>
    public Dictionary<int, Color32> playerColors = new Dictionary<int, Color32>();
    public GameObject Player;
    public GameObject Officer;
    public GameHandler gameHandler;
    /// <summary>
    /// Preset colours keyed by officer id rather than player id, so a leader keeps its colour
    /// whichever slot it gets; ids with no entry fall back to a random colour.
    /// </summary>
    private Dictionary<int, Color32> officerDefaultColor = new Dictionary<int, Color32>();
    public DiplomacyHandler diplomacyHandler;

    public void Awake()
    {
        officerDefaultColor[0] = new Color32(235, 175, 209, 255);
        officerDefaultColor[1] = new Color32(209, 159, 228, 255);
        officerDefaultColor[2] = new Color32(29, 171, 209, 255);
        officerDefaultColor[3] = new Color32(85, 172, 243, 255);
        officerDefaultColor[4] = new Color32(237, 187, 243, 255);
        officerDefaultColor[5] = new Color32(211, 55, 76, 255);
        officerDefaultColor[6] = new Color32(100, 220, 183, 255);
        officerDefaultColor[7] = new Color32(101, 108, 185, 255);
        officerDefaultColor[8] = new Color32(194, 216, 118, 255);
        officerDefaultColor[9] = new Color32(106, 80, 167, 255);
        officerDefaultColor[10] = new Color32(253, 195, 99, 255);
        officerDefaultColor[11] = new Color32(227, 217, 75, 255);
        officerDefaultColor[12] = new Color32(133, 171, 223, 255);
        officerDefaultColor[13] = new Color32(251, 252, 210, 255);
        officerDefaultColor[14] = new Color32(195, 181, 138, 255);
        officerDefaultColor[15] = new Color32(231, 202, 111, 255);
        officerDefaultColor[16] = new Color32(96, 152, 212, 255);
        officerDefaultColor[17] = new Color32(220, 205, 165, 255);
        officerDefaultColor[18] = new Color32(247, 227, 123, 255);
        officerDefaultColor[19] = new Color32(92, 173, 114, 255);
        officerDefaultColor[20] = new Color32(166, 124, 70, 255);
        officerDefaultColor[21] = new Color32(165, 243, 130, 255);
        officerDefaultColor[22] = new Color32(217, 209, 218, 255);
        officerDefaultColor[23] = new Color32(163, 222, 248, 255);
        officerDefaultColor[24] = new Color32(254, 191, 48, 255);
        officerDefaultColor[25] = new Color32(95, 190, 162, 255);
        officerDefaultColor[26] = new Color32(235, 211, 227, 255);
        officerDefaultColor[27] = new Color32(250, 179, 209, 255);
        officerDefaultColor[28] = new Color32(250, 185, 54, 255);
        officerDefaultColor[29] = new Color32(186, 184, 175, 255);
        officerDefaultColor[30] = new Color32(240, 128, 241, 255);
        officerDefaultColor[31] = new Color32(252, 184, 217, 255);
        officerDefaultColor[32] = new Color32(193, 197, 211, 255);
        officerDefaultColor[33] = new Color32(125, 149, 181, 255);
        officerDefaultColor[34] = new Color32(253, 159, 138, 255);
        officerDefaultColor[35] = new Color32(212, 188, 222, 255);
        officerDefaultColor[36] = new Color32(85, 251, 207, 255);
        officerDefaultColor[37] = new Color32(156, 213, 210, 255);
        officerDefaultColor[38] = new Color32(231, 198, 91, 255);
        officerDefaultColor[39] = new Color32(255, 114, 147, 255);
        officerDefaultColor[40] = new Color32(163, 125, 181, 255);
        officerDefaultColor[41] = new Color32(234, 169, 202, 255);
        officerDefaultColor[42] = new Color32(236, 219, 193, 255);
        officerDefaultColor[43] = new Color32(189, 87, 40, 255);
        officerDefaultColor[44] = new Color32(16, 91, 118, 255);
        officerDefaultColor[45] = new Color32(248, 211, 210, 255);
        officerDefaultColor[46] = new Color32(169, 20, 68, 255);
        officerDefaultColor[47] = new Color32(83, 209, 217, 255);
        officerDefaultColor[48] = new Color32(194, 190, 162, 255);
        officerDefaultColor[49] = new Color32(111, 0, 243, 255);
        officerDefaultColor[50] = new Color32(135, 13, 73, 255);
        officerDefaultColor[51] = new Color32(237, 240, 149, 255);
        officerDefaultColor[52] = new Color32(200, 30, 28, 255);
        officerDefaultColor[53] = new Color32(254, 234, 94, 255);
        officerDefaultColor[54] = new Color32(103, 195, 223, 255);
        officerDefaultColor[55] = new Color32(203, 145, 250, 255);
        officerDefaultColor[132] = new Color32(126, 90, 49, 255);
        officerDefaultColor[145] = new Color32(217, 212, 154, 255);
        officerDefaultColor[146] = new Color32(139, 121, 148, 255);
        officerDefaultColor[148] = new Color32(215, 13, 177, 255);
        officerDefaultColor[150] = new Color32(255, 125, 51, 255);
        officerDefaultColor[157] = new Color32(219, 0, 26, 255);
        officerDefaultColor[198] = new Color32(89, 185, 225, 255);
    }

    public Dictionary<int, Player> CreatePlayers(List<Officer> factionLeaders)
    {
        // Starts from a new dictionary so colours from an earlier call do not stay behind; the
        // neutral id gets white here, matching the colour set on the neutral Player below.
        playerColors = new Dictionary<int, Color32>();
        playerColors[999] = new Color32(255, 255, 255, 255);

        for (int i = 0; i < factionLeaders.Count; i++)
        {
            GameObject playerObject = Instantiate(Player, transform.position, transform.rotation);
            // Only the slot equal to gameHandler.playerFactionid becomes human, and only when the
            // "observer" preference is 0; a missing preference also reads as 0.
            if (i == gameHandler.playerFactionid && PlayerPrefs.GetInt("observer") == 0)
            {
                playerObject.GetComponent<Player>().isHuman = true;
            }

            playerObject.GetComponent<Player>().SetId(i);
            playerObject.GetComponent<Player>().SetFactionLeader(factionLeaders[i]);
            Color32 color;

            if (officerDefaultColor.ContainsKey(factionLeaders[i].GetOfficerId()))
            {
                color = officerDefaultColor[factionLeaders[i].GetOfficerId()];
            }
            else
            {
                // Random.Range with int bounds excludes the upper bound, so each channel falls in
                // 50..254, which keeps random colours away from near-black.
                color = new Color32((byte)Random.Range(50, 255), (byte)Random.Range(50, 255), (byte)Random.Range(50, 255), 255);
            }
            playerObject.GetComponent<Player>().SetPlayerColor(color);
            playerObject.GetComponent<Player>().SetId(i);
            players[i] = playerObject.GetComponent<Player>();
            playerColors[i] = color;
            // Each starting player is registered with diplomacy by the same index used as its key
            // in players.
            diplomacyHandler.AddPlayer(i);

        }
        // The neutral player is made after the loop, so it never collides with the 0-based faction
        // ids, and it gets its own placeholder officer because SetFactionLeader expects one.
        GameObject neutral = Instantiate(Player, transform.position, transform.rotation);
        neutral.GetComponent<Player>().SetPlayerColor(new Color32(255, 255, 255, 255));
        neutral.GetComponent<Player>().SetId(999);
        GameObject neutralOfficer = Instantiate(Officer, transform.position, transform.rotation);
        List<string> traitsDummy = new List<string>();
        // Placeholder leader for the neutral side with an empty trait list; its id 99999 has no
        // entry in officerDefaultColor.
        neutralOfficer.GetComponent<Officer>().Initialize(99999, "Neutral", 0, 0, 0, 999, traitsDummy);
        neutral.GetComponent<Player>().SetFactionLeader(neutralOfficer.GetComponent<Officer>());
        players[999] = neutral.GetComponent<Player>();
        neutral.GetComponent<Player>().isNeutral = true;

        return players;
    }
    /// <summary>
    /// Throws KeyNotFoundException for an id that was never added; 999 is always present after
    /// CreatePlayers.
    /// </summary>
    public Color32 GetPlayerColor(int id)
    {
        return playerColors[id];
    }
    public Player GetPlayer(int id)
    {
        return players[id];
    }

    public Player CreatePlayerMidGame(Officer factionLeader)
    {
        GameObject playerObject = Instantiate(Player, transform.position, transform.rotation);
        // After CreatePlayers with n factions, players holds ids 0..n-1 plus 999, so Count is n+1
        // and the new id is n, the next free index. Example: 4 factions give Count 5 and id 4; a
        // second mid-game call then sees Count 6 and gets id 5.
        int playerId = players.Count - 1;
        playerObject.GetComponent<Player>().SetId(playerId);
        playerObject.GetComponent<Player>().SetFactionLeader(factionLeader);
        Color32 color;

        if (officerDefaultColor.ContainsKey(factionLeader.GetOfficerId()))
        {
            color = officerDefaultColor[factionLeader.GetOfficerId()];
        }
        else
        {
            // Unlike CreatePlayers, random channels here range over 0..254, so dark colours are
            // possible.
            color = new Color32((byte)Random.Range(0, 255), (byte)Random.Range(0, 255), (byte)Random.Range(0, 255), 255);
        }
        playerObject.GetComponent<Player>().SetPlayerColor(color);
        players[playerId] = playerObject.GetComponent<Player>();
        // The colour is stored under the same id as the player so GetPlayerColor works for
        // mid-game players too.
        playerColors[playerId] = color;

        return playerObject.GetComponent<Player>();
    }
}
