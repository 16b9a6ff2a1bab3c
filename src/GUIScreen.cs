/*
 * Base for every GUI screen. Each instance registers itself with the shared GUIManager under
 * m_Type during Awake and then starts hidden. The manager drives it through Show, Hide, Reset and
 * Activate and forwards pointer hits by collider name to the OnInteractiveItem handlers. Those
 * handlers route presses to child GUIButtons and fire OnButton or OnInteractiveItem for subclasses
 * to override. m_IsActive gates picking, so a visible but inactive screen returns no raycast hit.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
[AddComponentMenu("Scripts/GUI/GUIScreen")]
public class GUIScreen : MonoBehaviour
{
    public GUIManager.GUIType m_Type;
    protected static GUIManager m_GuiManager;
    public TextManager m_TextManager;

    public bool m_IsActive;
    protected bool m_Fading;

    /// <summary>
    /// Colliders of the children active at Awake, tested in this order by Raycast.
    /// </summary>
    protected Collider[] m_Colliders;
    /// <summary>
    /// Child buttons keyed by GameObject name, the same name the manager passes on from a hit
    /// collider.
    /// </summary>
    protected Dictionary<string, GUIButton> m_Buttons = new Dictionary<string, GUIButton>();

    // Use this for initialization
    public virtual void Awake()
    {
        m_Colliders = GetComponentsInChildren<Collider>();

        GUIButton[] buttons = GetComponentsInChildren<GUIButton>();

        for(int i = 0; i < buttons.Length; ++i)
        {
            // Add throws on two buttons with the same name, which stops this Awake before the
            // screen registers.
            m_Buttons.Add(buttons[i].name, buttons[i]);
        }

        // Static, so the first screen's lookup is shared by every screen of every subclass.
        if(m_GuiManager == null)
        {
            m_GuiManager = (GUIManager)GameObject.FindObjectOfType(typeof(GUIManager));
        }

        if(m_TextManager == null)
        {
            m_TextManager = (TextManager)GameObject.FindObjectOfType(typeof(TextManager));
        }

        m_IsActive = false;
        // Registration comes before Reset, so the manager holds the screen even though it is
        // deactivated right after.
        m_GuiManager.RegisterScreen(this, m_Type);
        Reset();
    }

    // Update is called once per frame
    public virtual void Update()
    {

    }

    public virtual void Reset()
    {
        gameObject.SetActive(false);

        m_IsActive = false;
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);

        // Rewinding on every Show makes each opening start its child animations from the first
        // frame.
        RewindAllAnims();

        m_IsActive = true;
        m_Fading = false;
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);

        m_IsActive = false;
    }

    public virtual bool IsDetachable()
    {
        return false;
    }

    public virtual void OnAnimationEvent(string eventName)
    {

    }

    public virtual void OnInteractiveItem(string item)
    {

    }

    public virtual void OnButton(string item)
    {

    }

    public void OnInteractiveItemDown(string item)
    {               
        if(m_Buttons.ContainsKey(item))
        {
            m_Buttons[item].OnClicDown();  
        }
    }

    /// <summary>
    /// OnButton fires only for a button already pressed down, so a press begun elsewhere and
    /// released over a button does nothing. It runs before the release loop, while the button still
    /// reports pressed. Items that are not buttons fall through to OnInteractiveItem.
    /// </summary>
    public void OnInteractiveItemUp(string item)
    {        
        bool buttonClicked = false;               

        if(m_Buttons.ContainsKey(item))
        {
            if(m_Buttons[item].GetState() == GUIButton.ButtonState.BUTTON_CLIC_DOWN)
            {
                OnButton(item);                
            }

            buttonClicked = true;
        }

        foreach(string key in m_Buttons.Keys)
        {
            m_Buttons[key].OnClicUp();
        }

        if(buttonClicked)
        {
            return;
        }

        OnInteractiveItem(item);     
    }

    public virtual void OnInteractiveItemRollOver(string item)
    {
        if(m_Buttons.ContainsKey(item))
        {
            m_Buttons[item].OnRollOver();   
            return;
        }
    }

    public void OnEmptyMouseUp()
    {        
        foreach(string key in m_Buttons.Keys)
        {
            m_Buttons[key].OnClicUp();
        }            
    }

    public virtual bool OnInputKey()
    {
        return false;
    }

    /// <summary>
    /// Returns the first collider hit in m_Colliders order within 1000 units, not necessarily the
    /// nearest one.
    /// </summary>
    public virtual Collider Raycast(Ray ray)
    {
        if(!m_IsActive)
        {
            return null;
        }

        RaycastHit hit;

        foreach(Collider col in m_Colliders)
        {
            if(col.Raycast(ray, out hit, 1000.0f))
            {
                return hit.collider;
            }
        }

        return null;
    }

    /// <summary>
    /// Changes only picking and input state; visibility is left to Show and Hide.
    /// </summary>
    public virtual void Activate(bool active)
    {
        m_IsActive = active;
    }

    public bool IsActive()
    {
        return m_IsActive;
    }

    protected void SetAnimSpeed(Animation anim, float speed)
    {
        foreach(AnimationState state in anim)
        {
            state.speed = speed;
        }
    }

    protected void SetAnimTime(Animation anim, float time)
    {
        foreach(AnimationState state in anim)
        {
            state.time = time;
        }        
    }

    protected void RewindAnim(Animation anim)
    {
        foreach(AnimationState state in anim)
        {
            state.time = 0;
        }
    }

    protected void RewindAllAnims()
    {
        Animation[] anims = GetComponentsInChildren<Animation>();

        foreach(Animation anim in anims)
        {
            foreach(AnimationState state in anim)
            {
                state.time = 0;
            }

            // Sample applies the rewound time right away, so the first frame is posed before the
            // animation advances.
            anim.Sample();
        }
    }

    /// <summary>
    /// Selects the clip by name without playing it.
    /// </summary>
    protected Animation SetAnimation(GameObject cont, string clipName)
    {
        Animation anim = cont.GetComponent<Animation>();
        anim.clip = anim.GetClip(clipName);

        return anim;
    }

}
