/*
 * Sends a user status event through GameEventsService using a single sender component, created
 * lazily on a GameObject that survives scene loads. The event is sent only when MPGameSession
 * reports a signed-in user; otherwise a warning is logged and false is returned.
 */
using UnityEngine;
using System.Collections;

public class MPUserStatusSender : MonoBehaviour
{
    static MPUserStatusSender _instance = null;

    public static bool SendPlayerStatus(string status)
    {
        if (_instance == null) {
            Debug.Log("Creating new instance");

            GameObject senderObject = new GameObject();
            DontDestroyOnLoad(senderObject);

            senderObject.name = "MPUserStatusSender";

            _instance = senderObject.AddComponent<MPUserStatusSender>();
            _instance._init();
        }

        // The sender instance is created before this check, so it exists even when the send is
        // refused, and later calls reuse it.
        if (MPGameSession.Instance.IsUserSignedIn()){
            _instance._sendStatus(status);
            return true;
        }else{
            Debug.LogWarning("  [MPUserStatusSender] Sending user status (" + status + ") failed : Connect first...");
            return false;
        }
    }

    private void _init()
    {
    }

    private void _sendStatus(string status)
    {
        Hashtable fields = new Hashtable();
        fields.Add("UserId", MPGameSession.Instance.UserId);
        fields.Add("Status", status);
        GameEventsService.Send("UserStatus", fields);
    }
}
