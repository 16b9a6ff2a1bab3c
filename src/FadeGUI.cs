/*
 * Plays the Trans_BG transition from its start on each Show and turns its four animation events
 * into OnFadeInStart/End and OnFadeOutStart/End notifications, hiding the screen once fade-out
 * ends.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/FadeGUI")]

public class FadeGUI : GUIScreen {
	
	public override void Show() {
        base.Show();
		// Rewind restarts the clip when Show is called during a fade.
		GetComponent<Animation>().Rewind();
		GetComponent<Animation>().Play("Trans_BG");
    }
	
	public override void OnAnimationEvent(string eventName) {
		switch (eventName) {
			case "FadeInStart":
				NotificationCenter.DefaultCenter.PostNotification(this, "OnFadeInStart");
			break;
			case "FadeInEnd":
				NotificationCenter.DefaultCenter.PostNotification(this, "OnFadeInEnd");
			break;
			case "FadeOutStart":
				NotificationCenter.DefaultCenter.PostNotification(this, "OnFadeOutStart");
			break;
			case "FadeOutEnd":
				NotificationCenter.DefaultCenter.PostNotification(this, "OnFadeOutEnd");
				Hide();
			break;
		}
	}
}
