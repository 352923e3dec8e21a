using System.Collections.Generic;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// A control that holds others. Children added with AddControl are placed relative to it and
    /// drawn in the order they were added.
    /// </summary>
    public class Container : Control
    {
        List<Control> controls = new List<Control>();
        public List<Control> Controls { get { return controls; } }

        public void AddControl(Control control)
        {
            control.Parent = this;
            controls.Add(control);
        }

        public override void Draw()
        {
            if (Visible)
                DrawControls();

            base.Draw();
        }

        /// <summary>
        /// Indexed, so a child that changes the list while drawing does not break the loop.
        /// </summary>
        protected void DrawControls()
        {
            for (int i = 0; i < controls.Count; i++)
                DrawChild(controls[i]);
        }

        /// <summary>
        /// Draws one child. A ZoomPannableControl (such as SatMap) draws its own content before it
        /// calls its base Draw, so its background and grid are drawn here first, underneath it.
        /// </summary>
        internal static void DrawChild(Control control)
        {
            ZoomPannableControl zoomPannable = control as ZoomPannableControl;
            if (zoomPannable != null && zoomPannable.Visible)
                zoomPannable.DrawUnderlay();

            control.Draw();
        }
    }
}
