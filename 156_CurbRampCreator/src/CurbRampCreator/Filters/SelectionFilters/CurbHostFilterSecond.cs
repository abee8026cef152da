using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using CurbRampCreator.Common;
using CurbRampCreator.Entities;

namespace CurbRampCreator.Filters.SelectionFilters
{
    /// <summary>
    /// The second pick of the auto modes: a point on the host picked first. Each hover takes the
    /// stretch of the highlighted loop from the first pick to the cursor and shows the ramp's
    /// preview shape over it; the last hover's data is kept for the model.
    /// </summary>
    public class CurbHostFilterSecond : ISelectionFilter
    {
        private readonly Document _doc;
        private readonly DataFromSelection _model;
        private DirectShape _preview;

        public CurbHostFilterSecond(Document doc, DataFromSelection model)
        {
            _doc = doc;
            _model = model;
        }

        public TempDataFromSelection TempDataFromSelection { get; private set; }

        public bool AllowElement(Element elem)
        {
            return _model != null && elem.Id.ToString() == _model.PickedHostElement;
        }

        /// <summary>
        /// A hover whose stretch cannot be built is still accepted and keeps the last good data.
        /// </summary>
        public bool AllowReference(Reference reference, XYZ position)
        {
            try
            {
                TempDataFromSelection tempData = _model.HighlightedLoop.GetPointsOnCurves(_model.FirstReference.GlobalPoint, reference.GlobalPoint);
                EnvRampSolid envRampSolid = new EnvRampSolid(_doc, tempData.Points[0], tempData.Points[1]);
                tempData.EdgeVector = envRampSolid.EdgeVector;
                tempData.ToCenterVector = envRampSolid.ToCenterNormalizedVector;
                tempData.EnvRampSolid = envRampSolid;
                if (envRampSolid.SolidContour != null)
                {
                    Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(
                        new List<CurveLoop> { envRampSolid.SolidContour }, XYZ.BasisZ, envRampSolid.ExtrusionDistance);
                    using (Transaction transaction = new Transaction(_doc))
                    {
                        transaction.Start(Constants.Res_ManipulateRampCreation);
                        if (_preview == null)
                        {
                            _preview = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));
                            InterfaceUtils.SetLineStyleForDSElement(_doc, _preview);
                        }
                        _preview.SetShape(new GeometryObject[] { solid });
                        transaction.Commit();
                    }
                    tempData.DirectShape = _preview;
                }
                TempDataFromSelection = tempData;
            }
            catch (Exception)
            {
            }
            return true;
        }
    }
}
