/*
 * Exposes nine camera settings (local position, local Euler angles, field of view, near and far
 * clip planes) as float attributes keyed by ConfigAttribute, and lets callers pin any of them.
 * Start fills two tables with an entry for every enum value, so later lookups by attribute find
 * one. Update then runs each frame, recording the live value of each unlocked attribute and
 * writing the recorded value back over each locked one. lockAttribute snapshots the value at lock
 * time, and setAttribute ignores writes to locked attributes, so a locked setting stays fixed
 * until it is unlocked.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ModificationMonitor : MonoBehaviour
{
	private Camera camera;
	/// <summary>
	/// Holds the last value seen while unlocked; for a locked attribute it holds the value restored
	/// each frame.
	/// </summary>
	private Dictionary<ConfigAttribute, float> lastAttributeValue = new Dictionary<ConfigAttribute, float>();
	private Dictionary<ConfigAttribute, bool> lockedAttributes = new Dictionary<ConfigAttribute, bool>();

	private void Start ()
	{
		camera = transform.GetComponent<Camera> ();
		foreach (ConfigAttribute attr in Enum.GetValues(typeof(ConfigAttribute))) {
			lastAttributeValue.Add (attr, getAttribute (attr));
			lockedAttributes.Add (attr, false);
		}
	}

	private void Update ()
	{
		// Restoring every frame undoes any change made to a locked setting since the previous
		// frame.
		foreach (ConfigAttribute attr in Enum.GetValues(typeof(ConfigAttribute))) {
			if (lockedAttributes [attr]) {
				// setAttribute refuses locked attributes, so the lock is lifted for the restore.
				lockedAttributes [attr] = false;
				setAttribute (attr, lastAttributeValue [attr]);
				lockedAttributes [attr] = true;
			} else {
				lastAttributeValue [attr] = getAttribute (attr);
			}
			
		}
	}

	public void lockAttribute (ConfigAttribute attribute, bool locked)
	{
		lockedAttributes [attribute] = locked;
		if (locked) {
			// Snapshotting here makes Update restore the value at lock time, not the one from the
			// previous frame.
			lastAttributeValue [attribute] = getAttribute (attribute);
		}
	}
	
	public float getAttribute (ConfigAttribute attribute)
	{
		switch (attribute) {
		case ConfigAttribute.X:
			return camera.transform.localPosition.x;
		case ConfigAttribute.Y:
			return camera.transform.localPosition.y;
		case ConfigAttribute.Z:
			return camera.transform.localPosition.z;
		case ConfigAttribute.RX:
			return camera.transform.localEulerAngles.x;
		case ConfigAttribute.RY:
			return camera.transform.localEulerAngles.y;
		case ConfigAttribute.RZ:
			return camera.transform.localEulerAngles.z;
		case ConfigAttribute.FOV:
			return camera.fieldOfView;
		case ConfigAttribute.NEAR:
			return camera.nearClipPlane;
		case ConfigAttribute.FAR:
			return camera.farClipPlane;
		}
		// Falls through to -1 for an attribute not listed in the switch.
		return -1;
	}

	public void modifyAttribute (ConfigAttribute attribute, float amount)
	{
		// Applies a relative change. For example, FOV 60 with amount -2.5 becomes 57.5, unless FOV
		// is locked.
		setAttribute (attribute, getAttribute (attribute) + amount);
	}

	public void setAttribute (ConfigAttribute attribute, float value)
	{
		if (lockedAttributes [attribute]) {
			return;
		}
		switch (attribute) {
		case ConfigAttribute.X:
			// Vector3 is a value type, so the whole vector is rebuilt with one component replaced
			// and the other two copied from the current transform.
			camera.transform.localPosition = new Vector3 (value, camera.transform.localPosition.y, camera.transform.localPosition.z);
			break;
		case ConfigAttribute.Y:
			camera.transform.localPosition = new Vector3 (camera.transform.localPosition.x, value, camera.transform.localPosition.z);
			break;
		case ConfigAttribute.Z:
			camera.transform.localPosition = new Vector3 (camera.transform.localPosition.x, camera.transform.localPosition.y, value);
			break;
		case ConfigAttribute.RX:
			camera.transform.localEulerAngles = new Vector3 (value, camera.transform.localEulerAngles.y, camera.transform.localEulerAngles.z);
			break;
		case ConfigAttribute.RY:
			camera.transform.localEulerAngles = new Vector3 (camera.transform.localEulerAngles.x, value, camera.transform.localEulerAngles.z);
			break;
		case ConfigAttribute.RZ:
			camera.transform.localEulerAngles = new Vector3 (camera.transform.localEulerAngles.x, camera.transform.localEulerAngles.y, value);
			break;
		case ConfigAttribute.FOV:
			camera.fieldOfView = value;
			break;
		case ConfigAttribute.NEAR:
			camera.nearClipPlane = value;
			break;
		case ConfigAttribute.FAR:
			camera.farClipPlane = value;
			break;
		}
	}

	//check if a locked is enabled
	public bool getLocked(ConfigAttribute attribute)
	{
		return lockedAttributes[attribute];
	}

	//Check if any attribute is locked
	public bool anyLocked (params ConfigAttribute[] attributes)
	{
		// Returns at the first locked attribute; with no arguments the loop never runs and the
		// result is false.
		foreach (ConfigAttribute attribute in attributes) {
			if (getLocked(attribute)) {
				return true;
			}
		}
		return false;
	}
}
