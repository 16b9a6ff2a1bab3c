using UnityEngine;

public class SplashVideo : MonoBehaviour
{
	#region Public Fields
	
	public GameObject planePC;
	public GameObject planePS4;
	public GameObject planePSVita;
	
	private GameObject plane;
	
	public GameObject target;
	public string functionEvent = string.Empty;
	
	public string MoviePathPS4 = string.Empty;
	public string MoviePathPS3 = string.Empty;
	public string MoviePathPSVita = string.Empty;
	public string MoviePathEditor = string.Empty;
		
	private string MoviePath = string.Empty;
		
	bool looping;
	bool started;
	bool videoPlayed;
	
	float mCurrentPosition;
	
	MovieTexture video;
	
	#endregion
	
	#region Private/Protected Methods
	
	void Start ()
	{
		// Sélection de la vidéo
		MoviePath = MoviePathEditor;
		
		// Sélection du Plane pour l'affichage
		plane = planePC;
		plane.SetActive(true);
		
		// Instance des composants servant à la vidéo
		Renderer	 renderer	= plane.GetComponent<Renderer	 >();
		AudioSource	 audioPlane	= plane.GetComponent<AudioSource>();
		
		// Récupération de la texture de la vidéo
		video = (MovieTexture)renderer.material.mainTexture;
		
		// Démarrage de la vidéo
		audioPlane.Play();
		video.Play();
	}
	
	void delayedPS3VideoStart()
	{
	}
	
	
	void Update ()
	{
		// Avant de vérifier si la video est fini on vérifie que l'objet existe
		if( video!=null )
		{
			// Si la vidéo est en cours de lecture et quelle n'est pas déclarée en cours de lecture
			if( IsPlaying() && !started )
			{
				// Cela démarre donc on la déclare
				Debug.Log("Video Start !");
				// The end is detected by a change from playing to stopped, so a video that never
				// starts never fires the end.
				started = true;
			}
			// et si elle n'est pas en cours de lecture, que le started est vrai et que la vidéo n'a pas déjà été jouer
			else if( !IsPlaying() && started && !videoPlayed )
			{
				// On lance le code final
				// En PC la vidéo ne boucle pas donc quand elle est fini le code est activé sans besoin d'utiliser le système de looping
				OnVideoEnd();
				// on notifie que la video a déjà été déclenché pour éviter de le faire deux fois
				videoPlayed=true;
			}
		}
	}
	
	bool IsPlaying()
	{
		return video.isPlaying;
	}
	
	/// <summary>
	/// Called after any camera and after all image effects.
	/// </summary>
	void OnPostRender ()
	{
		OnCameraPostRender();
	}
	
	/// <summary>
	/// Called after the camera have finished rendering into the target
	/// texture.
	/// </summary>
	public void OnCameraPostRender()
	{
	}
	
	/// <summary>
	/// Called before any camera is about to render the scene.
	/// 
	/// OnPreRender is called before the camera starts rendering the scene
	/// and just before culling the scene of all objects that are not visible
	/// by the camera.
	/// </summary>
	void OnPreRender ()
	{
		OnCameraPreRender();
	}
	
	/// <summary>
	/// Called before this camera renders the scene. 
	/// 
	/// OnPreRender is called before the camera starts rendering the scene
	/// and just before culling the scene of all objects that are not visible
	/// by the camera.
	/// </summary>
	public void OnCameraPreRender()
	{
	}
	
	void OnVideoEnd()
	{
		// Resets the light colour to white (255, 255, 255) before handing over to the target.
		PS4ControllerColor.SetColor(255, 255, 255);
		Debug.Log("Video end...");
		if(target != null)
		{
			target.SetActive(true);
			
			// An empty name skips the call; SendMessage logs an error if no receiver has that
			// method.
			if(functionEvent != null && functionEvent !=string.Empty)
			{
				target.SendMessage(functionEvent);
			}
		}
	}
	
	#endregion //Private/Protected Methods
}
