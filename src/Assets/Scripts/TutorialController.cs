using System;
using UnityEngine;
using UnityEngine.UI;

public class TutorialController : MonoBehaviour
{
    public static TutorialController Instance;

    // 1 place a figure, 2 make a potion, 3 hand of god, 4 cannon, 5 merge roses, 6 left holding slot
    [SerializeField] private Text m_tutorialText;
    [SerializeField] private string[] m_stageTexts;
    // How long the left holding slot stays open after the tutorial opened it
    [SerializeField] private int m_trialMinutes = 60;

    private int m_tutStage = 1;
    private const int m_lastStage = 6;

    private void Awake()
    {
        Instance = this;
    }

    public void AddToTutStage()
    {
        m_tutStage++;
    }

    public int GetTutStage()
    {
        return m_tutStage;
    }

    // The stage saved on this device; past the last one the tutorial is done
    public void SetTutStage(int _stage)
    {
        m_tutStage = _stage;
        if (m_tutStage > m_lastStage)
        {
            GameManager.Instance.tutorialDone = true;
        }
    }

    public void TutorialUpdate()
    {
        if (m_tutStage > m_lastStage)
        {
            if (!GameManager.Instance.tutorialDone)
            {
                GameManager.Instance.tutorialDone = true;
                GameManager.Instance.TutorialPanel.SetActive(false);
                PlayFabHandler.Instance.UpdatePlayerStatistics(1);
            }
            return;
        }

        m_tutorialText.text = m_stageTexts[m_tutStage - 1];

        if (m_tutStage == m_lastStage)
        {
            // The left holding slot opens for a trial, the drop into it ends the tutorial
            GameManager.Instance.leftHoldingSlot.isBought = 1;
            GameManager.Instance.leftHoldingSlot.RemoveCell();
            GameManager.Instance.leftCell.enabled = false;
            GameManager.Instance.HolderSlotTime = new TimeSpan(0, m_trialMinutes, 0);
            GameManager.Instance.tutHolderTimeSpent = 0;
            PlayFabHandler.Instance.UpdateTutHolderSlotSpent(0);
        }
    }
}
