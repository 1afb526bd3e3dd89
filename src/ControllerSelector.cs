/*
 * Lets the user pick the two controllers by hand. Each time the object is enabled, connected
 * SteamVR devices from index 1 up are listed in both dropdowns. done then gives the chosen indices
 * to the two tracked objects, unless both dropdowns point at the same entry.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class ControllerSelector : MonoBehaviour {

	public ProcessManager processManager;
	public SteamVR_TrackedObject trackedDeviceOne;
	public SteamVR_TrackedObject trackedDeviceTwo;

	public Text errorText;
	public Dropdown leftController;
	public Dropdown rightController;

	/// <summary>
	/// Maps each dropdown label back to its device index. The labels include the index, so they are
	/// unique.
	/// </summary>
	private Dictionary<string, int> deviceNames = new Dictionary<string, int>();
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnEnable() {
		refreshDevices();
	}

	public string GetTrackedDeviceString(uint deviceId, Valve.VR.ETrackedDeviceProperty property) {
		Valve.VR.ETrackedPropertyError error = Valve.VR.ETrackedPropertyError.TrackedProp_Success;
		// The first call, with no buffer, returns the needed size including the terminator. A size
		// of 1 means an empty value, and null is returned for it.
		uint capacity = SteamVR.instance.hmd.GetStringTrackedDeviceProperty(deviceId, property, null, 0, ref error);
		if (capacity > 1) {
			StringBuilder sb = new StringBuilder((int)capacity);
			SteamVR.instance.hmd.GetStringTrackedDeviceProperty(deviceId, property, sb, capacity, ref error);
			return sb.ToString();
		}
		return null;
	}

	public void refreshDevices() {
		deviceNames = new Dictionary<string, int>();

		//Skip first device.
		for (int i = 1; i < SteamVR.connected.Length; i++) {
			if (SteamVR.connected[i]) {
				// The label reads like "Device3 - <model number>".
				deviceNames.Add("Device" + i + " - " + GetTrackedDeviceString((uint) i, Valve.VR.ETrackedDeviceProperty.Prop_ModelNumber_String), i);
			}
		}

		// Both dropdowns are reset to the first entry before the options are rebuilt.
		leftController.value = 0;
		rightController.value = 0;
		populateDropdowns();
	}

	private void populateDropdowns() {
		leftController.ClearOptions();
		rightController.ClearOptions();

		List<string> deviceNamesList = new List<string>(deviceNames.Keys);

		leftController.AddOptions(deviceNamesList);
		rightController.AddOptions(deviceNamesList);
	}
	public void done() {
		// Picking the same entry twice shows errorText for 3 seconds and assigns nothing.
		if (leftController.value == rightController.value) {
			showError();
			return;
		}

		// The chosen option's text is the key back to the device index.
		trackedDeviceOne.SetDeviceIndex(deviceNames[leftController.options[leftController.value].text]);
		trackedDeviceTwo.SetDeviceIndex(deviceNames[rightController.options[rightController.value].text]);
	}

	private void showError() {
		StartCoroutine(errorCoroutine(3));
	}

	private IEnumerator errorCoroutine(float delay) {
		errorText.enabled = true;
		yield return new WaitForSeconds(delay);
		errorText.enabled = false;
    }
}
