/*
 * Draws a ground shadow under one moving object while that item rests at ground height on the
 * shadow's own floor, and hides it otherwise or once a bound cyborg is killed. SetMovingObject
 * must be called before the first Update.
 */
using UnityEngine;

public class Shadow : MonoBehaviour
{
    private MovingObject m_MovingObject;
    private Item m_ObjectItem;
    private CyborgScientist m_Cyborg;
    private Floor m_Floor;
    private Vector3 m_Position;

    void Update()
    {
        if(m_Cyborg != null && m_Cyborg.IsKilled())
        {
            if(GetComponent<Renderer>().enabled)
            {
                GetComponent<Renderer>().enabled = false;
            }
        }
        else if(m_ObjectItem.m_GroundHeight == 0 && (m_MovingObject.m_CurrentFloor == m_Floor))
        {
            if(!GetComponent<Renderer>().enabled)
            {
                GetComponent<Renderer>().enabled = true;
            }

			m_Position = m_ObjectItem.transform.position;
            // Only x and y follow the item; z is pinned at a fixed depth.
            m_Position.z = -0.5f;

			transform.position = m_Position;
        }
        else
        {
            if(GetComponent<Renderer>().enabled)
            {
                GetComponent<Renderer>().enabled = false;
            }
        }
    }

    public void SetMovingObject(MovingObject movingObject)
    {
        m_MovingObject = movingObject;
        m_Cyborg = m_MovingObject.GetComponent<CyborgScientist>();
        m_ObjectItem = m_MovingObject.GetComponent<Item>();
        // The floor is taken from the grandparent, so the shadow must already be parented under a
        // child of a Floor object when this runs.
        m_Floor = transform.parent.parent.GetComponent<Floor>();
    }
}
