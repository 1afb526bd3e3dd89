/*
 * Drives the calibration wizard as a state machine on currentState. Update calls one wait method
 * for the current state; each wait method polls controller input and calls stateComplete when its
 * step is done, which advances the state and runs setup for the next step. Along the way it finds
 * the two tracked controllers and decides which is held and which carries the camera. It then
 * parents the monitor camera to the camera controller, places it at a marked point and aims it at
 * the centre of marked view points. Finally it shows the camera settings as text for copying.
 * Controller vibrations, timed error messages and device reconnection run as coroutines.
 */
using UnityEngine;
using Valve.VR;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text;

public class ProcessManager : MonoBehaviour
{
	/// <summary>
	/// Only stateComplete changes this, and always one step forward; UI buttons reach it through
	/// the overload that takes the expected state.
	/// </summary>
	public ConfigState currentState;
	public InstructionPanel instructionPanel;
	public WebcamDisplay webcamDisplay;
	public string webcamName;
	public GameObject controllerSelect;
	public Camera monitorCamera;
	public ConfigAdjustControl configAdjustControl;
	public SteamVR_TrackedObject trackedDeviceOne;
	public SteamVR_TrackedObject trackedDeviceTwo;
	private SteamVR_TrackedObject leftController;
	private SteamVR_TrackedObject rightController;
	public string trackedDeviceOneMetadata;
	public string trackedDeviceTwoMetadata;
	/// <summary>
	/// The held controller, set in the identification step together with _camera. Both are null
	/// before that step, and the steps that use them come after it in the state order.
	/// </summary>
	private SteamVR_TrackedObject _hand;
	private SteamVR_TrackedObject _camera;
	public Transform attachPoint;
    
    
	/// <summary>
	/// World positions of every accepted view point, in the order they were marked.
	/// </summary>
	public List<Vector3> viewPoints = new List<Vector3> ();
	private GameObject viewPointObjects;
	private GameObject configDisplayContainer;
	private InputField configDisplay;
	public Text errorText;
	private Vector3 lastLookPosition;
	private bool lookAtController;
	private bool autoControllerSelect = true;
	private bool moveWithController;
	private Vector3 lastPosition;

    
	private static readonly Vector3 MARKER_SCALE = new Vector3 (0.02f, 0.02f, 0.02f);
	private static readonly float ROTATE_SPEED = 1.0f;

	private enum Hand
	{
		LEFT = 0,
		RIGHT = 1
	}

	//Whether the trackedDevice variable is set or not
	private void setIfExists (string objectName, ref SteamVR_TrackedObject controller)
	{
		// An already found controller is kept, so later calls never replace it.
		if (controller != null) {
			return;
		}
        
		GameObject go = GameObject.Find (objectName);
		if (go == null) {
			return;
		}
        
		controller = go.GetComponent<SteamVR_TrackedObject> ();
	}
    

	public SteamVR_TrackedObject HandController {
		get {
			return _hand;
		}
	}

	public SteamVR_TrackedObject CameraController {
		get {
			return _camera;
		}
	}
    
	// Use this for initialization
	private void Start ()
	{
		instructionPanel.disablePanel ();
		configAdjustControl.enabled = false;
		controllerSelect.SetActive (false);
		configDisplayContainer = GameObject.Find ("ConfigDisplay");
		// The container is looked up before it is hidden, because GameObject.Find does not return
		// inactive objects.
		configDisplay = configDisplayContainer.transform.Find ("InputField").GetComponent<InputField> ();
		configDisplayContainer.SetActive (false);
		viewPointObjects = new GameObject ("viewPointObjects");
	}

	// Update is called once per frame
	private void Update ()
	{
		switch (currentState) {
		case ConfigState.GET_WEBCAM:
			waitForWebcam ();
			break;
		case ConfigState.WAIT_FOR_CONTROLLERS:
			waitForTwoControllers ();
			break;
		case ConfigState.IDENTIFY_CONTROLLERS:
			waitForCameraButtonClick ();
			break;
		case ConfigState.MARK_CAMERA_POINT:
			waitForCameraPoint ();
			break;
		case ConfigState.MARK_VIEW_POINTS:
			waitForViewPoints ();
			break;
		case ConfigState.ADJUST_CONFIG:
			waitForAdjustment ();
			break;
		}
	}
    
	//step 0
	private void waitForWebcam ()
	{
		//Thing was already selected...
	}
    
