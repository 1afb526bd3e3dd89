using UnityEngine;

//Keeps the rect at the origin and at full screen size
public class RectReset : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
		// Re-applied every frame so the rect follows screen resizes.
		RectTransform rt = this.gameObject.GetComponent<RectTransform>();
		rt.transform.localPosition = Vector3.zero;
		rt.sizeDelta = new Vector2(Screen.width, Screen.height);
    }
    
    // Update is called once per frame
    void Update()
    {
		RectTransform rt = this.gameObject.GetComponent<RectTransform>();
		rt.transform.localPosition = Vector3.zero;
		rt.sizeDelta = new Vector2(Screen.width, Screen.height);
    }

}
