/*
 * Wraps an object in a new instance of T by reflection, calling T's public single-parameter
 * constructor whose parameter type equals the object's runtime type exactly; a base class or
 * interface parameter does not match, and no match throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;

namespace PluginLib.FileHelpers
{
    public static class DecoratorUtils
    {
        public static T Decorate<T>(this object component)
        {
            if (component == null)
                throw new ArgumentNullException(nameof(component));

            Type type = component.GetType();
            List<ConstructorInfo> constructorInfos = typeof(T).GetConstructors().Where(b => b.GetParameters().Length == 1).ToList();
            ConstructorInfo constructorInfo = constructorInfos.FirstOrDefault(b => b.GetParameters().FirstOrDefault()?.ParameterType == type);

            if (constructorInfo == null)
                throw new Exception("No suitable constructor found for type " + typeof(T).Name + " with argument type " + type.Name);

            return (T)constructorInfo.Invoke(new object[] { component });
        }
    }
}
