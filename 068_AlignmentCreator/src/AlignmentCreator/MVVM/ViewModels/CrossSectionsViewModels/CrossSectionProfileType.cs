/*
 * Plain data holder for one cross-section profile entry: display name, profile type, family symbol
 * id, icon key and flags for enabled and header rows. It raises no change notifications, so a
 * bound view does not refresh after a later property change. Defaults are empty strings,
 * ProfileType.None, an invalid element id, enabled and not a header.
 */
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using AlignmentCreator.Common.Data.Enums;

namespace AlignmentCreator.MVVM.ViewModels.CrossSectionsViewModels
{
    public class CrossSectionProfileType
    {
        public CrossSectionProfileType()
        {
        }

        private string _profileTypeName = string.Empty;
        private ProfileType _profileType = ProfileType.None;
        /// <summary>
        /// Stays InvalidElementId until a family symbol is assigned.
        /// </summary>
        private ElementId _familySymbolId = ElementId.InvalidElementId;
        private bool _isEnabled = true;
        private bool _isHeader = false;
        private string _iconKey = string.Empty;

        public string ProfileTypeName
        {
            get { return _profileTypeName; }
            set { _profileTypeName = value; }
        }

        public ProfileType ProfileType
        {
            get { return _profileType; }
            set { _profileType = value; }
        }

        public ElementId FamilySymbolId
        {
            get { return _familySymbolId; }
            set { _familySymbolId = value; }
        }
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }
        public bool IsHeader
        {
            get { return _isHeader; }
            set { _isHeader = value; }
        }
        public string IconKey
        {
            get { return _iconKey; }
            set { _iconKey = value; }
        }
    }
}
