using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System;
using System.Linq;

namespace CurbRampCreator.SelectionFilters
{
    /// <summary>
    /// Filter class of selection for a second <see cref="Solid"/> containing 
    /// all the top <see cref="Face"/> <see cref="Reference"/>s
    /// </summary>
    public class TargetHostObjectSelectionFilter: ISelectionFilter
    {
        string _elementId = null;
        Document _doc = null;
        Solid _solidToTarget = null;

        /// <summary>
        /// Contructor. Initializes a new instance of the <see cref="TargetHostObjectSelectionFilter"/> class
        /// </summary>
        /// <param name="doc">Revit current document</param>
        /// <param name="elementId">Idenfier for the solid.</param>
        public TargetHostObjectSelectionFilter(Document doc, string elementId)
        {
            _elementId = elementId;
            _doc = doc;
        }

        /// <summary>
        /// Solid which all the top faces will be targeted.
        /// </summary>
        /// <value>The solid from target.</value>
        public Solid SolidFromTarget { get => _solidToTarget; set => _solidToTarget = value; }

        /// <summary>
        /// Filter element
        /// </summary>
        /// <param name="elem">Element to allow selection</param>
        /// <returns>True if element is allowed</returns>
        public bool AllowElement(Element elem)
        {
            // Any host object except the one the edge came from.
            return (elem as HostObject) is HostObject && elem.Id.ToString() != _elementId;
        }

        /// <summary>
        /// Additional filter for reference
        /// </summary>
        /// <param name="reference">reference</param>
        /// <param name="position">position</param>
        /// <returns>True if reference is allowed</returns>
        public bool AllowReference(Reference reference, XYZ position)
        {
           
            Solid solidToTarget = null;
            HostObject hostObj = _doc.GetElement(reference) as HostObject;

            if (hostObj != null)
            {
                Options opt = new Options();
                opt.ComputeReferences = true;
                opt.IncludeNonVisibleObjects = true;
                opt.View = _doc.ActiveView;
                GeometryElement geoElement = hostObj.get_Geometry(opt);
                // Only the first solid in the geometry is kept as the target.
                foreach (GeometryObject geoObject in geoElement)
                {
                    var solid = geoObject as Solid;
                    if (solid != null)
                    {
                        solidToTarget = solid;
                        break;
                    }
                }

                var topFaces = HostObjectUtils.GetTopFaces(hostObj)
                .Select(a => a.ConvertToStableRepresentation(_doc)).ToList();
                // True only when the host has top faces.
                if (topFaces.IsValid())
                {
                    // Only a top face of the target is selectable; its solid is stored for later
                    // use.
                    if (topFaces.Contains(reference.ConvertToStableRepresentation(_doc)))
                    {
                        _solidToTarget = solidToTarget;
                        return true;
                    }
                }
            }
            return false;

        }
    }
}
