/*
 * Holds per-install progress: the tutorial stages, which holder slots are bought, the close time,
 * three timers and up to three active quests. SaveData builds fresh PerInstallData and QuestData
 * from its arguments and from the TutorialController and Quests singletons. LoadData pushes them
 * back into GameManager, TutorialController and the saved arrays in Quests.
 */
using System;
using UnityEngine;


[System.Serializable]
public class PerInstallDataManager
{
    // QuestIDs
    // 2 - Scroll, 4 - Kettle, 7 - Sign, 10 - Turtle, 15 - Mouse, 20 - Walrus
    // 30 - Rabbit, 40 - Dog, 60 - Twins, 70 - Spider, 255 - NA
    
	public PerInstallData s_PerInstData;
    public QuestData s_QuestData;

    

    public void SaveData(int _tutStage, bool _firsttime, int _leftSlotBought, int _rightSlotBough, 
        DateTime _datetime, TimeSpan _questtime, TimeSpan _adTime, TimeSpan _holderTime)
    {
        s_PerInstData = new PerInstallData();
        if (s_PerInstData.s_firsttime)
        {
            s_PerInstData.s_firsttime = _firsttime;
        }
        s_PerInstData.s_tutorialStage = _tutStage;
        s_PerInstData.s_tutControllerStage = TutorialController.Instance.GetTutStage();
        s_PerInstData.s_leftSlotBought = _leftSlotBought;
        s_PerInstData.s_rightSlotBought = _rightSlotBough;
        s_PerInstData.s_CloseTime = _datetime;
        s_PerInstData.s_questTime = _questtime;
        s_PerInstData.s_adTime = _adTime;
        s_PerInstData.s_holderTime = _holderTime;

        // Fresh three-element arrays start at zero. Inactive panels, and any panel whose questID
        // is not 1 to 10, are therefore stored as 0.
        s_QuestData = new QuestData();
        s_QuestData.s_QuestID = new int[3];
        s_QuestData.s_Gathered = new int[3];

        for (int i = 0; i < 3; i++)
        {
            if (Quests.Instance.QuestPanels[i].active)
            {
                int figure = Quests.Instance.QuestPanels[i].questID;
                // Turns the panel's questID into the code from the QuestIDs list above; for
                // example, questID 1 is stored as 70 and questID 8 as 2.
                if (figure == 1)
                {
                    s_QuestData.s_QuestID[i] = 70;
                }
                else if (figure == 2)
                {
                    s_QuestData.s_QuestID[i] = 40;
                }
                else if (figure == 3)
                {
                    s_QuestData.s_QuestID[i] = 20;
                }
                else if (figure == 4)
                {
                    s_QuestData.s_QuestID[i] = 60;
                }
                else if (figure == 5)
                {
                    s_QuestData.s_QuestID[i] = 30;
                }
                else if (figure == 6)
                {
                    s_QuestData.s_QuestID[i] = 7;
                }
                else if (figure == 7)
                {
                    s_QuestData.s_QuestID[i] = 10;
                }
                else if (figure == 8)
                {
                    s_QuestData.s_QuestID[i] = 2;
                }
                else if (figure == 9)
                {
                    s_QuestData.s_QuestID[i] = 15;
                }
                else if (figure == 10)
                {
                    s_QuestData.s_QuestID[i] = 4;
                }

                // Read only for active panels, like the quest code.
                s_QuestData.s_Gathered[i] = Quests.Instance.QuestPanels[i].gathered;
            }
        }
    }

    public void LoadData()
    {
        GameManager.Instance.firstTime = s_PerInstData.s_firsttime;
        // The saved stage is passed to IncrementTutStage rather than assigned.
        GameManager.Instance.IncrementTutStage(s_PerInstData.s_tutorialStage);
        TutorialController.Instance.SetTutStage(s_PerInstData.s_tutControllerStage);
        GameManager.Instance.leftHoldingSlot.isBought = s_PerInstData.s_leftSlotBought;
        GameManager.Instance.rightHoldingSlot.isBought = s_PerInstData.s_rightSlotBought;

        GameManager.Instance.LastTime = s_PerInstData.s_CloseTime;
        // Time away is CurTime minus the saved close time; a close time 30 minutes before CurTime
        // gives 30 minutes.
        GameManager.Instance.AppClosedFor = GameManager.Instance.CurTime - s_PerInstData.s_CloseTime;
        GameManager.Instance.QuestTime = s_PerInstData.s_questTime;
        GameManager.Instance.AdTime = s_PerInstData.s_adTime;
        GameManager.Instance.HolderSlotTime = s_PerInstData.s_holderTime;
        

        for (int i = 0; i < 3; i++)
        {
            // Zero means no quest was saved in that slot. Such slots are skipped, leaving whatever
            // Quests already holds in savedquestIDs and savedGathered.
            if (s_QuestData.s_QuestID[i] > 0)
            {
                Quests.Instance.savedquestIDs[i] = s_QuestData.s_QuestID[i];
                Quests.Instance.savedGathered[i] = s_QuestData.s_Gathered[i];
            }
        }
    }
}

[System.Serializable]
public class PerInstallData
{
    // SaveData copies the flag only while it is true
    public bool s_firsttime = true;
    public int s_tutorialStage;
    public int s_tutControllerStage;
    /// <summary>
    /// Bought flags are ints, and DataManager treats only 1 as bought.
    /// </summary>
    public int s_leftSlotBought;
    public int s_rightSlotBought;
    public DateTime s_CloseTime;
    public TimeSpan s_questTime;
    public TimeSpan s_adTime;
    public TimeSpan s_holderTime;
}

[System.Serializable]
public class QuestData
{
    /// <summary>
    /// Parallel arrays of length 3 after SaveData: index i holds the quest code and the gathered
    /// count of quest panel i.
    /// </summary>
    public int[] s_QuestID;
    public int[] s_Gathered;
}
