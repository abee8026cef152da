/*
 * Wraps an object in a new T by reflection. It calls T's first one-parameter public constructor
 * whose parameter type accepts the object's runtime type.
 */
using System.Linq;
using System.Reflection;

using PluginLib.Utils;

namespace PluginLib.FileHelpers
{
	public static class DecoratorUtils
	{
		public static T Decorate<T>(this object component)
		{
			if (component == null)
				throw new System.ArgumentNullException("null is not allowed, pls check the code ! \n" + nameof(component));

			var compType = component.GetType();

			// A null input and a T with no such constructor both throw before anything is created.
			var ctors = typeof(T).GetConstructors().Where(a => a.GetParameters().Length == 1).ToList();
			var applicableCtor = ctors.FirstOrDefault(a => a.GetParameters()[0].ParameterType.IsAssignableFrom(compType));
			if (applicableCtor == null)
				throw new System.Exception(@"Need a constructor for type """ + typeof(T).Name + @""" which will accept type: """ + compType.Name);

			var tt = (T)applicableCtor.Invoke([component]);

			return tt;
		}
	}
}
