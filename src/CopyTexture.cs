using UnityEngine;

public class CopyTexture : MonoBehaviour {

	public UnityEngine.UI.RawImage source;

	// Use this for initialization
	void Start () {
		// The texture is copied only once, at Start; a texture assigned to the image later is not
		// picked up.
		this.GetComponent<Renderer>().material.mainTexture = source.texture;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
