/*
 * Two data holders: a named railing with a list of type entries, each entry carrying a type name
 * and an isVirgin flag that starts true.
 */
using System.Collections.Generic;
using System.Windows;
using System.Xaml;

using Autodesk.Revit.DB;

using Microsoft.Win32;

namespace prjUE
{
    public class clRailingV
    {
        public string Name;
        public List<clTVirg> TypeVirg;

        public clRailingV()
        {
            TypeVirg = new List<clTVirg>();
        }
    }

    public class clTVirg
    {
        public string TypeName;
        public bool isVirgin;

        public clTVirg()
        {
            isVirgin = true;
        }
    }



  
}
