// Stand-in for the host (Revit API): edits an appearance asset element's asset; Commit writes the edited copy back.
using System;

namespace Autodesk.Revit.DB.Visual
{
    public class AppearanceAssetEditScope : IDisposable
    {
        private readonly Document _document;
        private Asset _editable;
        private AppearanceAssetElement _element;

        public AppearanceAssetEditScope(Document document)
        {
            _document = document;
        }

        /// <summary>Ends the edit without writing the edited copy back.</summary>
        public void Cancel()
        {
            _editable = null;
        }

        public void Commit(bool updateAssetVisuals)
        {
            _element.RenderingAsset = _editable;
        }

        public void Dispose() { }

        public Asset Start(ElementId assetElementId)
        {
            _element = (AppearanceAssetElement)_document.GetElement(assetElementId);
            _editable = _element.RenderingAsset.Copy();
            return _editable;
        }
    }
}
