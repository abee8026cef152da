/*
 * Picks a topography provider from the running Revit version and passes each query to it.
 * UEConnStatic builds a fresh UEConnector from the document on every call, which reads the version
 * and picks the provider, then forwards the call; UEConnector itself only delegates.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UEConnector
{
    public static class UEConnStatic
    {
        public static List<ElementId> GetVisibleTopoIds(Document doc, View3D V3D)
        {
            return new UEConnector(doc).GetVisibleTopoIds(doc, V3D);
        }

        public static List<ElementId> GetElementIdBeforeCurrentPhaseTopo(Document doc)
        {
            return new UEConnector(doc).GetElementIdBeforeCurrentPhaseTopo(doc);
        }

        public static List<Curve> GetTopoGeometry(List<ElementId> elIds, Document doc, double MaxX, double MinX,
            double MaxY, double MinY)
        {
            return new UEConnector(doc).GetTopo(elIds, doc, MaxX, MinX, MaxY, MinY);
        }
    }

    public class UEConnector
    {
        /// <summary>
        /// Set only by the int constructor, and only when the version is 2024 or later.
        /// </summary>
        private ITopoProvider connector;

        public UEConnector(int revitVersion)
        {
            if (revitVersion >= 2024)
                connector = new Revit2024TopoProvider();
        }

        /// <summary>
        /// VersionNumber is a string such as "2024"; Convert.ToInt32 turns it into the int that the
        /// other constructor compares.
        /// </summary>
        public UEConnector(Document doc) : this(Convert.ToInt32(doc.Application.VersionNumber))
        {
        }

        public List<ElementId> GetVisibleTopoIds(Document doc, View3D V3D)
        {
            return connector.GetVisibleTopoIds(doc, V3D);
        }

        public List<ElementId> GetElementIdBeforeCurrentPhaseTopo(Document doc)
        {
            return connector.GetElementIdBeforeCurrentPhaseTopo(doc);
        }

        public List<Curve> GetTopo(List<ElementId> elIds, Document doc, double MaxX, double MinX, double MaxY,
            double MinY)
        {
            return connector.GetTopo(elIds, doc, MaxX, MinX, MaxY, MinY);
        }
    }
}
