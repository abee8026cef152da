using System;
using Autodesk.Revit.UI;

namespace CheckMulti
{
    // The maker's licence check: no licence is held here, so it always refuses.
    public class clCheck
    {
        public clCheck(UIApplication application, string assemblyPath)
        {
            throw new UnauthorizedAccessException("The licence check refused: no valid licence.");
        }
    }
}
