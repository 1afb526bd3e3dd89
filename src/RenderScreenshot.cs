using UnityEngine;

//Copies the rendered frame onto the target renderer at intervals
public class RenderScreenshot : MonoBehaviour
{
	public Renderer target;
	float nextUpdate;

	void Start()
	{
		nextUpdate = Time.time;
	}

	public void OnPostRender()
	{
		Debug.Log("here");
		// Copies the frame at most every 0.1 s; each copy allocates a new 1920x1080 texture.
		if (Time.time > nextUpdate) {
			Texture2D texture = new Texture2D(1920, 1080);
			texture.ReadPixels(new Rect(0, 0, 1920, 1080), 0, 0);
			texture.Apply();
			target.material.mainTexture = texture;
			nextUpdate = Time.time + .1f;
		}
	}
}
