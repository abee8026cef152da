/*
 * Describes one selectable family type: its family header, type name and id, an optional preview
 * image, an enabled flag and a sort priority.
 */
using Autodesk.Revit.DB;

namespace GroupedCmbForRevitFamilies;

public class FamilyToPlace
{
	private ElementId symbId;

	private string symbName;

	private FamilyHeader family;

	private System.Windows.Media.ImageSource picture;

	private bool enabled;

	private int sortPriority;

	public FamilyHeader Family
	{
		get
		{
			return family;
		}
		set
		{
			family = value;
		}
	}

	public string SymbName
	{
		get
		{
			return symbName;
		}
		set
		{
			symbName = value;
		}
	}

	public ElementId SymbId
	{
		get
		{
			return symbId;
		}
		set
		{
			symbId = value;
		}
	}

	public System.Windows.Media.ImageSource Picture
	{
		get
		{
			return picture;
		}
		set
		{
			picture = value;
		}
	}

	public bool Enabled
	{
		get
		{
			return enabled;
		}
		set
		{
			enabled = value;
		}
	}

	public int SortPriority
	{
		get
		{
			return sortPriority;
		}
		set
		{
			sortPriority = value;
		}
	}

	/// <summary>
	/// The defaults are a new FamilyHeader, so callers can set Family.Name at once, plus enabled,
	/// no picture and priority 2, which BLogic lowers to 1 for the NotSorted entry.
	/// </summary>
	public FamilyToPlace()
	{
		family = new FamilyHeader();
		enabled = true;
		picture = null;
		sortPriority = 2;
	}
}
