using UnityEngine;
using System.Collections;

/// <summary>
/// The secrets gallery opened from the pause menu: one safe in each of the first four levels of
/// every world, opened or not as the current profile holds them. Closing it tells the pause menu
/// with OnSecretsHided.
/// </summary>
[AddComponentMenu("Scripts/GUI/SecretsGUI")]
public class SecretsGUI : GalleryGUI
{
    public SecretsGUI() : base("Secret", Profile.SECRET_COUNT, "OnSecretsHided")
    {
    }

    protected override bool IsFound(int world, int level)
    {
        return StaticSave.GetCurrentProfile().IsBankOpened(world, level);
    }

    protected override int GetFoundCount()
    {
        return StaticSave.GetCurrentProfile().GetNbSecretFound();
    }
}
