/*
 * Shows a smoothed frame rate on a TextMesh, colored by speed, and copies the text to the TextMesh
 * on the popup's first child.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    public GameObject popup;
    bool displayFPS = true;
    TextMesh text;
    TextMesh shadow;

    float lastTime;
    float avgFps = 60;
    float avgTime = 0.2f;

	void Start ()
    {
        text = popup.GetComponent<TextMesh>();
        shadow = popup.transform.GetChild(0).GetComponent<TextMesh>();
        lastTime = Time.realtimeSinceStartup;
    }
	
	void Update ()
    {
        if(displayFPS)
        {
            float deltaTime = Time.realtimeSinceStartup - lastTime;
            lastTime = Time.realtimeSinceStartup;
            float instantFps = 1/deltaTime;
            float total = avgTime + deltaTime;
            // Weighted average where the old value counts as 0.2 s and the new frame as its own
            // duration: at 60 with a 0.05 s frame (20 fps) it gives (12+1)/0.25 = 52.
            avgFps = (avgFps*avgTime+instantFps*deltaTime)/(total);
            
            instantFps = avgFps;

            Color low = Color.yellow;
            Color high = Color.red;
            Color c = Color.Lerp(high, low, instantFps/60);
            text.color = c;
            text.text = instantFps.ToString("0.0");
            shadow.text = text.text;
        }
	}
}
