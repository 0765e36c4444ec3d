/*
 * Drives the diplomacy window and the proposal popup the way the human player of faction 3 does,
 * checking the text shown alongside the handler's state. The first group of tests opens the
 * window, reads the faction list and the offers, and sends proposals, gifts and demands that the
 * AI answers once the turn ends. Proposed works the other way: it plays turns until a chosen AI
 * faction's proposal reaches the player's popup, so the later tests can accept or refuse it and
 * check gold, officers, treaties and the log. Every test starts a fresh leader game, and the
 * helpers read Session.Game each time.
 */
using System.Linq;
using Xunit;

public class DiplomacyTests
{
    private const string Window = "Canvas/DiplomacyWindow/";
    private const string Popup = "Canvas/ProposalPopup/";

    private static DiplomacyHandler Diplomacy => Session.Game.diplomacyHandler;

    private static Player Faction(int id) => Session.Game.players[id];

    private static Officer Named(string name) => Session.Game.officerHandler.GetOfficerByName(name);

    /// <summary>
    /// The trailing underscore keeps this helper's name apart from the Window constant. It opens
    /// the diplomacy window and selects the given faction's row.
    /// </summary>
    private static Session Window_(int faction)
    {
        Session session = Session.LeaderGame();
        session.Do("click Canvas/LeftBar/Diplomacy/ViewDiploButton", "click " + Window + "Factions/" + faction + "/Button");
        return session;
    }

    [Fact]
    public void TheWindowListsFactionsAndTheirRelations()
    {
        Session session = Session.LeaderGame();
        Diplomacy.ModifyRelation(4, 3, 30);
        Session.Ceasefire(3, 6, 5);
        Faction(11).defeated = true;
        string own = session.Do("click Canvas/LeftBar/Diplomacy/ViewDiploButton", "show Canvas/DiplomacyWindow");

        Assert.Contains("FactionHeader: Celestia", own);
        // Thirteen factions are started; with faction 11 defeated, twelve rows are counted,
        // excluding the button lines.
        Assert.Equal(12, own.Split('\n').Count(line => line.Contains("/Factions/") && !line.Contains("/Button")));
        Assert.DoesNotContain("Hisan", own);
        // The relation rows skip the faction being viewed, so from Celestia's side (faction 3),
        // row 3 is Luna (faction 4) and row 5 is faction 6. From Luna's side, row 3 is Celestia.
        Assert.Contains("Relations/3/FactionLeaderName: Luna", own);
        Assert.Contains("Relations/3/OurOpinion: 30", own);
        Assert.Contains("Relations/5/CeasefireValue: Ceasefire 5", own);
        // No offers are shown while viewing one's own faction.
        Assert.DoesNotContain("Offers/", own);

        string luna = session.Do("click " + Window + "Factions/4/Button", "show Canvas/DiplomacyWindow");
        Assert.Contains("FactionHeader: Luna", luna);
        Assert.Contains("Relations/3/FactionLeaderName: Celestia", luna);
        // Luna's opinion of Celestia, set to 30 above, appears as their opinion when Luna is
        // viewed. At 30, only the 12-turn ceasefire is offered.
        Assert.Contains("Relations/3/TheirOpinion: 30", luna);
        Assert.Contains("Offers/Ceasefire12Turns", luna);
        Assert.DoesNotContain("Offers/Ceasefire24Turns", luna);
        Assert.DoesNotContain("Offers/AllyButtons", luna);
    }

    [Fact]
    public void OffersFollowTheRelationOfTheFactionViewed()
    {
        Session session = Session.LeaderGame();
        // At an opinion of 200, the 24-turn and permanent offers appear. For ally 5, the permanent
        // slot becomes "Cancel" and the integration button shows its price of 1000, while for
        // non-ally 4 the slot reads "Alliance".
        Diplomacy.ModifyRelation(3, 4, 200);
        Session.Ceasefire(3, 5, 999);
        string friendly = session.Do("click Canvas/LeftBar/Diplomacy/ViewDiploButton", "click " + Window + "Factions/4/Button", "show " + Window + "Offers");
        Assert.Contains("Ceasefire24Turns", friendly);
        Assert.Contains("CeasefirePerm", friendly);
        string ally = session.Do("click " + Window + "Factions/5/Button", "show " + Window + "Offers");
        Assert.Contains("AllyButtons/IntegrateButton/Label: Integrate1000", ally);
        Assert.Contains("CeasefirePerm/Label: Cancel", ally);
        Assert.DoesNotContain("Ceasefire24Turns", ally);
        Assert.Contains("CeasefirePerm/Label: Alliance", session.Do("click " + Window + "Factions/4/Button", "show " + Window + "Offers"));

        string hostile = session.Do("click " + Window + "Factions/6/Button", "show " + Window + "Offers");
        Assert.Contains("Ceasefire12Turns", hostile);
        Assert.DoesNotContain("Ceasefire24Turns", hostile);
        Assert.DoesNotContain("CeasefirePerm", hostile);
        Assert.True(session.Visible(Window + "Offers/CeasefireHeader"));
        // The offers follow Celestia's own opinion of the faction viewed. At -40, no ceasefire is
        // offered, and the headers of empty sections are hidden.
        Diplomacy.relationDict[3][7] = -40;
        Assert.DoesNotContain("Ceasefire12Turns", session.Do("click " + Window + "Factions/7/Button", "show " + Window + "Offers"));
        Assert.False(session.Visible(Window + "Offers/CeasefireHeader"));
        Assert.False(session.Visible(Window + "Offers/AllyButtons/IntegrateHeader"));
    }

