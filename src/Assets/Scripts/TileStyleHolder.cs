using UnityEngine;

[System.Serializable]
public class TileStyle
{
    // The sprite is named after its figure, the game reads the figure's name back from it
    public Sprite Icon;
    public int Tier;
}

public class TileStyleHolder : MonoBehaviour
{
    public static TileStyleHolder Instance;

    // 0 hole, 1 sheep ... 28 queen, 29 cannon, 30 soldier, in the order of GameManager.RespawnApplyStyle
    public TileStyle[] TileStyles;

    private void Awake()
    {
        Instance = this;
    }
}
