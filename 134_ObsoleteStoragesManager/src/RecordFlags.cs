/*
 * Record state flags with a packed state field and independent attribute bits.
 */
using System;

[Flags]
internal enum RecordFlags : int
{
    /// <summary>
    /// The low three bits hold one state value from 0 to 6, and bits from 16 up combine by OR.
    /// Example: Paused | Hidden = 18, and 18 &amp; StateMask = 2.
    /// </summary>
    StateMask = 7,
    None = 0,
    Started = 1,
    Paused = 2,
    Resumed = 3,
    Stopped = 4,
    Failed = 5,
    Closed = 6,
    Hidden = 16,
    ReadOnly = 32,
    Locked = 64,
    Archived = 128,
    Temporary = 256,
    Shared = 512,
}
