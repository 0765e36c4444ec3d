/*
 * Drives the officer screens of a new Celestia game through Session's console commands, checking
 * both the printed UI text and the game state behind it. Every test builds its own Session with
 * LeaderGame, so each one starts from the same gold and the same officers. The helpers resolve
 * officers by name and open a details page by searching and clicking the first row of the list.
 * Seeking, recruiting, training, gifting, bribing, banishing, visiting, picking a governor and
 * listing a foreign faction's officers are all exercised, including refusals when gold falls one
 * short of a price. Random outcomes are pinned by reseeding UnityEngine.Random in a loop until the
 * wanted branch appears.
 */
using System.Linq;
using Xunit;

public class OfficerTests
{
    /// <summary>
    /// Row paths are built by appending a row index and a child name, so the trailing slash belongs
    /// to the prefix.
    /// </summary>
    private const string List = "Canvas/CenterWindow/OfficerSelect/OfficerList/";
    /// <summary>
    /// OpenDetails trims the trailing slash when it shows the page itself.
    /// </summary>
    private const string Details = "Canvas/CenterWindow/OfficerDetailMenu/";

    /// <summary>
    /// Celestia's faction is player 3, and the hire test expects a hired officer's factionId to be
    /// 3 as well.
    /// </summary>
    private static Player Celestia => Session.Game.players[3];

    private static Officer Named(string name) => Session.Game.officerHandler.GetOfficerByName(name);

    // the details page of an officer found through the search field
    private static string OpenDetails(Session session, string name)
    {
        // The search filters the list before row 0 is clicked, so a text that matches several
        // officers opens whichever of them is listed first.
        session.Do("click Canvas/LeftBar/Officers/OfficersViewButton", "type Canvas/CenterWindow/OfficerSelectButtons/OfficerSearch " + name,
            "click " + List + "0/Button");
        return session.Do("show " + Details.TrimEnd('/'));
    }

    [Fact]
    public void SeekingBringsANeutralFriendForFourHundredGold()
    {
        Session session = Session.LeaderGame();
        string popup = session.Do("click Canvas/LeftBar/Officers/OfficersSeekButton", "show Canvas/OfficerGainedPopup");

        // The officer found by seeking is expected at the end of Celestia's officer list.
        Officer found = Celestia.GetOfficers().Last();
        Assert.Contains(found.GetName(), new[] { "Spike", "Trixie" });
        Assert.DoesNotContain(found.GetName(), Session.Game.neutralOfficerNames);
        // #64DCB7 is the colour Celestia's own name shows on her details page, so the new officer
        // must print in the faction's colour.
        Assert.Contains("OfficerGainedPopup/Name: " + found.GetName() + " (#64DCB7)", popup);
        Assert.Contains("OfficerGainedPopup/FRIValue: " + found.GetFri(), popup);
        // 2600 is 400 below the starting gold of 3000 that the other prices in these tests also
        // imply.
        Assert.Equal(2600, Celestia.GetGold());
        session.Do("click Canvas/OfficerGainedPopup/ConfirmButton");
        Assert.False(session.Visible("Canvas/OfficerGainedPopup"));

        // 2600 - 2201 leaves 399, one short of the price, so the second seek must change neither
        // the gold nor the count of five (four starting officers plus the one found).
        Celestia.ModifyGold(-2201);
        session.Do("click Canvas/LeftBar/Officers/OfficersSeekButton");
        Assert.Equal(399, Celestia.GetGold());
        Assert.Equal(5, Celestia.GetOfficers().Count);
    }

    [Fact]
    public void RecruitingOffersFiveNeutralsAndHiresThePickedOne()
    {
        Session session = Session.LeaderGame();
        // a friend who is not an officer is passed over, as seeking does
        Named("Celestia").friends.Add("Nobody");
        string candidates = session.Do("click Canvas/LeftBar/Officers/OfficersRecruitButton", "show Canvas/CenterWindow/OfficerSelect");

        // Each candidate prints one "/Name: " line, so counting those lines counts the offered
        // officers.
        Assert.Equal(5, candidates.Split('\n').Count(line => line.Contains("/Name: ")));
        Assert.True(candidates.Contains("Name: Spike") || candidates.Contains("Name: Trixie"));
        // Gold is already down to 2000 (3000 - 1000) when the list opens, before any officer is
        // picked.
        Assert.Equal(2000, Celestia.GetGold());
        // Reads the name printed for row 2 so that the hire can be checked against it.
        string name = candidates.Split(List + "2/Name: ")[1].Split('\n')[0].Trim();
        string popup = session.Do("click " + List + "2/Button", "show Canvas/OfficerGainedPopup");
        Assert.Contains("Name: " + name, popup);
        Assert.Contains(Named(name), Celestia.GetOfficers());
        Assert.DoesNotContain(name, Session.Game.neutralOfficerNames);

        // 2000 - 1001 = 999, one below the 1000 charged above, so the recruit click must open no
        // window and take no gold.
        Celestia.ModifyGold(-1001);
        session.Do("click Canvas/OfficerGainedPopup/ConfirmButton", "click Canvas/LeftBar/Officers/OfficersRecruitButton");
        Assert.False(session.Visible("Canvas/CenterWindow"));
        Assert.Equal(999, Celestia.GetGold());
    }

