using System;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace prjUE
{
    /// <summary>
    /// Calls the filled-region tool's factories by name, as the wall layout does not name that
    /// tool's types itself.
    /// </summary>
    public static class FR
    {
        /// <summary>
        /// Calls the static method methodName of typeName (searched in the loaded assemblies) with
        /// the wall type and the side of the wall ("Interior" or "Exterior"), and returns what it
        /// makes: the filled region type of that side's layers.
        /// </summary>
        public static object FilledRegionMyCreate(UIApplication uiapp, string typeName, string methodName, ElementType elementType, string side)
        {
            Type factory = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName, false)).First(t => t != null);
            MethodInfo method = factory.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static);
            Type sideType = method.GetParameters()[1].ParameterType;
            object[] arguments = { elementType, Enum.Parse(sideType, side), false };
            return method.Invoke(null, arguments);
        }
    }
}
