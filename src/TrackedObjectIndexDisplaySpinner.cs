/*
 * Creates a child copy of the template for each SteamVR.connected entry after index 0, and gives
 * each copy that device index.
 */
using UnityEngine;

public class TrackedObjectIndexDisplaySpinner : MonoBehaviour {
    public GameObject template;
	// Use this for initialization
	void Start () {

        // Because the loop starts at 1, a length of 1 or less creates no copies.
        for(int i=1;i<SteamVR.connected.Length; i++) {
            GameObject o = Instantiate(template);
            o.transform.parent = transform;
            o.GetComponent<SteamVR_TrackedObject>().SetDeviceIndex(i);
            o.SetActive(true);
        }

	}

}
