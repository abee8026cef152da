/*
 * Shows a live Revit preview of a family symbol chosen in the view model, with the symbol placed
 * in it and the view zoomed onto it. SetViews registers the typed previewLoaded as the model's
 * SelectViewCallback. Each callback disposes the previous preview, builds a PreviewControl on the
 * view the model returns, adds it to PreviewHost, places the symbol with CreateFamily and shows
 * its name. When the control has loaded and been laid out, ZoomViewAndSelectElements selects and
 * shows the placed element, zooms to fit, then clears the selection. The fields _viewControl,
 * _model and _element carry this state between the callback and the event handlers.
 */
using FamilyThumbnail.UI.ImageCreation.ViewModel.FamilyModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Windows.Controls;
using System.Windows.Markup;
using Autodesk.Revit.DB;
using PluginLib.Utils;

namespace FamilyThumbnail.UI.ImageCreation.View.Controls
{
    /// <summary>
    /// Логика взаимодействия для SelectedFamilyInfoControl.xaml
    /// </summary>
    public partial class SelectedFamilyInfoControl
    {
        private PreviewControl _viewControl;
        private FamilySymbolModel _model;
        private Element _element;

        public SelectedFamilyInfoControl()
        {
            InitializeComponent();
        }

        private void previewLoaded(FamilySymbolModel viewModel)
        {
           // Collects the FamilySymbolModel entries among the siblings under the model's parent;
           // other child types are filtered out.
           var fItems = viewModel.Parent.Children?.Where(x => x is FamilySymbolModel).Cast<FamilySymbolModel>().ToList();


            // While the static IsSelectedParent flag is set and the parent has several symbols,
            // only the last one builds a preview. For example, with three symbols the callbacks
            // for the first two change nothing and the third replaces the preview.
            if (FamilySymbolModel.IsSelectedParent && fItems.Count > 1)
            {
                var ultemModel = fItems.LastOrDefault();
                if (ultemModel!=null)
                {
                    // Matches the callback's model to the last sibling by FamilySymbol Id, not by
                    // reference.
                    if (viewModel?.FamilySymbol?.Id == ultemModel?.FamilySymbol?.Id)
                    {
                        // Detaches and disposes the previous preview before _viewControl is
                        // reassigned, so old handlers cannot fire on the new element.
                        UnloadEvents();
                        _model = viewModel;
                        try
                        {
                            var ultemView = _model.GetView();
                            _viewControl = new PreviewControl(ultemView.Document, ultemView.Id);
                            if (_viewControl != null)
                            {
                                // Zooming and selecting wait for Loaded, because the UIView is not
                                // usable before the control is shown.
                                _viewControl.Loaded += previewLoaded;
                            }
                            PreviewHost.Children.Add(_viewControl);
                            // The placed element is stored for ZoomViewAndSelectElements to select
                            // and show.
                            _element = _model.CreateFamily(ultemView);
                            if (FamilyViewsSelector.TextBlockNameElement!=null)
                            {
                                try
                                {
                                    //Это может вызвать эксепшн
                                    FamilyViewsSelector.TextBlockNameElement.Text = _model.FamilySymbol.Name;
                                }
                                catch
                                {
                                }

                            }


                        }
                        catch (Exception e)
                        {
                            // A failure is only logged, so the host may keep a preview that has no
                            // placed element.
                            Log.LogError(e);
                        }
                    }
                }
            }
            else
            {
                // Same steps as the branch above, run for every model when no parent is selected
                // or there is at most one symbol.
                UnloadEvents();
                _model = viewModel;
                try
                {
                    var ultemView = _model.GetView();
                    _viewControl = new PreviewControl(ultemView.Document, ultemView.Id);
                    if (_viewControl != null)
                    {
                        _viewControl.Loaded += previewLoaded;
                    }
                    PreviewHost.Children.Add(_viewControl);
                    _element = _model.CreateFamily(ultemView);
                    if (FamilyViewsSelector.TextBlockNameElement != null)
                    {
                        try
                        {
                            //Это может вызвать эксепшн
                            FamilyViewsSelector.TextBlockNameElement.Text = _model.FamilySymbol.Name;
                        }
                        catch
                        {
                        }

                    }
                }
                catch (Exception e)
                {
                    Log.LogError(e);
                }

            }

         

        }

