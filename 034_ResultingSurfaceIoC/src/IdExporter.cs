namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using System;
using System.Collections.Generic;
using ResultingSurfaceIoC.Entities.MultilangManagerNS;
using ResultingSurfaceIoC.Entities.PanelNS;
using ResultingSurfaceIoC.Entities.ProjectElementNS;

/// <summary>
/// Validates and exports element ids; the fixed GUID must stay unchanged so the same identifier is
/// produced on every run.
/// </summary>
internal sealed class IdExporter : IElementIdValidator
{
    private Guid guid = Guid.Parse("157f756a-fa87-436d-8806-840a5ddf3d40");

    class ExportNameHolder
    {
        public string Text;
    }

    [Serializable]
    class ElementNameSelectorCache
    {
        public static Func<Element, string> ElementName;

        public static readonly ElementNameSelectorCache Instance = new ElementNameSelectorCache();
    }

    class ExportStringsHolder
    {
        public string Text;

        public List<string> Texts;
    }
}
