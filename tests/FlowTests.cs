/*
 * Xunit tests that walk the calibration flow in order: picking a webcam, finding controllers,
 * choosing the hand, marking the lens and view points, and adjusting the camera until its config
 * text is copied. Each test scripts the scene with Host's Start or ToAdjust followed by Run
 * command strings. In the pose commands, a device index is followed by a position and three
 * angles. The asserts read ProcessManager's state and metadata, along with the monitor camera's
 * transform and field of view.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Host;

/// <summary>The calibration flow from the webcam to the config text.</summary>
public class FlowTests
{
	[Fact]
	public void ChoosingTheWebcamPlaysItAndWaitsForControllers()
	{
		// "select StartMenu 1" picks the second listed device, so Cam B is expected to play.
		ProcessManager manager = Start("webcam Cam A", "webcam Cam B", "frames 1", "select StartMenu 1", "click NextButton", "frames 1");

		WebCamTexture texture = Get<WebcamDisplay>("WebcamDisplay").webcamTexture;
		Assert.Equal("Cam B", texture.deviceName);
		Assert.True(texture.isPlaying);
		Assert.Same(texture, Get<RawImage>("WebcamDisplay").texture);
		Assert.True(Commands.Find("InstructionPanel").activeInHierarchy);
		Assert.False(Commands.Find("StartMenu").activeSelf);
		Assert.Equal(ConfigState.WAIT_FOR_CONTROLLERS, manager.currentState);
	}

	[Fact]
	public void TwoControllersAreFoundAutomaticallyAndRemembered()
	{
		ProcessManager manager = Start("webcam Cam", "frames 1", "click NextButton", "connect 1 Ctrl A", "frames 2");
		Assert.Equal(ConfigState.WAIT_FOR_CONTROLLERS, manager.currentState);

		// A single controller keeps the flow waiting. A second one, even at index 3, moves it on.
		// Each metadata string joins model and serial with a hyphen.
		Run("connect 3 Ctrl C", "frames 2");
		Assert.Equal(ConfigState.IDENTIFY_CONTROLLERS, manager.currentState);
		Assert.Equal("Ctrl-A", manager.trackedDeviceOneMetadata);
		Assert.Equal("Ctrl-C", manager.trackedDeviceTwoMetadata);
	}

	[Fact]
	public void ControllersChosenByHandMustDiffer()
	{
		// With autoSelectToggle off, the connected devices are offered in dropdowns labelled
		// "DeviceN - model".
		ProcessManager manager = Start("webcam Cam", "frames 1", "call ProcessManager autoSelectToggle false", "click NextButton",
			"connect 1 Ctrl A", "connect 2 Ctrl B", "connect 3 Wand C", "frames 2");
		Dropdown left = Get<Dropdown>("LeftDropdown");
		Assert.True(Commands.Find("ControllerSelect").activeSelf);
		Assert.Equal(new[] { "Device1 - Ctrl", "Device2 - Ctrl", "Device3 - Wand" }, left.options.Select(o => o.text));

		// Clicking Done before choosing is refused. The error shows, then goes off again after 181
		// more frames, and the state does not change.
		Run("click DoneButton", "frames 1");
		Assert.True(Get<Text>("ControllerSelect/ErrorText").enabled);
		Run("frames 181");
		Assert.False(Get<Text>("ControllerSelect/ErrorText").enabled);
		Assert.Equal(ConfigState.WAIT_FOR_CONTROLLERS, manager.currentState);

		// Left picks entry 2, which is Device3 Wand, and right picks entry 0, which is Device1.
		// The left choice gives the first metadata, Wand-C.
		Run("select LeftDropdown 2", "select RightDropdown 0", "click DoneButton", "frames 2");
		Assert.Equal(ConfigState.IDENTIFY_CONTROLLERS, manager.currentState);
		Assert.Equal(SteamVR_TrackedObject.EIndex.Device3, Get<SteamVR_TrackedObject>("Controller (left)").index);
		Assert.Equal(SteamVR_TrackedObject.EIndex.Device1, Get<SteamVR_TrackedObject>("Controller (right)").index);
		Assert.Equal("Wand-C", manager.trackedDeviceOneMetadata);
		Assert.False(Commands.Find("ControllerSelect").activeSelf);
	}

	[Fact]
	public void TheTriggerMakesTheHandAndHangsTheCameraFromTheOther()
	{
		ProcessManager manager = Start("webcam Cam", "frames 1", "click NextButton", "connect 1 Ctrl A", "connect 2 Ctrl B", "frames 2",
			"press 2 trigger", "frames 1", "release 2 trigger", "frames 10");

		// The trigger was pulled on device 2, which becomes the hand. Only that device is expected
		// to get the six 1999 pulses, and the other controller carries the monitor camera.
		Assert.Equal(ConfigState.MARK_CAMERA_POINT, manager.currentState);
		Assert.Equal("Controller (right)", manager.HandController.name);
		Assert.Equal("Controller (left)", manager.CameraController.name);
		Assert.Same(manager.CameraController.transform, manager.monitorCamera.transform.parent);
		Assert.Equal(6, SteamVR.devices[2].pulses.Count(p => p == 1999));
		Assert.Empty(SteamVR.devices[1].pulses);
	}

	[Fact]
	public void TheLensPointIsTheAttachPointInTheCameraControllersAxes()
	{
		ProcessManager manager = Start("webcam Cam", "frames 1", "click NextButton", "connect 1 Ctrl A", "connect 2 Ctrl B",
			"pose 2 0 1 0 0 90 0", "frames 2", "press 1 trigger", "frames 1", "release 1 trigger",
			"pose 1 1 1.5 0 0 0 0", "press 1 grip", "frames 1");

		// The attach point is at (1, 1.5, -0.1): 1 ahead, 0.5 up and 0.1 to the right of a controller facing +x.
		Vector3 lens = manager.monitorCamera.transform.localPosition;
		// After a 90° yaw, the camera controller's local forward is world +x and its local right
		// is world −z. So the world offset (1, 0.5, −0.1) becomes local (0.1, 0.5, 1).
		Assert.Equal(0.1f, lens.x, 4);
		Assert.Equal(0.5f, lens.y, 4);
		Assert.Equal(1f, lens.z, 4);
		Assert.Equal(ConfigState.MARK_VIEW_POINTS, manager.currentState);
	}

	[Fact]
	public void ViewPointsAimTheCameraAndNeedDistanceAndNumber()
	{
		ProcessManager manager = Start("webcam Cam", "frames 1", "click NextButton", "connect 1 Ctrl A", "connect 2 Ctrl B",
			"pose 2 0 1 -2 0 0 0", "frames 2", "press 1 trigger", "frames 1", "release 1 trigger",
			"pose 1 0 1 -1.9 0 0 0", "press 1 grip", "frames 1", "release 1 grip", "frames 1");
		Text error = Get<Text>("Canvas/ErrorText");

		// The lens was marked at (0, 1, −1.9), so a point at z −1.5 is only 0.4 away. It is
		// refused with the message and a 3999 pulse on the hand controller, and no view point is
		// kept.
		Run("pose 1 0 1 -1.5 0 0 0", "press 1 grip", "frames 1", "release 1 grip", "frames 20");
		Assert.Equal("Points need to be farther away from the camera!", error.text);
		Assert.True(error.enabled);
		Assert.Contains((ushort)3999, SteamVR.devices[1].pulses);
		Assert.Empty(manager.viewPoints);

		// One accepted point followed by the trigger is not enough to finish.
		Run("pose 1 1 2 1.1 0 0 0", "press 1 grip", "frames 1", "release 1 grip", "press 1 trigger", "frames 1", "release 1 trigger", "frames 1");
		Assert.StartsWith("You need more points!", error.text);
		Assert.Equal(ConfigState.MARK_VIEW_POINTS, manager.currentState);

		// A second accepted point followed by the trigger ends marking and starts adjusting.
		Run("pose 1 3 0 1.1 0 0 0", "press 1 grip", "frames 1", "release 1 grip", "press 1 trigger", "frames 1");
		Assert.Equal(ConfigState.ADJUST_CONFIG, manager.currentState);
		Assert.True(manager.configAdjustControl.enabled);
		GameObject marker = Commands.Find("viewPointObjects/Sphere");
		Assert.Equal(9, marker.layer);
		Assert.Equal(new Color(1, 0, 0), marker.GetComponent<Renderer>().material.color);
		// The middle of (1, 2, 1) and (3, 0, 1) is (2, 1, 1), 2 to the right of and 3 ahead of the camera.
		Vector3 forward = manager.monitorCamera.transform.forward;
		// Relative to the lens at (0, 1, −1.9), the middle point is (2, 0, 3), whose length is
		// √13.
		Assert.Equal(2 / Mathf.Sqrt(13), forward.x, 4);
		Assert.Equal(3 / Mathf.Sqrt(13), forward.z, 4);
	}

	[Fact]
	public void TheControllerTurnsSlidesAndMovesTheCamera()
	{
		ProcessManager manager = ToAdjust();
		Transform camera = manager.monitorCamera.transform;

		// A 0.001 move with menu held is expected to leave the field of view at 60 to three
		// places.
		Run("press 1 menu", "frames 1", "pose 1 1.5 1 1.101 0 0 0", "frames 1", "release 1 menu", "frames 1");
		Assert.Equal(60f, manager.monitorCamera.fieldOfView, 3);

		Run("press 1 trigger", "frames 1", "pose 1 1 1 1.1 0 10 0", "frames 1", "release 1 trigger", "frames 1");
		// A 10° controller turn with the trigger held is expected to leave the camera at a yaw of
		// 352, which is −8°.
		Assert.Equal(352f, camera.eulerAngles.y, 2);

		Run("press 1 menu", "frames 1", "pose 1 1 1 1.2 0 10 0", "frames 1");
		// A 0.1 move with menu held gives 67.641. A further 1.8 move stops at 179, the highest
		// value the test expects.
		Assert.Equal(67.641f, manager.monitorCamera.fieldOfView, 3);
		Run("pose 1 1 1 3 0 10 0", "frames 1", "release 1 menu", "frames 1");
		Assert.Equal(179f, manager.monitorCamera.fieldOfView);

		Vector3 before = camera.position;
		Run("press 1 grip", "frames 1", "pose 1 1.5 1 3 0 10 0", "frames 1", "release 1 grip", "frames 1");
		// With grip held, moving the controller 0.5 along +x moves the camera 0.5 along −x.
		Assert.Equal(before.x - 0.5f, camera.position.x, 4);
	}

	[Fact]
	public void ALockedValueRefusesTheControllerAndSaysWhich()
	{
		ProcessManager manager = ToAdjust();
		// With FOV and RY locked, the menu and trigger moves below are refused, and the error
		// names the locked value.
		Run("click Modifications/FOV/LockButton", "click Modifications/RY/LockButton", "frames 1");

		Run("press 1 menu", "frames 1", "pose 1 1 1 2 0 0 0", "frames 1");
		Assert.Equal(60f, manager.monitorCamera.fieldOfView);
		Assert.Equal("FOV is locked!", manager.errorText.text);

		Run("press 1 trigger", "frames 1", "pose 1 1 1 2 0 40 0", "frames 1");
		Assert.Equal(0f, manager.monitorCamera.transform.eulerAngles.y);
		Assert.Equal("RY is locked!", manager.errorText.text);
		Assert.True(manager.errorText.enabled);

		// X is locked while grip is already held, and the following move still leaves local x at
		// 0.
		Run("press 1 grip", "frames 1", "click Modifications/X/LockButton", "pose 1 1.5 1 2 0 40 0", "frames 2");
		Assert.Equal(0f, manager.monitorCamera.transform.localPosition.x, 4);
	}

	[Fact]
	public void KeysChangeTheCameraPerSecondHeld()
	{
		ProcessManager manager = ToAdjust();
		Transform camera = manager.monitorCamera.transform;

		// Sixty frames of R with left shift add 0.1 to x. Sixty frames of equals with left alt add
		// 0.1 to the field of view.
		Run("key R", "key LeftShift", "frames 60", "unkey LeftShift", "unkey R", "key Equals", "key LeftAlt", "frames 60", "unkey LeftAlt", "unkey Equals");
		Assert.Equal(0.1f, camera.localPosition.x, 3);
		Assert.Equal(60.1f, manager.monitorCamera.fieldOfView, 3);

		Run("key A", "frames 60", "unkey A");
		// Sixty frames of A turn the camera by −1°, which reads as 359.
		Assert.Equal(359f, camera.localEulerAngles.y, 2);

		// A locked value driven by its key stays at 0 and names itself in the error.
		Run("click Modifications/Z/LockButton", "key H", "frames 30");
		Assert.Equal(0f, camera.localPosition.z);
		Assert.Equal("Z is locked!", manager.errorText.text);

		Run("unkey H", "click Modifications/RZ/LockButton", "key Q", "frames 30");
		Assert.Equal(0f, camera.localEulerAngles.z);
		Assert.Equal("RZ is locked!", manager.errorText.text);
	}

	[Fact]
	public void TheRowsShowStepTypeAndLockTheirValue()
	{
		ProcessManager manager = ToAdjust();
		Camera camera = manager.monitorCamera;
		InputField value = Get<InputField>("Modifications/FOV/Value");
		Assert.Equal("60", value.text);

		Run("click Modifications/FOV/UpButton", "key LeftShift", "click Modifications/FOV/DownButton", "unkey LeftShift",
			"key RightAlt", "click Modifications/FOV/DownButton", "unkey RightAlt");
		// The plain up step is 0.01, as the change from 72.5 to 72.51 below shows. So the shifted
		// and alt-held down steps together remove 0.101: 60 + 0.01 − 0.101 = 59.909.
		Assert.Equal(59.909f, camera.fieldOfView, 3);

		Run("type Modifications/FOV/Value 72.5");
		Assert.Equal(72.5f, camera.fieldOfView);
		// Text that cannot be parsed logs a FormatException. Within 7 frames, the field shows the
		// unchanged value again.
		string log = Output(() => Run("type Modifications/FOV/Value wide", "frames 7"));
		Assert.Contains("FormatException", log);
		Assert.Equal(72.5f, camera.fieldOfView);
		Assert.Equal("72.5", value.text);

		// A focused field is not rewritten while a frame runs.
		value.isFocused = true;
		Run("type Modifications/Y/Value 0.5", "frames 7");
		Assert.Equal("72.5", value.text);
		value.isFocused = false;

		// While locked, the row ignores its up button and typed text and shows LockIcon. Once
		// unlocked, up adds 0.01.
		Run("click Modifications/FOV/LockButton", "click Modifications/FOV/UpButton", "type Modifications/FOV/Value 90", "frames 1");
		Assert.Equal(72.5f, camera.fieldOfView);
		Assert.Equal("LockIcon", Get<Image>("FOV/LockButton/LockImage").sprite.name);
		Run("click Modifications/FOV/LockButton", "click Modifications/FOV/UpButton");
		Assert.Equal(72.51f, camera.fieldOfView, 3);
		Assert.Equal("UnlockIcon", Get<Image>("FOV/LockButton/LockImage").sprite.name);
	}

	[Fact]
	public void TheConfigTextFollowsTheCameraAndIsCopied()
	{
		ProcessManager manager = ToAdjust();
		Run("type Modifications/X/Value 0.25", "type Modifications/FOV/Value 45", "frames 1", "click CopyButton");

		string config = Get<InputField>("ConfigDisplay/InputField").text;
		// There is one key=value line per attribute, in this order. Carriage returns are removed
		// before comparing, and the copy button is expected to put the same text in the system
		// copy buffer.
		Assert.Equal("x=0.25\ny=0\nz=0\nrx=0\nry=0\nrz=0\nfov=45\nnear=0.3\nfar=1000\n", config.Replace("\r", ""));
		Assert.Equal(config, GUIUtility.systemCopyBuffer);
	}
}
