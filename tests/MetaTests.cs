/*
 * Checks everything around the board: the tutorial's stages, quests and their timer, trophies and
 * sharing, the collection, the chest and the wheel, rewarded ads, saves and notifications. Online
 * tests log in and read or change the player's currencies, statistics and items through
 * PlayFabAdmin. Many tests leave the app with "pause", "quit" or "away" and then Reopen or log in
 * again to check what is carried across a restart, with timers moved on by shifting LastTime or by
 * time away. Seeds passed to Game.Start fix the chest's draws, so the parts drawn can be repeated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Area730.Notifications;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Around the board: tutorial, quests, trophies, collection, chest, wheel, ads, saves and timers
public class MetaTests
{
    [Fact]
    public void TheTutorialShowsEachStageGoesOnAfterARestartAndClosesAfterTheLeftSlot()
    {
        Game.Start(online: true);
        Game.Login();
        Game.Do("play");
        Func<string> stage = () => Game.Text("PlayPanel/TutorialPanel/Text");
        Game.Next = "sheep";
        // One sheep dropped next to the tutorial sheep on 14 moves the tutorial on to its merge
        // stage.
        Game.Do("drag spawn 13");
        Assert.Equal("Put three sheep side by side to make a potion.", stage());
        Game.Next = "sheep";
        // The second sheep merges a potion on 8 and the app quits; after Reopen on the same device
        // the tutorial resumes at the hand stage.
        Game.Do("drag spawn 8", "quit");
        Game.Reopen(online: true);
        Game.Login();
        Game.Do("play");
        Assert.Equal("Pick a figure up with the hand of god: drag the hand onto it.", stage());
        // No balloons were granted, yet in this stage the hand lifts the potion off 8; afterwards
        // the potion is last in prevFigures and a soldier is next.
        Game.Do("drag hand 8");
        Assert.Null(Game.At(8));
        Assert.Equal("soldier", Game.Next);
        Assert.Equal("potion", SpawnFigure.Instance.prevFigures.Last());
        Assert.Equal("Fire the cannon: drag it onto a figure.", stage());
        Game.Next = "cannon";
        // The cannon fired at the tutorial hole on 2 moves the tutorial on to the roses.
        Game.Do("drag spawn 2");
        Assert.Equal("Merge three roses.", stage());
        Game.Put("rose", 0, 1);
        Game.Put("hole", 7);
        Game.Next = "soldier";
        // The soldier on 6 is boxed in by the rose on 0, the hole on 7 and the tutorial hole on
        // 12, so its rose merges with the roses on 0 and 1.
        Game.Do("drag spawn 6");
        Assert.Equal("Put a figure in the left holding slot.", stage());
        // The last stage lends the left slot, so it counts as bought without a purchase.
        Assert.Equal(1, Game.Manager.leftHoldingSlot.isBought);
        Game.Next = "sheep";
        Game.Do("drag spawn left");
        Assert.True(Game.Manager.tutorialDone);
        Assert.False(Game.Shown("PlayPanel/TutorialPanel"));
        // Dropping a figure in that slot ends the tutorial, and the server records it as the
        // statistic "tutdone" = 1.
        Assert.Equal(1, PlayFabAdmin.GetStatistic(Game.Player, "tutdone"));
    }

    [Fact]
    public void ATutorialFinishedOfflineIsKnownFinishedAtTheNextStart()
    {
        Game.Start();
        Game.PlayThroughTheTutorial();
        // Finished offline, the tutorial stays done after time away and a new play.
        Game.Do("away 1", "play");
        Assert.False(Game.Shown("PlayPanel/TutorialPanel"));
        Game.Do("click GameManager.RestartButtonHandler", "click GameManager.YesButtonHandler", "play");
        Assert.False(Game.Shown("PlayPanel/TutorialPanel"));
        // A restart confirmed with Yes keeps it done too, so play lays a fresh layout of five or
        // six figures.
        Assert.InRange(Enumerable.Range(0, 36).Count(i => Game.At(i) != null), 5, 6);
    }

    [Fact]
    public void TheQuestTimerBringsAQuestThatPaysWhenClaimed()
    {
        Game.Start(online: true);
        Game.Login();
        // A one-second quest timer runs out on the next frames, a quest arrives in panel 0 and the
        // timer starts again at 06:00.
        Game.Manager.QuestTime = TimeSpan.FromSeconds(1);
        Game.Do("wait 1");
        Quests.ActiveQuestPanel quest = Game.Quest(0);
        Assert.True(quest.active);
        Assert.Equal("06:00", Game.Text("HomePanel/QuestTimer"));
        foreach (string panel in new[] { "HomePanel/Quests/Quest1/", "PlayPanel/Quests/Quest1/" })
        {
            // The home and play panels both show the quest's text, picked from QuestDescriptions
            // at questID - 1, and a count that starts at 0.
            Assert.Equal(Quests.Instance.QuestDescriptions[quest.questID - 1], Game.Text(panel + "Description"));
            Assert.Equal("0/" + quest.needed, Game.Text(panel + "Count"));
        }
        quest.ready = true;
        // Claiming a ready quest pays its rewardCount in balloons, ends the quest and hides its
        // home panel.
        Game.Do("click Quests.RetrieveQuestReward 0");
        Assert.Equal(quest.rewardCount, Game.Balloons);
        Assert.False(quest.active);
        Assert.False(Game.Shown("HomePanel/Quests/Quest1/Description"));
    }

    [Fact]
    public void AClaimedQuestsPanelStartsTheNextQuestFromNothing()
    {
        Game.Start();
        Quests.Instance.ActivateQuest(60, 0);
        // Quest 60 is set to ready with 10 gathered, then claimed.
        Game.Quest(0).gathered = 10;
        Game.Quest(0).ready = true;
        Game.Do("click Quests.RetrieveQuestReward 0");
        Game.Manager.QuestTime = TimeSpan.FromSeconds(1);
        // The next quest to fill the claimed panel starts from 0 gathered rather than keeping the
        // old count.
        Game.Do("wait 5");
        Assert.True(Game.Quest(0).active);
        Assert.Equal(0, Game.Quest(0).gathered);
        Assert.Equal("0/" + Game.Quest(0).needed, Game.Text("HomePanel/Quests/Quest1/Count"));
    }

    private static void MakeAPotion()
    {
        Game.Start(online: true);
        Game.Login();
        Game.Do("play");
        Game.Clear();
        Game.Put("sheep", 0, 1);
        Game.Next = "sheep";
        // Sheep on 0 and 1 plus the sheep dropped on 2 make a row of three, so the player's first
        // potion is made on 2.
        Game.Do("drag spawn 2");
    }

    [Fact]
    public void AFirstFigureOpensItsTrophyWhoseShareButtonPaysTheRewardShown()
    {
        MakeAPotion();
        Assert.True(Game.Manager.AchievementPanel.activeSelf);
        Assert.Equal("potion", Game.Find("TrophyPanel/Figure").GetComponent<Image>().sprite.name);
        Assert.Equal("x3", Game.Text("TrophyPanel/Reward"));
        // Two clicks on the checkbox leave it ticked, so the panel opens with the box ticked.
        Game.Do("click AchievementController.CheckBoxClick", "click AchievementController.CheckBoxClick");
        Assert.True(Game.Find("TrophyPanel/Checkbox/Check").activeSelf);
        Game.Do("click FacebookHandler.ShareButtonHandler");
        Assert.True(Game.Find("TrophyPanel/Shared").activeSelf);
        Assert.False(Game.Manager.AchievementPanel.activeSelf);
        // Sharing while ticked marks the trophy shared, closes the panel and pays the reward
        // shown, x3, so the balance is 3.
        Assert.Equal(3, Game.Balloons);
    }

    [Fact]
    public void ATrophyShownTickedSharesEvenAfterThePreviousWasClosedUnshared()
    {
        MakeAPotion();
        // One click unticks the box, so the share button only closes the panel and pays nothing.
        Game.Do("click AchievementController.CheckBoxClick", "click FacebookHandler.ShareButtonHandler");
        Assert.False(Game.Manager.AchievementPanel.activeSelf);
        Assert.False(Game.Find("TrophyPanel/Shared").activeSelf);

        Game.Put("potion", 3);
        Game.Next = "potion";
        Game.Do("drag spawn 4");
        // The potions on 2, 3 and the one dropped on 4 make the first kettle, whose trophy offers
        // x5 and opens ticked again even though the last trophy was closed unticked.
        Assert.Equal("x5", Game.Text("TrophyPanel/Reward"));
        Assert.True(Game.Find("TrophyPanel/Checkbox/Check").activeSelf);
        Game.Do("click FacebookHandler.ShareButtonHandler");
        Assert.True(Game.Find("TrophyPanel/Shared").activeSelf);
        // This share pays 5 on a balance that was still 0.
        Assert.Equal(5, Game.Balloons);
    }

    [Fact]
    public void ACompleteFigureIsCollectedIntoTheNextSlotAndThePagesTurn()
    {
        Game.Start();
        FigurePart[] parts = CollectionBox.Instance.FigureParts;
        foreach (FigurePart part in new[] { parts[0], parts[1], parts[11] })
        {
            // Owning all three parts of figures 0, 1 and 11 before play makes them complete;
            // number 11 is the hatter.
            part.parts1Amount = part.parts2Amount = part.parts3Amount = 1;
        }
        Game.Do("play");
        Assert.True(parts[11].figureCollect.interactable);
        Assert.True(CollectionBox.Instance.collectNotif.enabled);
        Assert.Equal(2, Game.Manager.partTier);
        string next = Game.Next;
        // Collecting the hatter makes madhatter the next figure and pushes the old next figure
        // onto prevFigures; its parts drop back to 0/1, so it cannot be collected again.
        Game.Do("click CollectionBox.CollectHatterButtonHandler");
        Assert.Equal("madhatter", Game.Next);
        Assert.Equal("madhatter", SpawnFigure.Instance.GetComponent<Image>().sprite.name);
        Assert.Equal(next, SpawnFigure.Instance.prevFigures.Last());
        Assert.Equal("0/1", parts[11].parts1.text);
        Assert.False(parts[11].figureCollect.interactable);

        Game.Do("click CollectionBox.CollectionForwardButtonHandler");
        // The first forward click shows page 2 of 3, the second shows page 3, and the back click
        // returns to page 2 and hides page 3.
        Assert.Equal("2/3", Game.Text("CollectionPanel/PageNumbers"));
        Game.Do("click CollectionBox.CollectionForwardButtonHandler");
        Assert.True(Game.Shown("CollectionPanel/Page3"));
        Game.Do("click CollectionBox.CollectionBackwardButtonHandler");
        Assert.Equal("2/3", Game.Text("CollectionPanel/PageNumbers"));
        Assert.True(Game.Shown("CollectionPanel/Page2"));
        Assert.False(Game.Shown("CollectionPanel/Page3"));
    }

    [Fact]
    public void KettlePartsCountForTheKettleWhichOpensOnlyWithAllThree()
    {
        Game.Start(online: true, seed: 38366);
        Game.Login();
        FigurePart kettle = CollectionBox.Instance.FigureParts[1];
        Game.OpenChest();
        Game.OpenChest();
        // With seed 38366 the first two chests give kettle parts 1 and 2; with two of its three
        // parts the kettle stays closed and cannot be collected.
        Assert.Equal(new[] { "1/1", "1/1", "0/1" }, new[] { kettle.parts1.text, kettle.parts2.text, kettle.parts3.text });
        Assert.False(kettle.figureCollect.interactable);
        Assert.True(kettle.closed.enabled);
        Game.OpenChest();
        // The third chest gives part 3, which opens the kettle and enables its collect button.
        Assert.Equal("1/1", kettle.parts3.text);
        Assert.True(kettle.figureCollect.interactable);
        Assert.False(kettle.closed.enabled);
    }

    [Fact]
    public void AChestGivesAPartThatIsShownCountedAndClearedWithThePanel()
    {
        Game.Start(online: true, seed: 5);
        Game.Login();
        Game.OpenChest();
        Image part = Game.Find("ChestPanel/Part").GetComponent<Image>();
        Assert.True(part.enabled);
        // With seed 5 the chest gives turtle part 1, which shows on the panel, goes into the
        // player's server items and counts in FigureParts[4].
        Assert.Equal("turtle_part_1", part.sprite.name);
        Assert.Contains("turtle_part_1", PlayFabAdmin.GetItemIds(Game.Player));
        Assert.Equal("1/1", CollectionBox.Instance.FigureParts[4].parts1.text);
        // Resetting the chest panel hides the part's image and closes the panel.
        Game.Do("click Chest.ResetChestPanel");
        Assert.False(part.enabled);
        Assert.False(Game.Find("ChestPanel").activeSelf);
    }

    [Fact]
    public void ASpinSpendsTheTicketAndTheWheelGivesThePrizeUnderTheNeedle()
    {
        Game.Start(online: true);
        Game.Login();
        PlayFabAdmin.GrantCurrency(Game.Player, "ST", 1);
        Game.Do("click PlayFabHandler.TryToSpin");
        // A spin spends the single "ST" ticket at once.
        Assert.Equal(0, PlayFabAdmin.GetCurrency(Game.Player, "ST"));
        Game.Do("wait 5");
        int prize = Needle.Instance.GetPrizeName();
        Assert.True(prize > 0);
        // Five seconds let the wheel stop, and the balloons paid equal the prize under the needle.
        Assert.Equal(prize, Game.Balloons);

        Transform wheel = Game.Find("WheelArea/Wheel").transform;
        float angle = wheel.rotation.eulerAngles.z;
        Game.Do("click PlayFabHandler.TryToSpin", "wait 1");
        // With no ticket left, the second spin is refused and the wheel's angle stays the same.
        Assert.Equal(angle, wheel.rotation.eulerAngles.z);
    }

    [Fact]
    public void RestartClearsTheSavedBoardAndBuildsTheSceneAgain()
    {
        Game.Start();
        Game.Do("play");
        Game.Next = "hole";
        Game.Do("drag spawn 0", "pause", "click GameManager.RestartButtonHandler");
        // Restart asks first, and only Yes carries it out.
        Assert.True(Game.Manager.ConfirmationPanel.activeSelf);
        Game.Do("click GameManager.YesButtonHandler");
        // Yes deletes game.data and returns to the home panel, so the next play lays the tutorial
        // board again, at turn 0, without the hole played on 0.
        Assert.False(File.Exists(Application.persistentDataPath + "/game.data"));
        Assert.True(Game.Manager.HomePanel.activeSelf);
        Game.Do("play");
        Assert.Null(Game.At(0));
        Assert.Equal("sheep", Game.At(14));
        Assert.Equal(0, Game.Manager.CurTurn);
    }

    [Fact]
    public void TheBoardAndTheUserDataComeBackWholeAfterAPause()
    {
        Game.Start();
        Game.Do("play");
        GameManager game = Game.Manager;
        game.leftHoldingSlot.isBought = 1;
        Game.Next = "potion";
        Game.Do("drag spawn left");
        Game.Clear();
        Game.Put("soldier", 0);
        Game.Put("kettle", 5);
        Game.Put("rose", 35);
        Game.Next = "cannon";
        SpawnFigure.Instance.prevFigures.Add("dog");
        game.CurTurn = 7;
        game.tutStage = 3;
        game.QuestTime = new TimeSpan(2, 30, 0);
        game.AdTime = TimeSpan.FromMinutes(20);
        game.HolderSlotTime = TimeSpan.FromMinutes(40);
        // Pausing saves the board, the slot, the next figure, prevFigures, the turn and the user
        // data.
        Game.Do("pause");

        Game.Reopen();
        game = Game.Manager;
        Assert.Equal(1, game.leftHoldingSlot.isBought);
        Assert.Equal(3, game.tutStage);
        // After Reopen the timers come back a little lower than saved, since they kept running in
        // between; hence the ranges, such as 2 h 30 min = 150 minutes at most.
        Assert.InRange(game.QuestTime.TotalMinutes, 149.9, 150);
        Assert.InRange(game.AdTime.TotalMinutes, 19.9, 20);
        Assert.InRange(game.HolderSlotTime.TotalMinutes, 39.9, 40);
        Game.Do("play");
        Assert.Equal(new[] { "soldier", "kettle", "rose" }, new[] { 0, 5, 35 }.Select(Game.At));
        Assert.True(Game.Tile(0).isCitizen);
        Assert.Equal("kettle", Game.Tile(5).m_figure.GetComponent<Image>().sprite.name);
        // The three figures put before the pause are back, including the soldier's isCitizen flag
        // and the kettle's image, and the other 36 - 3 = 33 tiles are empty.
        Assert.Equal(33, Enumerable.Range(0, 36).Count(i => Game.At(i) == null));
        Assert.Equal("potion", game.leftHoldingSlot.heldFigureName);
        Assert.Equal("potion", game.LeftSlotFigure.GetComponent<Image>().sprite.name);
        Assert.Equal("cannon", Game.Next);
        Assert.True(SpawnFigure.Instance.GetComponent<Draggable>().isCannon);
        Assert.Equal("dog", SpawnFigure.Instance.prevFigures.Last());
        Assert.Equal(7, game.CurTurn);
    }

    [Fact]
    public void ASaveFileHoldingATypeThatIsNotTheGamesIsRefused()
    {
        Game.Start();
        Game.Do("play", "pause");
        // With true Load gives the per-install data and with false the game data, as saved by the
        // pause.
        Assert.IsType<PerInstallDataManager>(MySerializer.Load<object>(true));
        Assert.IsType<DataManager>(MySerializer.Load<object>(false));
        string path = Application.persistentDataPath;
        foreach (object foreign in new object[] { new Uri("http://127.0.0.1/"), new[] { new Uri("file:///etc/passwd") }, new List<Uri>() })
        {
            File.Delete(path + "/user.data");
            File.Delete(path + "/game.data");
            MySerializer.Save(foreign, true);
            MySerializer.Save(foreign, false);
            // Objects of types other than the game's, saved to both files, come back as null from
            // Load.
            Assert.Null(MySerializer.Load<object>(true));
            Assert.Null(MySerializer.Load<object>(false));
        }
    }

    [Fact]
    public void SavedQuestsComeBackAsTheSameQuests()
    {
        Game.Start();
        for (int first = 1; first <= 10; first += 3)
        {
            Game.Do("play");
            // The ids run 1 to 3, 4 to 6, 7 to 9, then only 10, as Math.Min(3, 11 - 10) = 1, so
            // every quest from 1 to 10 is saved and loaded once.
            int[] ids = Enumerable.Range(first, Math.Min(3, 11 - first)).ToArray();
            for (int i = 0; i < ids.Length; i++)
            {
                Game.Quest(i).questID = ids[i];
                Game.Quest(i).active = true;
                Game.Quest(i).gathered = i + 1;
            }
            Game.Do("pause");
            Game.Reopen();
            for (int i = 0; i < ids.Length; i++)
            {
                Assert.Equal(ids[i], Game.Quest(i).questID);
                Assert.Equal(i + 1, Game.Quest(i).gathered);
                // Each panel gets back its id, its count and the description at index id - 1.
                Assert.Equal(Quests.Instance.QuestDescriptions[ids[i] - 1], Game.Quest(i).description.text);
            }
        }
    }

    [Fact]
    public void TimeAwayCountsTheQuestTimerDownUntilANewQuestComes()
    {
        Game.Start();
        // Two hours away leave just under four of the six hours on the quest timer, which shows
        // 03:59.
        Game.Do("play", "away 2");
        Assert.Equal("03:59", Game.Text("HomePanel/QuestTimer"));
        Assert.False(Game.Quest(0).active);
        // Five more hours pass the four that were left, so a quest arrives and the timer starts
        // again at 06:00.
        Game.Do("play", "away 5");
        Assert.True(Game.Quest(0).active);
        Assert.Equal("06:00", Game.Text("HomePanel/QuestTimer"));
    }

    [Fact]
    public void ARewardedAdGivesABalloonAndRestsTheAdButtonForItsTimeEvenAcrossARestart()
    {
        Game.Start(online: true);
        Game.Login();
        // The last line of the "show" output that starts with "off: " lists what is switched off;
        // the ad button is in it while it rests.
        Func<string> off = () => Game.Do("show").Split('\n').Last(l => l.StartsWith("off: "));
        Game.Do("click GameManager.BuyHandOfGodOneButtonHandler");
        Assert.Equal(1, Game.Balloons);
        // The ad pays one balloon and rests the button for 30 minutes.
        Assert.Equal(TimeSpan.FromMinutes(30), Game.Manager.AdTime);
        Game.Do("away 0.25");
        Game.Login();
        // A quarter of an hour away is 15 minutes, less than 30, so after the restart the button
        // is still resting.
        Assert.Contains("HomePanel/AdButton", off());
        // 15 more minutes away plus LastTime moved back 16 makes 31 minutes, more than 30, so the
        // button comes back.
        Game.Manager.LastTime -= TimeSpan.FromMinutes(16);
        Game.Do("wait 5");
        Assert.DoesNotContain("HomePanel/AdButton", off());
    }

    [Fact]
    public void AQuestClaimedWithoutPlayingStaysClaimedAfterARestart()
    {
        Game.Start(online: true);
        Game.Login();
        // Quest 60 is activated with 10 as its second argument; the claim made after a restart
        // pays, so the quest counts as complete.
        Quests.Instance.ActivateQuest(60, 10);
        Game.Do("away 0.01");
        Game.Login();
        Game.Do("click Quests.RetrieveQuestReward 0", "away 0.1");
        Game.Login();
        // After another restart the claimed quest is still inactive, so claiming again pays
        // nothing more and the balance stays at the one reward, 3.
        Assert.False(Game.Quest(0).active);
        Game.Do("click Quests.RetrieveQuestReward 0");
        Assert.Equal(3, Game.Balloons);
    }

    [Fact]
    public void AQuestCountedPastWhatItNeedsComesBackReadyToClaim()
    {
        Game.Start();
        Quests.Instance.ActivateQuest(60, 0);
        // A count one above needed is saved and read back, and the quest can still be claimed
        // after the restart.
        Game.Quest(0).gathered = Game.Quest(0).needed + 1;
        Game.Do("away 0.01", "click Quests.RetrieveQuestReward 0");
        Assert.False(Game.Quest(0).active);
    }

    [Fact]
    public void TheWheelAndTheQuestTimerScheduleNotificationsThatTheNextStartCancels()
    {
        Game.Start(online: true);
        Game.Login();
        PlayFabAdmin.GrantCurrency(Game.Player, "ST", 1);
        // The spin sets the wheel's wait and play runs the quest timer; leaving then schedules a
        // notification for each.
        Game.Do("click PlayFabHandler.TryToSpin", "play", "away 7");
        Game.Login();
        Assert.Equal(new[] { "WheelNotification", "QuestNotification" }, AndroidNotifications.Scheduled.Select(n => n.Name));
        // Ids are given per name in order of first use, so the wheel's is 1 and the quest's is 2.
        Assert.Equal(new[] { 1, 2 }, AndroidNotifications.Scheduled.Select(n => n.Id));
        // Ids 1 and 2 are cancelled twice, once at the first start and once at the start after the
        // time away.
        Assert.Equal(new[] { 1, 2, 1, 2 }, AndroidNotifications.Cancelled);
    }
}
