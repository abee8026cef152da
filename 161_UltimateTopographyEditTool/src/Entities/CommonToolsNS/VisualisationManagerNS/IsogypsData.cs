/*
 * Holds a start, finish and step value with an IsogypsType and a Revit BuiltInCategory, all set
 * once by the constructor and readable only through get-only properties.
 */
using Autodesk.Revit.DB;
using System;
using UltimateTopographyEditTool.Common.EnumsNS;

#nullable disable
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS;

internal class IsogypsData
{
  public double Start { get; }

  public double Finish { get; }

  public double Step { get; }

  public IsogypsType Type { get; }

  public BuiltInCategory Category { get; }

  public IsogypsData(
    double start,
    double finish,
    double step,
    IsogypsType type,
    BuiltInCategory category)
  {
    this.Start = start;
    this.Finish = finish;
    this.Step = step;
    this.Type = type;
    this.Category = category;
  }
}
