/*
 * Routes a fixed set of Revit operations (a selection filter, a wall-effect check, floor and
 * toposolid curve extraction, and a toposolid filter) to one of two implementations chosen by the
 * Revit version number. The static class is a single-call entry point that builds a new connector
 * for each call. The connector picks its implementation once, in its constructor, and forwards
 * each call to it. Floor geometry is the exception and goes straight to the After24 helper. Both
 * implementation classes are internal.
 */
using ArrangeConnector.Implementation;
using ArrangeFunctionAfter24;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;

namespace ArrangeConnector
{
    // 1. 静的クラス (場当たり的だが最も安全)
    public static class ArrangeConnectorStatic
    {
        /// <summary>
        /// Each static method builds a fresh ArrangeConnector from the document, so the version
        /// check and implementation choice run again on every call and nothing is cached between
        /// calls.
        /// </summary>
        public static ISelectionFilter GetSelectionFilter(Document doc)
        {
            return new ArrangeConnector(doc).GetSelectionFilter();
        }

        public static bool IsElementAffectingWall(Element el)
        {
            // The document is taken from the element itself, so the version used is that of the
            // application owning the element.
            return new ArrangeConnector(el.Document).isElementAffectingWall(el);
        }

        public static List<Curve> GetFloorGeometry(Document doc, double minX, double minY, double maxX, double maxY, List<ElementId> hideIds)
        {
            return new ArrangeConnector(doc).GetFloorGeometry(doc, minX, minY, maxX, maxY, hideIds);
        }

        public static List<Curve> GetTopoSolidGeometry(Document doc, double minX, double minY, double maxX, double maxY, List<ElementId> hideIds)
        {
            return new ArrangeConnector(doc).GetTopoSolidGeometry(doc, minX, minY, maxX, maxY, hideIds);
        }

        public static ElementFilter GetToposolidFilter(Document doc)
        {
            return new ArrangeConnector(doc).GetToposolidFilter();
        }
    }


    // 2. 内部にImplementationクラスを持つ構造
    public class ArrangeConnector
    {
        // 実際の中身は隠蔽する
        private IArrangeConnector impl;

        public ArrangeConnector(int revitVersion)
        {
            // Versions 2024 and above take the After24 implementation. Every lower value falls
            // through to Before24.
            if (revitVersion >= 2024)
            {
                impl = new ImplementationAfter24();
            }
            else
            {
                impl = new ImplementationBefore24();
            }
        }

        /// <summary>
        /// Example: a VersionNumber of "2025" parses to 2025 and selects After24, while "2023"
        /// parses to 2023 and selects Before24; Convert.ToInt32 throws FormatException if the
        /// string is not a plain integer.
        /// </summary>
        public ArrangeConnector(Document doc) : this(Convert.ToInt32(doc.Application.VersionNumber))
        {
        }

        // 使いたい機能をラップする
        public ISelectionFilter GetSelectionFilter()
        {
            return impl.GetSelectionFilter();
        }

        public bool isElementAffectingWall(Element el)
        {
            return impl.isElementAffectingWall(el);
        }

        public List<Curve> GetFloorGeometry(Document doc,
                                            double minX, double minY, double maxX, double maxY, List<ElementId> hideIds)
        {
            // Unlike the other wrappers, this bypasses impl and calls the After24 helper directly,
            // whichever implementation the constructor chose; the doc passed here is used rather
            // than the constructor's document.
            return ArrangeFunctionAfter24.After24.GetFloorGeometry(doc, minX, minY, maxX, maxY, hideIds);
        }

        public List<Curve> GetTopoSolidGeometry(Document doc,
                                    double minX, double minY, double maxX, double maxY, List<ElementId> hideIds)
        {
            return impl.GetTopoSolidGeometry(doc, minX, minY, maxX, maxY, hideIds);
        }

        public ElementFilter GetToposolidFilter()
        {
            // The implementation member spelled GetToposoilidFilter is exposed here under the name
            // GetToposolidFilter.
            return impl.GetToposoilidFilter();
        }

    }
}

namespace ArrangeConnector.Implementation
{
    // ── 中核実装 1 (Revit 2024以降) ──────────────────────────
    // internalなので外部からは直接触れない
    internal class ImplementationAfter24 : IArrangeConnector
    {
        public ISelectionFilter GetSelectionFilter()
        {
            // Each method in this class hands its arguments unchanged to the matching static
            // member of After24 and returns that result as is.
            return ArrangeFunctionAfter24.After24.GetSelectionFilter();
        }

        public bool isElementAffectingWall(Element el)
        {
            return ArrangeFunctionAfter24.After24.IsElementAffectingWall(el);
        }

        public List<Curve> GetTopoSolidGeometry(Document doc,
                                    double minX, double minY, double maxX, double maxY, List<ElementId> hideIds)
        {
            return ArrangeFunctionAfter24.After24.GetTopoSolidGeometry(doc, minX, minY, maxX, maxY, hideIds);
        }

        public ElementFilter GetToposoilidFilter()
        {
            return ArrangeFunctionAfter24.After24.GetToposolidFilter();
        }

    }

    // ── 中核実装 2 (Revit 2023以前) ──────────────────────────
    internal class ImplementationBefore24 : IArrangeConnector
    {
        public ISelectionFilter GetSelectionFilter()
        {
            // Selection filter and wall check forward unchanged to the matching static members of
            // Before24.
            return ArrangeFunctionBefore24.Before24.GetSelectionFilter();
        }

        public bool isElementAffectingWall(Element el)
        {
            return ArrangeFunctionBefore24.Before24.IsElementAffectingWall(el);
        }

        public List<Curve> GetTopoSolidGeometry(Document doc,
                                    double minX, double minY, double maxX, double maxY, List<ElementId> hideIds)
        {

            var result = new List<Curve>();
            return result;
        }

        public ElementFilter GetToposoilidFilter()
        {
            return null;
        }
    }



}
