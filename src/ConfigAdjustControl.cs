/*
 * Turns VR controller and keyboard input into changes to the monitor camera and the config
 * attributes. Each frame, once a hand controller exists, four things run in turn. Trigger-drag
 * rotates the camera. Holding the application button slides the FOV. Grip-drag moves the camera.
 * Then keyboard keys are read. Each drag stores a starting snapshot on press and clears a flag on
 * release. Before any change, ModificationMonitor's locks are checked; if an attribute is locked,
 * lockError shows a three-second message through ProcessManager instead.
 */
using System.Collections.Generic;
using UnityEngine;

//This class handles all the input during the ADJUST_CONFIG state.
public class ConfigAdjustControl : MonoBehaviour {

	private static readonly Vector3 CENTER = Vector3.zero;	//No clue why this was needed.

	public ProcessManager processManager;
	public ModificationMonitor modificationMonitor;
	/// <summary>
	/// Filled in Start. Each entry ties one attribute to an increase key, a decrease key and a
	/// per-second step.
	/// </summary>
	private List<ConfigAttributeKeyControl> configAttributeKeyList;

	void Start() {
		configAttributeKeyList = new List <ConfigAttributeKeyControl>();
		configAttributeKeyList.Add(new ConfigAttributeKeyControl(this, ConfigAttribute.X, KeyCode.R, KeyCode.F));
		configAttributeKeyList.Add(new ConfigAttributeKeyControl(this, ConfigAttribute.Y, KeyCode.T, KeyCode.G));
		// X and Y use the default step of 0.01. Z gives 0.01 explicitly. The rotations and FOV
		// step by 1 per second at normal speed.
		configAttributeKeyList.Add(new ConfigAttributeKeyControl(this, ConfigAttribute.Z, KeyCode.Y, KeyCode.H, 0.01f));
		configAttributeKeyList.Add(new ConfigAttributeKeyControl(this, ConfigAttribute.RX, KeyCode.U, KeyCode.J, 1f));
		configAttributeKeyList.Add(new ConfigAttributeKeyControl(this, ConfigAttribute.RY, KeyCode.I, KeyCode.K, 1f));
		configAttributeKeyList.Add(new ConfigAttributeKeyControl(this, ConfigAttribute.RZ, KeyCode.O, KeyCode.L, 1f));
		configAttributeKeyList.Add(new ConfigAttributeKeyControl(this, ConfigAttribute.FOV, KeyCode.Equals, KeyCode.Minus, 1f));
	}
	
	void Update () {
		// getDevice reads the index from HandController, so nothing can run until it is set.
		if(processManager.HandController == null) {
			return;
		}

		SteamVR_Controller.Device device = getDevice();

		// Each handler watches its own button, so rotating, sliding the FOV and moving can all
		// happen in the same frame.
		handleRotation(device);
		handleFieldOfView(device);
		handlePosition(device);
		keyCheck();
	}

	////////////////////////// Controls ///////////////////////////
	
	private void handlePosition(SteamVR_Controller.Device device) {
		// If X, Y or Z is locked, the press is refused and the drag flag is left as it was.
		if (device.GetPressDown(SteamVR_Controller.ButtonMask.Grip)) {
			if(modificationMonitor.anyLocked(ConfigAttribute.X, ConfigAttribute.Y, ConfigAttribute.Z)) {
				lockError(ConfigAttribute.X, ConfigAttribute.Y, ConfigAttribute.Z);
				return;
			}
			isMovingPosition = true;
			positionLastVector = processManager.HandController.transform.position;
		} else if (device.GetPressUp(SteamVR_Controller.ButtonMask.Grip)) {
			isMovingPosition = false;
		}
		
		if (isMovingPosition) {
			// The change since last frame is last minus current, so the camera moves opposite to
			// the hand. A hand move of +0.1 on x shifts the camera by -0.1. Updating
			// positionLastVector afterwards keeps each step incremental.
			Vector3 delta = positionLastVector - processManager.HandController.transform.position;

			processManager.monitorCamera.transform.position += delta;
			positionLastVector = processManager.HandController.transform.position;
		}
	}


