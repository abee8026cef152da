/*
 * Holds small helpers. ResourceExtractor copies an embedded assembly resource, named from a stored
 * version-based value, into a file under the temp folder. XyzProximityComparer treats points
 * closer than 0.001 as equal. ModuleVersionAttribute tags a module with an integer.
 * StoreValidatedValue must run before ExtractStoredResource, because both the resource name and
 * the file name are built from the stored value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Autodesk.Revit.DB;
using XYZ = Autodesk.Revit.DB.XYZ;

internal sealed class ResourceExtractor
{
    public ResourceExtractor()
    {
    }

    public static string GetStoredValue()
    {
        return storedValue;
    }

    private static void SetStoredValue(string value)
    {
        storedValue = value;
    }

    public static void StoreValidatedValue(string value)
    {
        string text = NormalizeVersion(value);
        SetStoredValue(StringResources.ar(-479588380) + text);
    }

    public static string ExtractStoredResource()
    {
        // The same string serves as the resource suffix and the output file name.
        return ExtractResource(GetStoredValue() + StringResources.ar(-479588359), GetStoredValue() + StringResources.ar(-479588359));
    }

    private static string NormalizeVersion(string value)
    {
        int num;
        if (
            !int.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture,
                out num))
        {
            return value;
        }

        // For example, "2025" is kept, "2030" is replaced by a fixed string, and non-numeric input
        // passes through unchanged.
        if (num <= 2027)
        {
            return value;
        }

        return StringResources.ar(-479588858);
    }

    private static string ExtractResource(string resourceName, string fileName)
    {
        string text = GetTempFolder();
        if (!Directory.Exists(text))
        {
            Directory.CreateDirectory(text);
        }

        string text2 = Path.Combine(text, fileName);
        using (Stream stream = GetResourceStream(resourceName))
        {
            byte[] array = new byte[stream.Length];
            stream.Read(array, 0, array.Length);
            // File.Create overwrites any earlier extracted copy with the same name.
            using (FileStream fileStream = File.Create(text2))
            {
                fileStream.Write(array, 0, array.Length);
            }
        }

        return text2;
    }

    private static Stream GetResourceStream(string resourceName)
    {
        return Assembly.GetExecutingAssembly()
            .GetManifestResourceStream(StringResources.ar(-479588845) + resourceName);
    }

    private static string GetTempFolder()
    {
        return Path.Combine(Path.GetTempPath(), StringResources.ar(-479588832));
    }

    private static string storedValue;
}

internal sealed class XyzProximityComparer : IEqualityComparer<XYZ>
{
    public XyzProximityComparer()
    {
    }

    public bool Equals(XYZ x, XYZ y)
    {
        // Null points are never equal, even to each other, and the distance is measured in Revit
        // internal units.
        return x is not null && y is not null && x.DistanceTo(y) < 0.001;
    }

    public int GetHashCode(XYZ obj)
    {
        // A constant hash puts every point in one bucket so that Equals alone decides, because
        // close points cannot be given matching hashes reliably.
        return 1;
    }
}

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class ModuleVersionAttribute : Attribute
{
    public readonly int Version;

    public ModuleVersionAttribute(int version)
    {
        this.Version = version;
    }
}
