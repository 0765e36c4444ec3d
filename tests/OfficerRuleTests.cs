/*
 * Checks the officer rules through Officer and Player directly: experience, stat growth, traits
 * and tactics, loyalty bounds, and salaries. Each test starts a fresh leader game and looks
 * officers up by name. Experience beyond a stat's cap raises the stat, carries the rest over and
 * recomputes the cap. Stat thresholds add traits, which in turn decide the tactics. Unpaid
 * salaries lower loyalty until an officer deserts.
 */
using System.Linq;
using Xunit;

public class OfficerRuleTests
{
    private static Officer Named(string name) => Session.Game.officerHandler.GetOfficerByName(name);

    [Fact]
    public void ExperiencePastTheCapRaisesTheStatAndCarriesOver()
    {
        Session.LeaderGame();
        Officer flash = Named("Flash Sentry");
        // The cap is 30 + 5 × the stat, so Flash Sentry's magic of 20 gives 130.
        Assert.Equal(30 + 5 * 20, flash.magXpCap);

        // 129 is one short of the cap, so magic stays at 20. The stat name is matched in either
        // case.
        flash.AddXp("MAG", 129);
        Assert.Equal(20, flash.GetMag());
        // Adding 141 brings the total to 270, which reaches 130 and raises magic to 21 with 140
        // left over. That passes the new cap of 135, raises magic to 22 and leaves 5, against a
        // cap of 30 + 5 × 22 = 140.
        flash.AddXp("mag", 1 + 140);
        Assert.Equal(22, flash.GetMag());
        Assert.Equal(5, flash.magXp);
        Assert.Equal(30 + 5 * 22, flash.magXpCap);

        Officer sunset = Named("Sunset Shimmer");
        // Adding 10 gives 11, so Sunset Shimmer starts with 1 friendship experience.
        sunset.AddXp("fri", 10);
        Assert.Equal(11, sunset.friXp);
        sunset.AddXp("fri", sunset.friXpCap - 12);
        Assert.Equal(71, sunset.GetFri());
        Assert.Equal(0, sunset.friXp);
    }

    [Fact]
    public void StatThresholdsGrantTraitsAndTheTraitsGrantTactics()
    {
        Session.LeaderGame();
        Officer armor = Named("Shining Armor");
        Assert.DoesNotContain("Adept Commander", armor.GetTraits());
        Assert.Contains("Adept Mage", Named("Twilight Sparkle").GetTraits());
        Assert.DoesNotContain("Expert Mage", Named("Twilight Sparkle").GetTraits());

        // Gaining a power level adds "Adept Commander". At power 94, the next level replaces it
        // with "Expert Commander", and friendship at 94 adds the trait spelled "Examplary Leader".
        armor.AddXp("pow", armor.powXpCap);
        Assert.Contains("Adept Commander", armor.GetTraits());
        armor.power = 94;
        armor.AddXp("pow", armor.powXpCap);
        Assert.Contains("Expert Commander", armor.GetTraits());
        Assert.DoesNotContain("Adept Commander", armor.GetTraits());
        armor.friendship = 94;
        armor.AddXp("fri", armor.friXpCap);
        Assert.Contains("Examplary Leader", armor.GetTraits());

        armor.ResetTactics();
        // After a reset, Charge, Bombard and Pincer appear in that order, and Aggressive and
        // Defensive always come last.
        Assert.Equal(new[] { "Charge", "Bombard", "Pincer" }, armor.GetTactics().Where(t => t == "Charge" || t == "Bombard" || t == "Pincer"));
        Assert.Equal(new[] { "Aggressive", "Defensive" }, armor.GetTactics().Skip(armor.GetTactics().Count - 2));
        Named("Starlight Glimmer").ResetTactics();
        Assert.Contains("Master Spark", Named("Starlight Glimmer").GetTactics());
        Named("Rarity").ResetTactics();
        Assert.Contains("Pillage", Named("Rarity").GetTactics());
        // Removing "Pillage" from Rarity leaves it in her tactics, while removing "New Uniforms"
        // takes that one out.
        Named("Rarity").RemoveTactic("Pillage");
        Named("Rarity").RemoveTactic("New Uniforms");
        Assert.Contains("Pillage", Named("Rarity").GetTactics());
        Assert.DoesNotContain("New Uniforms", Named("Rarity").GetTactics());
    }

    [Fact]
    public void LoyaltyStaysWithinBoundsAndLeadersStayLoyal()
    {
        Session.LeaderGame();
        Officer twilight = Named("Twilight Sparkle");
        // Loyalty is held between 0 and 100. A faction leader stays at 100 whatever the change,
        // and Shining Armor ends at 74 after a change of -10.
        twilight.ModifyLoyalty(500);
        Assert.Equal(100, twilight.GetLoyalty());
        twilight.ModifyLoyalty(-500);
        Assert.Equal(0, twilight.GetLoyalty());
        Officer celestia = Named("Celestia");
        celestia.ModifyLoyalty(-50);
        Assert.Equal(100, celestia.GetLoyalty());
        Officer loyal = Named("Shining Armor");
        loyal.ModifyLoyalty(-10);
        Assert.Equal(74, loyal.GetLoyalty());
    }

    [Fact]
    public void UnpaidOfficersLoseLoyaltyAndDesert()
    {
        Session session = Session.LeaderGame();
        Player celestia = Session.Game.players[3];
        // Paying 3 officers 20 each takes 60 from the 3000 starting gold, and Twilight Sparkle's
        // loyalty is then 81.
        celestia.PayOfficerSalaries();
        Assert.Equal(3000 - 3 * 20, celestia.GetGold());
        Assert.Equal(81, Named("Twilight Sparkle").GetLoyalty());

        Officer flash = Named("Flash Sentry");
        Session.Game.GetNodeDict()[3].GetComponent<Node>().SetGovernor(flash);
        flash.SetLoyalty(15);
        // Emptying the treasury makes the next payment fail, which lowers Twilight Sparkle from 81
        // to 61. Flash Sentry, at 15, deserts: his faction id becomes 999, his loyalty resets to
        // 40, he is removed as governor of node 3, and a log line is written.
        celestia.ModifyGold(-celestia.GetGold());
        celestia.PayOfficerSalaries();

        Assert.Equal(61, Named("Twilight Sparkle").GetLoyalty());
        Assert.DoesNotContain(flash, celestia.GetOfficers());
        Assert.Equal(999, flash.factionId);
        Assert.Equal(40, flash.GetLoyalty());
        Assert.Null(Session.Game.GetNodeDict()[3].GetComponent<Node>().GetGovernor());
        Assert.Contains("Flash Sentry has become dissatisfied with your rule and left your faction!", session.Do("show Canvas/ActionLog"));
    }
}
