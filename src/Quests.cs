/*
 * Manages three quest slots, each shown on two panels: slot i uses QuestPanels[i] and
 * rewardimgs[i] plus the mirror QuestPanels[i + 3] and rewardimgs[i + 3], and each method here
 * writes to both. Start restores saved slots through ActivateQuest and then flags finished ones.
 * ActivateQuest fills the first inactive slot with a quest chosen by a 1 to 100 roll or a loaded
 * id. UpdateQuests advances every active slot whose questID matches, and RetrieveQuestReward
 * clears a ready slot and credits its rewardCount through PlayFabHandler. The static Instance is
 * assigned in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class Quests : MonoBehaviour
{
	/// <summary>
	/// Serializable so Unity can edit the array in the Inspector; holds one panel's quest state and
	/// the Text references that display it. ActivateQuest sets one of kettle, collection, move or
	/// destroy for most quest kinds and none for ids 1, 2 and 3, and nothing in this class sets
	/// them back to false.
	/// </summary>
	[System.Serializable]
	public class ActiveQuestPanel
	{
		/// <summary>
		/// Quest kind from 1 to 10, set by ActivateQuest and matched by UpdateQuests; RemoveQuest
		/// leaves it in place.
		/// </summary>
		public int questID;
		public GameObject entry;
		/// <summary>
		/// Amount handed to PlayFabHandler.AddBalloons on retrieval; RemoveQuest does not reset it,
		/// which RetrieveQuestReward depends on.
		/// </summary>
		public int rewardCount;
		public Text description;
		public Text rewardamount;
		public Text count;
		public bool kettle;
		public bool collection;
		public bool move;
		public bool destroy;
		/// <summary>
		/// Progress and target, shown as "gathered/needed" in count, for example "12/25".
		/// </summary>
		public int gathered;
		public int needed;
		/// <summary>
		/// active marks a slot as holding a quest and blocks ActivateQuest from reusing it; ready
		/// marks the reward as claimable.
		/// </summary>
		public bool active;
		public bool ready;
	}

	public static Quests Instance;
    /// <summary>
    /// Needs at least six entries: indices 0 to 2 are the primary panels and 3 to 5 their mirrors,
    /// because every method indexes i + 3.
    /// </summary>
    public ActiveQuestPanel[] QuestPanels;
    /// <summary>
    /// Indexed by questID minus 1 in every branch of ActivateQuest (questID 8 reads entry 7), so it
    /// needs at least ten entries.
    /// </summary>
    public string[] QuestDescriptions;
	/// <summary>
	/// Parallel to QuestPanels: entry i is the reward image of panel i, so it also needs six
	/// entries.
	/// </summary>
	[SerializeField] private Image[] rewardimgs;

	/// <summary>
	/// Per-slot quest id and progress read in Start; an id of 0 marks an empty slot and is skipped.
	/// </summary>
	public int[] savedquestIDs = new int[3];
    public int[] savedGathered = new int[3];

	private void Awake()
	{
		Instance = this;
	}
	// Use this for initialization
	void Start ()
    {
        //if loaded quests
        for (int i = 0; i< 3; i++)
        {
            // A nonzero saved id is passed as _loadedid, so ActivateQuest matches it against its
            // thresholds instead of rolling. Restored quests land in the first inactive slot, so
            // saved slot 2 fills panel 0 when slots 0 and 1 were saved empty.
            if (savedquestIDs[i] != 0)
            {
                ActivateQuest(savedquestIDs[i], savedGathered[i]);
            }
        }
		
        // Runs only after every restore has finished. It uses >= because loaded progress can
        // already be past the target, whereas UpdateQuests sets ready only on exact equality.
        // Example: a slot loaded with gathered 30 and needed 25 becomes ready here.
        for (int i = 0; i < 3; i++)
        {
            if (QuestPanels[i].active && QuestPanels[i].gathered >= QuestPanels[i].needed)
            {
                QuestPanels[i].ready = true;
                QuestPanels[i + 3].ready = true;
            }
        }
    }

    /// <summary>
    /// Starts at most one quest. _loadedid 0 means roll a new quest; any other value stands in for
    /// the roll. _gathered is copied only when positive, so a new quest keeps the slot's current
    /// gathered value, which RemoveQuest resets to 0. If all three slots are active, nothing
    /// changes.
    /// </summary>
    public void ActivateQuest(int _loadedid, int _gathered)
    {
        int random = 0;
        if (_loadedid == 0)
        {
            // Random.Range with int arguments excludes the upper bound, so the roll is 1 to 100
            // and each bracket covers its limit minus the previous limit in percent. Example: 1 to
            // 2 is 2%, 66 to 100 is 35%.
            random = Random.Range(1, 101);
        }
        else
        {
            random = _loadedid;
        }
        for (int i = 0; i < 3; i++)
        {
            if (!QuestPanels[i].active)
            {
                // Brackets are tested in ascending order, so each branch takes values from the
                // previous limit up to one below its own. A roll of 2 lands here, a roll of 3
                // falls to the next branch. A loaded id below 3, zero excluded, also takes this
                // branch. Rolls 1 to 2 give questID 8, collection kind, needs 3, reward 50.
                if (random < 3)
                {
                    QuestPanels[i].questID = 8;
                    QuestPanels[i].collection = true;
                    QuestPanels[i].rewardCount = 50;
                    QuestPanels[i].description.text = QuestDescriptions[7];
                    QuestPanels[i].active = true;
                    QuestPanels[i].needed = 3;
                    // Keeps an existing count when the caller passes 0, as a fresh activation
                    // does.
                    if (_gathered > 0)
                    {
                        QuestPanels[i].gathered = _gathered;
                    }
                    // Text reads like "0/3" for a new quest or "2/3" for a restored one.
                    QuestPanels[i].count.text = QuestPanels[i].gathered.ToString() + "/" + QuestPanels[i].needed.ToString();
                    QuestPanels[i].rewardamount.text = "x" + QuestPanels[i].rewardCount.ToString();
                    QuestPanels[i].count.gameObject.SetActive(true);
                    QuestPanels[i].description.gameObject.SetActive(true);
                    rewardimgs[i].gameObject.SetActive(true);

                    // The mirror panel receives the same values so both views show the same quest.
                    QuestPanels[i + 3].questID = 8;
                    QuestPanels[i + 3].collection = true;
                    QuestPanels[i + 3].rewardCount = 50;
                    QuestPanels[i + 3].description.text = QuestDescriptions[7];
                    QuestPanels[i + 3].active = true;
                    QuestPanels[i + 3].needed = 3;
                    if (_gathered > 0)
                    {
                        QuestPanels[i + 3].gathered = _gathered;
                    }
                    QuestPanels[i + 3].count.text = QuestPanels[i + 3].gathered.ToString() + "/" + QuestPanels[i + 3].needed.ToString();
                    QuestPanels[i + 3].rewardamount.text = "x" + QuestPanels[i + 3].rewardCount.ToString();
                    QuestPanels[i + 3].count.gameObject.SetActive(true);
                    QuestPanels[i + 3].description.gameObject.SetActive(true);
                    rewardimgs[i + 3].gameObject.SetActive(true);

                }
                else if (random < 5)
                {
                    // Rolls 3 to 4 (2%): questID 10, destroy kind, needs 5, reward 25.
                    QuestPanels[i].questID = 10;
                    QuestPanels[i].destroy = true;
                    QuestPanels[i].rewardCount = 25;
                    QuestPanels[i].description.text = QuestDescriptions[9];
                    QuestPanels[i].active = true;
                    QuestPanels[i].needed = 5;
                    if (_gathered > 0)
                    {
                        QuestPanels[i].gathered = _gathered;
                    }
                    QuestPanels[i].count.text = QuestPanels[i].gathered.ToString() + "/" + QuestPanels[i].needed.ToString();
                    QuestPanels[i].rewardamount.text = "x" + QuestPanels[i].rewardCount.ToString();
                    QuestPanels[i].count.gameObject.SetActive(true);
                    QuestPanels[i].description.gameObject.SetActive(true);
                    rewardimgs[i].gameObject.SetActive(true);

                    QuestPanels[i + 3].questID = 10;
                    QuestPanels[i + 3].destroy = true;
                    QuestPanels[i + 3].rewardCount = 25;
                    QuestPanels[i + 3].description.text = QuestDescriptions[9];
                    QuestPanels[i + 3].active = true;
                    QuestPanels[i + 3].needed = 5;
                    if (_gathered > 0)
                    {
                        QuestPanels[i + 3].gathered = _gathered;
                    }
                    QuestPanels[i + 3].count.text = QuestPanels[i + 3].gathered.ToString() + "/" + QuestPanels[i + 3].needed.ToString();
                    QuestPanels[i + 3].rewardamount.text = "x" + QuestPanels[i + 3].rewardCount.ToString();
                    QuestPanels[i + 3].count.gameObject.SetActive(true);
                    QuestPanels[i + 3].description.gameObject.SetActive(true);
                    rewardimgs[i + 3].gameObject.SetActive(true);
                }
                
                else if (random < 8 )
                {
                    QuestPanels[i].questID = 6;
                    QuestPanels[i].move = true;
                    QuestPanels[i].rewardCount = 15;
                    QuestPanels[i].description.text = QuestDescriptions[5];
                    QuestPanels[i].active = true;
                    QuestPanels[i].needed = 25;
                    if (_gathered > 0)
                    {
                        QuestPanels[i].gathered = _gathered;
                    }
                    QuestPanels[i].count.text = QuestPanels[i].gathered.ToString() + "/" + QuestPanels[i].needed.ToString();
                    QuestPanels[i].rewardamount.text = "x" + QuestPanels[i].rewardCount.ToString();
                    QuestPanels[i].count.gameObject.SetActive(true);
                    QuestPanels[i].description.gameObject.SetActive(true);
                    rewardimgs[i].gameObject.SetActive(true);

                    QuestPanels[i + 3].questID = 6;
                    QuestPanels[i + 3].move = true;
                    QuestPanels[i + 3].rewardCount = 15;
                    QuestPanels[i + 3].description.text = QuestDescriptions[5];
                    QuestPanels[i + 3].active = true;
                    QuestPanels[i + 3].needed = 25;
                    if (_gathered > 0)
                    {
                        QuestPanels[i + 3].gathered = _gathered;
                    }
                    QuestPanels[i + 3].count.text = QuestPanels[i + 3].gathered.ToString() + "/" + QuestPanels[i + 3].needed.ToString();
                    QuestPanels[i + 3].rewardamount.text = "x" + QuestPanels[i + 3].rewardCount.ToString();
                    QuestPanels[i + 3].count.gameObject.SetActive(true);
                    QuestPanels[i + 3].description.gameObject.SetActive(true);
                    rewardimgs[i + 3].gameObject.SetActive(true);
                }
                else if (random < 11 )
                {
                    // Rolls 8 to 10 (3%): questID 7, collection kind, needs 1, reward 15. With
                    // needed 1, the first matching UpdateQuests call makes it ready.
                    QuestPanels[i].questID = 7;
                    QuestPanels[i].collection = true;
                    QuestPanels[i].rewardCount = 15;
                    QuestPanels[i].description.text = QuestDescriptions[6];
                    QuestPanels[i].active = true;
                    QuestPanels[i].needed = 1;
                    if (_gathered > 0)
                    {
                        QuestPanels[i].gathered = _gathered;
                    }
                    QuestPanels[i].count.text = QuestPanels[i].gathered.ToString() + "/" + QuestPanels[i].needed.ToString();
                    QuestPanels[i].rewardamount.text = "x" + QuestPanels[i].rewardCount.ToString();
                    QuestPanels[i].count.gameObject.SetActive(true);
                    QuestPanels[i].description.gameObject.SetActive(true);
                    rewardimgs[i].gameObject.SetActive(true);

                    QuestPanels[i + 3].questID = 7;
                    QuestPanels[i + 3].collection = true;
                    QuestPanels[i + 3].rewardCount = 15;
                    QuestPanels[i + 3].description.text = QuestDescriptions[6];
                    QuestPanels[i + 3].active = true;
                    QuestPanels[i + 3].needed = 1;
                    if (_gathered > 0)
                    {
                        QuestPanels[i + 3].gathered = _gathered;
                    }
                    QuestPanels[i + 3].count.text = QuestPanels[i + 3].gathered.ToString() + "/" + QuestPanels[i + 3].needed.ToString();
                    QuestPanels[i + 3].rewardamount.text = "x" + QuestPanels[i + 3].rewardCount.ToString();
                    QuestPanels[i + 3].count.gameObject.SetActive(true);
                    QuestPanels[i + 3].description.gameObject.SetActive(true);
                    rewardimgs[i + 3].gameObject.SetActive(true);
                }
                else if (random < 16 )
                {
                    // Rolls 11 to 15 (5%): questID 9, kettle kind, needs 3, reward 10.
                    QuestPanels[i].questID = 9;
                    QuestPanels[i].kettle = true;
                    QuestPanels[i].rewardCount = 10;
                    QuestPanels[i].description.text = QuestDescriptions[8];
                    QuestPanels[i].active = true;
                    QuestPanels[i].needed = 3;
                    if (_gathered > 0)
                    {
                        QuestPanels[i].gathered = _gathered;
                    }
                    QuestPanels[i].count.text = QuestPanels[i].gathered.ToString() + "/" + QuestPanels[i].needed.ToString();
                    QuestPanels[i].rewardamount.text = "x" + QuestPanels[i].rewardCount.ToString();
                    QuestPanels[i].count.gameObject.SetActive(true);
                    QuestPanels[i].description.gameObject.SetActive(true);
                    rewardimgs[i].gameObject.SetActive(true);

                    QuestPanels[i + 3].questID = 9;
                    QuestPanels[i + 3].kettle = true;
                    QuestPanels[i + 3].rewardCount = 10;
                    QuestPanels[i + 3].description.text = QuestDescriptions[8];
                    QuestPanels[i + 3].active = true;
                    QuestPanels[i + 3].needed = 3;
                    if (_gathered > 0)
                    {
                        QuestPanels[i + 3].gathered = _gathered;
                    }
                    QuestPanels[i + 3].count.text = QuestPanels[i + 3].gathered.ToString() + "/" + QuestPanels[i + 3].needed.ToString();
                    QuestPanels[i + 3].rewardamount.text = "x" + QuestPanels[i + 3].rewardCount.ToString();
                    QuestPanels[i + 3].count.gameObject.SetActive(true);
                    QuestPanels[i + 3].description.gameObject.SetActive(true);
                    rewardimgs[i + 3].gameObject.SetActive(true);
                }
                else if (random < 21 )
                {
                    // Rolls 16 to 20 (5%): questID 3 with no kind flag, needs 150, reward 15.
                    QuestPanels[i].questID = 3;
                    QuestPanels[i].rewardCount = 15;
                    QuestPanels[i].description.text = QuestDescriptions[2];
                    QuestPanels[i].active = true;
                    QuestPanels[i].needed = 150;
                    if (_gathered > 0)
                    {
                        QuestPanels[i].gathered = _gathered;
                    }
                    QuestPanels[i].count.text = QuestPanels[i].gathered.ToString() + "/" + QuestPanels[i].needed.ToString();
                    QuestPanels[i].rewardamount.text = "x" + QuestPanels[i].rewardCount.ToString();
                    QuestPanels[i].count.gameObject.SetActive(true);
                    QuestPanels[i].description.gameObject.SetActive(true);
                    rewardimgs[i].gameObject.SetActive(true);

                    QuestPanels[i + 3].questID = 3;
                    QuestPanels[i + 3].rewardCount = 15;
                    QuestPanels[i + 3].description.text = QuestDescriptions[2];
                    QuestPanels[i + 3].active = true;
                    QuestPanels[i + 3].needed = 150;
                    if (_gathered > 0)
                    {
                        QuestPanels[i + 3].gathered = _gathered;
                    }
                    QuestPanels[i + 3].count.text = QuestPanels[i + 3].gathered.ToString() + "/" + QuestPanels[i + 3].needed.ToString();
                    QuestPanels[i + 3].rewardamount.text = "x" + QuestPanels[i + 3].rewardCount.ToString();
                    QuestPanels[i + 3].count.gameObject.SetActive(true);
                    QuestPanels[i + 3].description.gameObject.SetActive(true);
                    rewardimgs[i + 3].gameObject.SetActive(true);
                }
                else if (random < 31 )
                {
                    // Rolls 21 to 30 (10%): questID 5, move kind, needs 15, reward 5.
                    QuestPanels[i].questID = 5;
                    QuestPanels[i].move = true;
                    QuestPanels[i].rewardCount = 5;
                    QuestPanels[i].description.text = QuestDescriptions[4];
                    QuestPanels[i].active = true;
                    QuestPanels[i].needed = 15;
                    if (_gathered > 0)
                    {
                        QuestPanels[i].gathered = _gathered;
                    }
                    QuestPanels[i].count.text = QuestPanels[i].gathered.ToString() + "/" + QuestPanels[i].needed.ToString();
                    QuestPanels[i].rewardamount.text = "x" + QuestPanels[i].rewardCount.ToString();
                    QuestPanels[i].count.gameObject.SetActive(true);
                    QuestPanels[i].description.gameObject.SetActive(true);
                    rewardimgs[i].gameObject.SetActive(true);

                    QuestPanels[i + 3].questID = 5;
                    QuestPanels[i + 3].move = true;
                    QuestPanels[i + 3].rewardCount = 5;
                    QuestPanels[i + 3].description.text = QuestDescriptions[4];
                    QuestPanels[i + 3].active = true;
                    QuestPanels[i + 3].needed = 15;
                    if (_gathered > 0)
                    {
                        QuestPanels[i + 3].gathered = _gathered;
                    }
                    QuestPanels[i + 3].count.text = QuestPanels[i + 3].gathered.ToString() + "/" + QuestPanels[i + 3].needed.ToString();
                    QuestPanels[i + 3].rewardamount.text = "x" + QuestPanels[i + 3].rewardCount.ToString();
                    QuestPanels[i + 3].count.gameObject.SetActive(true);
                    QuestPanels[i + 3].description.gameObject.SetActive(true);
                    rewardimgs[i + 3].gameObject.SetActive(true);
                }
                else if (random < 46 )
                {
                    // Rolls 31 to 45 (15%): questID 2 with no kind flag, needs 75, reward 5.
                    QuestPanels[i].questID = 2;
                    QuestPanels[i].rewardCount = 5;
                    QuestPanels[i].description.text = QuestDescriptions[1];
                    QuestPanels[i].active = true;
                    QuestPanels[i].needed = 75;
                    if (_gathered > 0)
                    {
                        QuestPanels[i].gathered = _gathered;
                    }
                    QuestPanels[i].count.text = QuestPanels[i].gathered.ToString() + "/" + QuestPanels[i].needed.ToString();
                    QuestPanels[i].rewardamount.text = "x" + QuestPanels[i].rewardCount.ToString();
                    QuestPanels[i].count.gameObject.SetActive(true);
                    QuestPanels[i].description.gameObject.SetActive(true);
                    rewardimgs[i].gameObject.SetActive(true);

                    QuestPanels[i + 3].questID = 2;
                    QuestPanels[i + 3].rewardCount = 5;
                    QuestPanels[i + 3].description.text = QuestDescriptions[1];
                    QuestPanels[i + 3].active = true;
                    QuestPanels[i + 3].needed = 75;
                    if (_gathered > 0)
                    {
                        QuestPanels[i + 3].gathered = _gathered;
                    }
                    QuestPanels[i + 3].count.text = QuestPanels[i + 3].gathered.ToString() + "/" + QuestPanels[i + 3].needed.ToString();
                    QuestPanels[i + 3].rewardamount.text = "x" + QuestPanels[i + 3].rewardCount.ToString();
                    QuestPanels[i + 3].count.gameObject.SetActive(true);
                    QuestPanels[i + 3].description.gameObject.SetActive(true);
                    rewardimgs[i + 3].gameObject.SetActive(true);
                }
                else if (random < 66)
                {
                    // Rolls 46 to 65 (20%): questID 4, move kind, needs 10, reward 3.
                    QuestPanels[i].questID = 4;
                    QuestPanels[i].move = true;
                    QuestPanels[i].rewardCount = 3;
                    QuestPanels[i].description.text = QuestDescriptions[3];
                    QuestPanels[i].active = true;
                    QuestPanels[i].needed = 10;
                    if (_gathered > 0)
                    {
                        QuestPanels[i].gathered = _gathered;
                    }
                    QuestPanels[i].count.text = QuestPanels[i].gathered.ToString() + "/" + QuestPanels[i].needed.ToString();
                    QuestPanels[i].rewardamount.text = "x" + QuestPanels[i].rewardCount.ToString();
                    QuestPanels[i].count.gameObject.SetActive(true);
                    QuestPanels[i].description.gameObject.SetActive(true);
                    rewardimgs[i].gameObject.SetActive(true);

                    QuestPanels[i + 3].questID = 4;
                    QuestPanels[i + 3].move = true;
                    QuestPanels[i + 3].rewardCount = 3;
                    QuestPanels[i + 3].description.text = QuestDescriptions[3];
                    QuestPanels[i + 3].active = true;
                    QuestPanels[i + 3].needed = 10;
                    if (_gathered > 0)
                    {
                        QuestPanels[i + 3].gathered = _gathered;
                    }
                    QuestPanels[i + 3].count.text = QuestPanels[i + 3].gathered.ToString() + "/" + QuestPanels[i + 3].needed.ToString();
                    QuestPanels[i + 3].rewardamount.text = "x" + QuestPanels[i + 3].rewardCount.ToString();
                    QuestPanels[i + 3].count.gameObject.SetActive(true);
                    QuestPanels[i + 3].description.gameObject.SetActive(true);
                    rewardimgs[i + 3].gameObject.SetActive(true);
                }
                else
                {
                    // Takes every remaining value, so it catches rolls 66 to 100 (35%) and any
                    // loaded id of 66 or more: questID 1 with no kind flag, needs 50, reward 3.
                    QuestPanels[i].questID = 1;
                    QuestPanels[i].rewardCount = 3;
                    QuestPanels[i].description.text = QuestDescriptions[0];
                    QuestPanels[i].active = true;
                    QuestPanels[i].needed = 50;
                    if (_gathered > 0)
                    {
                        QuestPanels[i].gathered = _gathered;
                    }
                    QuestPanels[i].count.text = QuestPanels[i].gathered.ToString() + "/" + QuestPanels[i].needed.ToString();
                    QuestPanels[i].rewardamount.text = "x" + QuestPanels[i].rewardCount.ToString();
                    QuestPanels[i].count.gameObject.SetActive(true);
                    QuestPanels[i].description.gameObject.SetActive(true);
                    rewardimgs[i].gameObject.SetActive(true);

                    QuestPanels[i + 3].questID = 1;
                    QuestPanels[i + 3].rewardCount = 3;
                    QuestPanels[i + 3].description.text = QuestDescriptions[0];
                    QuestPanels[i + 3].active = true;
                    QuestPanels[i + 3].needed = 50;
                    if (_gathered > 0)
                    {
                        QuestPanels[i + 3].gathered = _gathered;
                    }
                    QuestPanels[i + 3].count.text = QuestPanels[i + 3].gathered.ToString() + "/" + QuestPanels[i + 3].needed.ToString();
                    QuestPanels[i + 3].rewardamount.text = "x" + QuestPanels[i + 3].rewardCount.ToString();
                    QuestPanels[i + 3].count.gameObject.SetActive(true);
                    QuestPanels[i + 3].description.gameObject.SetActive(true);
                    rewardimgs[i + 3].gameObject.SetActive(true);
                }
                // Leaves the loop after the first free slot, so one call fills one slot and its
                // mirror.
                break;
            }
        }
    }

    /// <summary>
    /// Checks all three slots without breaking, so two active slots with the same questID both
    /// progress on one call. Example: needed 3 and gathered 2 becomes 3, both texts show "3/3", and
    /// both panels become ready.
    /// </summary>
    public void UpdateQuests(int _questid)
    {
        for (int i = 0; i < 3; i++)
        {
            if (QuestPanels[i].active && QuestPanels[i].questID == _questid)
            {
                Debug.Log("Quest update" + QuestPanels[i].questID);
                // There is no cap here: gathered keeps rising past needed if more updates arrive
                // before the reward is taken, and ready stays true since nothing in this method
                // clears it.
                QuestPanels[i].gathered++;
                QuestPanels[i].count.text = QuestPanels[i].gathered.ToString() + "/" + QuestPanels[i].needed.ToString();
                // The mirror gets only the text built from panel i; its own gathered field is not
                // incremented, so current progress lives in the primary panel.
                QuestPanels[i+3].count.text = QuestPanels[i].gathered.ToString() + "/" + QuestPanels[i].needed.ToString();
                // Exact equality sets ready on the single update that reaches needed; later
                // updates skip it, and the flag is already set by then.
                if (QuestPanels[i].gathered == QuestPanels[i].needed)
                {
                    QuestPanels[i].ready = true;
                    QuestPanels[i + 3].ready = true;
                }
            }
        }
    }

    /// <summary>
    /// Frees the slot and its mirror so ActivateQuest can reuse them, and hides their count,
    /// description and reward image. questID, rewardCount, needed and the kind flags keep their
    /// values. The index must be 0 to 2, since index + 3 is also written.
    /// </summary>
    private void RemoveQuest(int _questpanelid)
    {
        QuestPanels[_questpanelid].ready = false;
        QuestPanels[_questpanelid].active = false;
        QuestPanels[_questpanelid].gathered = 0;
        QuestPanels[_questpanelid].count.gameObject.SetActive(false);
        QuestPanels[_questpanelid].description.gameObject.SetActive(false);
        rewardimgs[_questpanelid].gameObject.SetActive(false);
        QuestPanels[_questpanelid + 3].ready = false;
        QuestPanels[_questpanelid + 3].active = false;
        QuestPanels[_questpanelid + 3].gathered = 0;
        QuestPanels[_questpanelid + 3].count.gameObject.SetActive(false);
        QuestPanels[_questpanelid + 3].description.gameObject.SetActive(false);
        rewardimgs[_questpanelid + 3].gameObject.SetActive(false);
    }

    public void RetrieveQuestReward(int _panelNum)
    {
        // A slot that is not ready is ignored, so pressing early does nothing.
        if(QuestPanels[_panelNum].ready)
        {
            GameManager.Instance.ButtonSound();
            // RemoveQuest runs before the reward is read, which works only because it leaves
            // rewardCount untouched. ready is false afterwards, so a second press for the same
            // slot does nothing.
            RemoveQuest(_panelNum);
            // Credits the panel's reward amount, for example 50 for questID 8.
            PlayFabHandler.Instance.AddBalloons(QuestPanels[_panelNum].rewardCount);
        }
    }
}
