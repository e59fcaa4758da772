using UnityEngine;
using UnityEngine.UI;

public class PortalWarp : MonoBehaviour
{
    // Keep reference to portal image
    [SerializeField] private Image mPortal;
    
	/// <summary>
	/// Lerp by deltaTime turns 30 * deltaTime degrees per step, e.g. 0.6° at 0.02 s, about 30° per
	/// second.
	/// </summary>
	void FixedUpdate ()
    {
        // Rotate about z smoothly
        mPortal.transform.rotation = Quaternion.Euler(0, 0, Mathf.Lerp(mPortal.transform.rotation.eulerAngles.z, mPortal.transform.rotation.eulerAngles.z + 30.0f, Time.deltaTime));
	}
}
