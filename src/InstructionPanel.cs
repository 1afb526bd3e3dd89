/*
 * Shows the title, step counter and instructions for ProcessManager's current ConfigState,
 * refreshing only when the state changes. The hide button slides the panel between two anchored
 * positions. openGuide opens a help page chosen by the same state.
 */
using UnityEngine;
using UnityEngine.UI;

public class InstructionPanel : MonoBehaviour {

	public ProcessManager processManager;
	public Text InstructionLabel;
	public Button hideButton;
	private bool panelVisible = true;

	public Text stepName;
	public Text stepText;
	public Text instructionText;
	public Button openTutorial;

	/// <summary>
	/// Starts at the enum's default value. Start calls setValues anyway, so the first display does
	/// not depend on it.
	/// </summary>
	private ConfigState lastState;

	private RectTransform rectTransform;

	/// <summary>
	/// Only the sign of y differs between shown and hidden. showHidePanel reads that sign to tell
	/// which state the panel is in.
	/// </summary>
	private static readonly Vector2 PANEL_VECTOR_SHOWN = new Vector2(0, -76.5f);
	private static readonly Vector2 PANEL_VECTOR_HIDDEN = new Vector2(0, 76.5f);

	// Use this for initialization
	void Start () {
		rectTransform = GetComponent<RectTransform>();
		setValues();
	}
	
	// Update is called once per frame
	void Update () {
		// Texts are rewritten only on a change of state, not every frame.
		if (processManager.currentState == lastState) {
			return;
		}

		setValues();
	}

	/**
	 * Sets the values of the instruction panel based on the Current ConfigState
	 */
	private void setValues() {
		lastState = processManager.currentState;

		// A state with no case here leaves the previous texts on screen.
		switch (processManager.currentState) {
			case ConfigState.GET_WEBCAM:
				stepName.text = "Select your Webcam";
				stepText.text = "0/5";
				instructionText.text = "You shouldn't be seeing this right now. "
					+ "If you are, that means you decompiled my tool. First off, I'm okay with that :P "
					+ "Second, don't judge the quality of this code... I went with a 'If it works...' mentality. "
					+ ":D Ping me if you have a way for me to improve this.";
				break;
			
			case ConfigState.WAIT_FOR_CONTROLLERS:
				stepName.text = "Waiting for Controllers";
				stepText.text = "1/5";
				instructionText.text = "Trying to find two connected controllers. If this doesn't " 
					+ "change in a couple seconds, restart SteamVR.\nIf that still doesn't work, you can "
					+ "select your devices manually by unchecking the automatic option in the starting menu.";
				break;

			case ConfigState.IDENTIFY_CONTROLLERS:
				stepName.text = "Identify your controller in hand";
				stepText.text = "2/5";
				instructionText.text = "Pull the trigger on the controller that is NOT attached to your camera.";
				break;

			case ConfigState.MARK_CAMERA_POINT:
				stepName.text = "Mark the real world camera lens point";
				stepText.text = "3/5";
				instructionText.text = "Press the Grips when the charging port of the controller "
					+ "is directly in front of your MR camera lens.";
                break;

			case ConfigState.MARK_VIEW_POINTS:
				stepName.text = "Mark your real world points";
				stepText.text = "4/5";
				instructionText.text = "Walk around and touch the charging port of the controller to " 
					+ "each of the spots you marked in the real world. Pull the Trigger when done.";
				break;

			case ConfigState.ADJUST_CONFIG:
				stepName.text = "Fine tune your settings";
				// These controls match the trigger, application button and grip handling used
				// during ADJUST_CONFIG.
				instructionText.text = " - Pitch/Yaw/Roll: " 
					+ "With your controller held parallel to the ground pointed at your monitor, "
					+ "Hold the trigger and try to get the game dots close to your markers.\n"
					+ " - FOV: Holding application button and move the controller forward and backwards.\n"
					
					+ " - Camera Position: While holding the controller close to the camera, "
					+ "squeeze the grips and move the controller around until it lines up with the game controller.\n"

					+ "Tip: Line up the controller with the GRIP when close up to the camera and the "
					+ "TRIGGER when farther away. Cycle each step until good.\n"
					+ "Copy the values in the bottom left when complete.";
				stepText.text = "5/5";
				break;
		}
	}

	public void showHidePanel() {
		// A negative y means the panel is currently at the shown position.
		if (rectTransform.anchoredPosition.y < 0) {
			hidePanel();
		} else {
			showPanel();
		}
	}

	private void showPanel() {
		hideButton.GetComponentInChildren<Text>().text = "Hide Instructions";
		rectTransform.anchoredPosition = PANEL_VECTOR_SHOWN;
	}

	private void hidePanel() {
		hideButton.GetComponentInChildren<Text>().text = "Show Instructions";
		rectTransform.anchoredPosition = PANEL_VECTOR_HIDDEN;
	}


	public void openGuide() {
		// GET_WEBCAM and WAIT_FOR_CONTROLLERS open the same page. Any other state opens nothing.
		switch(processManager.currentState) {
			case ConfigState.GET_WEBCAM:
				Application.OpenURL("https://guide.example/getting-started");
				break;

			case ConfigState.WAIT_FOR_CONTROLLERS:
				Application.OpenURL("https://guide.example/getting-started");
				break;

			case ConfigState.IDENTIFY_CONTROLLERS:
				Application.OpenURL("https://guide.example/identify-controllers");
				break;

			case ConfigState.MARK_CAMERA_POINT:
				Application.OpenURL("https://guide.example/mark-camera-point");
				break;

			case ConfigState.MARK_VIEW_POINTS:
				Application.OpenURL("https://guide.example/mark-view-points");
				break;

			case ConfigState.ADJUST_CONFIG:
				Application.OpenURL("https://guide.example/adjust-config");
				break;
		}
	}

	/// <summary>
	/// These switch the panel's whole GameObject on or off, which also stops its Update.
	/// </summary>
	public void enablePanel() {
		this.transform.gameObject.SetActive(true);
	}
	public void disablePanel() {
		this.transform.gameObject.SetActive(false);
	}
}
