/*
 * Shared state from the container: current action, main-window flag and a direct-shape category.
 */
namespace ExportLandXmlIoC.Entities.CurrentStateNS {
	using ExportLandXmlIoC.Common;

	using Autodesk.Revit.DB;

	public interface ICurrentState {
		public Action CurrentAction { get; set; }

		public bool IsMainWindowActive { get; set; }

		public BuiltInCategory DirectShapeCategory { get; }
	}
}
