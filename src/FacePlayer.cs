/*
 * Shows the tracked index as text, blank while the position's x is exactly 0, and turns its
 * forward axis to point away from target.
 */
using UnityEngine;

public class FacePlayer : MonoBehaviour {

	public GameObject target;
	public SteamVR_TrackedObject trackedObject;
	
	void Start () {
		
	}

	void Update () {
		this.GetComponent<TextMesh>().text = trackedObject.transform.position.x == 0 ? string.Empty : "" + trackedObject.index;
		transform.rotation = Quaternion.LookRotation(transform.position - target.transform.position);
	}
}
