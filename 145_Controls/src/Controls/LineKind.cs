/*
 * Line kinds as flags: Line is 0 and sets no bit, while ArcByThreePoints, 6, holds both Tangent's
 * 2 and Spline's 4.
 */
using System;
namespace Controls;

[Flags]
internal enum LineKind
{
    Line = 0,
    Tangent = 2,
    Spline = 4,
    ArcByThreePoints = 6,
}
