using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC.CommandsTest
{
    public partial class SingleTestCommand
    {
        /// <summary>
        /// The test run: the faces of the elements named <see cref="name"/> give the triangles; they are drawn one
        /// step up, and the first of them gets the strip of triangles along its borders. A failure is shown in the
        /// debug dialog, as the other test commands do.
        /// </summary>
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            _document = commandData.Application.ActiveUIDocument.Document;
            try
            {
                var triangles = new FilteredElementCollector(_document).WhereElementIsNotElementType()
                    .Where(e => e.Name == name)
                    .SelectMany(e => new GeometryHelpers().GetElementFaces(e))
                    .Select(f => f.Triangulate())
                    .SelectMany(mesh => Enumerable.Range(0, mesh.NumTriangles).Select(mesh.get_Triangle))
                    .Select(t => (ITriangle)new SurfaceTriangle(Enumerable.Range(0, 3)
                        .Select(i => t.get_Vertex(i).ToEnvPoint()).ToList()))
                    .ToList();
                var startTriangle = (SurfaceTriangle)triangles.First();
                Create(_document, triangles, 1.0);
                Create(_document, startTriangle, CreateTriangles(startTriangle, 1.0));
            }
            catch (System.Exception ex)
            {
                Autodesk.Revit.UI.TaskDialog.Show("Отладка", ex.Message);
            }

            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
