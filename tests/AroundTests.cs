/*
 * Xunit tests of what surrounds the calibration flow, driven through the static Host helpers. Most
 * tests call Start with a script of command strings, add more with Run, and then check objects
 * they reach by name or path through Get and Commands.Find. Some checks read state that the engine
 * stubs record, such as GUI.labels, SteamVR.devices pulses and webcam textures. Output captures
 * what a Run writes, which the button tests compare with an expected OpenURL line.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Host;

/// <summary>What goes on around the flow.</summary>
public class AroundTests
{
	[Fact]
	public void APausedClockWarnsAndTheControllersAreFoundAgainByTheirStrings()
	{
		ProcessManager manager = Start("webcam Cam", "frames 1", "click NextButton", "connect 1 Ctrl A", "connect 2 Ctrl B", "frames 3");
		GameObject warning = Commands.Find("ConnectionWarning");

		// While paused, both controllers drop and Ctrl B returns at index 4 instead of 2. The
		// warning is expected to show.
		Run("pause", "disconnect 1", "disconnect 2", "connect 4 Ctrl B", "frames 2");
		Assert.True(warning.activeSelf);

		Run("resume", "frames 1");
		Assert.False(warning.activeSelf);
		// Only B is back, so the left controller holds no index and the right one follows B's
		// string to Device4.
		Assert.Equal(SteamVR_TrackedObject.EIndex.None, Get<SteamVR_TrackedObject>("Controller (left)").index);
		Assert.Equal(SteamVR_TrackedObject.EIndex.Device4, Get<SteamVR_TrackedObject>("Controller (right)").index);
		Run("frames 61");
		// The missing device is named by model and serial joined with a hyphen.
		Assert.Equal("A Device has gone missing! Please reconnect it to continue!\nCtrl-A\n", manager.errorText.text);

		Run("connect 5 Ctrl A", "frames 61");
		Assert.Equal(SteamVR_TrackedObject.EIndex.Device5, Get<SteamVR_TrackedObject>("Controller (left)").index);
		Run("frames 61");
		Assert.False(manager.errorText.enabled);
	}

	[Fact]
	public void TheInstructionPanelFollowsTheStepsHidesAndOpensItsGuide()
	{
		Start("webcam Cam", "frames 1", "click NextButton", "frames 1", "connect 1 Ctrl A", "connect 2 Ctrl B", "frames 2");
		Assert.Equal("Identify your controller in hand", Get<Text>("StepName").text);
		Assert.Equal("2/5", Get<Text>("StepText").text);
		Assert.StartsWith("Pull the trigger", Get<Text>("InstructionText").text);

		Run("click HideButton");
		Assert.Equal("Show Instructions", Get<Text>("HideButton/Text").text);
		Assert.Equal(76.5f, ((RectTransform)Commands.Find("InstructionPanel").transform).anchoredPosition.y);
		Run("click HideButton");
		Assert.Equal("Hide Instructions", Get<Text>("HideButton/Text").text);
		Assert.Equal("OpenURL https://guide.example/identify-controllers", Output(() => Run("click TutorialButton")).Trim());
	}

	[Fact]
	public void TheStepNoticeSitsInTheLockedViewWithAScaledFont()
	{
		Start("webcam Cam", "screen 1024 768", "frames 1");
		Assert.Empty(GUI.labels);

		Run("click NextButton", "frames 2");
		(Rect position, string text, int fontSize) = Assert.Single(GUI.labels);
		Assert.StartsWith("Step 1:\nTurn on TWO controllers", text);
		// At 1024 by 768, the 16:9 view is 576 high, which leaves (768 − 576) / 2 = 96 above it.
		Assert.Equal(96f, position.y);
		Assert.Equal(1024f, position.width);
		Assert.Equal(18, fontSize);
	}

	[Fact]
	public void TheViewIsLetterboxedOrPillarboxedToSixteenByNine()
	{
		Start("screen 1024 768", "frames 1");
		Rect rect = Get<Camera>("Camera").rect;
		// The 16:9 height at width 1024 is 576, which is 0.75 of the screen, centred with (1 −
		// 0.75) / 2 = 0.125 above.
		Assert.Equal((0f, 0.125f, 1f, 0.75f), (rect.x, rect.y, rect.width, rect.height));

		Run("screen 2520 1080", "frames 1");
		rect = Get<Camera>("Camera").rect;
		// At height 1080, the 16:9 width is 1920, so the width is 1920 / 2520 ≈ 0.762 and x = (1 −
		// 0.762) / 2 ≈ 0.119.
		Assert.Equal(0.762f, rect.width, 3);
		Assert.Equal(0.119f, rect.x, 3);
		Assert.Equal((0f, 1f), (rect.y, rect.height));
	}

	[Fact]
	public void TheUpdateButtonShowsOnlyForAnotherBuild()
	{
		string root = Directory.GetCurrentDirectory();
		// Walks up from the working directory until it reaches a folder that holds stubs, where
		// the server script lives.
		while (!Directory.Exists(Path.Combine(root, "stubs"))) {
			root = Path.GetDirectoryName(root);
		}
		// Build 7 matches the product name set below, so no button shows. Null starts no server,
		// so the check fails. Build 8 differs and shows the button.
		foreach ((string build, bool shown) in new[] { ("7", false), (null, false), ("8", true) }) {
			Process server = build == null ? null : Process.Start("python3", $"{root}/stubs/update_server.py {build} {Port}");
			// Polls up to 100 times, 50 ms apart, until the server accepts a connection.
			for (int i = 0; server != null && !Listening() && i < 100; i++) {
				Thread.Sleep(50);
			}
			Start();
			Application.productName = "Calibration Tool 7";
			// Console.Error is redirected to capture the version log. It is restored before the
			// asserts, because a failing assert would otherwise leave it redirected.
			TextWriter error = Console.Error;
			StringWriter log = new StringWriter();
			Console.SetError(log);
			// "ecent version" matches both "Most Recent version" and "Failed to load most recent
			// version", which differ in capitals.
			for (int i = 0; i < 1000 && !log.ToString().Contains("ecent version"); i++) {
				Engine.Frame();
				Thread.Sleep(10);
			}
			Console.SetError(error);
			server?.Kill();
			server?.WaitForExit();
			Assert.Equal("(Beta) Build 7", Get<Text>("VersionLabel").text);
			Assert.Equal(shown, Commands.Find("UpdateButton").activeSelf);
			Assert.Contains(build == null ? "Failed to load most recent version" : $"Most Recent version: '{build}'", log.ToString());
		}
		Assert.Equal("OpenURL http://norrifen.com/mixedrealityconfigurator?referrer=mrtool", Output(() => Run("click UpdateButton")).Trim());
	}

	[Fact]
	public void EachDeviceSlotHasALabelShownWhileTracked()
	{
		Start("connect 0 Headset H", "connect 3 Ctrl C", "pose 3 1 1 2 0 0 0", "frames 3");
		Transform[] labels = GameObject.all.Select(g => g.transform).Where(t => t.parent == Commands.Find("IndexLabels").transform).ToArray();
		Assert.Equal(15, labels.Length);
		// There is one label for each index from 1 to 15, and none for index 0, which the headset
		// uses here.
		Assert.Equal(Enumerable.Range(1, 15), labels.Select(l => (int)l.GetComponent<SteamVR_TrackedObject>().index));
		Assert.Equal("Device3", labels[2].Find("Label").GetComponent<TextMesh>().text);
		Assert.Equal("", labels[0].Find("Label").GetComponent<TextMesh>().text);
		// The label's forward points from the viewer at the origin to the label.
		Vector3 forward = labels[2].Find("Label").forward;
		// The pose puts the label at (1, 1, 2), whose length is √6.
		Assert.Equal(1 / Mathf.Sqrt(6), forward.x, 4);
		Assert.Equal(2 / Mathf.Sqrt(6), forward.z, 4);
	}

	[Fact]
	public void TheDeviceListNamesEachConnectedModel()
	{
		Start("connect 0 Headset H", "connect 2 Ctrl B", "frames 1", "call DeviceProperties updateProperties");
		// Carriage returns are removed so that either line ending passes.
		Assert.Equal("properties\n0 - Headset\n2 - Ctrl\n", Get<InputField>("DeviceProperties").text.Replace("\r", ""));
	}

	[Fact]
	public void TheViewBoxIsShownLockedTakenAndLetGo()
	{
		ModificationMonitor monitor = ToAdjust().monitorCamera.GetComponent<ModificationMonitor>();
		GameObject box = Commands.Find("HmdViewBox");
		Assert.Equal("Controller (left)", Commands.Find("PlacementControl").transform.parent.name);

		// Entering the control and pulling the trigger shows the box, locks RX and parents the box
		// to the left controller. Releasing the trigger lets it go.
		Run("call PlacementControl OnTriggerEnter", "press 1 trigger", "frames 1");
		Assert.True(box.GetComponent<Renderer>().enabled);
		Assert.True(monitor.getLocked(ConfigAttribute.RX));
		Assert.Equal("Controller (left)", box.transform.parent.name);
		Run("release 1 trigger", "frames 1");
		Assert.Null(box.transform.parent);

		Run("call PlacementControl OnTriggerExit");
		Assert.False(box.GetComponent<Renderer>().enabled);
		Assert.False(monitor.getLocked(ConfigAttribute.RX));

		// When RZ is locked by its button first, entering and leaving leaves RX unlocked and RZ
		// still locked.
		Run("click Modifications/RZ/LockButton", "call PlacementControl OnTriggerEnter", "call PlacementControl OnTriggerExit");
		Assert.False(monitor.getLocked(ConfigAttribute.RX));
		Assert.True(monitor.getLocked(ConfigAttribute.RZ));
	}

	[Fact]
	public void TheFeedsPlayTheirDevicesAndSizeWithTheView()
	{
		Start("webcam Elgato Game Caputure HD", "webcam XSplitBroadcaster", "screen 2520 1080", "frames 2");
		Assert.True(((WebCamTexture)Get<Renderer>("WebcamPreview").material.mainTexture).isPlaying);
		WebCamTexture feed = Get<ResizeWithParentCamera>("WebcamFeed").webcamTexture;
		Assert.True(feed.isPlaying);
		Assert.Equal((1920, 1080), (feed.requestedWidth, feed.requestedHeight));
		// The feed width is scaled by the camera rect: 1920 × 0.762 ≈ 1463 at this screen.
		Assert.Equal(1920 * Get<Camera>("Camera").rect.width, ((RectTransform)Commands.Find("WebcamFeed").transform).sizeDelta.x, 3);
		Assert.Same(feed, Get<Renderer>("WebcamCopy").material.mainTexture);
		Assert.Equal((2520f, 1080f), (((RectTransform)Commands.Find("Background").transform).sizeDelta.x, ((RectTransform)Commands.Find("Background").transform).sizeDelta.y));
	}

	[Fact]
	public void FramesAreKeptCopiedAtIntervalsAndTheBodyPulses()
	{
		Start("frames 2");
		Assert.Equal(CameraClearFlags.Nothing, Get<Camera>("ScreenshotCamera").clearFlags);
		Material quad = Get<Renderer>("ScreenshotQuad").material;
		Texture first = quad.mainTexture;
		Assert.IsType<Texture2D>(first);
		Run("frames 5");
		// The texture stays the same for five frames. A screen change brings a new copy at the new
		// width.
		Assert.Same(first, quad.mainTexture);
		Run("screen 1280 720", "frames 2");
		Assert.NotSame(first, quad.mainTexture);
		Assert.Equal(1280, quad.mainTexture.width);

		Run("connect 1 Ctrl A", "connect 2 Ctrl B", "frames 30");
		Material body = Get<Renderer>("Controller (left)/Model/body").material;
		Assert.Equal("Sprites/Default", body.shader.name);
		// The alpha swings between 0.05 and 0.55. For example, at t = 0.5 it is 0.3 + sin(1)/4 ≈
		// 0.51.
		Assert.Equal(0.3f + Mathf.Sin(Time.time * 2) / 4, body.color.a, 4);
	}

	private static bool Listening()
	{
		try {
			new TcpClient("127.0.0.1", Port).Dispose();
			return true;
		} catch (SocketException) {
			return false;
		}
	}
}
