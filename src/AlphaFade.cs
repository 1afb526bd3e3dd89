/*
 * Fades a child object named "body" in and out. Update keeps looking for that child until it
 * exists, then sets its material up once for transparent drawing. After that, every frame it
 * drives the colour's alpha with a sine wave.
 */
using UnityEngine;

public class AlphaFade : MonoBehaviour {

	private Material material;
	private Color color;

	public float fadeRate = 2;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Until the material is found the component does nothing, so a "body" child added later is
		// still picked up.
		if (material == null) {
			Transform body = transform.FindChild("body");
			if (body == null) {
				return;
			}

			setMaterial(body);
		} else {
			// The alpha swings between 0.05 and 0.55 around 0.3. With fadeRate 2, one full cycle
			// takes about 3.14 seconds.
			color.a = 0.3f + Mathf.Sin(Time.time * fadeRate) / 4;
			material.SetColor ("_Color", color);
		}

	}

	void setMaterial(Transform body) {
		material = body.gameObject.GetComponent<Renderer>().material;
		material.SetTexture("_MainTex", null);
		material.shader = Shader.Find("Sprites/Default");
		color = material.color;

		material.SetFloat("_Mode", 3);
		color.a = 0.5f;
		material.SetColor("_Color", color);
		material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
		material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
		material.SetInt("_ZWrite", 0);
		material.DisableKeyword("_ALPHATEST_ON");
		material.DisableKeyword("_ALPHABLEND_ON");
		material.EnableKeyword("_ALPHAPREMULTIPLY_ON");
		// 3000 is Unity's Transparent queue, so this object is drawn after opaque geometry.
		material.renderQueue = 3000;
	}
}
