/*
 * Shows a build label taken from the product name, then asks a web endpoint for the latest build.
 * If the reply differs, it shows the update button; the button's handler opens the update page in
 * a browser.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VersionHelper : MonoBehaviour {
    private Text versionLabel;
    private string buildNumber;
    public bool isBeta = true;

    public Button versionUpdateButton;

	// Use this for initialization
	void Start () {
        // The button stays hidden unless the version check finds a newer build.
        versionUpdateButton.gameObject.SetActive(false);

        versionLabel = transform.FindChild("VersionLabel").GetComponent<Text>();

        string versionString = Application.productName;
        // The product name must have at least three space-separated words, or parts[2] throws. For
        // example, "Tool Build 42" gives a build number of "42".
        string[] parts = versionString.Split(' ');
        // This renames the GameObject to the first word of the product name.
        name = parts[0];
        buildNumber = parts[2];
        versionLabel.text = (isBeta ? "(Beta) " : string.Empty) + "Build " + buildNumber;

        string URL = "http://www.norrifen.com/mixedrealityconfigurator/metrics.php?operation=versionCheck";
        WWW www = new WWW(URL);
        StartCoroutine(waitForRequest(www));
    }

    IEnumerator waitForRequest (WWW www ) {
        // Yielding the WWW pauses the coroutine until the request finishes or fails.
        yield return www;
        if ( www.error == null ) {
            Debug.Log("Most Recent version: '" + www.data + "'. This Version: '" + buildNumber + "'");
            // This is an exact string match, so any extra whitespace or text in the reply also
            // shows the button.
            if ( !buildNumber.Equals(www.data) ) {
                versionUpdateButton.gameObject.SetActive(true);
            }
        } else {
            Debug.Log("Failed to load most recent version. Error: " + www.error);
        }
    }

    public void openUpdatePage() {
        Application.OpenURL("http://norrifen.com/mixedrealityconfigurator?referrer=mrtool");
    }
	
}
