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
        public static object FilledRegionMyCreate(UIApplication uiapp, string typeName, string methodName, ElementType elementType, string side) =>
            Invoke(typeName, methodName, elementType, side);

        /// <summary>
        /// The same for a material: the filled region type of the material's pattern.
        /// </summary>
        public static object FilledRegionMyCreate(UIApplication uiapp, string typeName, string methodName, Material material) =>
            Invoke(typeName, methodName, material);

        /// <summary>
        /// The factory's overload whose first parameter takes the first argument and that takes
        /// the arguments and its "alert message" out flag; a side given as text is parsed into
        /// the factory's side type.
        /// </summary>
        private static object Invoke(string typeName, string methodName, params object[] given)
        {
            Type factory = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName, false)).First(t => t != null);
            MethodInfo method = factory.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .First(m => m.Name == methodName && m.GetParameters().Length == given.Length + 1
                            && m.GetParameters()[0].ParameterType.IsInstanceOfType(given[0]));
            var parameters = method.GetParameters();
            object[] arguments = new object[parameters.Length];
            for (int i = 0; i < given.Length; i++)
                arguments[i] = given[i] is string text && parameters[i].ParameterType.IsEnum ? Enum.Parse(parameters[i].ParameterType, text) : given[i];
            arguments[parameters.Length - 1] = false;
            return method.Invoke(null, arguments);
        }
    }
}
