/*
 * SetActualPart looks the item id up in PlayFabHandler's icons. If found, it sets the sprite and
 * rewardNum to 1; if not, rewardNum becomes 0 and the old sprite stays. ClearParts hides the image
 * and clears both.
 */
using UnityEngine;
using UnityEngine.UI;

// Shows the part that a chest gave
public class FigurePartHelper : MonoBehaviour
{
    public static FigurePartHelper Instance;

    public int rewardNum;

    private void Awake()
    {
        Instance = this;
    }

    public void SetActualPart(string _itemId)
    {
        Sprite _icon;
        if (PlayFabHandler.Instance.allPartIcons.TryGetValue(_itemId, out _icon))
        {
            GetComponent<Image>().sprite = _icon;
            rewardNum = 1;
        }
        else
        {
            rewardNum = 0;
        }
    }

    public void ClearParts()
    {
        GetComponent<Image>().enabled = false;
        GetComponent<Image>().sprite = null;
        rewardNum = 0;
    }
}
