/*
 * Rides on the hand controller. While its trigger collider touches something, it shows the view
 * box and lets the hand controller's trigger button pick the box up and drop it. Entering the
 * collider also locks the monitor's RX attribute, unless one of RX, RY or RZ was already locked.
 * Leaving unlocks RX under the same condition.
 */
using UnityEngine;

public class PlacementControl : MonoBehaviour
{
	public ProcessManager processManager;
	public GameObject hmdViewBox;
	public ModificationMonitor modificationMonitor;
	private bool alreadyLocked;
	private bool colliding = false;

	private void Start ()
	{
		
	}

	// Update is called once per frame
	private void Update ()
	{
		// Re-parents whenever the hand controller changes, so this object follows whichever
		// controller ProcessManager currently reports as the hand.
		if (processManager.HandController != null && processManager.HandController.gameObject != transform.parent.gameObject) {
			transform.parent = processManager.HandController.transform;
			transform.localPosition = Vector3.zero;
		}
		if (colliding) {
			SteamVR_Controller.Device device = getDevice ();
           
			if (device.GetPressDown (SteamVR_Controller.ButtonMask.Trigger)) {
				hmdViewBox.transform.parent = processManager.HandController.transform;
			} else if (device.GetPressUp (SteamVR_Controller.ButtonMask.Trigger)) {
				hmdViewBox.transform.parent = null;
			}
		}
	}
    
	private SteamVR_Controller.Device getDevice ()
	{
		return SteamVR_Controller.Input ((int)processManager.HandController.index);
	}

	private void OnTriggerEnter (Collider col)
	{
		if (!colliding) {
			hmdViewBox.GetComponent<Renderer> ().enabled = true;
			colliding = true;
            
			//Lock the rotation while it's in progress
			alreadyLocked = modificationMonitor.anyLocked (ConfigAttribute.RX, ConfigAttribute.RY, ConfigAttribute.RZ);
			// alreadyLocked records whether a rotation lock existed before entry, so exit only
			// releases the lock that this object set.
			if (!alreadyLocked) {
				modificationMonitor.lockAttribute (ConfigAttribute.RX, true);
			}
			
			Debug.Log ("Switch Trigger Enter");
		}
	}

	private void OnTriggerExit (Collider col)
	{
		hmdViewBox.GetComponent<Renderer> ().enabled = false;
		colliding = false;
        
		//Unlock the rotation after it's placed
		if (!alreadyLocked) {
			modificationMonitor.lockAttribute (ConfigAttribute.RX, false);
		}
		
		Debug.Log ("Switch Trigger Exit");
	}
}
