#nullable disable
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Interop;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using CheckMulti;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using MultiLan;
using WindowLocationProviderNS;
using BitmapSizeOptions = System.Windows.Media.Imaging.BitmapSizeOptions;
using DialogResult = System.Windows.Forms.DialogResult;
using ImageSource = System.Windows.Media.ImageSource;
using Int32Rect = System.Windows.Int32Rect;

namespace prjNumberArray;

[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class clNumberArray : IExternalCommand, IExternalCommandAvailability
{
    /// <summary>
    /// Name of the parameter an element must have to be accepted by the category branches of the
    /// selection filter, SetnewelsByCrv and NumberMarkParameter; duplicate checking in
    /// NumberMarkParameter runs only when the form's EditableParameter equals this name.
    /// </summary>
    public static string parMarkName;

    /// <summary>
    /// Used as the registry section from which Execute reads the text note type name for new notes.
    /// </summary>
    private string _toolName;

    /// <summary>
    /// Active document captured in Execute; the helpers and event handlers work on this field
    /// rather than on the document of their UIDocument argument.
    /// </summary>
    public Document Doc;

    /// <summary>
    /// Replaced by the form's NumberingInfo when the dialog is confirmed; when the form is skipped
    /// the constructor's default instance is used, with only its SelectionType set.
    /// </summary>
    public clNumberArrayInfo Info;

    /// <summary>
    /// Collects the ids of every element added while OnDocumentChanged is subscribed; the last
    /// entry is treated as the line just placed.
    /// </summary>
    private List<ElementId> _addedElIds;

    public UIApplication uiApp;

    /// <summary>
    /// Active UIDocument used for selections and passed to the form and to ClExperiment.
    /// </summary>
    private UIDocument _selectUndoingDoc;

    /// <summary>
    /// Numeric counter for the next label; filled by setAdditionalAndStringAdditional from Info and
    /// written back after each element in changeLine.
    /// </summary>
    public double additionalLine;

    /// <summary>
    /// Text form of the counter, stepped instead of additionalLine when the display mode is letters
    /// or formatted numbers.
    /// </summary>
    public string stringadditionalLine;

    /// <summary>
    /// Elements gathered in order along a placed or given curve; changeLine labels them in this
    /// list order.
    /// </summary>
    public List<Element> newels;

    /// <summary>
    /// When true, a label clash with an existing name or value is resolved without asking; it
    /// becomes true when the user ticks the checkbox in the conflict dialog.
    /// </summary>
    public bool isRename;

    public clNumberArray()
    {
        _toolName = "clNumberArray";
        Info = new clNumberArrayInfo();
        _addedElIds = new List<ElementId>();
        newels = new List<Element>();
        isRename = false;
    }

    /// <summary>
    /// Entry point called by Revit. Results: Cancelled when the form is dismissed or the line mode
    /// is aborted through SubEnd, otherwise Succeeded, including when the click loop ends because
    /// the user pressed Escape.
    /// </summary>
    public Result Execute(
        ExternalCommandData commandData,
        ref string message,
        ElementSet elements)
    {
        uiApp = commandData.Application;
        Application application = uiApp.Application;
        _selectUndoingDoc = uiApp.ActiveUIDocument;
        Doc = uiApp.ActiveUIDocument.Document;
        ICollection<ElementId> selectedIds = _selectUndoingDoc.Selection.GetElementIds();
        _ = Doc.ActiveView;
        string versionNumber = uiApp.Application.VersionNumber;
        bool colorFound = false;
        // colorFound is filled by the call but not read here; colorLine is the colour used for
        // every highlight override this command applies.
        Color colorLine = GraphicsOverrides.ReadColorSetting(versionNumber, ref colorFound);
        // While the cached name is empty, a reference plane is created in a transaction that is
        // rolled back, only to learn the name Revit gives a new plane; InOurTransaction later
        // compares transaction names against this cached value.
        if (string.IsNullOrEmpty(RevitCurveHelpers.EmptyText))
        {
            Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(Doc, TranslatorProvider.GetTranslator().Translate("Пройдите по Ribbon"));
            transaction.Start();
            XYZ normal = new XYZ(1.0, 0.0, 0.0);
            XYZ bubbleEnd = new XYZ(-5.0, 0.0, 0.0);
            XYZ xyz = new XYZ(0.0, 0.0, 1.0);
            ReferencePlane referencePlane = Doc.Create.NewReferencePlane(normal, bubbleEnd, xyz, Doc.ActiveView);
            RevitCurveHelpers.EmptyText = referencePlane.Name;
            // Rolling back means the plane never stays in the model; only its name survives, in
            // the static EmptyText.
            transaction.RollBack();
        }
        // GetSketchAxisName runs inside a transaction that is always rolled back, so any model
        // change it makes is undone and only the returned name is kept in NumberSet.ZAxis.
        Autodesk.Revit.DB.Transaction transaction1 = new Autodesk.Revit.DB.Transaction(Doc, TranslatorProvider.GetTranslator().Translate("ZAxis"));
        transaction1.Start();
        RevitCurveHelpers.NumberSet.ZAxis = CurveHelper.GetSketchAxisName(Doc);
        transaction1.RollBack();
        NumberingForm numberingForm = new NumberingForm(_selectUndoingDoc, selectedIds)
        {
            Location = WindowLocationProvider.GetLocationPoint(uiApp)
        };
        // isShowForm is false only when earlier code asked for the next run to skip the form; the
        // else branch turns it back on so the run after that shows the form again.
        if (RevitCurveHelpers.NumberSet.isShowForm)
        {
            if (numberingForm.ShowDialog() == DialogResult.OK)
            {
                // A fresh clNASet drops the state of any earlier run, including ic and the saved
                // overrides, so the line mode starts with its first launch.
                RevitCurveHelpers.NumberSet = new clNASet();
                // The handlers are added only on this path; when the form is skipped, no handlers
                // are added in this run.
                application.DocumentChanged += OnAppDocumentChanged;
                uiApp.Idling += OnIdling;
                Info = numberingForm.NumberingInfo;
                // Derives the numeric and text counters from the confirmed options before they are
                // copied into the shared settings.
                mdlTextDisplay.setAdditionalAndStringAdditional(Info, ref additionalLine, ref stringadditionalLine);
                RevitCurveHelpers.NumberSet.Increment = Info.Increment;
                RevitCurveHelpers.NumberSet.Prefix = Info.Prefix;
                RevitCurveHelpers.NumberSet.Suffix = Info.Suffix;
                RevitCurveHelpers.NumberSet.PreStartValue = Info.PreStartValue;
                RevitCurveHelpers.NumberSet.StartValue = Info.StartValue;
                RevitCurveHelpers.NumberSet.additionalLine = additionalLine;
                RevitCurveHelpers.NumberSet.stringadditionalLine = stringadditionalLine;
                RevitCurveHelpers.NumberSet.EditableParameter = Info.EditableParameter;
                RevitCurveHelpers.NumberSet.SelectElementType = numberingForm.TypeComboBox().Text;
                RevitCurveHelpers.NumberSet.Format = Info.Format;
                // A null ic makes the line branch below call launch directly instead of
                // reselecting along a stored curve.
                RevitCurveHelpers.NumberSet.ic = null;
            }
            else
            {
                // Constructs clCheck as every exit does, here with the Storage.dll path appended
                // to the assembly location.
                new clCheck(commandData.Application, Assembly.GetExecutingAssembly().Location + "\\Storage.dll");
                return Result.Cancelled;
            }
        }
        else
        {
            // Skipping the form leaves NumberSet from the previous run in place, so a stored ic is
            // reused by the line branch.
            RevitCurveHelpers.NumberSet.isShowForm = true;
            // Forces the line mode, because Info is still the default instance and has no
            // selection type of its own.
            Info.SelectionType = TranslatorProvider.GetTranslator().Translate("По точкам");
        }
        // Reads a stored text type name; an empty value keeps the document's default text note
        // type.
        string fontName = RegistryHelper.ReadStringValue("Шрифт внутри рамки", _toolName, string.Empty);
        TextNoteType font = null;
        if (!string.IsNullOrEmpty(fontName))
        {
            // Match is case-insensitive under the current culture, and the first match wins when
            // several types share the name.
            font = new FilteredElementCollector(Doc).OfClass(typeof(TextNoteType)).WhereElementIsElementType().Cast<TextNoteType>()
                .Where(textNoteType => textNoteType.Name.Equals(fontName, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
        }
        ElementId defaultElementTypeId = Doc.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);
        if (!Information.IsNothing(font))
        {
            defaultElementTypeId = font.Id;
        }
        TextNoteOptions option = new TextNoteOptions(defaultElementTypeId);
        // Computed again here because the skip-form branch never ran the earlier call.
        mdlTextDisplay.setAdditionalAndStringAdditional(Info, ref additionalLine, ref stringadditionalLine);
        // Each mode runs inside a TransactionGroup that Assimilate merges, so the whole run
        // appears as one undo step.
        if (Info.SelectionType == TranslatorProvider.GetTranslator().Translate("Подтвердить"))
        {
            Autodesk.Revit.DB.TransactionGroup transactionGroup = new Autodesk.Revit.DB.TransactionGroup(Doc);
            transactionGroup.Start(TranslatorProvider.GetTranslator().Translate("Нумерация Обозначения"));
            NumberByClick(_selectUndoingDoc, uiApp, Info, option, colorLine);
            transactionGroup.Assimilate();
        }
        else if (Info.SelectionType == TranslatorProvider.GetTranslator().Translate("По точкам"))
        {
            Autodesk.Revit.DB.TransactionGroup transactionGroup = new Autodesk.Revit.DB.TransactionGroup(Doc);
            transactionGroup.Start(TranslatorProvider.GetTranslator().Translate("Нумерация Обозначения"));
            // This name is one InOurTransaction recognises, so committing it only marks the
            // highlight for reset and does not end the session.
            Autodesk.Revit.DB.Transaction transaction2 = new Autodesk.Revit.DB.Transaction(Doc, "mdlSymGen iu");
            transaction2.Start();
            ClExperiment experiment = new ClExperiment();
            // With no stored curve, launch starts the interactive line step; otherwise elements
            // along the stored curve are highlighted first.
            if (Information.IsNothing(RevitCurveHelpers.NumberSet.ic))
            {
                SubTransaction subTransaction = new SubTransaction(Doc);
                subTransaction.Start();
                experiment.launch(_selectUndoingDoc, uiApp);
                subTransaction.Commit();
            }
            else
            {
                SubTransaction subTransaction = new SubTransaction(Doc);
                subTransaction.Start();
                // Returns override settings keyed by the ids of the elements found along ic.C,
                // drawn with colorLine.
                Dictionary<ElementId, OverrideGraphicSettings> dictionary = experiment.SelectLine(Doc, uiApp, RevitCurveHelpers.NumberSet.ic.C, colorLine);
                // IsEnabled is set by SubEnd; it reports here that the user cancelled a conflict
                // dialog during SelectLine, so every level of the transaction stack is rolled back
                // and the flag is cleared for the next run.
                if (RevitCurveHelpers.IsEnabled)
                {
                    RevitCurveHelpers.IsEnabled = false;
                    subTransaction.RollBack();
                    transaction2.RollBack();
                    transactionGroup.RollBack();
                    new clCheck(commandData.Application, Assembly.GetExecutingAssembly().Location + "\\Storage.dll");
                    return Result.Cancelled;
                }
                if (dictionary.Count > 0)
                {
                    new Dictionary<ElementId, OverrideGraphicSettings>();
                    // Each new id is stored with its current overrides only the first time it is
                    // seen, so OnIdling later restores the look it had before any highlight.
                    int num = dictionary.Count - 1;
                    for (int i = 0; i <= num; i = checked(i + 1))
                    {
                        ElementId elementId = dictionary.Keys.ElementAtOrDefault(i);
                        if (!RevitCurveHelpers.NumberSet.AllElemsSelectedByLine.ContainsKey(elementId))
                        {
                            RevitCurveHelpers.NumberSet.AllElemsSelectedByLine.Add(elementId, Doc.ActiveView.GetElementOverrides(elementId));
                        }
                    }
                    try
                    {
                        // Paints every element collected so far, not only the newly found ones; a
                        // failure here is swallowed and the run continues.
                        GraphicsOverrides.ApplyOverride(Doc, RevitCurveHelpers.NumberSet.AllElemsSelectedByLine, GraphicsOverrides.CreateSolidOverride(Doc, colorLine));
                    }
                    catch (Exception ex)
                    {
                        ProjectData.SetProjectError(ex);
                        ProjectData.ClearProjectError();
                    }
                }
                subTransaction.Commit();
                // launch runs after the subtransaction commits but while transaction2 is still
                // open.
                experiment.launch(_selectUndoingDoc, uiApp);
            }
            transaction2.Commit();
            transactionGroup.Assimilate();
        }
        else
        {
            // Any other selection type label falls through to numbering a picked set of elements.
            Autodesk.Revit.DB.TransactionGroup transactionGroup = new Autodesk.Revit.DB.TransactionGroup(Doc);
            transactionGroup.Start(TranslatorProvider.GetTranslator().Translate("Нумерация Обозначения"));
            Autodesk.Revit.DB.Transaction transaction2 = new Autodesk.Revit.DB.Transaction(Doc, "Компоновка обозначений по нажатию");
            transaction2.Start();
            NumberSelectedElements(_selectUndoingDoc, uiApp, Info, option);
            transaction2.Commit();
            transactionGroup.Assimilate();
        }
        // The success path constructs clCheck with the plain assembly location.
        new clCheck(commandData.Application, Assembly.GetExecutingAssembly().Location);
        return Result.Succeeded;
    }

    /// <summary>
    /// Runs when Revit is idle. It does nothing until a change from one of the command's own
    /// transactions has set bEraseOverride, then clears that flag and restores the saved overrides
    /// in its own transaction.
    /// </summary>
    private void OnIdling(object sender, IdlingEventArgs args)
    {
        if (!RevitCurveHelpers.NumberSet.bEraseOverride)
        {
            return;
        }
        RevitCurveHelpers.NumberSet.bEraseOverride = false;
        Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(Doc, TranslatorProvider.GetTranslator().Translate("Удалить подсветку"));
        try
        {
            transaction.Start();
            // Writes back the overrides recorded when each element was first highlighted; a
            // failure is swallowed so the end-of-session check below still runs.
            GraphicsOverrides.ApplyOverrides(Doc, RevitCurveHelpers.NumberSet.AllElemsSelectedByLine);
            transaction.Commit();
        }
        catch (Exception ex)
        {
            ProjectData.SetProjectError(ex);
            ProjectData.ClearProjectError();
        }
        // Until a change from another transaction has set isEnd, both handlers stay subscribed for
        // the next cycle.
        if (!RevitCurveHelpers.NumberSet.isEnd)
        {
            return;
        }
        // Clears the shared settings so the next run starts fresh.
        RevitCurveHelpers.NumberSet = new clNASet();
        Application application = null;
        // For the Idling event the sender is the UIApplication, so the first test supplies the
        // Application whose DocumentChanged subscription is removed.
        if (sender is UIApplication uiApplication)
        {
            application = uiApplication.Application;
        }
        else if (sender is Application application1)
        {
            application = application1;
        }
        uiApp.Idling -= OnIdling;
        application.DocumentChanged -= OnAppDocumentChanged;
    }

    private void OnTransactionCommitted(object sender, Autodesk.Revit.DB.Events.DocumentChangedEventArgs args)
    {
        RevitCurveHelpers.EmptyText = args.GetTransactionNames().FirstOrDefault().ToString();
    }

    /// <summary>
    /// Sorts each document change by the name of its first transaction: the command's own names
    /// request a highlight reset on the next idle, any other name marks the session as ended.
    /// </summary>
    private void OnAppDocumentChanged(object sender, Autodesk.Revit.DB.Events.DocumentChangedEventArgs args)
    {
        try
        {
            // A change with no transaction name makes FirstOrDefault return null and ToString
            // throw; the catch swallows it, so such a change sets neither flag.
            if (InOurTransaction(args.GetTransactionNames().FirstOrDefault().ToString()))
            {
                RevitCurveHelpers.NumberSet.bEraseOverride = true;
            }
            else
            {
                RevitCurveHelpers.NumberSet.isEnd = true;
            }
        }
        catch (Exception ex)
        {
            ProjectData.SetProjectError(ex);
            _ = ex.Message;
            ProjectData.ClearProjectError();
        }
    }

    /// <summary>
    /// Returns true when the name equals the cached reference plane name, the fixed name used by
    /// the line mode, or one of three translated labels. The comparison is case-sensitive and
    /// culture-aware, and any exception yields false.
    /// </summary>
    public bool InOurTransaction(string sTransactionName)
    {
        try
        {
            if (string.Compare(sTransactionName, RevitCurveHelpers.EmptyText, false) == 0)
            {
                return true;
            }
            if (string.Compare(sTransactionName, TranslatorProvider.GetTranslator().Translate("Сбросить"), false) == 0)
            {
                return true;
            }
            if (string.Compare(sTransactionName, TranslatorProvider.GetTranslator().Translate("Удалить подсветку"), false) == 0)
            {
                return true;
            }
            if (string.Compare(sTransactionName, "mdlSymGen iu", false) == 0)
            {
                return true;
            }
            if (string.Compare(sTransactionName, TranslatorProvider.GetTranslator().Translate("Удалить выделение"), false) == 0)
            {
                return true;
            }
        }
        catch (Exception ex)
        {
            ProjectData.SetProjectError(ex);
            ProjectData.ClearProjectError();
        }
        return false;
    }

    /// <summary>
    /// Loads the helper family if the document lacks it and lets the user place instances. While
    /// placement runs, OnDocumentChanged collects the elements each placed line crosses; changeLine
    /// then labels them, and every instance of the family and the family itself are deleted.
    /// </summary>
    private void NumberByPlacedLine(UIDocument uiDocument, UIApplication uiApplication)
    {
        FilteredElementCollector filteredElementCollector = new FilteredElementCollector(uiDocument.Document);
        List<Family> list = filteredElementCollector.OfClass(typeof(Family)).Cast<Family>().Where(family => family.Name == "mdlSymGen iu").ToList();
        // The family file is looked for next to the assembly under a name built from the Revit
        // version, for example version 2022 gives "mdlSymGen iu2022_test.rfa"; if that file is
        // missing, "_test.rfa" in the same folder is used.
        if (list.Count == 0)
        {
            string location = Assembly.GetExecutingAssembly().Location;
            // Removing the module file name from the full assembly path leaves its folder, to
            // which the file name is then joined.
            location = Microsoft.VisualBasic.Strings.Replace(location, Assembly.GetExecutingAssembly().ManifestModule.Name, string.Empty);
            location = Path.Combine(location, "mdlSymGen iu" + uiApplication.Application.VersionNumber + "_test.rfa");
            if (!File.Exists(location))
            {
                location = Assembly.GetExecutingAssembly().Location;
                location = Microsoft.VisualBasic.Strings.Replace(location, Assembly.GetExecutingAssembly().ManifestModule.Name, string.Empty);
                location = Path.Combine(location, "_test.rfa");
            }
            Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(Doc, "Создать");
            transaction.Start();
            uiDocument.Document.LoadFamily(location, out Family fam);
            transaction.Commit();
            list.Clear();
            list.Add(fam);
        }
        // Only the first type of the family is offered for placement.
        FamilySymbol element = (FamilySymbol)uiDocument.Document.GetElement(list[0].GetFamilySymbolIds().ElementAtOrDefault(0));
        newels = new List<Element>();
        new PromptForFamilyInstancePlacementOptions();
        uiApplication.Application.DocumentChanged += OnDocumentChanged;
        try
        {
            // Placement ends when the user cancels, which throws; the exception is swallowed so
            // the collected elements are still labelled.
            uiDocument.PromptForFamilyInstancePlacement(element);
        }
        catch (Exception ex)
        {
            ProjectData.SetProjectError(ex);
            _ = ex.Message;
            ProjectData.ClearProjectError();
        }
        // Unsubscribed before labelling, so the edits made by changeLine are not treated as new
        // lines.
        uiApplication.Application.DocumentChanged -= OnDocumentChanged;
        changeLine();
        List<FamilyInstance> list2 = new FilteredElementCollector(uiDocument.Document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
            .Where(instance => instance.Symbol.FamilyName == "mdlSymGen iu").ToList();
        _ = list2.Count;
        Autodesk.Revit.DB.Transaction transaction1 = new Autodesk.Revit.DB.Transaction(Doc, "123");
        transaction1.Start();
        // Iterates from the end so deletions do not shift the indexes still to be visited.
        for (int num = list2.Count - 1; num >= 0; num = checked(num + -1))
        {
            Doc.Delete(list2[num].Id);
        }
        // The family is deleted after its instances, in the same transaction.
        Doc.Delete(list[0].Id);
        transaction1.Commit();
    }

    /// <summary>
    /// Labels the elements in newels in list order, using the counters reset from Info at the start
    /// of each call. Each helper receives the counter as a string and returns the stepped value,
    /// which is parsed back into additionalLine. Category elements that could not take the
    /// parameter are collected into one dialog shown at the end.
    /// </summary>
    public void changeLine()
    {
        bool flag = false;
        mdlTextDisplay.setAdditionalAndStringAdditional(Info, ref additionalLine, ref stringadditionalLine);
        foreach (Element newel in newels)
        {
            Element element = newel;
            try
            {
                // Display mode and label are recomputed for every element from the current
                // counters, so the element after a counter of 3 with increment 1 gets the label
                // built from 4.
                mdlTextDisplay.EnTextDisplay enTextDisplay = mdlTextDisplay.GetEnTextDisplay(Info);
                string elName = mdlTextDisplay.GetElName(Info, additionalLine, stringadditionalLine);
                // The double counter travels as a string so the helpers share one by-ref
                // signature; the parse after the switch restores it.
                string value = Conversions.ToString(additionalLine);
                switch (Info.SelectElementType)
                {
                    case var _ when Info.SelectElementType == TranslatorProvider.GetTranslator().Translate("Текст"):
                        NumberTextNote(uiApp, enTextDisplay, ref value, ref stringadditionalLine, elName, null, ref element);
                        break;
                    case var _ when Info.SelectElementType == TranslatorProvider.GetTranslator().Translate("Оси"):
                        // The grid, level and room helpers receive the isRename field by ref, so
                        // one ticked conflict dialog stops the questions for the rest of the list.
                        NumberGrid(Info, enTextDisplay, ref value, ref stringadditionalLine, elName, null, ref element, ref isRename);
                        break;
                    case var _ when Info.SelectElementType == TranslatorProvider.GetTranslator().Translate("Уровни"):
                        NumberLevel(_selectUndoingDoc, uiApp, Info, enTextDisplay, ref value, ref stringadditionalLine, elName, null, ref element, ref isRename);
                        break;
                    case var _ when Info.SelectElementType == TranslatorProvider.GetTranslator().Translate("Помещения созданные"):
                        NumberRoom(_selectUndoingDoc, uiApp, Info, enTextDisplay, ref value, ref stringadditionalLine, elName, null, ref element, ref isRename);
                        break;
                    default:
                        // Starting each element with false makes NumberMarkParameter only raise
                        // the flag instead of showing its own dialog; the flag is then kept for
                        // the dialog after the loop.
                        bool flag2 = false;
                        NumberMarkParameter(_selectUndoingDoc, uiApp, Info, enTextDisplay, ref value, ref stringadditionalLine, elName, null, ref element, ref isRename, ref flag2);
                        if (!flag && flag2)
                        {
                            flag = true;
                        }
                        break;
                }
                additionalLine = Conversions.ToDouble(value);
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
                // Any exception, including SubEnd's when a conflict dialog is cancelled, stops the
                // loop, leaving the remaining elements unlabelled.
                break;
            }
        }
        if (flag)
        {
            TaskDialog.Show(TranslatorProvider.GetTranslator().Translate("Изменение параметра"), TranslatorProvider.GetTranslator().Translate("В одном или нескольких элементах невозможно изменить параметр."));
        }
        // Regenerates only when there are pending changes and a transaction is open.
        if (Doc.IsModified & Doc.IsModifiable)
        {
            Doc.Regenerate();
        }
    }

    /// <summary>
    /// Subscribed during family placement. For every change that adds elements, the last added
    /// element is taken as the new line; if it has a LocationCurve, the elements of the chosen kind
    /// that it crosses are appended to newels, ordered by distance from the curve's start point.
    /// </summary>
    public void OnDocumentChanged(object sender, Autodesk.Revit.DB.Events.DocumentChangedEventArgs e)
    {
        XYZ point = null;
        // Changes that only modify or delete elements are ignored.
        if (!(e.GetAddedElementIds().Count > 0))
        {
            return;
        }
        _addedElIds.AddRange(e.GetAddedElementIds());
        // Ids from earlier changes stay in _addedElIds, so only the newest id is looked at.
        Element element = Doc.GetElement(_addedElIds[checked(_addedElIds.Count - 1)]);
        LocationCurve locationCurve = element.Location as LocationCurve;
        if (Information.IsNothing(locationCurve))
        {
            return;
        }
        FilteredElementCollector source = new FilteredElementCollector(Doc);
        List<Element> list = new List<Element>();
        string selectElementType = Info.SelectElementType;
        switch (selectElementType)
        {
            case var _ when selectElementType == TranslatorProvider.GetTranslator().Translate("Текст"):
                ElementClassFilter elementClassFilter1 = new ElementClassFilter(typeof(TextNote));
                source.WherePasses(elementClassFilter1);
                list = source.ToList();
                break;
            case var _ when selectElementType == TranslatorProvider.GetTranslator().Translate("Оси"):
                ElementClassFilter elementClassFilter2 = new ElementClassFilter(typeof(Grid));
                source.WherePasses(elementClassFilter2);
                list = source.ToList();
                break;
            case var _ when selectElementType == TranslatorProvider.GetTranslator().Translate("Уровни"):
                ElementClassFilter elementClassFilter3 = new ElementClassFilter(typeof(Level));
                source.WherePasses(elementClassFilter3);
                list = source.ToList();
                break;
            case var _ when selectElementType == TranslatorProvider.GetTranslator().Translate("Помещения созданные"):
                ElementClassFilter elementClassFilter4 = new ElementClassFilter(typeof(SpatialElement));
                source.WherePasses(elementClassFilter4);
                list = source.ToList();
                break;
            default:
                source.WhereElementIsNotElementType();
                // The category branch here requires a parameter with a translated fixed name, not
                // parMarkName, plus a category name equal to the chosen type label.
                list = source.Where(candidate => !Information.IsNothing(candidate.LookupParameter(TranslatorProvider.GetTranslator().Translate("Обозначение"))) && Info.SelectElementType == candidate.Category.Name).ToList();
                break;
        }
        List<ElementPoints> list2 = new List<ElementPoints>();
        foreach (Element item in list)
        {
            // point is reset on success to the crossing point stored for the element.
            if (CurveHelper.TryGetIntersectionPoint(item, locationCurve.Curve, ref point))
            {
                ElementPoints elementPoints = new ElementPoints();
                elementPoints.Target = item;
                elementPoints.StartPoint = point;
                list2.Add(elementPoints);
            }
        }
        // Example: crossings 5 and 2 units from the curve's start give the element at 2 first in
        // the list.
        List<Element> list3 = list2.OrderBy(points => points.StartPoint.DistanceTo(locationCurve.Curve.GetEndPoint(0))).Select(points => points.Target).ToList();
        if (Information.IsNothing(list3) || list3.Count <= 0)
        {
            return;
        }
        newels.AddRange(list3);
    }

    /// <summary>
    /// Finds the elements of the chosen kind that crv crosses, orders them along the curve and
    /// appends them to newels; the whole accumulated list is returned, not only the elements found
    /// in this call.
    /// </summary>
    public List<Element> SetnewelsByCrv(Curve crv)
    {
        FilteredElementCollector source = new FilteredElementCollector(Doc);
        List<Element> list = new List<Element>();
        string selectElementType = Info.SelectElementType;
        switch (selectElementType)
        {
            case var _ when selectElementType == TranslatorProvider.GetTranslator().Translate("Текст"):
                ElementClassFilter elementClassFilter1 = new ElementClassFilter(typeof(TextNote));
                source.WherePasses(elementClassFilter1);
                list = source.ToList();
                break;
            case var _ when selectElementType == TranslatorProvider.GetTranslator().Translate("Оси"):
                ElementClassFilter elementClassFilter2 = new ElementClassFilter(typeof(Grid));
                source.WherePasses(elementClassFilter2);
                list = source.ToList();
                break;
            case var _ when selectElementType == TranslatorProvider.GetTranslator().Translate("Уровни"):
                ElementClassFilter elementClassFilter3 = new ElementClassFilter(typeof(Level));
                source.WherePasses(elementClassFilter3);
                list = source.ToList();
                break;
            case var _ when selectElementType == TranslatorProvider.GetTranslator().Translate("Помещения созданные"):
                ElementClassFilter elementClassFilter4 = new ElementClassFilter(typeof(SpatialElement));
                source.WherePasses(elementClassFilter4);
                ElementId levelId = CurveHelper.FindLevelIdByViewParameter(Doc);
                // Rooms are kept only when they are on the level that FindLevelIdByViewParameter
                // reports for the document.
                list = source.ToList().Where(candidate => candidate.LevelId == levelId).ToList();
                break;
            default:
                source.WhereElementIsNotElementType();
                list = source.Where(e => !Information.IsNothing(e.LookupParameter(parMarkName)) && Info.SelectElementType == e.Category.Name).ToList();
                break;
        }
        List<ElementPoints> list2 = new List<ElementPoints>();
        XYZ point = null;
        foreach (Element item in list)
        {
            if (CurveHelper.TryGetIntersectionPoint(item, crv, ref point))
            {
                ElementPoints elementPoints = new ElementPoints();
                elementPoints.Target = item;
                elementPoints.StartPoint = point;
                list2.Add(elementPoints);
            }
        }
        // A reference point far behind the start: for a curve from (0,0,0) to (1,0,0) it is
        // (-100,0,0), so the distance from it grows steadily along the curve.
        XYZ first = crv.GetEndPoint(0) - 100.0 * (crv.GetEndPoint(1) - crv.GetEndPoint(0));
        foreach (ElementPoints item2 in list2)
        {
            double d;
            List<XYZ> values = new List<XYZ>();
            // An element can cross the curve more than once; of all its crossings, the one nearest
            // the reference point becomes its sort key.
            CurveHelper.TryGetIntersectionPoints(item2.Target, crv, ref values);
            d = values.Select(e => e.DistanceTo(first)).ToList().Min();

            // The exact comparison holds because d was taken from the same list of distances.
            item2.StartPoint = values.Where(e => e.DistanceTo(first) == d).ToList().First();
        }
        List<Element> list3 = list2.OrderBy(e => e.StartPoint.DistanceTo(first)).Select(e => e.Target).ToList();
        if (!Information.IsNothing(list3) && list3.Count > 0)
        {
            newels.AddRange(list3);
        }
        return newels;
    }

    /// <summary>
    /// Lets the user pick several elements, keeps those matching the chosen kind, orders them from
    /// the top-left of their combined view box and labels them in that order, starting from the
    /// counters in cl.
    /// </summary>
    private void NumberSelectedElements(
        UIDocument uiDoc,
        UIApplication uiApp,
        clNumberArrayInfo cl,
        TextNoteOptions a)
    {
        List<Reference> list = new List<Reference>();
        bool flag = false;
        bool skipConfirm = false;
        try
        {
            // Cancelling the pick throws; the exception is swallowed and the empty list skips the
            // labelling.
            list = uiDoc.Selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element).ToList();
        }
        catch (Exception ex)
        {
            ProjectData.SetProjectError(ex);
            ProjectData.ClearProjectError();
        }
        if (!Information.IsNothing(list) && list.Count > 0)
        {
            List<Element> list2 = new List<Element>();
            foreach (Reference reference in list)
            {
                // Type tests use exact runtime types, so for the room label only elements whose
                // type is Room itself are kept.
                switch (cl.SelectElementType)
                {
                    case var _ when cl.SelectElementType == TranslatorProvider.GetTranslator().Translate("Текст"):
                        if (Doc.GetElement(reference.ElementId).GetType() == typeof(TextNote))
                        {
                            list2.Add(Doc.GetElement(reference.ElementId));
                            break;
                        }
                        break;
                    case var _ when cl.SelectElementType == TranslatorProvider.GetTranslator().Translate("Оси"):
                        if (Doc.GetElement(reference.ElementId).GetType() == typeof(Grid))
                        {
                            list2.Add(Doc.GetElement(reference.ElementId));
                            break;
                        }
                        break;
                    case var _ when cl.SelectElementType == TranslatorProvider.GetTranslator().Translate("Уровни"):
                        if (Doc.GetElement(reference.ElementId).GetType() == typeof(Level))
                        {
                            list2.Add(Doc.GetElement(reference.ElementId));
                            break;
                        }
                        break;
                    case var _ when cl.SelectElementType == TranslatorProvider.GetTranslator().Translate("Помещения созданные"):
                        if (Doc.GetElement(reference.ElementId).GetType() == typeof(Room))
                        {
                            list2.Add(Doc.GetElement(reference.ElementId));
                            break;
                        }
                        break;
                    default:
                        Element element = Doc.GetElement(reference.ElementId);
                        // Category elements need the parMarkName parameter and a category name
                        // equal to the chosen type label.
                        if (!Information.IsNothing(element.LookupParameter(parMarkName)) && cl.SelectElementType == element.Category.Name)
                        {
                            list2.Add(Doc.GetElement(reference.ElementId));
                            break;
                        }
                        break;
                }
            }
            // With nothing matching, the method returns before the error dialog and the
            // regeneration.
            if (list2.Count == 0)
            {
                return;
            }
            // Local counters shadow the fields, so every call starts again from the values derived
            // from cl.
            double additionalLine = 0.0;
            string stringadditionalLine = null;
            mdlTextDisplay.setAdditionalAndStringAdditional(cl, ref additionalLine, ref stringadditionalLine);
            list2[0].get_BoundingBox(Doc.ActiveView);
            BoundingBoxXYZ boundingBoxXyz = RevitCurveHelpers.GetCombinedBoundingBox(Doc, Doc.ActiveView, list2);
            XYZ point1_1 = new XYZ(boundingBoxXyz.Min.X, boundingBoxXyz.Min.Y, boundingBoxXyz.Max.Z);
            XYZ p = new XYZ(boundingBoxXyz.Min.X, boundingBoxXyz.Max.Y, boundingBoxXyz.Max.Z);
            Line.CreateBound(point1_1, p);
            // The sort key is each element's top-left corner (min X, max Y) measured to the
            // combined box's top-left. Both points use the view box's max Z, so height cancels
            // out: a box with min X 0 and max Y 10 places an element whose corner is (0,10) before
            // one whose corner is (5,4), about 7.8 away.
            p = new XYZ(boundingBoxXyz.Min.X, boundingBoxXyz.Max.Y, Doc.ActiveView.get_BoundingBox(Doc.ActiveView).Max.Z);
            list2 = list2.OrderBy(candidate => new XYZ(candidate.get_BoundingBox(Doc.ActiveView).Min.X, candidate.get_BoundingBox(Doc.ActiveView).Max.Y, Doc.ActiveView.get_BoundingBox(Doc.ActiveView).Max.Z).DistanceTo(p)).ToList();
            foreach (Element el in list2)
            {
                Element current = el;
                mdlTextDisplay.EnTextDisplay enTextDisplay = mdlTextDisplay.GetEnTextDisplay(cl);
                string elName = mdlTextDisplay.GetElName(cl, additionalLine, stringadditionalLine);
                string value = Conversions.ToString(additionalLine);
                string selectElementType = cl.SelectElementType;
                switch (selectElementType)
                {
                    case var _ when cl.SelectElementType == TranslatorProvider.GetTranslator().Translate("Текст"):
                        NumberText(uiDoc, uiApp, cl, enTextDisplay, ref value, ref stringadditionalLine, elName, a, current);
                        break;
                    case var _ when cl.SelectElementType == TranslatorProvider.GetTranslator().Translate("Оси"):
                        NumberGrid(cl, enTextDisplay, ref value, ref stringadditionalLine, elName, a, ref current, ref skipConfirm);
                        break;
                    case var _ when cl.SelectElementType == TranslatorProvider.GetTranslator().Translate("Уровни"):
                        NumberLevel(uiDoc, uiApp, cl, enTextDisplay, ref value, ref stringadditionalLine, elName, a, ref current, ref skipConfirm);
                        break;
                    case var _ when cl.SelectElementType == TranslatorProvider.GetTranslator().Translate("Помещения созданные"):
                        NumberRoom(uiDoc, uiApp, cl, enTextDisplay, ref value, ref stringadditionalLine, elName, a, ref current, ref skipConfirm);
                        break;
                    default:
                        bool flag2 = false;
                        // Passing false lets NumberMarkParameter flag an element that cannot take
                        // the parameter without showing a dialog per element.
                        NumberMarkParameter(uiDoc, uiApp, cl, enTextDisplay, ref value, ref stringadditionalLine, elName, a, ref current, ref skipConfirm, ref flag2);
                        if (!flag && flag2)
                        {
                            flag = true;
                            break;
                        }
                        break;
                }
                // The stepped counter is parsed back so the next element gets the following label.
                additionalLine = Conversions.ToDouble(value);
            }
        }
        if (flag)
        {
            TaskDialog.Show(TranslatorProvider.GetTranslator().Translate("Изменение параметра"), TranslatorProvider.GetTranslator().Translate("В одном или нескольких элементах невозможно изменить параметр."));
        }
        if (Doc.IsModified & Doc.IsModifiable)
        {
            Doc.Regenerate();
        }
    }

    /// <summary>Компоновка обозначений по нажатию</summary>
    private void NumberByClick(UIDocument uiDoc, UIApplication uiApp, clNumberArrayInfo cl, TextNoteOptions a, Color colorLine)
    {
        // Loops forever, one pick and one transaction per pass, and only an exception ends it:
        // Escape during a pick throws, and any failure inside a pass rolls that transaction back
        // and throws. The outer catch then restores the original look of every highlighted
        // element.
        Document document = uiApp.ActiveUIDocument.Document;
        Element element = null;
        double additionalLine = 0.0;
        bool skipConfirm = false;
        string stringadditionalLine = null;
        mdlTextDisplay.setAdditionalAndStringAdditional(cl, ref additionalLine, ref stringadditionalLine);
        // Holds each numbered element's overrides as they were before its first highlight; every
        // pass repaints all entries with the solid colour.
        Dictionary<ElementId, OverrideGraphicSettings> dictionary1 = new Dictionary<ElementId, OverrideGraphicSettings>();
        OverrideGraphicSettings overrideGraphicSettings = GraphicsOverrides.CreateSolidOverride(document, colorLine);
        try
        {
            while (true)
            {
                string elName = mdlTextDisplay.GetElName(cl, additionalLine, stringadditionalLine);
                mdlTextDisplay.EnTextDisplay enTextDisplay = mdlTextDisplay.GetEnTextDisplay(cl);
                Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(document, "Компоновка обозначений по нажатию");
                string selectElementType = cl.SelectElementType;
                switch (selectElementType)
                {
                    // This branch, keyed by a label resolved at run time, creates a new text note
                    // at a picked point instead of picking an existing element.
                    case var _ when selectElementType == TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141081)):
                    {
                        transaction.Start();
                        try
                        {
                            string value = Conversions.ToString(additionalLine);
                            // element is still null here; CreateTextAtPoint does not use it.
                            CreateTextAtPoint(uiDoc, uiApp, cl, enTextDisplay, ref value, ref stringadditionalLine, elName, a, element);
                            additionalLine = Conversions.ToDouble(value);
                            transaction.Commit();
                        }
                        catch (Exception ex)
                        {
                            ProjectData.SetProjectError(ex);
                            transaction.RollBack();
                            // Rethrowing after the rollback sends control to the outer catch,
                            // which ends the loop.
                            throw new ApplicationException(TranslatorProvider.GetTranslator().Translate("Отменить команду"));
                        }
                        break;
                    }
                    case var _ when selectElementType == TranslatorProvider.GetTranslator().Translate("Текст"):
                    {
                        transaction.Start();
                        try
                        {
                            string value = Conversions.ToString(additionalLine);
                            // The pick happens inside PickAndNumberText, so it runs while the
                            // transaction is already started, and the picked element comes back
                            // through element.
                            PickAndNumberText(uiDoc, uiApp, cl, enTextDisplay, ref value, ref stringadditionalLine, elName, a, ref element);
                            additionalLine = Conversions.ToDouble(value);
                            if (!dictionary1.ContainsKey(element.Id))
                            {
                                dictionary1.Add(element.Id, document.ActiveView.GetElementOverrides(element.Id));
                            }
                            GraphicsOverrides.ApplyOverride(document, dictionary1, overrideGraphicSettings);
                            transaction.Commit();
                        }
                        catch (Exception ex)
                        {
                            ProjectData.SetProjectError(ex);
                            transaction.RollBack();
                            throw new ApplicationException(TranslatorProvider.GetTranslator().Translate("Отменить команду"));
                        }
                        break;
                    }
                    case var _ when selectElementType == TranslatorProvider.GetTranslator().Translate("Оси"):
                    {
                        // Here the pick comes before the transaction starts, so an Escape goes
                        // straight to the outer catch without a rollback.
                        Reference reference = uiDoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element);
                        element = uiDoc.Document.GetElement(reference);
                        try
                        {
                            transaction.Start();
                            string value = Conversions.ToString(additionalLine);
                            NumberGrid(cl, enTextDisplay, ref value, ref stringadditionalLine, elName, a, ref element, ref skipConfirm);
                            additionalLine = Conversions.ToDouble(value);
                            if (!dictionary1.ContainsKey(element.Id))
                            {
                                dictionary1.Add(element.Id, document.ActiveView.GetElementOverrides(element.Id));
                            }
                            GraphicsOverrides.ApplyOverride(document, dictionary1, overrideGraphicSettings);
                            transaction.Commit();
                        }
                        catch (Exception ex)
                        {
                            ProjectData.SetProjectError(ex);
                            transaction.RollBack();
                            throw new ApplicationException(TranslatorProvider.GetTranslator().Translate("Отменить команду"));
                        }
                        break;
                    }
                    case var _ when selectElementType == TranslatorProvider.GetTranslator().Translate("Уровни"):
                    {
                        Reference reference = uiDoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element);
                        element = uiDoc.Document.GetElement(reference);
                        try
                        {
                            transaction.Start();
                            string value = Conversions.ToString(additionalLine);
                            NumberLevel(uiDoc, uiApp, cl, enTextDisplay, ref value, ref stringadditionalLine, elName, a, ref element, ref skipConfirm);
                            additionalLine = Conversions.ToDouble(value);
                            if (!dictionary1.ContainsKey(element.Id))
                            {
                                dictionary1.Add(element.Id, document.ActiveView.GetElementOverrides(element.Id));
                            }
                            GraphicsOverrides.ApplyOverride(document, dictionary1, overrideGraphicSettings);
                            transaction.Commit();
                        }
                        catch (Exception ex)
                        {
                            ProjectData.SetProjectError(ex);
                            transaction.RollBack();
                            throw new ApplicationException(TranslatorProvider.GetTranslator().Translate("Отменить команду"));
                        }
                        break;
                    }
                    case var _ when selectElementType == TranslatorProvider.GetTranslator().Translate("Помещения созданные"):
                    {
                        // RoomSelectionFilter limits which elements can be picked in the room
                        // branch.
                        Reference reference = uiDoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, new RoomSelectionFilter(document));
                        element = uiDoc.Document.GetElement(reference);
                        try
                        {
                            transaction.Start();
                            string value = Conversions.ToString(additionalLine);
                            NumberRoom(uiDoc, uiApp, cl, enTextDisplay, ref value, ref stringadditionalLine, elName, a, ref element, ref skipConfirm);
                            additionalLine = Conversions.ToDouble(value);
                            if (!dictionary1.ContainsKey(element.Id))
                            {
                                dictionary1.Add(element.Id, document.ActiveView.GetElementOverrides(element.Id));
                            }
                            GraphicsOverrides.ApplyOverride(document, dictionary1, overrideGraphicSettings);
                            transaction.Commit();
                        }
                        catch (Exception ex)
                        {
                            ProjectData.SetProjectError(ex);
                            transaction.RollBack();
                            throw new ApplicationException(TranslatorProvider.GetTranslator().Translate("Отменить команду"));
                        }
                        break;
                    }
                    default:
                    {
                        Reference reference = uiDoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element);
                        element = uiDoc.Document.GetElement(reference);
                        transaction.Start();
                        try
                        {
                            string value = Conversions.ToString(additionalLine);
                            // Passing true makes NumberMarkParameter show its dialog at once when
                            // the picked element cannot take the parameter.
                            bool showErrors = true;
                            NumberMarkParameter(uiDoc, uiApp, cl, enTextDisplay, ref value, ref stringadditionalLine, elName, a, ref element, ref skipConfirm, ref showErrors);
                            additionalLine = Conversions.ToDouble(value);
                            if (!dictionary1.ContainsKey(element.Id))
                            {
                                dictionary1.Add(element.Id, document.ActiveView.GetElementOverrides(element.Id));
                            }
                            GraphicsOverrides.ApplyOverride(document, dictionary1, overrideGraphicSettings);
                            // Regenerates inside the transaction so the new value and the
                            // highlight are applied before commit.
                            if (document.IsModified & document.IsModifiable)
                            {
                                document.Regenerate();
                            }
                            transaction.Commit();
                        }
                        catch (Exception ex)
                        {
                            ProjectData.SetProjectError(ex);
                            transaction.RollBack();
                            throw new ApplicationException(TranslatorProvider.GetTranslator().Translate("Отменить команду"));
                        }
                        break;
                    }
                }
                if (document.IsModified & document.IsModifiable)
                {
                    document.Regenerate();
                }
            }
        }
        catch (Exception ex)
        {
            ProjectData.SetProjectError(ex);
            // Restores every saved override in one transaction before Execute assimilates the
            // transaction group.
            Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(document, "123");
            transaction.Start();
            GraphicsOverrides.ApplyOverrides(document, dictionary1);
            transaction.Commit();
            ProjectData.ClearProjectError();
        }
    }

    /// <summary>
    /// Aborts the current numbering: it sets IsEnabled, which Execute's line branch reads to roll
    /// everything back, removes both event handlers and throws. Callers reach it when the user
    /// cancels a conflict dialog, so the throw unwinds to the nearest catch in the calling loop.
    /// </summary>
    public void SubEnd()
    {
        RevitCurveHelpers.IsEnabled = true;
        uiApp.Idling -= OnIdling;
        uiApp.Application.DocumentChanged -= OnAppDocumentChanged;
        throw new Exception(TranslatorProvider.GetTranslator().Translate("Отменить команду"));
    }

    /// <summary>
    /// Gives the view named by el's project section parameter the label as its name, and first
    /// moves any view section that already holds the label to a free name. The counter is stepped
    /// only when a view with the section name was found.
    /// </summary>
    private void RenameSection(
        UIDocument uiDoc,
        UIApplication uiApp,
        clNumberArrayInfo cl,
        mdlTextDisplay.EnTextDisplay enTextDisplay,
        ref string differenceButtonPress,
        ref string stringAddition,
        string scriptAdditionString,
        TextNoteOptions textNoteOptions,
        ref Element el,
        ref bool isRename)
    {
        // Elements whose category is neither the chosen type nor the fixed view category in the
        // test below are left alone.
        string newName = scriptAdditionString;
        if (Information.IsNothing(el.Category))
        {
            return;
        }
        if (cl.SelectElementType != el.Category.Name && "Виды" != el.Category.Name)
        {
            return;
        }
        FilteredElementCollector filteredElementCollector = new FilteredElementCollector(uiDoc.Document).WhereElementIsNotElementType();
        string candidate = newName;
        string freeName;
        List<ViewSection> sameName;
        // Prefixes the translated underscore until no view section has the name: if "A1" and "_A1"
        // exist, freeName ends as "__A1", and freeName equal to newName means the label was free.
        do
        {
            freeName = candidate;
            sameName = filteredElementCollector.OfClass(typeof(ViewSection)).ToList().Cast<ViewSection>().Where(section => section.Name == freeName)
                .ToList();
            candidate = TranslatorProvider.GetTranslator().Translate("_") + candidate;
        }
        while (sameName.Count != 0);
        Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(uiDoc.Document, "iu - Узлы");
        transaction.Start();
        ViewFamilyType viewFamilyType = (ViewFamilyType)uiDoc.Document.GetElement(el.GetTypeId());
        if (freeName != newName)
        {
            _ = el.Category.Name;
            // The holder of the label is looked for among sections whose view type string matches
            // the family name of el's type.
            View view = filteredElementCollector.OfClass(typeof(ViewSection)).ToList().Cast<ViewSection>()
                .Where(section => section.Name == newName & viewFamilyType.FamilyName == section.ViewType.ToString()).ToList()[0];
            view.Name = freeName;
            if (uiDoc.Document.IsModified)
            {
                uiDoc.Document.Regenerate();
            }
        }
        // The target section is found by the text of el's project section parameter, under the
        // same view type match.
        string sectionLabel = el.LookupParameter("Раздел проекта").AsString();
        List<ViewSection> list = filteredElementCollector.OfClass(typeof(ViewSection)).ToList().Cast<ViewSection>()
            .Where(section => section.Name == sectionLabel & viewFamilyType.FamilyName == section.ViewType.ToString()).ToList();
        if (list.Count > 0)
        {
            View view = list[0];
            view.Name = newName;
            if (uiDoc.Document.IsModified)
            {
                uiDoc.Document.Regenerate();
            }
            // The counter is parsed with the current culture, stepped and stored back as a string
            // for the caller.
            double differenceButtonPress1 = Convert.ToDouble(differenceButtonPress);
            AdvanceValue(enTextDisplay, ref differenceButtonPress1, cl.Increment, ref stringAddition);
            differenceButtonPress = differenceButtonPress1.ToString();
        }
        transaction.Commit();
    }

    /// <summary>
    /// Writes the label into el's project section parameter in its own transaction and steps the
    /// counter. It uses the same category test as RenameSection.
    /// </summary>
    private void SetProjectSection(
        UIDocument uiDoc,
        UIApplication uiApp,
        clNumberArrayInfo cl,
        mdlTextDisplay.EnTextDisplay enTextDisplay,
        ref string differenceButtonPress,
        ref string stringAddition,
        string scriptAdditionString,
        TextNoteOptions textNoteOptions,
        ref Element el,
        ref bool isRename)
    {
        if (Information.IsNothing(el.Category))
        {
            return;
        }
        if (cl.SelectElementType != el.Category.Name && "Виды" != el.Category.Name)
        {
            return;
        }
        Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(uiDoc.Document, "iu - Узлы");
        transaction.Start();
        el.LookupParameter("Раздел проекта").Set(scriptAdditionString);
        if ((uiDoc.Document.IsModified & uiDoc.Document.IsModifiable))
        {
            uiDoc.Document.Regenerate();
        }
        double differenceButtonPress1 = Convert.ToDouble(differenceButtonPress);
        AdvanceValue(enTextDisplay, ref differenceButtonPress1, cl.Increment, ref stringAddition);
        differenceButtonPress = differenceButtonPress1.ToString();
        transaction.Commit();

    }

    /// <summary>
    /// Writes the label into the chosen parameter of an element of the chosen category. Before
    /// writing, it clears the parameter on the first element that already holds the label, either
    /// silently or after a dialog. If el cannot take the value, hasError decides the outcome: false
    /// only raises the flag, true shows a dialog at once.
    /// </summary>
    private void NumberMarkParameter(
        UIDocument uiDoc,
        UIApplication uiApp,
        clNumberArrayInfo cl,
        mdlTextDisplay.EnTextDisplay enTextDisplay,
        ref string differenceButtonPress,
        ref string stringAddition,
        string scriptAdditionString,
        TextNoteOptions textNoteOptions,
        ref Element el,
        ref bool isRename,
        ref bool hasError)
    {
        if (Information.IsNothing(el.Category))
        {
            return;
        }
        // An element of any other category returns without changing the counter or hasError.
        if (cl.SelectElementType != el.Category.Name)
        {
            return;
        }
        FilteredElementCollector collector = new FilteredElementCollector(Doc).WhereElementIsNotElementType();
        object duplicates;
        // Duplicates are searched only when the edited parameter is the mark parameter itself; for
        // any other parameter no clash check runs.
        if (cl.EditableParameter == parMarkName)
        {
            duplicates = collector.Where(candidate => !Information.IsNothing(candidate.LookupParameter(cl.EditableParameter))
                && !Information.IsNothing(candidate.LookupParameter(parMarkName))
                && cl.SelectElementType == candidate.Category.Name
                && candidate.LookupParameter(cl.EditableParameter).AsString() == scriptAdditionString).ToList();
        }
        else
        {
            duplicates = null;
        }
        // The count is read late-bound, through a member name resolved at run time, and compared
        // with zero.
        bool hasDuplicates = !Information.IsNothing(duplicates)
            && Operators.ConditionalCompareObjectGreater(NewLateBinding.LateGet(duplicates, null, StringResolver.dj(1772141526), new object[0], null, null, null), 0, false);
        if (hasDuplicates)
        {
            if (isRename)
            {
                // With isRename set, the clash is cleared without asking.
                UpdateFirstDuplicate(duplicates, cl);
            }
            else
            {
                MessageDialog dialog = new MessageDialog(scriptAdditionString);
                dialog.Location = WindowLocationProvider.GetLocationPoint(uiApp);
                dialog.GetInfoLabel().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141346)) + StringResolver.dj(1772141330) + cl.EditableParameter + StringResolver.dj(1772141330) + TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141338));
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // The checkbox state goes back through isRename, so the caller's loop stops
                    // asking when it is ticked.
                    isRename = dialog.GetShowAgainCheckBox().Checked;
                    UpdateFirstDuplicate(duplicates, cl);
                }
                else
                {
                    // Cancelling aborts the whole run through SubEnd's exception.
                    SubEnd();
                }
            }
        }
        // Both the edited parameter and the mark parameter must exist on el; only then are the
        // value written and the counter stepped.
        if (!Information.IsNothing(el.LookupParameter(cl.EditableParameter)) && !Information.IsNothing(el.LookupParameter(parMarkName)) && cl.SelectElementType == el.Category.Name)
        {
            el.LookupParameter(cl.EditableParameter).Set(scriptAdditionString);
            double value = Conversions.ToDouble(differenceButtonPress);
            AdvanceValue(enTextDisplay, ref value, cl.Increment, ref stringAddition);
            differenceButtonPress = Conversions.ToString(value);
        }
        else if (hasError)
        {
            TaskDialog.Show(TranslatorProvider.GetTranslator().Translate("В одном или нескольких элементах невозможно изменить параметр."), TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141427)));
        }
        else
        {
            hasError = true;
        }
    }

    /// <summary>
    /// Works late-bound on the first element of the list: it calls a member resolved by name with
    /// the parameter name as argument and copies a changed argument back into cl.EditableParameter.
    /// It then calls a second resolved member on the result, passing an empty string.
    /// </summary>
    private static void UpdateFirstDuplicate(object duplicates, clNumberArrayInfo cl)
    {
        object first = NewLateBinding.LateIndexGet(duplicates, new object[] { 0 }, null);
        object[] arguments = { cl.EditableParameter };
        bool[] copyBack = { true };
        object parameter = NewLateBinding.LateGet(first, null, StringResolver.dj(1772141506), arguments, null, null, copyBack);
        if (copyBack[0])
        {
            cl.EditableParameter = (string)Conversions.ChangeType(arguments[0], typeof(string));
        }
        NewLateBinding.LateCall(parameter, null, StringResolver.dj(1772141368), new object[] { string.Empty }, null, null, null, true);
    }

    /// <summary>
    /// Renames el, which must be exactly a Level, to the label, after moving any level that already
    /// has that name to a free one. The counter is stepped and the document regenerated.
    /// </summary>
    private void NumberLevel(
        UIDocument uiDoc,
        UIApplication uiApp,
        clNumberArrayInfo cl,
        mdlTextDisplay.EnTextDisplay enTextDisplay,
        ref string differenceButtonPress,
        ref string stringAddition,
        string scriptAdditionString,
        TextNoteOptions textNoteOptions,
        ref Element el,
        ref bool isRename)
    {
        if (!IsNeedType(ref uiApp, typeof(Level), ref el))
        {
            return;
        }
        FilteredElementCollector levels = new FilteredElementCollector(uiApp.ActiveUIDocument.Document).OfClass(typeof(Level));
        List<Element> sameName = levels.Where(level => level.Name == scriptAdditionString).ToList();
        if (CollectionChecks.HasElements(sameName))
        {
            if (!isRename)
            {
                MessageDialog dialog = new MessageDialog(scriptAdditionString);
                dialog.Location = WindowLocationProvider.GetLocationPoint(uiApp);
                dialog.GetInfoLabel().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141393));
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    isRename = dialog.GetShowAgainCheckBox().Checked;
                    // With "L2" as the label and an existing level "L2", that level becomes "_L2",
                    // or "__L2" if "_L2" is also taken.
                    sameName[0].Name = FindFreeName(levels, sameName[0].Name);
                }
                else
                {
                    SubEnd();
                }
            }
            else
            {
                sameName[0].Name = FindFreeName(levels, sameName[0].Name);
            }
        }
        ((Level)el).Name = scriptAdditionString;
        double value = Conversions.ToDouble(differenceButtonPress);
        AdvanceValue(enTextDisplay, ref value, cl.Increment, ref stringAddition);
        differenceButtonPress = Conversions.ToString(value);
        Doc.Regenerate();
    }

    /// <summary>
    /// Writes the label into the chosen parameter of a room, which must be exactly a Room. When the
    /// parameter is a resolved room label, another room already holding the value first gets a free
    /// value. The counter is stepped even when the parameter could not be written.
    /// </summary>
    private void NumberRoom(
        UIDocument uiDoc,
        UIApplication uiApp,
        clNumberArrayInfo cl,
        mdlTextDisplay.EnTextDisplay enTextDisplay,
        ref string differenceButtonPress,
        ref string stringAddition,
        string scriptAdditionString,
        TextNoteOptions textNoteOptions,
        ref Element el,
        ref bool isRename)
    {
        if (!IsNeedType(ref uiApp, typeof(Room), ref el))
        {
            return;
        }
        FilteredElementCollector rooms = new FilteredElementCollector(Doc);
        rooms.OfCategory(BuiltInCategory.OST_Rooms);
        ElementId ownerId = el.Id;
        List<Element> duplicates;
        if (cl.EditableParameter == TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141769)))
        {
            // el itself is excluded, so a room that already holds the label does not conflict with
            // itself.
            duplicates = rooms.Where(room => ownerId != room.Id
                && !Information.IsNothing(room.LookupParameter(cl.EditableParameter))
                && !Information.IsNothing(room.LookupParameter(TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141769))))
                && cl.SelectElementType == room.Category.Name
                && room.LookupParameter(cl.EditableParameter).AsString() == scriptAdditionString).ToList();
        }
        else
        {
            duplicates = null;
        }
        if (!Information.IsNothing(duplicates) && duplicates.Count > 0)
        {
            if (!isRename)
            {
                MessageDialog dialog = new MessageDialog(scriptAdditionString);
                dialog.Location = WindowLocationProvider.GetLocationPoint(uiApp);
                dialog.GetInfoLabel().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141393));
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    isRename = dialog.GetShowAgainCheckBox().Checked;
                    // The first conflicting room keeps its value with translated underscores
                    // prefixed until the value is unused among rooms.
                    string freeValue = FindFreeParameterValue(rooms, cl.EditableParameter, duplicates[0].LookupParameter(cl.EditableParameter).AsString());
                    Parameter parameter = duplicates[0].LookupParameter(cl.EditableParameter);
                    parameter.Set(freeValue);
                    Doc.Regenerate();
                }
                else
                {
                    SubEnd();
                }
            }
            else
            {
                string freeValue = FindFreeParameterValue(rooms, cl.EditableParameter, duplicates[0].LookupParameter(cl.EditableParameter).AsString());
                duplicates[0].LookupParameter(cl.EditableParameter).Set(freeValue);
                Doc.Regenerate();
            }
        }
        if (!Information.IsNothing(el.LookupParameter(cl.EditableParameter)) && cl.SelectElementType == el.Category.Name)
        {
            el.LookupParameter(cl.EditableParameter).Set(scriptAdditionString);
        }
        double value = Conversions.ToDouble(differenceButtonPress);
        AdvanceValue(enTextDisplay, ref value, cl.Increment, ref stringAddition);
        differenceButtonPress = Conversions.ToString(value);
        Doc.Regenerate();
    }

    /// <summary>
    /// Renames el, which must be exactly a Grid, to the label after moving any grid with that name
    /// to a free one. The document is regenerated before the counter is stepped.
    /// </summary>
    private void NumberGrid(
        clNumberArrayInfo cl,
        mdlTextDisplay.EnTextDisplay enTextDisplay,
        ref string differenceButtonPress,
        ref string stringAddition,
        string scriptAdditionString,
        TextNoteOptions textNoteOptions,
        ref Element el,
        ref bool isRename)
    {
        // Uses the uiApp field, since this helper takes no application parameter.
        if (!IsNeedType(ref uiApp, typeof(Grid), ref el))
        {
            return;
        }
        FilteredElementCollector grids = new FilteredElementCollector(Doc).OfClass(typeof(Grid));
        List<Element> sameName = grids.Where(grid => grid.Name == scriptAdditionString).ToList();
        if (CollectionChecks.HasElements(sameName))
        {
            if (!isRename)
            {
                MessageDialog dialog = new MessageDialog(scriptAdditionString);
                dialog.Location = WindowLocationProvider.GetLocationPoint(uiApp);
                dialog.GetInfoLabel().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141388));
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    isRename = dialog.GetShowAgainCheckBox().Checked;
                    sameName[0].Name = FindFreeName(grids, sameName[0].Name);
                }
                else
                {
                    SubEnd();
                }
            }
            else
            {
                sameName[0].Name = FindFreeName(grids, sameName[0].Name);
            }
        }
        ((Grid)el).Name = scriptAdditionString;
        Doc.Regenerate();
        double value = Conversions.ToDouble(differenceButtonPress);
        AdvanceValue(enTextDisplay, ref value, cl.Increment, ref stringAddition);
        differenceButtonPress = Conversions.ToString(value);
    }

    /// <summary>
    /// Prefixes the translated underscore until no element in the collector has the name: "A"
    /// becomes "_A", or "__A" when "_A" exists. Each pass adds one prefix, because taken[0].Name
    /// equals the candidate just tested.
    /// </summary>
    private static string FindFreeName(FilteredElementCollector collector, string name)
    {
        string freeName = TranslatorProvider.GetTranslator().Translate("_") + name;
        List<Element> taken = collector.Where(candidate => candidate.Name == freeName).ToList();
        while (CollectionChecks.HasElements(taken))
        {
            freeName = TranslatorProvider.GetTranslator().Translate("_") + taken[0].Name;
            taken = collector.Where(candidate => candidate.Name == freeName).ToList();
        }
        return freeName;
    }

    /// <summary>
    /// Same scheme as FindFreeName, applied to the string value of a parameter: "101" becomes
    /// "_101", or "__101" when "_101" is already used.
    /// </summary>
    private static string FindFreeParameterValue(FilteredElementCollector collector, string parameterName, string currentValue)
    {
        string freeValue = TranslatorProvider.GetTranslator().Translate("_") + currentValue;
        List<Element> taken = collector.Where(candidate => candidate.LookupParameter(parameterName).AsString() == freeValue).ToList();
        while (CollectionChecks.HasElements(taken))
        {
            freeValue = TranslatorProvider.GetTranslator().Translate("_") + freeValue;
            taken = collector.Where(candidate => candidate.LookupParameter(parameterName).AsString() == freeValue).ToList();
        }
        return freeValue;
    }

    /// <summary>
    /// Picks an element and returns it through el, even when it is not a TextNote; in that case the
    /// text and counter stay unchanged.
    /// </summary>
    private void PickAndNumberText(
        UIDocument uiDoc,
        UIApplication uiApp,
        clNumberArrayInfo cl,
        mdlTextDisplay.EnTextDisplay enTextDisplay,
        ref string differenceButtonPress,
        ref string stringAddition,
        string scriptAdditionString,
        TextNoteOptions textNoteOptions,
        ref Element el)
    {
        Reference reference = uiApp.ActiveUIDocument.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element);
        el = uiApp.ActiveUIDocument.Document.GetElement(reference);
        if (!IsNeedType(ref uiApp, typeof(TextNote), ref el))
        {
            return;
        }
        ((TextNote)el).Text = scriptAdditionString;
        Doc.Regenerate();
        double value = Conversions.ToDouble(differenceButtonPress);
        AdvanceValue(enTextDisplay, ref value, cl.Increment, ref stringAddition);
        differenceButtonPress = Conversions.ToString(value);
    }

    /// <summary>
    /// Casts el to TextNote without a type check; any exception, such as a failed cast, is
    /// swallowed, and then the counter is not stepped for that element. The increment comes from
    /// the Info field.
    /// </summary>
    private void NumberTextNote(
        Autodesk.Revit.UI.UIApplication uiAplication,
        mdlTextDisplay.EnTextDisplay enTextDisplay,
        ref string differenceButtonPress,
        ref string stringAddition,
        string scriptAdditionString,
        TextNoteOptions textNoteOptions,
        ref Element el)
    {
        try
        {
            ((TextNote)el).Text = scriptAdditionString;
            double differenceButtonPress1 = Convert.ToDouble(differenceButtonPress);
            AdvanceValue(enTextDisplay, ref differenceButtonPress1, Info.Increment, ref stringAddition);
            differenceButtonPress = differenceButtonPress1.ToString();
        }
        catch (Exception ex)
        {
            ProjectData.SetProjectError(ex);
            _ = ex.Message;
            ProjectData.ClearProjectError();
        }
    }

    /// <summary>работа с текстом</summary>
    private void NumberText(
        UIDocument uiDoc,
        UIApplication uiApp,
        clNumberArrayInfo cl,
        mdlTextDisplay.EnTextDisplay enTextDisplay,
        ref string differenceButtonPress,
        ref string stringAddition,
        string scriptAdditionString,
        TextNoteOptions textNoteOptions,
        Element el)
    {
        // Elements that are not exactly TextNote leave the text and the counter unchanged.
        if (!IsNeedType(ref uiApp, typeof(TextNote), ref el))
        {
            return;
        }
        ((TextNote)el).Text = scriptAdditionString;
        Doc.Regenerate();
        double differenceButtonPress1 = Convert.ToDouble(differenceButtonPress);
        AdvanceValue(enTextDisplay, ref differenceButtonPress1, cl.Increment, ref stringAddition);
        differenceButtonPress = differenceButtonPress1.ToString();

    }

    /// <summary>Создать в указанной точке</summary>
    private void CreateTextAtPoint(
        UIDocument uiDoc,
        UIApplication uiApp,
        clNumberArrayInfo cl,
        mdlTextDisplay.EnTextDisplay enTextDisplay,
        ref string differenceButtonPress,
        ref string stringAddition,
        string scriptAdditionString,
        TextNoteOptions textNoteOptions,
        Element el)
    {
        // Sets a work plane through the view origin, normal to the view direction, so PickPoint
        // can return a point. A note is created only when the view does not hide the text note
        // category; the counter is stepped after creation.
        Autodesk.Revit.DB.Category category = Autodesk.Revit.DB.Category.GetCategory(uiDoc.Document, BuiltInCategory.OST_TextNotes);
        ElementId elementId = new ElementId(BuiltInCategory.OST_TextNotes);
        View view = null;
        try
        {
            // The view is remembered so the catch block can tell whether the active view changed
            // while picking.
            view = uiDoc.ActiveView;
            Plane plane = Plane.CreateByNormalAndOrigin(uiDoc.ActiveView.ViewDirection, uiDoc.ActiveView.Origin);
            SketchPlane sketchPlane = SketchPlane.Create(uiDoc.Document, plane);
            uiDoc.ActiveView.SketchPlane = sketchPlane;
            uiDoc.ActiveView.ShowActiveWorkPlane();
            XYZ xyz = uiDoc.Selection.PickPoint(TranslatorProvider.GetTranslator().Translate("Выберите точку"));
            uiDoc.Document.ActiveView.IsElementVisibleInTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate, elementId);
            // When the category is hidden, a message is shown and the method returns with no note
            // created and the counter unchanged.
            if (uiDoc.Document.ActiveView.GetCategoryHidden(category.Id))
            {
                TaskDialog.Show(TranslatorProvider.GetTranslator().Translate("Изменение параметра"), TranslatorProvider.GetTranslator().Translate("Категория \"Размерные линии\" скрыта в данном виде, выберите другой вид."));
                return;
            }
            TextNote.Create(uiDoc.Document, uiDoc.Document.ActiveView.Id, xyz, scriptAdditionString, textNoteOptions);
            double differenceButtonPress1 = Convert.ToDouble(differenceButtonPress);
            AdvanceValue(enTextDisplay, ref differenceButtonPress1, cl.Increment, ref stringAddition);
            differenceButtonPress = differenceButtonPress1.ToString();
            uiDoc.ActiveView.HideActiveWorkPlane();
        }
        catch (Exception ex)
        {
            // A failure after the user switched views is swallowed after hiding the work plane;
            // otherwise the work plane is hidden and a cancel exception ends the caller's loop.
            ProjectData.SetProjectError(ex);
            View activeView = uiDoc.ActiveView;
            if (!Information.IsNothing(activeView) &&
                view.Id.IntegerValue != activeView.Id.IntegerValue)
            {
                uiDoc.ActiveView.HideActiveWorkPlane();
                ProjectData.ClearProjectError();
            }
            else
            {
                uiDoc.ActiveView.HideActiveWorkPlane();
                throw new Exception(TranslatorProvider.GetTranslator().Translate("Отменить команду"));
            }
        }
    }

    /// <summary>
    /// Steps the counter by Difference. In number mode it adds numerically (3 plus 1 gives 4); in
    /// strings mode it moves to the next letter sequence; in formatNumber mode it adds as decimal
    /// text. Any other mode leaves both values unchanged.
    /// </summary>
    private void AdvanceValue(
        mdlTextDisplay.EnTextDisplay enTextDisplay,
        ref double differenceButtonPress,
        object Difference,
        ref string stringAddition)
    {
        switch (enTextDisplay)
        {
            case mdlTextDisplay.EnTextDisplay.number:
                differenceButtonPress = Convert.ToDouble(Operators.AddObject(differenceButtonPress, Difference));
                break;
            case mdlTextDisplay.EnTextDisplay.strings:
                stringAddition = NextLetterString(stringAddition);
                break;
            case mdlTextDisplay.EnTextDisplay.formatNumber:
                stringAddition = AddFormattedNumbers(stringAddition, Convert.ToString(Difference));
                break;
        }
    }

    /// <summary>
    /// Returns the part after the decimal point with the sign kept: 2.75 gives 0.75, -2.75 gives
    /// -0.75.
    /// </summary>
    private decimal GetFraction(decimal textNoteText)
    {
        decimal num = decimal.Subtract(textNoteText, new decimal(Convert.ToInt32(Math.Truncate(textNoteText))));
        return num;
    }

    /// <summary>
    /// Adds two decimal strings by whole and fractional parts, splitting on the first character of
    /// the culture's currency decimal separator. The whole part of the fractional sum is carried,
    /// and the result fraction is padded to the larger count of decimals. With "." as separator,
    /// "1.5" plus "0.75": fractions give 1.25, whole part 1+0+1 = 2, fraction "25", result "2.25".
    /// </summary>
    private string AddFormattedNumbers(string textNoteText, string value)
    {
        char currencyDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0];
        int num1 = textNoteText.IndexOf(currencyDecimalSeparator);
        int num2 = value.IndexOf(currencyDecimalSeparator);
        int num3 = checked(textNoteText.Length - num1 - 1);
        int num4 = checked(value.Length - num2 - 1);
        string num5 = num1 == -1 ? textNoteText : textNoteText.Substring(0, checked(textNoteText.Length - num3 - 1));
        string num6 = num2 == -1 ? value : value.Substring(0, checked(value.Length - num4 - 1));
        int num7 = Convert.ToInt32(num5);
        int num8 = Convert.ToInt32(num6);
        decimal textNoteText1 = GetFraction(Conversions.ToDecimal(textNoteText));
        decimal num9 = GetFraction(Conversions.ToDecimal(value));
        decimal num10 = decimal.Add(textNoteText1, num9);
        int num11 = Convert.ToInt32(decimal.Add(new decimal(checked(num7 + num8)), Math.Truncate(num10)));
        decimal num12 = GetFraction(num10);
        // A zero fraction gives no decimals when neither input had a separator ("7" plus "2" gives
        // "9") and "0" when either had one ("1.5" plus "0.5" gives "2.0"). Otherwise the
        // fraction's first two characters, the leading zero and separator, are dropped.
        string str2 = !(decimal.Compare(num12, decimal.Zero) == 0)
            ? num12.ToString().Substring(2)
            : num2 == -1 && num1 == -1 ? string.Empty : "0";
        return (Operators.CompareString(str2, string.Empty, false) == 0
            ? num11.ToString()
            : num11.ToString() + Conversions.ToString(currencyDecimalSeparator) + PadDecimals(str2, Math.Max(num3, num4)));
    }

    /// <summary>
    /// Pads the fraction with zeros to the given width: "5" with width 2 becomes "50".
    /// </summary>
    private string PadDecimals(string textNoteNumber, int maxDifferenceStringDecimal) => textNoteNumber.PadRight(maxDifferenceStringDecimal, '0');

    /// <summary>проверка, нужный ли элемент отдали на обработку</summary>
    public bool IsNeedType(ref UIApplication uiApp, Type type, ref Element el)
    {
        // Exact runtime type match, so derived types fail the test; a null el throws inside the
        // try and is turned into the cancel exception.
        try
        {
            if (el.GetType() == type)
            {
                return true;
            }
        }
        catch (Exception ex)
        {
            ProjectData.SetProjectError(ex);
            throw new Exception(TranslatorProvider.GetTranslator().Translate("Отменить команду"));
        }
        return false;
    }

    /// <summary>
    /// Moves a letter string to its next value by code point: "A" gives "B", "AZ" gives "BA" and
    /// "Z" gives "AA". When the next code point after the last character is not a letter, the loop
    /// walks down to the first letter of that run, for example 'A' for 'Z', and carries into the
    /// preceding characters.
    /// </summary>
    private string NextLetterString(string sNumValueText)
    {
        _ = sNumValueText[checked(sNumValueText.Length - 1)];
        int utf32 = char.ConvertToUtf32(sNumValueText, checked(sNumValueText.Length - 1));
        int index = checked(utf32 + 1);
        char ch = Convert.ToChar(index);
        string str2 = null;
        if (char.IsLetter(ch))
        {
            str2 = sNumValueText.Remove(checked(sNumValueText.Length - 1)) + Conversions.ToString(ch);
        }
        else
        {
            // Scans downward from the last character until a non-letter is found; the character
            // just above it is where the run of letters starts.
            int num = checked(utf32 - 1);
            for (int i = num; i >= 0; i = checked(i + -1))
            {
                ch = Convert.ToChar(i);
                if (!char.IsLetter(ch))
                {
                    ch = Convert.ToChar(checked(i + 1));
                    sNumValueText = sNumValueText.Remove(checked(sNumValueText.Length - 1));
                    if (sNumValueText.Length == 0)
                    {
                        sNumValueText = Conversions.ToString(ch);
                    }
                    else if (!char.IsLetter(sNumValueText[checked(sNumValueText.Length - 1)]))
                    {
                        sNumValueText += Conversions.ToString(ch);
                    }
                    else if (HasNoIncrementableChars(sNumValueText))
                    {
                        sNumValueText = IncrementLetters(sNumValueText) + Conversions.ToString(ch);
                    }
                    else
                    {
                        sNumValueText = IncrementLetters(sNumValueText);
                    }
                    str2 = sNumValueText + Conversions.ToString(ch);
                    break;
                }
            }
        }
        return str2;
    }

    /// <summary>
    /// True when stepping every character by one code point leaves no letter: "ZZ" gives true, "AZ"
    /// gives false because 'B' follows 'A'.
    /// </summary>
    private bool HasNoIncrementableChars(string numString)
    {
        int index = checked(numString.Length - 1);
        for (int num = 0; num <= index; num = checked(num + 1))
        {
            int utf32 = char.ConvertToUtf32(Conversions.ToString(numString[num]), 0);
            int index1 = checked(utf32 + 1);
            if (char.IsLetter(Convert.ToChar(index1)))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Steps the last letter of a string, carrying leftward like NextLetterString; when the string
    /// is used up it ends with the start letter. "A" gives "B" and "Z" gives "A", and
    /// NextLetterString appends one more start letter.
    /// </summary>
    private string IncrementLetters(string numString)
    {
        int utf32 = char.ConvertToUtf32(numString, checked(numString.Length - 1));
        int index = checked(utf32 + 1);
        char ch = Convert.ToChar(index);
        if (char.IsLetter(ch))
        {
            numString = NextLetterString(numString);
        }
        else
        {
            int num = checked(index - 1);
            for (int i = num; i >= 0; i = checked(i + -1))
            {
                ch = Convert.ToChar(i);
                if (!char.IsLetter(ch))
                {
                    ch = Convert.ToChar(checked(i + 1));
                    if (!char.IsLetter(numString[checked(numString.Length - 1)]))
                    {
                        numString += Conversions.ToString(ch);
                        continue;
                    }
                    numString = numString.Remove(checked(numString.Length - 1));
                    if (numString.Length > 0)
                    {
                        numString = NextLetterString(numString) + Conversions.ToString(ch);
                        break;
                    }
                    numString += Conversions.ToString(ch);
                    break;
                }
            }
        }
        return numString;
    }

    /// <summary>
    /// Returns true whatever the application state or selected categories, so Revit always enables
    /// the command.
    /// </summary>
    public bool IsCommandAvailable(
      UIApplication applicationData,
      CategorySet selectedCategories)
    {
        return true;
    }

    /// <summary>
    /// Creates a tab named by ResourceConfigurator.Title with one panel and one button that runs
    /// this class. The large and small images come from two calls to the same icon source.
    /// </summary>
    private void CreateRibbon(UIControlledApplication app)
    {
        string title = ResourceConfigurator.Title;
        app.CreateRibbonTab(title);
        RibbonPanel panel = app.CreateRibbonPanel(title, "Обозначения");
        nint hbitmap1 = IconLoader.mb().GetHbitmap();
        nint hbitmap2 = IconLoader.mb().GetHbitmap();
        AddPushButton(panel, "Нумерация", "Нумерация", "Нумерация обозначений или любого типа текста для листов, размеров", hbitmap1, hbitmap2, "prjNumberArray.clNumberArray", "prjNumberArray.DLL", StringResolver.dj(1772140989), default);
    }

    /// <summary>
    /// Builds the button data from this assembly's location and the given class name, converting
    /// the bitmap handles into WPF image sources for the small and large icons.
    /// </summary>
    private void AddPushButton(
        RibbonPanel ribbonPanel,
        string pushButtonName,
        string mainText,
        string longDescription,
        nint img32,
        nint img16,
        string pushButtonClassPath,
        string assemblyPath,
        string toolTip,
        nint toolTipImage)
    {
        PushButtonData data = new PushButtonData(pushButtonName, mainText, Assembly.GetExecutingAssembly().Location, pushButtonClassPath)
        {
            Image = (ImageSource)Imaging.CreateBitmapSourceFromHBitmap(img16, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions()),
            LargeImage = (ImageSource)Imaging.CreateBitmapSourceFromHBitmap(img32, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions()),
            ToolTip = toolTip
        };
        // A handle whose text is "0" is a zero handle, which means no tooltip image is set.
        if (Operators.CompareString(toolTipImage.ToString(), "0", false) != 0)
        {
            data.ToolTipImage = (ImageSource)Imaging.CreateBitmapSourceFromHBitmap(toolTipImage, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
        // An empty long description is not assigned to the button.
        if (Operators.CompareString(longDescription, string.Empty, false) != 0)
        {
            data.LongDescription = longDescription;
        }
        ribbonPanel.AddItem(data);
    }
}
