/*
 * Runs the main menu scene. Start wires every button and toggle, and choices are written to
 * PlayerPrefs just before a game scene is loaded. A leader button stores a faction index and loads
 * Equestria straight away. The new game flow goes through ShowGameSetup and SetMap instead, which
 * set the private map field that decides which fields playRandom reads and which scene it opens.
 * The load menu fills nine save slots from SaveGame entries keyed by slot number and passes the
 * chosen slot to the LoadedGame scene through PlayerPrefs.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using BayatGames.SaveGameFree;


/// <summary>
/// Start uses every serialized reference below without a null check, so each one must be assigned
/// before the scene starts.
/// </summary>
public class MainMenu : MonoBehaviour
{
    public SfxHandler sfxHandler;
    public Button playCelestia;
    public Button playCadence;
    public Button playLuna;
    public Button playChrysalis;
    public Button playRutherford;
    public Button playNovo;
    public Button playAdagio;
    public Button playEmber;
    public Button playGrogar;
    public Button playHisan;
    public Button playGramps;
    public Button playStormKing;
    public Button playAhuizotl;
    public Button playRandom;
    public Button quitToDesktop;
    public Transform saveLoadMenu;
    public Button loadGameButton;
    public Transform mainMenuButtons;

    public Transform equestriaPanel;
    public Transform randomPanel;

    public TMP_InputField factionAmount;
    public TMP_InputField officerName;
    public TMP_InputField nodeAmount;
    public TMP_InputField mapWidth;
    public TMP_InputField mapHeight;

    public Button newGameButton;
    public Button returnToMenuButton;
    public Transform mapSelectPanel;
    public Button mapEquestriaButton;
    public Button map3KButton;
    public Button mapRandomButton;
    public TextMeshProUGUI mapNameHeader;
    /// <summary>
    /// Holds the map key chosen in setup: "Equestria", "China" or "Random". HideGameSetup never
    /// resets it, so reopening setup shows the last choice. playRandom treats any value other than
    /// Equestria or China as a random map.
    /// </summary>
    private string map = "Equestria";

    public Button optionsButton;
    public Button returnFromOptionsButton;
    public Toggle cityNameToggle;
    public Toggle autoSetGovernToggle;
    public Toggle banEqgToggle;
    public Toggle banOcToggle;
    public Toggle observerToggle;

    public Transform OptionsPanel;

    private void Start()
    {
        // Both flags are cleared on every visit to the menu, so a leader button always starts a
        // fixed, new game and never a random or loaded one left over from an earlier launch. Load
        // later sets LoadGame to a slot number from 1 to 9.
        PlayerPrefs.SetInt("random", 0);
        PlayerPrefs.SetInt("LoadGame", 0);

        //exit load menu
        saveLoadMenu.GetChild(0).GetComponent<Button>().onClick.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            saveLoadMenu.gameObject.SetActive(false);
        });
        saveLoadMenu.gameObject.SetActive(false);

        //hide options menu
        OptionsPanel.gameObject.SetActive(false);

        //default random map settings
        PlayerPrefs.SetInt("nodeAmount", 300);
        // These defaults are rewritten on each Start, so a random map with empty fields falls back
        // to 300 nodes on a 25 by 25 map.
        PlayerPrefs.SetInt("mapWidth", 25);
        PlayerPrefs.SetInt("mapHeight", 25);


        //don't give load option if in observer mode
        if (PlayerPrefs.GetInt("observer") == 1) { loadGameButton.gameObject.SetActive(false);}

        // Each leader button writes a fixed faction index and loads Equestria. The indices do not
        // follow button order, so Celestia is 3 and Cadence is 0. "random" keeps the 0 written
        // above.
        playCelestia.onClick.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            PlayerPrefs.SetInt("faction", 3);
            SceneManager.LoadScene("Equestria");
        });
        playCadence.onClick.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            PlayerPrefs.SetInt("faction", 0);
            SceneManager.LoadScene("Equestria");
        });
        playLuna.onClick.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            PlayerPrefs.SetInt("faction", 4);
            SceneManager.LoadScene("Equestria");
        });
        playChrysalis.onClick.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            PlayerPrefs.SetInt("faction", 5);
            SceneManager.LoadScene("Equestria");
        });
        playRutherford.onClick.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            PlayerPrefs.SetInt("faction", 10);
            SceneManager.LoadScene("Equestria");
        });
        playNovo.onClick.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            PlayerPrefs.SetInt("faction", 2);
            SceneManager.LoadScene("Equestria");
        });
        playAdagio.onClick.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            PlayerPrefs.SetInt("faction", 9);
            SceneManager.LoadScene("Equestria");
        });
        playEmber.onClick.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            PlayerPrefs.SetInt("faction", 8);
            SceneManager.LoadScene("Equestria");
        });
        playGrogar.onClick.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            PlayerPrefs.SetInt("faction", 1);
            SceneManager.LoadScene("Equestria");
        });
        playHisan.onClick.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            PlayerPrefs.SetInt("faction", 11);
            SceneManager.LoadScene("Equestria");
        });
        playGramps.onClick.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            PlayerPrefs.SetInt("faction", 7);
            SceneManager.LoadScene("Equestria");
        });
        playStormKing.onClick.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            PlayerPrefs.SetInt("faction", 6);
            SceneManager.LoadScene("Equestria");
        });
        playAhuizotl.onClick.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            PlayerPrefs.SetInt("faction", 12);
            SceneManager.LoadScene("Equestria");
        });
        loadGameButton.onClick.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            OpenLoadMenu();
        });
        // The options panel is an overlay. The main menu buttons stay active behind it.
        optionsButton.onClick.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            OptionsPanel.gameObject.SetActive(true);
        });
        returnFromOptionsButton.onClick.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            OptionsPanel.gameObject.SetActive(false);
        });
        // The saved state is applied before the listener is attached, so setting isOn here does
        // not run the handler or play a click.
        if (PlayerPrefs.GetInt("HideCityNames",0) == 1) { cityNameToggle.isOn = true; }
        // The toggle state is stored as 1 or 0 under the same key that is read above, so the
        // choice carries over to the next Start.
        cityNameToggle.onValueChanged.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            if (cityNameToggle.isOn)
            { PlayerPrefs.SetInt("HideCityNames", 1);}
            else
            { PlayerPrefs.SetInt("HideCityNames", 0);}
        });
        if (PlayerPrefs.GetInt("AutoGovernor", 0) == 1) { autoSetGovernToggle.isOn = true; }
        autoSetGovernToggle.onValueChanged.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            if (autoSetGovernToggle.isOn)
            { PlayerPrefs.SetInt("AutoGovernor", 1); }
            else
            { PlayerPrefs.SetInt("AutoGovernor", 0); }
        });
        // This uses the same restore-then-listen pattern as the city name toggle, with the key
        // "baneqg".
        if (PlayerPrefs.GetInt("baneqg", 0) == 1) { banEqgToggle.isOn = true; }
        banEqgToggle.onValueChanged.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            if (banEqgToggle.isOn)
            { PlayerPrefs.SetInt("baneqg", 1); }
            else
            { PlayerPrefs.SetInt("baneqg", 0); }
        });
        // This uses the same pattern again, with the key "banoc".
        if (PlayerPrefs.GetInt("banoc", 0) == 1) { banOcToggle.isOn = true; }
        banOcToggle.onValueChanged.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            if (banOcToggle.isOn)
            { PlayerPrefs.SetInt("banoc", 1); }
            else
            { PlayerPrefs.SetInt("banoc", 0); }
        });
        // The observer toggle also shows or hides the load button, matching the check made earlier
        // in Start.
        if (PlayerPrefs.GetInt("observer", 0) == 1) { observerToggle.isOn = true; }
        observerToggle.onValueChanged.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            if (observerToggle.isOn)
            { 
                PlayerPrefs.SetInt("observer", 1);
                loadGameButton.gameObject.SetActive(false);
            }
            else
            { 
                PlayerPrefs.SetInt("observer", 0); 
                loadGameButton.gameObject.SetActive(true);
            }
        });

        // Application.Quit ends a built player. It has no effect inside the Unity editor.
        quitToDesktop.onClick.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            Application.Quit();
        });

        playRandom.onClick.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            // Each branch stores a faction count, the officer name and the random flag, then loads
            // a scene. Only the default branch also reads the map size and node fields.
            switch (map)
            {
                case "Equestria":
                    // If the field is empty, the factionAmount left from an earlier run is kept.
                    // int.Parse throws on text that is not numeric, and then no scene is loaded.
                    // Typed values are clamped: "500" becomes 178 and "0" becomes 1.
                    if (factionAmount.text != null && factionAmount.text != "")
                    {
                        int count = int.Parse(factionAmount.text);
                        if (count > 178) { count = 178; }
                        if (count < 1) { count = 1; }
                        PlayerPrefs.SetInt("factionAmount", count);
                    }
                    //officer's name
                    string officername = "there should be nobody with this name";
                    // The placeholder name is stored only when the input text is null. Otherwise
                    // whatever was typed is saved, including an empty string.
                    if (officerName.text != null) { officername = officerName.text; }
                    PlayerPrefs.SetString("character", officername);


                    //random or set
                    PlayerPrefs.SetInt("random", 1);
                    SceneManager.LoadScene("Equestria");
                    break;
                case "China":
                    if (factionAmount.text != null && factionAmount.text != "")
                    {
                        // China uses the same steps as Equestria, but caps the faction count at
                        // 207.
                        int count = int.Parse(factionAmount.text);
                        if (count > 207) { count = 207; }
                        if (count < 1) { count = 1; }
                        PlayerPrefs.SetInt("factionAmount", count);
                    }
                    //officer's name
                    officername = "there should be nobody with this name";
                    if (officerName.text != null) { officername = officerName.text; }
                    PlayerPrefs.SetString("character", officername);


                    //random or set
                    PlayerPrefs.SetInt("random", 1);
                    SceneManager.LoadScene("China");
                    break;
                default:
                    if (factionAmount.text != null && factionAmount.text != "")
                    {
                        // The random map caps factions at 259. Width and height are read without
                        // any clamp.
                        int count = int.Parse(factionAmount.text);
                        if (count > 259) { count = 259; }
                        if (count < 1) { count = 1; }
                        PlayerPrefs.SetInt("factionAmount", count);
                    }
                    //officer's name
                    officername = "there should be nobody with this name";
                    if (officerName.text != null) { officername = officerName.text; }
                    PlayerPrefs.SetString("character", officername);


                    //random or set
                    PlayerPrefs.SetInt("random", 1);

                    // Empty width, height or node fields leave the 25, 25 and 300 defaults written
                    // in Start.
                    if (mapWidth.text != null && mapWidth.text != "")
                    {
                        int width = int.Parse(mapWidth.text);
                        PlayerPrefs.SetInt("mapWidth", width);
                    }
                    if (mapHeight.text != null && mapHeight.text != "")
                    {
                        int height = int.Parse(mapHeight.text);
                        PlayerPrefs.SetInt("mapHeight", height);
                    }
                    if (nodeAmount.text != null && nodeAmount.text != "")
                    {
                        int nodes = int.Parse(nodeAmount.text);
                        PlayerPrefs.SetInt("nodeAmount", nodes);
                        //make sure there are at least as many nodes as there are factions on the map
                        if (PlayerPrefs.GetInt("factionAmount", 12) > nodes) { PlayerPrefs.SetInt("factionAmount", nodes); }
                    }
                    // The key "Random" is not a scene name, so it is mapped to the LoadedGame
                    // scene. The map field is overwritten before the load.
                    if (map == "Random")
                    {
                        map = "LoadedGame";
                    }
                    // Equestria and China load their own scenes above. This call loads only the
                    // scene for the random map.
                    SceneManager.LoadScene(map);
                    break;
            }
            
        });

        returnToMenuButton.onClick.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            HideGameSetup();
        });

        newGameButton.onClick.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            ShowGameSetup();
        });

        mapEquestriaButton.onClick.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            SetMap("Equestria");
        });

        map3KButton.onClick.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            SetMap("China");
        });

        mapRandomButton.onClick.AddListener(delegate
        {
            sfxHandler.PlaySound("click");
            SetMap("Random");
        });

        // The menu opens with the main buttons showing and every setup panel hidden.
        HideGameSetup();
    }

    /// <summary>
    /// Returns from setup to the main buttons. The chosen map and the field contents are kept.
    /// </summary>
    void HideGameSetup()
    {
        equestriaPanel.gameObject.SetActive(false);
        randomPanel.gameObject.SetActive(false);
        mapSelectPanel.gameObject.SetActive(false);
        mainMenuButtons.gameObject.SetActive(true);
    }
    void ShowGameSetup()
    {
        // This turns the Equestria panel on regardless of the map. The SetMap call at the end then
        // hides it again for China or Random.
        equestriaPanel.gameObject.SetActive(true);
        randomPanel.gameObject.SetActive(true);
        mapSelectPanel.gameObject.SetActive(true);
        mainMenuButtons.gameObject.SetActive(false);
        SetMap(map);
    }
    /// <summary>
    /// Every random-only field is hidden first and turned back on only in the default branch, so
    /// switching from Random to another map clears them. The header shows the raw key, so the 3K
    /// map reads "China".
    /// </summary>
    void SetMap(string mapName)
    {
        map = mapName;
        mapNameHeader.text = mapName;
        nodeAmount.gameObject.SetActive(false);
        mapWidth.gameObject.SetActive(false);
        mapHeight.gameObject.SetActive(false);
        switch (mapName)
        {
            //equestria map
            case "Equestria":
                equestriaPanel.gameObject.SetActive(true);
                randomPanel.gameObject.SetActive(true);
                break;
            //three kingdoms map
            case "China":
                equestriaPanel.gameObject.SetActive(false);
                randomPanel.gameObject.SetActive(true);
                break;
            //random map
            default:
                equestriaPanel.gameObject.SetActive(false);
                randomPanel.gameObject.SetActive(true);
                nodeAmount.gameObject.SetActive(true);
                mapWidth.gameObject.SetActive(true);
                mapHeight.gameObject.SetActive(true);
                break;
        }


    }

    void OpenLoadMenu()
    {
        saveLoadMenu.gameObject.SetActive(true);
        // Runs over slots 1 to 9, which are children 1 to 9 of the menu. It rebuilds every slot
        // each time the menu opens, so the labels reflect the current saves.
        for (int i = 1; i < 10; i++)
        {
            // The loop variable is copied so that each closure captures its own slot number.
            // Capturing i directly would make every button see the value i has after the loop.
            int saveSlotNumber = i;
            Transform saveSlot = saveLoadMenu.GetChild(i);
            // Old listeners are removed first, because the menu can be opened many times and each
            // open would otherwise add another Load call to the same button.
            saveSlot.transform.Find("SaveButton" + i).GetComponent<Button>().onClick.RemoveAllListeners();
            saveSlot.transform.Find("SaveButton" + i).GetComponent<Button>().onClick.AddListener(delegate
            {
                sfxHandler.PlaySound("click");
                Load(saveSlotNumber);
            });
            // The button label is set to "Load" on each open.
            saveSlot.transform.Find("SaveButton" + i).GetChild(0).GetComponent<TextMeshProUGUI>().text = "Load";
            // Save keys are the slot number followed by a name, for example
            // "3playerFactionLeader". A null result marks the slot as Empty.
            string displayCharacterName = SaveGame.Load<string>(i + "playerFactionLeader");
            if (displayCharacterName != null)
            {
                saveSlot.transform.Find("CharacterName").GetComponent<TextMeshProUGUI>().text = displayCharacterName;
            }
            else
            {
                saveSlot.transform.Find("CharacterName").GetComponent<TextMeshProUGUI>().text = "Empty";
            }
            // The turn label reads "Turn " plus the stored value. A null result leaves the label
            // blank.
            string displayTurnNumber = SaveGame.Load<string>(i + "currentTurn");
            if (displayTurnNumber != null)
            {
                saveSlot.transform.Find("TurnNumber").GetComponent<TextMeshProUGUI>().text = "Turn " + displayTurnNumber;
            }
            else
            {
                saveSlot.transform.Find("TurnNumber").GetComponent<TextMeshProUGUI>().text = "";
            }
        }
    }

    void Load(int saveSlot)
    {
        // The listener in OpenLoadMenu also plays a click before calling this method.
        sfxHandler.PlaySound("click");
        // Stores the slot number (1 to 9) under LoadGame, replacing the 0 written in Start, and
        // then loads the LoadedGame scene.
        PlayerPrefs.SetInt("LoadGame", saveSlot);
        SceneManager.LoadScene("LoadedGame");
    }
}