    [Fact]
    public void TheOfficerListSortsSearchesAndCloses()
    {
        Session session = Session.LeaderGame();
        // Loyalty 20 should print in red (#D61E49), and a cooldown of 2 should show as the
        // unavailable text.
        Named("Flash Sentry").SetLoyalty(20);
        Named("Starlight Glimmer").ModifyCooldown(2);
        string list = session.Do("click Canvas/LeftBar/Officers/OfficersViewButton", "show Canvas/CenterWindow");
        Assert.Contains("LOYValue: 20 (#D61E49)", list);
        Assert.Contains("CooldownText: UNAVAILABLE FOR 2 TURNS", list);

        // Clicks a sort button and returns the listed names in order, cutting each name line after
        // "Name: " and before the colour suffix " (".
        string[] Order(string sort) => session.Do("click Canvas/CenterWindow/OfficerSelectButtons/" + sort, "show Canvas/CenterWindow/OfficerSelect")
            .Split('\n').Where(line => line.Contains("/Name: ")).Select(line => line.Split("Name: ")[1].Split(" (")[0]).ToArray();
        // Celestia comes first in all six orders, and only the other three officers change places.
        Assert.Equal(new[] { "Celestia", "Flash Sentry", "Starlight Glimmer", "Twilight Sparkle" }, Order("SortName"));
        Assert.Equal(new[] { "Celestia", "Twilight Sparkle", "Starlight Glimmer", "Flash Sentry" }, Order("SortFRI"));
        Assert.Equal(new[] { "Celestia", "Twilight Sparkle", "Starlight Glimmer", "Flash Sentry" }, Order("SortMAG"));
        Assert.Equal(new[] { "Celestia", "Flash Sentry", "Starlight Glimmer", "Twilight Sparkle" }, Order("SortPOW"));
        Assert.Equal(new[] { "Celestia", "Twilight Sparkle", "Starlight Glimmer", "Flash Sentry" }, Order("SortTotal"));
        Assert.Equal(new[] { "Celestia", "Twilight Sparkle", "Starlight Glimmer", "Flash Sentry" }, Order("SortLoyalty"));

        // LIGHT in capitals matches "Twilight" and "Starlight", so the search ignores case and
        // matches inside names, leaving exactly two rows.
        string found = session.Do("type Canvas/CenterWindow/OfficerSelectButtons/OfficerSearch LIGHT", "show Canvas/CenterWindow/OfficerSelect");
        Assert.Contains("Name: Twilight Sparkle", found);
        Assert.Contains("Name: Starlight Glimmer", found);
        Assert.Equal(2, found.Split('\n').Count(line => line.Contains("/Name: ")));
        session.Do("click Canvas/CenterWindow/CloseButton");
        Assert.False(session.Visible("Canvas/CenterWindow"));
    }

    [Fact]
    public void TrainingRaisesAStatWhoseTraitChangesTheTactics()
    {
        Session session = Session.LeaderGame();
        // Flash Sentry is row 3 of the training list, and his POW button is clicked throughout the
        // test.
        string train = List + "3/TrainButtons/TrainPow";
        Assert.Contains("3/Name: Flash Sentry", session.Do("click Canvas/LeftBar/Officers/OfficersTrainButton", "show " + List + "3"));

        session.Do("click " + train);
        // One training adds 100 POW XP and costs 300, taking gold from 3000 to 2700.
        Assert.Equal(100, Named("Flash Sentry").powXp);
        Assert.Equal(2700, Celestia.GetGold());
        // Four more clicks, five in all, must raise POW to 76 and grant the trait, both announced
        // in the action log.
        session.Do("click " + train, "click " + train, "click " + train, "click " + train);

        Assert.Contains("3/POWValue: 76", session.Do("show " + List + "3"));
        string log = session.Do("show Canvas/ActionLog");
        Assert.Contains("Flash Sentry has raised their POW to 76!", log);
        Assert.Contains("Flash Sentry has gained the Adept Commander trait!", log);
        Named("Flash Sentry").ResetTactics();
        // After the tactics are reset, the new trait is expected to have brought Charge into them.
        Assert.Contains("Charge", Named("Flash Sentry").GetTactics());

        // Sets gold to exactly 299 (all of it removed, then 299 added), one below the 300 price,
        // so the next click must spend nothing.
        Celestia.ModifyGold(-Celestia.GetGold() + 299);
        session.Do("click " + train);
        Assert.Equal(299, Celestia.GetGold());
    }

