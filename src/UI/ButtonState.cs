namespace SpeciesALRE.UI
{    // To track the button state
    /// <summary>
    /// The UI's own button state type, distinct from the XNA input ButtonState of the same name.
    /// </summary>
    public enum ButtonState
    {
        Up,     // When the mouse is not on the button
        Hover,  // When the mouse hovers on top on the button
        Down    // When clicking on the button
    }
}
