/*
 * Checks the diplomacy rules directly on DiplomacyHandler, without the window: how relation
 * changes spread, what one turn does to ceasefires and relations, and how the AI answers each kind
 * of proposal. Answered sets Chrysalis's opinion of Luna, makes the proposal and processes
 * proposals until one is handled. The tests then assert the thresholds that turn each answer from
 * a refusal into an acceptance. Going by the results asserted here, kinds 1 and 2 are 12- and
 * 24-turn ceasefires, 3 an alliance, 4 integration, 5 cancelling an alliance, 6 and 7 gifts of
 * gold and an officer, and 8 and 9 demands for them.
 */
using Xunit;

public class DiplomacyRuleTests
{
    private static DiplomacyHandler Diplomacy => Session.Game.diplomacyHandler;

    private static Player Faction(int id) => Session.Game.players[id];

    // Luna (4) proposes to Chrysalis (5), who answers as the AI does at the end of the turn
    private static void Answered(int kind, int lunaSeenByChrysalis, int officerId = -1)
    {
        // The opinion is written straight into the table, so each call sets its threshold without
        // any relation spreading.
        Diplomacy.relationDict[5][4] = lunaSeenByChrysalis;
        Diplomacy.MakeProposal(4, 5, kind, officerId);
        // ProcessProposal is called until it returns true; the empty body just repeats the call.
        while (!Diplomacy.ProcessProposal())
        {
        }
    }

    [Fact]
    public void ARelationChangeSpreadsToAlliesAndFriends()
    {
        Session.LeaderGame();
        // A ceasefire length of 999 reads back as "Ally" in the turn test below, so this makes
        // faction 6 an ally of 3.
        Session.Ceasefire(3, 6, 999);
        Diplomacy.relationDict[7][3] = 20;
        Diplomacy.relationDict[8][3] = -20;

        // After Luna's opinion of Celestia rises by 50, ally 6 stands at 30, 7 moves from 20 to
        // 25, 8 moves from -20 to -25, and 9 stays at 0.
        Diplomacy.ModifyRelation(4, 3, 50);

        Assert.Equal(50, Diplomacy.GetRelation(4, 3));
        Assert.Equal(30, Diplomacy.GetRelation(6, 3));
        Assert.Equal(25, Diplomacy.GetRelation(7, 3));
        Assert.Equal(-25, Diplomacy.GetRelation(8, 3));
        Assert.Equal(0, Diplomacy.GetRelation(9, 3));
    }

    [Fact]
    public void CeasefiresCountDownAndRelationsDrift()
    {
        Session.LeaderGame();
        Session.Ceasefire(3, 4, 12);
        Session.Ceasefire(3, 5, 1);
        Session.Ceasefire(3, 6, 999);
        Diplomacy.relationDict[3][7] = 10;
        Diplomacy.relationDict[3][8] = -10;
        Faction(9).GetFactionLeader().traits.Add("Honest");

        // One turn takes 12 down to 11 and ends the one-turn ceasefire in war, while 999 stays an
        // alliance. The relations with 4, 7 and 8 move to 5, 9 and -8, and the relation with 9,
        // whose leader has the Honest trait, becomes 2.
        Diplomacy.DiploTurnChanged();

        Assert.Equal("Ceasefire 11", Diplomacy.GetDiploStatus(3, 4));
        Assert.Equal("War", Diplomacy.GetDiploStatus(5, 3));
        Assert.Equal("Ally", Diplomacy.GetDiploStatus(3, 6));
        Assert.Equal(5, Diplomacy.GetRelation(3, 4));
        Assert.Equal(0, Diplomacy.GetRelation(3, 5));
        Assert.Equal(9, Diplomacy.GetRelation(3, 7));
        Assert.Equal(-8, Diplomacy.GetRelation(3, 8));
        Assert.Equal(2, Diplomacy.GetRelation(3, 9));
        Assert.Equal(0, Diplomacy.GetRelation(3, 10));
    }

