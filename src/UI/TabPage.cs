namespace SpeciesALRE.UI
{
    /// <summary>
    /// One page of a TabControl: a group box with a title for its tab. Only the page whose
    /// isActive is set is drawn; the TabControl places it below the tabs and sizes it to the rest
    /// of the control.
    /// </summary>
    public class TabPage : GroupBox
    {
        public bool isActive = false;

        string text = "";
        /// <summary>
        /// The title on the page's tab.
        /// </summary>
        public string Text { get { return text; } set { text = value; } }

        /// <summary>
        /// A page draws no design of its own by default; the TabControl's design is behind it.
        /// </summary>
        public TabPage()
        {
            Style = GroupBoxStyle.None;
        }
    }
}
