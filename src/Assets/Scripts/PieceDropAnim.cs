/*
 * Caches the Animator on the same GameObject in Awake and fires its PieceDrop trigger whenever
 * PieceDrop is called.
 */
using UnityEngine;

public class PieceDropAnim : MonoBehaviour
{
    // Reference to the animator controller
    [SerializeField] public Animator m_PieceDropOnField;

    private void Awake()
    {
        m_PieceDropOnField = this.gameObject.GetComponent<Animator>();
    }

    public void PieceDrop()
    {
        m_PieceDropOnField.SetTrigger("PieceDrop");
    }
}
