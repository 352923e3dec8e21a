namespace SpeciesALRE.UI
{
    /// <summary>
    /// Specifies what type of texture will be used to render this GroupBox. The SpecialTemplates each have an enum
    /// associated with them, and to aid memory efficiency, only the GroupBoxStyles currently being used should be loaded.
    /// </summary>
    public enum GroupBoxStyle { None, Basic, Container, Hologram, Main_Menu }
}
