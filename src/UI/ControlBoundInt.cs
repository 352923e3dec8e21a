using System;
using System.Globalization;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// Whole-number option bound to a ValueSpinner, kept between the minimum and maximum given to
    /// the constructor. Saved as one line.
    /// </summary>
    class ControlBoundInt : IControlBoundSetting
    {
        private ProfileOptionsEnum name;
        public ProfileOptionsEnum Name { get { return this.name; } set { this.name = value; } }

        private int minValue;
        private int maxValue;

        private int value;
        public int Value { get { return this.value; } }

        /// <summary>
        /// The value starts at the minimum.
        /// </summary>
        public ControlBoundInt( int minValue, int maxValue )
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.value = minValue;
        }

        /// <summary>
        /// Kept within the bounds; the bound control is updated at once.
        /// </summary>
        public void SetValue( int value )
        {
            this.value = Math.Max( this.minValue, Math.Min( this.maxValue, value ) );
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

            ValueSpinner valueSpinner = this.control as ValueSpinner;

            if ( valueSpinner != null )
            {
                valueSpinner.Value = this.value;
            }
            else
                throw new NotImplementedException( "Control type " + this.control.GetType().Name + " does not accept Integers" );
        }

        public void PullFromControl()
        {
            if ( this.control == null )
                return;

            ValueSpinner valueSpinner = this.control as ValueSpinner;

            if ( valueSpinner != null )
            {
                // Rounded, then kept within the bounds; the float is clamped first so a huge value
                // cannot overflow the conversion.
                this.value = (int)Math.Round( Math.Max( (double)this.minValue, Math.Min( (double)this.maxValue, valueSpinner.Value ) ) );
            }
            else
                throw new NotImplementedException( "Control type " + this.control.GetType().Name + " does not provide Integers" );
        }

        public void Save( System.IO.StreamWriter sw )
        {
            sw.WriteLine( this.value.ToString( CultureInfo.InvariantCulture ) );
        }

        /// <summary>
        /// Reads one line; a line that is not a whole number throws, which makes the profile
        /// report this setting as the bad one. A number outside the bounds is brought within them.
        /// </summary>
        public void Load( System.IO.StreamReader sr )
        {
            int loaded = int.Parse( sr.ReadLine().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture );
            this.value = Math.Max( this.minValue, Math.Min( this.maxValue, loaded ) );
        }
    }
}
