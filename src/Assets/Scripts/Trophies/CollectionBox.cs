/*
 * Tracks collectible figure parts and lets the player turn a full set into a figure on the board.
 * Each FigurePart holds three part counts and their targets. UpdateTheCollection rewrites the
 * have/need labels, unlocks figures whose three counts all meet their targets, and raises
 * GameManager.partTier as pairs of figures are seen. The Collect handlers spend one of each part,
 * spawn the figure through SpawnFigure, report to Quests and then refresh, while the forward and
 * back buttons page through three boxes.
 */
using UnityEngine;
using UnityEngine.UI;

// Shall I present to you the Figure Part Class where the "collectible pieces are created". Forgive me it's not the cleanest.
[System.Serializable]
public class FigurePart
{
    /// <summary>
    /// Three part icons plus the whole figure, which is dimmed until ready and hidden until seen.
    /// </summary>
    public Image figurePart1;
    public Image figurePart2;
    public Image figurePart3;
    public Image figureWhole;
    public Text closed;
    public Button figureCollect;

    public Text parts1;
    public Text parts2;
    public Text parts3;

    /// <summary>
    /// Current counts against their targets; the labels show them as amount/needed, such as 2/3.
    /// </summary>
    public int parts1Amount;
    public int parts2Amount;
    public int parts3Amount;
    public int parts1Needed;
    public int parts2Needed;
    public int parts3Needed;

    /// <summary>
    /// ready is recomputed on every refresh, but seen is only ever set to true in this code, so a
    /// figure stays visible after its parts are spent.
    /// </summary>
    public bool ready;
    public bool seen;
}


/// <summary>
/// Relies on FigureParts having at least 12 entries: the tier checks read indices 0 to 9, and the
/// Collect handlers index up to 11.
/// </summary>
public class CollectionBox : MonoBehaviour
{
    public static CollectionBox Instance;

    // Present the FigurePart
    public FigurePart[] FigureParts;

    // Handles which figure part display should show
    public GameObject box1;
    public GameObject box2;
    public GameObject box3;

    // Shows the page numbers
    public Text pageNumbers;

    // A notification that shows when a part is ready to be collected
    public Image collectNotif;

    private void Awake()
    {
        Instance = this;
    }

    // Shall I present the Dropping Logic of a ...Figure Piece
    public void PartDropped()
    {
        UpdateTheCollection();
    }

    // Stop the presses, I'm updating the collection
    public void UpdateTheCollection()
    {
        for (int i = 0; i < FigureParts.Length; i++)
        {
            FigureParts[i].parts1.text = FigureParts[i].parts1Amount.ToString() + "/" + FigureParts[i].parts1Needed.ToString();
            FigureParts[i].parts2.text = FigureParts[i].parts2Amount.ToString() + "/" + FigureParts[i].parts2Needed.ToString();
            FigureParts[i].parts3.text = FigureParts[i].parts3Amount.ToString() + "/" + FigureParts[i].parts3Needed.ToString();

            // Checks if the parts needed for the magic are present in the amount hoarded.
            // Otherwise the magic figure is locked.
            if (FigureParts[i].parts1Amount >= FigureParts[i].parts1Needed &&
                FigureParts[i].parts2Amount >= FigureParts[i].parts2Needed &&
                FigureParts[i].parts3Amount >= FigureParts[i].parts3Needed)
            {
                // Reached only when all three counts meet their targets. Counts 3, 2, 1 against
                // targets 3, 2, 2 go to the else branch instead and dim the figure to alpha 0.6,
                // since one short part is enough.
                FigureParts[i].figureCollect.interactable = true;
                FigureParts[i].ready = true;
                FigureParts[i].seen = true;
                FigureParts[i].figureWhole.color = new Color(1, 1, 1, 1);
                // The notification is only switched on here, never off, so once any figure is
                // ready it stays lit until a Collect handler clears it.
                collectNotif.enabled = true;
            }
            else
            {
                FigureParts[i].figureCollect.interactable = false;
                FigureParts[i].ready = false;
                FigureParts[i].figureWhole.color = new Color(1, 1, 1, 0.6f);
            }
            // Seen is the optical illusion for the magic figure. If parts remain
            if (FigureParts[i].seen)
            {
                FigureParts[i].closed.enabled = false;
                FigureParts[i].figureWhole.enabled = true;
                FigureParts[i].figureCollect.GetComponent<Image>().enabled = true;
            }
            else
            {
                // Unseen figures hide the whole image and the button image, while the closed label
                // keeps whatever state it had.
                FigureParts[i].figureWhole.enabled = false;
                FigureParts[i].figureCollect.GetComponent<Image>().enabled = false;
            }
        }

        // Checks which part tier is held. Were the tables turned on this logic earlier...
        if (FigureParts[0].seen && FigureParts[1].seen && GameManager.Instance.partTier < 2)
        {
            // Each pair of seen figures lifts partTier to a floor, and these checks are
            // independent and only ever raise it. Scroll and kettle give 2, sign and mouse 3,
            // turtle and dog 4, walrus and rabbit 5, spider and twins 6. With sign and mouse seen
            // but not the first pair, the tier jumps straight to 3.
            GameManager.Instance.partTier = 2;
        }
        if (FigureParts[2].seen && FigureParts[3].seen && GameManager.Instance.partTier < 3)
        {
            GameManager.Instance.partTier = 3;
        }
        if (FigureParts[4].seen && FigureParts[5].seen && GameManager.Instance.partTier < 4)
        {
            GameManager.Instance.partTier = 4;
        }
        if (FigureParts[6].seen && FigureParts[7].seen && GameManager.Instance.partTier < 5)
        {
            GameManager.Instance.partTier = 5;
        }
        if (FigureParts[8].seen && FigureParts[9].seen && GameManager.Instance.partTier < 6)
        {
            GameManager.Instance.partTier = 6;
        }
    }

