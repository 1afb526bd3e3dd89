/*
 * Gives each SteamVR device an identity string made of its model number and serial number, joined
 * by a hyphen. A device can then be found again after its index changes. The overloads taking the
 * enum and int types all lead to the uint version. The reverse lookup scans connected indices
 * starting at 1.
 */
using UnityEngine;
using Valve.VR;
using System.Text;
using System;

/**
 * Utility functions dealing with SteamVR and Device info.
 */
public static class DeviceUtil {

    public static string getUniqueString(SteamVR_TrackedObject.EIndex deviceId) {
        return getUniqueString((int)deviceId);
    }

    public static string getUniqueString(int deviceId) {
        return getUniqueString((uint)deviceId);
    }

    public static string getUniqueString(uint deviceId) {
        // string.Format writes a null part as empty, so a device with no model number gives
        // "-<serial>".
        return string.Format("{0}-{1}", getDeviceName(deviceId), getDeviceSerialNumber(deviceId));
    }

    public static int getDeviceIdFromUniqueString(string uniqueString) {
        // Index 0 is skipped. The first index whose string matches is returned, and -1 means no
        // connected device matches.
        for (int i = 1; i < SteamVR.connected.Length; i++) {
            if (uniqueString.Equals(getUniqueString(i))) {
                return i;
            }
        }
        return -1;
    }

    public static string getDeviceName(uint deviceId) {
        return GetTrackedDeviceString(deviceId, ETrackedDeviceProperty.Prop_ModelNumber_String);
    }

    public static string getDeviceSerialNumber(uint deviceId) {
        return GetTrackedDeviceString(deviceId, ETrackedDeviceProperty.Prop_SerialNumber_String);
    }

    public static long getDeviceFirmwareVersion(uint deviceId) {
        return (long)GetTrackedDeviceUInt64(deviceId, ETrackedDeviceProperty.Prop_FirmwareVersion_Uint64);
    }

    public static string getDeviceHardwareRevision(uint deviceId) {
        return GetTrackedDeviceString(deviceId, ETrackedDeviceProperty.Prop_HardwareRevision_String);
    }

    public static string GetTrackedDeviceString(uint deviceId, ETrackedDeviceProperty property) {
        ETrackedPropertyError error = ETrackedPropertyError.TrackedProp_Success;
        // Same two-step size query as elsewhere. A required size of 0 or 1 means no text, and null
        // is returned.
        uint capacity = SteamVR.instance.hmd.GetStringTrackedDeviceProperty(deviceId, property, null, 0, ref error);
        if (capacity > 1) {
            StringBuilder sb = new StringBuilder((int)capacity);
            SteamVR.instance.hmd.GetStringTrackedDeviceProperty(deviceId, property, sb, capacity, ref error);
            return sb.ToString();
        }
        return null;
    }

    public static ulong GetTrackedDeviceUInt64(uint deviceId, ETrackedDeviceProperty property) {
        ETrackedPropertyError error = ETrackedPropertyError.TrackedProp_Success;
        // The error code is not checked. Whatever value the call returns is passed back as is.
        return SteamVR.instance.hmd.GetUint64TrackedDeviceProperty(deviceId, property, ref error);
    }
}
