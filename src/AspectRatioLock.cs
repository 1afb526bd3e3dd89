/*
 * Keeps the camera's view at the RatioWidth:RatioHeight shape by shrinking its viewport rect and
 * centring it. The wider side of the window gets black bars. The result is also kept in scaleRect.
 */
using UnityEngine;

public class AspectRatioLock : MonoBehaviour {

	[Header("AspectRatio")]
	public float RatioWidth = 16;
	public float RatioHeight = 9;

	public float lastAspect;
	public Rect scaleRect;

	void Update() {
		float windowAspect = (float)Screen.width / Screen.height;

		// The viewport is only rebuilt when the window's aspect ratio changes.
		if (windowAspect == lastAspect)
        {
			return;
		}

		lastAspect = windowAspect;
		float targetAspect = RatioWidth / RatioHeight;
		// A 4:3 window against 16:9 gives 1.333 / 1.778 = 0.75, so the height becomes 0.75 and y
		// becomes 0.125 (bars top and bottom). A 21:9 window gives 1.3125, so the width becomes
		// 0.762 and x becomes 0.119 (bars at the sides).
		float scaleHeight = windowAspect / targetAspect;

		Camera cameraComponent = GetComponent<Camera>();

		if (scaleHeight < 1) {
			Rect viewportRect = cameraComponent.rect;
			viewportRect.width = 1;
			viewportRect.height = scaleHeight;
			viewportRect.x = 0;
			viewportRect.y = (1 - scaleHeight) / 2;
			cameraComponent.rect = viewportRect;

			scaleRect = viewportRect;
		} else {
			float newWidth = 1f / scaleHeight;

			Rect viewportRect = cameraComponent.rect;
			viewportRect.width = newWidth;
			viewportRect.height = 1f;
			viewportRect.x = (1f - newWidth) / 2f;
			viewportRect.y = 0;
			cameraComponent.rect = viewportRect;

			scaleRect = viewportRect;
		}
	}
}
