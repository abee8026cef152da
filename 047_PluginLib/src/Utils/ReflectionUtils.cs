/*
 * Deep-copies public properties between objects by reflection and also offers helpers that probe
 * types, read properties, build objects and lists, and sort list properties. CopyPropsTo walks the
 * donor's properties: simple values and objects without a parameterless constructor are assigned
 * as they are, collections go through CloneCollection, and other objects are built new and filled
 * by recursion. CloneCollection, CopyCollection and CloneByAdd call one another for nested
 * collections, and each element is copied with the same rules. The only shared state is the
 * read-only SimpleTypes list. ResultExtensions turns plain values and exceptions into Result
 * objects and logs failures.
 */
using CSharpFunctionalExtensions;
using PluginLib.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace PluginLib.Utils {
public static partial class ReflectionUtils {
    /// <summary>
    /// Property types that _OrderListProps skips without reading. It is narrower than
    /// _IsSimpleType, so a byte or short property is still read and passed to the recursion.
    /// </summary>
    static readonly List<Type> SimpleTypes = new List<Type>() { typeof(string), typeof(int), typeof(bool), typeof(double), typeof(long), typeof(decimal), typeof(float), typeof(char), typeof(ulong) };

    /// <summary>
    /// Copies each property that has the same name on both objects, cloning nested collections and
    /// objects so that the two graphs share as little as possible. A null donor is a no-op. A
    /// failing property is logged and skipped, while a failure outside the loop is wrapped and
    /// rethrown.
    /// </summary>
    public static void CopyPropsTo(object donor, object pacient) {
        if(donor == null) {
            return;
        }

        try {
            var sourceProperties = donor.GetType().GetProperties();
            // If the target type exposes two public properties with the same name, ToDictionary
            // throws and the outer catch rethrows the error.
            var targetProperties = pacient.GetType().GetProperties().ToDictionary(p => p.Name);

            foreach(var sourceProp in sourceProperties) {
                if(targetProperties.ContainsKey(sourceProp.Name)) {
                    var targetProp = targetProperties[sourceProp.Name];

                    // GetSetMethod returns only a public setter, so a source property that is
                    // get-only or has a private setter is never copied, even when the target can
                    // be written.
                    if(targetProp?.CanWrite == true && sourceProp.GetSetMethod() != null) {
                        try {
                            object value = sourceProp.GetValue(donor);
                            // A null value counts as simple and is assigned as null. Arrays have
                            // no parameterless constructor, so they are assigned by reference and
                            // end up shared.
                            if(value._IsSimpleType() || !HasDefaultConstructor(value.GetType())) {
                                targetProp.SetValue(pacient, value);
                            } else {
                                if(value is IEnumerable possEnum) {
                                    object ss = CloneCollection(possEnum);
                                    targetProp?.SetValue(pacient, ss);
                                    continue;
                                } else {
                                    object compl = _ConstructElement(value.GetType());
                                    CopyPropsTo(value, compl);
                                    targetProp?.SetValue(pacient, compl);
                                }
                            }
                        } catch(Exception ex) {
                            // The warning is logged and the loop goes on to the next property.
                            Log.LogWarning(ex, "Свойство " + sourceProp.Name + " не удалось скопировать из " + donor.GetType().Name + " в " + pacient.GetType().Name);
                        }
                    }
                }
            }
        } catch(Exception ex) {
            throw Log._GetException(ex, $"При копировании данных {pacient.GetType().Name} у {donor.GetType().Name}");
        }
    }

    /// <summary>
    /// The clone keeps the runtime type of the source. A dictionary is filled through IDictionary,
    /// a list is filled through IList, and other collections are filled through their Add method.
    /// </summary>
    static object CloneCollection(IEnumerable source) {
        object Dict;
        if(source is IDictionary) {
            Dict = CreateDictionary(source.GetType());
            CopyCollection(source, Dict as IDictionary);
        } else {
            // CreateList builds an instance of the source type and returns null when it is not an
            // IList. For a HashSet<int>, that instance is dropped and CloneByAdd builds another.
            Dict = CreateList(source.GetType());
            if(Dict != null) {
                CopyCollection(source, Dict as IList);
            } else {
                Dict = CloneByAdd(source);
            }
        }
        return Dict;
    }

    /// <summary>
    /// Clones a collection that is neither an IList nor an IDictionary through its Add method. If
    /// the first Add found does not take exactly one parameter, the source itself is returned and
    /// the result is shared.
    /// </summary>
    static object CloneByAdd(IEnumerable source) {
        object target = _ConstructElement(source.GetType());
        MethodInfo add = FindMethod(target, "Add");
        if(add == null || add.GetParameters().Length != 1) {
            return source;
        }
        var items = new List<object>();
        // The items are first copied through CopyCollection into a temporary list, so each element
        // is cloned before it is added.
        CopyCollection(source, items);
        foreach(var item in items) {
            add.Invoke(target, new[] { item });
        }
        return target;
    }

    public static bool _HaveInterface(this object e, Type interfac) {
        Type t = null;
        if(e is Type ty) {
            t = ty;
        } else {
            t = e.GetType();
        }
        // The interface is matched by its simple name, such as "IList`1" for IList<>, so the
        // namespace is not compared. A Type argument is examined as the type itself, not as a Type
        // object.
        Type w = t.GetInterface(interfac.Name);
        return w != null;
    }

    public static Type _GetListType(this IEnumerable en) {
        // A non-generic type has no generic arguments, so indexing [0] throws.
        Type ty = en.GetType().GetGenericArguments()[0];
        return ty;
    }

    public static bool _IsList(this object e) {
        return e._HaveInterface(typeof(IList));
    }

    public static bool _IsEnumerable(this object e) {
        return e._HaveInterface(typeof(IEnumerable));
    }


    public static bool _IsDictionary(this object e) {
        return e._HaveInterface(typeof(IDictionary));
    }

    public static IList _CreateNewList(Type mapEl) {
        Type listType = typeof(List<>); Type constructedListType = listType.MakeGenericType(mapEl);
        var newList = _CreateNewObject(constructedListType) as IList;
        return newList;
    }

    public static object _CreateNewList2(Type mapEl) {
        Type listType = typeof(List<>); Type constructedListType = listType.MakeGenericType(mapEl);
        var newList = _CreateNewObject(constructedListType) as IList;
        return newList;
    }

    public static bool _IsSimpleType(this object o) {
        // This starting value is always overwritten before the switch runs.
        var typeCode = Type.GetTypeCode(typeof(int));
        Type ty = null;
        if(o is Type to) { typeCode = Type.GetTypeCode(to); ty = to; } else {
            ty = o?.GetType();
            if(ty == null) {
                // A null reference is treated as simple, which lets the copy helpers assign null
                // without cloning it.
                return true;
            }
            typeCode = Type.GetTypeCode(ty);
        }
        switch(typeCode) {
            case TypeCode.Boolean:
            case TypeCode.Char:
            case TypeCode.SByte:
            case TypeCode.Byte:
            case TypeCode.Int16:
            case TypeCode.UInt16:
            case TypeCode.Int32:
            case TypeCode.UInt32:
            case TypeCode.Int64:
            case TypeCode.UInt64:
            case TypeCode.Single:
            case TypeCode.Double:
            case TypeCode.Decimal:
            case TypeCode.DateTime:
            case TypeCode.String: return true;
        }
        if(ty.IsEnum)
            return true;
        // This matches typeof(object) and any type whose name is "Object".
        if(ty.Name.Equals("Object"))
            return true;

        return false;
    }

    public static void _AppendToList(object newList, object value) {
        // Items are appended only when the target implements IList<> and the value is a
        // non-generic IList. Any other value is silently ignored.
        if(newList._HaveInterface(typeof(IList<>))) {
            if(value is IList col) {
                MethodInfo meth = FindMethod(newList, "Add");
                foreach(var val in col) {
                    meth.Invoke(newList, new[] { val });
                }
            }
        }
    }

    public static void _CallVoidMethod(object propVal, string getDbIdName) {
        // GetMethod looks up a public method by name and is invoked with no arguments, and its
        // return value is discarded. Nothing happens when no such method exists.
        var met = propVal.GetType().GetMethod(getDbIdName);
        if(met != null) {
            met.Invoke(propVal, null);
        }
    }

    public static PropertyInfo GetProperty(Type type, string creatorTypeNameName) {
        var props = type.GetProperties();
        var match = props.FirstOrDefault(p => p.Name.Equals(creatorTypeNameName));
        return match;
    }

    /// <summary>
    /// Вызывает конструктор класса с учетом жесткого указания типов аргументов
    /// </summary>
    public static object _ConstructElement(Type type, params object[] arguments) {
        // With no arguments, the type needs a public parameterless constructor, or Activator
        // throws.
        if(arguments == null || arguments.Length < 1) {
            return Activator.CreateInstance(type);
        }

        ConstructorInfo[] constructors = type.GetConstructors();

        // Argument types come from runtime types, so every argument must be non-null. The first
        // public constructor that ParametersMatch accepts is invoked, and null is returned when
        // none fits.
        var typlist = arguments.Select((arg) => arg.GetType()).ToList();
        foreach(var constructor in constructors) {
            List<Type> parameters = constructor.GetParameters().Select((param) => param.ParameterType).ToList();
            if(ParametersMatch(parameters, typlist)) {
                return constructor.Invoke(arguments);
            }
        }
        return null;
    }

    /// <summary>
    /// Возвращает значение свойства класса с указанным именем
    /// </summary>
    public static object _GetPropertyValue(this object o, string propName) {
        // This resolves to the object extension GetProperty below, not to the Type overload.
        PropertyInfo property = o.GetProperty(propName);
        if(property != null) {
            return property.GetValue(o);
        }
        return null;
    }

    public static PropertyInfo GetProperty(this object o, string propName) {
        Type type = o.GetType();
        var propInfo = type.GetProperties().FirstOrDefault(pr => pr.Name.Equals(propName));
        return propInfo;
    }

    /// <summary>
    /// Возвращает значение свойства класса с указанным именем
    /// </summary>
    public static object _GetPropertyValue(this object o, string propName, out Type propType) {
        Type type = o.GetType();
        var propInfo = type.GetProperties().FirstOrDefault(pr => pr.Name.Equals(propName));
        // propType is null when no property has that name.
        propType = propInfo?.PropertyType;
        if(propInfo != null) {
            return propInfo.GetValue(o);
        }
        return null;
    }


    public static void _OrderListProps(object obj, string orderPropName) {
        Type objType = obj.GetType();

        var properties = objType.GetProperties();
        foreach(PropertyInfo info in properties) {
            Type type = info.PropertyType;
            // The declared property type is tested here, not the runtime type of the value.
            if(SimpleTypes.Contains(type) || type == typeof(DateTime)) {
                continue;
            }
            try {
                if(type._IsList()) {
                    object valobj = info.GetValue(obj);
                    if(valobj != null) {
                        IList list = valobj as IList;
                        // Arrays report IsFixedSize, so their elements are neither sorted nor
                        // visited.
                        if(!list.IsFixedSize) {
                            Type listType = _GetListArgument(list.GetType());
                            if(!listType._IsList()) {
                                // The sort key is the element's orderPropName value cast with 'as
                                // string', so a missing or non-string property gives null. Each
                                // element is then ordered by recursion.
                                list._Sort(l => l._GetPropertyValue(orderPropName) as string);
                                foreach(var lisEl in list) {
                                    _OrderListProps(lisEl, orderPropName);
                                }
                            }
                        }
                    }
                } else {
                    object valobj = info.GetValue(obj);
                    if(valobj != null) {
                        _OrderListProps(valobj, orderPropName);
                    }
                }
            } catch(System.Exception ex) {
                Log.LogError(ex, "error on " + info.Name);
            }
        }
    }

    /// <summary>
    /// Fills a target IList from any enumerable, or a target IDictionary from a source dictionary
    /// by reusing each key and cloning each value. Any other pairing leaves the target unchanged.
    /// </summary>
    static void CopyCollection(IEnumerable source, ICollection target) {
        if(target is IList list) {
            foreach(object el in source) {
                // Strings are excluded because they are enumerable but must be kept whole. Nested
                // collections that can be constructed are cloned recursively.
                if(el is IEnumerable col && !(el is string) && HasDefaultConstructor(el.GetType())) {
                    var collenum = CloneCollection(col);
                    list.Add(collenum);
                    continue;
                }

                // An element that cannot be constructed without arguments is added by reference,
                // and any other element becomes a new instance filled by CopyPropsTo.
                if(el._IsSimpleType() || (!el.GetType()._IsSimpleType() && !HasDefaultConstructor(el.GetType()))) {
                    list.Add(el);
                    continue;
                }
                object o = _ConstructElement(el.GetType());
                CopyPropsTo(el, o);
                list.Add(o);
            }
        } else if(source is IDictionary dict) {
            if(target is IDictionary dictb) {
                foreach(var key in dict.Keys) {
                    object ob = dict[key];
                    if(ob is IEnumerable enuo && !(ob is string) && HasDefaultConstructor(ob.GetType())) {
                        var ss = CloneCollection(enuo);
                        dictb[key] = ss;
                        continue;
                    }

                    if(ob._IsSimpleType() || (!ob.GetType()._IsSimpleType() && !HasDefaultConstructor(ob.GetType()))) {
                        dictb[key] = ob;
                        continue;
                    }
                    object o = _ConstructElement(ob.GetType());
                    CopyPropsTo(ob, o);
                    dictb[key] = o;
                }
            }
        }
    }

    static bool HasDefaultConstructor(Type type) {
        // Only a public parameterless instance constructor counts.
        var constr = type.GetConstructor(Type.EmptyTypes);
        return constr != null;
    }

    static IList CreateList(Type type) {
        IList li = Activator.CreateInstance(type) as IList;
        return li;
    }

    static IDictionary CreateDictionary(Type type) {
        IDictionary di = Activator.CreateInstance(type) as IDictionary;
        return di;
    }

    static MethodInfo FindMethod(object target, string methodName) {
        // The first public method with that exact name is taken, and no overload is chosen by its
        // parameters.
        var met = target.GetType().GetMethods().Where((m) => m.Name.Equals(methodName))?.FirstOrDefault();
        return met;
    }

    /// <summary>
    /// Matches a list of argument types against constructor parameter types position by position.
    /// For example, a (string, IList) constructor accepts ("a", List&lt;int&gt;): string equals
    /// string, and List&lt;int&gt; implements IList. An int argument does not match a long
    /// parameter, because no conversion is considered.
    /// </summary>
    static bool ParametersMatch(List<Type> parameterTypes, List<Type> argumentTypes) {
        if(parameterTypes.Count == argumentTypes.Count) {
            for(int ü = 0; ü < parameterTypes.Count; ü++) {
                var elim = parameterTypes[ü];
                var elpasp = argumentTypes[ü];
                if(elim != elpasp) {
                    if(elim.IsInterface) {
                        if(elpasp._HaveInterface(elim)) {
                            continue;
                        }
                    } else if(elpasp.IsSubclassOf(elim)) {
                        continue;
                    }
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    public static object _GetDefault(Type type) {
        if(type.IsValueType) {
            // A value type gives its boxed default, such as 0 for int, and a reference type gives
            // null.
            return Activator.CreateInstance(type);
        }
        return null;
    }

    public static Type _GetGenericValueType(object dict) {
        Type t = null;
        if(dict is Type ty) {
            t = ty;
        } else {
            t = dict.GetType();
        }
        var genericType = t.GetGenericArguments();
        Type valuesType;
        // Dictionary<string,int> gives int (the second argument), and List<string> gives string. A
        // non-generic type throws.
        if(dict._IsDictionary()) {
            valuesType = genericType[1];
        } else {
            valuesType = genericType[0];
        }

        return valuesType;
    }

    public static T _CreateFrom<T>(object propDonor) {
        // The new instance comes from _CreateNewObject, and the donor's properties are then copied
        // into it with the rules of CopyPropsTo.
        T prop = _CreateNewObject<T>();
        CopyPropsTo(propDonor, prop);
        return prop;
    }
}

public static class ResultExtensions {
    public static Result<T> ToResult<T>(this T value) {
        // A Nullable<T> with no value compares equal to null here and also fails.
        if(value == null)
            return Result.Failure<T>("No result");


        return Result.Success(value);
    }

    public static Result<T> ToResult<T>(this T r, Exception ex) {
        // The value r is ignored, and the error text is the exception's full ToString output,
        // including the stack trace.
        var result = Result.Failure<T>(ex.ToString());
        return result;
    }

    public static void LogError<T>(this Result<T> r, string message = "") {
        if(r.IsFailure) {
            // The error string is wrapped in a new Exception, because Log.LogError takes an
            // exception.
            Log.LogError(new Exception(r.Error), message);
        }
    }
}
}
