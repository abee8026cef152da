/*
 * Holds data that snapshots an element and its parameter values. ElementExportInfo ties an element
 * to its document's building-level IFC GUID, so two snapshots match only when both the element id
 * and the GUID agree. ParameterValueInfo records one parameter's value, read in every form Revit
 * offers.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.UI;

internal sealed class LevelParameterExport
{
	public LevelParameterExport()
	{
	}

	public sealed class ElementExportInfo
	{
		public Element SourceElement;

		public string ProjectGuid = string.Empty;

		public List<ParameterValueInfo> ParameterValues = new List<ParameterValueInfo>();

		public Dictionary<string, object> Properties = new Dictionary<string, object>();

		public ElementExportInfo(Element element)
		{
			SourceElement = element;
			// The GUID text is lower-cased so the string equality in ld does not depend on the
			// case of the generated value.
			ProjectGuid = ExporterIFCUtils.CreateProjectLevelGUID(element.Document, IFCProjectLevelGUIDType.Building).ToLower();
		}

		/// <summary>
		/// True when the other snapshot is of the same element in the same project.
		/// </summary>
		public bool ld(ElementExportInfo other)
		{
			return other != null && SourceElement.Id == other.SourceElement.Id && ProjectGuid == other.ProjectGuid;
		}
	}

	public sealed class ParameterValueInfo
	{
		public ElementId BuiltInParameterId;

		public double? DoubleValue = null;

		public int? IntValue = null;

		public string StringValue = null;

		public string DisplayValue = null;

		public ElementId ElementIdValue = null;

		public ParameterValueInfo(Parameter parameter, BuiltInParameter bip)
		{
			BuiltInParameterId = new ElementId(bip);
			// Every reading is taken whatever the parameter's storage type, so DoubleValue and
			// IntValue are always set here and never left null.
			DoubleValue = parameter.AsDouble();
			ElementIdValue = parameter.AsElementId();
			IntValue = parameter.AsInteger();
			StringValue = parameter.AsString();
			DisplayValue = parameter.AsValueString();
		}
	}
}