    [Fact]
    public void AProposalClosesTheOffersAndTheAiAnswersAtTheEndOfTheTurn()
    {
        Session session = Window_(4);
        session.Do("click " + Window + "Offers/Ceasefire12Turns");
        // Proposing the 12-turn ceasefire takes 3000 gold down to 2500.
        Assert.Equal(2500, Faction(3).GetGold());
        // Once a proposal is sent, the offers stay closed, and reselecting a faction does not
        // reopen them.
        Assert.DoesNotContain("Offers/", session.Do("show Canvas/DiplomacyWindow"));

        session.Do("click " + Window + "Factions/5/Button", "click " + Window + "Offers/GiftOfficer");
        Assert.Contains("Button/Label: Gift", session.Do("show Canvas/CenterWindow/OfficerSelect"));
        // Officer list entry 2 is the officer gifted; the assertions after the turn expect Flash
        // Sentry to have left faction 3.
        session.Do("click Canvas/CenterWindow/OfficerSelect/OfficerList/2/Button");
        Assert.DoesNotContain("Offers/", session.Do("click " + Window + "Factions/5/Button", "show Canvas/DiplomacyWindow"));
        session.Do("click " + Window + "Factions/0/Button", "click " + Window + "Offers/DemandOfficer");
        Assert.Contains("Button/Label: Demand", session.Do("show Canvas/CenterWindow/OfficerSelect"));

        session.EndTurn();

        Assert.Contains("Celestia has signed a 12 turn ceasefire with Luna!", session.Do("show Canvas/ActionLog"));
        Assert.StartsWith("Ceasefire", Diplomacy.GetDiploStatus(3, 4));
        Assert.DoesNotContain(Named("Flash Sentry"), Faction(3).GetOfficers());
        Assert.NotEqual(3, Named("Flash Sentry").factionId);
    }

    [Fact]
    public void GiftsAndDemandsOfGoldAreSent()
    {
        Session session = Window_(4);
        session.Do("click " + Window + "Offers/GiftButton");
        Assert.Equal(2000, Faction(3).GetGold());
        session.Do("click " + Window + "Factions/6/Button", "click " + Window + "Offers/DemandGold");

        session.EndTurn();

        Assert.True(Diplomacy.GetRelation(4, 3) > 0);
        Assert.True(Diplomacy.GetRelation(6, 3) < 0);
        // The 1000-gold gift leaves 2000. The turn then adds the owned nodes' income and subtracts
        // 60 in salaries, matching the 3 × 20 charged in the officer rule tests, and nothing
        // arrives from the demand to faction 6.
        Assert.Equal(2000 + Session.Game.players[3].ownedNodes.Sum(node => node.GetNodeIncome()) - 60, Faction(3).GetGold());
    }

    // the AI faction's proposal, as its turn makes them, shown once the turn reaches it; its own
    // AI may replace it with another proposal that turn, which is refused and the offer made again
    private static string Proposed(Session session, int proposer, int kind, string message, string officer = null)
    {
        // The proposer's AI may make a different proposal that turn. When the popup does not show
        // the wanted message, it is answered and the whole cycle is repeated, up to 10 times.
        for (int attempt = 0; attempt < 10; attempt++)
        {
            // Play runs on until control returns to the player, so that the proposal is queued
            // just before the end of the player's own turn.
            session.PlayOut();
            Diplomacy.MakeProposal(proposer, 3, kind, officer == null ? -1 : Named(officer).GetOfficerId());
            session.Do("click Canvas/EndTurnButton");
            // Play stops at the popup header that names the proposer's leader as sender.
            session.PlayOut(stop: screen => screen.Contains(">" + Faction(proposer).GetFactionLeader().GetName() + "</color> has sent us"));
            string popup = session.Do("show Canvas/ProposalPopup");
            if (popup.Contains(message))
            {
                return popup;
            }
            // A popup without a refuse button, such as the notice that an alliance was cancelled,
            // can only be accepted.
            session.Do(popup.Contains("RefuseButton") ? "click " + Popup + "RefuseButton" : "click " + Popup + "AcceptButton");
        }
        Assert.Fail("no proposal: " + message);
        return null;
    }

