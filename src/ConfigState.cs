/// <summary>
/// The calibration steps, in the order the flow takes them; ControllerDeviceMonitor compares them
/// with &lt;=.
/// </summary>
public enum ConfigState
{
	GET_WEBCAM,
	WAIT_FOR_CONTROLLERS,
	IDENTIFY_CONTROLLERS,
	MARK_CAMERA_POINT,
	MARK_VIEW_POINTS,
	ADJUST_CONFIG,
	SAVE_CONFIG
}
