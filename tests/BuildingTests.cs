/*
 * Exercises the city build menu of the capital node 3 owned by player 3, driving it through
 * Session commands and then checking both the screen text and the game objects. The first test
 * follows costs and level caps through the menu, and the second checks how the built levels feed
 * the garrison cap, wealth, officer experience and a newly raised unit. Each test starts from its
 * own leader game, opened on the build menu by BuildMenu.
 */
using System.Linq;
using Xunit;

public class BuildingTests
{
    private const string Menu = "Canvas/CenterWindow/BuildMenu/";

    /// <summary>
    /// Read through Session.Game on every access, so each test sees the node and player of the game
    /// it just started.
    /// </summary>
    private static Node Capital => Session.Game.GetNodeDict()[3].GetComponent<Node>();

    private static Player Celestia => Session.Game.players[3];

    private static Session BuildMenu()
    {
        Session session = Session.LeaderGame();
        session.Do("click Node3/City", "click Canvas/LeftBar/City/BuildButton");
        return session;
    }

    [Fact]
    public void TheBuildMenuRaisesLevelsForGoldUpToTheTop()
    {
        Session session = BuildMenu();
        string menu = session.Do("show Canvas/CenterWindow/BuildMenu");
        // Every building starts at level 0 in a fresh game.
        foreach (string building in new[] { "Barracks", "Marketplace", "Academy", "Fortifications", "Armorsmith", "Weaponsmith" })
        {
            Assert.Contains(building + "/BuildingName: " + building + " Lv. 0", menu);
        }
        // An Academy at level 0 costs 1500 gold.
        Assert.Contains("Academy/Button/Label: Build (1500g)", menu);

        string built = session.Do("click " + Menu + "Marketplace/Button", "show " + Menu + "Marketplace");
        Assert.Contains("[sound] Sounds/build", built);
        Assert.Contains("BuildingName: Marketplace Lv. 1", built);
        Assert.Contains("Button/Label: Build (1500g)", built);
        // The starting 3000 gold minus the Marketplace's 750 leaves 2250, and the next Marketplace
        // level is priced at 1500.
        Assert.Equal(2250, Celestia.GetGold());
        // The first Academy click takes 2250 down to 750, which is too little for the second
        // click's 1500, so the level stops at 1.
        session.Do("click " + Menu + "Academy/Button", "click " + Menu + "Academy/Button");
        Assert.Equal(1, Capital.GetAcademyLevel());
        Assert.Equal(750, Celestia.GetGold());

        // With enough gold, only the top level can stop a build, so six rounds of clicks run both
        // buildings to their caps.
        Celestia.ModifyGold(100000);
        for (int i = 0; i < 6; i++)
        {
            session.Do("click " + Menu + "Armorsmith/Button", "click " + Menu + "Barracks/Button");
        }
        string top = session.Do("show Canvas/CenterWindow/BuildMenu");
        // The Armorsmith tops out at level 5 and the Barracks at 3, and each loses its button
        // there, while the Weaponsmith keeps its button.
        Assert.Contains("BuildingName: Armorsmith Lv. 5", top);
        Assert.Contains("BuildingName: Barracks Lv. 3", top);
        Assert.DoesNotContain("Armorsmith/Button", top);
        Assert.DoesNotContain("Barracks/Button", top);
        Assert.Contains("Weaponsmith/Button", top);
    }

    [Fact]
    public void BuildingsShowInCapsWealthExperienceAndUnits()
    {
        Session session = BuildMenu();
        Celestia.ModifyGold(100000);
        int cap = Capital.GetGarrisonCap();
        session.Do("click " + Menu + "Barracks/Button", "click " + Menu + "Marketplace/Button", "click " + Menu + "Academy/Button",
            "click " + Menu + "Weaponsmith/Button", "click " + Menu + "Armorsmith/Button", "click " + Menu + "Armorsmith/Button");
        // With the capital's population of 12000, the expected rise is (int)(0.1 * 12000 * 0.15) =
        // 180.
        Assert.Equal(cap + (int)(0.1 * 12000 * .15), Capital.GetGarrisonCap());

        Officer flash = Session.Game.officerHandler.GetOfficerByName("Flash Sentry");
        int xp = flash.friXp + flash.magXp + flash.powXp;
        Capital.GenerateResources();
        // Wealth starts at 70, so one round of resource generation with these buildings leaves it
        // at 71.
        Assert.Equal(71, Capital.GetWealth());
        Assert.Equal(xp + 2, flash.friXp + flash.magXp + flash.powXp);

        session.Do("click Canvas/LeftBar/City/RaiseButton", "click Canvas/CenterWindow/RaiseTroopsWindow/RaiseTheUnitButton");
        // Attack and defence are read from the panel of the unit just raised, after one
        // Weaponsmith level and two Armorsmith levels.
        Assert.Contains("AttackValue: 60", session.Do("show Canvas/SelectedObjectPanel"));
        Assert.Contains("DefenceValue: 70", session.Do("show Canvas/SelectedObjectPanel"));
    }
}
