/*
 * Checks whether a custom failure definition with a delete-elements resolution is registered and
 * usable. Initialize registers the definition. TryInitialize tests for it by constructing a
 * FailureMessage. If that succeeds, it posts the failure against a throwaway duplicated wall type
 * inside a transaction group that is rolled back; otherwise it asks the user through a dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Transaction = Autodesk.Revit.DB.Transaction;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class WallTypeFailureChecker : IInitializable
{
    private Guid _id = new Guid("00000000-0000-0000-0000-000000000000");

    public void Initialize()
    {
        FailureDefinition
            .CreateFailureDefinition(new FailureDefinitionId(_id), FailureSeverity.Error, "Failure definition description")
            .AddResolutionType(FailureResolutionType.DeleteElements, "Удалить все пространственные объекты", typeof(DeleteElements));
    }

    public bool TryInitialize(Document doc)
    {
        // Returns true when the test transaction commits or, if the definition is missing, when
        // the user presses OK.
        return IsFailureDefenitionExists() ? IsEnabledInDocument(doc) : ShowRegeneratableHelpWindow();
    }

    private bool IsEnabledInDocument(Document doc)
    {
        var ts = new TransactionGroup(doc);

        try
        {
            // The group is rolled back after the inner transaction commits, so the duplicated wall
            // type does not remain in the document.
            ts.Start("FailureDefinitionIdExists");
            var isEnabled = PostFailureInTransaction(doc);
            ts.RollBack();

            return isEnabled;
        }
        finally
        {
            ts.Dispose();
        }
    }

    private bool IsFailureDefenitionExists()
    {
        try
        {
            // A FailureMessage for an unregistered id throws, which is taken here to mean the
            // definition is missing.
            new FailureMessage(new FailureDefinitionId(_id));

            return true;
        }
        catch
        {
            return false;
        }
    }

    private bool PostFailureInTransaction(Document doc)
    {
        var ts = new Transaction(doc);

        try
        {
            ts.Start("FailureDefinitionIdExists");
            var wallType = GetWallType(doc);
            var defenitition = new FailureMessage(new FailureDefinitionId(_id));
            // The resolution targets only the new duplicate, so resolving the failure deletes
            // nothing else.
            defenitition.AddResolution(FailureResolutionType.DeleteElements, DeleteElements.Create(doc, wallType.Id));

            doc.PostFailure(defenitition);
            // Commit runs failure processing for the posted message; success is read back from the
            // transaction status, and any exception yields false.
            ts.Commit();

            return ts.GetStatus().Equals(TransactionStatus.Committed);
        }
        catch
        {
            return false;
        }
        finally
        {
            ts.Dispose();
        }
    }

    private Element GetWallType(Document doc)
    {
        var filtered = new FilteredElementCollector(doc)
            .OfClass(typeof(WallType))
            .ToElements();

        // With no wall types FirstOrDefault returns null and Duplicate then throws, which
        // PostFailureInTransaction catches.
        var wallType = (WallType)filtered.FirstOrDefault();

        var names = filtered.Select(x => x.Name).ToList();
        var uniqueName = CreateUniqueName("TEMP_0124_ABCDEFGH", names);
        return wallType.Duplicate(uniqueName);
    }

    private string CreateUniqueName(string template, List<string> names)
    {
        var first = names.FirstOrDefault(x => x.Equals(template));

        if (first is null)
        {
            return template;
        }

        // For example, with names {TEMP_0124_ABCDEFGH, TEMP_0124_ABCDEFGH_0} the result is
        // TEMP_0124_ABCDEFGH_1.
        return Enumerable.Range(0, int.MaxValue)
            .Select(x => template + $"_{x}")
            .FirstOrDefault(x => names.All(z => !z.Equals(x)));
    }

    private bool ShowRegeneratableHelpWindow()
    {
        // Only the OK button returns true; Cancel or closing the dialog returns false.
        return new TaskDialog("Внимание")
        {
            CommonButtons = TaskDialogCommonButtons.Ok | TaskDialogCommonButtons.Cancel,
            MainContent =
                "Отправить в bim360?\n" +
                "Во время отправки в bim360 автоматически генерируются пространственные примитивы (DirectShape) в категории \"Обобщенные модели\" (generica).\n" +
                "Для нормального функционирования bim360 существует ограничения на создаваемые примитивы.\n" +
                "Количество вершин - не больше 65 535.\n" +
                "Количество многоугольников - Не больше 65 535.\n" +
                "Пожалуйста выберете одну из этих двух опций:\n" +
                "1) Разрешить удаление пространственных объектов при отправке в bim360\n" +
                "2) Хочу отправить конструктивные элементы, а именно: \n" +
                "  а) Стены\n" +
                "  б) Перекрытия" +
                "Для разрешения отправить данный отчет нажмите \"Yes\".\n " +
                "Таким образом будет создан документ с похожим названием XXX_230517_0437_NR_RC_BIM360-Solutions_ACCats_Uploaded_by_USER."
        }.Show().Equals(TaskDialogResult.Ok);
    }
}
