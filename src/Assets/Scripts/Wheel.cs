using UnityEngine;

// The prize wheel: its children are the prize segments, named by their prize, turning under the Needle
public class Wheel : MonoBehaviour
{
    public static Wheel Instance;

    // Opens when the wheel stops on the chest (the segment named 0)
    [SerializeField] private GameObject m_chestPanel;
    // Degrees a second at the start of a spin, and how fast the wheel slows down
    [SerializeField] private float m_minSpeed = 360f;
    [SerializeField] private float m_maxSpeed = 720f;
    [SerializeField] private float m_slowDown = 180f;

    private float m_speed;
    private bool m_spinning;

    private void Awake()
    {
        Instance = this;
    }

    public void WheelButtonPress()
    {
        m_speed = Random.Range(m_minSpeed, m_maxSpeed);
        m_spinning = true;
    }

    void Update()
    {
        if (!m_spinning)
        {
            return;
        }
        transform.Rotate(0, 0, -m_speed * Time.deltaTime);
        m_speed -= m_slowDown * Time.deltaTime;
        if (m_speed <= 0)
        {
            m_spinning = false;
            GivePrize();
        }
    }

    void GivePrize()
    {
        int _prize = Needle.Instance.GetPrizeName();
        if (_prize == 0)
        {
            m_chestPanel.SetActive(true);
            GameManager.Instance.chestSource.Play();
        }
        else
        {
            PlayFabHandler.Instance.AddBalloons(_prize);
        }
    }

    public void ClearChest()
    {
        m_chestPanel.SetActive(false);
    }
}
