/*
 * Builds the whole scene in one call: it resets the engine and device stubs, reads the product
 * name and attach offset from the environment, then creates each object with its scripts and
 * assigns every cross-reference by hand. The rig and its tracked objects come first, then the
 * monitor camera, the ProcessManager object with its two helper scripts, and the canvas UI, whose
 * button listeners point at script methods. Several objects start inactive, so Commands can click
 * into them only once something activates them. Everything shares the one ProcessManager, which is
 * returned to the caller.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part of the scene: makes every object the editor's scene would hold, with the scripts
/// on them, their fields wired and their buttons pointed at the methods a click calls.
/// </summary>
public static class Scene
{
	/// <summary>Product name and attach point offset, unless PRODUCT_NAME and ATTACH_OFFSET say otherwise.</summary>
	public const string DEFAULT_PRODUCT_NAME = "Calibration Tool 1", DEFAULT_ATTACH_OFFSET = "0 0 -0.1";

	public static ProcessManager Build()
	{
		// Setting both the current and the default thread culture makes float.Parse here, and in
		// later commands, read a dot as the decimal point whatever the machine's locale.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// Both resets run first, so a second Build starts from an empty object list, a zeroed
		// clock and sixteen fresh device slots instead of adding to the last scene.
		Engine.Reset();
		SteamVR.Reset();
		Application.productName = Environment.GetEnvironmentVariable("PRODUCT_NAME") ?? DEFAULT_PRODUCT_NAME;
		// The offset must be three numbers split by single spaces: "0 0 -0.1" gives three parts,
		// fewer throw at offset[2], and a doubled space yields an empty part that float.Parse
		// rejects.
		string[] offset = (Environment.GetEnvironmentVariable("ATTACH_OFFSET") ?? DEFAULT_ATTACH_OFFSET).Split(' ');
		Vector3 attach = new Vector3(float.Parse(offset[0]), float.Parse(offset[1]), float.Parse(offset[2]));

		// The rig first, so the tracked poses are taken before the scripts read them in a frame.
		GameObject rig = Make("[CameraRig]");
		// The stubbed controller manager keeps both controllers inactive until two non-headset
		// devices are connected, then gives them the first two such indices.
		SteamVR_ControllerManager controllers = rig.AddComponent<SteamVR_ControllerManager>();
		GameObject head = Make("Camera (head)", rig);
		head.AddComponent<SteamVR_TrackedObject>().index = SteamVR_TrackedObject.EIndex.Hmd;
		controllers.left = Controller("Controller (left)", rig, attach);
		controllers.right = Controller("Controller (right)", rig, attach);
		// These two start with index None, so they don't follow any device until an index is set;
		// the manager, the device monitor and the controller selector all hold these same two
		// objects.
		SteamVR_TrackedObject deviceOne = Make("TrackedDeviceOne").AddComponent<SteamVR_TrackedObject>();
		SteamVR_TrackedObject deviceTwo = Make("TrackedDeviceTwo").AddComponent<SteamVR_TrackedObject>();

		GameObject view = Make("Camera");
		Camera camera = view.AddComponent<Camera>();
		view.AddComponent<AspectRatioLock>();
		ModificationMonitor monitor = view.AddComponent<ModificationMonitor>();

		GameObject managerObject = Make("ProcessManager");
		ProcessManager manager = managerObject.AddComponent<ProcessManager>();
		ConfigAdjustControl adjust = managerObject.AddComponent<ConfigAdjustControl>();
		ControllerDeviceMonitor deviceMonitor = managerObject.AddComponent<ControllerDeviceMonitor>();
		manager.monitorCamera = camera;
		manager.configAdjustControl = adjust;
		// The chained assignment gives the manager and the device monitor the same tracked object.
		manager.trackedDeviceOne = deviceMonitor.deviceOne = deviceOne;
		manager.trackedDeviceTwo = deviceMonitor.deviceTwo = deviceTwo;
		adjust.processManager = deviceMonitor.processManager = manager;
		adjust.modificationMonitor = monitor;

		GameObject canvas = Make("Canvas");
		// Canvas is a root, so Make gives it a plain Transform; adding RectTransform here makes
		// Make give each child under it a RectTransform as well, which the InstructionPanel cast
		// below relies on.
		canvas.AddComponent<RectTransform>();
		GameObject startMenu = Make("StartMenu", canvas);
		startMenu.AddComponent<Dropdown>();
		DeviceSelector selector = startMenu.AddComponent<DeviceSelector>();
		selector.processManager = manager;
		Make<Button>("NextButton", startMenu).onClick.AddListener(selector.next);

		// Made inactive, so Live refuses its Dropdowns and DoneButton until the manager, which is
		// handed this object, activates it.
		GameObject controllerSelect = Make("ControllerSelect", canvas, false);
		ControllerSelector controllerSelector = controllerSelect.AddComponent<ControllerSelector>();
		controllerSelector.processManager = manager;
		controllerSelector.trackedDeviceOne = deviceOne;
		controllerSelector.trackedDeviceTwo = deviceTwo;
		controllerSelector.leftController = Make<Dropdown>("LeftDropdown", controllerSelect);
		controllerSelector.rightController = Make<Dropdown>("RightDropdown", controllerSelect);
		controllerSelector.errorText = Make<Text>("ErrorText", controllerSelect);
		// The message is fixed here and only its enabled flag changes later.
		controllerSelector.errorText.text = "Choose two different devices!";
		controllerSelector.errorText.enabled = false;
		Make<Button>("DoneButton", controllerSelect).onClick.AddListener(controllerSelector.done);
		manager.controllerSelect = controllerSelect;

		InstructionPanel panel = Make<InstructionPanel>("InstructionPanel", canvas);
		((RectTransform)panel.transform).anchoredPosition = new Vector2(0, -76.5f);
		panel.processManager = manager;
		panel.stepName = Make<Text>("StepName", panel.gameObject);
		panel.stepText = Make<Text>("StepText", panel.gameObject);
		panel.instructionText = Make<Text>("InstructionText", panel.gameObject);
		panel.hideButton = Make<Button>("HideButton", panel.gameObject);
		panel.hideButton.onClick.AddListener(panel.showHidePanel);
		Make<Text>("Text", panel.hideButton.gameObject).text = "Hide Instructions";
		panel.openTutorial = Make<Button>("TutorialButton", panel.gameObject);
		panel.openTutorial.onClick.AddListener(panel.openGuide);
		manager.instructionPanel = panel;

		WebcamDisplay display = Make<WebcamDisplay>("WebcamDisplay", canvas);
		// The image starts disabled, while the WebcamFeed image below stays enabled.
		display.gameObject.AddComponent<RawImage>().enabled = false;
		display.camera = camera;
		display.targetSize = new Vector2(1920, 1080);
		manager.webcamDisplay = display;

		GameObject configDisplay = Make("ConfigDisplay", canvas);
		Make<InputField>("InputField", configDisplay);
		// The copy button's listener is the manager's method; show clipboard prints the copy
		// buffer it writes to.
		Make<Button>("CopyButton", configDisplay).onClick.AddListener(manager.copyConfigToClipboard);
		manager.errorText = Make<Text>("ErrorText", canvas);
		manager.errorText.enabled = false;
		// The warning image's object starts inactive, and only the device monitor holds it.
		deviceMonitor.connectionWarningImage = Make<Image>("ConnectionWarning", canvas, false);

		VersionHelper version = Make<VersionHelper>("VersionHelper", canvas);
		Make<Text>("VersionLabel", version.gameObject);
		version.versionUpdateButton = Make<Button>("UpdateButton", canvas);
		// Application.OpenURL in the engine stub prints the address, so a click on this button
		// shows up as an OpenURL line.
		version.versionUpdateButton.onClick.AddListener(version.openUpdatePage);

		GameObject rows = Make("Modifications", canvas);
		// One lock sprite and one unlock sprite are shared by every row.
		Sprite lockIcon = new Sprite { name = "LockIcon" }, unlockIcon = new Sprite { name = "UnlockIcon" };
		// One row for each ConfigAttribute, named after it: nine rows X to FAR, reached as
		// Modifications/FOV and so on; each row's lock image starts with the unlock sprite.
		foreach (ConfigAttribute attribute in Enum.GetValues(typeof(ConfigAttribute))) {
			ManualModificationController row = Make<ManualModificationController>(attribute.ToString(), rows);
			row.monitor = monitor;
			row.configAttribute = attribute;
			row.lockIcon = lockIcon;
			row.unlockIcon = unlockIcon;
			Make<InputField>("Value", row.gameObject);
			// The up and down buttons get no listeners here.
			Make<Button>("UpButton", row.gameObject);
			Make<Button>("DownButton", row.gameObject);
			row.lockButton = Make<Button>("LockButton", row.gameObject);
			Make<Image>("LockImage", row.lockButton.gameObject).sprite = unlockIcon;
		}

		NotificationUI notification = Make<NotificationUI>("NotificationUI", canvas);
		notification.processManager = manager;
		notification.monitorCamera = camera;
		// The notification writes to the same Text the instruction panel holds.
		notification.instructionText = panel.instructionText;
		ResizeWithParentCamera feed = Make<ResizeWithParentCamera>("WebcamFeed", canvas);
		feed.gameObject.AddComponent<RawImage>();
		feed.camera = camera;
		feed.targetSize = new Vector2(1920, 1080);
		Make<RectReset>("Background", canvas);
		Make<InputField>("DeviceProperties", canvas).gameObject.AddComponent<ListDeviceProperties>();

		GameObject box = Make("HmdViewBox", rig);
		box.AddComponent<Renderer>().enabled = false;
		PlacementControl placement = Make<PlacementControl>("PlacementControl", rig);
		placement.gameObject.AddComponent<Collider>();
		placement.processManager = manager;
		placement.hmdViewBox = box;
		placement.modificationMonitor = monitor;

		// A root object, inactive from the start, given as the spinner's template; its tracked
		// object keeps index None until an index is set on it.
		GameObject template = Make("IndexLabelTemplate", null, false);
		FacePlayer label = Make<FacePlayer>("Label", template);
		label.gameObject.AddComponent<TextMesh>();
		label.target = head;
		label.trackedObject = template.AddComponent<SteamVR_TrackedObject>();
		Make<TrackedObjectIndexDisplaySpinner>("IndexLabels").template = template;

		Make<Renderer>("WebcamPreview").gameObject.AddComponent<WebcamPreview>();
		// The copy takes its source from the feed's RawImage, so the feed must be built before
		// this line.
		Make<Renderer>("WebcamCopy").gameObject.AddComponent<CopyTexture>().source = feed.GetComponent<RawImage>();
		Camera screenshotCamera = Make<Camera>("ScreenshotCamera");
		screenshotCamera.gameObject.AddComponent<ClearFlags>();
		screenshotCamera.gameObject.AddComponent<RenderScreenshot>().target = Make<Renderer>("ScreenshotQuad");
		return manager;
	}

	/// <summary>A controller as the rig holds it: inactive, with Model/base/attach and Model/body.</summary>
	private static GameObject Controller(string name, GameObject rig, Vector3 attach)
	{
		// The controller starts inactive, and its tracked object keeps index None until
		// SteamVR_ControllerManager sets one.
		GameObject controller = Make(name, rig, false);
		controller.AddComponent<SteamVR_TrackedObject>();
		GameObject model = Make("Model", controller);
		model.AddComponent<AlphaFade>();
		// The attach point sits at Controller (left)/Model/base/attach, moved by the offset read
		// from ATTACH_OFFSET.
		Make("attach", Make("base", model)).transform.localPosition = attach;
		Make<Renderer>("body", model);
		return controller;
	}

	/// <summary>
	/// A RectTransform is added before parenting, and only under a RectTransform parent; activity
	/// is set last, after the object is in place in the hierarchy.
	/// </summary>
	private static GameObject Make(string name, GameObject parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent != null && parent.transform is RectTransform) {
			go.AddComponent<RectTransform>();
		}
		go.transform.parent = parent?.transform;
		go.SetActive(active);
		return go;
	}

	private static T Make<T>(string name, GameObject parent = null, bool active = true) where T : Component, new() => Make(name, parent, active).AddComponent<T>();
}
