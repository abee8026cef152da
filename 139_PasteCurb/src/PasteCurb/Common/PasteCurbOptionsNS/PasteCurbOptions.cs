/*
 * Bundles the inputs for pasting a curb: a creation document, the curve list and the railing type
 * id.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Document = Autodesk.Revit.Creation.Document;

namespace PasteCurb.Common.PasteCurbOptionsNS
{
    public class PasteCurbOptions
    {
        /// <summary>
        /// Document here is the Autodesk.Revit.Creation.Document alias, not
        /// Autodesk.Revit.DB.Document.
        /// </summary>
        private readonly Document _doc;
        private readonly IList<Curve> _curveList;
        private readonly ElementId _railingTypeId;

        public PasteCurbOptions(Document doc, IList<Curve> curveList, ElementId railingTypeId)
        {
            _doc = doc;
            _curveList = curveList;
            _railingTypeId = railingTypeId;
        }

        public Document Doc => _doc;

        public IList<Curve> CurveList => _curveList;

        public ElementId RailingTypeId => _railingTypeId;
    }
}
