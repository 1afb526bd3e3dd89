/// <summary>
/// The camera values that make up the config: position, rotation, field of view and clip planes.
/// </summary>
public enum ConfigAttribute
{
	X,
	Y,
	Z,
	RX,
	RY,
	RZ,
	FOV,
	NEAR,
	FAR
}
