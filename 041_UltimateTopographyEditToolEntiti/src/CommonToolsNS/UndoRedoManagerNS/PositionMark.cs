/*
 * Wraps a single read-only name string, assigned once by the constructor.
 */
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS
{
    internal class PositionMark
    {
        public PositionMark(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
