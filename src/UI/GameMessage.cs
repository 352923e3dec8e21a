using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SpeciesALRE.UI
{
	/// <summary>
	/// All five values are fixed once built: the setters are private and only the constructor
	/// assigns them, so changing a message means creating a new one.
	/// </summary>
	public class GameMessage : Control
	{
		#region Attributes
		private string text;
		private Vector3 colour;
		private float birthTime; //in seconds, based on the game time
		private float messageHeight; //the absolute height from top of world to the top of the text
		private SpriteFont font;
		#endregion

		#region Properties
		public string Text
		{
			get { return this.text; }
			private set { this.text = value; }
		}
		public Vector3 Colour
		{
			get { return this.colour; }
			private set { this.colour = value; }
		}
		public float BirthTime
		{
			get { return this.birthTime; }
			private set { this.birthTime = value; }
		}
		public float MessageHeight
		{
			get { return this.messageHeight; }
			private set { this.messageHeight = value; }
		}
		public SpriteFont Font
		{
			get { return this.font; }
			private set { this.font = value; }
		}
		#endregion

		/// <summary>
		/// Creats a message which says the given text, in the specified colour.
		/// </summary>
		public GameMessage(string text, Vector3 colour, float birthTime, float messageHeight, SpriteFont font)
		{
			// No argument is checked, so a null text or font is stored as given.
			this.Text = text;
			this.Colour = colour;
			this.BirthTime = birthTime;
			this.MessageHeight = messageHeight;
			this.Font = font;
		}
	}
}