	private void handleFieldOfView(SteamVR_Controller.Device device) {
		if (device.GetPressDown(SteamVR_Controller.ButtonMask.ApplicationMenu)) {
			if(modificationMonitor.anyLocked(ConfigAttribute.FOV)) {
				lockError(ConfigAttribute.FOV);
				return;
			}
			// The controller's pose at press time is the reference, and the slide distance is
			// measured along its forward axis.
			fovStartingVector = device.transform.pos;
			fovStartingQuaternion = device.transform.rot;
			startingFOV = processManager.monitorCamera.fieldOfView;
			isSlidingFOV = true;
		} else if (device.GetPressUp(SteamVR_Controller.ButtonMask.ApplicationMenu)) {
			isSlidingFOV = false;
		}

		if (isSlidingFOV) {
			float distance = getRelativeDistance(fovStartingVector, fovStartingQuaternion, device.transform.pos);

			// Cubing keeps the sign and gives fine control near the start. 0.05 m forward adds 1
			// degree, 0.1 m adds 8, and 0.1 m backward removes 8. The result is then clamped to
			// the 10 to 179 range.
			distance = Mathf.Pow(distance * 20, 3);
			float newFOV = startingFOV + distance;

			if (newFOV > 179f) {
				newFOV = 179f;
			} else if (newFOV < 10f) {
				newFOV = 10f;
			}

			processManager.monitorCamera.fieldOfView = newFOV;
		}
	}

	private float getRelativeDistance(Vector3 startingPosition, Quaternion startingRotation, Vector3 newVector) {
		// Undoing the starting rotation puts the hand's movement into the controller's own axes as
		// they were at press time.
		Vector3 difference = Quaternion.Inverse(startingRotation) * (newVector - startingPosition);
		// Cos(atan2(y, z)) times the length in the y-z plane is the forward part z; sideways motion
		// is left out.
		return Mathf.Cos(Mathf.Atan2(difference.y, difference.z)) * new Vector2(difference.y, difference.z).magnitude;
	}

	/// <summary>
	/// Snapshots taken when the trigger is pressed. Each frame the camera's angles are rebuilt from
	/// these rather than added to.
	/// </summary>
	private Vector3 rotationStartingControllerEuler;
	private Vector3 rotationStartingCameraEuler;
	private bool isRotating;

	/// <summary>
	/// Reference pose and FOV taken when the application button is pressed.
	/// </summary>
	private Vector3 fovStartingVector;
	private Quaternion fovStartingQuaternion;
	private float startingFOV;

	private bool isSlidingFOV;

	/// <summary>
	/// The hand position from the previous frame while the grip is held.
	/// </summary>
	private Vector3 positionLastVector;
	private bool isMovingPosition;


	/* Initiates the rotation of the virtual camera relative to controller placement */
	private void handleRotation(SteamVR_Controller.Device device) {
		if (device.GetPressDown(SteamVR_Controller.ButtonMask.Trigger)) {
			if(modificationMonitor.anyLocked(ConfigAttribute.RX, ConfigAttribute.RY, ConfigAttribute.RZ)) {
				lockError(ConfigAttribute.RX, ConfigAttribute.RY, ConfigAttribute.RZ);
				return;
			}
			// Taken only if no rotation axis is locked, so isRotating becomes true only when the
			// drag is allowed.
			rotationStartingControllerEuler = processManager.HandController.transform.eulerAngles;
			rotationStartingCameraEuler = processManager.monitorCamera.transform.eulerAngles;
			isRotating = true;
		} else if(device.GetPressUp(SteamVR_Controller.ButtonMask.Trigger)) {
			isRotating = false;
		}

		if (isRotating) {
			float x = getAngleChangeOnAxis(processManager.HandController.transform.eulerAngles.x, rotationStartingControllerEuler.x);
			float y = getAngleChangeOnAxis(processManager.HandController.transform.eulerAngles.y, rotationStartingControllerEuler.y);
			float z = getAngleChangeOnAxis(processManager.HandController.transform.eulerAngles.z, rotationStartingControllerEuler.z);

			processManager.monitorCamera.transform.eulerAngles = new Vector3(
				rotationStartingCameraEuler.x + x,
				rotationStartingCameraEuler.y + y,
				rotationStartingCameraEuler.z + z
			);
		}
	}

