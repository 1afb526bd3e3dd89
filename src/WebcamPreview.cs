/*
 * Logs the names of all webcam devices, then plays the device with the fixed name on this object's
 * renderer material.
 */
using UnityEngine;

public class WebcamPreview : MonoBehaviour {
    public WebCamTexture webCamTexture;
	// Use this for initialization
	void Start () {

        WebCamDevice[] devices = WebCamTexture.devices;
        for( int i=0;i<devices.Length;i++) {
            Debug.Log(devices[i].name);
        }
        // The device is chosen by this exact name string, not by the list logged above.
        webCamTexture = new WebCamTexture("Elgato Game Caputure HD");
        transform.GetComponent<Renderer>().material.mainTexture = webCamTexture;
        webCamTexture.Play();


	}

}
