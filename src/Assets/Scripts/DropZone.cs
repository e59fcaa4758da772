/*
 * Applies the result of a drag once a Draggable is released over this object. On a tile, a normal
 * piece is placed on an empty tile, and its source slot is freed or the spawner moves on. A cannon
 * on an occupied tile clears it or queues a citizen tile for conversion. A hand-of-god lifts the
 * tile's figure back into the spawner through CreateNext. On a holding slot whose name contains
 * Left or Right, the figure's sprite is stored in that slot. The GameManager, SpawnFigure,
 * TutorialController and Quests singletons receive the side effects.
 */
using UnityEngine;
using UnityEngine.UI;

public class DropZone : MonoBehaviour
{
    /// <summary>
    /// Scratch reference used within one DropOverride call and set back to null at its end.
    /// </summary>
    Tile tempTile;

    /// <summary>
    /// Every Awake overwrites this, so with several drop zones it holds the last one to wake.
    /// </summary>
    public static DropZone Instance;

    private void Awake()
    {
        Instance = this;
    }

    public void DropOverride(Draggable _pickedUpFigure) //Called from the draggable in OnEndDrag, collects info and throws to GameManager
    {
        // tempTile is read from the draggable's m_dropTarget. When called from OnEndDrag that is
        // this same object, because m_dropReference was taken from it.
        if (this.gameObject.GetComponent<Tile>()) //Tile area
        {
            tempTile = _pickedUpFigure.m_dropTarget.GetComponent<Tile>();

            if (tempTile.isOccupied == false)
            {
                if (_pickedUpFigure.isCannon == false && _pickedUpFigure.isHandOfGod == false) //Place the located figure on the right spot 
                {
                    // A sprite name containing soldier marks the tile as a citizen tile. That flag
                    // later decides whether a cannon clears the tile or queues it for conversion.
                    if (_pickedUpFigure.GetComponent<Image>().sprite.name.Contains("soldier") == true)
                    {
                        tempTile.isCitizen = true;
                        GameManager.Instance.citizenTiles.Add(tempTile);
                    }

                    // The tile's own child Draggable displays the figure. It receives a copy of
                    // the sprite and isDropped, so it cannot be dragged off again.
                    tempTile.transform.GetChild(0).GetComponent<Draggable>().isDropped = true;
                    tempTile.transform.GetChild(0).GetComponent<Image>().sprite = _pickedUpFigure.GetComponent<Image>().sprite;
                    tempTile.tileFigureName = _pickedUpFigure.GetComponent<Image>().sprite.name;

                    // Each placement advances CurTurn by one before DropUpdate sees the new tile.
                    GameManager.Instance.CurTurn++;
                    tempTile.isOccupied = true;
                    tempTile.TileHighlightTaken();

                    GameManager.Instance.DropUpdate(tempTile);

                    // The source is emptied: a holding slot is freed and its sprite cleared, while
                    // a piece from the spawner is followed by SpawnNext.
                    if (_pickedUpFigure.fromLeftHoldingSlot)
                    {
                        GameManager.Instance.leftHoldingSlot.isOccupied = false;
                        GameManager.Instance.leftHoldingSlot.heldFigureName = null;
                        _pickedUpFigure.GetComponent<Image>().sprite = null;
                    }

                    else if (_pickedUpFigure.fromRightHoldingSlot)
                    {
                        GameManager.Instance.rightHoldingSlot.isOccupied = false;
                        GameManager.Instance.rightHoldingSlot.heldFigureName = null;
                        _pickedUpFigure.GetComponent<Image>().sprite = null;
                    }
                    
                    else
                    {
                        SpawnFigure.Instance.SpawnNext();
                    }
                }
                else
                {
                    // Cannon and hand-of-god pieces released on an empty tile have no effect here.
                    _pickedUpFigure.parentToReturnTo = _pickedUpFigure.oldParent;
                }

            }
            else if (_pickedUpFigure.isCannon == true)//Cannon fire
            {
                // A cannon shot advances the tutorial only when it is at stage 4.
                if (TutorialController.Instance.GetTutStage() == 4)
                {
                    TutorialController.Instance.AddToTutStage();
                    TutorialController.Instance.TutorialUpdate();
                }



                GameManager.Instance.cannonUsed = true;
                Quests.Instance.UpdateQuests(10);

                // On a tile that is not a citizen tile, the figure is removed with ClearTile and
                // the tile's child plays the merge animation.
                if (tempTile.isCitizen == false)
                {
                    // When CurTurn is exactly 6 it becomes 7; any other value is left as it is.
                    if(GameManager.Instance.CurTurn == 6)
                    {
                        GameManager.Instance.CurTurn++;
                    }
                    
                    if (_pickedUpFigure.fromLeftHoldingSlot)
                    {
                        GameManager.Instance.leftHoldingSlot.isOccupied = false;
                        GameManager.Instance.leftHoldingSlot.heldFigureName = null;

                        // isCannon is reset so the emptied slot piece is no longer treated as a
                        // cannon.
                        _pickedUpFigure.isCannon = false;
                        _pickedUpFigure.GetComponent<Image>().sprite = null;
                    }

                    else if (_pickedUpFigure.fromRightHoldingSlot)
                    {
                        GameManager.Instance.rightHoldingSlot.isOccupied = false;
                        GameManager.Instance.rightHoldingSlot.heldFigureName = null;

                        _pickedUpFigure.isCannon = false;
                        _pickedUpFigure.GetComponent<Image>().sprite = null;
                    }
                    
                    else
                    {
                        SpawnFigure.Instance.SpawnNext();
                    }

                    tempTile.ClearTile();
                    tempTile.transform.GetChild(0).GetComponent<Draggable>().PlayMergeAnim();
                }
                else
                {
                    // A citizen tile is not cleared. It is added to citizensToConvert, and the
                    // cannon is used up from its source in the same way.
                    GameManager.Instance.citizensToConvert.Add(tempTile);



                    if (_pickedUpFigure.fromLeftHoldingSlot)
                    {
                        GameManager.Instance.leftHoldingSlot.isOccupied = false;
                        GameManager.Instance.leftHoldingSlot.heldFigureName = null;

                        _pickedUpFigure.isCannon = false;
                        _pickedUpFigure.GetComponent<Image>().sprite = null;
                    }

                    else if (_pickedUpFigure.fromRightHoldingSlot)
                    {
                        GameManager.Instance.rightHoldingSlot.isOccupied = false;
                        GameManager.Instance.rightHoldingSlot.heldFigureName = null;

                        _pickedUpFigure.isCannon = false;
                        _pickedUpFigure.GetComponent<Image>().sprite = null;
                    }
                    
                    else
                    {
                        SpawnFigure.Instance.SpawnNext();
                    }
                }

                // DropUpdate runs for both cannon outcomes, after the tile has been cleared or
                // queued.
                GameManager.Instance.DropUpdate(tempTile);
            }
            else if (_pickedUpFigure.isHandOfGod == true)
            {
                GameManager.Instance.pickUpSource.Play();
                // At tutorial stage 3 the hand of god costs nothing. The tile's figure and an
                // extra soldier are both queued through CreateNext, without checking handsLeft.
                if (TutorialController.Instance.GetTutStage() == 3)
                {
                    tempTile = this.gameObject.GetComponent<Tile>();
                    SpawnFigure.Instance.CreateNext(tempTile.transform.GetChild(0).GetComponent<Image>().sprite.name, 1);
                    TutorialController.Instance.AddToTutStage();
                    TutorialController.Instance.TutorialUpdate();
                    SpawnFigure.Instance.CreateNext("soldier", 1);
                    tempTile.ClearTile();
                }
                else if (GameManager.Instance.handsLeft > 0)
                {
                    Quests.Instance.UpdateQuests(4);
                    Quests.Instance.UpdateQuests(5);
                    Quests.Instance.UpdateQuests(6);

                    PlayFabHandler.Instance.PayOneBalloon();

                    // The tile's sprite name is read before ClearTile, so the lifted figure is
                    // what CreateNext receives.
                    tempTile = this.gameObject.GetComponent<Tile>();
                    SpawnFigure.Instance.CreateNext(tempTile.transform.GetChild(0).GetComponent<Image>().sprite.name, 1);
                    tempTile.ClearTile();
                }
            }

        }
        else if (this.gameObject.name.Contains("Left") && _pickedUpFigure.isHandOfGod == false && _pickedUpFigure.fromRightHoldingSlot == false) //Left Holding Slot
        {
            // The Left slot branch is chosen by this object's name. At stage 6 the tutorial
            // advances even if the slot then refuses the piece.
            if (TutorialController.Instance.GetTutStage() == 6)
            {
                TutorialController.Instance.AddToTutStage();
                TutorialController.Instance.TutorialUpdate();
            }

            // isBought must equal 1 and the slot must be free. Otherwise nothing changes and the
            // piece simply returns.
            if (GameManager.Instance.leftHoldingSlot.isBought == 1 && GameManager.Instance.leftHoldingSlot.isOccupied == false)
            {
                GameManager.Instance.leftHoldingSlot.isOccupied = true;

                if (_pickedUpFigure.GetComponent<Image>().sprite.name.Contains("cannon"))
                {
                    // The slot's second child is the Draggable that carries the stored figure. A
                    // name containing cannon flags it, so it acts as a cannon when dragged out.
                    GameManager.Instance.leftHoldingSlot.transform.GetChild(1).GetComponent<Draggable>().isCannon = true;
                }
                GameManager.Instance.leftHoldingSlot.transform.GetChild(1).GetComponent<Image>().sprite = _pickedUpFigure.GetComponent<Image>().sprite;
                GameManager.Instance.leftHoldingSlot.heldFigureName = _pickedUpFigure.GetComponent<Image>().sprite.name;
                SpawnFigure.Instance.SpawnNext();
            }
        }
        else if (this.gameObject.name.Contains("Right") && _pickedUpFigure.isHandOfGod == false && _pickedUpFigure.fromLeftHoldingSlot == false)//Right Holding Slot
        {
            // The right slot works like the left one but has no tutorial step.
            if (GameManager.Instance.rightHoldingSlot.isBought == 1 && GameManager.Instance.rightHoldingSlot.isOccupied == false)
            {
                GameManager.Instance.rightHoldingSlot.isOccupied = true;
                if (_pickedUpFigure.GetComponent<Image>().sprite.name.Contains("cannon"))
                {
                    GameManager.Instance.rightHoldingSlot.transform.GetChild(1).GetComponent<Draggable>().isCannon = true;
                }
                GameManager.Instance.rightHoldingSlot.transform.GetChild(1).GetComponent<Image>().sprite = _pickedUpFigure.GetComponent<Image>().sprite;
                GameManager.Instance.rightHoldingSlot.heldFigureName = _pickedUpFigure.GetComponent<Image>().sprite.name;
                SpawnFigure.Instance.SpawnNext();
            }
        }
        // Cleared so no tile reference outlives this call.
        tempTile = null;
    }
}
