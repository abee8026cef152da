/*
 * On application init, stores the UI application, reads the active document, builds the job list,
 * runs each job and passes the collected status messages to the injected submitter. The steps must
 * run in that order: RunItems uses the document read by ReadActiveDocument, which needs the
 * application set just before it. All jobs run inside one transaction group, which is assimilated
 * into a single undo entry after the last job. A job that throws yields a NotSucceed message
 * carrying the exception text, so the batch goes on.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Runs named jobs on the active document inside one transaction group
/// and hands their status messages to the submitter.
/// </summary>
internal sealed class ExportBatchRunner : IApplicationInitializer
{
    private readonly IItemSubmitter _submitter;
    private Document _doc;
    private UIApplication _uiApplication;

    public ExportBatchRunner(IItemSubmitter submitter)
    {
        _submitter = submitter;
    }

    public void OnApplicationInit(UIApplication uiApplication)
    {
        SetApplication(uiApplication);
        ReadActiveDocument();
        var items = CreateItems();
        var results = RunItems(items);
        SubmitResults(results);
    }

    private void SetApplication(UIApplication uiApplication)
    {
        _uiApplication = uiApplication;
    }

    private void ReadActiveDocument()
    {
        _doc = _uiApplication.ActiveUIDocument?.Document;
    }

    private void SubmitResults(IEnumerable<StatusMessage> results)
    {
        _submitter.Submit(results);
    }

    private IEnumerable<StatusMessage> RunItems(IEnumerable<INamed> items)
    {
        var results = new List<StatusMessage>();
        using (var group = new TransactionGroup(_doc))
        {
            group.Start(ResourceStrings.bct(81270182));
            foreach (var item in items)
            {
                var result = RunItem(item);
                // The job's name is set on the message here, after RunItem returns, so messages
                // built in RunItem's catch path carry the name too.
                result.Name = item.Name;
                results.Add(result);
            }
            group.Assimilate();
        }
        return results;
    }

    private StatusMessage RunItem(INamed item)
    {
        try
        {
            return item.Execute();
        }
        catch (Exception ex)
        {
            return new StatusMessage(ex.Message, ClauseResult.NotSucceed);
        }
    }

    private IEnumerable<INamed> CreateItems()
    {
        return new List<INamed>();
    }
}
