/*
 * Centralizes input queries behind a lazily created singleton: Wrapper returns the existing
 * instance or adds one to a new "Input" GameObject. Update follows only the first touch, keeping
 * its latest movement delta and a running sum of squared deltas that resets when a touch begins or
 * ends. Mouse, camera-button and inventory-key getters forward to MPInputWrapper and
 * MPInputManager, and inventory keys are looked up through StaticSave.
 */
using UnityEngine;
using uSequencerLibrary;

public class InputWrapper : MonoBehaviour
{
	public enum KeyType
	{
		KEY_CAMERA_UP = 0,
		KEY_CAMERA_DOWN,
		KEY_CAMERA_LEFT,
		KEY_CAMERA_RIGHT,
		KEY_INVENTORY_1,
		KEY_INVENTORY_2,
		KEY_INVENTORY_3,
		/// <summary>
		/// Equals the number of keys listed above it, 7.
		/// </summary>
		KEY_COUNT
	}
	private static InputWrapper s_InputWrapper = null;
	private Vector2 m_Displacement = Vector2.zero;
	private float m_TotalDisplacement = 0f;
	private float m_ScreenCoef;
	private bool m_MouseClic;
	public float m_MinDisplacement = 150f;
	public float m_Speed = 1f;
	public float m_Sensibility = 1f;

	public static InputWrapper Wrapper
	{
		get 
		{
			// Unity's overloaded bool conversion also treats a destroyed instance as missing, so a
			// fresh one is created in that case.
			if(!s_InputWrapper)
			{
				GameObject input = new GameObject("Input");
				s_InputWrapper = input.AddComponent<InputWrapper>();
			}
				
			return s_InputWrapper;
		}
	}

	public void Awake()
	{	
		MPInputWrapper.multiTouchEnabled = false;
	}
	
	public void Start()
	{
		GameCameraBase gameCamera = (GameCameraBase)FindObjectOfType(typeof(GameCameraBase));
	
		if(gameCamera != null)
		{
			tk2dCamera cameraComp = gameCamera.GetComponent<tk2dCamera>();
	
			m_ScreenCoef = 1f;
		}
	}

	public void Update()
	{
		m_MouseClic = true;
		
		if (MPInputWrapper.touchCount > 0)
		{
			if(MPInputWrapper.GetTouch(0).phase == TouchPhase.Began)
			{
				m_Displacement = Vector2.zero;
				m_TotalDisplacement = 0f;
			}
			else if(MPInputWrapper.GetTouch(0).phase == TouchPhase.Moved && MPInputWrapper.GetTouch(0).deltaTime > 0)
			{
				m_Displacement = MPInputWrapper.GetTouch(0).deltaPosition;
				// Sums squared per-frame deltas. Three moves of (5, 5) add 50 each for a total of
				// 150, which is still within the default m_MinDisplacement.
				m_TotalDisplacement += m_Displacement.sqrMagnitude;
			}
			else if(MPInputWrapper.GetTouch(0).phase == TouchPhase.Ended || MPInputWrapper.GetTouch(0).phase == TouchPhase.Canceled)
			{
				m_Displacement = Vector2.zero;
				if(m_TotalDisplacement <= m_MinDisplacement)
				{
					m_MouseClic = true;
				}
				m_TotalDisplacement = 0f;
			}
		}
	}
	
	public Vector3 GetMousePosition()
	{
		return MPInputWrapper.mousePosition;
	}
	
	public Vector2 GetMouseDisplacement()
	{
		// Between Moved frames the previous delta is kept, so a touch that stops moving keeps
		// returning it until the touch ends.
		return m_Displacement * m_Sensibility;
	}
	
	public bool GetMouseClic()
	{
		return MPInputWrapper.GetMouseButtonUp(0);
	}
	
	public Vector2 GetMouseCameraDisplacement()
	{
		Vector3 point = InputWrapper.Wrapper.GetMousePosition();
		
		// Screen.width / 2 is integer division. At width 1920, a mouse x of 1440 maps to 0.5, and
		// the screen edges map to -1 and 1.
		point.x = (point.x - Screen.width / 2) / (Screen.width / 2);
		point.y = (point.y - Screen.height / 2) / (Screen.height / 2);
		
		return new Vector2(point.x, point.y);
	}
	
	public bool GetMouseRightPress()
	{
		return MPInputWrapper.GetMouseButton(1);
	}
	
	public float GetCameraUpButtonValue()	
	{
		// Each camera query passes the action name together with 1 to MPInputManager.
		return MPInputManager.GetInputValue("CamUp", 1);
	}
	
	public float GetCameraDownButtonValue()
	{
		return MPInputManager.GetInputValue("CamDown", 1);
	}
	
	public float GetCameraLeftButtonValue()
	{
		return MPInputManager.GetInputValue("CamLeft", 1);
	}
	
	public float GetCameraRightButtonValue()
	{
		return MPInputManager.GetInputValue("CamRight", 1);
	}
	
	public bool GetCameraUpButton()
	{
		return MPInputManager.IsUsed("CamUp", 1);
	}
	
	public bool GetCameraDownButton()
	{
		return MPInputManager.IsUsed("CamDown", 1);
	}
	
	public bool GetCameraLeftButton()
	{
		return MPInputManager.IsUsed("CamLeft", 1);
	}
	
	public bool GetCameraRightButton()
	{
		return MPInputManager.IsUsed("CamRight", 1);
	}
	public bool GetInventory1KeyDown()
	{
		// The key is looked up in StaticSave on every call.
		return MPInputWrapper.GetKeyDown(StaticSave.GetKey(KeyType.KEY_INVENTORY_1));
	}
	
	public bool GetInventory2KeyDown()
	{
		return MPInputWrapper.GetKeyDown(StaticSave.GetKey(KeyType.KEY_INVENTORY_2));
	}
	
	public bool GetInventory3KeyDown()
	{
		return MPInputWrapper.GetKeyDown(StaticSave.GetKey(KeyType.KEY_INVENTORY_3));
	}
}
