/*
 * Shows a named webcam's feed on this RawImage and resizes the image every frame to follow the
 * camera's viewport width.
 */
using UnityEngine;
using UnityEngine.UI;

public class WebcamDisplay : MonoBehaviour {
    public Camera camera;
    public Vector2 targetSize;
    public RawImage rawimage;
    public WebCamTexture webcamTexture;
    private Rect rect;

    // Use this for initialization
    void Start() {
        rawimage = GetComponent<RawImage>();
        rect = ((RectTransform)transform).rect;

    }

    void Update() {
        // targetSize is scaled by the viewport width fraction. For example, (800, 450) with a
        // width of 0.5 gives (400, 225).
        Vector2 size = targetSize * camera.rect.width;
        ((RectTransform)transform).sizeDelta = size;

    }

    public void startWebcam( string webcamName) {
        // Any running feed is stopped and destroyed before the new texture replaces it.
        stopWebcam();
        // 1920x1080 is only the requested resolution.
        webcamTexture = new WebCamTexture(webcamName, 1920, 1080);
        rawimage.texture = webcamTexture;
        rawimage.material.mainTexture = webcamTexture;
        webcamTexture.Play();
        rawimage.enabled = true;
    }

    public void stopWebcam() {
        // This does nothing when no webcam has been started.
        if ( webcamTexture != null ) {
            webcamTexture.Stop();
            Debug.Log("Stoping Webcam: " + webcamTexture.name);
            Destroy(webcamTexture);
            rawimage.enabled = false;
        }
    }
}
