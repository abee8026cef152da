/// <summary>
/// Six processing phases, numbered from Idle at zero to Done at five.
/// </summary>
internal enum ProcessingPhase : int
{
    Idle = 0,
    Reading = 1,
    Decoding = 2,
    Writing = 3,
    Flushing = 4,
    Done = 5,
}
