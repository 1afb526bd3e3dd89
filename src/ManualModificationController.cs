using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// One on-screen row for a single camera value; polls the monitor for display and writes edits back
/// through it.
/// </summary>
public class ManualModificationController : MonoBehaviour
{
	//Script setup
	public ModificationMonitor monitor;
	public ConfigAttribute configAttribute;
	
	//Controller inputs
	public float value;
	public bool isLocked = false;
	public InputField inputField;
	public Button upButton;
	public Button downButton;
	public Button lockButton;
	private Image image;
	public Sprite lockIcon;
	public Sprite unlockIcon;

	//Checking for updates
	private float nextTimeCheck;
    
    // Use this for initialization
	public void Start()
	{
		nextTimeCheck = Time.time;
		image = lockButton.transform.FindChild("LockImage").gameObject.GetComponent<Image>();
		inputField = transform.FindChild("Value").gameObject.GetComponent<InputField>();
		upButton = transform.FindChild("UpButton").gameObject.GetComponent<Button>();
		downButton = transform.FindChild("DownButton").gameObject.GetComponent<Button>();
		upButton.onClick.AddListener(() => valueIncremented());
		downButton.onClick.AddListener(() => valueDecremented());
		lockButton.onClick.AddListener(() => lockToggled());
		inputField.onValueChanged.AddListener((string a) => valueChanged());
	}
    
    // Update is called once per frame
    public void Update()
    {
		//If we need to check if are monitor values have changed.
		if (nextTimeCheck < Time.time)
		{
			// Skipping refresh while focused keeps the poll from overwriting text the user is
			// still typing.
			if (!inputField.isFocused)
			{
				inputField.text = monitor.getAttribute(configAttribute).ToString();
			}
			// Polls at most ten times a second rather than every frame.
			nextTimeCheck = Time.time + 0.1f;
		}
    }

	//Increase the current parameter, by more with shift and by less with alt
	public void valueIncremented()
	{
		float newValue = monitor.getAttribute(configAttribute);
		// Shift steps by 0.1, Alt by 0.001, otherwise 0.01; Shift wins when both are held.
		if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
			newValue += 0.1f;
		} else if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt)) {
			newValue += 0.001f;
		} else {
			newValue += 0.01f;
		}
		// While the attribute is locked the monitor ignores this write, so the button does
		// nothing.
		monitor.setAttribute(configAttribute, newValue);
	}

	//Decrease the current parameter, by more with shift and by less with alt
	public void valueDecremented()
	{
		float newValue = monitor.getAttribute(configAttribute);
		if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
			newValue -= 0.1f;
		} else if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt)) {
			newValue -= 0.001f;
		} else {
			newValue -= 0.01f;
		}
		monitor.setAttribute(configAttribute, newValue);
	}

	//Set the current parameter from the typed value
	public void valueChanged()
	{
		try {
			// Partial entries such as "-" or "" throw here and are only logged, leaving the camera
			// value unchanged.
			monitor.setAttribute(configAttribute, (float)double.Parse(inputField.text));
		} catch (Exception e) {
			Debug.Log(e);
		}
	}

	//Lock the current parameter with the locked controller
	public void lockToggled()
	{
		isLocked = !isLocked;
		// Locking makes the monitor snapshot the current value and restore it every frame.
		monitor.lockAttribute(configAttribute, isLocked);
		if (isLocked) {
			image.sprite = lockIcon;
		} else {
			image.sprite = unlockIcon;
		}
	}
}
