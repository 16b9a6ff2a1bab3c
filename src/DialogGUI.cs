/*
 * Runs a conversation screen that shows one quote at a time from a Dialog fetched by ID, putting
 * the speaking side's face and text in front and hiding the other side. ActivateDialog either
 * opens the content panel at once or first shows a ringing phone; Update's timer then opens the
 * panel after m_TimeBeforeDialogLaunch seconds, and clicking the phone opens it straight away.
 * Once the opening animation raises DialogOpened, each click or Validate/Cancel press advances
 * DisplayNextQuote, which posts OnHideScreen and OnDialogFinished when the dialog runs out. Retry,
 * scene-load and next-level notifications stop sounds and hide the screen.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("Scripts/GUI/DialogGUI")]
public class DialogGUI : GUIScreen {

	public GameManager m_GameManager;
	private Dialog m_CurrentDialog;
	/// <summary>
	/// Seconds the phone rings before Update opens the panel on its own, for a non-cancelable phone
	/// dialog.
	/// </summary>
	public float m_TimeBeforeDialogLaunch = 1.0f;
	/// <summary>
	/// Seconds after which a cancelable phone intro hides the screen instead of opening the panel.
	/// </summary>
	public float m_TimeBeforeDialogCancel = 4.0f;
	
	private GameObject m_Contenu;
	private GameObject m_Phone;
	
	private GameObject m_GaryFace;
	private GameObject m_PNJFace;
	private GameObject m_GaryText;
	private GameObject m_PNJText;
	
	private GameObject m_ArrowIn;
	private GameObject m_ArrowOut;
	private GameObject m_TxtMarty;
	
	private bool m_DialogCancelable;
	private bool m_DialogOpened;
	private bool m_Paused;
	private int m_DialogID;
	
	/// <summary>
	/// -1 means no phone countdown is running; any other value is the seconds elapsed since
	/// ActivateDialog set it to 0.
	/// </summary>
	private float m_Timer = -1.0f;
	
	public override void Awake() {
		m_Contenu = transform.Find("Contenu").gameObject;
		m_Phone = transform.Find("Phone").gameObject;
		
		m_ArrowIn = transform.Find("Phone/Arrows/Arrow_In").gameObject;
		m_ArrowOut = transform.Find("Phone/Arrows/Arrow_Out").gameObject;
		m_TxtMarty = transform.Find("Phone/Txt_Phone/Txt_Marty").gameObject;
		
		m_GaryFace = transform.Find("Contenu/Cont_Faces/Avatar").gameObject;
		m_PNJFace = transform.Find("Contenu/Cont_Faces/PNJ").gameObject;
		m_GaryText = transform.Find("Contenu/Cont_Txt/TXT_Avatar").gameObject;
		m_PNJText = transform.Find("Contenu/Cont_Txt/TXT_PNJ").gameObject;
		
		base.Awake();
	}
	
	public override void Reset() {
		base.Reset();
		m_GameManager = (GameManager)FindObjectOfType(typeof(GameManager));
		
		// Registers for the three notifications handled by the private methods of the same names
		// at the end of this class.
		NotificationCenter.DefaultCenter.AddObserver(this, "OnRetryLevel");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnLoadScene");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnLoadNextLevel");
	}
	
	public override void Update() {
		// m_Paused belongs to the phone's pause handlers, which are never observed: the dialog
		// pauses the game itself while the phone rings, and they would hold that ring for good.
		if(m_IsActive && m_Timer != -1 && !m_Paused) {
			m_Timer += Time.deltaTime;
			// The cancelable case hides the screen without showing any quote.
			if(m_DialogCancelable && m_Timer >= m_TimeBeforeDialogCancel) {
				m_Timer = -1.0f;
				Hide();
				NotificationCenter.DefaultCenter.RemoveObserver(this, "OnPauseGame");
				NotificationCenter.DefaultCenter.RemoveObserver(this, "OnUnPauseGame");
			}else if(!m_DialogCancelable && m_Timer >= m_TimeBeforeDialogLaunch) {
				m_Timer = -1.0f;
				m_Phone.SetActive(false);
				GetComponent<BoxCollider>().enabled = true;
				
				m_Contenu.SetActive(true);
				
				// Restarts Dial_Contenu_Out from its start at normal speed and disables the pop
				// clip; the DialogOpened event later freezes it partway, and Hide resumes it at
				// 0.51 to close.
				m_Contenu.GetComponent<Animation>()["Dial_Contenu_Out"].enabled = true;
 				m_Contenu.GetComponent<Animation>()["Dial_Contenu_Out"].time = 0.0f;
				m_Contenu.GetComponent<Animation>()["Dial_Contenu_Out"].speed = 1;
				m_Contenu.GetComponent<Animation>()["Dial_Contenu_Pop"].enabled = false;
				// The face of the first quote is read before DisplayNextQuote increments, so the
				// side that does not speak first is put in its stand pose.
				if(m_CurrentDialog.GetCurrentFace().Contains("Gary")) {
					SetAnimation(m_PNJFace, "Dial_Faces_PNJ_Stand");
				}else{
					SetAnimation(m_GaryFace, "Dial_Faces_Avatar_Stand");
				}
				
				DisplayNextQuote();
			}
		}
	}
	
	public override void Show() {
		base.Show();
		// Clicks on the panel are ignored until the opening animation raises DialogOpened.
		m_DialogOpened = false;
		SetAnimation(m_GaryFace, "Dial_Faces_Avatar");
		SetAnimation(m_PNJFace, "Dial_Faces_PNJ");
		// Both faces and texts start hidden; ForegroundCont reactivates the ones a quote needs.
		m_GaryFace.SetActive(false);
		m_PNJFace.SetActive(false);
		m_GaryText.SetActive(false);
		m_PNJText.SetActive(false);
		
		m_Contenu.SetActive(false);
		m_Phone.SetActive(false);
	}
	
	public override void Hide() {
		// With the panel open, plays Dial_Contenu_Out from 51% of its length, and its DialogClosed
		// event deactivates the whole object; with only the phone showing, the phone is simply
		// hidden.
		if(m_Contenu.activeInHierarchy) {
			m_Contenu.GetComponent<Animation>()["Dial_Contenu_Out"].enabled = true;
 			m_Contenu.GetComponent<Animation>()["Dial_Contenu_Out"].normalizedTime = 0.51f;
	    	m_Contenu.GetComponent<Animation>()["Dial_Contenu_Out"].speed = 1;
			m_Contenu.GetComponent<Animation>().Play("Dial_Contenu_Out");
		}else{
			m_Phone.SetActive(false);
		}
		m_IsActive = false;
		// A phone intro cut short does not launch on the next dialog.
		m_Timer = -1.0f;
	}
	
	public override void OnInteractiveItem(string item) {
		switch(item) {
			case "Cont_Dialog":
				// Replays the pop clip from its start, then shows the next quote or ends the
				// dialog.
				if(m_DialogOpened) {
					m_Contenu.GetComponent<Animation>()["Dial_Contenu_Pop"].enabled = true;
	 				m_Contenu.GetComponent<Animation>()["Dial_Contenu_Pop"].time = 0.0f;
					m_Contenu.GetComponent<Animation>()["Dial_Contenu_Pop"].speed = 1;
					m_Contenu.GetComponent<Animation>().Play("Dial_Contenu_Pop");
					DisplayNextQuote();
				}
			break;
			case "Phone":
				// Clicking the phone skips the rest of the countdown and opens the panel at once,
				// as Update's launch case does.
				m_Phone.SetActive(false);
				
				m_Timer = -1.0f;
				GetComponent<BoxCollider>().enabled = true;
				NotificationCenter.DefaultCenter.RemoveObserver(this, "OnPauseGame");
				NotificationCenter.DefaultCenter.RemoveObserver(this, "OnUnPauseGame");
				m_Contenu.SetActive(true);
				
				m_Contenu.GetComponent<Animation>()["Dial_Contenu_Out"].enabled = true;
 				m_Contenu.GetComponent<Animation>()["Dial_Contenu_Out"].time = 0.0f;
				m_Contenu.GetComponent<Animation>()["Dial_Contenu_Out"].speed = 1;
				m_Contenu.GetComponent<Animation>()["Dial_Contenu_Pop"].enabled = false;
				if(m_CurrentDialog.GetCurrentFace().Contains("Gary")) {
					SetAnimation(m_PNJFace, "Dial_Faces_PNJ_Stand");
				}else{
					SetAnimation(m_GaryFace, "Dial_Faces_Avatar_Stand");
				}
				
				// Deactivates the in-game and inventory screens and pauses the game before the
				// first quote appears.
				Hashtable info = new Hashtable();
		        info.Add("screenID", GUIManager.GUIType.IngameGUI);
		        NotificationCenter.DefaultCenter.PostNotification(this, "OnDeActivateScreen", info);
		
		        info[("screenID")] = GUIManager.GUIType.InventoryGUI;
		        NotificationCenter.DefaultCenter.PostNotification(this, "OnDeActivateScreen", info);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnPauseGame");
				NotificationCenter.DefaultCenter.PostNotification(this, "OnDialogActivated");
				DisplayNextQuote();
			break;
		}
	}
	
	/// <summary>
	/// Input counts only while the screen is active; a Validate or Cancel press acts like a click
	/// on the panel and returns true.
	/// </summary>
	public override bool OnInputKey() {
		if (!m_IsActive) {
			return false;
		}
		if(MPInputManager.IsStarting("Validate", 1) || MPInputManager.IsStarting("Cancel", 1)) {
			OnInteractiveItem("Cont_Dialog");
			return true;	
		}
		return false;
	}
	
	/// <summary>
	/// Events arrive from GUIAnimationEvent components on the animated children.
	/// </summary>
	public override void OnAnimationEvent(string eventName) {
		switch(eventName) {
			case "DialogOpened":
				m_DialogOpened = true;
				// Speed 0 holds Dial_Contenu_Out on the frame that raised the event, leaving the
				// panel open until Hide resumes it.
				m_Contenu.GetComponent<Animation>()["Dial_Contenu_Out"].speed = 0;
			break;
			// Raised at the end of the closing half that Hide plays.
			case "DialogClosed":
				gameObject.SetActive(false);
			break;
			case "Avatar_Opened":
				m_GaryFace.GetComponent<Animation>().Play("Dial_Faces_Avatar_Stand");
			break;
			case "PNJ_Opened":
				m_PNJFace.GetComponent<Animation>().Play("Dial_Faces_PNJ_Stand");
			break;
		}
	}
	
	/// <summary>
	/// Looks up the dialog and either rings the phone first or opens the panel immediately, then
	/// records the ID as read.
	/// </summary>
	public void ActivateDialog(int dialogID) {
		m_DialogID = dialogID;
		m_CurrentDialog = m_TextManager.GetDialog(dialogID);
		if(m_CurrentDialog.IsPhoneRequired()) {
			// The screen's collider stays off while the phone shows, so clicks cannot advance a
			// panel that is not yet open.
			GetComponent<BoxCollider>().enabled = false;
			m_Phone.SetActive(true);
			// Either branch deactivates the in-game and inventory screens, pauses the game,
			// disables the phone's collider and marks the dialog non-cancelable before posting
			// OnDialogActivated.
			if(m_GameManager.IsReadDialog(dialogID.ToString())) {
				Hashtable info = new Hashtable();
		        info.Add("screenID", GUIManager.GUIType.IngameGUI);
		        NotificationCenter.DefaultCenter.PostNotification(this, "OnDeActivateScreen", info);
		
		        info[("screenID")] = GUIManager.GUIType.InventoryGUI;
		        NotificationCenter.DefaultCenter.PostNotification(this, "OnDeActivateScreen", info);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnPauseGame");
				m_Phone.GetComponent<BoxCollider>().enabled = false;
				m_DialogCancelable = false;
				NotificationCenter.DefaultCenter.PostNotification(this, "OnDialogActivated");
			}else{
				Hashtable info = new Hashtable();
		        info.Add("screenID", GUIManager.GUIType.IngameGUI);
		        NotificationCenter.DefaultCenter.PostNotification(this, "OnDeActivateScreen", info);
		
		        info[("screenID")] = GUIManager.GUIType.InventoryGUI;
		        NotificationCenter.DefaultCenter.PostNotification(this, "OnDeActivateScreen", info);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnPauseGame");
				
				m_Phone.GetComponent<BoxCollider>().enabled = false;
				m_DialogCancelable = false;
				
				NotificationCenter.DefaultCenter.PostNotification(this, "OnDialogActivated");
			}
			// Starts the countdown that Update reads; with the default 1.0, the panel opens about
			// one second later.
			m_Timer = 0.0f;
			// The first speaker picks the phone's arrow, the Txt_Marty label and which ring sound
			// plays.
			if(m_CurrentDialog.GetCurrentFace().Contains("Gary")) {
				m_ArrowIn.SetActive(false);
				m_ArrowOut.SetActive(true);
				m_TxtMarty.SetActive(false);
				SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_PHONE2); 
			}else{
				m_ArrowIn.SetActive(true);
				m_ArrowOut.SetActive(false);
				m_TxtMarty.SetActive(true);
				SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_PHONE1); 
			}
		}else{
			// Non-phone dialog: the same screen deactivation and pause, then the panel opens and
			// the first quote shows at once.
			Hashtable info = new Hashtable();
		    info.Add("screenID", GUIManager.GUIType.IngameGUI);
		    NotificationCenter.DefaultCenter.PostNotification(this, "OnDeActivateScreen", info);
		
	        info[("screenID")] = GUIManager.GUIType.InventoryGUI;
	        NotificationCenter.DefaultCenter.PostNotification(this, "OnDeActivateScreen", info);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnPauseGame");
			
			GetComponent<BoxCollider>().enabled = true;
			m_Contenu.SetActive(true);
			
			m_Contenu.GetComponent<Animation>()["Dial_Contenu_Out"].enabled = true;
		 	m_Contenu.GetComponent<Animation>()["Dial_Contenu_Out"].time = 0.0f;
			m_Contenu.GetComponent<Animation>()["Dial_Contenu_Out"].speed = 1;
			m_Contenu.GetComponent<Animation>()["Dial_Contenu_Pop"].enabled = false;
			if(m_CurrentDialog.GetCurrentFace().Contains("Gary")) {
				SetAnimation(m_PNJFace, "Dial_Faces_PNJ_Stand");
			}else{
				SetAnimation(m_GaryFace, "Dial_Faces_Avatar_Stand");
			}
			
			DisplayNextQuote();
		}
		// Recorded after either path, so a later call with this ID takes the read branch of the
		// IsReadDialog check.
		m_GameManager.AddReadDialog(dialogID.ToString());
	}
	
	/// <summary>
	/// When the dialog is finished, the same table carries screenID to OnHideScreen and then
	/// screenID plus dialogID to OnDialogFinished. Otherwise both sides are blanked before the
	/// current quote is launched. Increment comes last because GetCurrentFace and GetCurrentQuote
	/// read the current position.
	/// </summary>
	private void DisplayNextQuote() {
		if(m_CurrentDialog.IsFinished()) {
			Hashtable info = new Hashtable();
			info.Add("screenID", GUIManager.GUIType.DialogGUI);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", info);
			info.Add("dialogID", m_DialogID);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnDialogFinished", info);
		}else{
			ForegroundCont(m_GaryFace, string.Empty, m_GaryText, string.Empty);
			ForegroundCont(m_PNJFace, string.Empty, m_PNJText, string.Empty);
			string face = m_CurrentDialog.GetCurrentFace();
			string quote = m_CurrentDialog.GetCurrentQuote();
			LaunchQuote(face, quote);
			m_CurrentDialog.Increment();
		} 
	}
	
	/// <summary>
	/// A face name containing "Gary" puts the avatar side in front; any other name puts the PNJ
	/// side in front.
	/// </summary>
	private void LaunchQuote(string face, string text) {
		GameObject foregoundCont;
		GameObject foregoundContText;
		GameObject backGroundCont;
		GameObject backGroundContText;
		if(face.Contains("Gary")) {
			foregoundCont = m_GaryFace;
			foregoundContText = m_GaryText;
			backGroundCont = m_PNJFace;
			backGroundContText = m_PNJText;
		}else{
			foregoundCont = m_PNJFace;
			foregoundContText = m_PNJText;
			backGroundCont = m_GaryFace;
			backGroundContText = m_GaryText;
		}
		ForegroundCont(foregoundCont, face, foregoundContText, text);
		Background(backGroundCont, backGroundContText);
	}
	
	/// <summary>
	/// Activates the container and enables only the child renderer whose name equals face exactly.
	/// If none matches, as with the empty face DisplayNextQuote passes when blanking, the first
	/// renderer is shown instead. The container therefore needs at least one renderer, or
	/// renderers[0] throws. All text renderers are then enabled and given the text.
	/// </summary>
	private void ForegroundCont(GameObject cont, string face, GameObject contText, string text) {
		if(!cont.activeInHierarchy) {
			cont.SetActive(true);
		}
		Renderer[] renderers = cont.GetComponentsInChildren<Renderer>();
		bool isFound = false;
		foreach(Renderer currentRenderer in renderers) {
			if(currentRenderer.name == face) {
				currentRenderer.enabled = true;
				isFound = true;
			}else{
				currentRenderer.enabled = false;
			}
		}
		if(!isFound) {
			renderers[0].enabled = true;
		}
		
		renderers = contText.GetComponentsInChildren<Renderer>();
		foreach(Renderer currentRenderer in renderers) {
			currentRenderer.enabled = true;
		}
		ReplaceText(contText, text);
	}
	
	private void Background(GameObject cont, GameObject contText) {
		// Hides renderers rather than deactivating objects, so the side stays active for its next
		// turn in front; an inactive side is left as it is.
		if(cont.activeInHierarchy) {
			Renderer[] renderers = cont.GetComponentsInChildren<Renderer>();
			foreach(Renderer currentRenderer in renderers) {
				currentRenderer.enabled = false;
			}
			
			renderers = contText.GetComponentsInChildren<Renderer>();
			foreach(Renderer currentRenderer in renderers) {
				currentRenderer.enabled = false;
			}
		}
	}
	
	private void ReplaceText(GameObject cont, string text) {
		cont.SetActive(true);
		// Every tk2dTextMesh under the object gets the text, and Commit applies the change.
		tk2dTextMesh[] tmeshes = cont.transform.GetComponentsInChildren<tk2dTextMesh>();
		foreach(tk2dTextMesh currentTmesh in tmeshes) {
			currentTmesh.text = text;
			currentTmesh.Commit();
		}
	}
	
	/// <summary>
	/// Freezes every animation state on the phone and its children by setting its speed to 0, and
	/// pauses its tk2d sprites.
	/// </summary>
	private void OnPauseGame() {
		m_Paused = true;
		Animation mainAnim = m_Phone.GetComponent<Animation>();
		foreach (AnimationState state in mainAnim) 
		{
		    state.speed = 0;
		}
		Animation[] anims  = m_Phone.GetComponentsInChildren<Animation>();
		foreach (Animation currentAnim in anims) {
			foreach (AnimationState state in currentAnim) 
			{
			    state.speed = 0;
			}
		}
		
		tk2dAnimatedSprite[] sprites = m_Phone.GetComponentsInChildren<tk2dAnimatedSprite >();
		foreach (tk2dAnimatedSprite currentAnim in sprites) {
			currentAnim.Pause();
		}
	}
	
	/// <summary>
	/// Sets every phone animation state back to speed 1, whatever speed it had before the pause,
	/// and resumes the sprites.
	/// </summary>
	private void OnUnPauseGame() {
		m_Paused = false;
		Animation mainAnim = m_Phone.GetComponent<Animation>();
		foreach (AnimationState state in mainAnim) 
		{
		    state.speed = 1;
		}
		Animation[] anims  = m_Phone.GetComponentsInChildren<Animation>();
		foreach (Animation currentAnim in anims) {
			foreach (AnimationState state in currentAnim) 
			{
			    state.speed = 1;
			}
		}
		tk2dAnimatedSprite[] sprites = m_Phone.GetComponentsInChildren<tk2dAnimatedSprite >();
		foreach (tk2dAnimatedSprite currentAnim in sprites) {
			currentAnim.Resume();
		}
	}
	
	/// <summary>
	/// The three handlers do the same thing: resume the phone if it is paused, stop this screen's
	/// FX sound (the ring), then hide.
	/// </summary>
	private void OnRetryLevel() {
		if(m_Paused) {
			OnUnPauseGame();
		}
		SoundHelper.StopFXSound(this);
		Hide();
	}
	
	private void OnLoadScene() {
		if(m_Paused) {
			OnUnPauseGame();
		}
		SoundHelper.StopFXSound(this);
		Hide();
	}
	
	private void OnLoadNextLevel() {
		if(m_Paused) {
			OnUnPauseGame();
		}
		SoundHelper.StopFXSound(this);
		Hide();
	}
}
