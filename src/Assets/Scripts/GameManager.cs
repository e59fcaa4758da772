/*
 * Runs a 36-tile merge board along with the timers, the saving and the menu panels around it, and
 * publishes itself through the static Instance. A drop reaches DropUpdate, which starts the
 * GridUpdate coroutine. After a short wait it flood-fills equal neighbours from the dropped tile
 * and merges groups of three or more into the next style, then runs a separate merge for rose
 * tiles. It then moves citizen tiles into free neighbours, turns citizens that cannot move into
 * roses, and ends with ClearTurn resetting the per-turn flags on every tile. Each merge finishes
 * in a delayed coroutine that restyles the surviving tile and tries to merge it again, so chains
 * resolve after the turn flags are already cleared. Board and per-install data are written on
 * pause and quit and read back in Awake and on the first Play, while TimeUpdate counts down the
 * quest, ad and holder-slot timers from wall-clock time.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using Area730.Notifications;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake to the running instance; if more than one GameManager wakes, this holds
    /// whichever ran Awake last.
    /// </summary>
    public static GameManager Instance;

    /// <summary>
    /// Set by Initialize on the first Play. Until then DropUpdate ignores drops and SaveData skips
    /// writing the board file.
    /// </summary>
    public bool isInitialized;
    /// <summary>
    /// Tutorial stage, saved with the user data. While it is 1, the first merge that produces a
    /// potion advances it. While it is 2, the first citizen conversion advances it and grants three
    /// balloons.
    /// </summary>
    public int tutStage = 1;
    public int partTier = 1;
    /// <summary>
    /// Saved with the board. In this class it is only read, in GridUpdate, where a value of 1
    /// pushes the tutorial forward after the turn.
    /// </summary>
    public int CurTurn;
    public Text GodHands;
    public int handsLeft;
    /// <summary>
    /// When true, the next GridUpdate skips the flood fills and merges and only converts the
    /// citizens already queued in citizensToConvert. ClearTurn sets it back to false.
    /// </summary>
    public bool cannonUsed;
    /// <summary>
    /// Filled by ClearTurn by counting occupied tiles. It is zeroed after the check unless all 36
    /// tiles were occupied; in that case the pause panel opens and the count stays at 36.
    /// </summary>
    public int occupiedTiles;

    public bool tutorialDone;
    /// <summary>
    /// Starts true and is cleared by the first drop accepted after initialization. It is written to
    /// the per-install save, so the cleared value survives restarts.
    /// </summary>
    public bool firstTime = true;

    public DataManager m_GameData;
    public PerInstallDataManager m_UserData;
    /// <summary>
    /// Every board tile. LoadData and the starting layouts index it directly from 0 to 35, and
    /// MoveAnimPool is indexed by each tile's own index field, so both lists must cover all 36
    /// positions.
    /// </summary>
    public List<Tile> AllTiles = new List<Tile>();
    /// <summary>
    /// Connected group of equal figures around the last drop, excluding rose and soldier tiles.
    /// UpdateTile fills it and MergeFigures consumes and empties it.
    /// </summary>
    public List<Tile> tilesToMerge = new List<Tile>();
    /// <summary>
    /// The rose-only counterpart of tilesToMerge, filled by UpdateMercTiles and emptied by
    /// MercenaryMerge.
    /// </summary>
    public List<Tile> mercTilesToMerge = new List<Tile>();
    /// <summary>
    /// Occupied tiles flagged isCitizen, rebuilt by UpdateCitizenTiles in AllTiles order. That
    /// order decides which citizen tries to move first.
    /// </summary>
    public List<Tile> citizenTiles = new List<Tile>();
    /// <summary>
    /// Citizens that could not move this turn and did not arrive on their tile this turn.
    /// ConvertCitizens turns each one into a rose and then empties the list.
    /// </summary>
    public List<Tile> citizensToConvert = new List<Tile>();
    /// <summary>
    /// Tile of the latest drop, later reused as the survivor of a merge. A normal merge keeps this
    /// tile's figure and clears the rest of the group.
    /// </summary>
    public Tile lastTile;
    /// <summary>
    /// Seed of the rose flood fill and the tile that survives a rose merge. It is not reset between
    /// turns, so GridUpdate fills from it every turn; UpdateMercTiles simply returns once the tile
    /// no longer holds a rose.
    /// </summary>
    public Tile lastMercTile;
    /// <summary>
    /// Figure name of the merged group, captured in MergeFigures so that AfterMergeSpawn can apply
    /// the next style after its 0.4 s delay.
    /// </summary>
    public string lastTyleType;
    
    public GameObject HomePanel;
    public GameObject PlayPanel;
    public GameObject PausePanel;
    public GameObject ConfirmationPanel;
    public GameObject AchievementPanel;
    public GameObject TutorialPanel;

    /// <summary>
    /// Holder slots beside the board. Their isBought values go into the user save, their held
    /// figures are restored in LoadData, and TimeUpdate reopens the left slot once HolderSlotTime
    /// runs out.
    /// </summary>
    public HolderSlot leftHoldingSlot;
    public HolderSlot rightHoldingSlot;
    /// <summary>
    /// Cell images hidden by Play for slots whose isBought is 1; TimeUpdate re-enables the left one
    /// when the slot is reopened.
    /// </summary>
    public Image leftCell;
    public Image rightCell;

    public GameObject m_cursorRef;
    /// <summary>
    /// Figure images restyled in LoadData when the matching holder slot is occupied.
    /// </summary>
    public GameObject LeftSlotFigure;
    public GameObject RightSlotFigure;

    /// <summary>
    /// Set by LoadData to game.data under Application.persistentDataPath. YesButtonHandler deletes
    /// that file to start a new board.
    /// </summary>
    private string GameDataPath; 
    /// <summary>
    /// Set by LoadUserData and used only to test whether user.data exists before loading.
    /// </summary>
    private string UserDataPath; 

    /// <summary>
    /// Wall-clock time of the latest TimeUpdate, also written to the user save.
    /// </summary>
    public DateTime CurTime;
    /// <summary>
    /// Time of the previous TimeUpdate. It keeps DateTime's default value, year 1, until the first
    /// update finishes, and TimeUpdate uses that to recognise its very first run.
    /// </summary>
    public DateTime LastTime;
    /// <summary>
    /// Absence to subtract from every countdown. TimeUpdate uses it only when it exceeds 10 seconds
    /// and then sets it to zero, so one absence is counted once.
    /// </summary>
    public TimeSpan AppClosedFor;
    /// <summary>
    /// Gap between two TimeUpdate calls, subtracted from each countdown.
    /// </summary>
    public TimeSpan TimeSinceLastUpdate;
    public int timerDecrement;
    /// <summary>
    /// Countdown to the next quest. It is reset to six hours each time it drops below two seconds.
    /// </summary>
    public TimeSpan QuestTime;
    /// <summary>
    /// Countdown that makes AdButton interactable once it drops below two seconds; TimeUpdate never
    /// resets it.
    /// </summary>
    public TimeSpan AdTime;

    /// <summary>
    /// Countdown after which the left holder slot is reopened once, guarded by tutHolderTimeSpent.
    /// </summary>
    public TimeSpan HolderSlotTime;

    [SerializeField]
    private Text MissionTimerText;
    [SerializeField]
    private Text AdTimerText;
    public Button AdButton;

    /// <summary>
    /// Two-digit pieces that TimeUpdate builds for the mission and ad timer labels.
    /// </summary>
    private string QuestminsText = string.Empty;
    private string QuesthoursText = string.Empty;
    private string AdminsText = string.Empty;
    private string AdhoursText = string.Empty;
    private string HolderminsText = string.Empty;
    private string HolderhoursText = string.Empty;

    /// <summary>
    /// Labels filled in Start. Labels 0 and 1 both show panelTexts[0], so panelNames needs five
    /// entries and panelTexts four.
    /// </summary>
    [SerializeField]
    private Text[] panelNames;
    [SerializeField]
    private Text portal1Text;
    [SerializeField]
    private Text portal2Text;
    public string[] panelTexts;
    public string portalBuy;

    public Text offerPanel;

    /// <summary>
    /// Only buttonSource plays one-shots; it borrows the clips of mergeSource and dropSource, so
    /// those two sources only supply clips.
    /// </summary>
    public AudioSource mergeSource;
    public AudioSource dropSource;
    public AudioSource chestSource;
    public AudioSource buttonSource;
    public AudioSource trophySource;
    public AudioSource pickUpSource;
    public AudioSource musicSource;

    public bool OfferLeftActive;
    public bool OfferRightActive;

    /// <summary>
    /// One move overlay per tile, indexed by Tile.index. MoveCitizen activates the overlay at the
    /// citizen's starting tile and points it at the destination.
    /// </summary>
    public List<FigureMoveOverlay> MoveAnimPool;

    /// <summary>
    /// Names already announced by CheckSeen, so each achievement appears only once. The list is
    /// sent to PlayFab on quit.
    /// </summary>
    public List<string> seenPieces;

    /// <summary>
    /// Stays 0 until the timer reopens the left holder slot, then becomes 1 so TimeUpdate does that
    /// only once. The new value is sent to PlayFab.
    /// </summary>
    public int tutHolderTimeSpent;

    /// <summary>
    /// Creates fresh data managers before LoadUserData, so a missing user.data keeps their
    /// defaults. Sets a 30 fps frame-rate target and cancels Android notifications 1 and 2 on every
    /// launch. The board itself is not loaded here; that waits for the first Play.
    /// </summary>
    void Awake()
    {
        Instance = this;
        Application.targetFrameRate = 30;

        CurTime = DateTime.Now;
        TimeSinceLastUpdate = new TimeSpan(0, 0, 0);

        m_GameData = new DataManager();
        m_UserData = new PerInstallDataManager();

        musicSource.Play();
        LoadUserData();

        AndroidNotifications.cancelNotification(1);
        AndroidNotifications.cancelNotification(2);
    }

    /// <summary>
    /// Copies the configured strings into the panel labels and both portal labels once the scene
    /// starts.
    /// </summary>
    void Start()
    {
        panelNames[0].text = panelTexts[0];
        panelNames[1].text = panelTexts[0];
        panelNames[2].text = panelTexts[1];
        panelNames[3].text = panelTexts[2];
        panelNames[4].text = panelTexts[3];
        portal1Text.text = portalBuy;
        portal2Text.text = portalBuy;
    }

    /// <summary>
    /// Used by LoadData when no board save exists, so a new board gets its initial figures.
    /// </summary>
    void StartingLayout()
    {
        LoadStartingLayout();
        GridUpdate();
    }

    /// <summary>
    /// A positive argument sets the stage directly and anything else adds one. For example,
    /// IncrementTutStage(4) gives 4, and IncrementTutStage() from 2 gives 3.
    /// </summary>
    public void IncrementTutStage(int _set = 0)
    {
        if (_set > 0) tutStage = _set;
        else tutStage++;
    }

    public void Initialize()
    {
        isInitialized = true;
    }

    /// <summary>
    /// Runs TimeUpdate at once, then through InvokeRepeating after 0.5 s and every 5 s after that.
    /// Each call adds another repeating schedule.
    /// </summary>
    public void InvokeTime()
    {
        TimeUpdate();
        InvokeRepeating("TimeUpdate", 0.5f, 5f);
    }

    /// <summary>
    /// Entry point for a figure dropped onto a tile; drops are ignored until Initialize has run. A
    /// rose drop also becomes the seed for the rose flood fill.
    /// </summary>
    public void DropUpdate(Tile _tile)
    {
        if (isInitialized)
        {
            lastTile = _tile;
            buttonSource.PlayOneShot(dropSource.clip);
            if (_tile.tileFigureName == "rose")
            {
                lastMercTile = _tile;
            }
            firstTime = false;
            // Evaluation runs as a coroutine so its 0.15 s wait can pass first; DropUpdate itself
            // returns at once.
            StartCoroutine(GridUpdate());
        }
    }

    /// <summary>
    /// Resolves one turn. Without a cannon the order is: normal group, rose group, normal merge,
    /// rose merge, then citizen moves and conversions. ClearTurn runs at the end without waiting
    /// for the merge coroutines, so their follow-ups happen after the turn flags are cleared.
    /// </summary>
    IEnumerator GridUpdate()
    {
        yield return new WaitForSeconds(0.15f);
        if(cannonUsed == true)
        {
            ConvertCitizens();
        }
        else
        {
            // Visited marks are cleared first because a post-merge flood fill that ran after the
            // previous ClearTurn can leave tiles marked. A stale mark would keep those tiles out
            // of this turn's group.
            for (int i = 0; i < AllTiles.Count; i++)
            {
                AllTiles[i].checkedThisTurn = false;
            }
            UpdateTile(lastTile);

            // Null until the first rose is dropped or a citizen is converted.
            if (lastMercTile != null) {
                UpdateMercTiles(lastMercTile);
            }
            MergeFigures();
            MercenaryMerge();
            CitizenUpdate();
        }
        // On turn 1 the tutorial moves on after this drop, whatever was merged.
        if (CurTurn == 1)
        {
            TutorialController.Instance.AddToTutStage();
            TutorialController.Instance.TutorialUpdate();
        }
        ClearTurn();
    }

    /// <summary>
    /// Runs after the merges, which may have cleared tiles, so the citizen list and free neighbours
    /// are rebuilt from current occupancy before anyone moves; trapped citizens are converted last.
    /// </summary>
    void CitizenUpdate()
    {
        UpdateCitizenTiles();
        UpdateCitizens();
        RunMoveAlgorythm();
        ConvertCitizens();
    }

    /// <summary>
    /// Closes a turn: resets every per-tile flag the flood fills and citizen moves use, empties
    /// both group lists, and checks whether the board is full.
    /// </summary>
    void ClearTurn()
    {
        cannonUsed = false;
        for (int i = 0; i < AllTiles.Count; i++)
        {
            AllTiles[i].checkedThisTurn = false;
            AllTiles[i].citizenMovedThisTurn = false;
            AllTiles[i].citizenCheckedThisTurn = false;
            AllTiles[i].rightNeighbourChecked = false;
            AllTiles[i].leftNeighbourChecked = false;
            AllTiles[i].upNeighbourChecked = false;
            AllTiles[i].downNeighbourChecked = false;
        }
        tilesToMerge.Clear();
        mercTilesToMerge.Clear();

        // Counts occupied tiles. For example, 35 occupied tiles leave the counter at 35 before the
        // else branch zeroes it, while 36 opens PausePanel.
        for (int i = 0; i < AllTiles.Count; i++)
        {
            if (AllTiles[i].isOccupied)
            {
                occupiedTiles++;
            }
        }
        if (occupiedTiles == 36)
        {
            PausePanel.SetActive(true);
        }
        else
        {
            occupiedTiles = 0;
        }
    }

    /// <summary>
    /// Depth-first flood fill from _tile over orthogonal neighbours with the same figure name. The
    /// checkedThisTurn mark stops revisits, so each tile joins at most once and recursion is at
    /// most 36 deep. Null, soldier and rose tiles stop the fill at once. Example: a sheep dropped
    /// between two sheep adds itself, then the right and left sheep, giving a group of three.
    /// </summary>
    void UpdateTile(Tile _tile)
    {
        if (_tile.tileFigureName != "soldier" && _tile.tileFigureName != "rose" && _tile.tileFigureName != null && !_tile.checkedThisTurn)
        {
            _tile.checkedThisTurn = true;
            if (!tilesToMerge.Contains(_tile))
            {
                tilesToMerge.Add(_tile);
            }
            // A neighbour joins only if it exists, is occupied and has the same name. The right,
            // left, up, down order changes only the visiting order, not which tiles join.
            if (_tile.rightNeighbourTile != null && _tile.rightNeighbourTile.isOccupied)
            {
                if (_tile.tileFigureName == _tile.rightNeighbourTile.tileFigureName)
                {
                    UpdateTile(_tile.rightNeighbourTile);
                }
            }
            if (_tile.leftNeighbourTile != null && _tile.leftNeighbourTile.isOccupied)
            {
                if (_tile.tileFigureName == _tile.leftNeighbourTile.tileFigureName)
                {
                    UpdateTile(_tile.leftNeighbourTile);

                }
            }
            if (_tile.upNeighBourTile != null && _tile.upNeighBourTile.isOccupied)
            {
                if (_tile.tileFigureName == _tile.upNeighBourTile.tileFigureName)
                {
                    UpdateTile(_tile.upNeighBourTile);
                }
            }
            if (_tile.downNeighbourTile != null && _tile.downNeighbourTile.isOccupied)
            {
                if (_tile.tileFigureName == _tile.downNeighbourTile.tileFigureName)
                {
                    UpdateTile(_tile.downNeighbourTile);
                }
            }
        }
        else
        {
            return;
        }        
    }

    /// <summary>
    /// The same flood fill as UpdateTile, but it only accepts tiles named "rose", so roses never
    /// merge through the normal path.
    /// </summary>
    void UpdateMercTiles(Tile _tile)
    {
        if (_tile.tileFigureName == "rose" && !_tile.checkedThisTurn)
        {
            _tile.checkedThisTurn = true;

            if (!mercTilesToMerge.Contains(_tile))
            {
                mercTilesToMerge.Add(_tile);
            }
            if (_tile.rightNeighbourTile != null && _tile.rightNeighbourTile.isOccupied)
            {
                if (_tile.tileFigureName == _tile.rightNeighbourTile.tileFigureName)
                {
                    UpdateMercTiles(_tile.rightNeighbourTile);
                }
            }
            if (_tile.leftNeighbourTile != null && _tile.leftNeighbourTile.isOccupied)
            {
                if (_tile.tileFigureName == _tile.leftNeighbourTile.tileFigureName)
                {
                    UpdateMercTiles(_tile.leftNeighbourTile);
                }
            }
            if (_tile.upNeighBourTile != null && _tile.upNeighBourTile.isOccupied)
            {
                if (_tile.tileFigureName == _tile.upNeighBourTile.tileFigureName)
                {
                    UpdateMercTiles(_tile.upNeighBourTile);
                }
            }
            if (_tile.downNeighbourTile != null && _tile.downNeighbourTile.isOccupied)
            {
                if (_tile.tileFigureName == _tile.downNeighbourTile.tileFigureName)
                {
                    UpdateMercTiles(_tile.downNeighbourTile);
                }
            }
        }
    }

    /// <summary>
    /// Merges the group UpdateTile collected if it has at least three tiles. Example: three
    /// connected sheep with the drop in the middle all play the merge animation, the two outer
    /// tiles are cleared, and the middle keeps its figure until AfterMergeSpawn restyles it. Groups
    /// of one or two are left untouched.
    /// </summary>
    void MergeFigures()
    {
        if(tilesToMerge.Count >= 3)
        {
            for (int i = 0; i < tilesToMerge.Count; i++)
            {
                // Each tile's first child must carry both a Draggable and an Image.
                tilesToMerge[i].transform.GetChild(0).GetComponent<Draggable>().PlayMergeAnim();
                if (tilesToMerge[i] != lastTile) tilesToMerge[i].ClearTile();
                tilesToMerge[i].checkedThisTurn = false;
                // Returns the figure's colour to opaque white.
                tilesToMerge[i].transform.GetChild(0).GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            }
            buttonSource.PlayOneShot(mergeSource.clip);
            // Captured now because AfterMergeSpawn only reads it after the delay.
            lastTyleType = lastTile.tileFigureName;
            StartCoroutine(AfterMergeSpawn());
        }
        // Emptied even when nothing merged, so the next flood fill starts from an empty list.
        tilesToMerge.Clear();
    }

    /// <summary>
    /// Merges a rose group of three or more. lastMercTile survives, unless it is not in the group;
    /// then the member with the highest tile index is chosen, so a group at indices 7, 13 and 14
    /// keeps tile 14.
    /// </summary>
    void MercenaryMerge()
    {
        if (mercTilesToMerge.Count >= 3)
        {
            if(!mercTilesToMerge.Contains(lastMercTile))
            {
                int topIndex = -1;
                for (int i = 0; i < mercTilesToMerge.Count; i++)
                {
                    if (topIndex < mercTilesToMerge[i].index)
                    {
                        topIndex = mercTilesToMerge[i].index;
                        lastMercTile = mercTilesToMerge[i];
                    }
                }
            }

            for (int i = 0; i < mercTilesToMerge.Count; i++)
            {
                mercTilesToMerge[i].transform.GetChild(0).GetComponent<Draggable>().PlayMergeAnim();
                if (mercTilesToMerge[i] != lastMercTile) mercTilesToMerge[i].ClearTile();
                mercTilesToMerge[i].checkedThisTurn = false;
                mercTilesToMerge[i].transform.GetChild(0).GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            }

            buttonSource.PlayOneShot(mergeSource.clip);
            StartCoroutine(AfterMercMergeSpawn());
        }
        // Resets the marks on every rose group, merged or not, so the flood fill that
        // ConvertCitizens starts later in the same turn can reach these roses again.
        for (int i = 0; i < mercTilesToMerge.Count; i++)
        {
            mercTilesToMerge[i].checkedThisTurn = false;
        }
        mercTilesToMerge.Clear();
    }
    
    /// <summary>
    /// Upgrades the merge survivor after a 0.4 s wait. GridApplyStyle maps each name one style
    /// index higher than RespawnApplyStyle: "sheep" becomes style 2, the one RespawnApplyStyle uses
    /// for "potion". The tile's name is then read back from the new sprite's name, and the potion,
    /// kettle and CheckSeen comparisons below rely on that name.
    /// </summary>
    IEnumerator AfterMergeSpawn()
    {
        yield return new WaitForSeconds(0.4f);
        GridApplyStyle(lastTyleType, lastTile.m_figure);
        lastTile.tileFigureName = lastTile.m_figure.GetComponent<Image>().sprite.name;
        Quests.Instance.UpdateQuests(1);
        Quests.Instance.UpdateQuests(2);
        Quests.Instance.UpdateQuests(3);
        // Passes the new figure's tier to the sharing code and refreshes the screen to share.
        FacebookHandler.Instance.SetFigShareID(lastTile.m_figure.GetComponent<Draggable>().CurTier);
        FacebookHandler.Instance.SetScreenToShare();
        lastTile.isOccupied = true;
        lastTile.TileHighlightTaken();
        CheckSeen(lastTile.tileFigureName);
        // The first potion made while tutStage is 1 advances the tutorial stage. Three balloons
        // are granted only when the device has no network connection.
        if (tutStage == 1 && lastTile.tileFigureName == "potion")
        {
            if (!tutorialDone)
            {
             TutorialController.Instance.AddToTutStage();
             TutorialController.Instance.TutorialUpdate();
            }
            IncrementTutStage();
            if(Application.internetReachability == NetworkReachability.NotReachable)
            {
                PlayFabHandler.Instance.AddBalloons(3);
            }
        }
        if (lastTile.tileFigureName == "kettle")
        {
            Quests.Instance.UpdateQuests(9);
        }
        // The upgraded figure may complete another group, so the survivor is flood-filled and
        // merged again. This can chain through several tiers, each step 0.4 s after the last.
        PostMergeMerge();
    }

    /// <summary>
    /// On the first merge that produces one of the listed names, shows the achievement panel with
    /// that name's reward text and the sprite of lastTile, then records the name. Callers must
    /// point lastTile at the tile holding _figname. Names without a case, such as hole, sheep or
    /// rose, never show a panel.
    /// </summary>
    void CheckSeen(string _figname)
    {
        switch(_figname)
        {
            // Only this case leaves out ReEnableCheck.
            case "potion":
                if (!seenPieces.Contains(_figname))
                {
                    AchievementPanel.SetActive(true);
                    trophySource.Play();
                    AchievementController.Instance.rewardamount.text = "x3";
                    AchievementController.Instance.figure.sprite = lastTile.m_figure.GetComponent<Image>().sprite;
                    seenPieces.Add(_figname);
                }
                    break;
            // The reward text never falls along the run from kettle to alice and along the run
            // from scroll to queen; both runs end at x150.
            case "kettle":
                if (!seenPieces.Contains(_figname))
                {
                    AchievementPanel.SetActive(true);
                    trophySource.Play();
                    AchievementController.Instance.rewardamount.text = "x5";
                    AchievementController.Instance.ReEnableCheck();
                    AchievementController.Instance.figure.sprite = lastTile.m_figure.GetComponent<Image>().sprite;
                    seenPieces.Add(_figname);
                }
                break;
            case "mouse":
                if (!seenPieces.Contains(_figname))
                {
                    AchievementPanel.SetActive(true);
                    trophySource.Play();
                    AchievementController.Instance.rewardamount.text = "x5";
                    AchievementController.Instance.ReEnableCheck();
                    AchievementController.Instance.figure.sprite = lastTile.m_figure.GetComponent<Image>().sprite;
                    seenPieces.Add(_figname);
                }
                break;
            case "dog":
                if (!seenPieces.Contains(_figname))
                {
                    AchievementPanel.SetActive(true);
                    trophySource.Play();
                    AchievementController.Instance.rewardamount.text = "x10";
                    AchievementController.Instance.ReEnableCheck();
                    AchievementController.Instance.figure.sprite = lastTile.m_figure.GetComponent<Image>().sprite;
                    seenPieces.Add(_figname);
                }
                break;
            case "rabbit":
                if (!seenPieces.Contains(_figname))
                {
                    AchievementPanel.SetActive(true);
                    trophySource.Play();
                    AchievementController.Instance.rewardamount.text = "x10";
                    AchievementController.Instance.ReEnableCheck();
                    AchievementController.Instance.figure.sprite = lastTile.m_figure.GetComponent<Image>().sprite;
                    seenPieces.Add(_figname);
                }
                break;
            case "twins":
                if (!seenPieces.Contains(_figname))
                {
                    AchievementPanel.SetActive(true);
                    trophySource.Play();
                    AchievementController.Instance.rewardamount.text = "x15";
                    AchievementController.Instance.ReEnableCheck();
                    AchievementController.Instance.figure.sprite = lastTile.m_figure.GetComponent<Image>().sprite;
                    seenPieces.Add(_figname);
                }
                break;
            case "madhatter":
                if (!seenPieces.Contains(_figname))
                {
                    AchievementPanel.SetActive(true);
                    trophySource.Play();
                    AchievementController.Instance.rewardamount.text = "x15";
                    AchievementController.Instance.ReEnableCheck();
                    AchievementController.Instance.figure.sprite = lastTile.m_figure.GetComponent<Image>().sprite;
                    seenPieces.Add(_figname);
                }
                break;
            case "egg":
                if (!seenPieces.Contains(_figname))
                {
                    AchievementPanel.SetActive(true);
                    trophySource.Play();
                    AchievementController.Instance.rewardamount.text = "x15";
                    AchievementController.Instance.ReEnableCheck();
                    AchievementController.Instance.figure.sprite = lastTile.m_figure.GetComponent<Image>().sprite;
                    seenPieces.Add(_figname);
                }
                break;
            case "caterpillar":
                if (!seenPieces.Contains(_figname))
                {
                    AchievementPanel.SetActive(true);
                    trophySource.Play();
                    AchievementController.Instance.rewardamount.text = "x25";
                    AchievementController.Instance.ReEnableCheck();
                    AchievementController.Instance.figure.sprite = lastTile.m_figure.GetComponent<Image>().sprite;
                    seenPieces.Add(_figname);
                }
                break;
            case "unicorn":
                if (!seenPieces.Contains(_figname))
                {
                    AchievementPanel.SetActive(true);
                    trophySource.Play();
                    AchievementController.Instance.rewardamount.text = "x25";
                    AchievementController.Instance.ReEnableCheck();
                    AchievementController.Instance.figure.sprite = lastTile.m_figure.GetComponent<Image>().sprite;
                    seenPieces.Add(_figname);
                }
                break;
            case "cat":
                if (!seenPieces.Contains(_figname))
                {
                    AchievementPanel.SetActive(true);
                    trophySource.Play();
                    AchievementController.Instance.rewardamount.text = "x50";
                    AchievementController.Instance.ReEnableCheck();
                    AchievementController.Instance.figure.sprite = lastTile.m_figure.GetComponent<Image>().sprite;
                    seenPieces.Add(_figname);
                }
                break;
            case "alicequeen":
                if (!seenPieces.Contains(_figname))
                {
                    AchievementPanel.SetActive(true);
                    trophySource.Play();
                    AchievementController.Instance.rewardamount.text = "x50";
                    AchievementController.Instance.ReEnableCheck();
                    AchievementController.Instance.figure.sprite = lastTile.m_figure.GetComponent<Image>().sprite;
                    seenPieces.Add(_figname);
                }
                break;
            case "alice":
                if (!seenPieces.Contains(_figname))
                {
                    AchievementPanel.SetActive(true);
                    trophySource.Play();
                    AchievementController.Instance.rewardamount.text = "x150";
                    AchievementController.Instance.ReEnableCheck();
                    AchievementController.Instance.figure.sprite = lastTile.m_figure.GetComponent<Image>().sprite;
                    seenPieces.Add(_figname);
                }
                break;
            // These cases cover the names that follow rose in RespawnApplyStyle's numbering, which
            // is where a rose merge leads.
            case "scroll":
                if (!seenPieces.Contains(_figname))
                {
                    AchievementPanel.SetActive(true);
                    trophySource.Play();
                    AchievementController.Instance.ReEnableCheck();
                    AchievementController.Instance.rewardamount.text = "x5";
                    AchievementController.Instance.figure.sprite = lastTile.m_figure.GetComponent<Image>().sprite;
                    seenPieces.Add(_figname);
                }
                break;
            case "sign":
                if (!seenPieces.Contains(_figname))
                {
                    AchievementPanel.SetActive(true);
                    trophySource.Play();
                    AchievementController.Instance.ReEnableCheck();
                    AchievementController.Instance.rewardamount.text = "x5";
                    AchievementController.Instance.figure.sprite = lastTile.m_figure.GetComponent<Image>().sprite;
                    seenPieces.Add(_figname);
                }
                break;
            case "turtle":
                if (!seenPieces.Contains(_figname))
                {
                    AchievementPanel.SetActive(true);
                    trophySource.Play();
                    AchievementController.Instance.ReEnableCheck();
                    AchievementController.Instance.rewardamount.text = "x5";
                    AchievementController.Instance.figure.sprite = lastTile.m_figure.GetComponent<Image>().sprite;
                    seenPieces.Add(_figname);
                }
                break;
            case "walrus":
                if (!seenPieces.Contains(_figname))
                {
                    AchievementPanel.SetActive(true);
                    trophySource.Play();
                    AchievementController.Instance.ReEnableCheck();
                    AchievementController.Instance.rewardamount.text = "x10";
                    AchievementController.Instance.figure.sprite = lastTile.m_figure.GetComponent<Image>().sprite;
                    seenPieces.Add(_figname);
                }
                break;
            case "spider":
                if (!seenPieces.Contains(_figname))
                {
                    AchievementPanel.SetActive(true);
                    trophySource.Play();
                    AchievementController.Instance.ReEnableCheck();
                    AchievementController.Instance.rewardamount.text = "x10";
                    AchievementController.Instance.figure.sprite = lastTile.m_figure.GetComponent<Image>().sprite;
                    seenPieces.Add(_figname);
                }
                break;
            case "castle":
                if (!seenPieces.Contains(_figname))
                {
                    AchievementPanel.SetActive(true);
                    trophySource.Play();
                    AchievementController.Instance.ReEnableCheck();
                    AchievementController.Instance.rewardamount.text = "x15";
                    AchievementController.Instance.figure.sprite = lastTile.m_figure.GetComponent<Image>().sprite;
                    seenPieces.Add(_figname);
                }
                break;
            case "flammingo":
                if (!seenPieces.Contains(_figname))
                {
                    AchievementPanel.SetActive(true);
                    trophySource.Play();
                    AchievementController.Instance.ReEnableCheck();
                    AchievementController.Instance.rewardamount.text = "x25";
                    AchievementController.Instance.figure.sprite = lastTile.m_figure.GetComponent<Image>().sprite;
                    seenPieces.Add(_figname);
                }
                break;
            case "dragon":
                if (!seenPieces.Contains(_figname))
                {
                    AchievementPanel.SetActive(true);
                    trophySource.Play();
                    AchievementController.Instance.ReEnableCheck();
                    AchievementController.Instance.rewardamount.text = "x25";
                    AchievementController.Instance.figure.sprite = lastTile.m_figure.GetComponent<Image>().sprite;
                    seenPieces.Add(_figname);
                }
                break;
            case "sword":
                if (!seenPieces.Contains(_figname))
                {
                    AchievementPanel.SetActive(true);
                    trophySource.Play();
                    AchievementController.Instance.ReEnableCheck();
                    AchievementController.Instance.rewardamount.text = "x25";
                    AchievementController.Instance.figure.sprite = lastTile.m_figure.GetComponent<Image>().sprite;
                    seenPieces.Add(_figname);
                }
                break;
            case "cake":
                if (!seenPieces.Contains(_figname))
                {
                    AchievementPanel.SetActive(true);
                    trophySource.Play();
                    AchievementController.Instance.ReEnableCheck();
                    AchievementController.Instance.rewardamount.text = "x25";
                    AchievementController.Instance.figure.sprite = lastTile.m_figure.GetComponent<Image>().sprite;
                    seenPieces.Add(_figname);
                }
                break;
            case "throne":
                if (!seenPieces.Contains(_figname))
                {
                    AchievementPanel.SetActive(true);
                    trophySource.Play();
                    AchievementController.Instance.ReEnableCheck();
                    AchievementController.Instance.rewardamount.text = "x75";
                    AchievementController.Instance.figure.sprite = lastTile.m_figure.GetComponent<Image>().sprite;
                    seenPieces.Add(_figname);
                }
                break;
            case "knight":
                if (!seenPieces.Contains(_figname))
                {
                    AchievementPanel.SetActive(true);
                    trophySource.Play();
                    AchievementController.Instance.ReEnableCheck();
                    AchievementController.Instance.rewardamount.text = "x100";
                    AchievementController.Instance.figure.sprite = lastTile.m_figure.GetComponent<Image>().sprite;
                    seenPieces.Add(_figname);
                }
                break;
            case "queen":
                if (!seenPieces.Contains(_figname))
                {
                    AchievementPanel.SetActive(true);
                    trophySource.Play();
                    AchievementController.Instance.ReEnableCheck();
                    AchievementController.Instance.rewardamount.text = "x150";
                    AchievementController.Instance.figure.sprite = lastTile.m_figure.GetComponent<Image>().sprite;
                    seenPieces.Add(_figname);
                }
                break;
        }
    }

    /// <summary>
    /// Upgrades the rose-merge survivor after 0.4 s. GridApplyStyle("rose") gives style 16, which
    /// RespawnApplyStyle uses for "scroll". If the tutorial is at stage 5, it advances first.
    /// </summary>
    IEnumerator AfterMercMergeSpawn()
    {
        yield return new WaitForSeconds(0.4f);
        if (TutorialController.Instance.GetTutStage() == 5)
        {
            TutorialController.Instance.AddToTutStage();
            TutorialController.Instance.TutorialUpdate();
        }
        GridApplyStyle("rose", lastMercTile.m_figure);
        lastMercTile.tileFigureName = lastMercTile.m_figure.GetComponent<Image>().sprite.name;
        lastMercTile.isOccupied = true;
        lastMercTile.TileHighlightTaken();
        // Cleared so that PostMergeMerge's flood fill can start from this tile.
        lastMercTile.checkedThisTurn = false;
        // lastTile is repointed so CheckSeen shows this tile's sprite and PostMergeMerge starts
        // from it, letting a rose merge feed into a normal merge.
        lastTile = lastMercTile;
        CheckSeen(lastTile.tileFigureName);
        PostMergeMerge();
    }

    /// <summary>
    /// Re-runs only the normal group search and merge from lastTile; MergeFigures starts
    /// AfterMergeSpawn again if the group reaches three.
    /// </summary>
    void PostMergeMerge()
    {
        UpdateTile(lastTile);
        MergeFigures();
    }

    /// <summary>
    /// Rebuilt from scratch so tiles that moved or were converted since the last call are dropped.
    /// </summary>
    void UpdateCitizenTiles()
    {
        citizenTiles.Clear();
        for(int i = 0; i < AllTiles.Count; i++)
        {
            if(AllTiles[i].isOccupied && AllTiles[i].isCitizen)
            {
                citizenTiles.Add(AllTiles[i]);
            }
        }
    }

    /// <summary>
    /// Recomputes each citizen's free orthogonal neighbours in the order right, left, up, down.
    /// That order fixes which index each direction gets, and MoveCitizen's random buckets pick by
    /// index. It runs again after every move, because a move frees one tile and fills another.
    /// </summary>
    void UpdateCitizens()
    {
        for (int i = 0; i < citizenTiles.Count; i++)
        {
            citizenTiles[i].possibleMoves.Clear();
            if(citizenTiles[i].rightNeighbourTile != null)
            {
                if (!citizenTiles[i].rightNeighbourTile.isOccupied)
                {
                    citizenTiles[i].possibleMoves.Add(citizenTiles[i].rightNeighbourTile);
                }
            }
            if (citizenTiles[i].leftNeighbourTile != null)
            {
                if (!citizenTiles[i].leftNeighbourTile.isOccupied)
                {
                    citizenTiles[i].possibleMoves.Add(citizenTiles[i].leftNeighbourTile);
                }
            }
            if (citizenTiles[i].upNeighBourTile != null)
            {
                if (!citizenTiles[i].upNeighBourTile.isOccupied)
                {
                    citizenTiles[i].possibleMoves.Add(citizenTiles[i].upNeighBourTile);
                }
            }
            if (citizenTiles[i].downNeighbourTile != null)
            {
                if (!citizenTiles[i].downNeighbourTile.isOccupied)
                {
                    citizenTiles[i].possibleMoves.Add(citizenTiles[i].downNeighbourTile);
                }
            }
        }
    }

    /// <summary>
    /// Marks a citizen's possible destination when one of that tile's neighbours, other than the
    /// moving citizen, is a citizen with exactly one possible move.
    /// </summary>
    void CheckIfCitizenMoveWillBlock()
    {
        for (int i = 0; i < citizenTiles.Count; i++)
        {
            for (int j = 0; j < citizenTiles[i].possibleMoves.Count; j++)
            {
                if (citizenTiles[i].possibleMoves[j].rightNeighbourTile != null)
                {
                    if(citizenTiles[i].possibleMoves[j].rightNeighbourTile.isCitizen && citizenTiles[i].possibleMoves[j].rightNeighbourTile.possibleMoves.Count == 1 && citizenTiles[i].possibleMoves[j].rightNeighbourTile != citizenTiles[i])
                    {
                        citizenTiles[i].possibleMoves[j].citizenMoveWillBlock = true;
                    }
                }
                if (citizenTiles[i].possibleMoves[j].leftNeighbourTile != null)
                {
                    if (citizenTiles[i].possibleMoves[j].leftNeighbourTile.isCitizen && citizenTiles[i].possibleMoves[j].leftNeighbourTile.possibleMoves.Count == 1 && citizenTiles[i].possibleMoves[j].leftNeighbourTile != citizenTiles[i])
                    {
                        citizenTiles[i].possibleMoves[j].citizenMoveWillBlock = true;
                    }
                }
                if (citizenTiles[i].possibleMoves[j].upNeighBourTile != null)
                {
                    if (citizenTiles[i].possibleMoves[j].upNeighBourTile.isCitizen && citizenTiles[i].possibleMoves[j].upNeighBourTile.possibleMoves.Count == 1 && citizenTiles[i].possibleMoves[j].upNeighBourTile != citizenTiles[i])
                    {
                        citizenTiles[i].possibleMoves[j].citizenMoveWillBlock = true;
                    }
                }
                if (citizenTiles[i].possibleMoves[j].downNeighbourTile != null)
                {
                    if (citizenTiles[i].possibleMoves[j].downNeighbourTile.isCitizen && citizenTiles[i].possibleMoves[j].downNeighbourTile.possibleMoves.Count == 1 && citizenTiles[i].possibleMoves[j].downNeighbourTile != citizenTiles[i])
                    {
                        citizenTiles[i].possibleMoves[j].citizenMoveWillBlock = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Delegates to MoveCall.
    /// </summary>
    void RunMoveAlgorythm()
    {
        MoveCall();
    }

    /// <summary>
    /// Gives each citizen one chance to move. The isCitizen check skips tiles a recursive move has
    /// already vacated. A tile left this turn and then entered by another citizen still has
    /// citizenCheckedThisTurn set, so MoveCitizen returns false for it; its citizenMovedThisTurn
    /// flag then keeps it out of conversion. The list is rebuilt afterwards to reflect the new
    /// positions.
    /// </summary>
    void MoveCall()
    {
        if(citizenTiles.Count > 0)
        {
            for (int i = 0; i < citizenTiles.Count; i++)
            {
                if (citizenTiles[i].isCitizen)
                {
                    if (MoveCitizen(citizenTiles[i]) == false)
                    {
                        if (citizenTiles[i].citizenMovedThisTurn == false)
                        {
                            if (!citizensToConvert.Contains(citizenTiles[i]))
                            {
                                citizensToConvert.Add(citizenTiles[i]);
                            }
                        }
                    }
                }
            }
            UpdateCitizenTiles();
        }
    }

    /// <summary>
    /// Returns true when t's citizen moved somewhere this call. With one to four free neighbours it
    /// picks one at random and moves. With none it tries to push an adjacent citizen out of the way
    /// first. The per-direction checked flags keep the recursion from revisiting the same neighbour
    /// of t.
    /// </summary>
    bool MoveCitizen(Tile t)
    {
        int dirInt = 0;

        if (t.citizenCheckedThisTurn == false)
        {
            switch (t.possibleMoves.Count)
            {
                // Example: citizen A has no free neighbour, but citizen B on its right has one. B
                // moves, UpdateCitizens then lists B's old tile as A's only move, and the retry on
                // A takes case 1 and returns true.
                case 0:
                    bool canMoveOther = false;
                    if (t.rightNeighbourTile != null && !t.rightNeighbourChecked)
                    {
                        t.rightNeighbourChecked = true;
                        if (t.rightNeighbourTile.isCitizen && !t.rightNeighbourTile.citizenMovedThisTurn && MoveCitizen(t.rightNeighbourTile))
                        {
                            return canMoveOther = MoveCitizen(t);
                        }
                    }
                    if (t.leftNeighbourTile != null && !t.leftNeighbourChecked)
                    {
                        t.leftNeighbourChecked = true;
                        if (t.leftNeighbourTile.isCitizen && !t.leftNeighbourTile.citizenMovedThisTurn && MoveCitizen(t.leftNeighbourTile))
                        {
                            return canMoveOther = MoveCitizen(t);
                        }
                    }
                    if (t.upNeighBourTile != null && !t.upNeighbourChecked)
                    {
                        t.upNeighbourChecked = true;
                        if (t.upNeighBourTile.isCitizen && !t.upNeighBourTile.citizenMovedThisTurn && MoveCitizen(t.upNeighBourTile))
                        {
                            return canMoveOther = MoveCitizen(t);
                        }
                    }
                    if (t.downNeighbourTile != null && !t.downNeighbourChecked)
                    {
                        t.downNeighbourChecked = true;
                        if (t.downNeighbourTile.isCitizen && !t.downNeighbourTile.citizenMovedThisTurn && MoveCitizen(t.downNeighbourTile))
                        {
                            return canMoveOther = MoveCitizen(t);
                        }
                    }
                    // False here means no adjacent citizen could make room for t.
                    return canMoveOther;
                // The only free neighbour is taken. The source is emptied and marked as left this
                // turn; the destination becomes an occupied citizen named "soldier" and is marked
                // as arrived this turn.
                case 1:
                    t.isOccupied = false;
                    t.TileHighlightDefault();
                    t.isCitizen = false;
                    t.tileFigureName = null;
                    t.citizenCheckedThisTurn = true;
                    // The overlay at the source index animates the move toward the destination
                    // tile.
                    MoveAnimPool[t.index].gameObject.SetActive(true);
                    MoveAnimPool[t.index].StartMove(t.possibleMoves[0]);
                    Debug.Log("CitizenMoved" + t.ToString());
                    t.possibleMoves[0].isOccupied = true;
                    t.possibleMoves[0].TileHighlightTaken();
                    t.possibleMoves[0].isCitizen = true;
                    t.possibleMoves[0].citizenMovedThisTurn = true;
                    t.possibleMoves[0].tileFigureName = "soldier";
                    RespawnApplyStyle("soldier", t.possibleMoves[0].m_figure);
                    // The destination is restyled as a soldier and then its image is disabled.
                    t.possibleMoves[0].m_figure.GetComponent<Image>().enabled = false;
                    t.m_figure.GetComponent<Image>().sprite = null;
                    // Occupancy changed, so every citizen's possible moves are recomputed before
                    // the next one moves.
                    UpdateCitizens();
                    return true;
                // Random.Range with integers excludes its upper bound, so dirInt is 1 to 100.
                // Values 51 to 100 pick possibleMoves[0] and 1 to 50 pick [1], an even split.
                case 2:
                    dirInt = UnityEngine.Random.Range(1, 101);
                    if (dirInt > 50)
                    {
                        t.isOccupied = false;
                        t.TileHighlightDefault();
                        t.isCitizen = false;
                        t.tileFigureName = null;
                        t.citizenCheckedThisTurn = true;                        
                        MoveAnimPool[t.index].gameObject.SetActive(true);
                        MoveAnimPool[t.index].StartMove(t.possibleMoves[0]);
                        Debug.Log("CitizenMoved" + t.ToString());
                        t.possibleMoves[0].isOccupied = true;
                        t.possibleMoves[0].TileHighlightTaken();
                        t.possibleMoves[0].isCitizen = true;
                        t.possibleMoves[0].citizenMovedThisTurn = true;
                        t.possibleMoves[0].tileFigureName = "soldier";
                        RespawnApplyStyle("soldier", t.possibleMoves[0].m_figure);
                        t.possibleMoves[0].m_figure.GetComponent<Image>().enabled = false;
                        t.m_figure.GetComponent<Image>().sprite = null;
                    }
                    else
                    {
                        t.isOccupied = false;
                        t.TileHighlightDefault();
                        t.isCitizen = false;
                        t.tileFigureName = null;
                        t.citizenCheckedThisTurn = true;
                        MoveAnimPool[t.index].gameObject.SetActive(true);
                        MoveAnimPool[t.index].StartMove(t.possibleMoves[1]);
                        t.possibleMoves[1].isOccupied = true;
                        t.possibleMoves[1].TileHighlightTaken();
                        t.possibleMoves[1].isCitizen = true;
                        t.possibleMoves[1].citizenMovedThisTurn = true;
                        t.possibleMoves[1].tileFigureName = "soldier";
                        RespawnApplyStyle("soldier", t.possibleMoves[1].m_figure);
                        t.possibleMoves[1].m_figure.GetComponent<Image>().enabled = false;
                        t.m_figure.GetComponent<Image>().sprite = null;
                    }
                    UpdateCitizens();
                    return true;
                // Values 1 to 33 pick possibleMoves[0], 34 to 66 pick [1], and 67 to 100 pick [2],
                // which gives 33, 33 and 34 percent.
                case 3:
                    dirInt = UnityEngine.Random.Range(1, 101);
                    if (dirInt < 34)
                    {
                        t.isOccupied = false;
                        t.TileHighlightDefault();
                        t.isCitizen = false;
                        t.tileFigureName = null;
                        t.citizenCheckedThisTurn = true;
                        MoveAnimPool[t.index].gameObject.SetActive(true);
                        MoveAnimPool[t.index].StartMove(t.possibleMoves[0]);
                        Debug.Log("CitizenMoved" + t.ToString());
                        t.possibleMoves[0].isOccupied = true;
                        t.possibleMoves[0].TileHighlightTaken();
                        t.possibleMoves[0].isCitizen = true;
                        t.possibleMoves[0].citizenMovedThisTurn = true;
                        t.possibleMoves[0].tileFigureName = "soldier";
                        RespawnApplyStyle("soldier", t.possibleMoves[0].m_figure);
                        t.possibleMoves[0].m_figure.GetComponent<Image>().enabled = false;
                        t.m_figure.GetComponent<Image>().sprite = null;
                    }
                    else if (dirInt > 33 && dirInt < 67)
                    {
                        t.isOccupied = false;
                        t.TileHighlightDefault();
                        t.isCitizen = false;
                        t.tileFigureName = null;
                        t.citizenCheckedThisTurn = true;
                        MoveAnimPool[t.index].gameObject.SetActive(true);
                        MoveAnimPool[t.index].StartMove(t.possibleMoves[1]);
                        Debug.Log("CitizenMoved" + t.ToString());
                        t.possibleMoves[1].isOccupied = true;
                        t.possibleMoves[1].TileHighlightTaken();
                        t.possibleMoves[1].isCitizen = true;
                        t.possibleMoves[1].citizenMovedThisTurn = true;
                        t.possibleMoves[1].tileFigureName = "soldier";
                        RespawnApplyStyle("soldier", t.possibleMoves[1].m_figure);
                        t.possibleMoves[1].m_figure.GetComponent<Image>().enabled = false;
                        t.m_figure.GetComponent<Image>().sprite = null;
                    }
                    else
                    {
                        t.isOccupied = false;
                        t.TileHighlightDefault();
                        t.isCitizen = false;
                        t.tileFigureName = null;
                        t.citizenCheckedThisTurn = true;
                        MoveAnimPool[t.index].gameObject.SetActive(true);
                        MoveAnimPool[t.index].StartMove(t.possibleMoves[2]);
                        Debug.Log("CitizenMoved" + t.ToString());
                        t.possibleMoves[2].isOccupied = true;
                        t.possibleMoves[2].TileHighlightTaken();
                        t.possibleMoves[2].isCitizen = true;
                        t.possibleMoves[2].citizenMovedThisTurn = true;
                        t.possibleMoves[2].tileFigureName = "soldier";
                        RespawnApplyStyle("soldier", t.possibleMoves[2].m_figure);
                        t.possibleMoves[2].m_figure.GetComponent<Image>().enabled = false;
                        t.m_figure.GetComponent<Image>().sprite = null;
                    }
                    UpdateCitizens();
                    return true;
                // Four buckets of 25 values each: 1–25, 26–50, 51–75 and 76–100 pick
                // possibleMoves[0] to [3].
                case 4:
                    dirInt = UnityEngine.Random.Range(1, 101);
                    if (dirInt < 26)
                    {
                        t.isOccupied = false;
                        t.TileHighlightDefault();
                        t.isCitizen = false;
                        t.tileFigureName = null;
                        t.citizenCheckedThisTurn = true;
                        MoveAnimPool[t.index].gameObject.SetActive(true);
                        MoveAnimPool[t.index].StartMove(t.possibleMoves[0]);
                        Debug.Log("CitizenMoved" + t.ToString());
                        t.possibleMoves[0].isOccupied = true;
                        t.possibleMoves[0].TileHighlightTaken();
                        t.possibleMoves[0].isCitizen = true;
                        t.possibleMoves[0].citizenMovedThisTurn = true;
                        t.possibleMoves[0].tileFigureName = "soldier";
                        RespawnApplyStyle("soldier", t.possibleMoves[0].m_figure);
                        t.possibleMoves[0].m_figure.GetComponent<Image>().enabled = false;
                        t.m_figure.GetComponent<Image>().sprite = null;
                    }
                    else if (dirInt > 25 && dirInt < 51)
                    {
                        t.isOccupied = false;
                        t.TileHighlightDefault();
                        t.isCitizen = false;
                        t.tileFigureName = null;
                        t.citizenCheckedThisTurn = true;
                        MoveAnimPool[t.index].gameObject.SetActive(true);
                        MoveAnimPool[t.index].StartMove(t.possibleMoves[1]);
                        Debug.Log("CitizenMoved" + t.ToString());
                        t.possibleMoves[1].isOccupied = true;
                        t.possibleMoves[1].TileHighlightTaken();
                        t.possibleMoves[1].isCitizen = true;
                        t.possibleMoves[1].citizenMovedThisTurn = true;
                        t.possibleMoves[1].tileFigureName = "soldier";
                        RespawnApplyStyle("soldier", t.possibleMoves[1].m_figure);
                        t.possibleMoves[1].m_figure.GetComponent<Image>().enabled = false;
                        t.m_figure.GetComponent<Image>().sprite = null;
                    }
                    else if (dirInt > 50 && dirInt < 76)
                    {
                        t.isOccupied = false;
                        t.TileHighlightDefault();
                        t.isCitizen = false;
                        t.tileFigureName = null;
                        t.citizenCheckedThisTurn = true;
                        MoveAnimPool[t.index].gameObject.SetActive(true);
                        MoveAnimPool[t.index].StartMove(t.possibleMoves[2]);
                        Debug.Log("CitizenMoved" + t.ToString());
                        t.possibleMoves[2].isOccupied = true;
                        t.possibleMoves[2].TileHighlightTaken();
                        t.possibleMoves[2].isCitizen = true;
                        t.possibleMoves[2].citizenMovedThisTurn = true;
                        t.possibleMoves[2].tileFigureName = "soldier";
                        RespawnApplyStyle("soldier", t.possibleMoves[2].m_figure);
                        t.possibleMoves[2].m_figure.GetComponent<Image>().enabled = false;
                        t.m_figure.GetComponent<Image>().sprite = null;
                    }
                    else
                    {
                        t.isOccupied = false;
                        t.TileHighlightDefault();
                        t.isCitizen = false;
                        t.tileFigureName = null;
                        t.citizenCheckedThisTurn = true;
                        MoveAnimPool[t.index].gameObject.SetActive(true);
                        MoveAnimPool[t.index].StartMove(t.possibleMoves[3]);
                        Debug.Log("CitizenMoved" + t.ToString());
                        t.possibleMoves[3].isOccupied = true;
                        t.possibleMoves[3].TileHighlightTaken();
                        t.possibleMoves[3].isCitizen = true;
                        t.possibleMoves[3].citizenMovedThisTurn = true;
                        t.possibleMoves[3].tileFigureName = "soldier";
                        RespawnApplyStyle("soldier", t.possibleMoves[3].m_figure);
                        t.possibleMoves[3].m_figure.GetComponent<Image>().enabled = false;
                        t.m_figure.GetComponent<Image>().sprite = null;
                    }
                    UpdateCitizens();
                    return true;
                // UpdateCitizens adds at most four entries, one per neighbour, so this branch only
                // returns false.
                default:
                    return false;
            }
        }
        else
        {
            // A tile whose citizen already left this turn reports no move.
            return false;
        }
    }

    /// <summary>
    /// Turns every queued citizen into a rose: style 15, the index RespawnApplyStyle uses for
    /// "rose", written straight to the tile's first child. Only the last converted tile seeds the
    /// rose flood fill. If two trapped citizens in separate corners convert together, only the
    /// second one's rose group is tested for a merge.
    /// </summary>
    void ConvertCitizens()
    {
        if (citizensToConvert.Count > 0)
        {
            for (int i = 0; i < citizensToConvert.Count; i++)
            {
                GridApplyStyleFromHolder(15, citizensToConvert[i].transform.GetChild(0).gameObject);
                citizensToConvert[i].checkedThisTurn = false;
                citizensToConvert[i].isCitizen = false;
                citizensToConvert[i].tileFigureName = "rose";
                citizenTiles.Remove(citizensToConvert[i]);
                lastMercTile = citizensToConvert[i];
            }
            // The first conversion during tutorial stage 2 advances the stage and grants three
            // balloons.
            if (tutStage == 2)
            {
                IncrementTutStage();
                PlayFabHandler.Instance.AddBalloons(3);
            }
            citizensToConvert.Clear();
            UpdateMercTiles(lastMercTile);
            MercenaryMerge();
        }
    }

    /// <summary>
    /// Schedules the notification from the builder named "WheelNotification"; if no builder has
    /// that name, nothing is scheduled.
    /// </summary>
    public void SetWheelNotification()
    {
        string channelName = "WheelNotification";
        NotificationBuilder nb = AndroidNotifications.GetNotificationBuilderByName(channelName);
        if (nb != null)
        {
            Notification notification = nb.build();
            AndroidNotifications.scheduleNotification(notification);
        }
    }

    /// <summary>
    /// The board file is written only after Initialize, because the board exists only from the
    /// first Play on. User data is always written. Each type is saved with the same bool flag its
    /// loader passes to MySerializer.Load.
    /// </summary>
    void SaveData()
    {
        if (isInitialized)
        {
            m_GameData.SaveData(AllTiles, leftHoldingSlot, rightHoldingSlot, CurTurn, SpawnFigure.Instance.ButtonFigureType);
            MySerializer.Save<DataManager>(m_GameData, false);
        }    
        m_UserData.SaveData(tutStage, firstTime, leftHoldingSlot.isBought, rightHoldingSlot.isBought, CurTime, QuestTime, AdTime, HolderSlotTime);
        MySerializer.Save<PerInstallDataManager>(m_UserData, true);
    }

    /// <summary>
    /// Replaces the default user data from Awake only when user.data exists.
    /// </summary>
    void LoadUserData()
    {
        UserDataPath = Application.persistentDataPath + "/user.data";
        if (File.Exists(UserDataPath))
        {
            m_UserData = MySerializer.Load<PerInstallDataManager>(true);
            m_UserData.LoadData();
        }
    }

    /// <summary>
    /// Restores the saved board, or builds a starting layout when game.data is absent, then shows
    /// the tutorial panel if the tutorial is not done. TutorialUpdate runs in both cases.
    /// </summary>
    void LoadData()
    {
        GameDataPath = Application.persistentDataPath + "/game.data";
        if (File.Exists(GameDataPath))
        {
            m_GameData = MySerializer.Load<DataManager>(false);
            m_GameData.LoadData(AllTiles);
            // Loops over exactly 36 tiles. Restoring uses RespawnApplyStyle, which shows the saved
            // name itself, not the next style as after a merge; restored citizens go back into
            // citizenTiles.
            for (int i = 0; i < 36; i++)
            {
                if (AllTiles[i].isOccupied)
                {
                    RespawnApplyStyle(AllTiles[i].tileFigureName, AllTiles[i].m_figure);
                    AllTiles[i].TileHighlightTaken();
                    if (AllTiles[i].isCitizen)
                    {
                        citizenTiles.Add(AllTiles[i]);
                    }
                }
            }
            if (leftHoldingSlot.isOccupied)
            {
                SpawnFigure.Instance.ButtonApplyStyle(leftHoldingSlot.heldFigureName, LeftSlotFigure);
                // A held figure whose name contains "cannon" gets isCannon set on the slot's
                // second child.
                if (leftHoldingSlot.heldFigureName.Contains("cannon"))
                {
                    leftHoldingSlot.transform.GetChild(1).GetComponent<Draggable>().isCannon = true;
                }
            }
            if (rightHoldingSlot.isOccupied)
            {
                SpawnFigure.Instance.ButtonApplyStyle(rightHoldingSlot.heldFigureName, RightSlotFigure);
                if (rightHoldingSlot.heldFigureName.Contains("cannon"))
                {
                    rightHoldingSlot.transform.GetChild(1).GetComponent<Draggable>().isCannon = true;
                }
            }        
        }
        else
        {
            StartingLayout();
        }
        if (!tutorialDone)
        {
            TutorialPanel.SetActive(true);
        }
        TutorialController.Instance.TutorialUpdate();
    }

    /// <summary>
    /// Going to the background saves; coming back refreshes the countdowns right away instead of
    /// waiting for the next 5 s tick.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            SaveData();
        }
        else
        {
            TimeUpdate();
        }
    }

    /// <summary>
    /// Advances the quest, ad and holder-slot countdowns, then redraws the timer labels. It takes
    /// one of three paths: an absence over 10 s is subtracted once; otherwise the gap since the
    /// previous call is subtracted; on the very first call, when LastTime still has its default
    /// value, QuestTime is set to six hours and nothing is subtracted.
    /// </summary>
    void TimeUpdate()
    {
        CurTime = DateTime.Now;
        if (AppClosedFor.TotalSeconds > 10)
        {
            QuestTime -= AppClosedFor;
            AdTime -= AppClosedFor;
            HolderSlotTime -= AppClosedFor;
            // Subtracting the span from itself leaves zero, so the same absence is never counted
            // twice.
            AppClosedFor -= AppClosedFor;
            // Below two seconds counts as expired. The quest is activated, the countdown restarts
            // at six hours, and a quest notification is scheduled if a builder with that name
            // exists.
            if (QuestTime.TotalSeconds < 2)
            {
                Quests.Instance.ActivateQuest(0, 0);
                QuestTime = new TimeSpan(6, 0, 0);
                string channelName = "QuestNotification";
                NotificationBuilder nb = AndroidNotifications.GetNotificationBuilderByName(channelName);
                if (nb != null)
                {
                    Notification notification = nb.build();
                    AndroidNotifications.scheduleNotification(notification);
                }
            }
            if (AdTime.TotalSeconds < 2)
            {
                AdButton.interactable = true;
            }
            // Reopens the left holder slot once, on the first expiry only, and reports that to
            // PlayFab.
            if (tutHolderTimeSpent == 0 && HolderSlotTime.TotalSeconds < 2)
            {
                tutHolderTimeSpent = 1;
                leftCell.enabled = true;
                leftHoldingSlot.isBought = 0;
                leftHoldingSlot.GetComponent<Button>().enabled = true;
                PlayFabHandler.Instance.UpdateTutHolderSlotSpent(tutHolderTimeSpent);
            }
        }
        else if (LastTime.Year != 1)
        {
            // Example: ticks 5 s apart take 5 s off each countdown; all three keep falling below
            // zero until something resets them.
            TimeSinceLastUpdate = CurTime - LastTime;
            QuestTime -= TimeSinceLastUpdate;
            AdTime -= TimeSinceLastUpdate;
            HolderSlotTime -= TimeSinceLastUpdate;
            if (QuestTime.TotalSeconds < 2)
            {
                Quests.Instance.ActivateQuest(0, 0);
                QuestTime = new TimeSpan(6, 0, 0);
                string channelName = "QuestNotification";
                NotificationBuilder nb = AndroidNotifications.GetNotificationBuilderByName(channelName);
                if (nb != null)
                {
                    Notification notification = nb.build();
                    AndroidNotifications.scheduleNotification(notification);
                }
            }
            if (AdTime.TotalSeconds < 2)
            {
                AdButton.interactable = true;
            }
            if (tutHolderTimeSpent == 0 && HolderSlotTime.TotalSeconds < 2)
            {
                tutHolderTimeSpent = 1;
                leftCell.enabled = true;
                leftHoldingSlot.isBought = 0;
                leftHoldingSlot.GetComponent<Button>().enabled = true;
                PlayFabHandler.Instance.UpdateTutHolderSlotSpent(tutHolderTimeSpent);
            }
        }
        else
        {
            // On the very first run no elapsed time is known, so only the quest countdown is
            // reset.
            QuestTime = new TimeSpan(6, 0, 0);
        }
        LastTime = CurTime;

        // TimeSpan.Minutes is the 0 to 59 component, and negative for a negative span. Below 1,
        // including negative values, it shows "00"; 1 to 9 get a leading zero. Example: 7 minutes
        // gives "07".
        if (QuestTime.Minutes < 10)
        {
            if (QuestTime.Minutes < 1)
            {
                QuestminsText = "00";
            }
            else
            {
                QuestminsText = "0" + QuestTime.Minutes.ToString();
            }
        }
        else
        {
            QuestminsText = QuestTime.Minutes.ToString();
        }

        // Adding "0" in front yields two digits only while Hours is 0 to 9. Example: QuestTime of
        // 5 h 7 min shows "05:07", and a span of minus 30 min shows "00:00".
        if (QuestTime.Hours < 0)
        {
            QuesthoursText = "00";
        }
        else
        {
            QuesthoursText = "0" + QuestTime.Hours.ToString();
        }

        MissionTimerText.text = QuesthoursText + ":" + QuestminsText;

        // Same formatting as the quest timer, applied to AdTime.
        if (AdTime.Minutes < 10)
        {
            if (AdTime.Minutes < 1)
            {
                AdminsText = "00";
            }
            else
            {
                AdminsText = "0" + AdTime.Minutes.ToString();
            }
        }
        else
        {
            AdminsText = AdTime.Minutes.ToString();
        }

        if (AdTime.Hours < 0)
        {
            AdhoursText = "00";
        }
        else
        {
            AdhoursText = "0" + AdTime.Hours.ToString();
        }

        AdTimerText.text = AdhoursText + ":" + AdminsText;
}
    /// <summary>
    /// Saves both data sets, then sends the seen figure names to PlayFab.
    /// </summary>
    void OnApplicationQuit()
    {
        SaveData();
        PlayFabHandler.Instance.SetSeenUserData(seenPieces);
    }

    /// <summary>
    /// Toggles the home panel, restarting the music when it opens. The play and pause panels are
    /// always hidden.
    /// </summary>
    void Home()
    {
        if (HomePanel.activeSelf)
        {
            HomePanel.SetActive(false);
        }
        else
        {
            HomePanel.SetActive(true);
            musicSource.Play();
        }
        PlayPanel.SetActive(false);
        PausePanel.SetActive(false);
    }

    /// <summary>
    /// Toggles the play panel. The first time it opens, it marks the game initialized, loads or
    /// builds the board, refreshes the collection and sets up the holder cells. The music stops and
    /// the home panel is hidden either way.
    /// </summary>
    void Play()
    {
        if (PlayPanel.activeSelf)
        {
            PlayPanel.SetActive(false);
        }
        else
        {
            PlayPanel.SetActive(true);
            if (!isInitialized)
            {
                Initialize();
                LoadData();
                CollectionBox.Instance.UpdateTheCollection();
                leftHoldingSlot.RemoveCell();
                rightHoldingSlot.RemoveCell();
                // Slots with isBought equal to 1 hide their cell image.
                if (leftHoldingSlot.isBought == 1)
                {
                    leftCell.enabled = false;
                }
                if (rightHoldingSlot.isBought == 1)
                {
                    rightCell.enabled = false;
                }
            }
        }
        musicSource.Stop();
        HomePanel.SetActive(false);
    }

    /// <summary>
    /// Toggles the confirmation panel shown before a restart.
    /// </summary>
    void Confirmation()
    {
        if (ConfirmationPanel.activeSelf)
        {
            ConfirmationPanel.SetActive(false);
        }
        else
        {
            ConfirmationPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Home always hides PlayPanel, so the following Play call always opens it. The result is the
    /// play panel shown, the home panel hidden and the music stopped.
    /// </summary>
    public void PlayButtonHandler()
    {
        ButtonSound();
        Home();
        Play();
    }

    /// <summary>
    /// Passes _ret through to the Facebook login unchanged.
    /// </summary>
    public void FacebookLoginButtonHandler(int _ret)
    {
        FacebookHandler.Instance.FBLogin(_ret);
        ButtonSound();
    }

    /// <summary>
    /// Plays the click and asks AppodealHandler to show a rewarded video.
    /// </summary>
    public void BuyHandOfGodOneButtonHandler()
    {
        ButtonSound();
        AppodealHandler.Instance.ShowRewardedVideo();
    }

    public void HomeButtonHandler()
    {
        Home();
        ButtonSound();
    }

    public void RestartButtonHandler()
    {
        Confirmation();
        ButtonSound();
    }

    /// <summary>
    /// Restarts the board but keeps the user data: game.data is deleted and user data is saved
    /// first. SceneManager.LoadScene completes on a later frame, so the LoadData call after it
    /// still runs in the current scene; with the save just deleted, it takes the StartingLayout
    /// path.
    /// </summary>
    public void YesButtonHandler()
    {
        ButtonSound();
        Confirmation();
        File.Delete(GameDataPath);
        m_UserData.SaveData(tutStage, firstTime, leftHoldingSlot.isBought, rightHoldingSlot.isBought, CurTime, QuestTime, AdTime, HolderSlotTime);
        MySerializer.Save<PerInstallDataManager>(m_UserData, true);
        SceneManager.LoadScene("MainScene");
        LoadData();
    }

    public void NoButtonHandler()
    {
        ButtonSound();
        Confirmation();
    }

    /// <summary>
    /// Plays buttonSource's own clip; the drop and merge sounds go through the same source with
    /// other clips.
    /// </summary>
    public void ButtonSound()
    {
        buttonSource.PlayOneShot(buttonSource.clip);
    }

    /// <summary>
    /// Places hole and sheep figures on fixed tile indices. Before the tutorial is done, one fixed
    /// layout is used; afterwards one of five preset layouts is picked at random. Styles come from
    /// RespawnApplyStyle, so each tile shows exactly the name it is given.
    /// </summary>
    void LoadStartingLayout()
    {
        if (!tutorialDone)
        {
            RespawnApplyStyle("hole", AllTiles[2].m_figure);
            AllTiles[2].isOccupied = true;
            AllTiles[2].tileFigureName = "hole";
            RespawnApplyStyle("hole", AllTiles[10].m_figure);
            AllTiles[10].isOccupied = true;
            AllTiles[10].tileFigureName = "hole";
            RespawnApplyStyle("hole", AllTiles[11].m_figure);
            AllTiles[11].isOccupied = true;
            AllTiles[11].tileFigureName = "hole";
            RespawnApplyStyle("hole", AllTiles[12].m_figure);
            AllTiles[12].isOccupied = true;
            AllTiles[12].tileFigureName = "hole";
            RespawnApplyStyle("sheep", AllTiles[14].m_figure);
            AllTiles[14].isOccupied = true;
            AllTiles[14].tileFigureName = "sheep";
            RespawnApplyStyle("hole", AllTiles[15].m_figure);
            AllTiles[15].isOccupied = true;
            AllTiles[15].tileFigureName = "hole";
            RespawnApplyStyle("hole", AllTiles[18].m_figure);
            AllTiles[18].isOccupied = true;
            AllTiles[18].tileFigureName = "hole";
            RespawnApplyStyle("hole", AllTiles[20].m_figure);
            AllTiles[20].isOccupied = true;
            AllTiles[20].tileFigureName = "hole";
            RespawnApplyStyle("hole", AllTiles[29].m_figure);
            AllTiles[29].isOccupied = true;
            AllTiles[29].tileFigureName = "hole";
            RespawnApplyStyle("hole", AllTiles[30].m_figure);
            AllTiles[30].isOccupied = true;
            AllTiles[30].tileFigureName = "hole";
            RespawnApplyStyle("hole", AllTiles[31].m_figure);
            AllTiles[31].isOccupied = true;
            AllTiles[31].tileFigureName = "hole";
            RespawnApplyStyle("hole", AllTiles[34].m_figure);
            AllTiles[34].isOccupied = true;
            AllTiles[34].tileFigureName = "hole";
        }
        else
        {
            // Random.Range with integers excludes its upper bound, so randLayout is 1 to 5 and
            // each layout has a one-in-five chance.
            int randLayout = UnityEngine.Random.Range(1, 6);
            if (randLayout == 1)
            {
                RespawnApplyStyle("hole", AllTiles[2].m_figure);
                AllTiles[2].isOccupied = true;
                AllTiles[2].tileFigureName = "hole";
                RespawnApplyStyle("hole", AllTiles[22].m_figure);
                AllTiles[22].isOccupied = true;
                AllTiles[22].tileFigureName = "hole";
                RespawnApplyStyle("hole", AllTiles[27].m_figure);
                AllTiles[27].isOccupied = true;
                AllTiles[27].tileFigureName = "hole";
                RespawnApplyStyle("sheep", AllTiles[23].m_figure);
                AllTiles[23].isOccupied = true;
                AllTiles[23].tileFigureName = "sheep";
                RespawnApplyStyle("hole", AllTiles[10].m_figure);
                AllTiles[10].isOccupied = true;
                AllTiles[10].tileFigureName = "hole";
                RespawnApplyStyle("hole", AllTiles[14].m_figure);
                AllTiles[14].isOccupied = true;
                AllTiles[14].tileFigureName = "hole";
            }
            else if (randLayout == 2)
            {
                RespawnApplyStyle("rose", AllTiles[14].m_figure);
                AllTiles[14].isOccupied = true;
                AllTiles[14].tileFigureName = "rose";
                RespawnApplyStyle("hole", AllTiles[27].m_figure);
                AllTiles[27].isOccupied = true;
                AllTiles[27].tileFigureName = "hole";
                RespawnApplyStyle("hole", AllTiles[26].m_figure);
                AllTiles[26].isOccupied = true;
                AllTiles[26].tileFigureName = "hole";
                RespawnApplyStyle("sheep", AllTiles[23].m_figure);
                AllTiles[23].isOccupied = true;
                AllTiles[23].tileFigureName = "sheep";
                RespawnApplyStyle("hole", AllTiles[9].m_figure);
                AllTiles[9].isOccupied = true;
                AllTiles[9].tileFigureName = "hole";
            }
            else if (randLayout == 3)
            {
                RespawnApplyStyle("hole", AllTiles[15].m_figure);
                AllTiles[15].isOccupied = true;
                AllTiles[15].tileFigureName = "hole";
                RespawnApplyStyle("sheep", AllTiles[19].m_figure);
                AllTiles[19].isOccupied = true;
                AllTiles[19].tileFigureName = "sheep";
                RespawnApplyStyle("hole", AllTiles[2].m_figure);
                AllTiles[2].isOccupied = true;
                AllTiles[2].tileFigureName = "hole";
                RespawnApplyStyle("hole", AllTiles[8].m_figure);
                AllTiles[8].isOccupied = true;
                AllTiles[8].tileFigureName = "hole";
                RespawnApplyStyle("sheep", AllTiles[20].m_figure);
                AllTiles[20].isOccupied = true;
                AllTiles[20].tileFigureName = "sheep";
            }
            else if (randLayout == 4)
            {
                RespawnApplyStyle("sheep", AllTiles[24].m_figure);
                AllTiles[24].isOccupied = true;
                AllTiles[24].tileFigureName = "sheep";
                RespawnApplyStyle("hole", AllTiles[18].m_figure);
                AllTiles[18].isOccupied = true;
                AllTiles[18].tileFigureName = "hole";
                RespawnApplyStyle("hole", AllTiles[16].m_figure);
                AllTiles[16].isOccupied = true;
                AllTiles[16].tileFigureName = "hole";
                RespawnApplyStyle("potion", AllTiles[22].m_figure);
                AllTiles[22].isOccupied = true;
                AllTiles[22].tileFigureName = "potion";
                RespawnApplyStyle("hole", AllTiles[13].m_figure);
                AllTiles[13].isOccupied = true;
                AllTiles[13].tileFigureName = "hole";
            }
            else if (randLayout == 5)
            {
                RespawnApplyStyle("hole", AllTiles[19].m_figure);
                AllTiles[19].isOccupied = true;
                AllTiles[19].tileFigureName = "hole";
                RespawnApplyStyle("sheep", AllTiles[20].m_figure);
                AllTiles[20].isOccupied = true;
                AllTiles[20].tileFigureName = "sheep";
                RespawnApplyStyle("hole", AllTiles[28].m_figure);
                AllTiles[28].isOccupied = true;
                AllTiles[28].tileFigureName = "hole";
                RespawnApplyStyle("hole", AllTiles[30].m_figure);
                AllTiles[30].isOccupied = true;
                AllTiles[30].tileFigureName = "hole";
                RespawnApplyStyle("kettle", AllTiles[31].m_figure);
                AllTiles[31].isOccupied = true;
                AllTiles[31].tileFigureName = "kettle";
            }
        }
    }

    /// <summary>
    /// Applies the style that follows figurine: every case uses an index one above
    /// RespawnApplyStyle's index for the same name. Example: "kettle" gives 4, the index
    /// RespawnApplyStyle uses for "mouse". Used only for merge results.
    /// </summary>
    public void GridApplyStyle(string figurine, GameObject _fig)
    {
        switch (figurine)
        {
            case "hole":
                GridApplyStyleFromHolder(1, _fig);
                break;
            case "sheep":
                GridApplyStyleFromHolder(2, _fig);
                break;
            case "potion":
                GridApplyStyleFromHolder(3, _fig);
                break;
            case "kettle":
                GridApplyStyleFromHolder(4, _fig);
                break;
            case "mouse":
                GridApplyStyleFromHolder(5, _fig);
                break;
            case "dog":
                GridApplyStyleFromHolder(6, _fig);
                break;
            case "rabbit":
                GridApplyStyleFromHolder(7, _fig);
                break;
            case "twins":
                GridApplyStyleFromHolder(8, _fig);
                break;
            case "madhatter":
                GridApplyStyleFromHolder(9, _fig);
                break;
            case "egg":
                GridApplyStyleFromHolder(10, _fig);
                break;
            case "caterpillar":
                GridApplyStyleFromHolder(11, _fig);
                break;
            case "unicorn":
                GridApplyStyleFromHolder(12, _fig);
                break;
            case "cat":
                GridApplyStyleFromHolder(13, _fig);
                break;
            case "alicequeen":
                GridApplyStyleFromHolder(14, _fig);
                break;
            case "alice":
                GridApplyStyleFromHolder(15, _fig);
                break;
            case "rose":
                GridApplyStyleFromHolder(16, _fig);
                break;
            case "scroll":
                GridApplyStyleFromHolder(17, _fig);
                break;
            case "sign":
                GridApplyStyleFromHolder(18, _fig);
                break;
            case "turtle":
                GridApplyStyleFromHolder(19, _fig);
                break;
            case "walrus":
                GridApplyStyleFromHolder(20, _fig);
                break;
            case "spider":
                GridApplyStyleFromHolder(21, _fig);
                break;
            case "castle":
                GridApplyStyleFromHolder(22, _fig);
                break;
            case "flammingo":
                GridApplyStyleFromHolder(23, _fig);
                break;
            case "dragon":
                GridApplyStyleFromHolder(24, _fig);
                break;
            case "sword":
                GridApplyStyleFromHolder(25, _fig);
                break;
            case "cake":
                GridApplyStyleFromHolder(26, _fig);
                break;
            case "throne":
                GridApplyStyleFromHolder(27, _fig);
                break;
            case "knight":
                GridApplyStyleFromHolder(28, _fig);
                break;
            case "queen":
                GridApplyStyleFromHolder(29, _fig);
                break;
            // "cannon", "soldier" and unknown names land here, log an error and leave the figure
            // unchanged.
            default:
                Debug.LogError("Wrong type of figurine. Cannot apply button style from styleholder.");
                break;
        }
    }

    /// <summary>
    /// Copies the icon and the tier from TileStyleHolder's entry. index must be within TileStyles,
    /// and _fig needs both an Image and a Draggable.
    /// </summary>
    void GridApplyStyleFromHolder(int index, GameObject _fig)
    {
        _fig.GetComponent<Image>().sprite = TileStyleHolder.Instance.TileStyles[index].Icon;
        _fig.GetComponent<Draggable>().CurTier = TileStyleHolder.Instance.TileStyles[index].Tier;
    }

    /// <summary>
    /// Applies the style of figurine itself, from index 0 for "hole" to 30 for "soldier"; "cannon"
    /// and "soldier" exist only in this mapping. Used when restoring, building layouts and moving
    /// citizens. The tier is set too, because it routes through GridApplyStyleFromHolder.
    /// </summary>
    public void RespawnApplyStyle(string figurine, GameObject _fig)
    {
        switch (figurine)
        {
            case "hole":
                GridApplyStyleFromHolder(0, _fig);
                break;
            case "sheep":
                GridApplyStyleFromHolder(1, _fig);
                break;
            case "potion":
                GridApplyStyleFromHolder(2, _fig);
                break;
            case "kettle":
                GridApplyStyleFromHolder(3, _fig);
                break;
            case "mouse":
                GridApplyStyleFromHolder(4, _fig);
                break;
            case "dog":
                GridApplyStyleFromHolder(5, _fig);
                break;
            case "rabbit":
                GridApplyStyleFromHolder(6, _fig);
                break;
            case "twins":
                GridApplyStyleFromHolder(7, _fig);
                break;
            case "madhatter":
                GridApplyStyleFromHolder(8, _fig);
                break;
            case "egg":
                GridApplyStyleFromHolder(9, _fig);
                break;
            case "caterpillar":
                GridApplyStyleFromHolder(10, _fig);
                break;
            case "unicorn":
                GridApplyStyleFromHolder(11, _fig);
                break;
            case "cat":
                GridApplyStyleFromHolder(12, _fig);
                break;
            case "alicequeen":
                GridApplyStyleFromHolder(13, _fig);
                break;
            case "alice":
                GridApplyStyleFromHolder(14, _fig);
                break;
            case "rose":
                GridApplyStyleFromHolder(15, _fig);
                break;
            case "scroll":
                GridApplyStyleFromHolder(16, _fig);
                break;
            case "sign":
                GridApplyStyleFromHolder(17, _fig);
                break;
            case "turtle":
                GridApplyStyleFromHolder(18, _fig);
                break;
            case "walrus":
                GridApplyStyleFromHolder(19, _fig);
                break;
            case "spider":
                GridApplyStyleFromHolder(20, _fig);
                break;
            case "castle":
                GridApplyStyleFromHolder(21, _fig);
                break;
            case "flammingo":
                GridApplyStyleFromHolder(22, _fig);
                break;
            case "dragon":
                GridApplyStyleFromHolder(23, _fig);
                break;
            case "sword":
                GridApplyStyleFromHolder(24, _fig);
                break;
            case "cake":
                GridApplyStyleFromHolder(25, _fig);
                break;
            case "throne":
                GridApplyStyleFromHolder(26, _fig);
                break;
            case "knight":
                GridApplyStyleFromHolder(27, _fig);
                break;
            case "queen":
                GridApplyStyleFromHolder(28, _fig);
                break;
            case "cannon":
                GridApplyStyleFromHolder(29, _fig);
                break;
            case "soldier":
                GridApplyStyleFromHolder(30, _fig);
                break;
            default:
                Debug.LogError("Wrong type of figurine. Cannot apply button style from styleholder.");
                break;
        }
    }

    /// <summary>
    /// Sets only the sprite; unlike GridApplyStyleFromHolder, it leaves the Draggable tier
    /// unchanged.
    /// </summary>
    void RespawnApplyStyleFromHolder(int index, GameObject _fig)
    {
        _fig.GetComponent<Image>().sprite = TileStyleHolder.Instance.TileStyles[index].Icon;
    }
}
