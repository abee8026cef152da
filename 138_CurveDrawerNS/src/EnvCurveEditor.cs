/*
 * Curve editor built on EnvCurveEditorBase, holding read-only references to the document, element
 * cache, curve events, plane tracker and transaction runner.
 */
using Autodesk.Revit.DB;

/// <inheritdoc/>
internal sealed class EnvCurveEditor : EnvCurveEditorBase
{
    private readonly Document document;
    private readonly ElementCache elementCache;
    private readonly CurveEventSource curveEvents;
    private readonly PlaneTracker planeTracker;
    private readonly TransactionRunner transactionRunner;
}
