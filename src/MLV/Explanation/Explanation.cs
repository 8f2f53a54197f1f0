using System.Collections.Generic;
using EXPRO.BZ;

namespace EXPRO.MLV.Explanation
{
	/// How a consultation went: its steps in order, and the variables that got a value
	public class Explanation
	{
		public List<string> Lines = new List<string>();
		public List<Variable> Variables = new List<Variable>();
	}
}
