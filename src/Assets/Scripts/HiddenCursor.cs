using UnityEngine;

public class HiddenCursor : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake wins.
    /// </summary>
    public static HiddenCursor Instance;

    private Animator m_anim; 
    private bool animPlaying;
    Vector3 cursorPos = new Vector3(0, 0, 0);

    private float resolutionYoffset; // This is a hack to take into account the height of the game window in the editor.

    private void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        m_anim = this.gameObject.GetComponent<Animator>();
        // Integer division happens before the float store, e.g. 1080 / 20 gives 54 and 1366 / 20
        // gives 68.
        resolutionYoffset = Screen.currentResolution.height / 20; // Any more of a hack and someone would have snapped in two.
    }

    // Update is called once per frame
    void Update()
    {
        cursorPos.x = Input.mousePosition.x;
        cursorPos.y = Input.mousePosition.y + resolutionYoffset;
        // ScreenToWorldPoint takes z as the depth from the camera. Camera.main needs a camera
        // tagged MainCamera.
        cursorPos.z = this.transform.position.z;
        cursorPos = Camera.main.ScreenToWorldPoint(cursorPos);
        // Only x and y come from the converted point, so the cursor keeps its own depth.
        this.transform.position = new Vector3(cursorPos.x, cursorPos.y, this.transform.position.z);
    }

    public void PickUp()
    {
        // This keeps the pick-up animation from restarting while it plays. PlayPickedUpAnim itself
        // skips this check.
        if (!animPlaying)
        {
            PlayPickedUpAnim();
        }
    }

    public void PlayPickedUpAnim()
    {
        animPlaying = true;
        m_anim.SetBool("FigurePickedUp", true);
    }

    public void Drop()
    {
        this.transform.eulerAngles = new Vector3(0, 0, 0); // Set rotation to 0.0.0 to stop wonky transforms when moving
        // Clearing the flag lets the next PickUp play the animation again.
        animPlaying = false;
        m_anim.SetBool("FigurePickedUp", false);
    }
}