	private void waitForTwoControllers ()
	{
		bool controllersSelected = false;
        
		setIfExists ("Controller (left)", ref leftController);
		setIfExists ("Controller (right)", ref rightController);
        
		//Select based on if two are there
		if (autoControllerSelect) {
			// Auto mode hides the manual picker and advances as soon as both named controller
			// objects exist.
			if (controllerSelect.activeSelf) {
				controllerSelect.SetActive (false);
			}
				
			if (leftController != null && rightController != null) {
				controllersSelected = true;
			}
		} else {
			if (!controllerSelect.activeSelf) {
				controllerSelect.SetActive (true);
			}
            
			// Manual mode needs both controllers and both chosen devices to have a real index before
			// continuing.
			if (leftController != null && rightController != null && trackedDeviceOne.index != SteamVR_TrackedObject.EIndex.None && trackedDeviceTwo.index != SteamVR_TrackedObject.EIndex.None) {
				// Copies the manually chosen device indices onto the left and right controller
				// objects, so later steps read input from the chosen devices.
				leftController.index = trackedDeviceOne.index;
				rightController.index = trackedDeviceTwo.index;
				
				controllerSelect.SetActive (false);
				controllersSelected = true;
			}
		}
        
		if (controllersSelected) {
			// Stores an identifying string for each device, so that resetDeviceIndexFromMetadata
			// can later map them back to indices.
			saveDeviceMetadata ();
			stateComplete ();
		}
	}
    
	private void saveDeviceMetadata ()
	{
		trackedDeviceOneMetadata = DeviceUtil.getUniqueString (leftController.index);
		trackedDeviceTwoMetadata = DeviceUtil.getUniqueString (rightController.index);
	}

	//step 1
	private void waitForCameraButtonClick ()
	{
		bool foundCamera = false;
		// The controller whose trigger is pressed becomes the hand. Left is checked first, so it
		// wins if both are pressed in the same frame.
		if (SteamVR_Controller.Input ((int)leftController.index).GetPressDown (SteamVR_Controller.ButtonMask.Trigger)) {
			setHeldAndCameraValues (Hand.LEFT);
			foundCamera = true;
		} else if (SteamVR_Controller.Input ((int)rightController.index).GetPressDown (SteamVR_Controller.ButtonMask.Trigger)) {
			setHeldAndCameraValues (Hand.RIGHT);
			foundCamera = true;
		}
        
		if (foundCamera) {
			pulseHandHappy ();
			stateComplete ();
		}
	}
    
	private void setHeldAndCameraValues (Hand heldController)
	{
		switch (heldController) {
		case Hand.LEFT:
			_hand = leftController;
			_camera = rightController;
			break;
		case Hand.RIGHT:
			_hand = rightController;
			_camera = leftController;
			break;
		default:
			throw new System.Exception ("somthin's broke");
		}
        
		// attachPoint is a child of the hand model; its world position is the point used in both
		// marking steps.
		attachPoint = _hand.transform.Find ("Model/base/attach");
		
		// From here the monitor camera moves with the camera controller, so its local position and
		// rotation are relative to that controller.
		monitorCamera.transform.parent = _camera.transform;
	}

	//step 2
	private void waitForCameraPoint ()
	{
		if (SteamVR_Controller.Input ((int)_hand.index).GetPressDown (SteamVR_Controller.ButtonMask.Grip)) {
			// Places the camera at the attach point, expressed in the camera controller's axes, so
			// the offset holds as the controller moves.
			monitorCamera.transform.localPosition = getRelativePosition(monitorCamera.transform.parent, attachPoint.position);
			pulseHandHappy ();
			stateComplete ();
		}
	}

	public static Vector3 getRelativePosition(Transform origin, Vector3 position) {
		// Projects the offset onto the origin's right, up and forward axes. For an unrotated
		// origin at (1,0,0) and a position of (3,2,0), the result is (2,2,0). The axes are
		// normalized, so unlike InverseTransformPoint the origin's scale is not applied.
		Vector3 distance = position - origin.position;
		Vector3 relativePosition = Vector3.zero;
		relativePosition.x = Vector3.Dot(distance, origin.right.normalized);
		relativePosition.y = Vector3.Dot(distance, origin.up.normalized);
		relativePosition.z = Vector3.Dot(distance, origin.forward.normalized);
		return relativePosition;
	}

