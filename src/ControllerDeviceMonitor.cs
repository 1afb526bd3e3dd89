/*
 * Shows a connection warning when Time.time has not moved since the previous Update, which means
 * the game clock has stalled. Once time moves again it hides the warning and asks ProcessManager
 * to re-find device indices from their stored metadata.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControllerDeviceMonitor : MonoBehaviour {

	public ProcessManager processManager;
	public Image connectionWarningImage;
	public SteamVR_TrackedObject deviceOne;
	public SteamVR_TrackedObject deviceTwo;

    private SteamVR_TrackedObject.EIndex lastIndexOne = SteamVR_TrackedObject.EIndex.None;
    private SteamVR_TrackedObject.EIndex lastIndexTwo = SteamVR_TrackedObject.EIndex.None;

	public float lastUpdateTime;
	public bool timeStopped = false;
    
	// Use this for initialization
	void Start () {
		// Set one second behind so the first Update can never count as a stall.
		lastUpdateTime = Time.time - 1;
	}
	
	// Update is called once per frame
	void Update () {
		// This relies on the order of ConfigState values: checks start only after the
		// WAIT_FOR_CONTROLLERS step.
		if (processManager.currentState <= ConfigState.WAIT_FOR_CONTROLLERS) {
			return;
        }

		if (lastUpdateTime == Time.time  && !timeStopped) {
			timeStopped = true;
			connectionWarningImage.transform.gameObject.SetActive(true);
		} else if (timeStopped && Time.time != lastUpdateTime) {
			timeStopped = false;
			connectionWarningImage.transform.gameObject.SetActive(false);

			//Update device metadata.
			processManager.resetDeviceIndexFromMetadata();
		}

		lastUpdateTime = Time.time;
    }

   
}
