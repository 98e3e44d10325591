namespace UI
{
	public partial class SkinSoundRef
	{
		/// <summary>
		/// A sound slot with a name and no sound file yet.
		/// </summary>
		public SkinSoundRef(string name) : this(name, null)
		{
		}
	}
}
