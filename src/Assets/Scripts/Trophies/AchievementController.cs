/*
 * Drives the trophy panel: spins the shine image, keeps a share flag tied to a checkbox, and
 * grants balloons through PlayFabHandler when a trophy is shared. The flag starts true.
 * CheckBoxClick flips it together with the check mark, ReEnableCheck resets both, and GetShare
 * lets other code read the flag before RewardForShare closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one stored.
    /// </summary>
    public static AchievementController Instance;

    // Reference trophy panel
    [SerializeField] public GameObject trophypanel;
    // Reference of checkbox gameobject
    [SerializeField] private GameObject checkbox;
    // Reference of check gameobject
    [SerializeField] private GameObject check;

    // Rotation for the shine behind each trophy icon
    [SerializeField] private Image shine;
    [SerializeField] private GameObject sharebut;

    // The GameObject that says if the trophy was shared
    public GameObject sharetext;

    // Share button text reference
    public Text shareButText;
    public Text rewardamount;

    // Image exclusive to the trophy 
    public Image figure;

    // Hard coded value to help problems with value lerps
    private float rotRatio = 35f;
    private bool share = true;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Lerping from z to z + rotRatio at t = deltaTime adds rotRatio × deltaTime each step. In
    /// FixedUpdate, deltaTime is the fixed step, so a step of 0.02 gives 0.7 degrees per call,
    /// about 35 degrees a second.
    /// </summary>
    private void FixedUpdate()
    {
        // Smoothly rotates the shine
        shine.transform.rotation = Quaternion.Euler(0, 0, Mathf.Lerp(shine.transform.rotation.eulerAngles.z, shine.transform.rotation.eulerAngles.z + rotRatio, Time.deltaTime));
    }

    public void CheckBoxClick()
    {
        // The check mark's visibility drives the toggle: share is set to match the new state, and
        // the button sound plays either way.
        if (!check.activeSelf)
        {
            share = true;
            check.SetActive(true);
            GameManager.Instance.ButtonSound();
        }
        else
        {
            share = false;
            check.SetActive(false);
            GameManager.Instance.ButtonSound();
        }
    }

    /// <summary>
    /// Shows the check and turns sharing back on, with no button sound.
    /// </summary>
    public void ReEnableCheck()
    {
        check.SetActive(true);
        share = true;
    }

    public bool GetShare()
    {
        return share;
    }


    // Rewards balloons based on which trophy is shared. Was too lazy to do it any better
    public void RewardForShare(int _id)
    {
        // Amounts never fall along each run of ids: 13 to 19 then 110 to 115, and 23 to 29 then
        // 210 to 215. For example, 111 adds 25 balloons and 215 adds 150.
        switch (_id)
        {
            case 13:
                PlayFabHandler.Instance.AddBalloons(3);
                break;
            case 14:
                PlayFabHandler.Instance.AddBalloons(5);
                break;
            case 15:
                PlayFabHandler.Instance.AddBalloons(5);
                break;
            case 16:
                PlayFabHandler.Instance.AddBalloons(10);
                break;
            case 17:
                PlayFabHandler.Instance.AddBalloons(10);
                break;
            case 18:
                PlayFabHandler.Instance.AddBalloons(15);
                break;
            case 19:
                PlayFabHandler.Instance.AddBalloons(15);
                break;
            case 110:
                PlayFabHandler.Instance.AddBalloons(15);
                break;
            case 111:
                PlayFabHandler.Instance.AddBalloons(25);
                break;
            case 112:
                PlayFabHandler.Instance.AddBalloons(25);
                break;
            case 113:
                PlayFabHandler.Instance.AddBalloons(50);
                break;
            case 114:
                PlayFabHandler.Instance.AddBalloons(50);
                break;
            case 115:
                PlayFabHandler.Instance.AddBalloons(150);
                break;

            case 23:
                PlayFabHandler.Instance.AddBalloons(5);
                break;
            case 24:
                PlayFabHandler.Instance.AddBalloons(5);
                break;
            case 25:
                PlayFabHandler.Instance.AddBalloons(5);
                break;
            case 26:
                PlayFabHandler.Instance.AddBalloons(10);
                break;
            case 27:
                PlayFabHandler.Instance.AddBalloons(10);
                break;
            case 28:
                PlayFabHandler.Instance.AddBalloons(15);
                break;
            case 29:
                PlayFabHandler.Instance.AddBalloons(25);
                break;
            case 210:
                PlayFabHandler.Instance.AddBalloons(25);
                break;
            case 211:
                PlayFabHandler.Instance.AddBalloons(25);
                break;
            case 212:
                PlayFabHandler.Instance.AddBalloons(25);
                break;
            case 213:
                PlayFabHandler.Instance.AddBalloons(75);
                break;
            case 214:
                PlayFabHandler.Instance.AddBalloons(100);
                break;
            case 215:
                PlayFabHandler.Instance.AddBalloons(150);
                break;

            // Any other id grants nothing, but the panel still closes below.
            default:
                break;
        }

        // Runs after the switch for every id, so sharing always hides the panel.
        trophypanel.SetActive(false);
    }
}
