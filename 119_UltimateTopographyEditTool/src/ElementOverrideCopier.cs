/*
 * Holds several independent helpers that share no state. TextBalancer breaks a string onto two
 * lines of similar character count. ElementOverrideCopier copies parameter values and then
 * per-view graphic overrides from one element to another in the same document.
 * TemporaryGraphicLoader extracts embedded images into a temporary folder and returns their file
 * paths. CurveLoopBuilder rebuilds the topography's boundary loops as closed polygons and passes
 * them, with the input curves, to a converter before building one outline per curve.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Tools;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Always produces two lines joined by a newline: a single word is cut at its middle character, and
/// several words are divided near half of their total letter count.
/// </summary>
internal sealed class TextBalancer
{
    public string WrapText(object value)
    {
        // Anything that is not a string, including null, yields an empty string instead of
        // throwing.
        string text = value as string;
        if (text == null)
        {
            return string.Empty;
        }

        // Only the space character separates words, so runs of spaces give empty zero-length
        // words. An empty string becomes one empty word, which SplitInHalf turns into just a
        // newline.
        string[] words = text.Split(new[]
        {
            ' '
        });
        if (words.Length == 1)
        {
            return SplitInHalf(words[0]);
        }

        return BalanceWords(words);
    }

    /// <summary>
    /// Words before the split index form the first line and words after it form the second. The
    /// word at the index goes to the front of the second line when firstLength exceeds
    /// secondLength, and otherwise to the end of the first line, so each word appears exactly once.
    /// </summary>
    private string BalanceWords(string[] words)
    {
        int splitIndex = FindSplitIndex(words);
        var firstLine = words.Where((string _, int i) => i < splitIndex).ToList();
        var secondLine = words.Where((string _, int i) => i > splitIndex).ToList();
        int firstLength = (CollectionHelper.IsNullOrEmpty(firstLine)
            ? firstLine.Sum((string x) => x.Length)
            : 0);
        int secondLength = (CollectionHelper.IsNullOrEmpty(secondLine)
            ? secondLine.Sum((string x) => x.Length)
            : 0);
        if (firstLength > secondLength)
        {
            secondLine.Insert(0, words[splitIndex]);
        }
        else
        {
            firstLine.Add(words[splitIndex]);
        }

        return string.Join(" ", firstLine)
               + "\n"
               + string.Join(" ", secondLine);
    }

    /// <summary>
    /// Returns the first index at which the running sum of word lengths exceeds half the total
    /// (integer division). Example: lengths 2, 2, 2 sum to 6, so half is 3; the running total is 2
    /// at index 0 and 4 at index 1, so 1 is returned.
    /// </summary>
    private int FindSplitIndex(string[] words)
    {
        var lengths = words.Select((string x) => x.Length).ToList();
        int half = lengths.Sum() / 2;
        int total = 0;
        for (int i = 0; i < lengths.Count; i++)
        {
            int length = lengths[i];
            total += length;
            if (total > half)
            {
                return i;
            }
        }

        // Reached only when no running total exceeds half, which happens only when every word is
        // empty (total 0, half 0); the last index is then used.
        return words.Length - 1;
    }

    /// <summary>
    /// Cuts at Length / 2, so an odd-length word puts the extra character in the second half:
    /// "abcde" gives "ab" and "cde".
    /// </summary>
    private string SplitInHalf(string word)
    {
        int middle = word.Length / 2;
        string secondHalf = word.Substring(middle);
        string firstHalf = word.Substring(0, middle);
        return firstHalf + "\n" + secondHalf;
    }
}

/// <summary>
/// Copies one element's parameter values onto another, then its graphic overrides in every eligible
/// view.
/// </summary>
internal sealed class ElementOverrideCopier : IElementPairHandler
{
    private Autodesk.Revit.DB.Document document;

    public void HandleElementPair(Autodesk.Revit.DB.Element target, Autodesk.Revit.DB.Element source)
    {
        // Nothing is copied when both arguments are the same element.
        if (((object)target.Id).Equals((object)source.Id))
            return;
        // GetViews reads views from this cached document, so it is refreshed for every pair before
        // any copying starts.
        this.document = target.Document;
        this.CopyParameters(target, source);
        this.CopyViewOverrides(target, source);
    }

    private void CopyViewOverrides(Autodesk.Revit.DB.Element target, Autodesk.Revit.DB.Element source)
    {
        foreach (Autodesk.Revit.DB.View view in this.GetViews())
            this.CopyViewOverride(view, target, source);
    }

    private void CopyViewOverride(
        Autodesk.Revit.DB.View view,
        Autodesk.Revit.DB.Element target,
        Autodesk.Revit.DB.Element source)
    {
        // Views that report that graphic overrides are not allowed are skipped.
        if (!view.AreGraphicsOverridesAllowed())
            return;
        Autodesk.Revit.DB.OverrideGraphicSettings elementOverrides = view.GetElementOverrides(source.Id);
        if (elementOverrides == null)
            return;
        // The source's settings replace whatever overrides the target already had in this view.
        view.SetElementOverrides(target.Id, elementOverrides);
    }

    /// <summary>
    /// Collects every View in the document except those whose runtime type name contains "Anno" or
    /// "Sched". The list is rebuilt on each call.
    /// </summary>
    private IList<Autodesk.Revit.DB.View> GetViews()
    {
        return new List<Autodesk.Revit.DB.View>(
            new Autodesk.Revit.DB.FilteredElementCollector(this.document)
                .OfClass(typeof(Autodesk.Revit.DB.View)).Cast<Autodesk.Revit.DB.View>().Where(
                    x =>
                        !x.GetType().Name.Contains("Anno")
                        && !x.GetType().Name.Contains("Sched")));
    }

    /// <summary>
    /// Parameters are matched by definition, so only values for parameters the target also carries
    /// are written.
    /// </summary>
    private void CopyParameters(Autodesk.Revit.DB.Element target, Autodesk.Revit.DB.Element source)
    {
        IList<Autodesk.Revit.DB.Parameter> sourceParameters = this.GetParameters(source);
        this.SetParameters(target, sourceParameters);
    }

    private void SetParameters(Autodesk.Revit.DB.Element target, IList<Autodesk.Revit.DB.Parameter> parameters)
    {
        foreach (Autodesk.Revit.DB.Parameter parameter in parameters)
        {
            // Each parameter is written on its own and any exception is discarded, including the
            // ArgumentOutOfRangeException from SetParameter, so one failing parameter does not
            // stop the rest.
            try
            {
                this.SetParameter(target, parameter);
            }
            catch (Exception)
            {
            }
        }
    }

    private void SetParameter(Autodesk.Revit.DB.Element target, Autodesk.Revit.DB.Parameter source)
    {
        // The target parameter with the same definition is looked up; when the target lacks it,
        // the parameter is skipped without error.
        Autodesk.Revit.DB.Parameter parameter = target.get_Parameter(source.Definition);
        if (parameter == null)
            return;
        // The target's storage type decides which As* reader is called on the source parameter and
        // which Set overload receives the value.
        switch (parameter.StorageType)
        {
            case Autodesk.Revit.DB.StorageType.Integer:
                int intValue = source.AsInteger();
                parameter.Set(intValue);
                break;
            case Autodesk.Revit.DB.StorageType.Double:
                double doubleValue = source.AsDouble();
                parameter.Set(doubleValue);
                break;
            case Autodesk.Revit.DB.StorageType.String:
                string str = source.AsString();
                parameter.Set(str);
                break;
            case Autodesk.Revit.DB.StorageType.ElementId:
                Autodesk.Revit.DB.ElementId elementId = source.AsElementId();
                parameter.Set(elementId);
                break;
            // An unlisted storage type throws, and SetParameters swallows the exception.
            // StorageType.None writes nothing.
            default:
                throw new ArgumentOutOfRangeException();
            case Autodesk.Revit.DB.StorageType.None:
                break;
        }
    }

    private IList<Autodesk.Revit.DB.Parameter> GetParameters(Autodesk.Revit.DB.Element element)
    {
        return element.Parameters.Cast<Autodesk.Revit.DB.Parameter>().ToList();
    }
}

/// <summary>
/// Resolves embedded image resources to files in a temporary folder, and remembers the last version
/// label it built.
/// </summary>
internal sealed class TemporaryGraphicLoader : ILabelProvider
{
    private string label;

    public string GetLabel()
    {
        return this.label;
    }

    private void SetLabel(string value)
    {
        this.label = value;
    }

    /// <summary>
    /// Returns a file path named after the image's display name, or null when no manifest resource
    /// name contains that display name.
    /// </summary>
    public string GetImageLabel(TemporaryGraphicImageType imageType)
    {
        string resourceName = this.FindResourceName(imageType);
        return resourceName == null
            ? (string)null
            : TemporaryGraphicLoader.ExtractResource(resourceName, TemporaryGraphicImageExtensions.ToDisplayName(imageType));
    }

    private string FindResourceName(TemporaryGraphicImageType imageType)
    {
        string displayName = TemporaryGraphicImageExtensions.ToDisplayName(imageType);
        // The first manifest resource name containing the display name is taken, in the order the
        // assembly lists them.
        string resourceName = Assembly.GetExecutingAssembly().GetManifestResourceNames()
            .FirstOrDefault(x => x.Contains(displayName));
        if (resourceName == null)
            return (string)null;
        // Drops the three dot-separated namespace prefix segments of the manifest name and joins
        // the rest again.
        List<string> parts = resourceName.Split(new char[1]
        {
            '.'
        }).ToList();
        parts.RemoveRange(0, 3);
        // The remaining segments are rejoined with the separator from StringResolver, and
        // OpenResourceStream later puts the images namespace prefix back in front.
        return string.Join(StringResolver.Lookup2(-1193608473), parts);
    }

    /// <summary>
    /// Maps the version to a label and stores it so that GetLabel() returns it afterwards, then
    /// extracts "&lt;label&gt;.png". Example: "2025" becomes "Latest", giving the label "_Latest"
    /// and the file "_Latest.png"; "2022" gives "_2022.png".
    /// </summary>
    public string GetLabel(string version)
    {
        string normalizedVersion = this.NormalizeVersion(version);
        this.SetLabel("_" + normalizedVersion);
        return TemporaryGraphicLoader.ExtractResource(this.GetLabel() + ".png",
            this.GetLabel() + ".png");
    }

    private string NormalizeVersion(string version)
    {
        // Text that does not parse as an integer is returned unchanged, and numbers above 2023
        // collapse to "Latest".
        int result;
        if (!int.TryParse(version, NumberStyles.Any, (IFormatProvider)CultureInfo.InvariantCulture, out result))
            return version;
        return result > 2023 ? "Latest" : version;
    }

    /// <summary>
    /// Extracted files act as a cache: when the file already exists, its path is returned without
    /// opening the resource.
    /// </summary>
    private static string ExtractResource(string resourceName, string fileName)
    {
        string tempDirectoryPath = TemporaryGraphicLoader.GetTempDirectoryPath();
        if (!Directory.Exists(tempDirectoryPath))
            Directory.CreateDirectory(tempDirectoryPath);
        string path = Path.Combine(tempDirectoryPath, fileName);
        if (File.Exists(path))
            return path;
        using (Stream stream = TemporaryGraphicLoader.OpenResourceStream(resourceName))
        {
            // The whole resource is read into one buffer sized from the stream length and written
            // to a newly created file.
            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            using (FileStream fileStream = File.Create(path))
                fileStream.Write(buffer, 0, buffer.Length);
        }

        return path;
    }

    /// <summary>
    /// The given name is appended to the fixed images namespace prefix, so callers pass a name
    /// relative to that folder.
    /// </summary>
    private static Stream OpenResourceStream(string resourceName)
    {
        return Assembly.GetExecutingAssembly()
            .GetManifestResourceStream("UltimateTopographyEditTool.Resources.Images." + resourceName);
    }

    private static string GetTempDirectoryPath()
    {
        return Path.Combine(Path.GetTempPath(), "UltimateTopographyEditTemporalGraphics");
    }
}

internal sealed partial class CurveLoopBuilder : IOutlineBuilder
{
    private readonly ICurveLoopConverter curveLoopConverter;

    private readonly UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS.IRTreeXYZComparer pointComparer;

    public CurveLoopBuilder(
        ICurveLoopConverter curveLoopConverter,
        UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS.IRTreeXYZComparer pointComparer)
    {
        this.curveLoopConverter = curveLoopConverter;
        this.pointComparer = pointComparer;
    }

    /// <summary>
    /// Returns one outline per input curve, in input order, each built by BuildOutline from the
    /// curve, its index and the converted loop outlines. An empty curve list returns an empty list
    /// before the topography is read.
    /// </summary>
    public IList<IList<XYZ>> BuildOutlines(ITopographyElement topography, IList<Curve> curves)
    {
        if (!curves.Any())
            return new List<IList<XYZ>>();
        IList<IList<XYZ>> outlines = this.GetLoopOutlines(topography, curves);
        return curves
            .Select((curve, index) => this.BuildOutline(curve, index, outlines))
            .ToList();
    }

    private IList<IList<XYZ>> GetLoopOutlines(ITopographyElement topography, IList<Curve> curves)
    {
        // Each boundary loop is rebuilt as a polygonal CurveLoop, and failed (null) or open loops
        // are dropped before conversion.
        List<CurveLoop> loops = ((IEnumerable<IList<Curve>>)topography.GetBoundaryLoops())
            .Select(sectorLoop => this.CreateCurveLoop(sectorLoop))
            .Where(curveLoop => this.IsClosedLoop(curveLoop))
            .ToList();
        return this.curveLoopConverter.ConvertLines((IList<CurveLoop>)loops, curves);
    }

    private bool IsClosedLoop(CurveLoop curveLoop)
    {
        return curveLoop != null && !curveLoop.IsOpen();
    }

    /// <summary>
    /// Curves go through GeomUtils.FlatCurve, are filtered by GeomUtils.Curves and tessellated, and
    /// the point comparer then merges points lying within the tolerance of each other.
    /// </summary>
    private CurveLoop CreateCurveLoop(IList<Curve> curves)
    {
        CurveLoop curveLoop;
        try
        {
            List<XYZ> points = Enumerable.ToList<XYZ>(Enumerable.SelectMany<Curve, XYZ>(
                Enumerable.ToList<Curve>(Enumerable.Where<Curve>(
                    Enumerable.Select<Curve, Curve>((IEnumerable<Curve>)curves,
                        new Func<Curve, Curve>(GeomUtils.FlatCurve)),
                    new Func<Curve, bool>(
                        GeomUtils.Curves))),
                new Func<Curve, IEnumerable<XYZ>>(
                    GeomUtils.Tessellate)));

            IList<XYZ> source =
                this.pointComparer.InitialiseAndDistinct((IList<XYZ>)points, 0.0032808398950131233, false);
            CurveLoop loop = new CurveLoop();
            // Consecutive points are joined by lines and the last point is joined back to the
            // first, so points A, B, C give A-B, B-C and C-A.
            for (int i = 0; i < source.Count; i++)
            {
                XYZ start = source[i];
                XYZ end = source[(i == source.Count - 1) ? 0 : (i + 1)];
                loop.Append((Curve)Line.CreateBound(start, end));
            }

            curveLoop = loop;
        }
        catch
        {
            // Any exception while flattening, tessellating or creating a line yields null, which
            // IsClosedLoop then filters out.
            curveLoop = (CurveLoop)null;
        }

        return curveLoop;
    }
}

internal sealed class NoOpStage : IFinalizer
{
    // The stage that finishes nothing, as its name says.
    public void Finish()
    {
    }
}