    [Fact]
    public void AcceptedCeasefiresAndAlliancesAreSigned()
    {
        Session session = Session.LeaderGame();
        string popup = Proposed(session, 4, 1, "12-turn ceasefire");
        Assert.Contains("Header: <#656CB9>Luna</color> has sent us a proposal:", popup);
        Assert.Contains("Message: We would like to sign a 12-turn ceasefire with you", popup);
        session.Do("click " + Popup + "AcceptButton");
        Assert.Equal(12, Diplomacy.GetCeasefireInt(3, 4));
        Assert.Contains("Luna has signed a 12 turn ceasefire with Celestia!", session.Do("show Canvas/ActionLog"));

        Proposed(session, 5, 2, "24-turn ceasefire");
        session.Do("click " + Popup + "AcceptButton");
        Assert.Equal(24, Diplomacy.GetCeasefireInt(5, 3));
        Proposed(session, 6, 3, "permanent alliance");
        session.Do("click " + Popup + "AcceptButton");
        Assert.Equal("Ally", Diplomacy.GetDiploStatus(3, 6));
        Proposed(session, 6, 5, "cancelled our alliance");
        // Cancelling an alliance comes as a notice with no refuse button; accepting it leaves a
        // 10-turn ceasefire.
        Assert.DoesNotContain("RefuseButton", session.Do("show Canvas/ProposalPopup"));
        session.Do("click " + Popup + "AcceptButton");
        Assert.Equal(10, Diplomacy.GetCeasefireInt(3, 6));
        Proposed(session, 7, 1, "12-turn ceasefire");
        session.Do("click " + Popup + "RefuseButton");
        // A refused ceasefire leaves the two factions with no ceasefire.
        Assert.Equal(0, Diplomacy.GetCeasefireInt(3, 7));
        session.EndTurn();
    }

    [Fact]
    public void AcceptedGiftsAndDemandsMoveGoldAndOfficers()
    {
        Session session = Session.LeaderGame();
        Proposed(session, 4, 6, "gift of 1000 gold");
        int gold = Faction(3).GetGold();
        session.Do("click " + Popup + "AcceptButton");
        Assert.Equal(gold + 1000, Faction(3).GetGold());
        // Accepting 1000 gold also lifts Celestia's opinion of Luna to 25.
        Assert.Equal(25, Diplomacy.GetRelation(3, 4));

        Proposed(session, 0, 7, "service of <#EBAFD1>Shining Armor</color>", "Shining Armor");
        session.Do("click " + Popup + "AcceptButton");
        Assert.Contains(Named("Shining Armor"), Faction(3).GetOfficers());
        // A gained officer opens a popup that must be confirmed before the next proposal is played
        // out.
        Assert.True(session.Visible("Canvas/OfficerGainedPopup"));
        session.Do("click Canvas/OfficerGainedPopup/ConfirmButton");

        Proposed(session, 9, 8, "send us 1000 gold");
        gold = Faction(3).GetGold();
        int adagio = Faction(9).GetGold();
        session.Do("click " + Popup + "AcceptButton");
        Assert.Equal(gold - 1000, Faction(3).GetGold());
        // Accepting the gold demand moves exactly 1000 from faction 3 to faction 9.
        Assert.Equal(adagio + 1000, Faction(9).GetGold());

        Proposed(session, 8, 9, "send us <#64DCB7>Starlight Glimmer</color>", "Starlight Glimmer");
        session.Do("click " + Popup + "AcceptButton");
        Assert.Contains(Named("Starlight Glimmer"), Faction(8).GetOfficers());
        Assert.DoesNotContain(Named("Starlight Glimmer"), Faction(3).GetOfficers());
        session.EndTurn();
    }

    [Fact]
    public void AcceptingIntegrationHandsOverThePlayersLandAndTheTurnGoesOn()
    {
        Session session = Session.LeaderGame();
        Proposed(session, 4, 4, "integrate you into our faction");
        session.Do("click " + Popup + "AcceptButton");

        Assert.Same(Faction(4), Session.Game.GetNodeDict()[3].GetComponent<Node>().GetOwner());
        Assert.Contains(Named("Twilight Sparkle"), Faction(4).GetOfficers());
        Assert.True(Faction(3).defeated);
        // Once the human faction is defeated, play goes on, and the top bar shows "Observer" as
        // the leader.
        session.PlayOut();
        Assert.Contains("FactionLeaderName: Observer", session.Do("show Canvas/TopBar"));
    }
}
