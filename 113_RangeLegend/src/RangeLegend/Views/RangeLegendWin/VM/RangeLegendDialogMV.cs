using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;

namespace RangeLegend.Views.RangeLegendWin.VM {
    /// <summary>
    /// Backs the dialog that picks the colour analysis shape the legend is made for. The caller
    /// reads IsSucced and SelectedItem after the dialog closes.
    /// </summary>
    public class RangeLegendDialogMV {
        public RangeLegendDialogMV(List<DirectShapeElement> data, UIApplication uiApp) {
            Items = data;
            // Starts with the first shape selected.
            SelectedItem = data.FirstOrDefault();
        }

        public List<DirectShapeElement> Items { get; }

        public DirectShapeElement SelectedItem { get; set; }

        public bool IsSucced { get; private set; }

        public RelayCommand<ICloseable> OkCommand => new RelayCommand<ICloseable>(Ok);

        public RelayCommand<ICloseable> CancelCommand => new RelayCommand<ICloseable>(Cancel);

        private void Ok(ICloseable view) {
            IsSucced = SelectedItem != null;
            view?.Close();
        }

        private void Cancel(ICloseable view) {
            view?.Close();
        }
    }
}
