using UnityEngine;

[AddComponentMenu("Scripts/GUI/SplashScreenGUI")]
public class SplashScreenGUI : GUIScreen {

	public SplashScreenGUI()
		:base(){
	}

	public override void Awake(){
		base.Awake();
		// After the base setup, places this screen's transform in the GUI manager's middle-center
		// area.
		m_GuiManager.AddToMiddleCenter(this.transform);
	}

	#region implemented abstract members of GUIScreen

	public override void Show(){
		// Showing only activates the game object; nothing else is set up here.
		this.gameObject.SetActive(true);
	}

	public override bool IsDetachable() {
		return true;
	}

	#endregion
}
