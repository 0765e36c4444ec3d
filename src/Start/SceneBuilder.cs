/*
 * Builds in code the objects that each scene needs, and registers each builder under its scene
 * name so that loading a name runs the matching method. The main menu gets a camera, a sound
 * handler and a MainMenu script whose fields point at newly made panels, buttons, text inputs and
 * toggles. A game scene gets nine handler scripts, each on its own tagged object, the prefabs the
 * handlers copy, and the references between the handlers. It also gets the game UI and, for the
 * two premade maps, a ring of placeholder nodes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityStandIn;

// places what the Unity scenes held: the handler objects with their tags and references, the prefabs,
// the UI panels the scripts show and hide, and the wiring the editor did
public static class SceneBuilder
{
    /// <summary>
    /// Equestria and China both call BuildGame with a custom map: Equestria renames node 0 to
    /// Canterlot, and China keeps the numbered names. LoadedGame builds the same handlers but
    /// places no nodes.
    /// </summary>
    public static void RegisterScenes()
    {
        Scenes.Register("MainMenu", BuildMainMenu);
        Scenes.Register("LoadedGame", () => BuildGame(false, null));
        Scenes.Register("Equestria", () => BuildGame(true, "Canterlot"));
        Scenes.Register("China", () => BuildGame(true, null));
    }

    /// <summary>
    /// A null parent leaves the new object at the root; otherwise the object is placed under
    /// parent, after any children that parent already has.
    /// </summary>
    private static GameObject Make(string name, Transform parent = null)
    {
        GameObject made = new GameObject(name);
        if (parent != null)
        {
            made.transform.SetParent(parent);
        }
        return made;
    }

    /// <summary>
    /// Returns the added component, not the object, so callers reach the object through its
    /// gameObject. The parent has no default in this overload, so root objects pass null
    /// explicitly.
    /// </summary>
    private static T Make<T>(string name, Transform parent) where T : Component => Make(name, parent).AddComponent<T>();

    /// <summary>
    /// The AudioSource goes on the same object and into sfxPlayer right away, because
    /// SfxHandler.Start sets sfxPlayer.volume and would throw if sfxPlayer were null.
    /// </summary>
    private static SfxHandler MakeSfxHandler()
    {
        GameObject sfx = Make("SfxHandler");
        sfx.tag = "SfxHandler";
        SfxHandler sfxHandler = sfx.AddComponent<SfxHandler>();
        sfxHandler.sfxPlayer = sfx.AddComponent<AudioSource>();
        return sfxHandler;
    }

    /// <summary>
    /// Used by both the main menu and the pause menu: a close button, then one slot per number,
    /// each holding its own SaveButton with the same number.
    /// </summary>
    private static Transform MakeSaveLoadMenu(Transform parent)
    {
        Transform menu = Make("SaveLoadMenu", parent).transform;
        Make<Button>("CloseButton", menu);
        // i runs from 1 to 9, so the slots are Slot1 to Slot9 and numbering starts at one, not
        // zero.
        for (int i = 1; i < 10; i++)
        {
            Make<Button>("SaveButton" + i, Make("Slot" + i, menu).transform);
        }
        return menu;
    }

    /// <summary>
    /// Every MainMenu field set below points at a new object under one Canvas, grouped by panel.
    /// None of these panels is deactivated here.
    /// </summary>
    private static void BuildMainMenu()
    {
        Make<Camera>("Main Camera", null);
        SfxHandler sfxHandler = MakeSfxHandler();
        MainMenu menu = Make("MainMenu").AddComponent<MainMenu>();
        menu.sfxHandler = sfxHandler;
        Transform canvas = Make("Canvas").transform;

        menu.mainMenuButtons = Make("MainMenuButtons", canvas).transform;
        menu.newGameButton = Make<Button>("NewGameButton", menu.mainMenuButtons);
        menu.loadGameButton = Make<Button>("LoadGameButton", menu.mainMenuButtons);
        menu.optionsButton = Make<Button>("OptionsButton", menu.mainMenuButtons);
        menu.quitToDesktop = Make<Button>("QuitButton", menu.mainMenuButtons);

        menu.mapSelectPanel = Make("MapSelectPanel", canvas).transform;
        menu.mapNameHeader = Make<TextMeshProUGUI>("MapName", menu.mapSelectPanel);
        menu.mapEquestriaButton = Make<Button>("EquestriaButton", menu.mapSelectPanel);
        menu.map3KButton = Make<Button>("ChinaButton", menu.mapSelectPanel);
        menu.mapRandomButton = Make<Button>("RandomButton", menu.mapSelectPanel);
        menu.returnToMenuButton = Make<Button>("ReturnButton", menu.mapSelectPanel);

        // Thirteen leader buttons, the same count as the city nodes that PlacePremadeMap gives to
        // factions.
        menu.equestriaPanel = Make("EquestriaPanel", canvas).transform;
        menu.playCadence = Make<Button>("Cadance", menu.equestriaPanel);
        menu.playGrogar = Make<Button>("Grogar", menu.equestriaPanel);
        menu.playNovo = Make<Button>("Novo", menu.equestriaPanel);
        menu.playCelestia = Make<Button>("Celestia", menu.equestriaPanel);
        menu.playLuna = Make<Button>("Luna", menu.equestriaPanel);
        menu.playChrysalis = Make<Button>("Chrysalis", menu.equestriaPanel);
        menu.playStormKing = Make<Button>("StormKing", menu.equestriaPanel);
        menu.playGramps = Make<Button>("Gramps", menu.equestriaPanel);
        menu.playEmber = Make<Button>("Ember", menu.equestriaPanel);
        menu.playAdagio = Make<Button>("Adagio", menu.equestriaPanel);
        menu.playRutherford = Make<Button>("Rutherford", menu.equestriaPanel);
        menu.playHisan = Make<Button>("Hisan", menu.equestriaPanel);
        menu.playAhuizotl = Make<Button>("Ahuizotl", menu.equestriaPanel);

        // These text fields start empty; nothing here gives them default values.
        menu.randomPanel = Make("RandomPanel", canvas).transform;
        menu.factionAmount = Make<TMP_InputField>("FactionAmount", menu.randomPanel);
        menu.officerName = Make<TMP_InputField>("OfficerName", menu.randomPanel);
        menu.nodeAmount = Make<TMP_InputField>("NodeAmount", menu.randomPanel);
        menu.mapWidth = Make<TMP_InputField>("MapWidth", menu.randomPanel);
        menu.mapHeight = Make<TMP_InputField>("MapHeight", menu.randomPanel);
        menu.playRandom = Make<Button>("PlayRandomButton", menu.randomPanel);

        menu.OptionsPanel = Make("OptionsPanel", canvas).transform;
        menu.cityNameToggle = Make<Toggle>("HideCityNames", menu.OptionsPanel);
        menu.autoSetGovernToggle = Make<Toggle>("AutoGovernor", menu.OptionsPanel);
        menu.banEqgToggle = Make<Toggle>("BanEqg", menu.OptionsPanel);
        menu.banOcToggle = Make<Toggle>("BanOc", menu.OptionsPanel);
        menu.observerToggle = Make<Toggle>("Observer", menu.OptionsPanel);
        menu.returnFromOptionsButton = Make<Button>("ReturnButton", menu.OptionsPanel);

        menu.saveLoadMenu = MakeSaveLoadMenu(canvas);
    }

    /// <summary>
    /// mapIsCustom is stored on GameHandler and also decides whether placeholder nodes are placed.
    /// firstNodeName only renames node 0 and has no effect when the map is not custom.
    /// </summary>
    private static void BuildGame(bool mapIsCustom, string firstNodeName)
    {
        Camera mainCamera = Make<Camera>("Main Camera", null);
        SpriteRenderer backgroundMap = Make<SpriteRenderer>("BackgroundMap", null);
        SfxHandler sfxHandler = MakeSfxHandler();
        // Set up the same way as the sound handler, with its own AudioSource as voicePlayer and
        // its own tag.
        GameObject voice = Make("VoiceHandler");
        voice.tag = "VoiceHandler";
        VoiceHandler voiceHandler = voice.AddComponent<VoiceHandler>();
        voiceHandler.voicePlayer = voice.AddComponent<AudioSource>();

        // the UI's scripts start before the game's: UiHandler.Start clears the action log
        GameObject ui = Make("UiHandler");
        ui.tag = "UiHandler";
        UiHandler uiHandler = ui.AddComponent<UiHandler>();
        PlayerHandler playerHandler = MakeHandler<PlayerHandler>("PlayerHandler");
        OfficerHandler officerHandler = MakeHandler<OfficerHandler>("OfficerHandler");
        NodeHandler nodeHandler = MakeHandler<NodeHandler>("NodeHandler");
        UnitHandler unitHandler = MakeHandler<UnitHandler>("UnitHandler");
        DiplomacyHandler diplomacyHandler = MakeHandler<DiplomacyHandler>("DiplomacyHandler");
        TacticHandler tacticHandler = MakeHandler<TacticHandler>("TacticHandler");
        DialogHandler dialogHandler = MakeHandler<DialogHandler>("DialogHandler");
        SaveHandler saveHandler = MakeHandler<SaveHandler>("SaveHandler");
        GameHandler gameHandler = MakeHandler<GameHandler>("GameHandler");

        // prefabs
        GameObject officerPrefab = Scenes.Prefab("Officer");
        officerPrefab.AddComponent<Officer>();
        GameObject playerPrefab = Scenes.Prefab("Player");
        playerPrefab.AddComponent<Player>();
        // The connection prefab carries both the Connection script and the LineRenderer that
        // Connection.RecolorLine colours.
        GameObject connectionPrefab = Scenes.Prefab("Connection");
        connectionPrefab.tag = "Connection";
        connectionPrefab.AddComponent<Connection>();
        connectionPrefab.AddComponent<LineRenderer>();
        GameObject nodePrefab = Scenes.Prefab("Node");
        nodePrefab.tag = "Node";
        Node node = nodePrefab.AddComponent<Node>();
        // The node prefab's children are made in the order Waypoint, City, BorderBlob, so Waypoint
        // is child 0 and City is child 1.
        Make<SpriteRenderer>("Waypoint", nodePrefab.transform).gameObject.AddComponent<NodeOnClick>();
        Make<SpriteRenderer>("City", nodePrefab.transform).gameObject.AddComponent<NodeOnClick>();
        // GetChild(1) depends on the creation order above: adding a child before City would move
        // the name label onto a different object.
        Make<TextMeshPro>("Name", nodePrefab.transform.GetChild(1));
        // BorderBlob.UpdateValues scales by 1 + population / 10000, so a 12000 city would get
        // scale 2.2 and a 5000 waypoint 1.5.
        node.borderBlob = Make<SpriteRenderer>("BorderBlob", nodePrefab.transform).gameObject.AddComponent<BorderBlob>();
        GameObject unitPrefab = Scenes.Prefab("Unit");
        unitPrefab.tag = "Unit";
        unitPrefab.AddComponent<Unit>();
        // Only UnitSprite gets the click script; the three portrait renderers and the Size text do
        // not.
        Make<SpriteRenderer>("UnitSprite", unitPrefab.transform).gameObject.AddComponent<UnitOnClick>();
        Make<SpriteRenderer>("CenterPortrait", unitPrefab.transform);
        Make<SpriteRenderer>("Flank1Portrait", unitPrefab.transform);
        Make<SpriteRenderer>("Flank2Portrait", unitPrefab.transform);
        Make<TextMeshPro>("Size", unitPrefab.transform);

        // All references are set here, after every handler exists, because several handlers point
        // at each other, such as GameHandler and PlayerHandler, or DiplomacyHandler and
        // GameHandler.
        gameHandler.nodeHandler = nodeHandler;
        gameHandler.playerHandler = playerHandler;
        gameHandler.officerHandler = officerHandler;
        gameHandler.diplomacyHandler = diplomacyHandler;
        gameHandler.uiHandler = uiHandler;
        gameHandler.unitHandler = unitHandler;
        gameHandler.saveHandler = saveHandler;
        gameHandler.tacticHandler = tacticHandler;
        gameHandler.mainCamera = mainCamera;
        gameHandler.Unit = unitPrefab;
        gameHandler.Officer = officerPrefab;
        gameHandler.Player = playerPrefab;
        gameHandler.backgroundMap = backgroundMap;
        gameHandler.mapIsCustom = mapIsCustom;
        playerHandler.Player = playerPrefab;
        playerHandler.Officer = officerPrefab;
        playerHandler.gameHandler = gameHandler;
        playerHandler.diplomacyHandler = diplomacyHandler;
        officerHandler.Officer = officerPrefab;
        nodeHandler.diplomacyHandler = diplomacyHandler;
        nodeHandler.Node = nodePrefab;
        nodeHandler.Connection = connectionPrefab;
        nodeHandler.playerHandler = playerHandler;
        nodeHandler.officerHandler = officerHandler;
        unitHandler.playerHandler = playerHandler;
        unitHandler.nodeHandler = nodeHandler;
        unitHandler.officerHandler = officerHandler;
        unitHandler.Unit = unitPrefab;
        diplomacyHandler.gameHandler = gameHandler;
        diplomacyHandler.playerHandler = playerHandler;
        diplomacyHandler.uiHandler = uiHandler;
        diplomacyHandler.officerHandler = officerHandler;
        dialogHandler.officerHandler = officerHandler;
        dialogHandler.playerHandler = playerHandler;
        dialogHandler.uiHandler = uiHandler;
        dialogHandler.gameHandler = gameHandler;
        // SaveHandler is linked to seven handlers; DialogHandler and TacticHandler are not among
        // them.
        saveHandler.playerHandler = playerHandler;
        saveHandler.nodeHandler = nodeHandler;
        saveHandler.officerHandler = officerHandler;
        saveHandler.gameHandler = gameHandler;
        saveHandler.unitHandler = unitHandler;
        saveHandler.uiHandler = uiHandler;
        saveHandler.diplomacyHandler = diplomacyHandler;

        // UiHandler gets the widest wiring: every handler except NodeHandler, including the voice
        // and sound handlers, plus the unit prefab and the listing prefabs.
        uiHandler.playerHandler = playerHandler;
        uiHandler.gameHandler = gameHandler;
        uiHandler.officerHandler = officerHandler;
        uiHandler.saveHandler = saveHandler;
        uiHandler.voiceHandler = voiceHandler;
        uiHandler.dialogHandler = dialogHandler;
        uiHandler.diplomacyHandler = diplomacyHandler;
        uiHandler.unitHandler = unitHandler;
        uiHandler.tacticHandler = tacticHandler;
        uiHandler.sfxHandler = sfxHandler;
        uiHandler.Unit = unitPrefab;
        // If no resource file matches this path, Resources.Load returns null and missingPortrait
        // stays null.
        uiHandler.missingPortrait = Resources.Load<Sprite>("Portraits/portraitMissing");
        uiHandler.OfficerListing = Scenes.Prefab("OfficerListing");
        uiHandler.FriendListing = Scenes.Prefab("FriendListing");
        uiHandler.RelationListing = Scenes.Prefab("RelationListing");
        uiHandler.ActionLogListing = Scenes.Prefab("ActionLogListing");
        uiHandler.dialogListing = Scenes.Prefab("DialogListing");
        BuildGameUi(uiHandler);
        // This line must come after BuildGameUi, which sets topBar. Run earlier, topBar would
        // still be null and Make would leave the button at the root. A click on the button calls
        // GameHandler.ToggleBackgroundMap directly.
        Make<Button>("BackgroundMapButton", uiHandler.topBar).onClick.AddListener(gameHandler.ToggleBackgroundMap);

        // LoadedGame skips this step, so that scene gets no nodes from this builder.
        if (mapIsCustom)
        {
            PlacePremadeMap(nodePrefab, firstNodeName);
        }
    }

    /// <summary>
    /// The object is named after the script type, while the tag comes from the caller; every call
    /// in BuildGame passes the same text for both.
    /// </summary>
    private static T MakeHandler<T>(string tag) where T : MonoBehaviour
    {
        GameObject handler = Make(typeof(T).Name);
        handler.tag = tag;
        return handler.AddComponent<T>();
    }

    /// <summary>
    /// Fills each UiHandler field that names a window, list, button or input with a new object
    /// under one new Canvas. Some objects are held by no field, such as the dialog box arrows, the
    /// flank tactic lists and the volume sliders; they exist only as children of their parents.
    /// </summary>
    private static void BuildGameUi(UiHandler ui)
    {
        Transform canvas = Make("Canvas").transform;
        ui.topBar = Make("TopBar", canvas).transform;
        ui.leftBar = Make("LeftBar", canvas).transform;
        ui.leftBarUnitsList = Make("UnitsList", ui.leftBar).transform;
        ui.SelectedObjectPanel = Make("SelectedObjectPanel", canvas).transform;

        ui.centerWindow = Make("CenterWindow", canvas).transform;
        ui.officerSelect = Make("OfficerSelect", ui.centerWindow).transform;
        ui.officerList = Make("OfficerList", ui.officerSelect).transform;
        ui.officerSelectButtons = Make("OfficerSelectButtons", ui.centerWindow).transform;
        ui.buttonSortAlphabetical = Make<Button>("SortName", ui.officerSelectButtons);
        ui.buttonSortFRI = Make<Button>("SortFRI", ui.officerSelectButtons);
        ui.buttonSortMAG = Make<Button>("SortMAG", ui.officerSelectButtons);
        ui.buttonSortPOW = Make<Button>("SortPOW", ui.officerSelectButtons);
        ui.buttonSortTotal = Make<Button>("SortTotal", ui.officerSelectButtons);
        ui.buttonSortLoyalty = Make<Button>("SortLoyalty", ui.officerSelectButtons);
        ui.officerSearchField = Make<TMP_InputField>("OfficerSearch", ui.officerSelectButtons);
        ui.buttonCloseListing = Make<Button>("CloseButton", ui.centerWindow);
        ui.raiseTroopsWindow = Make("RaiseTroopsWindow", ui.centerWindow).transform;
        // No field keeps the build menu itself, only its six building panels.
        Transform buildMenu = Make("BuildMenu", ui.centerWindow).transform;
        ui.barracks = Make("Barracks", buildMenu).transform;
        ui.marketplace = Make("Marketplace", buildMenu).transform;
        ui.academy = Make("Academy", buildMenu).transform;
        ui.fortifications = Make("Fortifications", buildMenu).transform;
        ui.armorsmith = Make("Armorsmith", buildMenu).transform;
        ui.weaponsmith = Make("Weaponsmith", buildMenu).transform;
        ui.officerDetailMenu = Make("OfficerDetailMenu", ui.centerWindow).transform;
        ui.officerFriendsList = Make("Friends", ui.officerDetailMenu).transform;
        ui.officerTraitsList = Make("Traits", ui.officerDetailMenu).transform;
        Transform dialogBox = Make("DialogBox", ui.officerDetailMenu).transform;
        Make("DialogList", Make("DialogView", dialogBox).transform);
        Make<Button>("LeftButton", dialogBox);
        Make<Button>("RightButton", dialogBox);
        ui.dialogBoxScrollbar = Make<Scrollbar>("Scrollbar", dialogBox);

        ui.officerGainedPopup = Make("OfficerGainedPopup", canvas).transform;
        ui.battleReport = Make("BattleReport", canvas).transform;
        ui.prebattle = Make("Prebattle", canvas).transform;
        // Each of the three flanks gets a PlayerTactics panel and an EnemyTactics panel, each with
        // a View that holds a List. The names repeat across flanks, so only the flank object tells
        // them apart.
        foreach (string flank in new[] { "Center", "LeftFlank", "RightFlank" })
        {
            Transform flankPanel = Make(flank, ui.prebattle).transform;
            Make("List", Make("View", Make("PlayerTactics", flankPanel).transform).transform);
            Make("List", Make("View", Make("EnemyTactics", flankPanel).transform).transform);
        }
        // Prebattle is the only window this builder deactivates; all the others start active.
        ui.prebattle.gameObject.SetActive(false);

        ui.pauseMenu = Make("PauseMenu", canvas).transform;
        Transform pauseButtons = Make("Buttons", ui.pauseMenu).transform;
        ui.pauseContinueButton = Make<Button>("ContinueButton", pauseButtons);
        ui.pauseOptionsButton = Make<Button>("OptionsButton", pauseButtons);
        ui.pauseMenuButton = Make<Button>("MainMenuButton", pauseButtons);
        ui.pauseSaveButton = Make<Button>("SaveButton", pauseButtons);
        ui.pauseLoadButton = Make<Button>("LoadButton", pauseButtons);
        ui.pauseExitButton = Make<Button>("ExitButton", pauseButtons);
        Transform options = Make("Options", ui.pauseMenu).transform;
        ui.optionsCityNameToggle = Make<Toggle>("HideCityNames", options);
        ui.optionsAutoGovernorToggle = Make<Toggle>("AutoGovernor", options);
        // Each slider carries its own volume script, and no UiHandler field keeps the slider.
        Make<Slider>("SfxVolume", options).gameObject.AddComponent<SfxVolumeSlider>();
        Make<Slider>("VoiceVolume", options).gameObject.AddComponent<VoiceVolumeSlider>();
        ui.optionsReturnButton = Make<Button>("ReturnButton", options);
        // The pause menu gets its own save/load menu, built the same way as the main menu's.
        ui.saveLoadMenu = MakeSaveLoadMenu(ui.pauseMenu);

        ui.diplomacyWindow = Make("DiplomacyWindow", canvas).transform;
        ui.diploFactionList = Make("Factions", ui.diplomacyWindow).transform;
        ui.diploRelationList = Make("Relations", ui.diplomacyWindow).transform;
        ui.diploButtons = Make("Offers", ui.diplomacyWindow).transform;
        ui.diploCloseButton = Make<Button>("CloseButton", ui.diplomacyWindow);
        ui.proposalPopup = Make("ProposalPopup", canvas).transform;

        ui.actionLog = Make("ActionLog", canvas).transform;
        ui.actionLogList = Make("List", ui.actionLog).transform;
        ui.actionLogScrollbar = Make<Scrollbar>("Scrollbar", ui.actionLog);
        // The action log button and the end turn button hang directly off the canvas, outside the
        // ActionLog window.
        ui.actionLogButton = Make<Button>("ActionLogButton", canvas);
        ui.endTurnButton = Make<Button>("EndTurnButton", canvas);
    }

    // the premade maps are not in the source: a placeholder of 30 nodes on a circle, each joined to
    // its two neighbours; nodes 0..12 are the home cities of factions 0..12, the rest neutral waypoints
    private static void PlacePremadeMap(GameObject nodePrefab, string firstNodeName)
    {
        // The angle step is 2π/30, or 12 degrees, on a circle of radius 10. So node 1 sits at
        // about (9.78, 2.08) and node 15 at about (-10, 0).
        for (int i = 0; i < 30; i++)
        {
            float angle = i * 2 * System.MathF.PI / 30;
            GameObject placed = Object.Instantiate(nodePrefab, new Vector3(10 * System.MathF.Cos(angle), 10 * System.MathF.Sin(angle), 0), Quaternion.identity);
            placed.name = "Node" + i;
            Node node = placed.GetComponent<Node>();
            bool city = i < 13;
            node.custom = true;
            node.id = i;
            // For Equestria, node 0 becomes Canterlot. Otherwise the names read like "City 5" or
            // "Waypoint 20", because the city/waypoint choice is only reached when the first test
            // fails.
            node.name = i == 0 && firstNodeName != null ? firstNodeName : (city ? "City " : "Waypoint ") + i;
            // Cities get 12000 population, 70 wealth and 1800 troops. Waypoints get 5000, 12 and
            // 333, and their owner is 999.
            node.population = city ? 12000 : 5000;
            node.wealth = city ? 70 : 12;
            node.troops = city ? 1800 : 333;
            node.ownerId = city ? i : 999;
            // (i + 29) % 30 is i - 1 wrapped around, so node 0 links to 29, and node 29 links to
            // 28 and to 0, which closes the ring. Each node lists both of its neighbours, so every
            // link is stored twice.
            node.connections.Add((i + 29) % 30);
            node.connections.Add((i + 1) % 30);
        }
    }
}
