/*
 * Tests the online side of the game by driving it through Game (start, device switching, login and
 * command strings given to Game.Do) and then checking both the client's UI and the server-side
 * account through PlayFabAdmin. Every test begins with Game.Start, and the trade tests also fix
 * the seed to 5. Switching device and then logging in makes Game.Player the account bound to that
 * device, so one test can act as two players in turn. The helpers OnDevice, SendChestParts, Accept
 * and Offers are shared by the three trade tests.
 */
using System;
using System.Linq;
using Area730.Notifications;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The server's side: start, login and profile, seen figures, trades
public class OnlineTests
{
    /// <summary>
    /// Returns the id of the player logged in on that device. The trade tests call it both to
    /// create a device's account and to log back in to it, since offers and cancelled trades are
    /// only checked after a login.
    /// </summary>
    private static string OnDevice(string device)
    {
        Game.Do("device " + device);
        Game.Login();
        return Game.Player;
    }

    // The player on a device takes parts out of chests, one each, and offers them to the first friend
    private static void SendChestParts(string device, params string[] parts)
    {
        OnDevice(device);
        // Opens one chest per part, so a two-part call opens two chests before anything is sent.
        for (int i = 0; i < parts.Length; i++)
        {
            Game.OpenChest();
        }
        foreach (string part in parts)
        {
            // Each part is chosen and then sent with the first friend panel's send button,
            // PanelNum#0.
            Game.Do("click PlayFabHandler.SetPartToTrade " + part, "click PanelNum#0.SendButtonPress");
        }
    }

    // The friends' send panels are built first, then the offers: with one friend, offer N is PanelNum#N+1
    private static void Accept(int offer)
    {
        // With one friend, offer 0 clicks PanelNum#1.
        Game.Do("click PanelNum#" + (offer + 1) + ".ReceiveItemButtonPress");
    }

    /// <summary>
    /// The transform is looked up on every read, so childCount after an Accept shows the offers
    /// that are left.
    /// </summary>
    private static Transform Offers => Game.Find("HomePanel/Messages/Content").transform;

    [Fact]
    public void OfflineTheStartSaysSoAndOnlineItAsksToSignIn()
    {
        Game.Start();
        Assert.Equal("No internet connection. Some features will not be available.", PlayFabHandler.Instance.titleNews.text);
        Assert.False(Game.Find("HomePanel/FacebookLoginButton").GetComponent<Button>().interactable);
        Assert.False(Game.Find("HomePanel/MessagesButton").GetComponent<Button>().interactable);
        Assert.False(Game.Shown("LoginPanel"));
        Assert.True(Game.Manager.HomePanel.activeSelf);
        Assert.True(Game.Manager.musicSource.isPlaying);
        // Starting offline still expects notifications 1 and 2 to be cancelled.
        Assert.Equal(new[] { 1, 2 }, AndroidNotifications.Cancelled);

        // The second start is online: the offline message is gone and the login panel is shown.
        Game.Start(online: true);
        Assert.True(Game.Shown("LoginPanel"));
        Assert.True(Game.Find("HomePanel/FacebookLoginButton").GetComponent<Button>().interactable);
        Assert.Equal("", PlayFabHandler.Instance.titleNews.text);
    }

    [Fact]
    public void AGuestLoginReadsTheProfileAndFacebookLinksPaysAndLogsBackIn()
    {
        Game.Start(online: true);
        PlayFabAdmin.PublishNews("News", "Welcome!");
        Game.Login();
        string player = Game.Player;
        Assert.NotNull(player);
        Assert.False(Game.Shown("LoginPanel"));
        Assert.Equal("Welcome!", PlayFabHandler.Instance.titleNews.text);
        // The loggedin statistic is 1 after the first login and 2 after the Facebook login below,
        // so each login adds one.
        Assert.Equal(1, PlayFabAdmin.GetStatistic(player, "loggedin"));

        // Argument 0 links Facebook to the guest account, and the wait lets the reward arrive as
        // 10 balloons.
        Game.Do("click GameManager.FacebookLoginButtonHandler 0", "wait 1");
        Assert.Equal(10, Game.Balloons);
        Assert.Equal("10", Game.Manager.GodHands.text);

        // Argument 1 on a new device logs in to the same player and sets the display name from the
        // device.
        Game.Do("device device1", "click GameManager.FacebookLoginButtonHandler 1");
        Assert.Equal(player, Game.Player);
        Assert.Equal("Player device1", PlayFabAdmin.GetDisplayName(player));
        Assert.Equal(2, PlayFabAdmin.GetStatistic(player, "loggedin"));
    }

    [Fact]
    public void TheTutorialsEndSetsTutdoneWhichTheNextLoginReadsBack()
    {
        Game.Start(online: true);
        Game.Login();
        Game.PlayThroughTheTutorial();
        Assert.Equal(1, PlayFabAdmin.GetStatistic(Game.Player, "tutdone"));

        Game.Reopen(online: true);
        Game.Login();
        Assert.True(Game.Manager.tutorialDone);
        Game.Do("play");
        Assert.False(Game.Shown("PlayPanel/TutorialPanel"));
        // Counts the occupied cells among 0 to 35 after play and accepts either 5 or 6.
        Assert.InRange(Enumerable.Range(0, 36).Count(i => Game.At(i) != null), 5, 6);
    }

    [Fact]
    public void TheTutorialsTrialSlotIsTakenBackWhenItsTimeRunsOutWhileAway()
    {
        Game.Start(online: true);
        Game.Login();
        Game.PlayThroughTheTutorial();
        Assert.Equal(1, Game.Manager.leftHoldingSlot.isBought);
        // After "away 2" and a fresh login, the trial slot goes from bought (1) back to 0 and
        // leftCell is enabled again.
        Game.Do("away 2");
        Game.Login();
        Game.Do("play");
        Assert.Equal(0, Game.Manager.leftHoldingSlot.isBought);
        Assert.True(Game.Manager.leftCell.enabled);
    }

