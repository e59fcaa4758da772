/*
 * Holds the figure offered next. Awake shows a first figure at once through SpawnNext. That goes
 * through the ButtonFigureType setter into GameManager.Instance.RespawnApplyStyle, so
 * GameManager.Instance must already be set. Queued figures in prevFigures come before random ones.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnFigure : MonoBehaviour
{
    public static SpawnFigure Instance;

    // Figures waiting to come back, the last one comes first
    public List<string> prevFigures = new List<string>();

    private string m_figureType;

    // The name of the figure shown; whoever sets it, the figure shown follows
    public string ButtonFigureType
    {
        get { return m_figureType; }
        set
        {
            m_figureType = value;
            ButtonApplyStyle(m_figureType, gameObject);
            GetComponent<Draggable>().isCannon = m_figureType == "cannon";
        }
    }

    private void Awake()
    {
        Instance = this;
        SpawnNext();
    }

    public void SpawnNext()
    {
        if (prevFigures.Count > 0)
        {
            string _figure = prevFigures[prevFigures.Count - 1];
            prevFigures.RemoveAt(prevFigures.Count - 1);
            ButtonFigureType = _figure;
            return;
        }

        // Random.Range with ints excludes the maximum, so this draws 1-100: hole 60%, sheep 20%
        // (61-80), soldier 12% (81-92), cannon 8% (93-100).
        int _rand = Random.Range(1, 101);
        if (_rand <= 60)
        {
            ButtonFigureType = "hole";
        }
        else if (_rand <= 80)
        {
            ButtonFigureType = "sheep";
        }
        else if (_rand <= 92)
        {
            ButtonFigureType = "soldier";
        }
        else
        {
            ButtonFigureType = "cannon";
        }
    }

    public void CreateNext(string _figure, int _amount)
    {
        // If "hole" is shown and CreateNext("sheep", 3) is called, the queue becomes hole, sheep,
        // sheep and a sheep is shown. Later SpawnNext calls give sheep, sheep, then hole again.
        prevFigures.Add(m_figureType);
        for (int i = 1; i < _amount; i++)
        {
            prevFigures.Add(_figure);
        }
        ButtonFigureType = _figure;
    }

    public void ButtonApplyStyle(string _figure, GameObject _obj)
    {
        GameManager.Instance.RespawnApplyStyle(_figure, _obj);
    }
}
