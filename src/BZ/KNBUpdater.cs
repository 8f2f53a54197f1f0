using System;

namespace EXPRO.BZ
{
	/// <summary>
	/// Brings a base file up to the current format: a .knb in the old text format is saved back
	/// over itself as XML. Anything else is left untouched.
	/// </summary>
	public class KNBUpdater
	{
		public void Update(string path)
		{
			if (!path.EndsWith(".knb", StringComparison.OrdinalIgnoreCase)) return;
			BZ old = new BZ(null);
			try
			{
				if (old.LoadFromOldKNB(path)) old.Save(path);
			}
			catch (Variable.IncorrectVarException)
			{
			}
		}
	}
}