    [Fact]
    public void SeenFiguresAreKeptOnTheServerSoTheirTrophiesShowOnce()
    {
        Game.Start(online: true);
        Game.Login();
        Game.Do("play");
        Game.Clear();
        // Sheep at cells 0 and 1, plus a spawned sheep dragged to cell 2, merge into a potion
        // there.
        Game.Put("sheep", 0, 1);
        Game.Next = "sheep";
        Game.Do("drag spawn 2", "quit");
        // After quitting, the server holds 13 in the seen1 statistic.
        Assert.Equal(13, PlayFabAdmin.GetStatistic(Game.Player, "seen1"));

        Game.Reopen(online: true);
        Game.Login();
        Assert.Contains("potion", Game.Manager.seenPieces);
        Game.Do("play");
        Game.Clear();
        Game.Put("sheep", 0, 1);
        Game.Next = "sheep";
        Game.Do("drag spawn 2");
        Assert.Equal("potion", Game.At(2));
        // Because the potion is already in seenPieces from the server, making it again opens no
        // achievement panel.
        Assert.False(Game.Manager.AchievementPanel.activeSelf);
    }

    [Fact]
    public void APartSentToAFriendLeavesTheSenderAndIsAcceptedFromItsOffer()
    {
        Game.Start(online: true, seed: 5);
        // Device2 logs in first so that its player already exists as a friend when device1 sends.
        string friend = OnDevice("device2");
        SendChestParts("device1", "turtle_part_1");
        string sender = Game.Player;
        Assert.DoesNotContain("turtle_part_1", PlayFabAdmin.GetItemIds(sender));
        // On the sender, FigureParts[4] reads 0/1 once the part has been sent.
        Assert.Equal("0/1", CollectionBox.Instance.FigureParts[4].parts1.text);

        OnDevice("device2");
        Assert.Equal("1", Game.Text("HomePanel/MessagesButton/OfferCount"));
        PanelNum offer = Offers.GetChild(0).GetComponent<PanelNum>();
        Assert.Equal("A friend sent you a figure part.", offer.descr.text);
        Assert.Equal("turtle_part_1", offer.giftIcon.sprite.name);
        Assert.Equal(sender, offer.fromWho);
        Assert.Equal("0/1", CollectionBox.Instance.FigureParts[4].parts1.text);
        Accept(0);
        Assert.Contains("turtle_part_1", PlayFabAdmin.GetItemIds(friend));
        Assert.DoesNotContain("turtle_part_1", PlayFabAdmin.GetItemIds(sender));
        // Accepting leaves the friend with no user data, so the trade entry is gone.
        Assert.Empty(PlayFabAdmin.GetUserData(friend));
        Assert.Equal(0, Offers.childCount);
        Assert.Equal("1/1", CollectionBox.Instance.FigureParts[4].parts1.text);
    }

    [Fact]
    public void ATradeOpenMoreThanFourDaysIsCancelledAtLoginAndThePartGoesBack()
    {
        Game.Start(online: true, seed: 5);
        string friend = OnDevice("device2");
        SendChestParts("device1", "turtle_part_1");
        string sender = Game.Player;
        // Single asserts that the friend's user data holds exactly one trade key.
        string trade = PlayFabAdmin.GetUserData(friend).Keys.Single();
        PlayFabAdmin.BackdateTrade(trade, TimeSpan.FromDays(4));
        // Backdated by 4 days, a login on device1 still leaves the part away from the sender.
        OnDevice("device1");
        Assert.DoesNotContain("turtle_part_1", PlayFabAdmin.GetItemIds(sender));

        PlayFabAdmin.BackdateTrade(trade, TimeSpan.FromDays(1));
        // After this second backdate, a login on device1 gives the part back and FigureParts[4]
        // reads 1/1.
        OnDevice("device1");
        Assert.Contains("turtle_part_1", PlayFabAdmin.GetItemIds(sender));
        Assert.Equal("1/1", CollectionBox.Instance.FigureParts[4].parts1.text);
        OnDevice("device2");
        // The friend still sees the offer, but accepting it gives no part.
        Assert.Equal(1, Offers.childCount);
        Accept(0);
        Assert.DoesNotContain("turtle_part_1", PlayFabAdmin.GetItemIds(friend));
    }

    [Fact]
    public void TwoPartsSentInOneSessionAreTwoOffersThatAreBothAccepted()
    {
        Game.Start(online: true, seed: 5);
        string friend = OnDevice("device2");
        SendChestParts("device1", "turtle_part_1", "mouse_part_2");
        // After both sends, no item id containing _part_ is left with the sender.
        Assert.DoesNotContain(PlayFabAdmin.GetItemIds(Game.Player), i => i.Contains("_part_"));

        OnDevice("device2");
        Assert.Equal(2, Offers.childCount);
        Transform friends = Game.Find("HomePanel/Friends/Content").transform;
        Assert.Equal(1, friends.childCount);
        Accept(0);
        // Once the first offer is accepted, the mouse part moves up to index 0, so Accept(0) takes
        // offers in the order they were sent.
        Assert.Equal("mouse_part_2", Offers.GetChild(0).GetComponent<PanelNum>().giftIcon.sprite.name);
        Accept(0);
        Assert.Equal(0, Offers.childCount);
        // Accepting offers leaves the one friend panel in place.
        Assert.Equal(1, friends.childCount);
        Assert.Equal(new[] { "turtle_part_1", "mouse_part_2" }, PlayFabAdmin.GetItemIds(friend));
        Assert.Empty(PlayFabAdmin.GetUserData(friend));
    }
}
