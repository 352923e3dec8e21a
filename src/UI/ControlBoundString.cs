/*
 * Keeps a string setting in sync with a UI control. SetValue and BindTo push the stored string
 * into a bound ComboBox, PullFromControl copies the ComboBox selection back, and Save and Load
 * write and read the value as a single text line.
 */
using System;

namespace SpeciesALRE.UI
{
    class ControlBoundString : IControlBoundSetting
    {
        private ProfileOptionsEnum name;
        public ProfileOptionsEnum Name { get { return this.name; } set { this.name = value; } }

        /// <summary>
        /// Starts empty so Save writes a blank line if nothing was ever set.
        /// </summary>
        private string value = "";
        public string Value { get { return this.value; } }

        public void SetValue( string value )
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
            // With no control bound, push and pull do nothing and the value is kept, so a later
            // BindTo still pushes it.
            if ( this.control == null )
                return;

            // Only a ComboBox is handled; any other control type throws.
            ComboBox comboBox = this.control as ComboBox;

            if ( comboBox != null )
            {
                comboBox.SelectedItem = this.value;
            }
            else
                throw new NotImplementedException( "Control type " + this.control.GetType().Name + " does not accept Integers" );
        }

        public void PullFromControl()
        {
            if ( this.control == null )
                return;

            ComboBox comboBox = this.control as ComboBox;

            if ( comboBox != null )
            {
                this.value = comboBox.SelectedItem;
            }
            else
                throw new NotImplementedException( "Control type " + this.control.GetType().Name + " does not provide Integers" );
        }

        public void Save( System.IO.StreamWriter sw )
        {
            sw.WriteLine( this.value );
        }

        public void Load( System.IO.StreamReader sr )
        {
            // Load does not push to the control, so call PushToControl afterwards to show it; at
            // end of stream ReadLine gives null.
            this.value = sr.ReadLine();
        }
    }
}
