/*
 * Snapshots the 36 board tiles, the two holder slots, the turn, the spawn figure and the
 * previous-figure list into plain serializable classes. SaveData reads the live game objects into
 * these fields. LoadData copies the fields back onto the tiles, the GameManager slots and the
 * SpawnFigure singleton.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DataManager
{
    public OtherData s_otherData;
    public HolderData s_leftHolderSlot;
    public HolderData s_rightHolderSlot;
    public SerializableTile[] s_turnTiles = new SerializableTile[36];

    public void SaveData(List<Tile> _tiles, HolderSlot _l_slot, HolderSlot _r_slot, int _turn, string _spawnFigure)
    {
        s_otherData = new OtherData
        {
            s_turn = _turn,
            s_spawnFigure = _spawnFigure,
            s_prevFigures = SpawnFigure.Instance.prevFigures,
        };

        

        // Assumes the board list holds at least 36 tiles; a shorter list throws on indexing.
        for (int i = 0; i < 36; i++)
        {
            s_turnTiles[i] = new SerializableTile
            {
                s_isOccupied = _tiles[i].isOccupied,
                s_tileFigureName = _tiles[i].tileFigureName,
                s_isCitizen = _tiles[i].isCitizen,
            };
        }

        // Both slots start with defaults (false, null) and keep them unless GameManager marks that
        // slot bought with the value 1.
        s_leftHolderSlot = new HolderData();
        s_rightHolderSlot = new HolderData();

        if(GameManager.Instance.leftHoldingSlot.isBought == 1)
        {
            s_leftHolderSlot.s_isOccupied = _l_slot.isOccupied;
            s_leftHolderSlot.s_holderTileFigure = _l_slot.heldFigureName;
        }
        if(GameManager.Instance.rightHoldingSlot.isBought == 1)
        {
            s_rightHolderSlot.s_isOccupied = _r_slot.isOccupied;
            s_rightHolderSlot.s_holderTileFigure = _r_slot.heldFigureName;
        }
        
    }

    /// <summary>
    /// Writes onto tiles that already exist and needs s_turnTiles filled, either by SaveData or by
    /// deserialization.
    /// </summary>
    public void LoadData(List<Tile> _tiles)
    {
        for (int i = 0; i < 36; i++)
        {
            _tiles[i].isOccupied = s_turnTiles[i].s_isOccupied;
            _tiles[i].tileFigureName = s_turnTiles[i].s_tileFigureName;
            _tiles[i].isCitizen = s_turnTiles[i].s_isCitizen;
        }
        // Slot contents are restored only if the bought flag is already 1 here, so the bought
        // flags must be set before this runs; PerInstallDataManager.LoadData writes them.
        if (GameManager.Instance.leftHoldingSlot.isBought == 1)
        {
            GameManager.Instance.leftHoldingSlot.isOccupied = s_leftHolderSlot.s_isOccupied;
            GameManager.Instance.leftHoldingSlot.heldFigureName = s_leftHolderSlot.s_holderTileFigure;

        }
        if (GameManager.Instance.rightHoldingSlot.isBought == 1)
        {
            GameManager.Instance.rightHoldingSlot.isOccupied = s_rightHolderSlot.s_isOccupied;
            GameManager.Instance.rightHoldingSlot.heldFigureName = s_rightHolderSlot.s_holderTileFigure;
        }

        GameManager.Instance.CurTurn = s_otherData.s_turn;
        SpawnFigure.Instance.ButtonFigureType = s_otherData.s_spawnFigure;
        SpawnFigure.Instance.prevFigures = s_otherData.s_prevFigures;
    }
}

[System.Serializable]
public class OtherData
{
    public int s_turn;
    public string s_spawnFigure;
    public List<string> s_prevFigures;
}

[System.Serializable]
public class HolderData
{
    public bool s_isOccupied;
    public string s_holderTileFigure;
}

[System.Serializable]
public class SerializableTile
{
    public bool s_isOccupied;
    public string s_tileFigureName;
    public bool s_isCitizen;
}
