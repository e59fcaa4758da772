/*
 * Lets a UI figure be dragged onto board tiles or holding slots. OnBeginDrag lifts the figure
 * under the cursor object. While it is held, FixedUpdate casts a 2D physics ray from its position
 * on every physics step to pick and highlight a drop target. OnEndDrag passes the figure to that
 * target's DropZone, then puts the dragged object back under the parent it had before. The placed
 * figure on the board is a sprite copy made by DropZone.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Draggable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Result of the latest ray, overwritten on each physics step while a piece is held.
    /// </summary>
    RaycastHit2D m_raycast = new RaycastHit2D();

    /// <summary>
    /// Every Awake overwrites this, so with several draggables in the scene it refers to whichever
    /// woke last.
    /// </summary>
    public static Draggable Instance;

    /// <summary>
    /// Set on pieces sitting in a holding slot. Such pieces keep full scale when lifted and cannot
    /// target another holding slot.
    /// </summary>
    public bool fromLeftHoldingSlot;
    public bool fromRightHoldingSlot;
    /// <summary>
    /// Cannon and hand-of-god pieces aim at occupied tiles and get a figure highlight instead of
    /// the tile hover highlight.
    /// </summary>
    public bool isHandOfGod;
    public bool isCannon;
    public int CurTier;
    /// <summary>
    /// DropZone sets this on a tile's figure once a piece lands there. It blocks both drag
    /// handlers, so placed figures stay put.
    /// </summary>
    public bool isDropped;

    /// <summary>
    /// Captured in OnBeginDrag and restored in OnEndDrag.
    /// </summary>
    public Transform oldParent;
    public Transform parentToReturnTo;
    /// <summary>
    /// The current candidate found by the ray. m_dropReference is its DropZone, and OnEndDrag only
    /// drops when that reference is non-null.
    /// </summary>
    public GameObject m_dropTarget;
    DropZone m_dropReference;
    bool pickedUp;

    Animator m_figAnim;

    public PieceDropAnim pdrop;

    private void Awake()
    {
        Instance = this;
    }
    private void Start()
    {
        if (!isHandOfGod)
        {
            // Hand-of-god pieces get no animator, so PlayMergeAnim relies on this not being one.
            m_figAnim = gameObject.transform.GetChild(0).GetComponent<Animator>();
        }
    }
    public void FixedUpdate()
    {
        if (pickedUp)
        {
            // The ray runs along +z from the piece's own position, which follows the cursor
            // parent, for up to 100 units. Only 2D colliders under the piece can be hit.
            m_raycast = Physics2D.Raycast(transform.position, Vector3.forward, 100);
            if (m_raycast)
            {
                if (m_raycast.transform.gameObject.GetComponent<Tile>() != null)
                {
                    // Before switching to the new tile, undo the previous tile's highlight: a
                    // figure highlight for cannon or hand-of-god pieces, a tile highlight for
                    // normal pieces.
                    if (isHandOfGod||isCannon)
                    {
                        if (m_dropTarget != null && m_dropTarget.GetComponent<Tile>() != null)
                        {
                            m_dropTarget.GetComponent<Tile>().FigureHighlight(false);
                        }
                    }
                    else
                    {
                        if (m_dropTarget != null && m_dropTarget.GetComponent<Tile>() != null)
                        {
                            m_dropTarget.GetComponent<Tile>().TileHighlightDefault();
                        }
                    }

                    m_dropTarget = m_raycast.transform.gameObject;
                    m_dropReference = m_raycast.transform.gameObject.GetComponent<DropZone>();

                    // On an empty tile only normal pieces show the hover highlight. Cannon and
                    // hand-of-god pieces still keep the reference, and DropOverride then sends
                    // them back.
                    if (!m_raycast.transform.gameObject.GetComponent<Tile>().isOccupied)
                    {
                        if (!isHandOfGod && !isCannon)
                        {
                            m_dropTarget.GetComponent<Tile>().TileHighlightMouse();
                        }


                    }

                    else if (m_raycast.transform.gameObject.GetComponent<Tile>().isOccupied)
                    {
                        

                        // Occupied tiles are valid only for cannon and hand-of-god pieces. A
                        // normal piece clears both target and reference here, so releasing over a
                        // filled tile does nothing.
                        if (isHandOfGod||isCannon)
                        {
                            m_dropTarget.GetComponent<Tile>().FigureHighlight(true);
                            parentToReturnTo = oldParent;
                        }
                        else
                        {
                            parentToReturnTo = oldParent;
                            m_dropReference = null;

                            if (m_dropTarget != null && m_dropTarget.GetComponent<Tile>() != null)
                            {
                                m_dropTarget.GetComponent<Tile>().FigureHighlight(false);
                                m_dropTarget.GetComponent<Tile>().TileHighlightDefault();
                                m_dropTarget = null;
                            }

                        }



                    }
                }
                else if (m_raycast.transform.gameObject.GetComponent<HolderSlot>() != null &&
                    m_raycast.transform.gameObject.GetComponent<HolderSlot>().isOccupied == false
                    && m_raycast.transform.gameObject.GetComponent<HolderSlot>().isBought == 1
                    && isHandOfGod == false && fromLeftHoldingSlot == false && fromRightHoldingSlot == false)
                {
                    // A free holding slot with isBought equal to 1 accepts only normal pieces that
                    // did not come from a holding slot. A hit on any other collider leaves the
                    // previous target unchanged.
                    if (m_dropTarget != null && m_dropTarget.GetComponent<Tile>() != null)
                    {
                        m_dropTarget.GetComponent<Tile>().FigureHighlight(false);
                        m_dropTarget.GetComponent<Tile>().TileHighlightDefault();
                    }
                    m_dropTarget = m_raycast.transform.gameObject;
                    m_dropReference = m_raycast.transform.gameObject.GetComponent<DropZone>();
                }

            }
            else 
            {
                // The ray hit nothing, so the target is cleared and releasing here just returns
                // the piece.
                parentToReturnTo = oldParent;
                m_dropReference = null;

                if (m_dropTarget != null && m_dropTarget.GetComponent<Tile>() != null)
                {
                    m_dropTarget.GetComponent<Tile>().FigureHighlight(false);
                    m_dropTarget.GetComponent<Tile>().TileHighlightDefault();
                    m_dropTarget = null;
                }
            }
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Placed figures and empty slots with a null sprite cannot be lifted.
        if (isDropped == false && GetComponent<Image>().sprite != null)
        {
            pickedUp = true;

            if (fromLeftHoldingSlot == false && fromRightHoldingSlot == false)
            {
                gameObject.GetComponent<RectTransform>().localScale = new Vector3(.8f, .8f, 1f);
            }


            HiddenCursor.Instance.PickUp();
            // Turning off raycast blocking lets UI pointer events pass through the piece while it
            // is carried.
            GetComponent<CanvasGroup>().blocksRaycasts = false;

            parentToReturnTo = this.transform.parent;
            oldParent = parentToReturnTo;

            // Parenting to the cursor object makes the piece follow the pointer, which is why
            // OnDrag is empty.
            this.transform.SetParent(GameManager.Instance.m_cursorRef.transform);


        }

    }

    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (isDropped == false && GetComponent<Image>().sprite != null)
        {
            HiddenCursor.Instance.Drop();

            gameObject.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);

            if (m_dropReference != null)
            {
                // The highlight is removed before DropOverride runs and changes the tile's state.
                if (m_dropTarget.GetComponent<Tile>() != null)
                {
                    m_dropTarget.GetComponent<Tile>().FigureHighlight(false);
                }

                m_dropReference.DropOverride(this);

                // PieceDrop fires on the target's first child whenever the target is not a holding
                // slot, whatever DropOverride did with the drop.
                if (m_dropReference.gameObject.GetComponent<HolderSlot>() == null)

                {
                    m_dropTarget.transform.GetChild(0).gameObject.GetComponent<Animator>().SetTrigger("PieceDrop");
                }
            }

            // Drag state is reset here so the next FixedUpdate no longer casts rays.
            pickedUp = false;

            m_dropReference = null;
            m_dropTarget = null;

            GetComponent<CanvasGroup>().blocksRaycasts = true;

            this.transform.SetParent(oldParent);



        }
    }


    public void PlayMergeAnim()
    {
        // Alpha 0 hides this image, leaving only the child animator's merge animation visible.
        GetComponent<Image>().color = new Color(1, 1, 1, 0);

        m_figAnim.SetTrigger("TileMerge");
    }
}
