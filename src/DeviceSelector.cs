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
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Called by the UI when the user confirms the choice.
	/// </summary>
	public void next() {
	}
}
