/*
 * Read-only snapshot of a Revit Level's name, id and project elevation. A null level gives a name
 * from StringDecryptor, InvalidElementId and an elevation of 0.
 */
using Autodesk.Revit.DB;


namespace MBImportTopo.MVVM.VM
{
    public class LevelElement
    {
        private readonly string name;
        private readonly ElementId elementId;
        private readonly double z;

        public LevelElement(Level level)
        {
            if (level != null)
            {
                this.name = level.Name;
                this.elementId = level.Id;
                this.z = level.ProjectElevation;
            }
            else
            {
                this.name = StringDecryptor.GetString(529993748);
                this.elementId = ElementId.InvalidElementId;
            }
        }
        public string Name => this.name;
        public ElementId ElementId => this.elementId;
        /// <summary>
        /// ProjectElevation is in Revit internal length units (feet).
        /// </summary>
        public double Elevation => this.z;
    }
}
