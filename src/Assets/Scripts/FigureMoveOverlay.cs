/*
 * Moves the overlay toward a target tile at m_speed units a second. On arrival it shows the
 * target's figure image, returns to the position it had when StartMove was called, and deactivates
 * itself. MoveTowards lands exactly on the target, so the distance test passes on the arrival
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

// Shows a soldier walking from its tile to the next one
public class FigureMoveOverlay : MonoBehaviour
{
    [SerializeField] private float m_speed = 1200f;

    private Tile m_target;
    private Vector3 m_startPos;

    public void StartMove(Tile _target)
    {
        m_target = _target;
        m_startPos = transform.position;
    }

    void Update()
    {
        if (m_target == null)
        {
            return;
        }
        transform.position = Vector3.MoveTowards(transform.position, m_target.transform.position, m_speed * Time.deltaTime);
        if (Vector3.Distance(transform.position, m_target.transform.position) < 0.01f)
        {
            m_target.m_figure.GetComponent<Image>().enabled = true;
            m_target = null;
            transform.position = m_startPos;
            gameObject.SetActive(false);
        }
    }
}
