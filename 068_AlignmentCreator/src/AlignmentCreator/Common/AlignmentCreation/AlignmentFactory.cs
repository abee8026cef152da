/*
 * Bridges to an alignment model that lives in a separately loaded extension assembly, reaching its
 * types and members only by reflection. Init loads the assembly and caches the alignment type in
 * two static fields, and the other members read these, so they return null until Init succeeds.
 * Extension methods read an alignment's name and DirectShape through its IName and IElement
 * properties and turn it into JSON. CreateAlignment builds an alignment object from JSON, fills
 * its length and end station, and passes it with the Revit document to the extension's own
 * creation method.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using AlignmentCreator.Common.States.AlignmentStates;

namespace AlignmentCreator.Common.AlignmentCreation
{
    /// <summary>
    /// Vital for Implementations. Factory static class to work with created Alignment (DirectShape) class reflections
    /// </summary>
    public static class AlignmentFactory
    {
        /// <summary>
        /// Both stay null if loading or lookup fails, and later calls then fall through their
        /// null-conditional chains.
        /// </summary>
        private static Assembly ValueAssembly;
        private static Type ValueAlignmentType;

        public static bool Init(Document doc)
        {
            // After a successful call, later calls return here without loading the assembly again.
            if (ValueAssembly != null && ValueAlignmentType != null)
            {
                return true;
            }

            // The path starts from the host process's base directory, not from this add-in's own
            // location.
            var extensionDllPath = Path.Combine(
                AppDomain.CurrentDomain.BaseDirectory,
                "Resources",
                "Extensions",
                "prjEnvAlignment.dll");

            if (File.Exists(extensionDllPath))
            {
                // Load errors are swallowed, so ValueAssembly stays null and Init reports false.
                try
                {
                    ValueAssembly = Assembly.LoadFrom(extensionDllPath);
                }
                catch
                {
                }
            }

            try
            {
                ValueAlignmentType = ValueAssembly?.GetType("prjEnvironment.Models.Alignment");
            }
            catch
            {
            }

            // True only when both the assembly and the alignment type are available.
            return ValueAssembly != null && ValueAlignmentType != null;
        }

        /// <summary>
        /// Vital. Get JSON data of String type
        /// </summary>
        public static string GetJSON(this object alignment)
        {
            // The converter is instantiated only to reach its Type. Its non-public static Get is
            // called with the alignment's DirectShape, and a result that is not a string comes
            // back as null.
            var factoryType = ValueAssembly?.GetType("prjEnvironment.SaveLoadJson.Json.EnvJsonConvert");
            var ValueFactory = Activator.CreateInstance(factoryType);
            var getJsonMethod = ValueFactory.GetType().GetMethod("Get", BindingFlags.NonPublic | BindingFlags.Static);
            return getJsonMethod?.Invoke(null, new object[] { alignment.Element() }) as string;
        }

        /// <summary>
        /// Vital. Get Name data of String type
        /// </summary>
        public static string Name(this object alignment) 
        {
            // Works on any object with an IName property; a null alignment, a missing property or
            // a value that is not a string all yield null.
            var ValueNameProperty = alignment?.GetType()?.GetProperty("IName");
            var ValueName = ValueNameProperty?.GetValue(alignment);
            return ValueName as string;
        }

        /// <summary>
        /// Vital. Get DirectShape element of Alignment
        /// </summary>
        public static DirectShape Element(this object alignment)
        {
            var ValueElementProperty = alignment?.GetType()?.GetProperty("IElement");
            var ValueElement = ValueElementProperty?.GetValue(alignment);
            return ValueElement as DirectShape;
        }

        /// <summary>
        /// Vital. Get IAlignment from DirectShape
        /// </summary>
        public static object Get(DirectShape directShape)
        {
            // Rejects deleted elements and elements outside the expected category. A null
            // directShape makes both comparisons false and is passed on to the extension.
            if (false == directShape?.IsValidObject) { return null; }
            if (false == directShape?.Category?.BuiltInCategory.Equals((BuiltInCategory)(-2001012))) { return null; }
            // Asks for the public static Get overload that takes exactly one DirectShape, so other
            // Get overloads are not picked.
            var ValueMethod = ValueAlignmentType?.GetMethod("Get", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(DirectShape) }, null);
            var ValueResult = ValueMethod?.Invoke(null, new object[] { directShape });
            return ValueResult;
        }

        /// <summary>
        /// Create alignment from JSON
        /// </summary>
        public static object CreateAlignment(Document document, string json)
        {
            // Returns null if Init has not found the alignment type.
            var fake = CreateEnvAlignment(json);
            var create = ValueAlignmentType?.GetMethod("CreateAlignment", BindingFlags.NonPublic | BindingFlags.Static);
            var alignment = create?.Invoke(null, new object[] { document, fake });
            return alignment;
        }

        /// <summary>
        /// Vital. Alignment factory class to create alignment
        /// </summary>
        private static object CreateEnvAlignment(string json)
        {
            // Resolves the type from the assembly instead of reading the cached ValueAlignmentType
            // field.
            var ValueType = ValueAssembly?.GetType("prjEnvironment.Models.Alignment");
            if (ValueType == null) { return null; }

            var ValueResult = Activator.CreateInstance(ValueType);

            // The JSON string itself is stored in the non-public IElement property; SetValue is
            // skipped if the property is absent.
            var ValueElementProperty = ValueType.GetProperty("IElement", BindingFlags.NonPublic | BindingFlags.Instance);
            ValueElementProperty?.SetValue(ValueResult, json);

            // Each property is set in its own try block, so a failure on one still leaves the
            // other set and the object returned.
            try
            {
                var ValueLengthProperty = ValueType.GetProperty("ActualLength", BindingFlags.NonPublic | BindingFlags.Instance);
                ValueLengthProperty?.SetValue(ValueResult, 0.0);
            }
            catch (Exception) { }

            try
            {
                var ValueEndProperty = ValueType.GetProperty("EndStation", BindingFlags.NonPublic | BindingFlags.Instance);
                ValueEndProperty?.SetValue(ValueResult, EndStation(json));
            }
            catch (Exception) { }

            return ValueResult;
        }

        /// <summary>
        /// Get end station of alignment
        /// </summary>
        private static double EndStation(string json)
        {
            try
            {
                // The static EndStation helper is looked up on the Section type, not on the
                // alignment type.
                var method = ValueType()?.GetMethod("EndStation", BindingFlags.Static | BindingFlags.NonPublic);
                var value = method?.Invoke(null, new object[] { json });
                // A missing method or a null result gives 0.0 here, without reaching the fallback
                // below.
                return value != null ? (double)value : 0.0;
            }
            catch
            {
            }

            // Reached only when the reflective call throws. It uses the active state's trajectory
            // length, or 0.0 if any link in the chain is null.
            return AlignmentStatesManager.ActiveState?.EnvAlignment?.Structure?.TrajectoryLength ?? 0.0;
        }

        private static Type ValueType()
        {
            return ValueAssembly?.GetType("prjEnvironment.Models.Section");
        }
    }
}
