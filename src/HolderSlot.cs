/*
 * Holds a slot's figure and flag fields; RemoveCell disables the slot's Button component only when
 * isBought equals 1.
 */
using UnityEngine;

public class HolderSlot : MonoBehaviour
{
    [SerializeField] private GameObject heldFigure;
    public string heldFigureName = string.Empty;
    public int isBought;
    public bool isOccupied;
    public bool IsRight;

    public void RemoveCell()
    {
		if (isBought == 1) 
		{
            gameObject.GetComponent<UnityEngine.UI.Button>().enabled = false;
		}		
    }
}
