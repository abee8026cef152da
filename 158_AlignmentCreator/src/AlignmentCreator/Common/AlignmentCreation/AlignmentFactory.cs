/*
 * Loads an external assembly at run time and reaches its types, properties and static methods by
 * reflection, so alignment objects can be read from a Revit DirectShape, exported to JSON or
 * created from JSON. Init must succeed first: it caches the assembly and a main type in static
 * fields that the other members read. Type and member names all come from ResourceStrings.rg
 * calls.
 */
using Autodesk.Revit.DB;
using System;
using System.IO;
using System.Reflection;

namespace AlignmentCreator.Common.AlignmentCreation
{
    public static class AlignmentFactory
    {
        private static Assembly _nasD2SVersion;
        private static Type _nasD2SType;

        public static bool Init(Document doc)
        {
            // Once both cached values are set, later calls return at once, while a partial earlier
            // result is retried.
            if (null != _nasD2SVersion && null != _nasD2SType) return true;

            // A missing file leaves the assembly null, so Init returns false without throwing.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ResourceStrings.rg(102794675), ResourceStrings.rg(102794630), ResourceStrings.rg(102794604));
            if (File.Exists(path))
            {
                try { _nasD2SVersion = Assembly.LoadFrom(path); } catch { }
            }

            try { _nasD2SType = _nasD2SVersion?.GetType(ResourceStrings.rg(102794591)); } catch { }

            return _nasD2SVersion != null && _nasD2SType != null;
        }

        /// <summary>
        /// Instantiates the exporter type and invokes its non-public static method on the
        /// alignment's DirectShape; a missing method yields null. Requires a successful Init.
        /// </summary>
        public static string GetJSON(this object alignment)
        {
            Type exporterType = _nasD2SVersion?.GetType(ResourceStrings.rg(102794510));
            object exporter = Activator.CreateInstance(exporterType);

            object json = exporter.GetType().GetMethod(
                ResourceStrings.rg(102794999),
                BindingFlags.NonPublic | BindingFlags.Static)?.Invoke(null, new object[] { alignment.Element() });

            return json as string;
        }

        /// <summary>
        /// Each of these reads a property by reflection and gives null when the object, property or
        /// value type does not fit.
        /// </summary>
        public static string Name(this object alignment) => alignment?.GetType()?.GetProperty(ResourceStrings.rg(102794949))?.GetValue(alignment) as string;

        public static DirectShape Element(this object alignment) => alignment?.GetType()?.GetProperty(ResourceStrings.rg(102794974))?.GetValue(alignment) is DirectShape ds ? ds : null;

        /// <summary>
        /// Null or invalid shapes return null before any reflection runs.
        /// </summary>
        public static object Get(DirectShape directShape) => directShape?.IsValidObject == true ? _nasD2SType?.GetMethod(ResourceStrings.rg(102794924), BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(DirectShape) }, null)?.Invoke(null, new object[] { directShape }) : null;

        /// <summary>
        /// If the data type cannot be found, the creation method still receives null as its data
        /// argument.
        /// </summary>
        public static object CreateAlignment(Document document, string json)
        {
            object data = getData(json);
            return _nasD2SType?.GetMethod(ResourceStrings.rg(102794918), BindingFlags.NonPublic | BindingFlags.Static)?.Invoke(null, new object[] { document, data });
        }

        /// <summary>
        /// Sets the JSON string, 0.0 and the computed length on three non-public properties; any
        /// setter that throws on the last two is ignored so the object is still returned.
        /// </summary>
        private static object getData(string json)
        {
            Type type = _nasD2SVersion?.GetType(ResourceStrings.rg(102794892));
            if (null == type) return null;

            object instance = Activator.CreateInstance(type);
            PropertyInfo fileAddressProperty = type.GetProperty(ResourceStrings.rg(102794875), BindingFlags.Instance | BindingFlags.NonPublic);
            fileAddressProperty?.SetValue(instance, json);

            try
            {
                PropertyInfo radiusProperty = type.GetProperty(ResourceStrings.rg(102794828), BindingFlags.Instance | BindingFlags.NonPublic);
                radiusProperty?.SetValue(instance, 0.0);
            }
            catch (Exception) { }
            try
            {
                PropertyInfo orientationProperty = type.GetProperty(ResourceStrings.rg(102794835), BindingFlags.Instance | BindingFlags.NonPublic);
                orientationProperty?.SetValue(instance, GetAlignmentLength(json));
            }
            catch (Exception) { }

            return instance;
        }

        /// <summary>
        /// A null result gives 0.0; only an exception, such as a missing data type or a non-double
        /// result, falls back to the active state's trajectory length, or 0 when any link is null.
        /// </summary>
        private static double GetAlignmentLength(string json)
        {
            try
            {
                MethodInfo lengthMethod = getDataType().GetMethod(
                        ResourceStrings.rg(102794804),
                        BindingFlags.NonPublic | BindingFlags.Static);

                // Invoke the private static length method using reflection
                object lengthValue = lengthMethod?.Invoke(null, new object[] { json });

                // Convert the result to double (if the method returns double)
                return lengthValue != null ? (double)lengthValue : 0.0;
            }
            catch
            {
            }

            return States.AlignmentStates.AlignmentStatesManager.ActiveState?.EnvAlignment?.Structure?.TrajectoryLength ?? 0;
        }

        private static Type getDataType() => _nasD2SVersion?.GetType(ResourceStrings.rg(102794783));
    }
}
