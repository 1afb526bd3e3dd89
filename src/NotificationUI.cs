/*
 * Shows a step-by-step instruction label over the screen, chosen by the ProcessManager's current
 * state. Update recomputes the label's rectangle and font size each frame from the monitor
 * camera's AspectRatioLock scale rectangle. OnGUI then draws the text for the active state with
 * that rectangle and style.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationUI : MonoBehaviour
{
	public ProcessManager processManager;
	public Text instructionText;
	public Camera monitorCamera;
	public Rect aspectRatioRect;
	public Rect labelLocation;
	private GUIStyle labelStyle = new GUIStyle();

    // Update is called once per frame
    public void Update()
    {
		aspectRatioRect = monitorCamera.GetComponent<AspectRatioLock> ().scaleRect;
		
		//Calculate the size and position of the centered box
		float x = (Screen.width - Screen.width*aspectRatioRect.width) / 2;
		float y = (Screen.height - Screen.height*aspectRatioRect.height) / 2;
		
		//Create a new label with the coordinates and size
		labelLocation = new Rect(x, y, Screen.width, Screen.height);
		// The font shrinks with the scaled area: width 0.8 and height 0.5 give 25 * 0.4 = 10.
		labelStyle.fontSize = (int)(25f * aspectRatioRect.width * aspectRatioRect.height);
		
		//Features
		labelStyle.stretchWidth = true;
		labelStyle.wordWrap = true;
		labelStyle.normal.textColor = Color.white;
    }

	void OnGUI()
	{
		// States with no case here, such as GET_WEBCAM, draw no label.
		switch (processManager.currentState) {
		case ConfigState.WAIT_FOR_CONTROLLERS:
			GUI.Label (labelLocation, "Step 1:\nTurn on TWO controllers ONLY. One should be attached to your camera in some way.", labelStyle);
			break;
		case ConfigState.IDENTIFY_CONTROLLERS:
			GUI.Label (labelLocation, "Step 2:\nPull the trigger on the controller that is NOT attached to the camera", labelStyle);
			break;
		case ConfigState.MARK_CAMERA_POINT:
			GUI.Label (labelLocation, "Step 3:\nPress Grips while REAR of the controller is directly infront of your camera lens\nTake a picture with the attached camera now!", labelStyle);
			break;
		case ConfigState.MARK_VIEW_POINTS:
			GUI.Label (labelLocation, "Step 4:\nTouch the REAR of the controller to EACH of the marked points and press the grip.\nPull the trigger when complete\nNote: The more points the better.", labelStyle);
			break;
		case ConfigState.ADJUST_CONFIG:
			GUI.Label (labelLocation, "Step 6:Move the digital points until they line up with the real points.\n\nControls:\nArrow Keys: Horizontal/Vertical rotation.\nQ and W: Camera Tilt\nA and S: Field of View", labelStyle);
			break;
		}
	}

}
