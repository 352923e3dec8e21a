
/*
 * Four sound effects, two of them numbered interface click variants.
 */
namespace SpeciesALRE.UI
{
    public enum SFX { RadiationGun, UI_Beep, UI_Click1, UI_Click2 }
}
