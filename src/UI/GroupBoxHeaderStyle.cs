
namespace SpeciesALRE.UI
{
    /// <summary>
    /// Specifies what type of drawer will be used to display the header of this GroupBox.
    /// </summary>
    public enum GroupBoxHeaderStyle { Basic }
}
