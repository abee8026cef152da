/*
 * Finds DirectShapes whose name is the arrow prefix followed by an integer element id, and renames
 * each one to the prefix followed by the UniqueId of the element that id points to.
 * DoObsoleteStoragesExist only reports whether any such shape is present.
 * SubstituteObsoleteStoragesWithNewOnes collects those shapes and renames them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using ObsoleteStoragesManager.Attributes;
using ObsoleteStoragesManager.Interfaces;

namespace RampArrow.Common.SchemaChangerNS
{
    [ObsoleteStorageManager]
    public class SchemaChanger : IObsoleteStorageManager
    {
        public SchemaChanger()
        { }

        /// <summary>
        /// A shape qualifies when its name starts with the prefix and the rest, once the prefix is
        /// removed, parses as an int; "Arrow_42" qualifies, while "Arrow_abc" does not.
        /// </summary>
        private bool IsObsoleteDS(Element e)
        {
            var name = e.Name;

            if (!name.StartsWith(Data.DirectShapeNamePrefix))
                return false;

            if (!int.TryParse(name.Replace(Data.DirectShapeNamePrefix, string.Empty), NumberStyles.Any, CultureInfo.InvariantCulture, out int id))
                return false;

            return true;
        }

        private void ChangeIntegerIdWithGui(IList<Element> directShapes)
        {
            foreach (var ds in directShapes)
            {
                ChangeIntergerIdWithGui(ds);
            }
        }

        /// <summary>
        /// For example, "Arrow_42" becomes "Arrow_" plus the UniqueId of element 42; if no element
        /// 42 exists, the name becomes just the prefix.
        /// </summary>
        private void ChangeIntergerIdWithGui(Element ds)
        {
            if (!int.TryParse(ds.Name.Replace(Data.DirectShapeNamePrefix, string.Empty), NumberStyles.Any, CultureInfo.InvariantCulture, out int id))
                return;

            var basedOnEl = ds.Document.GetElement(new ElementId(id));

            var uid = GetUniqueOrEmptyUid(basedOnEl);

            // Writing Name changes the document, so the caller must have a transaction open.
            ds.Name = Data.DirectShapeNamePrefix + uid;
        }

        private string GetUniqueOrEmptyUid(Element el)
        {
            return el?.UniqueId ?? string.Empty;
        }


        private IList<Element> GetDirectShapes(Document doc)
        {
            var coll = new FilteredElementCollector(doc);

            var directShapes = coll.OfClass(typeof(DirectShape)).Where(IsObsoleteDS).ToList();

            return directShapes;
        }

        public bool DoObsoleteStoragesExist(Document doc)
        {
            var coll = new FilteredElementCollector(doc);

            var allDirectShapes = coll.OfClass(typeof(DirectShape)).Any(IsObsoleteDS);

            return allDirectShapes;
        }

        public void SubstituteObsoleteStoragesWithNewOnes(Document doc)
        {
            var shapes = GetDirectShapes(doc);
            ChangeIntegerIdWithGui(shapes);
        }
    }
}
