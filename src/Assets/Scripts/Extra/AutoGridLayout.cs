/*
 * Sizes every grid cell so the children exactly fill this RectTransform, replacing cellSize during
 * horizontal layout. One axis count comes from the serialized column or row setting, raised to at
 * least 1. The other axis count is the child count divided by it, rounded up.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[AddComponentMenu("Layout/Auto Grid Layout Group", 152)]
public class AutoGridLayout : GridLayoutGroup
{
    [SerializeField]
    private bool m_IsColumn;

    [SerializeField]
    private int m_Column = 1;

    [SerializeField]
    private int m_Row = 1;

    public override void CalculateLayoutInputHorizontal()
    {
        base.CalculateLayoutInputHorizontal();
        float columnsF = -1;
        float rowF = -1;
        if (m_IsColumn)
        {
            columnsF = m_Column;
            if (columnsF <= 0)
                columnsF = 1;
            rowF = Mathf.CeilToInt(transform.childCount / columnsF);
            if (rowF <= 0)
                rowF = 1;
        }
        else
        {
            rowF = m_Row;
            if (rowF <= 0)
                rowF = 1;
            columnsF = Mathf.CeilToInt(transform.childCount / rowF);
            if (columnsF <= 0)
                columnsF = 1;
        }

        // Example: 7 children with 3 columns gives 3 rows. A 300-wide rect with spacing.x 10 and
        // no padding leaves 280, so each cell is about 93.3 wide.
        var fitHeight = (rectTransform.rect.height - ((rowF - 1) * spacing.y) - (padding.top + padding.bottom));
        var fitWidth = (rectTransform.rect.width - ((columnsF - 1) * spacing.x) - (padding.right + padding.left));
        Vector2 size = new Vector2(fitWidth / columnsF, fitHeight / rowF);

        cellSize = size;
    }
}
