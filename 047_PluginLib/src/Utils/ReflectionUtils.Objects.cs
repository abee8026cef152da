using System;

namespace PluginLib.Utils {
public static partial class ReflectionUtils {
    /// <summary>
    /// A new object of the type, made through its parameterless constructor.
    /// </summary>
    public static object _CreateNewObject(Type type) {
        return Activator.CreateInstance(type);
    }

    public static T _CreateNewObject<T>() {
        return (T)_CreateNewObject(typeof(T));
    }

    /// <summary>
    /// The type of a list's items: List&lt;int&gt; gives int.
    /// </summary>
    public static Type _GetListArgument(Type listType) {
        return listType.GetGenericArguments()[0];
    }
}
}