    // A handler for collection forward button
    public void CollectionForwardButtonHandler()
    {
        // The sound plays on every press, even on the last page, where nothing changes.
        GameManager.Instance.buttonSource.PlayOneShot(GameManager.Instance.buttonSource.clip);
        // Moves one page per press: box1 goes to box2, box2 goes to box3, and box3 stays.
        if (box1.activeSelf)
        {
            box1.SetActive(false);
            box2.SetActive(true);
            pageNumbers.text = "2/3";
        }
        else if (box2.activeSelf)
        {
            box2.SetActive(false);
            box3.SetActive(true);
            pageNumbers.text = "3/3";
        }
    }

    // A handler for collection backward button
    public void CollectionBackwardButtonHandler()
    {
        GameManager.Instance.buttonSource.PlayOneShot(GameManager.Instance.buttonSource.clip);
        // Mirrors the forward handler: box3 goes to box2, box2 goes to box1, and box1 stays.
        if (box3.activeSelf)
        {
            box3.SetActive(false);
            box2.SetActive(true);
            pageNumbers.text = "2/3";
        }
        else if (box2.activeSelf)
        {
            box2.SetActive(false);
            box1.SetActive(true);
            pageNumbers.text = "1/3";
        }
    }

    #region// Handling Figure complete animations and reducing part counts related and returning the "corresponding item to the player"

    /// <summary>
    /// Call only while this figure is ready. The figureCollect button enforces this by being
    /// interactable only then; the handler itself does not check.
    /// </summary>
    public void CollectScrollButtonHandler()
    {
        Quests.Instance.UpdateQuests(7); // 7 = Magic
        Quests.Instance.UpdateQuests(8); // 8 = Combine any
        SpawnFigure.Instance.CreateNext("scroll", 1);
        // Example: 3/3, 2/2, 1/1 become 2/3, 1/2, 0/1, so the figure drops back to not ready on
        // the refresh.
        FigureParts[0].parts1Amount--;
        FigureParts[0].parts2Amount--;
        FigureParts[0].parts3Amount--;
        // Cleared before the refresh so that UpdateTheCollection can switch it back on if this or
        // another figure is still ready.
        collectNotif.enabled = false;
        UpdateTheCollection();
    }

    public void CollectKettleButtonHandler()
    {
        Quests.Instance.UpdateQuests(7);
        Quests.Instance.UpdateQuests(8);
        SpawnFigure.Instance.CreateNext("kettle", 1);
        FigureParts[1].parts1Amount--;
        FigureParts[1].parts2Amount--;
        FigureParts[1].parts3Amount--;
        collectNotif.enabled = false;
        UpdateTheCollection();
    }