	//step 3
	private void waitForViewPoints ()
	{
		if (SteamVR_Controller.Input (getIndex(_hand)).GetPressDown (SteamVR_Controller.ButtonMask.Grip)) {
			// A point within one world unit of the camera is rejected with an error and an angry
			// pulse, and is not recorded.
			if (Vector3.Distance (monitorCamera.transform.position, attachPoint.position) < 1) {
				StartCoroutine (showError ("Points need to be farther away from the camera!", 3));
				pulseHandMad ();
				return;
			}
            
			addPointMarker (attachPoint.position, 1.0f, 1f, 0f, 0f);
			// Re-aims the camera after every accepted point, so the view follows the growing set.
			lookAtCenter ();
			pulseHandHappy ();
		} else if (SteamVR_Controller.Input (getIndex(_hand)).GetPressDown (SteamVR_Controller.ButtonMask.Trigger)) {
			// Finishing needs at least two points; with fewer, the step stays active.
			if (viewPoints.Count < 2) {
				StartCoroutine (showError ("You need more points! At least 2. The more the better!", 3));
				pulseHandMad ();
				return;
			}
			pulseHandHappy ();
            
			stateComplete ();
		}
	}
    
	private void addPointMarker (Vector3 vector, float sizeScale = 1.0f, float R = 1f, float G = 0f, float B = 0f)
	{
		GameObject go = GameObject.CreatePrimitive (PrimitiveType.Sphere);
		go.layer = 9;
		go.transform.parent = viewPointObjects.transform;
		Renderer rend = go.GetComponent<Renderer> ();
		rend.material.color = new Color (R, G, B);
		go.transform.position = vector;
		// The marker diameter is 0.02 times sizeScale, and each point is recorded in viewPoints as
		// well as drawn.
		go.transform.localScale = MARKER_SCALE * sizeScale;
        
		viewPoints.Add (vector);
	}
    
	private void lookAtCenter ()
	{
		// Aims at the centre of the axis-aligned box around all points, not at their average.
		// Points (0,0,2), (2,0,2) and (1,3,2) give a min of (0,0,2), a max of (2,3,2) and a target
		// of (1,1.5,2). This runs only after addPointMarker, so viewPoints[0] exists.
		Vector3 min = viewPoints [0];
		Vector3 max = viewPoints [0];
		foreach (Vector3 point in viewPoints) {
			min = Vector3.Min (min, point);
			max = Vector3.Max (max, point);
		}
        
        
		lastLookPosition = Vector3.Lerp (min, max, 0.5f);
		monitorCamera.transform.LookAt (lastLookPosition);
	}
    
	private void pulseHandHappy ()
	{
		// One 0.1 s buzz at half strength.
		StartCoroutine (LongVibration (0.1f, 0.5f));
	}

	private void pulseHandMad ()
	{
		// Two 0.1 s buzzes at full strength, with a 0.02 s pause between them.
		StartCoroutine (LongVibration (2, 0.1f, 0.02f, 1f));
	}
    
	private IEnumerator LongVibration (int vibrationCount, float vibrationLength, float gapLength, float strength)
	{
		strength = Mathf.Clamp01 (strength);
        
		for (int i = 0; i < vibrationCount; i++) {
			if (i != 0) {
				// The gap is waited only between buzzes, never before the first one.
				yield return new WaitForSeconds (gapLength);
			}
			yield return StartCoroutine (LongVibration (vibrationLength, strength));
		}
	}
    
	private IEnumerator LongVibration (float length, float strength)
	{
		// Sends one pulse per frame and adds up frame times until length is reached, so the buzz
		// lasts about length seconds.
		for (float i = 0; i < length; i += Time.deltaTime) {
            
			// Strength from 0 to 1 maps linearly onto 0 to 3999; 0.5 gives 1999.5, which the cast
			// truncates to 1999.
			SteamVR_Controller.Input (getIndex(_hand)).TriggerHapticPulse ((ushort)Mathf.Lerp (0, 3999, strength), EVRButtonId.k_EButton_Axis0);
			
			yield return null;
		}
	}

	//step 4
	private void waitForAdjustment ()
	{
		// Runs every frame in this state, so the shown text follows every change to the camera
		// settings.
		configDisplayContainer.SetActive (true);
		configDisplay.text = createConfigString ();
	}
    
	private void addLine (GameObject go, Color color)
	{
		LineRenderer lr = go.GetComponent<LineRenderer> ();
		if (lr == null) {
			lr = go.AddComponent<LineRenderer> ();
            
			lr.SetVertexCount (2);
		}
		// The line runs 20 units from this object's position along its forward axis. With
		// useWorldSpace off, these points are read in the target object's local space.
		lr.SetPosition (0, transform.position);
		lr.SetPosition (1, transform.forward * 20 + transform.position);
		lr.SetColors (color, color);
		lr.SetWidth (0.01f, 0.01f);
		lr.materials [0] = (Material)Resources.Load ("Sprits-Default");
		lr.useWorldSpace = false;
	}
    
