using UnityEngine;

public class Chest : MonoBehaviour
{
    // Reference to large chest to set it inactive once chest has been opened.
    [SerializeField] private GameObject LargeChestRef;
    // Reference to Animator that controls chest open and bobble animations
    [SerializeField] private Animator chestAnimator;
    // Bobbling state of the chest
    private int bobbled;

    public void ChestBobble()
    {
        // Checks if bobbed is more than two, this is functionally so that when the chest stops bobbling and blooms before opening
        // So it will bobble two times and open third like the timer
        if (bobbled <= 2)
        {
            // Calls made while bobbled is 0, 1 and 2 bobble, so the fourth call opens and resets
            // the count.
            chestAnimator.SetTrigger("ChestBobbleTrig");
            bobbled++;
        }
        else
        {
            chestAnimator.SetTrigger("ChestOpenTrig");
            bobbled = 0;
        }
    }

    public int GetBobbled()
    {
        return bobbled;
    }

    // Accessed when the bloom of behind stars reaches the end of its animation
    public void Open()
    {
        // Only acts after three bobbles. The reset to 0 below keeps a repeated call from opening
        // twice.
        if (bobbled > 2)
        {
            PlayFabHandler.Instance.TryOpenChest();
            chestAnimator.SetTrigger("ChestOpenTrig");
            bobbled = 0;
        }
    }

    // Clears parts when the chest is reset - the putting more info panels after adding parts
    public void ResetChestPanel()
    {
        // Clears both the figure parts and the wheel's chest state.
        FigurePartHelper.Instance.ClearParts();
        Wheel.Instance.ClearChest();
    }
}
