/*
 * Carries the player and other objects along a path of ConveyorPoint positions and heights.
 * AddObject and AddPlayer put an object at the entry point and record its segment index in
 * m_ObjectsSteps. Each Update moves every tracked object toward its next point, blends its height,
 * and on the last segment drops it at the path's end and posts OnObjectFallenFromConveyorBelt.
 * SetState switches between running, stopped and reversed, swapping sprite sets and sounds;
 * reversed objects enter and travel from the other end. Stop and restart notifications drive the
 * state, which DynamicSave saves and restores.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// One waypoint of the belt path; m_Height is the height an object gets at this point, blended
/// between points.
/// </summary>
[System.Serializable]
public class ConveyorPoint
{
	[SerializeField]
	public Vector3 m_Position = new Vector3(0, 0, 0);
	
	[SerializeField]
	public float m_Height;
	
	[SerializeField]
	public Color m_Color = Color.red;
}


[AddComponentMenu("Scripts/Interaction/ConveyorBelt")]
public class ConveyorBelt : MonoBehaviour, IStateObject
{
	public  enum ConveyorBeltState
	{
		Normal = 0,
		Off = 1,
		Reversed = 2,
		
		/// <summary>
		/// Count is not a state; SetState's switch has no case for it.
		/// </summary>
		Count = 3
	}
	
	private	class State
	{
		public ConveyorBeltState m_State;
	}
	
	public float			m_Speed = 150.0f;
	public Transform 		m_NormalAnimatedSpriteCont;
	public Transform 		m_ReversedAnimatedSpriteCont;
	public List<ConveyorPoint> m_ConveyorPoints;
	public GameObject 		m_ConveyorPointsCont;
	public int 				m_ID;
	public ConveyorBeltState m_State;
	public Transform		m_AudioLocation;
	
	public DynamicSave 		m_DynamicSave;
	public TimeManager 		m_TimeManager;
		
	/// <summary>
	/// Maps each object on the belt to the index of the waypoint it last passed; in normal mode it
	/// heads for index + 1, and when reversed for index - 1.
	/// </summary>
	private Dictionary<GameObject, int>	m_ObjectsSteps = new Dictionary<GameObject, int>();
	
	private MovingObject 	m_Player;
	
	/// <summary>
	/// Sound source chosen once by SetState: m_AudioLocation if assigned, otherwise this component.
	/// </summary>
	private Component		m_Emitter;
	
	/** save **/
	private State m_InitialState;
	private State m_PreviousState;
	
	/////////////////////////////////////////////////////////////////////////
	// Start is called just before any of the Update methods is called the first time.
	void Start()
	{
		if( m_ConveyorPoints.Count == 0 )
			Debug.LogWarning("No Convey points for conveyor belt : " + name);
		
		if( m_DynamicSave == null )
			m_DynamicSave = (DynamicSave) FindObjectOfType(typeof(DynamicSave));
			
		if( m_TimeManager == null )
			m_TimeManager = (TimeManager) FindObjectOfType(typeof(TimeManager));
		
		SetState(m_State);
		
		NotificationCenter.DefaultCenter.AddObserver(this, "OnStopConveyorBelt");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnRestartConveyorBelt");
		
		SaveInitialState();
	}
	
		/////////////////////////////////////////////////////////////////////////
	// Update is called every frame, if the MonoBehaviour is enabled.
	void Update()
	{
		if( m_State != ConveyorBeltState.Off )
		{
			// iterate through all objects
			Vector3 movement;
			
			// For iterating and modifying we need a copy of the collection in another list
			List<GameObject> objetsCopy = new List<GameObject>(m_ObjectsSteps.Keys);
			
			foreach( GameObject obj in objetsCopy )
			{
				m_ObjectsSteps[obj] = MoveOnConveyorBelt(obj.transform.position, m_ObjectsSteps[obj], out movement);
				
				// With N points, a normal object enters at 1, travels until its step reaches N - 2
				// and is then placed on point N - 1; reversed, it enters at N - 2, ends at step 1
				// and lands on point 0. For example, with 5 points it passes 1, 2 and 3 and is
				// dropped on 4, so the first and last points are only landing spots.
				int endStep = m_ConveyorPoints.Count - 2;
				if( m_State == ConveyorBeltState.Reversed )
					endStep = 1;
					
					int newStep = m_ConveyorPoints.Count - 1;
					if( m_State == ConveyorBeltState.Reversed )
						newStep = 0;
					
				if( m_ObjectsSteps[obj] == endStep )
				{
					// The whole position, z included, is taken from the landing point, and the
					// height is reset to 0.
					obj.transform.position = m_ConveyorPoints[newStep].m_Position;
					Item item = obj.GetComponent<Item>();
					item.ChangeHeight(0.0f);
					
					m_ObjectsSteps.Remove(obj);
					
					// The player regains control here; interactions and inventory are re-enabled
					// only when the player is not in Box hidden mode.
					if( obj.name == "Perso" )
					{
						m_Player.EnableMovingAbility();
						m_Player.SetOnConveyorBelt(false);
						
						if(m_Player.GetHiddenMode() != MovingObject.HiddenMode.Box)
						{
							NotificationCenter.DefaultCenter.PostNotification( this, "OnEnableInteractions");
							NotificationCenter.DefaultCenter.PostNotification( this, "OnEnableInventory");
						}
							
						SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_CONVEYORBELT_JUMP_OUT );
					}
					
					Hashtable ht = new Hashtable();
					ht.Add("object", obj);
					NotificationCenter.DefaultCenter.PostNotification( this, "OnObjectFallenFromConveyorBelt", ht );
				}
				else
				{
					if( obj.name == "Perso" )
					{
						// The player is moved through SetConveyorBeltMovement instead of its
						// transform, while other objects are moved directly.
						m_Player.SetConveyorBeltMovement( movement );
					}
					else
					{
						obj.transform.position += movement;
					}
					
					Item item = obj.GetComponent<Item>();
					item.ChangeHeight(GetHeight(obj));
				}
			}
		}
	}
	
	public bool IsStopped()
	{
		return (m_State == ConveyorBeltState.Off);
	}
	
	public bool IsReversed()
    {
		return (m_State == ConveyorBeltState.Reversed);
    }
	
	/////////////////////////////////////////////////////////////////////////
	public void AddPlayer(MovingObject player)
	{
		m_Player = player;
		
		m_Player.DisableMovingAbility();
		m_Player.SetOnConveyorBelt(true);
		AddObject(m_Player.gameObject);
		
		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_CONVEYORBELT_JUMP_IN );
	}
	
	public void AddObject(GameObject obj)
	{
		// Reversed belts enter at N - 2 so objects travel the path backwards; only x and y are
		// snapped, keeping the object's z.
		int firstIndex = 1;
		if( m_State == ConveyorBeltState.Reversed )
			firstIndex = m_ConveyorPoints.Count - 2;
			
		// Dictionary.Add throws if obj is already on the belt.
		m_ObjectsSteps.Add(obj, firstIndex);
		
		if( m_ConveyorPoints.Count > 0 )
		{
			Vector3 position = obj.transform.position;
			position.x = m_ConveyorPoints[firstIndex].m_Position.x;
			position.y = m_ConveyorPoints[firstIndex].m_Position.y;
			obj.transform.position = position;
			
			Item item = obj.GetComponent<Item>();
			item.ChangeHeight(m_ConveyorPoints[firstIndex].m_Height);
		}
	}
	
	public void SetState(ConveyorBeltState state)
	{
		ConveyorBeltState prevState = m_State;
		m_State = state;
		
		if( m_Emitter == null )
		{
			if( m_AudioLocation != null )
			{
				m_Emitter = m_AudioLocation;
			}
			else
			{
				m_Emitter = this;
			}
		}
		
		// Stops the emitter's current sound before the start or stop sound of the new state plays.
		SoundHelper.StopFXSound( m_Emitter );
		
		switch(m_State)
		{
		case ConveyorBeltState.Normal:
			if( m_NormalAnimatedSpriteCont != null )
			{
				m_NormalAnimatedSpriteCont.gameObject.SetActive(true);
				for(int i = 0; i < m_NormalAnimatedSpriteCont.childCount; i++)
				{
					tk2dAnimatedSprite sprite = m_NormalAnimatedSpriteCont.GetChild(i).GetComponent<tk2dAnimatedSprite>();
					sprite.Resume();
				}
			}
				
			if( m_ReversedAnimatedSpriteCont != null )
				m_ReversedAnimatedSpriteCont.gameObject.SetActive(false);
			
			SoundHelper.PlayFXSound(m_Emitter, SoundType.FXSoundType.FX_IG_START_CONVEYORBELT );
			break;
		case ConveyorBeltState.Reversed:
			if( m_NormalAnimatedSpriteCont != null )
				m_NormalAnimatedSpriteCont.gameObject.SetActive(false);
				
			if( m_ReversedAnimatedSpriteCont != null )
			{
				m_ReversedAnimatedSpriteCont.gameObject.SetActive(true);
				for(int i = 0; i < m_ReversedAnimatedSpriteCont.childCount; i++)
				{
					tk2dAnimatedSprite sprite = m_ReversedAnimatedSpriteCont.GetChild(i).GetComponent<tk2dAnimatedSprite>();
					sprite.Resume();
				}
			}
			
			SoundHelper.PlayFXSound(m_Emitter, SoundType.FXSoundType.FX_IG_START_CONVEYORBELT );		
			break;
		// Off keeps whichever sprite set was showing but pauses every child, freezing the belt on
		// its current frame; Update moves nothing in this state, so carried objects stay where
		// they are.
		case ConveyorBeltState.Off:
			if( m_ReversedAnimatedSpriteCont != null )
			{
				for(int i = 0; i < m_ReversedAnimatedSpriteCont.childCount; i++)
				{
					tk2dAnimatedSprite sprite = m_ReversedAnimatedSpriteCont.GetChild(i).GetComponent<tk2dAnimatedSprite>();
					sprite.Pause();
				}
			}
			
			if( m_NormalAnimatedSpriteCont != null )
			{
				for(int i = 0; i < m_NormalAnimatedSpriteCont.childCount; i++)
				{
					tk2dAnimatedSprite sprite = m_NormalAnimatedSpriteCont.GetChild(i).GetComponent<tk2dAnimatedSprite>();
					sprite.Pause();
				}
			}
			
			SoundHelper.PlayFXSound(m_Emitter, SoundType.FXSoundType.FX_IG_STOP_CONVEYORBELT );	
			break;
		}
	}
		
	/////////////////////////////////////////////////////////////////////////
	private int MoveOnConveyorBelt(Vector3 pos, int step, out Vector3 movement)
	{
		movement = new Vector3();
		
		// Objects already on their final segment get zero movement and keep their step; Update
		// then drops them.
		if( m_State != ConveyorBeltState.Reversed && step == m_ConveyorPoints.Count - 2 )
			return step;
			
		if( m_State == ConveyorBeltState.Reversed && step == 1 )
			return step;
		
		Vector3 dir;
		if( m_State != ConveyorBeltState.Reversed )
			dir = m_ConveyorPoints[step + 1].m_Position - pos;
		else
			dir = m_ConveyorPoints[step - 1].m_Position - pos;
		
		dir.z = 0;
		// Travel per frame is m_Speed times smoothed delta time along the flattened direction. If
		// that would reach or pass the target point, the move is clipped to land on it and the
		// step advances. For example, speed 150 and delta 0.02 give 3 units; with 2 units left,
		// the object moves 2 and the step changes by one.
		movement = dir.normalized * m_Speed * m_TimeManager.GetSmoothDeltaTime();
		
		if( movement.sqrMagnitude >= dir.sqrMagnitude )
		{
			movement = dir;
			if( m_State != ConveyorBeltState.Reversed )
				return step + 1;
			else
				return step - 1;
		}
		
		return step;
	}
	
	private float GetHeight(GameObject obj)
	{
		ConveyorPoint prev = m_ConveyorPoints[m_ObjectsSteps[obj]];
		ConveyorPoint next;
		if( m_State != ConveyorBeltState.Reversed )
			next = m_ConveyorPoints[m_ObjectsSteps[obj] + 1];
		else
			next = m_ConveyorPoints[m_ObjectsSteps[obj] - 1];
		
		// Distances use x and y only. ratio is the share of the segment still to travel, 1 at prev
		// and 0 at next, so the height blends from prev to next. For example, heights 0 and 10 on
		// a segment of 100 with 25 left give ratio 0.25 and a height of 7.5.
		float total = ((Vector2) (next.m_Position - prev.m_Position)).magnitude;
		float part = ((Vector2) (next.m_Position - obj.transform.position)).magnitude;
		float ratio = part/total;
		return prev.m_Height * ratio + next.m_Height * (1-ratio);
	}

	private void OnStopConveyorBelt(NotificationCenter.Notification notif)
	{
		// An id of -1 matches every belt.
		int id = (int) notif.data["id"];
		if(id == m_ID || id == -1)
		{
			SetState(ConveyorBeltState.Off);
		}
	}
	
	private void OnRestartConveyorBelt(NotificationCenter.Notification notif)
	{
		int id = (int) notif.data["id"];
		if(id == m_ID || id == -1)
		{
			// Restart always sets Normal, so a reversed belt restarts running forward.
			SetState(ConveyorBeltState.Normal); 
		}
	}
		
	#region Save
    
    public void SaveInitialState()
    {
    	m_DynamicSave.AddStateObject( this );
    	
    	m_InitialState = new State();
    	m_InitialState.m_State = m_State;
    }
    
    public void SaveState( Vector3 playerPos, Vector3 cameraPos )
    {
    	if( m_PreviousState == null )
    		m_PreviousState = new State();
    		
    	m_PreviousState.m_State = m_State;
    }
    
    public void ResetToInitialState()
    {
		// Both resets empty the belt and forget the player, so objects being carried at that
		// moment are no longer moved.
		m_State = m_InitialState.m_State;
		SetState( m_State );
		
		m_Player = null;
		m_ObjectsSteps.Clear();
    }
    
    public void ResetToPreviousState()
    {		
		// Reads the snapshot from SaveState, which must have run before.
		m_State = m_PreviousState.m_State;
		SetState( m_State );
		
		m_Player = null;
		m_ObjectsSteps.Clear();
    }

    #endregion
}
