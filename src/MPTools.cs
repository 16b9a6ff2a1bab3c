/*
 * Runs an action after a delay from static code, by starting the wait coroutine on one MPTools
 * GameObject created the first time Invoke needs it.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Mario Peaches Tools
/// </summary>
public class MPTools : MonoBehaviour
{
    static private void checkInstance()
    {
        // Unity's null check is also true once the object has been destroyed, so a new host is
        // made then.
        if (s_instance == null)
        {
            GameObject g = new GameObject();
            g.name = "MPTools";
            s_instance = g.AddComponent<MPTools>();
        }
    }

    static MPTools s_instance = null;

    /// <summary>
    /// Invoke
    /// </summary>
    /// <param name="method">Method.</param>
    /// <param name="delay">Delay.</param>
    static public void Invoke(System.Action method, float delay)
    {
        checkInstance();
        s_instance.StartCoroutine(s_instance.invokeCoroutine(method, delay));
    }
 
    IEnumerator invokeCoroutine(System.Action method, float delay)
    {
        yield return new WaitForSeconds(delay);
        method();
    }
    
}
