/*
 * Coordinates the add-in's lifetime and its one user action. Start runs the version check, loads
 * translations and registers the updaters, and OnShutDown unregisters them again.
 * CreatePropertyLines looks up the property line sketch lines. Only when some exist does it store
 * the chosen line style on the document and the section view, then rebuild the projected lines on
 * that view inside one transaction. The license manager is told Run before that work and Finish
 * after it, or Cancel when nothing is found or an exception escapes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitSectionPropertyLines.Entities;
using RevitSectionPropertyLines.Entities.Lines;
using RevitSectionPropertyLines.Entities.MultilangManagerNS;
using RevitSectionPropertyLines.Entities.SectionLineBuilderNS;
using RevitSectionPropertyLines.Entities.Storage.LineStyleStorageNS;
using RevitSectionPropertyLines.Entities.Transactions;
using RevitSectionPropertyLines.Entities.Updaters.UpdatersManagerNS;
using RevitSectionPropertyLines.Services;

internal sealed class ApplicationFacade2 : IApplicationFacade
{
    private readonly IPropertyLineSketchLinesCollector _propertyLineSketchLinesCollector;
    private readonly ITransactionFactory _transactionFactory;
    private readonly IUpdatersManager _updatersManager;
    private readonly ISectionLineBuilder _sectionLineBuilder;
    private readonly ILocalizationSource _multilangManager;
    private readonly IVersionGate _netVersionChecker;

    public ApplicationFacade2(
        IPropertyLineSketchLinesCollector propertyLineSketchLinesCollector,
        ITransactionFactory transactionFactory,
        IUpdatersManager updatersManager,
        ISectionLineBuilder sectionLineBuilder,
        ILocalizationSource multilangManager,
        IVersionGate netVersionChecker)
    {
        _propertyLineSketchLinesCollector = propertyLineSketchLinesCollector;
        _transactionFactory = transactionFactory;
        _updatersManager = updatersManager;
        _sectionLineBuilder = sectionLineBuilder;
        _multilangManager = multilangManager;
        _netVersionChecker = netVersionChecker;
    }

    /// <summary>
    /// The translator is loaded here at startup; if this step were skipped, Translate2 would fall
    /// back to its built-in strings for transaction names.
    /// </summary>
    public void Start(UIControlledApplication application)
    {
        _netVersionChecker.CheckVersion(application);
        _multilangManager.LoadTranslator();
        _updatersManager.Register(application);
    }

    public void CreatePropertyLines(ViewSectionPropertyLinesCreationOptions creationOptions)
    {
        try
        {
            CreatePropertyLinesPrivate(creationOptions);
        }
        catch (Exception ex)
        {
            // Any failure, including one after the license Run call in CreatePropertyLinesPrivate,
            // ends in Cancel. The exception's message and stack trace are shown in a dialog
            // instead of being rethrown.
            LicenseManager.EnvLicenseManagerProvider.GetInstance()
                .Cancel(creationOptions.UiApplication, Assembly.GetExecutingAssembly()
                    .Location);
            TaskDialog dialog = new TaskDialog("ERROR")
            {
                MainInstruction = ex.Message,
                MainContent = ex.StackTrace
            };
            dialog.Show();
        }
    }

    private void CreatePropertyLinesPrivate(ViewSectionPropertyLinesCreationOptions creationOptions)
    {
        var doc = creationOptions.ViewSection.Document;
        var lines = _propertyLineSketchLinesCollector.FindPropertyLineSketchAllLines(doc);
        // With no sketch lines there is nothing to project, so the license call is cancelled and
        // no transaction is opened.
        if (!lines.Any())
        {
            LicenseManager.EnvLicenseManagerProvider.GetInstance()
                .Cancel(creationOptions.UiApplication, Assembly.GetExecutingAssembly()
                    .Location);
            return;
        }

        LicenseManager.EnvLicenseManagerProvider.GetInstance()
            .Run(creationOptions.UiApplication, Assembly.GetExecutingAssembly()
                .Location);

        using (var transaction = _transactionFactory.StartTransaction(doc,
                   _multilangManager.Translate2(MultiLangKey.TransactCreatePropertyLinesSection), false))
        {
            // The style id is stored on both the document and the view before the rebuild. The
            // sketch updater reads the view's stored style when it creates new detail curves.
            LineStyleStorage.SetToDoc(doc, creationOptions.LineStyleId);
            LineStyleStorage.SetToView(
                creationOptions.ViewSection,
                creationOptions.LineStyleId
            );
            // Only the section view from the options is rebuilt, in the same transaction as the
            // style writes, so both are committed together.
            _sectionLineBuilder.RebuildOnViews(doc, new List<View> {creationOptions.ViewSection}, true);
            transaction.Commit();
        }

        LicenseManager.EnvLicenseManagerProvider.GetInstance()
            .Finish(creationOptions.UiApplication, Assembly.GetExecutingAssembly()
                .Location);
    }

    public void OnShutDown()
    {
        _updatersManager.Unregister();
    }
}
