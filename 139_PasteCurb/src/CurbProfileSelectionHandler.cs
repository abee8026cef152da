/*
 * Opens the curb profile selection dialog modally, owned by the Revit main window, and wraps
 * everything the dialog does in one transaction group. Execute builds a view model for the active
 * document, sets it as the window's data context, assigns the owner and shows the dialog. After
 * the dialog closes, the view model's IsSucceed decides the outcome: the group's transactions are
 * merged into one undo entry, or all of them are undone.
 */
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Entities.CurbCreationWindowNS.CurbCreationWindowEventNS;
using PasteCurb.Entities.CurbCreationWindowNS.View;

internal sealed class CurbProfileSelectionHandler : ICurbCreationWindowHandler
{
        private readonly ILocalizationService _translator;
        private Document _doc;
        private UIApplication _uiApp;

        public CurbProfileSelectionHandler(ILocalizationService translator)
        {
                _translator = translator;
        }
        /// <summary>
         /// Класс, который открывает диалоговое окно
         /// </summary>
        public void Execute(UIApplication uiApp)
        {
                _uiApp = uiApp;
                _doc = uiApp.ActiveUIDocument.Document;
                var itemsSupplier = new CurbCreationViewModel(_doc);
                var curbCreationWindow = new SelectProfileView { DataContext = itemsSupplier };
                SetParentWindow(curbCreationWindow);
                ShowCurbCreationWindow(curbCreationWindow);
        }

        private void ShowCurbCreationWindow(SelectProfileView window)
        {
                // The group starts before ShowDialog, so transactions committed while the dialog
                // is open fall under it; the using block disposes the group after it has been
                // assimilated or rolled back.
                using (var transactionGroup = new TransactionGroup(_doc))
                {
                        transactionGroup.Start(_translator.Translate2(MultiLangKey.transactGrCurbProfilesText));
                        window.ShowDialog();
                        // The cast relies on DataContext still being the CurbCreationViewModel
                        // assigned in Execute.
                        if (((CurbCreationViewModel)window.DataContext).IsSucceed)
                        {
                                transactionGroup.Assimilate();
                        }
                        else
                        {
                                transactionGroup.RollBack();
                        }
                }
        }

        private void SetParentWindow(Window window)
        {
                var windowInterop = new WindowInteropHelper(window);
                // Setting the owner through the native handle keeps the WPF dialog above the Revit
                // window.
                windowInterop.Owner = _uiApp.MainWindowHandle;
        }

        public string GetName()
        {
                return "CurbCreationWindow";
        }
}
