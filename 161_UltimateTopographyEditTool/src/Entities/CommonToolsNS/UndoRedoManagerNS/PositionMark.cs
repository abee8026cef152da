/*
 * Holds a name that is set once by the constructor and never changed afterwards.
 */
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS
{
   internal class PositionMark
   {
      public string Name { get; }

      public PositionMark(string name)
      {
         Name = name;
      }
   }
}
