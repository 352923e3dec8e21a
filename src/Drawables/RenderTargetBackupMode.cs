namespace SpeciesALRE.Drawables
{
    /// <summary>
    /// Specifies what state RenderTargetUsage should be switched to when the RenderTarget completes a backup/restore cycle.
    /// Manual specifies that this class will not alter the state of the RenderTargetUsage.
    /// </summary>
    public enum RenderTargetBackupMode { None, AutomaticOnDraw, AutomaticOnBlurPass, Manual }
}
