using UnityEngine;

/** 
 * Unified screen information.
 * Combine all plateform safe zone stuffs.
 */
public class MPScreen : MonoBehaviour
{
    /// <summary>
    /// Safe-zone fraction of the screen, 0.95 meaning 95%.
    /// </summary>
    public static float safeZone=0.95f;

    /** 
     * Width of the screen/window
     */
    public static int width
    {
        get
        {
            return Screen.width;
        }
    }

    /** 
     * Height of the screen/window
     */
    public static int height
    {
        get
        {
            return Screen.height;
        }
    }
}
