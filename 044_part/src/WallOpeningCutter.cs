/*
 * Groups the given solids by wall and reduces each wall's solids to one rebuilt solid, collected
 * in WallOpenings. The constructor takes the document from the first node's wall and runs
 * AssignOpenings at once. A wall with one solid, or with solids that union into one, gets that
 * solid rebuilt by RebuildSolid. When the union fails, each solid is loaded as a temporary family
 * whose instance void-cuts the wall. Those cuts are made in a transaction group that is rolled
 * back, so that wall gets no entry.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class WallOpeningCutter
{
	private Document document = null;

	/// <summary>
	/// Holds only walls whose rebuilt solid is not null.
	/// </summary>
	public List<(Wall Wall, List<Solid> Solids)> WallOpenings = new List<(Wall, List<Solid>)>();

	public WallOpeningCutter(ChainSegment data, List<Solid> solids)
	{
		document = ((Element)data.Nodes.First().Wall).Document;
		AssignOpenings(data, solids);
	}

	public void AssignOpenings(ChainSegment data, List<Solid> solids)
	{
		List<(Wall, List<Solid>)> source = GeometryUtils.IsSamePointList(data.Nodes.Select((WallInfo p) => p.Wall).ToList(), solids);
		foreach ((Wall, List<Solid>) item in source)
		{
			// Cloning keeps the boolean operations below from working on the caller's solids.
			List<Solid> list = item.Item2.Select((Solid p) => SolidUtils.Clone(p)).ToList();
			Solid result = null;
			int count = list.Count;
			if (count.Equals(1))
			{
				result = RebuildSolid(list.First());
			}
			else
			{
				Solid solid = list.First();
				try
				{
					for (int i = 1; i < list.Count; i++)
					{
						solid = BooleanOperationsUtils.ExecuteBooleanOperation(solid, list[i], BooleanOperationsType.Union);
					}
				}
				catch (Exception)
				{
					solid = null;
				}
				// If the union threw, the list keeps the separate clones, so the count check below
				// falls through to the family path.
				if (!object.Equals(solid, null))
				{
					list = new List<Solid> { solid };
				}
				count = list.Count;
				if (count.Equals(1))
				{
					result = RebuildSolid(list.First());
				}
				else
				{
					using (TransactionGroup transactionGroup = new TransactionGroup(document))
					{
						transactionGroup.Start(StringDecoder.aza(117545812));
						foreach (Solid solid2 in list)
						{
							TemporaryFamilyDocument temporaryFamily = new TemporaryFamilyDocument(document);
							temporaryFamily.ApplyFreeFormGeometry(solid2);
							temporaryFamily.SaveFamily();
							FamilySymbol obj = temporaryFamily.LoadFamilySymbol(document);
							using Transaction transaction = new Transaction(document);
							transaction.Start(StringDecoder.aza(117544112));
							if (!obj.IsActive)
							{
								obj.Activate();
								document.Regenerate();
							}
							try
							{
								FamilyInstance familyInstance = document.Create.NewFamilyInstance(XYZ.Zero, obj, StructuralType.NonStructural);
								document.Regenerate();
								InstanceVoidCutUtils.AddInstanceVoidCut(document, (Element)item.Item1, (Element)familyInstance);
							}
							catch (Exception)
							{
							}
							transaction.Commit();
						}
						// Rolling back discards the temporary instances and cuts made in this
						// group.
						transactionGroup.RollBack();
					}
				}
			}
			if (!object.Equals(result, null))
			{
				WallOpenings.Add((item.Item1, new List<Solid> { result }));
			}
		}
	}

	/// <summary>
	/// Subtracts the solid from an enlarged box and keeps only the cavity faces, those touching
	/// none of the box corners. For example, bounds (0,0,0)–(2,2,3) grow to (-1,-1,-1)–(3,3,4).
	/// Returns null if any step throws.
	/// </summary>
	private Solid RebuildSolid(Solid solid)
	{
		Solid result = null;
		try
		{
			BoundingBoxXYZ boundingBox = solid.GetBoundingBox();
			double num = 1.0;
			boundingBox = new BoundingBoxXYZ
			{
				Min = boundingBox.Transform.OfPoint(boundingBox.Min) - new XYZ(num, num, num),
				Max = boundingBox.Transform.OfPoint(boundingBox.Max) + new XYZ(num, num, num)
			};
			List<XYZ> list = RevitExtensions.GetBoxCorners(boundingBox, true);
			Solid solid2 = GeometryUtils.CreateBoxSolid(boundingBox, 0.0);
			Solid solid3 = BooleanOperationsUtils.ExecuteBooleanOperation(solid2, solid, BooleanOperationsType.Difference);
			List<Face> list2 = solid3.Faces.Cast<Face>().ToList();
			List<Face> list3 = new List<Face>();
			foreach (Face item in list2)
			{
				List<CurveLoop> list4 = item.GetEdgesAsCurveLoops().ToList();
				List<XYZ> source = list4.SelectMany((CurveLoop p) => p.ToList()).Select((Curve p) => p.GetEndPoint(0)).ToList();
				bool flag = false;
				foreach (XYZ p in source)
				{
					// One matching edge start point is enough to mark the face as part of the
					// outer box.
					flag = list.Any((XYZ s) => s.IsAlmostEqualTo(p));
					if (flag)
					{
						break;
					}
				}
				if (!flag)
				{
					list3.Add(item);
				}
			}
			result = SolidFactory.CreateSolidFromFaceEdges(list3);
		}
		catch (Exception)
		{
		}
		return result;
	}
}
