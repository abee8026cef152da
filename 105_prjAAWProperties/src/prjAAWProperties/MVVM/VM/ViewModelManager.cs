using Autodesk.Revit.DB;

namespace prjAAWProperties.MVVM.VM
{
    /// <summary>
    /// Holds the open window's view model and the values the handler builds the walls with: lengths
    /// in feet and the angle in radians, read from the window's text in the document's units, and
    /// kept in the document's storage (clAAWStorage) between runs.
    /// </summary>
    public static class ViewModelManager
    {
        private static ViewModel _viewModel;
        private static Document _doc;

        public static double SegmentLength { get; set; }
        public static double Spacing { get; set; }
        public static double RotateAngle { get; set; }
        public static bool IsJoined { get; set; }
        public static bool ConnectShortSegments { get; set; }

        /// <summary>
        /// The window's fields start from what the document stored the last time.
        /// </summary>
        public static void SetInstance(ViewModel viewModel, Document doc)
        {
            _viewModel = viewModel;
            _doc = doc;
            var storage = new clAAWStorage(doc);
            viewModel.MaximumWallLength = storage.ReadField("LenPoint", string.Empty);
            viewModel.SecondHordeLength = storage.ReadField("PointString", "0");
            viewModel.RotateAngle = storage.ReadField("RotateAngle", "0");
            viewModel.IsMergeHords = storage.ReadBoolField("ConnectShortSegments", false);
            var joined = storage.ReadBoolField("IsJoined", true);
            foreach (var item in viewModel.ComboBoxItems)
                if ((item.Type == Common.JoinStatusType.Allow) == joined)
                    viewModel.SelectedItem = item;
        }

        public static double GetFeetHordeLength() => _viewModel.GetValidData(_viewModel.MaximumWallLength, (int)InternalUnitType.Length) ?? 0;

        public static double GetFeetSecondHordeLength() => _viewModel.GetValidData(_viewModel.SecondHordeLength, (int)InternalUnitType.Length) ?? 0;

        public static double GetRotateAngle() => _viewModel.GetValidData(_viewModel.RotateAngle, (int)InternalUnitType.Angle) ?? 0;

        public static bool GetIsMergeHords() => _viewModel.IsMergeHords;

        public static void SaveToStorage()
        {
            var storage = new clAAWStorage(_doc);
            using (var transaction = new Transaction(_doc, "AAW settings"))
            {
                transaction.Start();
                storage.WriteField("LenPoint", _viewModel.MaximumWallLength);
                storage.WriteField("PointString", _viewModel.SecondHordeLength);
                storage.WriteField("RotateAngle", _viewModel.RotateAngle);
                storage.WriteBoolField("IsJoined", IsJoined);
                storage.WriteBoolField("ConnectShortSegments", ConnectShortSegments);
                transaction.Commit();
            }
        }
    }
}