	private string createConfigString ()
	{
		StringBuilder sb = new StringBuilder ();
		// Writes one key=value line per setting, in the order x, y, z, rx, ry, rz, fov, near, far.
		sb.AppendLine ("x=" + monitorCamera.transform.localPosition.x);
		sb.AppendLine ("y=" + monitorCamera.transform.localPosition.y);
		sb.AppendLine ("z=" + monitorCamera.transform.localPosition.z);
		sb.AppendLine ("rx=" + monitorCamera.transform.localEulerAngles.x);
		sb.AppendLine ("ry=" + monitorCamera.transform.localEulerAngles.y);
		sb.AppendLine ("rz=" + monitorCamera.transform.localEulerAngles.z);
		sb.AppendLine ("fov=" + monitorCamera.fieldOfView);
		sb.AppendLine ("near=" + monitorCamera.nearClipPlane);
		sb.AppendLine ("far=" + monitorCamera.farClipPlane);
		
		return sb.ToString ();
	}
	
	//Called via button to validate proper step.
	public void stateComplete(ConfigState presumedState) {
		// Ignores a button press meant for another step, so a repeated or stale click cannot skip
		// ahead.
		if (currentState != presumedState) {
			return;
		}
		stateComplete ();
	}

	//Goes to the next state
	private void stateComplete ()
	{
		switch (currentState) {
		case ConfigState.GET_WEBCAM:
			// Leaving the webcam step starts the chosen webcam and shows the instruction panel.
			webcamDisplay.startWebcam(webcamName);
			instructionPanel.enablePanel();
			currentState = ConfigState.WAIT_FOR_CONTROLLERS;
			break;
		case ConfigState.WAIT_FOR_CONTROLLERS:
			currentState = ConfigState.IDENTIFY_CONTROLLERS;
			break;
		case ConfigState.IDENTIFY_CONTROLLERS:
			currentState = ConfigState.MARK_CAMERA_POINT;
			break;
		case ConfigState.MARK_CAMERA_POINT:
			currentState = ConfigState.MARK_VIEW_POINTS;
			break;
		case ConfigState.MARK_VIEW_POINTS:
			// Start disabled configAdjustControl, and it is turned on only here, on entering
			// ADJUST_CONFIG.
			configAdjustControl.enabled = true;
			currentState = ConfigState.ADJUST_CONFIG;
			break;
		case ConfigState.ADJUST_CONFIG:
			// Update has no case for SAVE_CONFIG, so the per-frame wait methods stop after this
			// transition.
			currentState = ConfigState.SAVE_CONFIG;
			break;
		}
	}

	public void copyConfigToClipboard ()
	{
		GUIUtility.systemCopyBuffer = configDisplay.text;
	}

	public IEnumerator showError (string message, float delay)
	{
		errorText.text = message;
		errorText.enabled = true;
		
		// Overlapping calls share errorText, so the first delay to end hides whatever message is
		// showing at that moment.
		yield return new WaitForSeconds (delay);
		errorText.enabled = false;
	}
    
	private int getIndex (SteamVR_TrackedObject obj)
	{
		// A null object maps to -1.
		return obj == null ? -1 : (int)obj.index;
	}

	public void webcamSelected (string selectedWebcamName)
	{
		webcamName = selectedWebcamName;
	}
    
	public void autoSelectToggle (bool selected)
	{
		autoControllerSelect = selected;
	}

	public void resetDeviceIndexFromMetadata ()
	{
		StartCoroutine (tryDeviceIndexFromMetadata ());
	}

	private IEnumerator tryDeviceIndexFromMetadata ()
	{
		// Looks each device up again by its saved string; the checks below treat an index of None
		// as a device that was not found.
		leftController.SetDeviceIndex (DeviceUtil.getDeviceIdFromUniqueString (trackedDeviceOneMetadata));
		rightController.SetDeviceIndex (DeviceUtil.getDeviceIdFromUniqueString (trackedDeviceTwoMetadata));
        
        

		string missingDeviceOne = null;
		if (leftController.index == SteamVR_TrackedObject.EIndex.None) {
			// An unset string concatenates as empty, so the message lists only the devices that
			// are missing.
			missingDeviceOne = trackedDeviceOneMetadata + "\n";
		}

		string missingDeviceTwo = null;
		if (rightController.index == SteamVR_TrackedObject.EIndex.None) {
			missingDeviceTwo = trackedDeviceTwoMetadata + "\n";
		}

		//Keep rechecking and error popup if some stuff is missing
		if (leftController.index == SteamVR_TrackedObject.EIndex.None || rightController.index == SteamVR_TrackedObject.EIndex.None) {
			yield return new WaitForSeconds (1);
            
			resetDeviceIndexFromMetadata ();

			StartCoroutine (showError ("A Device has gone missing! Please reconnect it to continue!\n" +
			missingDeviceOne + missingDeviceTwo, 1f));
		}
	}
}
