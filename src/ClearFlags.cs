using UnityEngine;

public class ClearFlags : MonoBehaviour {

    // Use this for initialization
    void Start () {
        // With no clear, each frame draws over what the previous frame left.
        this.GetComponent<Camera>().clearFlags = CameraClearFlags.Nothing;

    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
