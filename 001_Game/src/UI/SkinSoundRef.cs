/*
 * A name and path pair for a skin sound. Clone builds a new instance through the copy constructor,
 * copying both strings.
 */
using System;

namespace UI
{
	public partial class SkinSoundRef : ICloneable
	{
		public string name;
		public string path;
		
		public SkinSoundRef(string name, string path)
		{
			this.name = name;
			this.path = path;
		}

		public SkinSoundRef(SkinSoundRef other)
		{
			name = other.name;
			path = other.path;
		}

		public SkinSoundRef Clone()
		{
			return new SkinSoundRef(this);
		}

        object ICloneable.Clone()
        {
			return Clone();
        }
    }
}
