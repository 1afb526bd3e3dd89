// Stand-in for the SteamVR runtime (OpenVR) and its Unity plugin: SteamVR, Valve.VR,
// SteamVR_TrackedObject, SteamVR_Controller and the camera rig's controller manager. There is no
// headset: a table of tracked devices, which the host sets, answers every read.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Valve.VR;

public class SteamVR
{
	/// <summary>One tracked device slot as the host sets it.</summary>
	public class TrackedDevice
	{
		public bool connected;
		public string model, serial, hardwareRevision;
		public ulong firmwareVersion;
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		/// <summary>The buttons held, as SteamVR_Controller.ButtonMask bits.</summary>
		public ulong buttons;
		public Vector2[] axes = new Vector2[5];
		/// <summary>The haptic pulses sent to the device, in microseconds.</summary>
		public List<ushort> pulses = new List<ushort>();
		internal ulong before, now;
		private int frame = -1;

		/// <summary>Takes the buttons held once a frame, at the first read, as the plugin does.</summary>
		internal void Poll()
		{
			if (frame != Time.frameCount) {
				frame = Time.frameCount;
				before = now;
				now = buttons;
			}
		}
	}

	/// <summary>Index 0 is the headset.</summary>
	public static TrackedDevice[] devices;
	public static readonly SteamVR instance = new SteamVR();
	public readonly CVRSystem hmd = new CVRSystem();

	static SteamVR() => Reset();

	public static void Reset() => devices = Array.ConvertAll(new TrackedDevice[16], d => new TrackedDevice());

	public static bool[] connected => Array.ConvertAll(devices, d => d.connected);
}

public class SteamVR_Utils
{
	public struct RigidTransform
	{
		public Vector3 pos;
		public Quaternion rot;
	}
}

public class SteamVR_TrackedObject : MonoBehaviour
{
	public enum EIndex
	{
		None = -1, Hmd, Device1, Device2, Device3, Device4, Device5, Device6, Device7, Device8,
		Device9, Device10, Device11, Device12, Device13, Device14, Device15
	}

	public EIndex index = EIndex.None;

	/// <summary>Takes the index only where it is a defined EIndex; -1 gives None.</summary>
	public void SetDeviceIndex(int index)
	{
		if (Enum.IsDefined(typeof(EIndex), index)) {
			this.index = (EIndex)index;
		}
	}

	private void Update()
	{
		if (index != EIndex.None && SteamVR.devices[(int)index].connected) {
			transform.localPosition = SteamVR.devices[(int)index].position;
			transform.localRotation = SteamVR.devices[(int)index].rotation;
		}
	}
}

public class SteamVR_Controller
{
	public class ButtonMask
	{
		public const ulong ApplicationMenu = 1ul << (int)EVRButtonId.k_EButton_ApplicationMenu;
		public const ulong Grip = 1ul << (int)EVRButtonId.k_EButton_Grip;
		public const ulong Trigger = 1ul << (int)EVRButtonId.k_EButton_SteamVR_Trigger;
	}

	public class Device
	{
		private readonly SteamVR.TrackedDevice device;

		public Device(uint index) => device = SteamVR.devices[index];

		public SteamVR_Utils.RigidTransform transform => new SteamVR_Utils.RigidTransform { pos = device.position, rot = device.rotation };

		public bool GetPressDown(ulong buttonMask)
		{
			device.Poll();
			return (device.now & buttonMask) != 0 && (device.before & buttonMask) == 0;
		}

		public bool GetPressUp(ulong buttonMask)
		{
			device.Poll();
			return (device.now & buttonMask) == 0 && (device.before & buttonMask) != 0;
		}

		public Vector2 GetAxis(EVRButtonId buttonId = EVRButtonId.k_EButton_Axis0) => device.axes[buttonId - EVRButtonId.k_EButton_Axis0];

		public void TriggerHapticPulse(ushort durationMicroSec = 500, EVRButtonId buttonId = EVRButtonId.k_EButton_Axis0) => device.pulses.Add(durationMicroSec);
	}

	public static Device Input(int deviceIndex) => new Device((uint)deviceIndex);
}

/// <summary>The camera rig: its two controller objects stay inactive until a first and a second
/// device other than the headset are connected, then take those indices.</summary>
public class SteamVR_ControllerManager : MonoBehaviour
{
	public GameObject left, right;

	private void Update()
	{
		if (left.activeSelf) {
			return;
		}
		List<int> found = new List<int>();
		for (int i = 1; i < SteamVR.devices.Length; i++) {
			if (SteamVR.devices[i].connected) {
				found.Add(i);
			}
		}
		if (found.Count >= 2) {
			left.GetComponent<SteamVR_TrackedObject>().SetDeviceIndex(found[0]);
			right.GetComponent<SteamVR_TrackedObject>().SetDeviceIndex(found[1]);
			left.SetActive(true);
			right.SetActive(true);
		}
	}
}

namespace Valve.VR
{
	public enum ETrackedDeviceProperty
	{
		Prop_ModelNumber_String, Prop_SerialNumber_String, Prop_HardwareRevision_String, Prop_FirmwareVersion_Uint64
	}

	public enum ETrackedPropertyError
	{
		TrackedProp_Success, TrackedProp_UnknownProperty, TrackedProp_InvalidDevice, TrackedProp_BufferTooSmall
	}

	public enum EVRButtonId
	{
		k_EButton_ApplicationMenu = 1, k_EButton_Grip = 2, k_EButton_Axis0 = 32, k_EButton_Axis1 = 33,
		k_EButton_SteamVR_Trigger = k_EButton_Axis1
	}

	public class CVRSystem
	{
		/// <summary>With no buffer, or one too small, it returns the size needed, terminator included.</summary>
		public uint GetStringTrackedDeviceProperty(uint unDeviceIndex, ETrackedDeviceProperty prop, StringBuilder pchValue, uint unBufferSize, ref ETrackedPropertyError pError)
		{
			SteamVR.TrackedDevice device = Connected(unDeviceIndex, ref pError);
			string value = prop switch {
				ETrackedDeviceProperty.Prop_ModelNumber_String => device?.model,
				ETrackedDeviceProperty.Prop_SerialNumber_String => device?.serial,
				ETrackedDeviceProperty.Prop_HardwareRevision_String => device?.hardwareRevision,
				_ => null
			};
			if (value == null) {
				pError = device == null ? pError : ETrackedPropertyError.TrackedProp_UnknownProperty;
				return 0;
			}
			if (pchValue == null || unBufferSize < value.Length + 1) {
				pError = ETrackedPropertyError.TrackedProp_BufferTooSmall;
			} else {
				pchValue.Append(value);
			}
			return (uint)value.Length + 1;
		}

		public ulong GetUint64TrackedDeviceProperty(uint unDeviceIndex, ETrackedDeviceProperty prop, ref ETrackedPropertyError pError)
		{
			SteamVR.TrackedDevice device = Connected(unDeviceIndex, ref pError);
			if (device != null && prop != ETrackedDeviceProperty.Prop_FirmwareVersion_Uint64) {
				pError = ETrackedPropertyError.TrackedProp_UnknownProperty;
			}
			return pError == ETrackedPropertyError.TrackedProp_Success ? device.firmwareVersion : 0;
		}

		private static SteamVR.TrackedDevice Connected(uint index, ref ETrackedPropertyError error)
		{
			bool connected = index < SteamVR.devices.Length && SteamVR.devices[index].connected;
			error = connected ? ETrackedPropertyError.TrackedProp_Success : ETrackedPropertyError.TrackedProp_InvalidDevice;
			return connected ? SteamVR.devices[index] : null;
		}
	}
}
