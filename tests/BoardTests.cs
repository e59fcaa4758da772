/*
 * Drives the whole scene through Game's helpers and checks the board's rules on 36 tiles numbered
 * row by row, six to a row, so a tile's neighbours are the ones beside it in its row and the ones
 * 6 above and below. Most tests start a scene, play, often Clear the tutorial board and Put
 * figures, set Next and drop it with a "drag" command, then read the tiles back with At. The tests
 * share one static scene, server and spawn, so they run one at a time under the assembly attribute
 * in Game.cs.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The board: playing, placing, merging, soldiers, cannons, the hand, the holding slots
public class BoardTests
{
    /// <summary>
    /// Indexes, in ascending order, of the tiles whose figure is the given one; an empty array when
    /// none holds it.
    /// </summary>
    private static int[] Holding(string figure)
    {
        return Enumerable.Range(0, 36).Where(i => Game.At(i) == figure).ToArray();
    }

    // The pointer moved onto a place, where the cursor carries the figure
    private static void PointAt(Transform place)
    {
        Host.PointAt(place.position);
        // A tenth of a second lets frames run, so the cursor has reached the new position before
        // the next drag event is sent.
        Game.Do("wait 0.1");
    }

    [Fact]
    public void PlayShowsTheTutorialBoardFirstAndALayoutAfterIt()
    {
        Game.Start();
        // Without tutorialDone, play lays the fixed tutorial board: one sheep on 14 and eleven
        // holes.
        Assert.Equal("play: the board is shown", Game.Do("play"));
        Assert.Equal(new[] { 14 }, Holding("sheep"));
        Assert.Equal(new[] { 2, 10, 11, 12, 15, 18, 20, 29, 30, 31, 34 }, Holding("hole"));
        // The spawn's image shows the figure that Game.Next names, so tests can set Next and
        // expect that figure to be dropped.
        Assert.Equal(Game.Next, SpawnFigure.Instance.GetComponent<Image>().sprite.name);
        Assert.Equal("Drag the figure below onto an empty tile.", Game.Text("PlayPanel/TutorialPanel/Text"));
        Game.Do("click GameManager.HomeButtonHandler");
        Assert.True(Game.Manager.HomePanel.activeSelf);
        Assert.False(Game.Manager.PlayPanel.activeSelf);

        Game.Start();
        // With the tutorial marked done, play lays a fresh layout of five or six figures instead
        // and keeps the tutorial panel hidden.
        Game.Manager.tutorialDone = true;
        Game.Do("play");
        Assert.InRange(Enumerable.Range(0, 36).Count(i => Game.At(i) != null), 5, 6);
        Assert.False(Game.Shown("PlayPanel/TutorialPanel"));
    }

    [Fact]
    public void AFigureTakesAnEmptyTileAndTheNextOneComes()
    {
        Game.Start();
        Game.Do("play");
        Game.Next = "hole";
        // Tile 0 is empty, so the hole lands, the turn count goes from 0 to 1 and a new figure
        // comes next.
        Game.Do("drag spawn 0");
        Assert.Equal("hole", Game.At(0));
        Assert.Equal("hole", Game.Tile(0).m_figure.GetComponent<Image>().sprite.name);
        Assert.Equal(1, Game.Manager.CurTurn);
        Assert.Equal(Game.Next, SpawnFigure.Instance.GetComponent<Image>().sprite.name);

        Game.Next = "potion";
        // Tile 14 already holds the tutorial sheep: the drop is refused, the potion stays next and
        // no turn is counted.
        Game.Do("drag spawn 14");
        Assert.Equal("sheep", Game.At(14));
        Assert.Equal("potion", Game.Next);
        Assert.Equal(1, Game.Manager.CurTurn);
    }

    [Fact]
    public void ThreeSheepMakeAPotionThatOpensItsTrophyAndCountsForMergeQuests()
    {
        Game.Start();
        Game.Do("play");
        Quests.Instance.ActivateQuest(70, 0);
        Game.Next = "sheep";
        // Sheep on 13 and 8 join the tutorial sheep on 14 (8 is above 14, 13 left of it); the
        // group of three becomes one potion on the tile played last, 8, and frees the other two.
        Game.Do("drag spawn 13");
        Game.Next = "sheep";
        Game.Do("drag spawn 8");
        Assert.Equal("potion", Game.At(8));
        Assert.Null(Game.At(13));
        Assert.Null(Game.At(14));
        // The first potion ever made opens its trophy panel, and the merge counts as 1 of the 50
        // that quest 70 asks for.
        Assert.True(Game.Manager.AchievementPanel.activeSelf);
        Assert.Equal("x3", Game.Text("TrophyPanel/Reward"));
        Assert.Equal("Merge 50 figures", Game.Text("PlayPanel/Quests/Quest1/Description"));
        Assert.Equal("1/50", Game.Text("PlayPanel/Quests/Quest1/Count"));
    }

    [Fact]
    public void OnlyAGroupOfThreeOrMoreEqualFiguresMerges()
    {
        Game.Start();
        Game.Do("play");
        Game.Clear();
        Game.Put("sheep", 0);
        Game.Put("hole", 2);
        Game.Next = "sheep";
        // Sheep on 0 and 1 are only a pair, so nothing merges.
        Game.Do("drag spawn 1");
        Assert.Equal(new[] { 0, 1 }, Holding("sheep"));

        Game.Next = "sheep";
        // Tile 7 is below 1, making 0, 1 and 7 a group of three that merges into a potion on 7;
        // the hole on 2 beside 1 is another figure and stays.
        Game.Do("drag spawn 7");
        Assert.Equal("potion", Game.At(7));
        Assert.Empty(Holding("sheep"));
        Assert.Equal("hole", Game.At(2));

        Game.Put("hole", 20, 21, 22);
        Game.Next = "hole";
        // Four holes in a row, 20 to 23, merge as well: a group larger than three still yields a
        // single sheep, on the tile played.
        Game.Do("drag spawn 23");
        Assert.Equal("sheep", Game.At(23));
        Assert.Equal(new[] { 2 }, Holding("hole"));
    }

    [Fact]
    public void AMergedFigureThatCompletesAnotherGroupMergesOn()
    {
        Game.Start();
        Game.Do("play");
        Game.Clear();
        Quests.Instance.ActivateQuest(15, 0);
        Game.Put("potion", 1, 2);
        Game.Put("sheep", 6, 12);
        Game.Next = "sheep";
        // Sheep on 0, 6 and 12 form a column and make a potion on 0, which then sits beside the
        // potions on 1 and 2 and makes a kettle there; the half-second wait lets this second merge
        // finish.
        Game.Do("drag spawn 0", "wait 0.5");
        Assert.Equal("kettle", Game.At(0));
        Assert.Equal(new[] { 0 }, Enumerable.Range(0, 36).Where(i => Game.At(i) != null));
        Assert.Equal("Make 3 kettles", Game.Text("PlayPanel/Quests/Quest1/Description"));
        // Two merges happened, but the kettle quest counts only the kettle: 1 of 3.
        Assert.Equal("1/3", Game.Text("PlayPanel/Quests/Quest1/Count"));
    }

    [Fact]
    public void ASoldierStepsToAFreeNeighbourEachTurnAndShowsOnArrival()
    {
        Game.Start();
        Game.Do("play");
        Game.Clear();
        Game.Put("hole", 1);
        Game.Next = "soldier";
        // A soldier dropped on 0 has 6 as its only free neighbour, since 1 holds a hole, so it
        // steps there at once; isCitizen marks the tile holding a soldier.
        Game.Do("drag spawn 0");
        Assert.Null(Game.At(0));
        Assert.Equal("soldier", Game.At(6));
        Assert.True(Game.Tile(6).isCitizen);
        Assert.True(Game.Tile(6).m_figure.GetComponent<Image>().enabled);
        // On arrival the soldier's own image is shown again and the pooled move animation is
        // hidden.
        Assert.False(Game.Manager.MoveAnimPool[0].gameObject.activeSelf);

        Game.Put("hole", 7, 12);
        Game.Next = "sheep";
        // On the next turn the holes on 7 and 12 leave 0 as the only free neighbour of 6, so the
        // soldier walks back; the sheep on 35 only starts that turn.
        Game.Do("drag spawn 35");
        Assert.Equal("soldier", Game.At(0));
        Assert.Null(Game.At(6));
    }

    [Fact]
    public void ATrappedSoldierBecomesARoseAndThreeRosesMakeAScroll()
    {
        Game.Start();
        Game.Do("play");
        Game.Clear();
        Game.Put("hole", 1, 13, 18);
        Game.Put("rose", 6);
        Game.Next = "soldier";
        // With a hole on 1 and a rose on 6, a soldier dropped on 0 has no free neighbour: it
        // becomes a rose at once and is no longer a soldier, and two roses do not merge.
        Game.Do("drag spawn 0");
        Assert.Equal("rose", Game.At(0));
        Assert.False(Game.Tile(0).isCitizen);
        Assert.Equal("rose", Game.Tile(0).m_figure.GetComponent<Image>().sprite.name);

        Game.Next = "soldier";
        // On 12 the soldier is boxed in by the rose on 6 and the holes on 13 and 18; its rose
        // lines up with 6 and 0, and the three make a scroll on 12 whose trophy opens.
        Game.Do("drag spawn 12");
        Assert.Equal("scroll", Game.At(12));
        Assert.Null(Game.At(0));
        Assert.Null(Game.At(6));
        Assert.True(Game.Manager.AchievementPanel.activeSelf);
        Assert.Equal("scroll", AchievementController.Instance.figure.sprite.name);

        // a soldier trapped away from the figure played: its scroll completes a group of scrolls
        Game.Clear();
        Game.Put("soldier", 7);
        Game.Put("scroll", 6, 8);
        Game.Put("rose", 13, 19);
        Game.Next = "hole";
        // The soldier on 7 has 1 as its only free neighbour, so the hole played there traps it:
        // its rose joins 13 and 19 into a scroll on 7, which joins 6 and 8 into a sign. The
        // one-second wait lets the chain finish, leaving only the hole and the sign.
        Game.Do("drag spawn 1", "wait 1");
        Assert.Equal("sign", Game.At(7));
        Assert.Equal(new[] { 1, 7 }, Enumerable.Range(0, 36).Where(i => Game.At(i) != null));
        Assert.Equal("sign", AchievementController.Instance.figure.sprite.name);
    }

    [Fact]
    public void AFigureCarriedFromATileOverASlotThatTakesNothingDropsOnTheTile()
    {
        Game.Start();
        Game.Do("play");
        Game.Next = "potion";
        Draggable figure = SpawnFigure.Instance.GetComponent<Draggable>();
        PointAt(figure.transform);
        figure.OnBeginDrag(new PointerEventData());
        PointAt(Game.Tile(0).transform);
        PointAt(Game.Manager.leftHoldingSlot.transform);
        // The drag is played step by step: it begins over the spawn, passes over tile 0 and ends
        // over the left slot. The slot was never bought, so it refuses the figure and the figure
        // lands on tile 0.
        figure.OnEndDrag(new PointerEventData());
        Game.Do("wait 1");
        Assert.Equal("potion", Game.At(0));
        Assert.False(Game.Manager.leftHoldingSlot.isOccupied);
    }

    [Fact]
    public void ACannonFiredFromTheSpawnEmptiesAFigureTurnsASoldierToARoseAndSkipsEmptyTiles()
    {
        Game.Start();
        Game.Do("play");
        Game.Clear();
        Game.Put("sheep", 0);
        Game.Put("soldier", 20);
        Game.Next = "cannon";
        // A cannon on the sheep on 0 empties the tile and leaves nothing in its place.
        Game.Do("drag spawn 0");
        Assert.Null(Game.At(0));

        Game.Next = "cannon";
        // On a soldier the shot leaves a rose that no longer counts as a soldier.
        Game.Do("drag spawn 20");
        Assert.Equal("rose", Game.At(20));
        Assert.False(Game.Tile(20).isCitizen);

        Game.Next = "cannon";
        Game.Do("drag spawn 35");
        Assert.Null(Game.At(35));
        // Fired at the empty tile 35 it does nothing and stays the next figure, so the shot is not
        // spent.
        Assert.Equal("cannon", Game.Next);
    }

    [Fact]
    public void ACannonKeptInASlotStaysACannonAndCountsForTheCannonQuest()
    {
        Game.Start();
        Game.Do("play");
        Quests.Instance.ActivateQuest(4, 0);
        HolderSlot left = Game.Manager.leftHoldingSlot;
        // isBought 1 lets the slot take figures, and a cannon kept there still acts as a cannon.
        left.isBought = 1;
        Game.Next = "cannon";
        Game.Do("drag spawn left");
        Assert.Equal("cannon", left.heldFigureName);
        Assert.True(Game.Manager.LeftSlotFigure.GetComponent<Draggable>().isCannon);

        // Fired from the slot onto the tutorial sheep on 14, it empties both that tile and the
        // slot and counts 1 of 5 for quest 4.
        Game.Do("drag left 14");
        Assert.Null(Game.At(14));
        Assert.False(left.isOccupied);
        Assert.Equal("Fire the cannon 5 times", Game.Text("PlayPanel/Quests/Quest1/Description"));
        Assert.Equal("1/5", Game.Text("PlayPanel/Quests/Quest1/Count"));
    }

    [Fact]
    public void TheHandPutsAFigureInTheNextSlotForOneBalloonAndCountsForHandQuests()
    {
        Game.Start(online: true);
        Game.Login();
        // Three balloons, the server currency "BA", are granted between two logins, and the hand
        // spends from that balance.
        PlayFab.PlayFabAdmin.GrantCurrency(Game.Player, "BA", 3);
        Game.Login();
        Game.Do("play");
        Quests.Instance.ActivateQuest(60, 0);
        string next = Game.Next;
        // The hand lifts the sheep on 14 and makes it the next figure, while the figure that was
        // next goes onto the end of prevFigures; one balloon is spent, 3 - 1 = 2, and GodHands
        // shows the same count.
        Game.Do("drag hand 14");
        Assert.Null(Game.At(14));
        Assert.Equal("sheep", Game.Next);
        Assert.Equal(next, SpawnFigure.Instance.prevFigures.Last());
        Assert.Equal(2, Game.Balloons);
        Assert.Equal("2", Game.Manager.GodHands.text);
        Assert.Equal("Move 10 figures with the hand of god", Game.Text("PlayPanel/Quests/Quest1/Description"));
        Assert.Equal("1/10", Game.Text("PlayPanel/Quests/Quest1/Count"));
    }

    [Fact]
    public void TheHandWithoutBalloonsMovesNothing()
    {
        Game.Start();
        Game.Do("play");
        string next = Game.Next;
        // Offline with no balloons, the hand leaves the sheep in place and the next figure
        // unchanged.
        Game.Do("drag hand 14");
        Assert.Equal("sheep", Game.At(14));
        Assert.Equal(next, Game.Next);
    }

    [Fact]
    public void ABoughtSlotKeepsAFigureForLaterAndTheTrialSlotIsTakenBackWhenItsTimeIsUp()
    {
        Game.Start();
        Game.Do("play");
        HolderSlot left = Game.Manager.leftHoldingSlot;
        left.isBought = 1;
        Game.Manager.leftCell.enabled = false;
        Game.Manager.tutHolderTimeSpent = 0;
        // The left slot is bought, leftCell is switched off and the slot's trial is set to 60
        // minutes.
        Game.Manager.HolderSlotTime = System.TimeSpan.FromMinutes(60);
        Game.Next = "sheep";
        Game.Do("drag spawn left");
        Assert.Equal("sheep", left.heldFigureName);
        Assert.Equal("sheep", Game.Manager.LeftSlotFigure.GetComponent<Image>().sprite.name);
        Assert.NotEqual("sheep", Game.Next);
        // Taking the sheep back out of the slot puts it on tile 0 and leaves the slot free again.
        Game.Do("drag left 0");
        Assert.Equal("sheep", Game.At(0));
        Assert.False(left.isOccupied);

        // Moving LastTime back 61 minutes makes more than the trial's 60 minutes pass at the next
        // frames, so within the five seconds the slot is taken back and leftCell is enabled again.
        Game.Manager.LastTime -= System.TimeSpan.FromMinutes(61);
        Game.Do("wait 5");
        Assert.Equal(0, left.isBought);
        Assert.True(Game.Manager.leftCell.enabled);
    }

    [Fact]
    public void ASlotNotBoughtTakesNothing()
    {
        Game.Start();
        Game.Do("play");
        Game.Next = "sheep";
        // Neither slot was bought, so both drops are refused and the sheep stays next.
        Game.Do("drag spawn left", "drag spawn right");
        Assert.False(Game.Manager.leftHoldingSlot.isOccupied);
        Assert.False(Game.Manager.rightHoldingSlot.isOccupied);
        Assert.Equal("sheep", Game.Next);
    }

    [Fact]
    public void TheThirtySixthFigureEndsTheGame()
    {
        Game.Start();
        Game.Do("play");
        Game.Clear();
        // Put only sets tiles and never merges, so holes can fill 0 to 33; the sheep dropped on 34
        // matches none of them, leaving 35 as the last free tile.
        Game.Put("hole", Enumerable.Range(0, 34).ToArray());
        Game.Next = "sheep";
        Game.Do("drag spawn 34");
        Assert.Equal("sheep", Game.At(34));
        Assert.False(Game.Manager.PausePanel.activeSelf);
        Game.Next = "potion";
        Game.Do("drag spawn 35");
        // Filling 35 leaves no empty tile, and the pause panel opens to end the game.
        Assert.True(Game.Manager.PausePanel.activeSelf);
    }

    [Fact]
    public void TheGridSizesItsCellsTheCursorFollowsThePointerAndShinesTurn()
    {
        Game.Start();
        Game.Do("play");
        GameObject board = Game.Find("PlayPanel/Board");
        Assert.Equal(new Vector2(100, 100), board.GetComponent<AutoGridLayout>().cellSize);
        // Six columns of 100-wide cells put tile 0's centre at (-250, 250) and tile 35's at (250,
        // -250) from the board's centre, which is two and a half cells from the middle either way.
        Assert.Equal(new Vector3(-250, 250, 0), Game.Tile(0).transform.localPosition);
        Assert.Equal(new Vector3(250, -250, 0), Game.Tile(35).transform.localPosition);
        ((RectTransform)board.transform).sizeDelta = new Vector2(1200, 600);
        Game.Do("wait 0.1");
        // After the resize to 1200 by 600, the cells become 200 by 100 at the next frame, still
        // six across and six down; tile 1's centre is then -600 + 200 + 100 = -300.
        Assert.Equal(new Vector2(200, 100), board.GetComponent<AutoGridLayout>().cellSize);
        Assert.Equal(-300, Game.Tile(1).transform.localPosition.x);

        Input.mousePosition = new Vector3(300, 700, 0);
        Transform portal = Game.Find("PlayPanel/LeftHoldingSlot/Portal").transform;
        Transform shine = Game.Find("TrophyPanel/Shine").transform;
        float portalAngle = portal.rotation.eulerAngles.z;
        float shineAngle = shine.rotation.eulerAngles.z;
        Game.Do("wait 0.5");
        // Half a second after the pointer moves to (300, 700), the cursor sits at (300, 796), 96
        // units above it, while the slot's portal and the trophy's shine keep turning on their
        // own.
        Assert.Equal(new Vector3(300, 796, 0), Game.Manager.m_cursorRef.transform.position);
        Assert.NotEqual(portalAngle, portal.rotation.eulerAngles.z);
        Assert.NotEqual(shineAngle, shine.rotation.eulerAngles.z);
    }
}