    [Fact]
    public void TheAiSignsCeasefiresAndAlliancesByItsRelation()
    {
        Session.LeaderGame();
        // A 12-turn ceasefire is accepted from an opinion of -20 and up. A 24-turn one needs more
        // than 50 and an alliance more than 150; below these, the earlier ceasefire length stays.
        Answered(1, -21);
        Assert.Equal(0, Diplomacy.GetCeasefireInt(4, 5));
        Answered(1, -20);
        Assert.Equal(12, Diplomacy.GetCeasefireInt(5, 4));
        Answered(2, 50);
        Assert.Equal(12, Diplomacy.GetCeasefireInt(4, 5));
        Answered(2, 51);
        Assert.Equal(24, Diplomacy.GetCeasefireInt(4, 5));
        Answered(3, 150);
        Assert.Equal(24, Diplomacy.GetCeasefireInt(4, 5));
        Answered(3, 151);
        Assert.Equal("Ally", Diplomacy.GetDiploStatus(5, 4));
        // Cancelling the alliance leaves a 10-turn ceasefire.
        Answered(5, 0);
        Assert.Equal(10, Diplomacy.GetCeasefireInt(4, 5));
    }

    [Fact]
    public void TheAiTakesGiftsAndWeighsDemands()
    {
        Session.LeaderGame();
        int gold = Faction(5).GetGold();
        // A gold gift adds 1000 to Chrysalis's treasury and lifts her opinion of Luna to 25.
        Answered(6, 0);
        Assert.Equal(gold + 1000, Faction(5).GetGold());
        Assert.Equal(25, Diplomacy.GetRelation(5, 4));

        Officer armor = Session.Game.officerHandler.GetOfficerByName("Shining Armor");
        Faction(4).AddOfficer(armor);
        Answered(7, 0, armor.GetOfficerId());
        Assert.Contains(armor, Faction(5).GetOfficers());

        gold = Faction(5).GetGold();
        // A demand refused at opinion 0 costs nothing, but Luna's opinion of Chrysalis falls to
        // -25; at 51, the 1000 gold is paid and that opinion becomes 10.
        Answered(8, 0);
        Assert.Equal(gold, Faction(5).GetGold());
        Assert.Equal(-25, Diplomacy.GetRelation(4, 5));
        Diplomacy.relationDict[4][5] = 0;
        Answered(8, 51);
        Assert.Equal(gold - 1000, Faction(5).GetGold());
        Assert.Equal(10, Diplomacy.GetRelation(4, 5));

        // The officer demand is refused until node 20 is handed to Luna, and then Shining Armor
        // moves back to her.
        Answered(9, 0, armor.GetOfficerId());
        Assert.Contains(armor, Faction(5).GetOfficers());
        Session.Game.GetNodeDict()[20].GetComponent<Node>().SetOwner(Faction(4));
        Answered(9, 0, armor.GetOfficerId());
        Assert.Contains(armor, Faction(4).GetOfficers());
        Assert.DoesNotContain(armor, Faction(5).GetOfficers());

        // a faction raised by a revolt before the answer leaves the officer named in the proposal
        Diplomacy.MakeProposal(4, 5, 7, armor.GetOfficerId());
        // The faction is added between the proposal and its answer.
        Diplomacy.AddPlayer(13);
        while (!Diplomacy.ProcessProposal())
        {
        }
        Assert.Contains(armor, Faction(5).GetOfficers());
    }

    [Fact]
    public void AnAiIntegratedByAFriendHandsOverItsLandAndOfficers()
    {
        Session.LeaderGame();
        // Integration needs an opinion above 100. Afterwards, Chrysalis's home node 5, her
        // officers and Chrysalis herself pass to Luna, and faction 5 is marked defeated.
        Answered(4, 100);
        Assert.False(Faction(5).defeated);
        Answered(4, 101);

        Assert.Same(Faction(4), Session.Game.GetNodeDict()[5].GetComponent<Node>().GetOwner());
        Assert.True(Faction(5).defeated);
        Assert.Empty(Faction(5).GetOfficers());
        Assert.Equal(4, Session.Game.officerHandler.GetOfficerByName("Chrysalis").factionId);
    }
}
