/*
 * Shows one trophy popup per achievement unlock event, one at a time. Each unlock activates the
 * root and starts a coroutine that polls once a second until no popup is showing. It then loads
 * the texture under trophy/ named by the ID, when image and text are set, holds it three seconds
 * and frees the slot.
 */
using UnityEngine;
using System.Collections;

public class AchievementPopup : MonoBehaviour
{

    public GameObject popupRoot;
    public Transform image;
    public Transform text;

    private string currentPopupId;

    /// <summary>
    /// Counts started coroutines, waiting ones included; the root is hidden only when this falls
    /// back to 0.
    /// </summary>
    int popupWaiting = 0;

    void Awake()
    {
        MPAchievementManager.achievementUnlockedEvent += this.TryPrintTrophy;
    }

    void OnDestroy()
    {
        MPAchievementManager.achievementUnlockedEvent -= this.TryPrintTrophy;
    }

    public void TryPrintTrophy(string val)
    {
        popupRoot.SetActive(true);
        StartCoroutine(PrintTrophy(val));
    }

    IEnumerator PrintTrophy(string id)
    {
        ++popupWaiting;
        float length = 3.0f;
        Debug.Log("Achievement : " + id + " Completed !");

        while (currentPopupId != null)
        {
            yield return new WaitForSeconds(1);
        }

        Debug.Log("Print Achievement " + id);
        currentPopupId = id;

        if (text != null && image != null)
        {
            image.GetComponent<Renderer>().sharedMaterial.mainTexture = (Texture)Resources.Load("trophy/" + currentPopupId);
        }

        yield return new WaitForSeconds(length);

        Debug.Log("Closing popup trophy id=" + currentPopupId);
        --popupWaiting;
        currentPopupId = null; ;
        if (popupWaiting == 0)
        {
            popupRoot.SetActive(false);
        }
    }


    


}
