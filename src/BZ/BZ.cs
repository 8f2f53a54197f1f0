using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace EXPRO.BZ
{
	/// <summary>
	/// A knowledge base: variables, rules, the other parts, and modules (sub-bases) with their own.
	/// </summary>
	public class BZ
	{
		private static XmlSerializer serializer = new XmlSerializer(typeof(BZ));

		/// The base that holds this module; null for a base of its own
		[XmlIgnore]
		public BZ Parent;

		public string Name { get; set; }
		public string Author { get; set; }
		public string Comment { get; set; }
		/// Group of the base in the storage
		public string Group { get; set; }
		/// Password of an encrypted base, kept so that Save encrypts it again
		[XmlIgnore, Browsable(false)]
		public string Password { get; set; }

		public List<Variable> Variables = new List<Variable>();
		public List<Rule> Rules = new List<Rule>();
		public List<Table> Tables = new List<Table>();
		public List<Class> Classes = new List<Class>();
		public List<Function> Functions = new List<Function>();
		public List<BZ> Modules = new List<BZ>();
		public List<Network> Networks = new List<Network>();

		public BZ()
		{
		}

		public BZ(BZ parent)
		{
			Parent = parent;
		}

		/// The lists of items with their headings, in the order they are shown and printed
		public (string, IEnumerable<Item>)[] Lists()
		{
			return new (string, IEnumerable<Item>)[] { ("Variables", Variables), ("Rules", Rules), ("Tables", Tables),
				("Classes", Classes), ("Functions", Functions), ("Networks", Networks) };
		}

		#region Files

		public byte[] ToBytes()
		{
			MemoryStream ms = new MemoryStream();
			serializer.Serialize(ms, this);
			return ms.ToArray();
		}

		public static BZ FromBytes(byte[] data)
		{
			return (BZ)serializer.Deserialize(new MemoryStream(data));
		}

		public static bool Load(string path, out BZ bz)
		{
			return Read(path, null, out bz);
		}

		/// Saves plain XML; the base is no longer an encrypted one
		public void Save(string path)
		{
			File.WriteAllBytes(path, ToBytes());
			Password = null;
		}

		/// AES with a key derived from the password and a random salt, which starts the file
		private static Aes Crypt(string password, byte[] salt)
		{
			Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(password, salt, 10000);
			Aes aes = Aes.Create();
			aes.Key = key.GetBytes(32);
			aes.IV = key.GetBytes(16);
			return aes;
		}

		public void CryptSave(string path, string password)
		{
			byte[] salt = new byte[16];
			new RNGCryptoServiceProvider().GetBytes(salt);
			using (FileStream fs = File.Create(path))
			{
				fs.Write(salt, 0, salt.Length);
				using (CryptoStream cs = new CryptoStream(fs, Crypt(password, salt).CreateEncryptor(), CryptoStreamMode.Write))
					serializer.Serialize(cs, this);
			}
			Password = password;
		}

		public static bool CryptLoad(string path, out BZ bz, string password)
		{
			return Read(path, password, out bz);
		}

		/// Plain when the password is null; a wrong password or a bad file gives false
		private static bool Read(string path, string password, out BZ bz)
		{
			try
			{
				using (Stream file = File.OpenRead(path))
				{
					Stream data = file;
					if (password != null)
					{
						byte[] salt = new byte[16];
						file.Read(salt, 0, salt.Length);
						data = new CryptoStream(file, Crypt(password, salt).CreateDecryptor(), CryptoStreamMode.Read);
					}
					bz = (BZ)serializer.Deserialize(data);
				}
				bz.Password = password;
				return true;
			}
			catch
			{
				bz = null;
				return false;
			}
		}

		/// <summary>
		/// Reads the old text format, one item a line ("VAR name;question;values",
		/// "RULE name;if;then", "GOAL name"; a line starting with ";" is a comment).
		/// False when the file declares no variable.
		/// </summary>
		public bool LoadFromOldKNB(string path)
		{
			Name = Path.GetFileNameWithoutExtension(path);
			List<string> goals = new List<string>();
			foreach (string line in File.ReadAllLines(path))
			{
				string s = line.Trim();
				int i = s.IndexOf(' ');
				if (s.StartsWith(";") || i < 0) continue;
				string[] f = s.Substring(i + 1).Split(';').Select(x => x.Trim()).ToArray();
				string second = f.Length > 1 ? f[1] : "", third = f.Length > 2 ? f[2] : "";
				switch (s.Substring(0, i).ToUpper())
				{
					case "VAR":
						if (f[0] == "") throw new Variable.IncorrectVarException("IncorrectVar", f[0]);
						Variables.Add(new Variable { Name = f[0], Question = second, Values = third });
						break;
					case "RULE":
						Rules.Add(new Rule { Name = f[0], If = second, Then = third });
						break;
					case "GOAL":
						goals.Add(f[0]);
						break;
				}
			}
			if (Variables.Count == 0) return false;
			foreach (Rule r in Rules)
				foreach (string[] p in Rule.Parts(r.If + "&" + r.Then)) Declared(p[0]);
			foreach (string g in goals) Declared(g).Goal = true;
			return true;
		}

		private Variable Declared(string name)
		{
			Variable v = FindVariable(name);
			if (v == null) throw new Variable.IncorrectVarException("IncorrectVar", name);
			return v;
		}

		#endregion

		#region Text and scheme

		/// The base as printable lines; modules follow, indented
		public List<string> InText(EXPRO.Language.Language lang)
		{
			List<string> res = new List<string>();
			InText(lang, res, "");
			return res;
		}

		private void InText(EXPRO.Language.Language lang, List<string> res, string indent)
		{
			res.Add(indent + lang.In("Base") + ": " + Name);
			res.Add(indent + lang.In("Author") + ": " + Author);
			res.Add(indent + lang.In("Comment") + ": " + Comment);
			foreach ((string head, IEnumerable<Item> items) in Lists())
			{
				if (!items.Any()) continue;
				res.Add(indent + lang.In(head));
				foreach (Item item in items) res.Add(indent + "  " + item.Line());
			}
			if (Modules.Count > 0) res.Add(indent + lang.In("Modules"));
			foreach (BZ m in Modules) m.InText(lang, res, indent + "    ");
		}

		/// Variables and rules of the base and of all its modules
		public List<Variable> AllVariables()
		{
			List<Variable> res = new List<Variable>(Variables);
			foreach (BZ m in Modules) res.AddRange(m.AllVariables());
			return res;
		}

		public List<Rule> AllRules()
		{
			List<Rule> res = new List<Rule>(Rules);
			foreach (BZ m in Modules) res.AddRange(m.AllRules());
			return res;
		}

		public Variable FindVariable(string name)
		{
			return AllVariables().Find(v => Rule.Same(v.Name, name));
		}

		/// <summary>
		/// The inference scheme: the goals, under each the rules that conclude it, under a rule
		/// the variables of its conditions, and so on.
		/// </summary>
		public TreeNode CreateScheme()
		{
			TreeNode root = new TreeNode(Name);
			List<Rule> rules = AllRules();
			foreach (Variable v in AllVariables())
				if (v.Goal) root.Nodes.Add(SchemeNode(v.Name, rules, new List<string>()));
			return root;
		}

		private TreeNode SchemeNode(string name, List<Rule> rules, List<string> path)
		{
			TreeNode node = new TreeNode(name);
			// A variable already on the path is not expanded again
			if (path.Exists(p => Rule.Same(p, name))) return node;
			path.Add(name);
			foreach (Rule r in rules)
				if (r.Assigns(name))
				{
					TreeNode rule = node.Nodes.Add(r.Name);
					foreach (string[] p in Rule.Parts(r.If)) rule.Nodes.Add(SchemeNode(p[0], rules, path));
				}
			path.RemoveAt(path.Count - 1);
			return node;
		}

		#endregion
	}
}
