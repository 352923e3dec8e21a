using System.IO;
using System.Linq;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// A profile setting that is bound to a control, and can be pushed to, pulled from, saved and loaded.
    /// </summary>
    public interface IControlBoundSetting
    {
        /// <summary>
        /// Name is a profile option, so each setting maps to exactly one entry in the profile.
        /// </summary>
        ProfileOptionsEnum Name { get; set; }
        Control Control { get; set; }

        /// <summary>
        /// Push copies the stored value into the bound control, and Pull reads it back.
        /// </summary>
        void PushToControl();
        void PullFromControl();
        void Save(StreamWriter sw);
        void Load(StreamReader sr);
        void BindTo(Control control);
    }
}
