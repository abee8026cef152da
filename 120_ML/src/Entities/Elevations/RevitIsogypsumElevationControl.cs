/*
 * Moves isogypsum model curves to the elevation chosen in the plugin ribbon, all within one
 * transaction. SetElevations gives each curve a new horizontal sketch plane, recolours it in the
 * active view with a graphic override from the options, and records it in the shared change log.
 * After the commit, it asks the ribbon to advance its elevation.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ML.Entities.Ribbon;
using ML.Infrastructure.Enums;
using ML.Infrastructure.Extensions;
using ML.Services;

namespace ML.Entities.Elevations
{
    /// <summary>
    /// Класс для изменения отметок изогипс.
    /// </summary>
    public class RevitIsogypsumElevationControl : IIsogypsumElevationControl {
        private readonly ISetElevationsOptions _setElevationsOptions;
        private readonly IModelLinesRibbon _modelLinesRibbon;
        private readonly ITransactionFactory _transactionFactory;
        
        public RevitIsogypsumElevationControl(
            ISetElevationsOptions setElevationsOptions, 
            IModelLinesRibbon modelLinesRibbon,
            ITransactionFactory transactionFactory
        )
        {
            _setElevationsOptions = setElevationsOptions;
            _modelLinesRibbon = modelLinesRibbon;
            _transactionFactory = transactionFactory;
        }

        /// <summary>
        /// Устанавливает изогипсам на активном виде отметку из настроек плагина.
        /// </summary>
        /// <param name="activeView">Активный вид.</param>
        /// <param name="isogypsums">Изогипсы, которые нужно обработать.</param>
        public void SetElevations(View activeView, IEnumerable<ModelCurve> isogypsums)
        {
            var doc = activeView.Document;
            using var transaction = this._transactionFactory.StartTransaction(
                doc,
                RevitCommandId.ChangeIsogypsumElevationName.StrLoc(),
                false
                );
            var offsetElevationModelCurveColor = _setElevationsOptions.GetOffsetElevationModelCurveColor(doc);

            foreach (var isogypsum in isogypsums)
            {
                SetElevationToIsogypsum(isogypsum);

                activeView.SetElementOverrides(isogypsum.Id, offsetElevationModelCurveColor);

                MLAppFunc.ChangeLog.Add(new _ChangeLog
                {
                    docHash = doc.GetHashCode(),
                    id = isogypsum.Id,
                    view = activeView,
                    el = isogypsum
                });
            }

            transaction.Commit();

            // The ribbon is advanced once per batch after the commit, not once per curve.
            _modelLinesRibbon.IncrementElevation(doc);
        }

        /// <summary>
        /// Replaces the sketch plane with a horizontal plane through (0, 0, elevation). Example: an
        /// old origin Z of 10 and a ribbon elevation of 12 give an offset of (0, 0, 2) and an
        /// origin of (0, 0, 12). The old origin's X and Y and any tilt of the old plane are
        /// dropped.
        /// </summary>
        private void SetElevationToIsogypsum(ModelCurve isogypsum)
        {
            var doc = isogypsum.Document;
            var elevation = _modelLinesRibbon.GetDesiredElevationNew(doc);
            var plane = isogypsum.SketchPlane.GetPlane();
            var offset = (elevation - plane.Origin.Z) * XYZ.BasisZ;
            var origin = new XYZ(0, 0, plane.Origin.Z);
            var newPlane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, origin + offset);

            isogypsum.SketchPlane = SketchPlane.Create(doc, newPlane);
        }
    }
}
