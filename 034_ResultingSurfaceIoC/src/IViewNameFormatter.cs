using Autodesk.Revit.DB;

internal interface IViewNameFormatter
{
  string FormatViewName(View view, string name);
}
