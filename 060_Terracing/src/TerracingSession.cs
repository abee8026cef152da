/*
 * Collects the terracing inputs into static fields that the rest of the command shares: the target
 * elements, a category, an element type and four lengths. TryCollectInput shows the settings
 * dialog and takes the elements from the current selection, or asks the user to pick them. It then
 * reads the category, type and lengths from the dialog, and needs RevitContext initialized first.
 * The category is the combo box index cast straight to ProductCategory, so the item order must
 * follow the enum's order. Reset restores the defaults between runs.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.Linq;
using Terracing.Entities;

static class TerracingSession
{
    //вынесено в статику
    public static List<Element> SelectedElements = new List<Element>();
    public static ProductCategory Category = ProductCategory.Floor;
    public static ElementType DefaultElementType = null;
    public static double TerracingStep = 0.0;
    public static double HeightRoundOff = 0.0;
    public static double OffsetFromStepElevation = 0.0;
    public static double Overlapping = 0.0;

    public static void Reset()
    {
        //resets the variableValue back to its default
        SelectedElements = new List<Element>();
        Category = ProductCategory.Floor;
        DefaultElementType = null;
        TerracingStep = 0.0;
        HeightRoundOff = 0.0;
        OffsetFromStepElevation = 0.0;
        Overlapping = 0.0;
    }

    public static bool TryCollectInput()
    {
        Terracing.Interface.WindowSettings windowSettings = new Terracing.Interface.WindowSettings();
        WindowExtensions.SetWindowOwnerAndPosition(RevitContext.UiApplication, windowSettings);
        windowSettings.ShowDialog();

        //если пользователь отменил работу плагина, то false
        bool cancel = !windowSettings.ContinueTerracing;
        // Cancelling leaves every field as it was.
        if (cancel)
        {
            return false;
        }

        #region
        try
        {
            //получение коллекции выбранных пользователем объектов
            // filter currently selected elements
            List<Element> selectedElements = RevitContext.UiDocument.Selection.GetElementIds()
                .Select(e => RevitContext.ActiveDocument.GetElement(e)).ToList();
            // Only elements that pass ElementRecognition.IsAcceptableElement count; if none
            // remain, the user must pick new ones.
            selectedElements = selectedElements.Where(ElementRecognition.IsAcceptableElement).ToList();

            if (!CollectionHelpers.HasItems(selectedElements))
            {
                UIDocument uiDocument = RevitContext.UiDocument;
                if (uiDocument != null)
                {
                    ViewExtensions.ActivateSupportedView(uiDocument);
                }

                // Picked elements are not run through IsAcceptableElement; only the pick filter
                // limits them.
                SelectedElements = RevitContext.UiDocument.Selection.PickObjects(ObjectType.Element, new FloorSelection.FloorTopographyFilter(), LanguageResources.Translate("F000013_RoomTypes"))
                .Select(e => RevitContext.ActiveDocument.GetElement(e)).ToList();
            }
            else
            {
                SelectedElements = selectedElements;
            }

            //Выбор категории (пола, потолка, фундамента) 
            Category = (ProductCategory)windowSettings.cbxCategory.SelectedIndex;

            //Выбор типа
            DefaultElementType = new FilteredElementCollector(RevitContext.ActiveDocument)
                .WhereElementIsElementType()
                .OfClass(typeof(ElementType)).Cast<ElementType>()
                .Where(p => windowSettings.GetFloorClass(p))
                .First();

            #region
            //шаг террасирования
            double value = 0.0;
            // The same variable is reused for all four fields and reset before each, so a field
            // whose text fails to parse gets 0.0.
            RevitContext.Connector.TryParse(windowSettings.txbTerracingStep.Text, RevitContext.Units, default(InternalUnitType), ref value);
            TerracingStep = value;

            //округление высоты
            value = 0.0;
            RevitContext.Connector.TryParse(windowSettings.txbHeightRoundOff.Text, RevitContext.Units, default(InternalUnitType), ref value);
            HeightRoundOff = value;

            //отступ от уровня ступени
            value = 0.0;
            RevitContext.Connector.TryParse(windowSettings.txbOffsetFromStepElevation.Text, RevitContext.Units, default(InternalUnitType), ref value);
            OffsetFromStepElevation = value;

            //наложение
            value = 0.0;
            RevitContext.Connector.TryParse(windowSettings.txbOverlapping.Text, RevitContext.Units, default(InternalUnitType), ref value);
            Overlapping = value;
            #endregion

        }
        catch
        {
            // Any exception in the block, such as First() finding no matching element type,
            // returns false, while fields assigned before the failure, such as SelectedElements,
            // keep their new values.
            return false;
        }

        return true;
        #endregion
    }
}
