using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/**
 * The dropdown box of devices used in the GET_WEBCAM state.
 */
public class DeviceSelector : MonoBehaviour {
	/// <summary>
	/// Set in the editor.
	/// </summary>
	public ProcessManager processManager;
	// Use this for initialization
	void Start () {
		List<string> names = new List<string>();
		foreach (WebCamDevice device in WebCamTexture.devices) {
			names.Add(device.name);
		}
		GetComponent<Dropdown>().ClearOptions();
		GetComponent<Dropdown>().AddOptions(names);
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Called by the UI when the user confirms the choice.
	/// </summary>
	public void next() {
		Dropdown dropdown = GetComponent<Dropdown>();
		processManager.webcamSelected(dropdown.options[dropdown.value].text);
		processManager.stateComplete(ConfigState.GET_WEBCAM);
		gameObject.SetActive(false);
	}
}
