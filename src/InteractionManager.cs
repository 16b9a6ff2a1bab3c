/*
 * Turns player input into interactions. It registers with InputScheduler at priority 2 and handles
 * input in ProcessInput, doing nothing during cutscenes or while the dialog screen is active. A
 * mouse click is raycast against the registered icon colliders, then against the interaction
 * colliders, which walk the player to the object. A "Validate" press instead uses the first active
 * icon collider. ProcessInput returns false when it handles input this way and true otherwise,
 * except for a Validate deactivation, which returns true.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Interaction/InteractionManager")]
public class InteractionManager : MonoBehaviour , IInputListener
{
    public InputScheduler m_InputScheduler = null;
    public GameManager m_GameManager = null;
    public MovingObject m_Player = null;
    public GUIManager mGUIManager;

    /// <summary>
    /// Filled only through AddIconCollider and AddInteractionCollider and never emptied here; list
    /// order decides which hit is handled first.
    /// </summary>
    private List<Collider> m_IconColliders = new List<Collider>();
    private List<Collider> m_InteractionColliders = new List<Collider>();

    // Use this for initialization
    void Start () 
    {
        if (m_InputScheduler == null)
        {
            m_InputScheduler = FindObjectOfType(typeof(InputScheduler)) as InputScheduler;
        }

        if (m_GameManager == null)
        {
            m_GameManager = FindObjectOfType(typeof(GameManager)) as GameManager;
        }
        if (m_Player == null)
        {
            m_Player = GameObject.Find("Perso").GetComponent<MovingObject>();
        }
        if (mGUIManager == null)
        {
            mGUIManager = GameObject.Find("GUI").GetComponent<GUIManager>();
        }

        Register();
	}
	
	// Update is called once per frame
	void Update () 
    {

	}

    #region Implementation of IInputListener

    public int GetPriority()
    {
        // Fixed priority value passed to the input scheduler's ordering.
        return 2;
    }

    public void Register()
    {
        m_InputScheduler.RegisterListener(this);
    }

    public bool ProcessInput()
    {
        // Returns without handling anything while a cutscene runs.
        if (m_GameManager.IsInCutscene())
        {
            return true;
        }

        // While the dialog screen shows, no input is consumed here.
        GUIScreen dialogScreen = mGUIManager.m_Screens[(int)GUIManager.GUIType.DialogGUI];
        if (dialogScreen.gameObject.activeSelf)
        {
            return true;
        }
        
        if (InputWrapper.Wrapper.GetMouseClic())
        {
            // Each collider is raycast separately, up to 1000 units from the main camera.
            Ray ray = Camera.main.ScreenPointToRay(InputWrapper.Wrapper.GetMousePosition());
            foreach (Collider c in m_IconColliders)
            {
                RaycastHit hit;
                if (c.Raycast(ray, out hit, 1000.0f))
                {
                    IconAction icon = c.GetComponent<IconAction>();
                    // The icon's layer decides between activate and deactivate; icons already
                    // clicked are skipped.
                    if (!icon.IsClicked() && c.gameObject.layer == LayerMask.NameToLayer("InteractionActivateIcon"))
                    {
                        // The icon's parent is the interaction. Without an InteractionBase, a
                        // MonologTrigger is tried instead.
                        InteractionBase interBase = icon.GetParent().GetComponent<InteractionBase>();
                        if (interBase != null)
                        {
                            NotificationCenter.DefaultCenter.PostNotification(this, "OnInteractionTriggered");

                            interBase.Activate(true, false);
                        }
                        else
                        {
                            MonologTrigger monologTrigger = icon.GetParent().GetComponent<MonologTrigger>();
                            if (monologTrigger)
                            {
                                NotificationCenter.DefaultCenter.PostNotification(this, "OnInteractionTriggered");

                                monologTrigger.DisplayDialog();
                            }
                        }
                        // Returns false even when the parent has neither component.
                        return false;
                    }
                    else if (!icon.IsClicked() && c.gameObject.layer == LayerMask.NameToLayer("InteractionDeActivateIcon"))
                    {
                        InteractionBase interBase = icon.GetParent().GetComponent<InteractionBase>();

                        interBase.DeActivate(true);

                        NotificationCenter.DefaultCenter.PostNotification(this, "OnInteractionTriggered");

                        return false;
                    }
                }
            }
            // Reached only when no icon handled the click.
            foreach (Collider c in m_InteractionColliders)
            {
                RaycastHit hit;
                if (c.Raycast(ray, out hit, 1000.0f))
                {
                    // Expects an InteractiveObject on the collider's parent.
                    InteractiveObject obj = c.transform.parent.GetComponent<InteractiveObject>();
                    if (MovePlayerToObject(obj))
                    {
                        return false;
                    }
                }
            }
        }
        else if (MPInputManager.IsStarting("Validate", 1))
        {
            // No raycast here: the first active icon collider in registration order is used.
            foreach (Collider c in m_IconColliders)
            {
                if(c.gameObject.activeInHierarchy)
                {
                    IconAction icon = c.GetComponent<IconAction>();
                    if (!icon.IsClicked() && c.gameObject.layer == LayerMask.NameToLayer("InteractionActivateIcon"))
                    {
                        InteractionBase interBase = icon.GetParent().GetComponent<InteractionBase>();
                        if (interBase != null)
                        {
                            NotificationCenter.DefaultCenter.PostNotification(this, "OnInteractionTriggered");

                            interBase.Activate(true, false);
                        }
                        else
                        {
                            MonologTrigger monologTrigger = icon.GetParent().GetComponent<MonologTrigger>();
                            if (monologTrigger)
                            {
                                monologTrigger.DisplayDialog();
                                NotificationCenter.DefaultCenter.PostNotification(this, "OnInteractionTriggered");
                            }
                        }
                        return false;
                    }
                    else if (!icon.IsClicked() && c.gameObject.layer == LayerMask.NameToLayer("InteractionDeActivateIcon"))
                    {
                        InteractionBase interBase = icon.GetParent().GetComponent<InteractionBase>();

                        interBase.DeActivate(true);

                        NotificationCenter.DefaultCenter.PostNotification(this, "OnInteractionTriggered");

                        // Returns true, unlike the mouse path's deactivation.
                        return true;
                    }
                }
            }
        }
        return true;
    }

    #endregion

    public void AddIconCollider(Collider col)
    {
        m_IconColliders.Add(col);
    }

    public void AddInteractionCollider(Collider col)
    {
        m_InteractionColliders.Add(col);
    }

    /// <summary>
    /// Walks the player to an activable object on the player's current floor, returning true only
    /// when a path was found and started.
    /// </summary>
    private bool MovePlayerToObject(InteractiveObject inter)
    {
        if(!inter.IsActivable())
        {
            return false;
        }

        if (inter.m_Floor != m_Player.m_CurrentFloor)
        {
            return false;
        }
        // The target is the object's position plus its interactive offset.
        Vector3 destination = inter.transform.position + inter.m_InteractivePosition;

        Grid grid = inter.m_Floor.GetComponentInChildren<Grid>();
        Vector2 freeCross;
        // Snaps the target to the nearest free grid cell before pathfinding from the player's
        // cell.
        if (grid.SelectNearestFreeCross(destination, out freeCross))
        {
            GridPath path = grid.ComputePathFinding(grid.WorldToGrid(m_Player.transform.position), freeCross);
	        if (path != null)
            {
                // Appends the exact target scaled by 1/32 after the free cell, so (320, 64)
                // becomes (10, 2). Optimize then runs on the full path.
                path.Add(destination / 32.0f);
                path.Optimize(grid);
                // Shows the cursor at the target with z set to 0.
                grid.ShowCursor(new Vector3(destination.x, destination.y, 0.0f));
                m_Player.Move(path);
                return true;
            }
        }
        return false;
    }
}
