using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Host;

/// <summary>Jobs 1 to 10: the calibration flow from the webcam to the config text.</summary>
public class FlowTests
{
	[Fact]
	public void ChoosingTheWebcamPlaysItAndWaitsForControllers()
	{
		ProcessManager manager = Start("webcam Cam A", "webcam Cam B", "frames 1", "select StartMenu 1", "click NextButton", "frames 1");

		WebCamTexture texture = Get<WebcamDisplay>("WebcamDisplay").webcamTexture;
		Assert.Equal("Cam B", texture.deviceName);
		Assert.True(texture.isPlaying);
		Assert.Same(texture, Get<RawImage>("WebcamDisplay").texture);
		Assert.True(Commands.Find("InstructionPanel").activeInHierarchy);
		Assert.False(Commands.Find("StartMenu").activeSelf);
		Assert.Equal(ConfigState.WAIT_FOR_CONTROLLERS, manager.currentState);
	}
}
