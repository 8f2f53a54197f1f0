using System.Collections.Generic;
using System.IO;
using EXPRO.Config;

namespace EXPRO.GlobalStg
{
	/// <summary>
	/// A group of the storage: a folder under the storage's folder; its bases are name.knb in it.
	/// </summary>
	public class GroupInfo
	{
		public string Name;

		public static List<GroupInfo> Groups
		{
			get
			{
				List<GroupInfo> res = new List<GroupInfo>();
				foreach (string dir in Directory.GetDirectories(ExPROConfiguration.GetPathStorage()))
				{
					GroupInfo g = new GroupInfo();
					g.Name = Path.GetFileName(dir);
					res.Add(g);
				}
				return res;
			}
		}
	}

	/// A base saved into the storage
	public class ModuleInfo
	{
		public string PathToBase;
	}
}
