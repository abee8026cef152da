/*
 * Replaces the image of one Revit ribbon button and one ribbon panel after the ribbon exists, by
 * walking the WPF visual tree of Revit's main window and writing a picture into an image visual's
 * source property through reflection. The constructor stores the target names and picture and
 * subscribes to Idling. Each Idling pass looks for the main window, keeps one SizeChanged handler
 * on it, and searches the button visuals for a ribbon item whose Id contains the split button
 * name. Writing the button image unsubscribes Idling, and the panel image is written later from
 * SizeChanged. Each handler detaches itself after its write or after any exception.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

/// <summary>
/// Подменяет изображение кнопки и панели на ленте Revit после их построения.
/// </summary>
public class SplitButtonImageChanger
{
    /// <summary>
    /// Флаги поиска свойств визуальных элементов.
    /// </summary>
    private const BindingFlags PropertyFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// Тип визуального элемента кнопки ленты.
    /// </summary>
    private const string ButtonVisualTypeName = "<button visual type>";

    /// <summary>
    /// Свойство визуального элемента, содержащее элемент ленты.
    /// </summary>
    private const string ItemPropertyName = "<item property>";

    /// <summary>
    /// Тип визуального элемента изображения кнопки.
    /// </summary>
    private const string ImageVisualTypeName = "<image visual type>";

    /// <summary>
    /// Свойство изображения, в которое записывается картинка.
    /// </summary>
    private const string ImageSourcePropertyName = "<image source property>";

    /// <summary>
    /// Тип визуального элемента панели ленты.
    /// </summary>
    private const string PanelVisualTypeName = "<panel visual type>";

    /// <summary>
    /// Тип визуального элемента изображения панели.
    /// </summary>
    private const string PanelImageVisualTypeName = "<panel image visual type>";

    /// <summary>
    /// Имя визуального элемента изображения панели.
    /// </summary>
    private const string PanelImageElementName = "<panel image element name>";

    /// <summary>
    /// Kept so OnIdling can unsubscribe itself after a successful write or an exception.
    /// </summary>
    private UIControlledApplication _application;
    /// <summary>
    /// One picture is written to both the button image and the panel image.
    /// </summary>
    private BitmapSource _picture;
    /// <summary>
    /// The two flags make each handler return at once after its write, even if the event fires
    /// again before unsubscription.
    /// </summary>
    private bool _buttonImageChanged;
    private bool _panelImageChanged;
    /// <summary>
    /// Matched as a substring of RibbonButton.Id, not as an exact name.
    /// </summary>
    private string _splitButtonName = string.Empty;
    /// <summary>
    /// Compared by exact, case-sensitive Equals against RibbonPanel.Source.Name.
    /// </summary>
    private string _panelName = string.Empty;

    /// <summary>
    /// Подписывается на простой Revit, чтобы заменить изображение кнопки.
    /// </summary>
    public SplitButtonImageChanger(UIControlledApplication uiapp, string splitButtonName, string panelName, BitmapSource picture)
    {
        // Any exception here is swallowed, so construction never throws; Idling is subscribed last
        // and stays unsubscribed if an earlier step fails.
        try
        {
            _application = uiapp;
            _splitButtonName = splitButtonName;
            _panelName = panelName;
            _picture = picture;
            // With a blank name no handler is attached, and neither image is replaced, because
            // SizeChanged is only attached from OnIdling.
            if (!string.IsNullOrWhiteSpace(splitButtonName))
            {
                _application.Idling += OnIdling;
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Ищет кнопку на ленте и заменяет её изображение.
    /// </summary>
    private void OnIdling(object sender, IdlingEventArgs args)
    {
        if (_buttonImageChanged)
        {
            return;
        }
        Window mainWindow = null;
        try
        {
            // Returns null until Revit's application window has a WPF root that is a Window, and
            // later Idling passes try again.
            mainWindow = GetMainWindow();
            if (mainWindow == null)
            {
                return;
            }
            // The panel image is set later, from SizeChanged, once the window is known. Each pass
            // that gets this far keeps exactly one handler attached.
            mainWindow.SizeChanged -= OnSizeChanged;
            mainWindow.SizeChanged += OnSizeChanged;
            List<Visual> buttons = new List<Visual>();
            // Searches the whole tree recursively and matches the full runtime type name exactly.
            FindVisuals(mainWindow, ButtonVisualTypeName, buttons);
            // If no button visual is found, the handler stays subscribed and the next Idling pass
            // searches again.
            if (!ListHelper.HasItems(buttons))
            {
                return;
            }
            foreach (Visual button in buttons)
            {
                // The item property is looked up on the runtime type, including non-public
                // members.
                PropertyInfo itemProperty = button.GetType().GetProperty(ItemPropertyName, PropertyFlags);
                if (itemProperty == null)
                {
                    continue;
                }
                Autodesk.Windows.RibbonButton ribbonButton = itemProperty.GetValue(button) as Autodesk.Windows.RibbonButton;
                // Skips items that are not RibbonButton instances and buttons whose Id does not
                // contain the configured name.
                if (ribbonButton == null || !ribbonButton.Id.Contains(_splitButtonName))
                {
                    continue;
                }
                // Takes the first image visual under this button in depth-first order.
                Visual image = FindVisual(button, ImageVisualTypeName);
                if (image == null)
                {
                    continue;
                }
                PropertyInfo sourceProperty = image.GetType().GetProperty(ImageSourcePropertyName, PropertyFlags);
                if (sourceProperty == null)
                {
                    // Ends this pass with Idling still subscribed, so the search repeats on the
                    // next pass.
                    return;
                }
                sourceProperty.SetValue(image, _picture);
                // The flag is set before unsubscribing, so an Idling call that is already queued
                // returns early.
                _buttonImageChanged = true;
                if (_application != null)
                {
                    _application.Idling -= OnIdling;
                }
                break;
            }
        }
        catch (Exception)
        {
            // After any failure both handlers are detached and _buttonImageChanged stays false, so
            // neither image is replaced later.
            if (_application != null)
            {
                _application.Idling -= OnIdling;
            }
            if (mainWindow != null)
            {
                mainWindow.SizeChanged -= OnSizeChanged;
            }
        }
    }

    /// <summary>
    /// Ищет панель на ленте и заменяет её изображение.
    /// </summary>
    private void OnSizeChanged(object sender, SizeChangedEventArgs args)
    {
        if (_panelImageChanged)
        {
            return;
        }
        // The sender is always the main window, because OnIdling attaches this handler only there.
        Window mainWindow = (Window)sender;
        try
        {
            List<Visual> panels = new List<Visual>();
            FindVisuals(mainWindow, PanelVisualTypeName, panels);
            Visual foundPanel = null;
            foreach (Visual panel in panels)
            {
                PropertyInfo itemProperty = panel.GetType().GetProperty(ItemPropertyName, PropertyFlags);
                if (itemProperty == null)
                {
                    // A panel whose type lacks the item property ends the whole search, so
                    // foundPanel stays null unless an earlier panel matched.
                    break;
                }
                // A null item, Source or Name makes the chain yield null, and GetValueOrDefault
                // treats that as no match.
                bool? isMatch = (itemProperty.GetValue(panel) as Autodesk.Windows.RibbonPanel)?.Source?.Name?.Equals(_panelName);
                if (isMatch.GetValueOrDefault())
                {
                    foundPanel = panel;
                    break;
                }
            }
            if (foundPanel == null)
            {
                // With no matching panel the handler stays attached and the search repeats on the
                // next size change.
                return;
            }
            // The image visual must match both the type name and the FrameworkElement name.
            Visual image = FindVisual(foundPanel, PanelImageVisualTypeName, PanelImageElementName);
            if (image == null)
            {
                return;
            }
            PropertyInfo sourceProperty = image.GetType().GetProperty(ImageSourcePropertyName, PropertyFlags);
            if (sourceProperty == null)
            {
                return;
            }
            // The write happens before the flag and the detach, so a failed write goes to the
            // catch with the flag still false.
            sourceProperty.SetValue(image, _picture);
            _panelImageChanged = true;
            if (mainWindow != null)
            {
                mainWindow.SizeChanged -= OnSizeChanged;
            }
        }
        catch (Exception)
        {
            // On failure the handler is detached, so the panel keeps its original image.
            if (mainWindow != null)
            {
                mainWindow.SizeChanged -= OnSizeChanged;
            }
        }
    }

    /// <summary>
    /// Главное окно Revit.
    /// </summary>
    private Window GetMainWindow()
    {
        Visual rootVisual = null;
        try
        {
            // FromHwnd returns null when no HwndSource owns the handle, and that null falls
            // through to a null window.
            HwndSource source = HwndSource.FromHwnd(Autodesk.Windows.ComponentManager.ApplicationWindow);
            rootVisual = source != null ? source.RootVisual : null;
        }
        catch
        {
            // Any exception is treated as the window being unavailable for now.
            rootVisual = null;
        }
        // A root visual that is not a Window also yields null.
        return rootVisual as Window;
    }

    /// <summary>
    /// Собирает все дочерние элементы заданного типа.
    /// </summary>
    private void FindVisuals(Visual parent, string typeName, List<Visual> result)
    {
        if (parent == null)
        {
            return;
        }
        // Pre-order depth-first walk: a match is added before its descendants and is still
        // descended into, so nested matches are also collected.
        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            Visual child = (Visual)VisualTreeHelper.GetChild(parent, i);
            // Type.ToString() gives the namespace-qualified name, so typeName must include the
            // namespace.
            if (child.GetType().ToString().Equals(typeName))
            {
                result.Add(child);
            }
            FindVisuals(child, typeName, result);
        }
    }

    /// <summary>
    /// Первый дочерний элемент заданного типа.
    /// </summary>
    private Visual FindVisual(Visual parent, string typeName)
    {
        if (parent == null)
        {
            return null;
        }
        // Returns the first pre-order match, so a deep match under an earlier child wins over a
        // later sibling.
        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            Visual child = (Visual)VisualTreeHelper.GetChild(parent, i);
            if (child.GetType().ToString().Equals(typeName))
            {
                return child;
            }
            Visual found = FindVisual(child, typeName);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// Первый дочерний элемент заданного типа и имени.
    /// </summary>
    private Visual FindVisual(Visual parent, string typeName, string elementName)
    {
        if (parent == null)
        {
            return null;
        }
        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            Visual child = (Visual)VisualTreeHelper.GetChild(parent, i);
            // An empty typeName matches any type.
            bool typeMatches = string.IsNullOrEmpty(typeName) || child.GetType().ToString() == typeName;
            bool nameMatches = string.IsNullOrEmpty(elementName);
            // A child that is not a FrameworkElement has no Name, so it matches only when
            // elementName is empty.
            FrameworkElement element = child as FrameworkElement;
            if (element != null)
            {
                nameMatches = string.IsNullOrEmpty(elementName) || element.Name == elementName;
            }
            // The non-short-circuit & evaluates both booleans, which are already computed, so the
            // result equals &&.
            if (typeMatches & nameMatches)
            {
                return child;
            }
            Visual found = FindVisual(child, typeName, elementName);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
