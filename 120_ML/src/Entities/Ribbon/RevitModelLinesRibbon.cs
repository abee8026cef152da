/*
 * Connects the ribbon and options bar to the document and refreshes isogypsum elevation text
 * notes. Elevation and offset come from two sources: ribbon text boxes and a level combo box, or
 * values kept per document by MLNewOptionBarStorage. Initialize must run first, because it hooks
 * the view, dialog and selection events and creates the ExternalEvent that this same class
 * handles. When the worksharing options dialog appears, one Idling pass raises that event, and
 * Revit then calls Execute, which updates every elevation-tagged text note in a single
 * transaction. The last active document is kept in ApplicationSettings.DocPrevious, so a switch of
 * document can close the options bar.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using ML.Entities.IsogypsumNotes;
using ML.Utils.Extensions;
using ML.NewPickObjectAndOptionsBar.Common;
using ML.Common;
using ML.NewPickObjectAndOptionsBar.View;
using ML.NewPickObjectAndOptionsBar.Handlers;
using ML.NewPickObjectAndOptionsBar.View.ViewEvents;
using IXROREL.NewPickObjectAndOptionsBar.StorageUtils;

namespace ML.Entities.Ribbon
{
    public class RevitModelLinesRibbon : IModelLinesRibbon, IExternalEventHandler
    {
        private readonly ITransactionFactory _transactionFactory;

        /// <summary>
        /// Cached value parsed from the lift-to text box when Enter is pressed there;
        /// UpdateElevetion writes it back to that box.
        /// </summary>
        private double _lineElevationValue;

        private double _lineGapValue;

        /// <summary>
        /// Created in Initialize with this object as its handler, so raising it leads Revit to call
        /// Execute.
        /// </summary>
        private ExternalEvent _updateElevationEvent;

        public RevitModelLinesRibbon(ITransactionFactory transactionFactory)
        {
            _transactionFactory = transactionFactory;
        }

        public void Initialize(UIControlledApplication application)
        {
            application.ViewActivated += Application_ViewActivated;
            application.DialogBoxShowing += Application_DialogBoxShowing;
            application.SelectionChanged += SelectionModifyTab.Application_SelectionChanged;
            _updateElevationEvent = ExternalEvent.Create(this);
        }

        /// <summary>
        /// Sums the value before the first '|' in the current level combo item and the lift-to text
        /// box value, each parsed in the given units. An empty or unparsable part counts as 0.
        /// </summary>
        public double GetDesiredElevation(Units units)
        {
            return GetLevelElevation(units) + GetElevation(units);
        }

        /// <summary>
        /// Adds the stored offset to the stored base elevation. A base of none or an unknown id
        /// contributes 0, so the result is then the offset alone.
        /// </summary>
        public double GetDesiredElevationNew(Document doc)
        {
            var levelElevationTup = GetLevelElevationNewForSet(doc);
            return levelElevationTup.Item1 + GetOffsetNew(doc);
        }

        /// <summary>
        /// Writes offset plus increment back to storage; for example, an offset of 3 and an
        /// increment of 0.5 store 3.5. Each call therefore steps the elevation once more.
        /// </summary>
        public void IncrementElevation(Document doc)
        {
            var offset = GetOffsetNew(doc);
            var increment = GetIncrementNew(doc);
            var newOffset = offset + increment;
            MLNewOptionBarStorage.StorageMLOptionsElevation(doc, newOffset, true);
        }

        private void Application_DialogBoxShowing(object sender, DialogBoxShowingEventArgs e)
        {
            // Only the worksharing options dialog starts the update; every other dialog is
            // ignored.
            if(e.DialogId != "Dialog_Revit_Worksharing_Options")
            {
                return;
            }

            var app = (UIApplication)sender;
            // Defers the work to the next idle moment rather than running it while the dialog is
            // being shown.
            app.Idling += Application_Idling;
        }

        private void Application_Idling(object sender, IdlingEventArgs e)
        {
            var app = (UIApplication)sender;
            // Unsubscribes at once, so one dialog gives at most one raise of the update event.
            app.Idling -= Application_Idling;
            var activeDoc = app.ActiveUIDocument?.Document;
            if(activeDoc == null) 
            {
                return;
            }

            _updateElevationEvent.Raise();
        }

        private void LiftToBox_EnterPressed(object sender, TextBoxEnterPressedEventArgs e)
        {
            Document doc = e.Application.ActiveUIDocument?.Document;
            if(doc == null)
            {
                return;
            }

            _lineElevationValue = GetElevation(doc.GetUnits());
        }

        /// <summary>
        /// Family documents get no options bar; it is hidden and nothing else is tracked.
        /// </summary>
        private void Application_ViewActivated(object sender, ViewActivatedEventArgs e)
        {
            Document doc = e.CurrentActiveView.Document;
            if (doc.IsFamilyDocument)
            {
                OptionsBarController.HideOptionsBar();
                return;
            }

            // Reading IsValidObject on the stored previous document is tried first; if that read
            // throws, the flag sends control to the branch that replaces the stored document with
            // the current one.
            bool isThrewException = false;
            try
            {
                if (ApplicationSettings.DocPrevious?.IsValidObject == true)
                {
                    bool? isValid = ApplicationSettings.DocPrevious?.IsValidObject;
                }
            }
            catch (Exception)
            {
                isThrewException = true;
            }
            if (!isThrewException && ApplicationSettings.DocPrevious?.IsValidObject == true)
            {
                // Only a real switch to another document resets the stored document, and it also
                // closes the options bar if the selection modify tab is on.
                if (!SubMethods.CompareDocuments(ApplicationSettings.DocPrevious, doc))
                {
                    ApplicationSettings.DocPrevious = doc;
                    if (SelectionModifyTab.IsEnabled)
                    {
                        OptionsBarController.HideOptionsBar();
                        SelectionModifyTab.IsEnabled = false;
                    }
                }
            } 
            else
            {
                // With no usable previous document, the current one is simply recorded, and the
                // options bar is left as it is.
                ApplicationSettings.DocPrevious = doc;
            }
        }


        private void OffsetFromBox_EnterPressed(object sender, TextBoxEnterPressedEventArgs e)
        {
            Document doc = e.Application.ActiveUIDocument?.Document;
            if (doc == null)
            {
                return;
            }

            _lineGapValue = GetOffset(doc.GetUnits());
        }

        /// <summary>
        /// Formats the two cached values back into the lift-to and gap text boxes as lengths in the
        /// given units.
        /// </summary>
        private void UpdateElevetion(Units units)
        {
            var studLiftTextBox = GetElevationTextBox();
            studLiftTextBox.Value = Autodesk.Revit.DB.UnitFormatUtils.Format(units, SpecTypeId.Length, _lineElevationValue, false);
            var studGapTextBox = GetGapTextBox();
            studGapTextBox.Value = Autodesk.Revit.DB.UnitFormatUtils.Format(units, SpecTypeId.Length, _lineGapValue, false);
        }

        private static double GetLevelElevation(Units units)
        {
            var levelCombobox = (ComboBox)MLAppFunc.ComboBoxFromLevel;
            // Takes the text before the first '|' of the selected item's name; for example,
            // "3.000|Level 2" gives "3.000". A missing item or name gives an empty string, which
            // parses to 0.
            string offsetElement = levelCombobox.Current?.Name?.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).DefaultIfEmpty(string.Empty).First() ?? string.Empty;
            double result = GetElevation(offsetElement, units);
            return result;
        }

        public static double GetSurveyPointElevation(Document document)
        {
            
            BasePoint surveyPoint = BasePoint.GetSurveyPoint(document);
            // Survey point Z minus its elevation parameter; for example, Z = 10 and parameter = 4
            // give 6.
            var result = surveyPoint.Position.Z - surveyPoint.get_Parameter(BuiltInParameter.BASEPOINT_ELEVATION_PARAM).AsDouble();
            return result;
        }

        public static double GetProjectBasePointElevation(Document document)
        {
            var result = BasePoint.GetProjectBasePoint(document).Position.Z;
            return result;
        }

        /// <summary>
        /// Maps the stored base level id to a pair of (elevation, key). Empty, "Самая низкая" and
        /// "None" give (0, "None"). "ProjectBasePoint" and "SurveyPoint" give that point's
        /// elevation with the same key. Any other text is parsed as an element id and returns the
        /// level's project elevation with that id, or (0, "None") if the element is not a level.
        /// </summary>
        public static (double, string) GetLevelElevationNewForCheck(Document doc)
        {
            string baseLevelId = MLNewOptionBarStorage.GetMLOptionsBaseLevelId(doc);
            if (baseLevelId == string.Empty)
            {
                return (0.0, "None");
            }
            else if (baseLevelId == "Самая низкая")
            {
                return (0.0, "None");
            }
            else if (baseLevelId == "None")
            {
                return (0.0, "None");
            }
            else if (baseLevelId == "ProjectBasePoint")
            {
                return (GetProjectBasePointElevation(doc), "ProjectBasePoint");
            }
            else if (baseLevelId == "SurveyPoint")
            {
                return (GetSurveyPointElevation(doc), "SurveyPoint");
            }

            ElementId levelId = null;
            levelId = ElementId.Parse(baseLevelId);
            Element element = doc.GetElement(levelId); //Take Element by Id(Level) and need to check that is Level
            if (element is Level lev)
            {
                double levelElevation = lev.ProjectElevation;
                return (levelElevation, baseLevelId);
            }
            else
            {
                return (0.0, "None");
            }
        }

        /// <summary>
        /// Gives the same results as GetLevelElevationNewForCheck for every stored value;
        /// GetDesiredElevationNew uses this one.
        /// </summary>
        public static (double, string) GetLevelElevationNewForSet(Document doc)
        {
            string baseLevelId = MLNewOptionBarStorage.GetMLOptionsBaseLevelId(doc);
            if (baseLevelId == string.Empty)
            {
                return (0.0, "None");
            }
            else if (baseLevelId == "Самая низкая")
            {
                return (0.0, "None");
            }
            else if (baseLevelId == "None")
            {
                return (0.0, "None");
            }
            else if (baseLevelId == "ProjectBasePoint")
            {
                return (GetProjectBasePointElevation(doc), "ProjectBasePoint");
            }
            else if (baseLevelId == "SurveyPoint")
            {
                return (GetSurveyPointElevation(doc), "SurveyPoint");
            }

            ElementId levelId = null;
            levelId = ElementId.Parse(baseLevelId);
            Element element = doc.GetElement(levelId); //Take Element by Id(Level) and need to check that is Level
            if (element is Level lev)
            {
                double levelElevation = lev.ProjectElevation;
                return (levelElevation, baseLevelId);
            }
            else
            {
                return (0.0, "None");
            }
        }

        public static double GetOffsetNew(Document doc)
        {
            double offset = MLNewOptionBarStorage.GetMLOptionsElevation(doc);
            double tt = offset;
            return tt;
        }

        private static double GetOffset(Autodesk.Revit.DB.Units units)
        {
            return GetElevation(GetGapTextBox(), units);
        }

        public static double GetIncrementNew(Document doc)
        {
            double offset = MLNewOptionBarStorage.GetMLOptionsIncrement(doc);
            double tt = offset;
            return tt;
        }

        private static double GetElevation(Autodesk.Revit.UI.TextBox textBox, Units units)
        {
            return GetElevation((textBox.Value)?.ToString() ?? string.Empty, units);
        }
        /// <summary>
        /// Replaces the culture's currency decimal separator with '.' before parsing as a length,
        /// so in a culture where that separator is ',' the text "2,5" is parsed as "2.5". A failed
        /// parse returns 0 instead of throwing.
        /// </summary>
        private static double GetElevation(string boxValueStr, Units units)
        {
            string currencySymbol = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
            return UnitFormatUtils.TryParse(units, SpecTypeId.Length, boxValueStr.Replace(currencySymbol, "."), out double result) ? result : 0;
        }
        private static double GetElevation(Units units)
        {
            return GetElevation(GetElevationTextBox(), units);
        }
        private static Autodesk.Revit.UI.TextBox GetElevationTextBox()
        {
            return (Autodesk.Revit.UI.TextBox)MLAppFunc.txtLiftTo;
        }

        private static Autodesk.Revit.UI.TextBox GetGapTextBox()
        {
            return (Autodesk.Revit.UI.TextBox)MLAppFunc.txtGap;
        }

        /// <summary>
        /// Collects every text note carrying the elevation schema. When there are none, it returns
        /// before any transaction starts; otherwise it updates each note's elevation value and
        /// commits once for all of them.
        /// </summary>
        public void Execute(UIApplication app)
        {
            Document doc = app.ActiveUIDocument.Document;

            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.WherePasses(new LogicalAndFilter(new ElementClassFilter(typeof(TextNote)), new ExtensibleStorageFilter(new Guid(ElementStoragePlugin.SchemaGuidELEVATION))));
            List<RevitTextNote> revitTextNotes = collector.ToList().Cast<TextNote>().Select(e => new RevitTextNote(e)).ToList();

            if (revitTextNotes.IsEmpty())
            {
                return;
            }
            

            using (ITransaction t = _transactionFactory.StartTransaction(doc, "Обновление изогипсы", false))
            {
                foreach (RevitTextNote text in revitTextNotes)
                {
                    text.UpdateIsogypsumElevationValue();
                }

                t.Commit();
            }
        }

        /// <summary>
        /// The name Revit shows for this external event handler.
        /// </summary>
        public string GetName()
        {
            return "Обновить отметки изогипс";
        }

    }
}
