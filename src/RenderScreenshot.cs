using UnityEngine;

//Copies the rendered frame onto the target renderer at intervals
public class RenderScreenshot : MonoBehaviour
{
	public Renderer target;
	float nextUpdate;
	Texture2D texture;

	void Start()
	{
		nextUpdate = Time.time;
	}

	public void OnPostRender()
	{
		Debug.Log("here");
		// Copies the frame at most every 0.1 s; each copy allocates a new screen-sized texture and
		// frees the last one.
		if (Time.time > nextUpdate) {
			Destroy(texture);
			texture = new Texture2D(Screen.width, Screen.height);
			texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			texture.Apply();
			target.material.mainTexture = texture;
			nextUpdate = Time.time + .1f;
		}
	}
}
