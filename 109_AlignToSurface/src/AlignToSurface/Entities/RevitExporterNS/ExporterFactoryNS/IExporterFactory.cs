using Autodesk.Revit.DB;

namespace AlignToSurface.Entities.RevitExporterNS.ExporterFactoryNS
{
	/// <summary>
	/// Makes the export context that walks a view of the given kind.
	/// </summary>
	public interface IExporterFactory
	{
		ExporterInstance Get(Autodesk.Revit.DB.View view);
	}
}
