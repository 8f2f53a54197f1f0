using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EXPRO.BZ
{
	/// An item of a base; its name is its text in the editor's tree
	public abstract class Item
	{
		public string Name { get; set; }

		public override string ToString()
		{
			return Name;
		}

		/// The item as one printed line
		public abstract string Line();
	}

	public class Variable : Item
	{
		public string Question { get; set; }
		/// Allowed answers, comma-separated; empty allows any
		public string Values { get; set; }
		public bool Goal { get; set; }
		/// Set by the solver
		[XmlIgnore]
		public string Value;

		public override string Line()
		{
			return Name + ": " + Question + " (" + Values + ")";
		}

		public class IncorrectVarException : Exception
		{
			public string NameVar;

			public IncorrectVarException(string message, string nameVar) : base(message)
			{
				NameVar = nameVar;
			}
		}
	}

	/// <summary>
	/// If: conditions "var=value" joined by "&amp;", empty is always true.
	/// Then: assignments "var=value" joined by "&amp;".
	/// </summary>
	public class Rule : Item
	{
		public string If { get; set; }
		public string Then { get; set; }

		public override string Line()
		{
			return Name + ": IF " + If + " THEN " + Then;
		}

		/// The parts of an If or Then as trimmed pairs of name and value
		public static List<string[]> Parts(string text)
		{
			List<string[]> res = new List<string[]>();
			foreach (string part in (text ?? "").Split('&'))
			{
				string[] p = part.Split(new char[] { '=' }, 2);
				if (p[0].Trim() != "") res.Add(new string[] { p[0].Trim(), p.Length > 1 ? p[1].Trim() : "" });
			}
			return res;
		}

		/// Names and values are compared ignoring case
		public static bool Same(string a, string b)
		{
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}

		public bool Assigns(string name)
		{
			return Parts(Then).Exists(p => Same(p[0], name));
		}
	}

	/// Tables, classes, functions and networks: a name and a text
	public class Part : Item
	{
		public string Text { get; set; }

		public override string Line()
		{
			return Name + ": " + Text;
		}
	}

	public class Table : Part { }

	public class Class : Part { }

	public class Function : Part { }

	public class Network : Part
	{
		/// 1 = direct network
		public int Type { get; set; }
	}
}
