/*
 * Manages preview curves for a Document. Init takes the document, Create and Recreate build the
 * preview, and GetCurves returns curves. Two read-only flags report whether the preview changed
 * last time or possibly ever.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthPreviewCreatorNS
{
    internal interface ISketchPreviewCreator
    {
        /// <summary>
        /// setLineStyle is true when the caller omits it.
        /// </summary>
        void Create(IList<Curve> curves, bool setLineStyle = true);

        void SetCurvesToRecreate(IList<Curve> curves);

        void Recreate();

        void Init(Document doc);

        public bool WasLastTimeChanged { get;}

        public bool WasPossiblyEverChanged { get; }

        IList<Curve> GetCurves();

        void SetLevel(ElementId toposolidPropertiesLevelId);

        /// <summary>
        /// Both change flags are get-only, so SetWasChanged is the only member here that writes a
        /// change state.
        /// </summary>
        void SetWasChanged(bool wasChanged);

        void ResetPreview();

        void SetStyle(InnerLineStyle style);
    }
}
