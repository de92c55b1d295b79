namespace GameEntities
{
	/// <summary>The game's input: switched off while a map's launch fades in and counts down.</summary>
	public static partial class Input
	{
		static bool enabled = true;

		public static bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}
	}
}