        /// <summary>
        /// Loaded handler; it shares its name with the typed callback above and differs only in its
        /// signature.
        /// </summary>
        private void previewLoaded(object sender, RoutedEventArgs e)
        {
            ZoomViewAndSelectElements();
        }

        /// <summary>
        /// Retry hook for LayoutUpdated. It does nothing until the control is loaded and has a
        /// nonzero width, then unsubscribes itself so the zoom runs once.
        /// </summary>
        private void UiView_Zoomed(object sender, EventArgs e)
        {
            if (!(_viewControl?.IsLoaded ?? false))
            {
                return;
            }
            if (!(_viewControl?.ActualWidth).Equals(0d))
            {
                _viewControl.LayoutUpdated -= UiView_Zoomed;
                ZoomViewAndSelectElements();
            }
        }

        private void ZoomViewAndSelectElements()
        {
            // If the control is not loaded or still has zero width, the work is deferred to
            // LayoutUpdated instead of being done now.
            if (_viewControl == null || !_viewControl.IsLoaded || (_viewControl?.ActualWidth).Equals(0d))
            {
                _viewControl.LayoutUpdated += UiView_Zoomed;
            }
            else
            {
                var isValidWindow = true;
                try
                {
                    // If the validity check itself throws, the whole zoom is abandoned.
                    isValidWindow = _viewControl?.UIView?.IsValidObject ?? false;
                }
                catch (Exception e)
                {
                    return;
                }
                if (isValidWindow)
                {
                    try
                    {

                        // Each Revit call below sits in its own try block, so one failure does not
                        // skip the later steps. The order is select, show, zoom to fit, clear
                        // selection.
                        if (RevitContext.ActiveUIDocument?.Selection?.IsValidObject == true &&  _element?.IsValidObject==true)
                        {
                            RevitContext.ActiveUIDocument?.Selection?.SetElementIds(new List<ElementId>() { _element.Id });
                        }

                    }
                    catch (Exception e)
                    {
                    }
                    try
                    {
                        if (RevitContext.ActiveUIDocument?.IsValidObject == true && _element?.IsValidObject == true)
                        {
                            RevitContext.ActiveUIDocument?.ShowElements(new List<ElementId>() { _element.Id });
                        }

                    }
                    catch (Exception e)
                    {
                    }
                    try
                    {
                        if (_viewControl?.UIView?.IsValidObject == true)
                        {
                            _viewControl?.UIView?.ZoomToFit();
                        }
                    }
                    catch (Exception e)
                    {
                    }
                    try
                    {
                        if (RevitContext.ActiveUIDocument?.Selection?.IsValidObject == true)
                        {
                            // Clears the temporary selection once the view has been framed.
                            RevitContext.ActiveUIDocument?.Selection?.SetElementIds(new List<ElementId>());
                        }

                    }
                    catch (Exception e)
                    {
                    }
                }

            }
        }

        /// <summary>
        /// Закрывает объект предварительного просмотра и освобождает ресурсы.
        /// </summary>
        private void UnloadEvents()
        {
            // Both handlers are removed before Dispose so a disposed control cannot call back. The
            // host is cleared even when there was no control.
            if (_viewControl != null)
            {
                _viewControl.Loaded -= previewLoaded;
                _viewControl.LayoutUpdated -= UiView_Zoomed;
                _viewControl.Dispose();
                _viewControl = null;
            }
            PreviewHost.Children.Clear();
        }

        /// <summary>
        /// Registers the callback only when DataContext is already a FamilySymbolModel; otherwise
        /// it does nothing.
        /// </summary>
        public void SetViews()
        {
            if (DataContext is FamilySymbolModel viewModels)
            {
                viewModels.SelectViewCallback = previewLoaded;

            }
        }

    }
}