	private float getAngleChangeOnAxis(float currentAngle, float startingAngle) {
		// The difference is wrapped into -180 to 180. Current 10 and start 350 give -340, which
		// becomes +20.
		float result = currentAngle - startingAngle;
		if (result > 180) {
			result -= 360;
		}
		if (result < -180) {
			result += 360;
		}

		// Scaling by -0.2 and cubing reverses the direction and gives fine control for small
		// turns. 5 degrees becomes -1 degree, and 20 degrees becomes -64 degrees.
		result = Mathf.Pow(result * -0.2f, 3);
		return result;
	}

	private SteamVR_Controller.Device getDevice() {
		return SteamVR_Controller.Input((int) processManager.HandController.index);
	}

	public float GetTriggerPullRatio(SteamVR_Controller.Device device) {
		// In OpenVR's input layout, Axis1 is the trigger, and its x value is how far it is pulled.
		return device.GetAxis(Valve.VR.EVRButtonId.k_EButton_Axis1).x;
	}
	
	public Vector2 GetTouchpadAxis(SteamVR_Controller.Device device) {
		// Axis0 is the touchpad, giving its x and y position.
		return device.GetAxis(Valve.VR.EVRButtonId.k_EButton_Axis0);
	}

	////////////////////////// Keyboard Control ///////////////////////////


	public void lockError(params ConfigAttribute[] attributes) {
		// Only the attributes that are locked are named.
		attributes = System.Array.FindAll(attributes, modificationMonitor.getLocked);
		// From what remains: none means no message, one gives "RX is locked!", and several give
		// "RX, RY are locked!". Each message shows for 3 seconds.
		if (attributes.Length == 0) {
		} else if (attributes.Length == 1) {
			StartCoroutine(processManager.showError(attributes[0] + " is locked!", 3));
		} else {
			StartCoroutine(processManager.showError(string.Join(", ", attributes) + " are locked!", 3));
		}
	}
	
	////////////////////////// Input Control ///////////////////////////

