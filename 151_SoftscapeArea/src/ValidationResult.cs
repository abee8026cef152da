namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names

/// <summary>
/// What adding loops did (RequestController.AddLoops): nothing (empty or invalid input), an invalid
/// shape shown and reported (the sketch is offered again), or the loops recorded.
/// </summary>
internal enum ValidationResult
{
    Invalid,
    RemovedBadObject,
    Success
}
