using System;
using Autodesk.Revit.UI;

namespace CheckMulti
{
	// The maker's licence check: no licence server or key is here, so every check refuses and the caller goes no further.
	public class clCheck
	{
		public clCheck(string product)
		{
			throw new UnauthorizedAccessException("No valid licence for " + product + ".");
		}

		public clCheck(UIApplication application, string assemblyPath) : this(assemblyPath)
		{
		}
	}
}
