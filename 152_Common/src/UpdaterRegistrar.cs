using System.Collections.Generic;
using Autodesk.Revit.DB;

internal static class UpdaterRegistrar
{
    /// <summary>
    /// Filled only by EnsureRegistered when it registers an updater; DisableAllUpdaters and
    /// UnregisterAllForDocument walk this list.
    /// </summary>
    public static List<IUpdater> RegisteredUpdaters = new List<IUpdater>();

    public static bool IsRegistered(UpdaterId updaterId, Document doc)
    {
        // A null or invalidated document counts as invalid, so the check falls back to the
        // application-wide registry query instead of the document-scoped one.
        bool docValid = doc?.IsValidObject ?? false;
        return docValid
            ? UpdaterRegistry.IsUpdaterRegistered(updaterId, doc)
            : UpdaterRegistry.IsUpdaterRegistered(updaterId);
    }

    public static bool IsUpdaterRegistered(IUpdater updater, Document doc)
    {
        bool docValid = doc?.IsValidObject ?? false;
        return docValid
            ? UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId(), doc)
            : UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId());
    }

    public static void EnsureRegistered(IUpdater updater, Document doc)
    {
        // Once an updater is registered, later calls return here, so it is not added to
        // RegisteredUpdaters twice.
        if (IsUpdaterRegistered(updater, doc))
            return;

        UpdaterRegistry.RegisterUpdater(updater);
        // A newly registered updater starts with no triggers and disabled; callers add triggers
        // and then call EnsureEnabled.
        UpdaterRegistry.RemoveAllTriggers(updater.GetUpdaterId());
        DisableUpdater(updater);
        RegisteredUpdaters.Add(updater);
    }

    public static void AddFilterTrigger(UpdaterId updaterId, ElementFilter filter, ChangeType changeType, Document doc)
    {
        // Triggers for an unregistered id are silently skipped rather than raising an error.
        if (!IsRegistered(updaterId, doc))
            return;

        bool docValid = doc?.IsValidObject ?? false;
        if (docValid)
            UpdaterRegistry.AddTrigger(updaterId, doc, filter, changeType);
        else
            UpdaterRegistry.AddTrigger(updaterId, filter, changeType);
    }

    public static void AddElementTrigger(UpdaterId updaterId, Document doc, IList<ElementId> elementIds, ChangeType changeType)
    {
        if (!IsRegistered(updaterId, doc))
            return;

        // Element-id triggers need a document, so with a null or invalid one nothing is added.
        bool docValid = doc?.IsValidObject ?? false;
        if (docValid)
            UpdaterRegistry.AddTrigger(updaterId, doc, elementIds, changeType);
    }

    public static void EnsureEnabled(IUpdater updater)
    {
        // Passing null makes IsRegistered ask the application-wide registry.
        if (!IsRegistered(updater.GetUpdaterId(), null))
            return;

        if (!UpdaterRegistry.IsUpdaterEnabled(updater.GetUpdaterId()))
            UpdaterRegistry.EnableUpdater(updater.GetUpdaterId());
    }

    public static void DisableAllUpdaters()
    {
        foreach (IUpdater updater in RegisteredUpdaters)
            DisableUpdater(updater);
    }

    public static void DisableUpdater(IUpdater updater)
    {
        // Registry errors are swallowed so one failing updater does not stop DisableAllUpdaters or
        // UnregisterAllForDocument from reaching the rest.
        try
        {
            if (UpdaterRegistry.IsUpdaterEnabled(updater.GetUpdaterId()))
                UpdaterRegistry.DisableUpdater(updater.GetUpdaterId());
        }
        catch
        {
        }
    }

    public static void UnregisterAllForDocument(Document doc)
    {
        foreach (IUpdater updater in RegisteredUpdaters)
        {
            DisableUpdater(updater);
            UnregisterUpdater(updater, doc);
        }
    }

    public static void UnregisterUpdater(IUpdater updater, Document doc)
    {
        bool docValid = doc?.IsValidObject ?? false;
        // With a valid document only that document's registration is removed; otherwise the
        // application-wide registration is removed, with errors ignored either way.
        if (docValid)
        {
            try
            {
                UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId(), doc);
            }
            catch
            {
            }
        }
        else
        {
            try
            {
                UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
            }
            catch
            {
            }
        }
    }
}

internal sealed class GeometryState
{
    public XYZ Point;
    public Curve Curve;
    /// <summary>
    /// Both indices start at 0.
    /// </summary>
    public int PointIndex = 0;
    public int CurveIndex = 0;
}
