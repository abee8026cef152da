/*
 * Treats two references as equal when both ElementId and LinkedElementId match, and two nulls as
 * equal. Hashes the sum of both id values, cast to int.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace AlignToSurface.Entities.RevitExporterNS
{
	public class ReferenceComparer : IEqualityComparer<Reference>
	{

		public bool Equals(Reference x, Reference y)
		{
			if (x == null && y == null)
				return true;
			if (x == null || y == null)
				return false;
			return x.ElementId.Equals(y.ElementId) && x.LinkedElementId.Equals(y.LinkedElementId);
		}

		public int GetHashCode(Reference reference)
		{
			return (int)(reference.ElementId.Value + reference.LinkedElementId.Value);
		}
	}
}
