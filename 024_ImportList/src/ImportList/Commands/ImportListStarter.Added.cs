using Autodesk.Revit.DB;

namespace ImportList.Commands
{
	// The other half of the starter's element holder: the category test that IsSupportedSymbol hands to the document's categories.
	public partial class ImportListStarter
	{
		private sealed partial class ElementHolder
		{
			/// <summary>
			/// True for the document category that the held element belongs to.
			/// </summary>
			public bool MatchesCategory(Category category)
			{
				return category.Id.Equals(TargetElement.Category.Id);
			}
		}
	}
}
