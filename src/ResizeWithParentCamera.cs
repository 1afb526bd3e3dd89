using UnityEngine;
using UnityEngine.UI;

//Shows the webcam feed and resizes it to the camera viewport width
public class ResizeWithParentCamera : MonoBehaviour
{
	public Camera camera;
	public Vector2 targetSize;
	private Rect rect;
	public RawImage rawimage;
	public WebCamTexture webcamTexture;

    // Use this for initialization
	void Start ()
	{
		rawimage = GetComponent<RawImage>();
		rect = ((RectTransform)transform).rect;

		// Opens the named device at 1920x1080 and shows it on both the image and its material.
		webcamTexture = new WebCamTexture("XSplitBroadcaster", 1920, 1080);
		rawimage.texture = webcamTexture;
		rawimage.material.mainTexture = webcamTexture;
		webcamTexture.Play();
	}
    
    // Update is called once per frame
    void Update()
    {
		//Camera viewport width
		Vector2 calcSize = targetSize * camera.rect.width;
		((RectTransform)transform).sizeDelta = calcSize;

    }

}
