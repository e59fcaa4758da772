// Stand-in for Unity's UI package (the engine is not here): images, texts, buttons and the grid layout keep their values
// so the scripts and the host can read them. Nothing is drawn, no input reaches a button (the host calls the methods a button would), and the
// only layout is the grid placing its children in cells once a frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
    }

    public abstract class LayoutGroup : Behaviour
    {
        public RectOffset padding = new RectOffset();

        public RectTransform rectTransform => (RectTransform)transform;

        public virtual void CalculateLayoutInputHorizontal()
        {
        }    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing;

        internal void Layout()
        {
            try
            {
                CalculateLayoutInputHorizontal();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return;
            }
            Rect area = rectTransform.rect;
            float stepX = cellSize.x + spacing.x;
            float stepY = cellSize.y + spacing.y;
            float width = area.width - padding.left - padding.right;
            int columns = stepX > 0f ? Math.Max(1, (int)Math.Floor((width + spacing.x) / stepX + 1e-3)) : 1;
            int index = 0;
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf)
                {
                    var cell = (RectTransform)child;
                    float x = area.x + padding.left + index % columns * stepX + cellSize.x / 2f;
                    float y = area.y + area.height - padding.top - index / columns * stepY - cellSize.y / 2f;
                    cell.localPosition = new Vector3(x, y, cell.localPosition.z);
                    cell.sizeDelta = cellSize;
                    index++;
                }
            }
        }
    }
}