    public void CollectSignButtonHandler()
    {
        Quests.Instance.UpdateQuests(7);
        Quests.Instance.UpdateQuests(8);
        SpawnFigure.Instance.CreateNext("sign", 1);
        FigureParts[2].parts1Amount--;
        FigureParts[2].parts2Amount--;
        FigureParts[2].parts3Amount--;
        collectNotif.enabled = false;
        UpdateTheCollection();
    }

    public void CollectMouseButtonHandler()
    {
        Quests.Instance.UpdateQuests(7);
        Quests.Instance.UpdateQuests(8);
        SpawnFigure.Instance.CreateNext("mouse", 1);
        FigureParts[3].parts1Amount--;
        FigureParts[3].parts2Amount--;
        FigureParts[3].parts3Amount--;
        collectNotif.enabled = false;
        UpdateTheCollection();
    }

    public void CollectTurtleButtonHandler()
    {
        Quests.Instance.UpdateQuests(7);
        Quests.Instance.UpdateQuests(8);
        SpawnFigure.Instance.CreateNext("turtle", 1);
        FigureParts[4].parts1Amount--;
        FigureParts[4].parts2Amount--;
        FigureParts[4].parts3Amount--;
        collectNotif.enabled = false;
        UpdateTheCollection();
    }

    /// <summary>
    /// Dog sits at index 5, so it pairs with turtle at index 4 for tier 4.
    /// </summary>
    public void CollectDogButtonHandler()
    {
        Quests.Instance.UpdateQuests(7);
        Quests.Instance.UpdateQuests(8);
        SpawnFigure.Instance.CreateNext("dog", 1);
        FigureParts[5].parts1Amount--;
        FigureParts[5].parts2Amount--;
        FigureParts[5].parts3Amount--;
        collectNotif.enabled = false;
        UpdateTheCollection();
    }

    public void CollectWalrusButtonHandler()
    {
        Quests.Instance.UpdateQuests(7);
        Quests.Instance.UpdateQuests(8);
        SpawnFigure.Instance.CreateNext("walrus", 1);
        FigureParts[6].parts1Amount--;
        FigureParts[6].parts2Amount--;
        FigureParts[6].parts3Amount--;
        collectNotif.enabled = false;
        UpdateTheCollection();
    }

    public void CollectRabbitButtonHandler()
    {
        Quests.Instance.UpdateQuests(7);
        Quests.Instance.UpdateQuests(8);
        SpawnFigure.Instance.CreateNext("rabbit", 1);
        FigureParts[7].parts1Amount--;
        FigureParts[7].parts2Amount--;
        FigureParts[7].parts3Amount--;
        collectNotif.enabled = false;
        UpdateTheCollection();
    }

    public void CollectSpiderButtonHandler()
    {
        Quests.Instance.UpdateQuests(7);
        Quests.Instance.UpdateQuests(8);
        SpawnFigure.Instance.CreateNext("spider", 1);
        FigureParts[8].parts1Amount--;
        FigureParts[8].parts2Amount--;
        FigureParts[8].parts3Amount--;
        collectNotif.enabled = false;
        UpdateTheCollection();
    }

    public void CollectTwinsButtonHandler()
    {
        Quests.Instance.UpdateQuests(7);
        Quests.Instance.UpdateQuests(8);
        SpawnFigure.Instance.CreateNext("twins", 1);
        FigureParts[9].parts1Amount--;
        FigureParts[9].parts2Amount--;
        FigureParts[9].parts3Amount--;
        collectNotif.enabled = false;
        UpdateTheCollection();
    }

    /// <summary>
    /// Castle and hatter, at indices 10 and 11, take part in no tier check.
    /// </summary>
    public void CollectCastleButtonHandler()
    {
        Quests.Instance.UpdateQuests(7);
        Quests.Instance.UpdateQuests(8);
        SpawnFigure.Instance.CreateNext("castle", 1);
        FigureParts[10].parts1Amount--;
        FigureParts[10].parts2Amount--;
        FigureParts[10].parts3Amount--;
        collectNotif.enabled = false;
        UpdateTheCollection();
    }

    public void CollectHatterButtonHandler()
    {
        Quests.Instance.UpdateQuests(7);
        Quests.Instance.UpdateQuests(8);
        SpawnFigure.Instance.CreateNext("madhatter", 1);
        FigureParts[11].parts1Amount--;
        FigureParts[11].parts2Amount--;
        FigureParts[11].parts3Amount--;
        collectNotif.enabled = false;
        UpdateTheCollection();
    }
    #endregion
}
