/*
 * Creates Revit dimensions from a dimension line and a set of references, either given directly or
 * taken from a model line and a reference plane.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using PluginLib.Extensions;

namespace PluginLib.Utils
{
    public static class DimensionCreator
    {
        /// <summary>
        /// Falls back to the document's active view; a null reference set gives an empty array
        /// passed to NewDimension.
        /// </summary>
        public static Dimension CreateDimensionByLine(Document doc, Line ln, IEnumerable<Reference> refer, View view = null)
        {
            if (view == null)
            {
                view = doc.ActiveView;
            }
            ReferenceArray refArray = new ReferenceArray();
            if (refer != null)
            {
                foreach (Reference r in refer)
                {
                    refArray.Append(r);
                }
            }

            var d = doc.Create.NewDimension(view, ln, refArray);

            return d;
        }
        /// <summary>
        /// The document is taken from the view, so the view decides where the dimension is created.
        /// </summary>
        public static Dimension CreateDimension(List<Reference> references, Line dimLine, View docActiveView)
        {
            ReferenceArray r = new ReferenceArray();
            foreach (Reference a in references)
            {
                r.Append(a);
            }

            var dim = docActiveView.Document.Create.NewDimension(docActiveView, dimLine, r);

            return dim;
        }

        /// <summary>
        /// Measures from the model line to the reference plane along a line through the model
        /// line's midpoint in the plane's normal direction, built with the Extensions helpers.
        /// </summary>
        public static Dimension CreateDimension(ModelLine ml, ReferencePlane rpl)
        {
            var doc = ml.Document;

            var middle = ml.GeometryCurve.Midpoint();

            var ln = middle.CreateLineFromPoint(rpl.Normal);

            var refArray = new ReferenceArray();
            refArray.Append(new Reference(ml));
            refArray.Append(new Reference(rpl));
            Dimension dim = null;
            // Family documents create dimensions through FamilyCreate, project documents through
            // Create.
            if (doc.IsFamilyDocument)
            {
                dim = doc.FamilyCreate.NewDimension(doc.ActiveView, ln, refArray);
            }
            else
            {
                dim = doc.Create.NewDimension(doc.ActiveView, ln, refArray);

            }

            return dim;
        }
    }
}
