using UnityEngine;
using System.Collections;

/// <summary>
/// The toys gallery opened from the pause menu: one toy in each of the first four levels of every
/// world, as the current profile holds them. Closing it tells the pause menu with OnToysHided.
/// </summary>
[AddComponentMenu("Scripts/GUI/ToyGUI")]
public class ToyGUI : GalleryGUI
{
    public ToyGUI() : base("Toy", Profile.TOY_COUNT, "OnToysHided")
    {
    }

    protected override bool IsFound(int world, int level)
    {
        return StaticSave.GetCurrentProfile().IsToyFound(world, level);
    }

    protected override int GetFoundCount()
    {
        return StaticSave.GetCurrentProfile().GetNbToysFound();
    }
}