    [Fact]
    public void TheDetailsPageOffersBanishGiftOrBribeByWhoseOfficerItIs()
    {
        Session session = Session.LeaderGame();
        // The faction leader's own page offers no banish, gift or visit button.
        string leader = OpenDetails(session, "Celestia");
        Assert.Contains("Name: Celestia (#64DCB7)", leader);
        Assert.Contains("Stats/MAGValue: 98", leader);
        Assert.Contains("Traits/0: Adept Commander", leader);
        Assert.DoesNotContain("BanishButton", leader);
        Assert.DoesNotContain("GiftButton", leader);
        Assert.DoesNotContain("VisitButton", leader);

        // Friend row 0 on Celestia's page opens Luna's page, shown in Luna's own colour.
        Assert.Contains("Name: Luna (#656CB9)", session.Do("click " + Details + "Friends/0/Button", "show " + Details + "Name"));

        string own = OpenDetails(session, "Twilight");
        Assert.Contains("GiftButton/Label: Gift (250g)", own);
        // The gift leaves Twilight at loyalty 85 and gold at 3000 - 250 = 2750.
        Assert.Contains("Stats/LOYValue: 85", session.Do("click " + Details + "GiftButton", "show " + Details + "Stats"));
        Assert.Equal(2750, Celestia.GetGold());
        // Twilight is made governor of node 3 so that banishing her can be checked to clear the
        // governorship.
        Session.Game.GetNodeDict()[3].GetComponent<Node>().SetGovernor(Named("Twilight Sparkle"));
        // Banishing sends her to faction 999, removes the gift button, leaves node 3 without a
        // governor and raises gold from 2750 to 2850.
        session.Do("click " + Details + "BanishButton");
        Assert.DoesNotContain(Named("Twilight Sparkle"), Celestia.GetOfficers());
        Assert.Equal(999, Named("Twilight Sparkle").factionId);
        Assert.False(session.Visible(Details + "GiftButton"));
        Assert.Null(Session.Game.GetNodeDict()[3].GetComponent<Node>().GetGovernor());
        Assert.Equal(2850, Celestia.GetGold());

        OpenDetails(session, "Flash");
        string foreign = OpenDetails(session, "Shining");
        // An officer of another faction gets a 700g bribe in place of the gift and no banish
        // button.
        Assert.Contains("GiftButton/Label: Bribe (700g)", foreign);
        Assert.DoesNotContain("BanishButton", foreign);
        session.Do("click " + Details + "GiftButton");
        // The bribe leaves Shining Armor at loyalty 77 and gold at 2850 - 700 = 2150.
        Assert.Equal(77, Named("Shining Armor").GetLoyalty());
        Assert.Equal(2150, Celestia.GetGold());
        // Rarity is moved into faction 0 at loyalty 50, and the bribe on her must then leave her
        // loyalty at 40.
        Session.Game.players[0].AddOfficer(Named("Rarity"));
        Named("Rarity").SetLoyalty(50);
        OpenDetails(session, "Rarity");
        session.Do("click " + Details + "GiftButton");
        Assert.Equal(40, Named("Rarity").GetLoyalty());
    }

