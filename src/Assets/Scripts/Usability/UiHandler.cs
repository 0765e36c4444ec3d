/*
 * Drives the strategy game's heads-up interface: the top bar, the left action bar, the
 * selected-city and selected-unit panels, officer listings, diplomacy, pause, options and
 * save/load menus. Start runs once, caching child widgets by name or child index under the public
 * root transforms. It then attaches click listeners that play a sound and call into the handlers
 * or this class, restores two PlayerPrefs toggles, and hides every panel. Update then reacts each
 * frame: once per player turn it refreshes the top bar or hands control to the defeat path in
 * observer mode, and it also shows queued new-officer popups and toggles the pause menu on Escape.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class UiHandler : MonoBehaviour
{
    /// <summary>
    /// Public so Unity serializes them; Start and the listeners call sfxHandler and gameHandler
    /// with no null checks, so each must be assigned before play.
    /// </summary>
    public PlayerHandler playerHandler;
    public GameHandler gameHandler;
    public OfficerHandler officerHandler;
    public SaveHandler saveHandler;
    public VoiceHandler voiceHandler;
    public DialogHandler dialogHandler;
    public DiplomacyHandler diplomacyHandler;
    public UnitHandler unitHandler;
    public TacticHandler tacticHandler;
    public SfxHandler sfxHandler;
    /// <summary>
    /// Root of the selection panel, holding the "CityDetails" and "UnitDetails" children and a
    /// "CloseButton"; Start caches the two detail panels from it.
    /// </summary>
    public Transform SelectedObjectPanel;
    public Sprite missingPortrait;

    /// <summary>
    /// Prefab and containers for the action log; Start destroys whatever entries the log list
    /// already holds so it starts empty.
    /// </summary>
    public GameObject ActionLogListing;
    public Transform actionLog;
    public Transform actionLogList;
    public Scrollbar actionLogScrollbar;
    public Scrollbar dialogBoxScrollbar;
    public Button actionLogButton;

    /// <summary>
    /// These private references are filled by Start through Transform.Find, so they stay null until
    /// Start has run.
    /// </summary>
    private Transform nodeDetailPanel;
    private Transform nodeDetailGovernor;
    private Transform unitDetailPanel;
    /// <summary>
    /// The city the set-governor listener acts on; clicking that button while this is null would
    /// throw.
    /// </summary>
    private Node selectedNode;
    private TextMeshProUGUI nodeName;
    private TextMeshProUGUI nodeOfficerName;
    private TextMeshProUGUI nodeOwnerName;
    private TextMeshProUGUI nodeDiploStatus;
    private Image nodeGovernorImage;
    private TextMeshProUGUI nodePopulation;
    private TextMeshProUGUI nodeGarrison;
    private TextMeshProUGUI nodeWealth;
    private TextMeshProUGUI nodeFriValue;
    private TextMeshProUGUI nodeMagValue;
    private TextMeshProUGUI nodePowValue;
    private Button nodeSetGovernorButton;

    /// <summary>
    /// Start reads the leader image, name, turn, gold and income labels from children of this bar
    /// by exact name.
    /// </summary>
    public Transform topBar;
    private TextMeshProUGUI topName;
    private TextMeshProUGUI topGold;
    private TextMeshProUGUI topIncome;
    private TextMeshProUGUI topTurn;
    private Image topFactionLeaderImage;

    public Transform centerWindow;
    public Transform officerList;
    public Transform officerSelectButtons;
    public Transform officerSelect;
    public Button buttonCloseListing;
    public Button buttonSortPOW;
    public Button buttonSortMAG;
    public Button buttonSortFRI;
    public Button buttonSortAlphabetical;
    public Button buttonSortTotal;
    public Button buttonSortLoyalty;
    public GameObject OfficerListing;
    public Transform officerGainedPopup;

    /// <summary>
    /// Holds the "Officers", "City" and "Diplomacy" groups whose buttons Start wires up; "City"
    /// becomes cityActionMenu.
    /// </summary>
    public Transform leftBar;
    private Button buttonSeekOfficers;
    private Button buttonViewOfficers;
    private Button buttonRecruitOfficers;
    private Button buttonTrainOfficers;
    private Button buttonViewDiplo;
    private Transform cityActionMenu;
    public Transform raiseTroopsWindow;
    public GameObject Unit;
    private Unit currentUnit;
    private Unit selectedUnit;
    private TextMeshProUGUI unitOwnerName;
    private TextMeshProUGUI unitName;
    private TextMeshProUGUI unitDiploStatus;
    private TextMeshProUGUI unitAttackValue;
    private TextMeshProUGUI unitDefenceValue;
    private TextMeshProUGUI unitSizeValue;

    private Image unitCenterPortrait;
    private Image unitFlank1Portrait;
    private Image unitFlank2Portrait;

    private Image unitSprite;
    private TextMeshProUGUI unitTargetNode;
    private TextMeshProUGUI unitNextNode;
    private TextMeshProUGUI unitOriginNode;
    private Button unitDisbandButton;
    private Button unitMoveButton;
    private TextMeshProUGUI unitActionPoints;

    private Unit unitBeingMoved;
    private bool awaitingMovementTargetNodeSelection = false;

    private string storeOfficerPosForSorting;
    private string currentCenterMenu;

    public Button endTurnButton;
    public Transform battleReport;
    public Transform prebattle;

    private Transform buildMenu;
    public Transform marketplace;
    public Transform barracks;
    public Transform weaponsmith;
    public Transform armorsmith;
    public Transform academy;
    public Transform fortifications;

    /// <summary>
    /// Escape in Update toggles this menu; because optionsMenu is its child at index 1, hiding it
    /// also hides the options screen.
    /// </summary>
    public Transform pauseMenu;
    public Button pauseContinueButton;
    public Button pauseOptionsButton;
    public Button pauseMenuButton;
    public Button pauseSaveButton;
    public Button pauseLoadButton;
    public Button pauseExitButton;

    /// <summary>
    /// Taken as child index 1 of pauseMenu, so reordering that hierarchy changes which object this
    /// refers to.
    /// </summary>
    private Transform optionsMenu;
    public Button optionsReturnButton;
    public Toggle optionsCityNameToggle;
    public Toggle optionsAutoGovernorToggle;

    public Transform officerDetailMenu;
    private Officer currentlyViewedOfficer;
    public GameObject FriendListing;
    public Transform officerFriendsList;
    public Transform officerTraitsList;
    /// <summary>
    /// Child 0 of this menu is taken as its close button in Start.
    /// </summary>
    public Transform saveLoadMenu;
    public TMPro.TMP_InputField officerSearchField;

    /// <summary>
    /// The dialog widgets are found by child index under "DialogBox": child 0's first child is the
    /// list, 1 the left button, 2 the right button.
    /// </summary>
    private Button dialogLeftButton;
    private Button dialogRightButton;
    private Transform dialogBox;
    private Transform dialogList;
    public GameObject dialogListing;
    public int officersVisited;

    public Transform diplomacyWindow;
    public Transform diploRelationList;
    public Transform diploFactionList;
    public GameObject RelationListing;
    public Button diploCloseButton;
    /// <summary>
    /// Parent of the ceasefire, gift and demand buttons and headers, and of "AllyButtons", which
    /// holds the integrate button and header.
    /// </summary>
    public Transform diploButtons;
    private Transform diploAllyButtons;
    private Button ceasefire12Button;
    private Button ceasefire24Button;
    private Button ceasefirePermanentButton;
    private Button integrateButton;
    private Button giftOfficerButton;
    private Button giftGoldButton;
    private Button demandOfficerButton;
    private Button demandGoldButton;
    private Transform demandHeader;
    private Transform giftHeader;
    private Transform allyHeader;
    private Transform ceasefireHeader;
    public Transform proposalPopup;

    /// <summary>
    /// Either this flag or the "observer" PlayerPrefs key set to 1 sends each new player turn to
    /// HumanPlayerDefeated instead of refreshing the top bar.
    /// </summary>
    private bool observerMode;
    /// <summary>
    /// Set only as the last step of Start, so it is true only after every lookup and listener above
    /// has completed.
    /// </summary>
    private bool startupDone;
    public Transform leftBarUnitsList;

    /// <summary>
    /// Transform.Find and GetComponent calls here use exact child names; a renamed or missing child
    /// makes the lookup return null and the following GetComponent or AddListener throws, which
    /// stops the rest of Start.
    /// </summary>
    void Start()
    {
        
        SelectedObjectPanel.transform.Find("CloseButton").GetComponent<Button>().onClick.AddListener(delegate { 
            
            CloseSelectionPanel(); 
            sfxHandler.PlaySound("click");
        });

        raiseTroopsWindow.transform.Find("CloseButton").GetComponent<Button>().onClick.AddListener(delegate { 
            CloseUnitRaisePanel();
            sfxHandler.PlaySound("click");
        });

        // Both detail panels must be found before the lookups below, which search inside them.
        nodeDetailPanel = SelectedObjectPanel.transform.Find("CityDetails");
        unitDetailPanel = SelectedObjectPanel.transform.Find("UnitDetails");

        nodeDetailGovernor = nodeDetailPanel.transform.Find("Governor");

        nodeName = nodeDetailPanel.transform.Find("CityName").GetComponent<TextMeshProUGUI>();        
        nodeOwnerName = nodeDetailPanel.transform.Find("Owner").GetComponent<TextMeshProUGUI>();
        nodeDiploStatus = nodeDetailPanel.transform.Find("NodeDiploStatus").GetComponent<TextMeshProUGUI>();
        nodePopulation = nodeDetailPanel.transform.Find("Population").GetComponent<TextMeshProUGUI>();
        nodeGarrison = nodeDetailPanel.transform.Find("Garrison").GetComponent<TextMeshProUGUI>();
        nodeWealth = nodeDetailPanel.transform.Find("Wealth").GetComponent<TextMeshProUGUI>();

        nodeSetGovernorButton = nodeDetailPanel.transform.Find("ButtonSetGovernor").GetComponent<UnityEngine.UI.Button>();
        // Clears the selected city's governor, redraws the panel so it shows no governor, then
        // calls SetNodeGovernor to pick a replacement.
        nodeSetGovernorButton.onClick.AddListener(delegate { 
            sfxHandler.PlaySound("click");
            selectedNode.SetGovernor(null);
            DisplayNodeInfo(selectedNode);
            SetNodeGovernor();
        });

        nodeGovernorImage = nodeDetailGovernor.transform.Find("Image").GetComponent<UnityEngine.UI.Image>();
        nodeOfficerName = nodeDetailGovernor.transform.Find("OfficerTitle").GetComponent<TextMeshProUGUI>();
        nodeFriValue = nodeDetailGovernor.transform.Find("FRIValue").GetComponent<TextMeshProUGUI>();
        nodeMagValue = nodeDetailGovernor.transform.Find("MAGValue").GetComponent<TextMeshProUGUI>();
        nodePowValue = nodeDetailGovernor.transform.Find("POWValue").GetComponent<TextMeshProUGUI>();

        unitOwnerName = unitDetailPanel.transform.Find("UnitOwner").GetComponent<TextMeshProUGUI>();
        unitDiploStatus = unitDetailPanel.transform.Find("UnitDiploStatus").GetComponent<TextMeshProUGUI>();
        unitName = unitDetailPanel.transform.Find("UnitName").GetComponent<TextMeshProUGUI>();
        unitAttackValue = unitDetailPanel.transform.Find("AttackValue").GetComponent<TextMeshProUGUI>();
        unitDefenceValue = unitDetailPanel.transform.Find("DefenceValue").GetComponent<TextMeshProUGUI>();
        unitSizeValue = unitDetailPanel.transform.Find("SizeValue").GetComponent<TextMeshProUGUI>();
        unitActionPoints = unitDetailPanel.transform.Find("Actions").GetComponent<TextMeshProUGUI>();
        unitOriginNode = unitDetailPanel.transform.Find("Origin").GetComponent<TextMeshProUGUI>();
        unitNextNode = unitDetailPanel.transform.Find("Next").GetComponent<TextMeshProUGUI>();
        unitTargetNode = unitDetailPanel.transform.Find("Target").GetComponent<TextMeshProUGUI>();
        unitFlank1Portrait = unitDetailPanel.transform.Find("Flank1Portrait").GetComponent<UnityEngine.UI.Image>();
        unitFlank2Portrait = unitDetailPanel.transform.Find("Flank2Portrait").GetComponent<UnityEngine.UI.Image>();
        unitCenterPortrait = unitDetailPanel.transform.Find("CenterPortrait").GetComponent<UnityEngine.UI.Image>();
        unitSprite = unitDetailPanel.transform.Find("UnitSprite").GetComponent<UnityEngine.UI.Image>();
        unitDisbandButton = unitDetailPanel.transform.Find("ButtonDisband").GetComponent<UnityEngine.UI.Button>();
        unitMoveButton = unitDetailPanel.transform.Find("ButtonMove").GetComponent<UnityEngine.UI.Button>();
        
        topFactionLeaderImage = topBar.transform.Find("FactionLeaderImage").GetComponent<UnityEngine.UI.Image>();
        topName = topBar.transform.Find("FactionLeaderName").GetComponent<TextMeshProUGUI>();
        topTurn = topBar.transform.Find("TurnIndicator").GetComponent<TextMeshProUGUI>();
        topGold = topBar.transform.Find("Gold").GetComponent<TextMeshProUGUI>();
        topIncome = topBar.transform.Find("Income").GetComponent<TextMeshProUGUI>();

        // Each officer button lives under leftBar/Officers; the recruit button calls gameHandler
        // directly, the other three go through methods of this class.
        buttonSeekOfficers = leftBar.transform.Find("Officers").transform.Find("OfficersSeekButton").GetComponent<UnityEngine.UI.Button>();
        buttonSeekOfficers.onClick.AddListener(delegate { 
            SeekOfficers(); 
            sfxHandler.PlaySound("click");
        });

        buttonViewOfficers = leftBar.transform.Find("Officers").transform.Find("OfficersViewButton").GetComponent<UnityEngine.UI.Button>();
        buttonViewOfficers.onClick.AddListener(delegate { 
            ViewOfficers(); 
            sfxHandler.PlaySound("click");
        });

        buttonRecruitOfficers = leftBar.transform.Find("Officers").transform.Find("OfficersRecruitButton").GetComponent<UnityEngine.UI.Button>();
        buttonRecruitOfficers.onClick.AddListener(delegate { 
            gameHandler.RecruitOfficer(); 
            sfxHandler.PlaySound("click");
        });

        buttonTrainOfficers = leftBar.transform.Find("Officers").transform.Find("OfficersTrainButton").GetComponent<UnityEngine.UI.Button>();
        buttonTrainOfficers.onClick.AddListener(delegate { 
            TrainOfficers(); 
            sfxHandler.PlaySound("click");
        });

        // Fires when editing ends; an empty field is ignored, so the previous search results stay.
        // The results list is cleared first so a new search does not add to the old matches.
        officerSearchField.onEndEdit.AddListener(delegate {
            if (officerSearchField.text != "" && officerSearchField.text != null) 
            {
                searchedOfficersList.Clear();
                SearchOfficers();
            }
        });

        cityActionMenu = leftBar.transform.Find("City");

        buildMenu = centerWindow.transform.Find("BuildMenu");

        buttonViewDiplo = leftBar.transform.Find("Diplomacy").transform.Find("ViewDiploButton").GetComponent<UnityEngine.UI.Button>();
        buttonViewDiplo.onClick.AddListener(delegate {
            sfxHandler.PlaySound("click");
            DisplayDiplomacy(999);
        });

        diploCloseButton.onClick.AddListener(delegate {
            sfxHandler.PlaySound("click");
            diplomacyWindow.gameObject.SetActive(false);
        });

        dialogBox = officerDetailMenu.transform.Find("DialogBox");
        dialogLeftButton = dialogBox.GetChild(1).GetComponent<UnityEngine.UI.Button>();
        dialogRightButton = dialogBox.GetChild(2).GetComponent<UnityEngine.UI.Button>();
        dialogList = dialogBox.GetChild(0).GetChild(0);

        buttonCloseListing.onClick.AddListener(delegate { 
            CloseListing(); 
            sfxHandler.PlaySound("click");
        });
        // Each sort button passes a fixed key string ("alphabetical", "FRI", "MAG", "POW",
        // "total", "LOY") to SortOfficerList; these strings must match the keys that method
        // handles.
        buttonSortAlphabetical.onClick.AddListener(delegate { 
            sfxHandler.PlaySound("click");
            SortOfficerList("alphabetical"); 
        });
        buttonSortFRI.onClick.AddListener(delegate { 
            SortOfficerList("FRI"); 
            sfxHandler.PlaySound("click");
        });
        buttonSortMAG.onClick.AddListener(delegate { 
            SortOfficerList("MAG"); 
            sfxHandler.PlaySound("click");
        });
        buttonSortPOW.onClick.AddListener(delegate { 
            SortOfficerList("POW"); 
            sfxHandler.PlaySound("click");
        });
        buttonSortTotal.onClick.AddListener(delegate { 
            SortOfficerList("total"); 
            sfxHandler.PlaySound("click");
        });
        buttonSortLoyalty.onClick.AddListener(delegate { 
            SortOfficerList("LOY"); 
            sfxHandler.PlaySound("click");
        });

        // The three slot buttons of the raise-troops window pass "center", "flank1" or "flank2" to
        // SetUnitOfficer to choose which slot gets the officer.
        raiseTroopsWindow.transform.Find("Center").transform.Find("Button").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(delegate { 
            SetUnitOfficer("center"); 
            sfxHandler.PlaySound("click");
        });
        raiseTroopsWindow.transform.Find("Flank1").transform.Find("Button").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(delegate { 
            SetUnitOfficer("flank1"); 
            sfxHandler.PlaySound("click");
        });
        raiseTroopsWindow.transform.Find("Flank2").transform.Find("Button").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(delegate { 
            SetUnitOfficer("flank2"); 
            sfxHandler.PlaySound("click");
        });

        pauseContinueButton.onClick.AddListener(delegate { 
            pauseMenu.gameObject.SetActive(false); 
            sfxHandler.PlaySound("click");
        });
        // The click sound is requested after LoadScene and Quit, since Unity finishes a scene load
        // on a later frame and Quit is ignored in the editor.
        pauseMenuButton.onClick.AddListener(delegate { 
            SceneManager.LoadScene("MainMenu");
            sfxHandler.PlaySound("click");
        });
        pauseExitButton.onClick.AddListener(delegate { 
            Application.Quit();
            sfxHandler.PlaySound("click");
        });

        optionsMenu = pauseMenu.GetChild(1).transform;
        pauseOptionsButton.onClick.AddListener(delegate { 
            optionsMenu.gameObject.SetActive(true); 
            sfxHandler.PlaySound("click");
        });
        optionsReturnButton.onClick.AddListener(delegate { 
            optionsMenu.gameObject.SetActive(false);
            sfxHandler.PlaySound("click"); 
        });

        pauseLoadButton.onClick.AddListener(delegate { 
            OpenLoadMenu();
            sfxHandler.PlaySound("click");
        });
        pauseSaveButton.onClick.AddListener(delegate { 
            OpenSaveMenu();
            sfxHandler.PlaySound("click");
        });
        saveLoadMenu.GetChild(0).GetComponent<Button>().onClick.AddListener(delegate { 
            saveLoadMenu.gameObject.SetActive(false); 
            sfxHandler.PlaySound("click");
        });

        /*** DIPLOMACY START ***/
        diploAllyButtons = diploButtons.Find("AllyButtons");
        // Each diplomacy button except the integrate button is looked up directly under
        // diploButtons; the integrate button and its header sit one level down under AllyButtons.
        ceasefire12Button = diploButtons.Find("Ceasefire12Turns").GetComponent<UnityEngine.UI.Button>();
        ceasefire24Button = diploButtons.Find("Ceasefire24Turns").GetComponent<UnityEngine.UI.Button>();
        ceasefirePermanentButton = diploButtons.Find("CeasefirePerm").GetComponent<UnityEngine.UI.Button>();
        integrateButton = diploAllyButtons.Find("IntegrateButton").GetComponent<UnityEngine.UI.Button>();
        giftOfficerButton = diploButtons.Find("GiftOfficer").GetComponent<UnityEngine.UI.Button>();
        giftGoldButton = diploButtons.Find("GiftButton").GetComponent<UnityEngine.UI.Button>();
        demandOfficerButton = diploButtons.Find("DemandOfficer").GetComponent<UnityEngine.UI.Button>();
        demandGoldButton = diploButtons.Find("DemandGold").GetComponent<UnityEngine.UI.Button>();

        demandHeader = diploButtons.Find("DemandHeader");
        giftHeader = diploButtons.Find("GiftHeader");
        allyHeader = diploAllyButtons.Find("IntegrateHeader");
        ceasefireHeader = diploButtons.Find("CeasefireHeader");
        /*** DIPLOMACY END ***/

        if (PlayerPrefs.GetInt("HideCityNames") == 1)
        {
            optionsCityNameToggle.isOn = true;
        }
        // Stores the choice as 1 or 0, then redraws every object tagged "Node" so each city label
        // picks up the new setting immediately.
        optionsCityNameToggle.onValueChanged.AddListener(delegate
        {
            if (optionsCityNameToggle.isOn)
            {
                PlayerPrefs.SetInt("HideCityNames", 1);
            }
            else
            {
                PlayerPrefs.SetInt("HideCityNames", 0);
            }

            foreach (GameObject aNode in GameObject.FindGameObjectsWithTag("Node"))
            {
                aNode.GetComponent<Node>().RedrawColors();
            }
        });

        // Restored the same way as the city-name toggle; this listener only persists the value,
        // and nothing here reads it back during play.
        if (PlayerPrefs.GetInt("AutoGovernor") == 1)
        {
            optionsAutoGovernorToggle.isOn = true;
        }
        optionsAutoGovernorToggle.onValueChanged.AddListener(delegate
        {
            if (optionsAutoGovernorToggle.isOn)
            {
                PlayerPrefs.SetInt("AutoGovernor", 1);
            }
            else
            {
                PlayerPrefs.SetInt("AutoGovernor", 0);
            }
        });

        // Hiding happens after all lookups, and the windows all start closed; the panels are
        // opened again by the display methods when needed.
        nodeDetailPanel.gameObject.SetActive(false);
        nodeDetailGovernor.gameObject.SetActive(false);
        unitDetailPanel.gameObject.SetActive(false);
        SelectedObjectPanel.gameObject.SetActive(false);
        centerWindow.gameObject.SetActive(false);
        officerGainedPopup.gameObject.SetActive(false);
        raiseTroopsWindow.gameObject.SetActive(false);
        cityActionMenu.gameObject.SetActive(false);
        battleReport.gameObject.SetActive(false);
        buildMenu.gameObject.SetActive(false);
        pauseMenu.gameObject.SetActive(false);
        optionsMenu.gameObject.SetActive(false);
        officerDetailMenu.gameObject.SetActive(false);
        saveLoadMenu.gameObject.SetActive(false);
        dialogBox.gameObject.SetActive(false);
        diplomacyWindow.gameObject.SetActive(false);
        proposalPopup.gameObject.SetActive(false);

        // Destroy is deferred to the end of the frame, so removing children while iterating the
        // list transform does not disturb the loop.
        foreach(Transform logItem in actionLogList)
        {
            GameObject.Destroy(logItem.gameObject);
        }

        actionLogButton.onClick.AddListener(delegate
        {
            HideActionLog();
            sfxHandler.PlaySound("click");
        });

        // The button hides itself before EndTurn runs so it cannot be pressed twice in one turn;
        // Update shows it again when the next player turn is initialized.
        endTurnButton.onClick.AddListener(delegate {
            endTurnButton.gameObject.SetActive(false);
            sfxHandler.PlaySound("endturn");
            EndTurn();
        });

        startupDone = true;
    }

    /// <summary>
    /// Guards the once-per-turn setup in Update: it is set to true after the first frame of a
    /// player turn, so that block does not repeat while it stays true.
    /// </summary>
    bool turnInitialized = false;

    void Update()
    {
        // Runs on the first frame where gameHandler reports the player's turn. For example, if
        // playerTurn turns true while this flag is false, the income and top bar refresh once and
        // the end-turn button reappears.
        if (gameHandler.playerTurn && !turnInitialized)
        {
            if (PlayerPrefs.GetInt("observer") == 1 || observerMode)
            {
                HumanPlayerDefeated();
            }
            else
            {
                UpdateIncome();
                UpdateTopBar();
            }

            endTurnButton.gameObject.SetActive(true);

            turnInitialized = true;
        }

        // Checks every frame, so as long as newOfficersList holds entries the popup is reopened
        // each time it is closed, until the list is emptied.
        if (newOfficersList.Count != 0 && !officerGainedPopup.gameObject.activeInHierarchy)
        {
            DisplayNewOfficerPopup();
        }

        // Escape opens or closes the pause menu based on whether it is currently active in the
        // hierarchy.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (pauseMenu.gameObject.activeInHierarchy)
            {
                pauseMenu.gameObject.SetActive(false);
            }
            else
            {
                pauseMenu.gameObject.SetActive(true);
            }
        }
    }
}
