/*
 * Holds the current platform in one static field, which is PC until SetPlatform changes it, and
 * derives a lowercase name and a touch flag from it.
 */
using UnityEngine;

public class Platform
{
    public enum PlatformTypes
    {
        PC,
        WIIU,
        FACEBOOK,
        KONG,
        SIMPLE,
    }

    private static PlatformTypes _Type = PlatformTypes.PC;

    public static PlatformTypes GetPlatform()
    {
        return _Type;
    }

    public static string GetPlatformAsString()
    {
        var platform = GetPlatform();
        // The default branch maps any value outside the enum, such as a cast integer, to "pc".
        switch (platform)
        {
            case PlatformTypes.PC:
                return "pc";
            case PlatformTypes.KONG:
                return "kong";
            case PlatformTypes.FACEBOOK:
                return "facebook";
            case PlatformTypes.WIIU:
                return "wiiu";
            case PlatformTypes.SIMPLE:
                return "simple";
            default:
                return "pc";
        }
    }

    public static void SetPlatform(PlatformTypes type)
    {
        _Type = type;
    }

    public static bool IsTouchDevice()
    {
        switch (GetPlatform())
        {
            // Only WIIU counts as a touch device; every other value falls through to false.
            case PlatformTypes.WIIU: return true;
        }
        return false;
    }
}
