/*
 * Keeps the last object whose trigger it entered, and reads that object's name as an integer.
 */
using UnityEngine;

public class Needle : MonoBehaviour
{
    public static Needle Instance;

    public GameObject curPrize;

    private void Awake()
    {
        Instance = this;
    }

	private void OnTriggerEnter2D(Collider2D other)
	{
		curPrize = other.gameObject;
	}

    public int GetPrizeName()
    {
        return int.Parse(curPrize.name);
    }
}
