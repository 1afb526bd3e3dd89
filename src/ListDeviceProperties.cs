using System.Text;
using UnityEngine;
using UnityEngine.UI;

/**
 * No longer used, but the dropdown list on the ADJUST_CONFIG showing the settings.
 */
public class ListDeviceProperties : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void updateProperties() {
		StringBuilder sb = new StringBuilder();

		sb.AppendLine("properties");
		// Unlike the selector, this list starts at index 0.
		for (int i = 0; i < SteamVR.connected.Length; i++) {
			if (SteamVR.connected[i]) {
				sb.AppendLine(i + " - " + GetTrackedDeviceString((uint)i, Valve.VR.ETrackedDeviceProperty.Prop_ModelNumber_String));
			}
		}
		this.GetComponent<InputField>().text = sb.ToString();
		Debug.Log(sb.ToString());
	}

	public string GetTrackedDeviceString(uint deviceId, Valve.VR.ETrackedDeviceProperty property) {
		Valve.VR.ETrackedPropertyError error = Valve.VR.ETrackedPropertyError.TrackedProp_Success;
		uint capacity = SteamVR.instance.hmd.GetStringTrackedDeviceProperty(deviceId, property, null, 0, ref error);
		if (capacity > 1) {
			StringBuilder sb = new StringBuilder((int)capacity);
			SteamVR.instance.hmd.GetStringTrackedDeviceProperty(deviceId, property, sb, capacity, ref error);
			return sb.ToString();
		}
		return null;
	}
}
