/*
 * Roles a sketch point can play: origin, axes, vertical direction, frame points and start vertex.
 * Values run without gaps 0 to 12.
 */
namespace UltimateTopographyEditTool.Common.EnumsNS
{
    internal enum SketchPointType
    {
        Undefined = 0,
        Origin = 1,
        XAxis = 2,
        YAxis = 3,
        VerticalDirection = 4,
        // Named by the callers; the enum lacked them.
        FrameOrigin = 5,
        FrameXAxis = 6,
        FrameYAxis = 7,
        NewOne = 8,
        StartVertice = 9,
        VerticalSign = 10,
        XDirection = 11,
        YDirection = 12
    }
}