	/**
	 * Handles the keyboard input.
	 * This is used during the ADJUST_CONFIG state to control the virtual camera's position/rotation/etc..
	 */
    public void keyCheck()
    {
		KeyCode upModifier = KeyCode.LeftShift;
		KeyCode upModifier2 = KeyCode.RightShift;
		KeyCode downModifier = KeyCode.LeftAlt;
		KeyCode downModifier2 = KeyCode.RightAlt;
		
        // Shift multiplies the speed by 10 and Alt by 0.1, so holding both leaves it at 1.
        float speedModifier = 1;

        //Ability to speed up/down
		if (Input.GetKey(upModifier) || Input.GetKey(upModifier2)) {
			speedModifier *= 10;
		}
		if (Input.GetKey(downModifier) || Input.GetKey(downModifier2)) {
			speedModifier *= 0.1f;
		}

		// Checked once per frame and shared by all rotation keys. A lock on any one of RX, RY or
		// RZ blocks every keyboard rotation.
		bool anyRotationLocked = modificationMonitor.anyLocked(ConfigAttribute.RX, ConfigAttribute.RY, ConfigAttribute.RZ);

		// In each key pair the first key wins if both are held. Rotate turns about the camera's
		// local axes at speedModifier degrees per second.
		if (Input.GetKey(KeyCode.S))
        {
			if(!anyRotationLocked) {
				processManager.monitorCamera.transform.Rotate(-Vector3.left * speedModifier * Time.deltaTime);
		} else {
				lockError(ConfigAttribute.RX, ConfigAttribute.RY, ConfigAttribute.RZ);
			}
		}
		else if (Input.GetKey(KeyCode.W))
		{
			if (!anyRotationLocked) {
				processManager.monitorCamera.transform.Rotate(Vector3.left * speedModifier * Time.deltaTime);
			} else {
				lockError(ConfigAttribute.RX, ConfigAttribute.RY, ConfigAttribute.RZ);
			}
		}

		if (Input.GetKey(KeyCode.A))
        {
			if (!anyRotationLocked) {
				processManager.monitorCamera.transform.Rotate(-Vector3.up * speedModifier * Time.deltaTime);
			} else {
				lockError(ConfigAttribute.RX, ConfigAttribute.RY, ConfigAttribute.RZ);
			}
		}
		else if (Input.GetKey(KeyCode.D))
		{
			if (!anyRotationLocked) {
				processManager.monitorCamera.transform.Rotate(Vector3.up * speedModifier * Time.deltaTime);
			} else {
				lockError(ConfigAttribute.RX, ConfigAttribute.RY, ConfigAttribute.RZ);
			}
		}

		if (Input.GetKey(KeyCode.Q))
        {
			if (!anyRotationLocked) {
				processManager.monitorCamera.transform.Rotate(Vector3.forward * speedModifier * Time.deltaTime);
			} else {
				lockError(ConfigAttribute.RX, ConfigAttribute.RY, ConfigAttribute.RZ);
			}
		}
		else if (Input.GetKey(KeyCode.E))
		{
			if (!anyRotationLocked) {
				processManager.monitorCamera.transform.Rotate(-Vector3.forward * speedModifier * Time.deltaTime);
			} else {
				lockError(ConfigAttribute.RX, ConfigAttribute.RY, ConfigAttribute.RZ);
			}
		}


		// The attribute bindings run after the rotation keys, using the same speed factor.
		foreach(ConfigAttributeKeyControl control in configAttributeKeyList) {
			control.checkForKeysAndModify(modificationMonitor, speedModifier);
		}
	}

    /// <summary>
    /// One key binding for a single attribute. It holds a reference back to its owner so it can
    /// report locks through lockError.
    /// </summary>
    private class ConfigAttributeKeyControl {
        private ConfigAdjustControl configAdjustControl;

        private ConfigAttribute attribute;
        private KeyCode positiveKey;
        private KeyCode negativeKey;
		private float baseModifyAmount;

        public ConfigAttributeKeyControl(ConfigAdjustControl configAdjustControl, ConfigAttribute attribute, KeyCode positiveKey, KeyCode negativeKey, float baseModifyAmount = 0.01f) {
            this.configAdjustControl = configAdjustControl;

            this.attribute = attribute;
            this.positiveKey = positiveKey;
            this.negativeKey = negativeKey;
			this.baseModifyAmount = baseModifyAmount;
        }

        public void checkForKeysAndModify(ModificationMonitor modificationMonitor, float speedModifier) {
            // The increase key wins if both keys are held. For X with Shift at 60 fps, each frame
            // adds 0.01 × 10 / 60 ≈ 0.0017, which is 0.1 per second.
            if (Input.GetKey(positiveKey)) {
                modifyAttributeOrError(modificationMonitor, baseModifyAmount * speedModifier * Time.deltaTime);
            } else if (Input.GetKey(negativeKey)) {
                modifyAttributeOrError(modificationMonitor, -baseModifyAmount * speedModifier * Time.deltaTime);
            }
        }


        private void modifyAttributeOrError(ModificationMonitor modificationMonitor, float amount) {
            // The lock is checked each frame for this attribute alone.
            if (!modificationMonitor.getLocked(attribute)) {
                modificationMonitor.modifyAttribute(attribute, amount);
            } else {
				configAdjustControl.lockError(attribute);
            }
        }
    }

	private void modifyAttributeOrError(ConfigAttribute attribute, float amount) {
		if (!modificationMonitor.getLocked(attribute)) {
			modificationMonitor.modifyAttribute(attribute, amount * Time.deltaTime);
		} else {
		}
	}
}
