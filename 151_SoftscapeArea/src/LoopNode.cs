/*
 * Keeps a tree of planar outlines, each a Revit CurveLoop with child loops marked either as clips
 * (cutters) or as plain children, and merges or cuts them with Clipper2 polygon operations.
 * Outlines are flattened to XY points for Clipper, and each result path is rebuilt into a closed
 * loop of lines at Z zero. TryAddChild sends a loop that meets this one to AddChildArea, which
 * unions loops of the same identity. SplitByClips subtracts the intersecting clip children from
 * the outline. Both rebuild nodes that keep this node's identity, settings copy, elements and
 * depth, and give the original token to the first new node only.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;
using Clipper2Lib;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class LoopNode
{
	private CurveLoop outline;

	private EnvPlantingSettings plane;

	private bool isHole;

	/// <summary>
	/// Shared by every loop of one group: AddChildArea merges only loops whose identity matches.
	/// </summary>
	private Guid identity;

	/// <summary>
	/// Per-node key; when an operation yields several nodes, the first one keeps this token and the
	/// others get new GUIDs.
	/// </summary>
	private Guid token;

	private ElementId sourceElement;

	/// <summary>
	/// Marks a child loop used as a cutter: SplitByClips subtracts it from the outline, and
	/// AddChildArea carries it over into merged nodes.
	/// </summary>
	private bool isClip;

	private List<LoopNode> children = new List<LoopNode>();

	private List<ElementId> elements = new List<ElementId>();

	private int depth = -1;

	internal LoopNode(CurveLoop outline, EnvPlantingSettings settings, Guid identity, bool isHole = true, ElementId sourceElement = null, Guid? token = null, List<ElementId> elements = null, int depth = -1)
	{
		SetOutline(outline);
		SetPlane(settings);
		SetIdentity(identity);
		// With no token given, the node gets a fresh GUID, so two nodes never share a token by
		// accident.
		Guid token2 = token ?? Guid.NewGuid();
		SetToken(token2);
		SetIsHole(isHole);
		SourceElement = sourceElement;
		SetDepth(depth);
		if (!(elements == null))
		{
			SetElements(elements);
		}
	}

	internal LoopNode(LoopNode node)
	{
		SetOutline(CurveLoop.CreateViaTransform(node.GetOutline(), Transform.Identity));
		SetPlane(node.GetPlane().Clone2());
		// Builds a new list that holds the same child node objects, so adding to this list leaves
		// the source node's list unchanged.
		SetChildren(node.GetChildren().Select((LoopNode a) => (a)).ToList());
		SetIdentity(node.GetIdentity());
		SetToken(node.GetToken());
		// The same elements list is assigned, not a copy of it.
		SetElements(node.GetElements());
		SetIsHole(node.IsHole());
		SourceElement = node.SourceElement;
		SetDepth(node.GetDepth());
		SetIsClip(node.IsClip());
	}

	internal CurveLoop GetOutline()
	{
		return outline;
	}

	private void SetOutline(CurveLoop curveLoop)
	{
		outline = curveLoop;
	}

	internal EnvPlantingSettings GetPlane()
	{
		return plane;
	}

	private void SetPlane(EnvPlantingSettings settings)
	{
		plane = settings;
	}

	internal List<LoopNode> GetChildren()
	{
		return children;
	}

	private void SetChildren(List<LoopNode> nodes)
	{
		children = nodes;
	}

	internal List<ElementId> GetElements()
	{
		return elements;
	}

	internal void SetElements(List<ElementId> elementIds)
	{
		elements = elementIds;
	}

	internal bool IsHole()
	{
		return isHole;
	}

	internal void SetIsHole(bool isHole)
	{
		this.isHole = isHole;
	}

	internal Guid GetIdentity()
	{
		return identity;
	}

	private void SetIdentity(Guid identity)
	{
		this.identity = identity;
	}

	internal Guid GetToken()
	{
		return token;
	}

	private void SetToken(Guid token)
	{
		this.token = token;
	}

	internal ElementId SourceElement
	{
		get
		{
			return sourceElement;
		}
		set
		{
			sourceElement = value;
		}
	}

	internal int GetDepth()
	{
		return depth;
	}

	internal void SetDepth(int depth)
	{
		this.depth = depth;
	}

	public bool IsClip()
	{
		return isClip;
	}

	public void SetIsClip(bool clip)
	{
		isClip = clip;
	}

	/// <summary>
	/// True when this node or any direct child has the hole flag; grandchildren are not checked.
	/// </summary>
	internal bool HasHole()
	{
		if (IsHole())
		{
			return true;
		}
		if (GetChildren() != null && CollectionChecks.HasItems(GetChildren()))
		{
			return GetChildren().Any((LoopNode a) => a.IsHole());
		}
		return false;
	}

	/// <summary>
	/// Recursive: each child's own net area is subtracted. For example, an outline of 100 with one
	/// child of 30 that holds a child of 10 gives 100 - (30 - 10) = 80.
	/// </summary>
	internal double GetNetArea()
	{
		double totalArea = CurveLoopGeometry.GetLoopArea(GetOutline());
		double sum = GetChildren().Sum((LoopNode a) => a.GetNetArea());
		return totalArea - sum;
	}

	public SketchInput TryAddChild(LoopNode area)
	{
		bool flag = false;
		flag = CurveLoopGeometry.DoLoopsIntersect(GetOutline(), area.GetOutline());
		if (!flag)
		{
			// Only non-hole children count as contact here; a loop that meets just a hole child is
			// not treated as touching.
			flag = GetChildren().Where((LoopNode a) => !a.IsHole()).Any((LoopNode a) => CurveLoopGeometry.DoLoopsIntersect(a.GetOutline(), area.GetOutline()));
		}
		if (flag)
		{
			return AddChildArea(area);
		}
		// No contact: the result carries default(SketchContext) and no nodes.
		SketchInput hr = new SketchInput();
		hr.SetContext(default(SketchContext));
		return hr;
	}

	/// <summary>
	/// Returns this node unchanged when nothing cuts it; otherwise it returns new nodes that
	/// replace it, which may be empty if the cut leaves no area.
	/// </summary>
	public List<LoopNode> SplitByClips()
	{
		if (GetChildren() == null || !CollectionChecks.HasItems(GetChildren()))
		{
			return new List<LoopNode> { this };
		}
		List<LoopNode> list = new List<LoopNode>();
		List<LoopNode> list3 = new List<LoopNode>();
		// Plain children and clips that match this outline reversed are kept. Clips that meet the
		// outline become cutters. Any other clip is dropped.
		foreach (LoopNode child in GetChildren())
		{
			if (!child.IsClip())
			{
				list3.Add(child);
			}
			else if (CurveLoopGeometry.IsSameLoopReversed(child.GetOutline(), GetOutline()))
			{
				list3.Add(child);
			}
			else if (CurveLoopGeometry.DoLoopsIntersect(GetOutline(), child.GetOutline()))
			{
				list.Add(child);
			}
		}
		// With no cutters, the dropped clips are removed from the children and the node itself is
		// returned.
		if (!CollectionChecks.HasItems(list))
		{
			SetChildren(list3);
			return new List<LoopNode> { this };
		}
		// Works at 5 decimal places. Kept non-clip children are added as subjects, so under
		// EvenOdd a child inside the outline cancels that region and comes out as a hole.
		ClipperD clipperD = new ClipperD(5);
		clipperD.AddSubject(ToPath(GetOutline()));
		for (int i = 0; i < list3.Count; i++)
		{
			if (list3[i].IsClip())
			{
				continue;
			}
			clipperD.AddSubject(ToPath(list3[i].GetOutline()));
		}
		for (int j = 0; j < list.Count; j++)
		{
			clipperD.AddClip(ToPath(list[j].GetOutline()));
		}
		PathsD solution = new PathsD();
		clipperD.Execute(ClipType.Difference, FillRule.EvenOdd, solution);
		List<LoopNode> list4 = new List<LoopNode>();
		bool isFirst = true;
		foreach (PathD path in solution)
		{
			CurveLoop curveLoop = CreateCurveLoop(path, 0d);
			// Skips paths that rebuild to an empty loop or to an area of 1E-06 or less.
			if (curveLoop == null || !(CurveLoopGeometry.GetLoopArea(curveLoop) > 1E-06))
			{
				continue;
			}
			// A path with the same geometry as a kept child is that child coming back out of the
			// cut, so it does not become a new node.
			bool flag = false;
			foreach (LoopNode item in list3)
			{
				if (CurveLoopGeometry.AreLoopsSameGeometry(curveLoop, item.GetOutline()))
				{
					flag = true;
					break;
				}
			}
			if (!flag)
			{
				LoopNode node = new LoopNode(curveLoop, GetPlane().Clone2(), GetIdentity(), isHole: true, SourceElement, isFirst ? new Guid?(GetToken()) : null, GetElements(), GetDepth());
				isFirst = false;
				node.SetIsClip(false);
				list4.Add(node);
			}
		}
		// Kept children that match a new node reversed are copied under it as new LoopNode
		// objects.
		foreach (LoopNode item2 in list4)
		{
			foreach (LoopNode item3 in list3)
			{
				if (CurveLoopGeometry.IsSameLoopReversed(item3.GetOutline(), item2.GetOutline()))
				{
					item2.GetChildren().Add(new LoopNode(item3));
				}
			}
		}
		return list4;
	}

	/// <summary>
	/// A loop of the same group (identity) that meets this one is merged with it: the union becomes
	/// the new node(s), which replace this one and go back in the queue; the clips standing for the two
	/// merged loops are dropped, the others carried over. A loop of another group is left alone (None):
	/// its overlap is cut later through the clip children.
	/// </summary>
	private SketchInput AddChildArea(LoopNode area)
	{
		SketchInput input = new SketchInput();
		input.SetContext(SketchContext.None);
		if (area.GetIdentity() != GetIdentity())
		{
			return input;
		}
		ClipperD clipperD = new ClipperD(5);
		clipperD.AddSubject(ToPath(GetOutline()));
		clipperD.AddSubject(ToPath(area.GetOutline()));
		PathsD solution = new PathsD();
		// NonZero union of the two outlines; a hole in the result comes back as its own path and
		// is attached below by CreateNodes and AddToParents.
		clipperD.Execute(ClipType.Union, FillRule.NonZero, solution);
		List<LoopNode> nodes = CreateNodes(solution, GetPlane(), GetIdentity(), GetDepth(), GetElements(), GetToken());
		List<LoopNode> roots = new List<LoopNode>();
		AddToParents(nodes, roots);
		// If the union does not give exactly one root, as when the two loops end up as separate
		// pieces, the result stays None.
		if (roots.Count != 1)
		{
			return input;
		}
		foreach (LoopNode clip in GetChildren().Concat(area.GetChildren()).Where((LoopNode c) => c.IsClip()))
		{
			if (!CurveLoopGeometry.AreLoopsSameGeometry(clip.GetOutline(), GetOutline()) && !CurveLoopGeometry.AreLoopsSameGeometry(clip.GetOutline(), area.GetOutline()) && !roots[0].GetChildren().Any((LoopNode c) => CurveLoopGeometry.AreLoopsSameGeometry(c.GetOutline(), clip.GetOutline())))
			{
				roots[0].GetChildren().Add(clip);
			}
		}
		input.SetContext(SketchContext.Replace);
		input.SetNodes(roots);
		return input;
	}

	/// <summary>
	/// Each curve is tessellated and Z is dropped, so arcs become chords and only the plan shape
	/// reaches Clipper.
	/// </summary>
	private PathD ToPath(CurveLoop curveLoop)
	{
		IEnumerable<Curve> source = curveLoop;
		return new PathD(source.SelectMany((Curve c) => c.Tessellate()).Select((XYZ p) => new PointD(p.X, p.Y)).ToList());
	}

	private List<LoopNode> CreateNodes(PathsD solution, EnvPlantingSettings settings, Guid identity, int depth, List<ElementId> elements, Guid firstToken)
	{
		List<LoopNode> list = new List<LoopNode>();
		List<CurveLoop> list2 = new List<CurveLoop>();
		foreach (PathD path in solution)
		{
			CurveLoop curveLoop = CreateCurveLoop(path, 0d);
			if (!(curveLoop == null) && curveLoop.Any() && CurveLoopGeometry.GetLoopArea(curveLoop) > 1E-06)
			{
				list2.Add(curveLoop);
			}
		}
		if (!CollectionChecks.HasItems(list2))
		{
			return list;
		}
		// Loops are sorted largest first, so a loop is met before any smaller loop that could be
		// its reversed copy.
		list2 = list2.OrderByDescending((CurveLoop l) => CurveLoopGeometry.GetLoopArea(l)).ToList();
		HashSet<int> hashSet = new HashSet<int>();
		bool flag = true;
		for (int i = 0; i < list2.Count; i++)
		{
			if (hashSet.Contains(i))
			{
				continue;
			}
			CurveLoop crv = list2[i];
			// Only the first node built gets firstToken; a null token makes the constructor
			// generate a new one.
			Guid? token = null;
			if (flag)
			{
				token = firstToken;
			}
			LoopNode item = new LoopNode(crv, settings.Clone2(), identity, isHole: true, null, token, elements, depth);
			for (int j = i + 1; j < list2.Count; j++)
			{
				if (hashSet.Contains(j))
				{
					continue;
				}
				CurveLoop curveLoop = list2[j];
				// A later loop that matches this one reversed becomes its clip child and is marked
				// used so it never becomes a node. Example: areas 50, 50 (reversed copy), 10 give
				// a node of 50 with one clip and a node of 10 with a new token.
				if (CurveLoopGeometry.IsSameLoopReversed(curveLoop, crv))
				{
					LoopNode area = new LoopNode(curveLoop, settings.Clone2(), identity, isHole: true, null, token, elements, depth);
					area.SetIsClip(true);
					item.GetChildren().Add(area);
					hashSet.Add(j);
				}
			}
			flag = false;
			list.Add(item);
			hashSet.Add(i);
		}
		return list;
	}

	/// <summary>
	/// Each node goes under the first existing root it matches reversed; otherwise it becomes a new
	/// root that later nodes can attach to.
	/// </summary>
	private void AddToParents(List<LoopNode> nodes, List<LoopNode> parentNodes)
	{
		foreach (LoopNode node in nodes)
		{
			bool added = false;
			foreach (LoopNode parentNode in parentNodes)
			{
				if (CurveLoopGeometry.IsSameLoopReversed(node.GetOutline(), parentNode.GetOutline()))
				{
					parentNode.GetChildren().Add(node);
					added = true;
					break;
				}
			}
			if (!added)
			{
				parentNodes.Add(node);
			}
		}
	}

	/// <summary>
	/// Never returns null: every failed case returns an empty CurveLoop.
	/// </summary>
	private CurveLoop CreateCurveLoop(PathD polygon, double height)
	{
		List<XYZ> list = new List<XYZ>();
		CurveLoop curveLoop = new CurveLoop();
		if (polygon.Count < 3)
		{
			return curveLoop;
		}
		if (polygon.Any())
		{
			list.Add(new XYZ(polygon[0].x, polygon[0].y, height));
			for (int i = 1; i < polygon.Count; i++)
			{
				XYZ xYZ = new XYZ(polygon[i].x, polygon[i].y, height);
				// Drops points within DefaultTolerance of the last kept point, which removes the
				// repeats that tessellation leaves where curves meet.
				if (xYZ.DistanceTo(list.Last()) > AppConfig.DefaultTolerance)
				{
					list.Add(xYZ);
				}
			}
			// A path that ends on its start point would produce a zero-length closing edge, so
			// that last point is removed.
			if (list.Count > 1 && list.Last().DistanceTo(list.First()) < AppConfig.DefaultTolerance)
			{
				list.RemoveAt(list.Count - 1);
			}
		}
		if (list.Count < 3)
		{
			return curveLoop;
		}
		CurveLoop curveLoop2 = new CurveLoop();
		for (int j = 0; j < list.Count; j++)
		{
			XYZ p = list[j];
			// The modulo closes the loop: for the square (0,0),(1,0),(1,1),(0,1) the fourth line
			// runs from (0,1) back to (0,0).
			XYZ xYZ2 = list[(j + 1) % list.Count];
			if (!p.IsAlmostEqualTo(xYZ2))
			{
				curveLoop2.Append(Line.CreateBound(p, xYZ2));
			}
		}
		// An open result is dropped and the empty loop is returned.
		if (!curveLoop2.IsOpen() && curveLoop2.Any())
		{
			curveLoop = curveLoop2;
		}
		return curveLoop;
	}

	/// <summary>
	/// Internal entry points for the private outline and children setters; they set the value with
	/// no check or copy.
	/// </summary>
	internal void SetOutline2(CurveLoop coordinates)
	{
		SetOutline(coordinates);
	}

	internal void SetChildren2(List<LoopNode> nodes)
	{
		SetChildren(nodes);
	}
}
