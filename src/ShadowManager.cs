/*
 * At startup, creates one shadow per MovingObject in the scene except those whose names contain
 * the listed substrings, then disables itself so Update no longer runs.
 */
using UnityEngine;

public class ShadowManager : MonoBehaviour
{
    public GameObject m_ShadowPrefab;

    void Start()
    {
        MovingObject[] movingObjs = (MovingObject[])FindObjectsOfType(typeof(MovingObject));
        foreach(MovingObject movingObj in movingObjs)
        {
            if(!movingObj.name.Contains("Cursor") && !movingObj.name.Contains("Empty") 
			&& !movingObj.name.Contains("1_Load") && !movingObj.name.Contains("2_Load") && !movingObj.name.Contains("3_Load"))
            {
                GameObject newShadow = (GameObject)Instantiate(m_ShadowPrefab);
                Shadow shadow = newShadow.GetComponent<Shadow>();

                // Parenting comes first because SetMovingObject reads the Floor from
                // transform.parent.parent, which here is this manager's own parent.
                shadow.transform.parent = transform;

                shadow.SetMovingObject(movingObj);                
            }
        }
        enabled = false;
    }

    void Update()
    {

    }
}
