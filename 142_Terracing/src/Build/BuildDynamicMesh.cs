/*
 * Moves a host element vertically so its top face sits at a target elevation, then shifts it by
 * the configured offset and, if rounding is set, snaps its height through HeightRoundOff. The
 * document is regenerated after each stage so later face reads see the moved geometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using Terracing.Settings;
using Terracing.Entities;
using Terracing.Geometry;




namespace Terracing.Build
{
	public static partial class BuildDynamicMesh
	{
		public static void TranslationObject(HostObject hostObject, double currentZ)
		{
			Face topFace = GeometryFunctions.GetTopFaces(hostObject).FirstOrDefault();
			if(topFace != null)
			{
				try
				{
					// Height comes from the first curve's start point in the first edge loop; any
					// exception here returns before offset or rounding run.
					double currZ = Math.Round(topFace.GetEdgesAsCurveLoops().FirstOrDefault().FirstOrDefault().GetEndPoint(0).Z, 9);
					// For example, target 10.0 and face at 9.25 gives a 0.75 upward move.
					double offsetZ = currentZ - currZ;
					ElementTransformUtils.MoveElement(hostObject.Document, hostObject.Id, offsetZ * XYZ.BasisZ);
				}
				catch
				{
					return;
				}
			}

			//"Заглубление от высоты ступени" TerracingSettings.OffsetFromStepElevation
			try
			{
				hostObject.Document.Regenerate();
			}
			catch { }

			// This still runs when no top face was found.
			if(!TerracingSettings.OffsetFromStepElevation.Equals(0))
			{
				var translate = TerracingSettings.OffsetFromStepElevation * XYZ.BasisZ;
				ElementTransformUtils.MoveElement(hostObject.Document, hostObject.Id, translate);

				try
				{
					hostObject.Document.Regenerate();
				}
				catch { }
			}

			//"Округление по высоте" TerracingSettings.HeightRoundOff
			if(!TerracingSettings.HeightRoundOff.Equals(0))
			{
				// The top face is read again because the earlier moves changed the geometry.
				topFace = GeometryFunctions.GetTopFaces(hostObject).FirstOrDefault();
				if(topFace != null)
				{
					double currZ = Math.Round(topFace.GetEdgesAsCurveLoops().FirstOrDefault().FirstOrDefault().GetEndPoint(0).Z, 9);
					double newZ = HeightRoundOff(hostObject.Document, currZ);
					double offsetZ = newZ - currZ;

					if(!offsetZ.Equals(0))
					{
						ElementTransformUtils.MoveElement(hostObject.Document, hostObject.Id, offsetZ * XYZ.BasisZ);
					}
				}

				try
				{
					hostObject.Document.Regenerate();
				}
				catch { }
			}
		}
	}
}
