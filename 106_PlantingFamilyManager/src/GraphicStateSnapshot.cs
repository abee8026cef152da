/*
 * Holds fifteen plain values and nothing else: a NeedDetails flag and, for 3D and 2D alike, an
 * active library string plus a library and a geometry string for each of the coarse, medium and
 * fine levels. No property validates, derives or raises change events, so each returns exactly
 * what was last assigned.
 */
namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
using System.Diagnostics;
using System.Runtime.CompilerServices;

/// <summary>
/// Instances carry no defaults beyond the language's: NeedDetails starts false and every string
/// starts null until set.
/// </summary>
internal sealed class GraphicStateSnapshot
{
	/// <summary>
	/// Never hides each backing field from the debugger's variable windows, so only the public
	/// property appears there, not the value twice.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool needDetails;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string activeLibrary3D;

	/// <summary>
	/// Each detail level pairs a Library and a Geometry string; the pairs are stored separately
	/// from each other and from ActiveLibrary3D, with nothing linking them.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string library3DCoarse;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string geometry3DCoarse;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string library3DMedium;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string geometry3DMedium;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string library3DFine;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string geometry3DFine;

	/// <summary>
	/// The 2D group mirrors the 3D group field for field, so code copying between them can swap 3D
	/// for 2D in the names.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string activeLibrary2D;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string library2DCoarse;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string geometry2DCoarse;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string library2DMedium;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string geometry2DMedium;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string library2DFine;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string geometry2DFine;

	public bool NeedDetails
	{
		get
		{
			return this.needDetails;
		}
		set
		{
			this.needDetails = value;
		}
	}

	/// <summary>
	/// Setters store straight into the backing fields with no check, so null and empty strings are
	/// accepted.
	/// </summary>
	public string ActiveLibrary3D
	{
		get
		{
			return this.activeLibrary3D;
		}
		set
		{
			this.activeLibrary3D = value;
		}
	}

	public string Library3DCoarse
	{
		get
		{
			return this.library3DCoarse;
		}
		set
		{
			this.library3DCoarse = value;
		}
	}

	public string Geometry3DCoarse
	{
		get
		{
			return this.geometry3DCoarse;
		}
		set
		{
			this.geometry3DCoarse = value;
		}
	}

	public string Library3DMedium
	{
		get
		{
			return this.library3DMedium;
		}
		set
		{
			this.library3DMedium = value;
		}
	}

	public string Geometry3DMedium
	{
		get
		{
			return this.geometry3DMedium;
		}
		set
		{
			this.geometry3DMedium = value;
		}
	}

	public string Library3DFine
	{
		get
		{
			return this.library3DFine;
		}
		set
		{
			this.library3DFine = value;
		}
	}

	public string Geometry3DFine
	{
		get
		{
			return this.geometry3DFine;
		}
		set
		{
			this.geometry3DFine = value;
		}
	}

	public string ActiveLibrary2D
	{
		get
		{
			return this.activeLibrary2D;
		}
		set
		{
			this.activeLibrary2D = value;
		}
	}

	public string Library2DCoarse
	{
		get
		{
			return this.library2DCoarse;
		}
		set
		{
			this.library2DCoarse = value;
		}
	}

	public string Geometry2DCoarse
	{
		get
		{
			return this.geometry2DCoarse;
		}
		set
		{
			this.geometry2DCoarse = value;
		}
	}

	public string Library2DMedium
	{
		get
		{
			return this.library2DMedium;
		}
		set
		{
			this.library2DMedium = value;
		}
	}

	public string Geometry2DMedium
	{
		get
		{
			return this.geometry2DMedium;
		}
		set
		{
			this.geometry2DMedium = value;
		}
	}

	public string Library2DFine
	{
		get
		{
			return this.library2DFine;
		}
		set
		{
			this.library2DFine = value;
		}
	}

	public string Geometry2DFine
	{
		get
		{
			return this.geometry2DFine;
		}
		set
		{
			this.geometry2DFine = value;
		}
	}
}
