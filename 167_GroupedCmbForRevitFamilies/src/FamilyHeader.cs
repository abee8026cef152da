/*
 * Holds a family's name and string Id; BLogic puts either the family's element id or a marker in
 * Id.
 */
namespace GroupedCmbForRevitFamilies;

public class FamilyHeader
{
	private string name;

	private string id;

	public string Name
	{
		get
		{
			return name;
		}
		set
		{
			name = value;
		}
	}

	public string Id
	{
		get
		{
			return id;
		}
		set
		{
			id = value;
		}
	}
}