    [Fact]
    public void VisitsTellAStoryThreeTimesATurnAndNeutralsMayJoin()
    {
        Session session = Session.LeaderGame();
        OpenDetails(session, "Trixie");
        string story = session.Do("click " + Details + "VisitButton", "show " + Details + "DialogBox");
        Assert.Contains("DialogList/0: ", story);
        if (story.Contains("LeftButton/Label: "))
        {
            string told = session.Do("click " + Details + "DialogBox/LeftButton", "show " + Details + "DialogBox");
            Assert.Contains("Friendship deepened between <#64DCB7>Celestia</color> and <#FFFFFF>Trixie</color>!", told);
        }

        OpenDetails(session, "Applejack");
        // Once visited, Trixie's page loses the visit button for the rest of the turn.
        Assert.DoesNotContain("VisitButton", OpenDetails(session, "Trixie"));
        // Applejack and Fluttershy take the second and third visits of the turn.
        foreach (string name in new[] { "Applejack", "Fluttershy" })
        {
            OpenDetails(session, name);
            Assert.True(session.Visible(Details + "VisitButton"));
            session.Do("click " + Details + "VisitButton");
        }
        OpenDetails(session, "Rarity");
        // With three visits used, Rarity, who has not been visited yet, gets no button.
        Assert.False(session.Visible(Details + "VisitButton"));

        // the friendship story that goes to the park ends with the park's farewell alone
        bool walked = false;
        // Each try clears the turn's visits and reseeds Random until Fluttershy's story offers the
        // Park choice; 200 seeds bound the search, and the assert after the loop fails if none
        // does.
        for (int seed = 0; seed < 200 && !walked; seed++)
        {
            Session.Game.uiHandler.ResetOfficerVisits();
            UnityEngine.Random.InitState(seed);
            OpenDetails(session, "Fluttershy");
            if (session.Do("click " + Details + "VisitButton", "show " + Details + "DialogBox").Contains("LeftButton/Label: Park"))
            {
                string walk = session.Do("click " + Details + "DialogBox/LeftButton", "show " + Details + "DialogBox");
                Assert.Contains("That was great!", walk);
                // The park branch must print its own farewell and none of the text about books.
                Assert.DoesNotContain("interesting books", walk);
                walked = true;
            }
        }
        Assert.True(walked);

        // a neutral may ask to join at the end of a story: the stories are drawn at random; a friend who
        // is not an officer makes a friend's story a generic one
        Named("Fluttershy").friends.Add("Nobody");
        bool hired = false;
        // The same reseeding loop searches for a story that ends with the Hire choice.
        for (int seed = 0; seed < 200 && !hired; seed++)
        {
            Session.Game.uiHandler.ResetOfficerVisits();
            UnityEngine.Random.InitState(seed);
            OpenDetails(session, "Fluttershy");
            session.Do("click " + Details + "VisitButton", "click " + Details + "DialogBox/LeftButton");
            if (session.Do("show " + Details + "DialogBox").Contains("LeftButton/Label: Hire"))
            {
                session.Do("click " + Details + "DialogBox/LeftButton");
                Assert.Contains(Named("Fluttershy"), Celestia.GetOfficers());
                // The hired neutral joins faction 3 and leaves the neutral pool.
                Assert.Equal(3, Named("Fluttershy").factionId);
                Assert.DoesNotContain("Fluttershy", Session.Game.neutralOfficerNames);
                hired = true;
            }
        }
        Assert.True(hired);

        session.Do("click Canvas/CenterWindow/CloseButton", "click Canvas/CenterWindow/CloseButton");
        // Ending the turn restores the visits, so Rarity's button must come back.
        session.EndTurn();
        OpenDetails(session, "Rarity");
        Assert.True(session.Visible(Details + "VisitButton"));
    }

    [Fact]
    public void AGovernorIsPickedFromOfficersWhoGovernNowhere()
    {
        Session session = Session.LeaderGame();
        // Flash Sentry already governs node 20 for Celestia, so he must be left out of the
        // candidates for node 3.
        Session.Game.GetNodeDict()[20].GetComponent<Node>().SetOwner(Celestia);
        Session.Game.GetNodeDict()[20].GetComponent<Node>().SetGovernor(Named("Flash Sentry"));
        // An officer on cooldown is still listed, with the remaining turns shown.
        Named("Starlight Glimmer").ModifyCooldown(1);
        string list = session.Do("click Node3/City", "click Canvas/SelectedObjectPanel/CityDetails/ButtonSetGovernor", "show Canvas/CenterWindow/OfficerSelect");

        Assert.DoesNotContain("Flash Sentry", list);
        Assert.Contains("Name: Celestia", list);
        Assert.Contains("CooldownText: UNAVAILABLE FOR 1 TURNS", list);
        // Twilight's position among the name lines is used as the row index in her list path.
        int twilight = list.Split('\n').Where(line => line.Contains("/Name: ")).ToList().FindIndex(line => line.Contains("Twilight Sparkle"));
        string panel = session.Do("click " + List + twilight + "/Button", "show Canvas/SelectedObjectPanel");
        Assert.Contains("OfficerTitle: Governor: Twilight Sparkle", panel);
        // After the pick, Celestia must not be flagged as a governor and node 3 must hold
        // Twilight.
        Assert.False(Named("Celestia").isGovernor);
        Assert.Same(Named("Twilight Sparkle"), Session.Game.GetNodeDict()[3].GetComponent<Node>().GetGovernor());
    }

    [Fact]
    public void AForeignFactionsOfficersAreListedAndOpened()
    {
        Session session = Session.LeaderGame();
        // Raising at node 7 lists Gramps with an Interact button, printed in a colour other than
        // Celestia's.
        string list = session.Do("click Node7/City", "click Canvas/LeftBar/City/RaiseButton", "show Canvas/CenterWindow/OfficerSelect");
        Assert.Contains("Name: Gramps", list);
        Assert.Contains("Button/Label: Interact", list);
        // The row is addressed by its object name OfficerListing(Clone) rather than by an index.
        Assert.Contains("Name: Gramps (#FF7D33)", session.Do("click " + List + "OfficerListing(Clone)/Button", "show " + Details + "Name"));
    }
}
