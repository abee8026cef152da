/*
 * Collects host references for a view. The factory supplies an exporter context, CustomExporter
 * walks the view with it, and the gathered references are deduplicated with ReferenceComparer.
 * Linked elements reached along several paths therefore appear once.
 */
using System.Collections.Generic;
using System.Linq;
using AlignToSurface.Entities.RevitExporterNS.ExporterFactoryNS;
using Autodesk.Revit.DB;

namespace AlignToSurface.Entities.RevitExporterNS
{
	using View = Autodesk.Revit.DB.View;

	public class RevitExporterHostElementCollector : HostElementsCollectorNS.IHostElementsCollector
	{
		private readonly IExporterFactory mExporterFactory;

		public RevitExporterHostElementCollector(IExporterFactory exporterFactory)
		{
			mExporterFactory = exporterFactory;
		}

		public IList<Reference> GetHostReferences(View view)
		{
			ExporterInstance exporterInstance = mExporterFactory.Get(view);

			var customExporter = new CustomExporter(view.Document, exporterInstance);
			customExporter.Export(view);
			return exporterInstance.GetReferences().Distinct(new ReferenceComparer()).ToList();
		}
	}
}
