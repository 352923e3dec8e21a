using System;
using System.Globalization;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// Decimal option bound to a ValueSpinner, kept between the minimum and maximum given to the
    /// constructor. Saved as one line with a "." decimal point whatever the system's culture.
    /// </summary>
    class ControlBoundFloat : IControlBoundSetting
    {
        private ProfileOptionsEnum name;
        public ProfileOptionsEnum Name { get { return this.name; } set { this.name = value; } }

        private float minValue;
        private float maxValue;

        private float value;
        public float Value { get { return this.value; } }

        /// <summary>
        /// The value starts at the minimum.
        /// </summary>
        public ControlBoundFloat( float minValue, float maxValue )
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.value = minValue;
        }

        /// <summary>
        /// Kept within the bounds; the bound control is updated at once.
        /// </summary>
        public void SetValue( float value )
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
                throw new NotImplementedException( "Control type " + this.control.GetType().Name + " does not accept Floats" );
        }

        public void PullFromControl()
        {
            if ( this.control == null )
                return;

            ValueSpinner valueSpinner = this.control as ValueSpinner;

            if ( valueSpinner != null )
            {
                this.value = Math.Max( this.minValue, Math.Min( this.maxValue, valueSpinner.Value ) );
            }
            else
                throw new NotImplementedException( "Control type " + this.control.GetType().Name + " does not provide Floats" );
        }

        public void Save( System.IO.StreamWriter sw )
        {
            // "R" writes the shortest text that reads back as the same float.
            sw.WriteLine( this.value.ToString( "R", CultureInfo.InvariantCulture ) );
        }

        /// <summary>
        /// Reads one line; a line that is not a number throws, which makes the profile report
        /// this setting as the bad one. A number outside the bounds is brought within them.
        /// </summary>
        public void Load( System.IO.StreamReader sr )
        {
            float loaded = float.Parse( sr.ReadLine().Trim(), NumberStyles.Float, CultureInfo.InvariantCulture );
            if ( float.IsNaN( loaded ) )
                throw new FormatException( "NaN is not a setting value" );
            this.value = Math.Max( this.minValue, Math.Min( this.maxValue, loaded ) );
        }
    }
}
