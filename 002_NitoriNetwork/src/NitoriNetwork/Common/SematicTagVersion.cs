/*
 * Models a version tag of the form v1.2.3-4-gabc-label+ and decides ordering, equality and
 * client/server compatibility between two tags. Parse fills the fields from a string, the
 * constructors build tags directly, and ToString writes them back in the same layout. Patch -1 and
 * Commit 0 mean those parts are absent, and every method reads them that way. Compare drives the
 * ordering operators and ApproxEquals, while == and != use the field-by-field ExactlyEquals.
 */
using System;
using System.CodeDom;
using System.Text;
using System.Text.RegularExpressions;

namespace NitoriNetwork.Common
{
    public class SematicTagVersion
{
	public int Major { get; set; }
	public int Minor { get; set; }
	public int Patch { get; set; }
	public int Commit { get; set; }
	public string Hash { get; set; }
	public string Label { get; set; }
	public bool Greater { get; set; }

	static public SematicTagVersion Parse(string tag)
	{
		// The pattern has no anchors, so it matches the first version-like text anywhere in the
		// tag. Example: "v1.2.3-4-gabc+" gives Major 1, Minor 2, Patch 3, Commit 4, Hash "abc",
		// Greater true; "1.2-beta" gives Patch -1, Commit 0, Label "beta".
		String regex = @"v?([0-9]+)\.([0-9]+)(\.([0-9]+))?(-([0-9]+))?(-g([0-9a-f]+))?(-([0-9a-zA-Z]+))?(\+)?";
		Match m = Regex.Match(tag, regex);
		if (!m.Success)
			return null;
		return new SematicTagVersion()
		{
			Major = int.Parse(m.Groups[1].Value),
			Minor = int.Parse(m.Groups[2].Value),
			Patch = m.Groups[4].Success ? int.Parse(m.Groups[4].Value) : -1,
			Commit = m.Groups[6].Success ? int.Parse(m.Groups[6].Value) : 0,
			Hash = m.Groups[8].Success ? m.Groups[8].Value : null,
			Label = m.Groups[10].Success ? m.Groups[10].Value : null,
			Greater = m.Groups[11].Success
		};
	}

	public SematicTagVersion()	{ }

	public SematicTagVersion(int major, int minor, bool greater = false)
	{
		this.Major = major;
		this.Minor = minor;
		this.Patch = -1;
		this.Greater = greater;
	}

	public SematicTagVersion(int major, int minor, int patch, bool greater = false) : this(major, minor, greater)
	{
		this.Patch = patch;
	}

	/// <summary>
	/// 判断是否兼容指定版本。
	/// </summary>
	/// <param name="ver">本程序为客户端，参数为当前服务端版本。</param>
	public bool IsCompatible(SematicTagVersion ver)
	{
		// Without a patch, only Minor is checked, and Greater lets a newer server minor pass. With
		// a patch, Minor must match and the same rule moves to Patch, or, when this tag has a
		// commit count, to Patch and Commit together. Example: this v1.2+ against server v1.3.0
		// gives true, while v1.2 against v1.3.0 gives false.
		if ((object)ver == null)
			return false;
		if (this.Major != ver.Major)
			return false;
		if (this.Patch == -1)
		{
			return this.Minor == ver.Minor || (this.Greater && ver.Minor > this.Minor);
		}
		else
		{
			if (this.Minor != ver.Minor)
				return false;
			if (this.Commit == 0)
			{
				return this.Patch == ver.Patch || (this.Greater && ver.Patch > this.Patch);
			}
			else
			{
				if (this.Patch > ver.Patch)  // 若当前补丁版本已经大于服务器版本，则一定不兼容。
					return false;
				return this.Commit == ver.Commit || (this.Greater && (ver.Patch > this.Patch || ver.Commit > this.Commit));
			}
		}
	}

	/// <summary>
	/// Compares every parsed field except Greater, so v1.2 and v1.2+ count as equal here and under
	/// ==.
	/// </summary>
	public bool ExactlyEquals(object obj)
	{
		if (obj == null) return false;
		SematicTagVersion another = obj as SematicTagVersion;
		if ((object)another == null) return false;
		if (another.Major != this.Major) return false;
		if (another.Minor != this.Minor) return false;
		if (another.Patch != this.Patch) return false;
		if (another.Commit != this.Commit) return false;
		if (another.Hash != this.Hash) return false;
		if (another.Label != this.Label) return false;
		return true;
	}

	/// <summary>
	/// Returns only -1, 0 or 1, which the ordering operators rely on. Null sorts below any tag, and
	/// a matching non-null Hash makes two tags equal whatever their numbers. Otherwise Major,
	/// Minor, Patch and Commit decide in that order, and Label and Greater are not compared.
	/// Example: v1.2 (Patch -1) sorts below v1.2.0.
	/// </summary>
	static public int Compare(SematicTagVersion A, SematicTagVersion B)
	{
		if ((object)A == null && (object)B == null)
			return 0;
		if ((object)A == null)
			return -1;
		if ((object)B == null)
			return 1;
		if (A.Hash != null && A.Hash == B.Hash)
			return 0;
		if (A.Major != B.Major)
		{
			if (A.Major <= B.Major)
				return -1;
			else
				return 1;
		}
		
		if (A.Minor != B.Minor)
		{
			if (A.Minor <= B.Minor)
				return -1;
			else
				return 1;
		}
		
		if (A.Patch != B.Patch)
		{
			if (A.Patch <= B.Patch)
				return -1;
			else
				return 1;
		}
		
		if (A.Commit != B.Commit)
		{
			if (A.Commit <= B.Commit)
				return -1;
			else
				return 1;
		}
		
		return 0;
	}

	public bool ApproxEquals(SematicTagVersion ver)
	{
		return Compare(this, ver) == 0;
	}

	static public bool operator ==(SematicTagVersion A, SematicTagVersion B)
	{
		if ((object)A == null)
		{
			if ((object)B != null)
				return false;
			return true;
		}
		return A.ExactlyEquals(B);
	}

	static public bool operator !=(SematicTagVersion A, SematicTagVersion B)
	{
		if ((object)A == null)
		{
			if ((object)B != null)
				return true;
			return false;
		}
		return !A.ExactlyEquals(B);
	}

	static public bool operator >(SematicTagVersion A, SematicTagVersion B)
	{
		return Compare(A, B) == 1;
	}

	static public bool operator <(SematicTagVersion A, SematicTagVersion B)
	{
		return Compare(A, B) == -1;
	}

	static public bool operator >=(SematicTagVersion A, SematicTagVersion B)
	{
		return Compare(A, B) != -1;
	}

	static public bool operator <=(SematicTagVersion A, SematicTagVersion B)
	{
		return Compare(A, B) != 1;
	}

	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append($"v{Major}.{Minor}");
		if (Patch != -1)
		{
			sb.Append("." + Patch.ToString());
		}
		if (Commit != 0)
		{
			sb.Append("-" + Commit.ToString());
		}
		if (Hash != null)
		{
			sb.Append("-g" + Hash);
		}
		if (Label != null)
		{
			sb.AppendFormat("-" + Label);
		}
		if (Greater)
		{
			sb.Append("+");
		}
		return sb.ToString();
	}
}
}
