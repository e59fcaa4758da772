/*
 * Holds one board cell: the figure on it and whether it is a citizen, its four neighbours, and the
 * flags used while a turn is checked. Colour helpers set the tile background and tint its figure.
 * ClearTile empties the figure state and sprite and restores the default background. It leaves the
 * turn flags and the figure's tint unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Tile : MonoBehaviour
{
    public int index;
    // Child 0 of the tile, the figure standing on it
    public GameObject m_figure;
    public string tileFigureName;
    public bool isOccupied;
    public bool isCitizen;

    public Tile rightNeighbourTile;
    public Tile leftNeighbourTile;
    public Tile upNeighBourTile;
    public Tile downNeighbourTile;

    public List<Tile> possibleMoves = new List<Tile>();

    public bool checkedThisTurn;
    public bool citizenMovedThisTurn;
    public bool citizenCheckedThisTurn;
    public bool rightNeighbourChecked;
    public bool leftNeighbourChecked;
    public bool upNeighbourChecked;
    public bool downNeighbourChecked;
    public bool citizenMoveWillBlock;

    // Background colours of the tile
    [SerializeField] private Color m_defaultColor = new Color(1f, 1f, 1f, 1f);
    [SerializeField] private Color m_mouseColor = new Color(0.8f, 1f, 0.8f, 1f);
    [SerializeField] private Color m_takenColor = new Color(0.9f, 0.9f, 0.9f, 1f);
    // Tint of a figure under the hand of god or a cannon
    [SerializeField] private Color m_figureHighlightColor = new Color(1f, 0.6f, 0.6f, 1f);

    public void TileHighlightDefault()
    {
        GetComponent<Image>().color = m_defaultColor;
    }

    public void TileHighlightMouse()
    {
        GetComponent<Image>().color = m_mouseColor;
    }

    public void TileHighlightTaken()
    {
        GetComponent<Image>().color = m_takenColor;
    }

    public void FigureHighlight(bool _on)
    {
        if (_on)
        {
            m_figure.GetComponent<Image>().color = m_figureHighlightColor;
        }
        else
        {
            // Plain white leaves the sprite's own colours untouched.
            m_figure.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        }
    }

    public void ClearTile()
    {
        isOccupied = false;
        tileFigureName = null;
        isCitizen = false;
        // With a null sprite, Host's Show and Drag read the tile through isOccupied and
        // tileFigureName, not the image.
        m_figure.GetComponent<Image>().sprite = null;
        TileHighlightDefault();
    }
}
