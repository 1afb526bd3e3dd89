using UnityEngine;

public class AspectRatioLock : MonoBehaviour {

	[Header("AspectRatio")]
	public float RatioWidth = 16;
	public float RatioHeight = 9;

	public float lastAspect;
	public Rect scaleRect;

	void Update() {
		float Standard = (float)Screen.width / (float)Screen.height;

		// The viewport is only recomputed when the window's aspect changes.
		if (Standard == lastAspect)
        {
			return;
		}

		lastAspect = Standard;
		float ConfigureRatio = RatioWidth / RatioHeight;
		// Window aspect divided by target aspect: below 1 the window is too tall, so letterbox;
		// otherwise pillarbox.
		float CalculateAspect = Standard / ConfigureRatio;

		Camera Cameracomponent = GetComponent<Camera>();

		if (CalculateAspect < 1) {
			Rect MainRect = Cameracomponent.rect;
			MainRect.width = 1;
			MainRect.height = CalculateAspect;
			MainRect.x = 0;
			// Example: 16:9 content in a 4:3 window gives 0.75, height 0.75, top and bottom bars
			// of 0.125 each.
			MainRect.y = (1 - CalculateAspect) / 2;
			Cameracomponent.rect = MainRect;

			scaleRect = MainRect;
		} else {
			float newWidth = 1f / CalculateAspect;

			Rect MainRect = Cameracomponent.rect;
			MainRect.width = newWidth;
			MainRect.height = 1f;
			MainRect.x = (1f - newWidth) / 2f;
			MainRect.y = 0;
			Cameracomponent.rect = MainRect;

			scaleRect = MainRect;
		}
	}
}
