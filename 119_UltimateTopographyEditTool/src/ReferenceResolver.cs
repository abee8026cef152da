/*
 * Turns a picked Reference into an IEditCommand and caches each command it builds. When
 * referenceComparer says a cached command matches the reference, that cached command is returned
 * instead. Initialize must run first: it sets the document used for validity checks and creates
 * the cache list that CreateFromReference reads.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ReferenceResolver : ITopographySource
{
    private readonly IReferenceComparer referenceComparer;
    private readonly IElementDataWriter elementDataWriter;
    private IList<IEditCommand> commands;
    private Document document;

    public ReferenceResolver(IReferenceComparer comparer, IElementDataWriter writer)
    {
        referenceComparer = comparer;
        elementDataWriter = writer;
    }

    public IEditCommand CreateFromReference(Reference reference) =>
        FindExisting(reference) ?? CreateAndRegister(reference);

    public void Initialize(Document document)
    {
        this.document = document;
        commands = new List<IEditCommand>();
    }

    private IEditCommand CreateAndRegister(Reference reference)
    {
        IEditCommand command = Create(reference);
        commands.Add(command);
        return command;
    }

    private IEditCommand Create(Reference reference)
    {
        // The element is taken from the active UI document, not from the document given to
        // Initialize.
        Element element = ServiceContainer.GetActiveUIDocument().Document.GetElement(reference);

        // elementDataWriter is consulted before any type test, so an element it accepts takes that
        // path even if it is a TopographySurface or a link.
        if (elementDataWriter.__n2817c1ab501caba2b86c432e(element))
        {
            return CreateFromElement(element);
        }

        if (element is TopographySurface)
        {
            return new DirectShapeHighlighter(reference);
        }

        if (element is RevitLinkInstance)
        {
            return new LinkedGeometryHighlighter(reference);
        }

        if (element is ImportInstance)
        {
            return new LinkedGeometryHighlighter(reference);
        }

        return new ElementHighlighter(reference);
    }

    private IEditCommand CreateFromElement(Element element) => elementDataWriter.__n2817c1ab501caba2b86c432e(element);

    /// <summary>
    /// Returns the first command the comparer matches, but only while the reference still resolves
    /// to a valid element in the stored document. Otherwise it returns null, and a new command is
    /// created and added.
    /// </summary>
    private IEditCommand FindExisting(Reference reference) =>
        commands.Where(command => referenceComparer.IsSame(command, reference))
            .FirstOrDefault(command => IsValid(reference));

    private bool IsValid(Reference reference)
    {
        if (reference != null && reference.ElementId != null)
        {
            return document.GetElement(reference)?.IsValidObject ?? false;
        }

        return false;
    }
}
