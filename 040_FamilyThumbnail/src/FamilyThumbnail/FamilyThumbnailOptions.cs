/*
 * Holds the settings for a headless thumbnail run: which element types to render, the display
 * style, detail level and view direction, and where to save the images. The defaults are shaded,
 * fine detail and top view, with an empty folder path and the default-folder flag off. Unless the
 * caller turns UseDefaultFamilyThumbnailFolder on, it must set ImagesFolderPath to an existing
 * directory, or the run is rejected.
 */
namespace FamilyThumbnail
{
    using System.Collections.Generic;
    using Autodesk.Revit.DB;
    using UI.ImageCreation.ViewModel.Enums;

    public class FamilyThumbnailOptions
    {
        /// <summary>
        /// Starts empty, and SetImages(doc, options) returns an error message while it stays empty.
        /// </summary>
        private IList<ElementType> _Types = new List<ElementType>();

        public IList<ElementType> Types
        {
            get => this._Types;
            set => this._Types = value;
        }

        private DisplayStyle _DisplayStyle = DisplayStyle.Shading;

        public DisplayStyle DisplayStyle
        {
            get => this._DisplayStyle;
            set => this._DisplayStyle = value;
        }

        private ViewDetailLevel _DetailLevel = ViewDetailLevel.Fine;

        public ViewDetailLevel DetailLevel
        {
            get => this._DetailLevel;
            set => this._DetailLevel = value;
        }

        /// <summary>
        /// The run casts this value by its number to ViewProjection, so the member order here must
        /// match that enum.
        /// </summary>
        private ViewDirection _ViewDirection = ViewDirection.Top;

        public ViewDirection ViewDirection
        {
            get => this._ViewDirection;
            set => this._ViewDirection = value;
        }

        private string _ImagesFolderPath = string.Empty;

        public string ImagesFolderPath
        {
            get => this._ImagesFolderPath;
            set => this._ImagesFolderPath = value;
        }

        private bool _UseDefaultFamilyThumbnailFolder = false;

        public bool UseDefaultFamilyThumbnailFolder
        {
            get => this._UseDefaultFamilyThumbnailFolder;
            set => this._UseDefaultFamilyThumbnailFolder = value;
        }
    }
}
