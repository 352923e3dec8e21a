using System;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// Yes/no option bound to a ComboBox whose options are "Yes" and "No". Saved as one line,
    /// "True" or "False".
    /// </summary>
    class ControlBoundBool : IControlBoundSetting
    {
        private ProfileOptionsEnum name;
        public ProfileOptionsEnum Name { get { return this.name; } set { this.name = value; } }

        private bool value = false;
        public bool Value { get { return this.value; } }

        /// <summary>
        /// The bound control is updated at once; without a control this only stores the value.
        /// </summary>
        public void SetValue( bool value )
        {
            this.value = value;
            this.PushToControl();
        }

        private Control control;
        public Control Control { get { return this.control; } set { this.control = value; } }

        public void BindTo( Control control )
        {
            this.control = control;
            this.PushToControl();
        }

        public void PushToControl()
        {
            if ( this.control == null )
                return;

            ComboBox comboBox = this.control as ComboBox;

            if ( comboBox != null )
            {
                comboBox.SelectedItem = ProfileOptions.YesNoFomBool( this.value );
            }
            else
                throw new NotImplementedException( "Control type " + this.control.GetType().Name + " does not accept Booleans" );
        }

        public void PullFromControl()
        {
            if ( this.control == null )
                return;

            ComboBox comboBox = this.control as ComboBox;

            if ( comboBox != null )
            {
                // Anything but "Yes" reads as false.
                if ( comboBox.SelectedItem != null )
                    this.value = ProfileOptions.BoolFromYesNo( comboBox.SelectedItem );
            }
            else
                throw new NotImplementedException( "Control type " + this.control.GetType().Name + " does not provide Booleans" );
        }

        public void Save( System.IO.StreamWriter sw )
        {
            sw.WriteLine( this.value.ToString() );
        }

        /// <summary>
        /// Reads one line; a line that is not "True" or "False" (in any case) throws, which makes
        /// the profile report this setting as the bad one.
        /// </summary>
        public void Load( System.IO.StreamReader sr )
        {
            this.value = bool.Parse( sr.ReadLine().Trim() );
        }
    }
}
