/*
 * Reads and writes scatter options stored on elements and on the document through SharedGuids,
 * falling back to a cloned host's options or to defaults. Writes open their own transaction only
 * when the document is not already modifiable.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal static class RevitElementHelper
{
    public static ArrayOptions GetElementData(Element x)
    {
        ArrayOptions RESULT;
        try
        {
            var target = SharedGuids.ReadOptions(x);
            // Options that are missing or not enabled are returned as read, so a null read gives
            // null. Enabled options defer to a cloned host when AppIdentity finds one, and that
            // host is marked with ApplicationGuids.IsMyHost.
            if (!(target?.GetIsEnabled() ?? false))
            {
                RESULT = target;
            }
            else
            {
                var findClonedHost = AppIdentity.FindClonedHost(x);
                if (findClonedHost != null)
                {
                    findClonedHost.IsFindMyHost = ApplicationGuids.IsMyHost(x);
                    RESULT = findClonedHost;
                }
                else
                {
                    RESULT = target ?? ArrayOptions.CreateDefault();
                }
            }
        }
        catch (Exception)
        {
            // Any exception while reading yields default options instead of an error.
            RESULT = ArrayOptions.CreateDefault();
        }

    return RESULT;
    }

    public static ArrayOptions GetDocumentData(Document x)
    {
        ArrayOptions RESULT;
        try
        {
            var target = SharedGuids.ReadOptions(x);

            // The family instance is cleared before the null check, so a null read throws here and
            // ends in the catch with defaults, unlike GetElementData, which returns null.
            target.SetFamilyInstance(null!);
            if (!(target?.GetIsEnabled() ?? false))
            {
                RESULT = target;
            }
            else
            {
                var findClonedHost = AppIdentity.FindClonedHost(x);
                if (findClonedHost != null)
                {
                    findClonedHost.SetFamilyInstance(null!);
                    findClonedHost.IsFindMyHost = ApplicationGuids.IsMyHost(x);
                    RESULT = findClonedHost;
                }
                else
                {
                    RESULT = target ?? ArrayOptions.CreateDefault();
                }
            }
        }
        catch (Exception)
        {
            RESULT = ArrayOptions.CreateDefault();
        }

        return RESULT;
    }

    public static void WriteDocumentData(Document x, ArrayOptions y)
    {
        var transaction = new Transaction(x);
        if (!x.IsModifiable)
        {
            transaction.Start("Serialize parameter variables to doc");
        }

        SharedGuids.WriteOptions(x, y);
        if (transaction.HasStarted())
        {
            transaction.Commit();
        }
    }

    public static void WriteElementData(Element x, ArrayOptions y)
    {
        // A null or deleted element is skipped without writing.
        if (!(x?.IsValidObject ?? false))
        {
            return;
        }

        var transaction = new Transaction(x.Document);
        if (!x.Document.IsModifiable)
        {
            transaction.Start("Serialize parameter variables to element");
        }

        SharedGuids.WriteOptions(x, y);
        if (transaction.HasStarted())
        {
            transaction.Commit();
        }
    }

    public static bool IsEntityValid(Entity x)
    {
        // The entity, its validity check and its schema must all hold.
        return x?.IsValidObject == true && x.IsValid() && x.Schema?.IsValidObject == true;
    }
}
