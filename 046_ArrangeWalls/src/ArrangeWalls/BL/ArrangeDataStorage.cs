using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace ArrangeWalls.BL
{
	/// <summary>
	/// Class implementing data storage for the plugin.
	/// </summary>
	public class ArrangeDataStorage
	{
		/// <summary>
		/// Initialize a new ArrangeDataStorage object.
		/// </summary>
		public ArrangeDataStorage() { }

		/// <summary>
		/// Gets or sets the minimum height.
		/// </summary>
		public double MinimumHeight { get; set; } = 0;

		/// <summary>
		/// Gets or sets the depth.
		/// </summary>
		public double Depth { get; set; } = 0;

		/// <summary>
		/// Gets or sets the step offset.
		/// </summary>
		public double StepOffset { get; set; } = 0;

		/// <summary>
		/// Gets or sets the step round off.
		/// </summary>
		public double StepRoundOff { get; set; } = 0;

		/// <summary>
		/// Gets or sets a value indicating whether the length pattern is enabled.
		/// </summary>
		public bool IsLengthPatternEnabled { get; set; } = false;

		/// <summary>
		/// Gets or sets the main part.
		/// </summary>
		public double MainPart { get; set; } = 0;

		/// <summary>
		/// Gets or sets the left over.
		/// </summary>
		public double LeftOver { get; set; } = 0;

		/// <summary>
		/// Gets or sets the distance to reference.
		/// </summary>
		public double DistanceToReference { get; set; } = 0;

		/// <summary>
		/// Gets or sets a value indicating whether the manual selection is enabled.
		/// </summary>
		public bool IsManualSelection { get; set; } = false;

		/// <summary>
		/// Gets or sets the target categories.
		/// </summary>
		public List<BuiltInCategory> TargetCategories { get; set; } = new List<BuiltInCategory>();

		/// <summary>
		/// Gets or sets a value indicating whether to analyze links.
		/// </summary>
		public bool AnalyzeLinks { get; set; } = false;

		/// <summary>
		/// Set the arrange data.
		/// </summary>
		/// <param name="arrangeData">The arrange data to set.</param>
		public void SetArrangeData(ArrangeData arrangeData)
		{
			// Every property is overwritten, so fields the caller left unset come back as that
			// object's defaults rather than the values held here. A null arrangeData throws
			// NullReferenceException before any property changes.
			MinimumHeight = arrangeData.MinimumHeight;
			Depth = arrangeData.Depth;
			StepOffset = arrangeData.StepOffset;
			StepRoundOff = arrangeData.StepRoundOff;
			IsLengthPatternEnabled = arrangeData.IsLengthPatternEnabled;
			MainPart = arrangeData.MainPart;
			LeftOver = arrangeData.LeftOver;
			DistanceToReference = arrangeData.DistanceToReference;
			IsManualSelection = arrangeData.IsManualSelection;
			// The list is assigned by reference, not copied, so later changes to the passed
			// ArrangeData's list also change TargetCategories here. A null list is stored as null,
			// replacing the empty default.
			TargetCategories = arrangeData.TargetCategories;
			AnalyzeLinks = arrangeData.AnalyzeLinks;
		}

		/// <summary>
		/// Get the arrange data.
		/// </summary>
		/// <returns>The arrange data.</returns>
		public ArrangeData GetArrangeData()
		{
			// Each call builds a new ArrangeData, but TargetCategories is handed over as the same
			// list instance, so a caller that edits the returned list also edits this storage.
			var arrangeData = new ArrangeData
			{
				MinimumHeight = MinimumHeight,
				Depth = Depth,
				StepOffset = StepOffset,
				StepRoundOff = StepRoundOff,
				IsLengthPatternEnabled = IsLengthPatternEnabled,
				MainPart = MainPart,
				LeftOver = LeftOver,
				DistanceToReference = DistanceToReference,
				IsManualSelection = IsManualSelection,
				TargetCategories = TargetCategories,
				AnalyzeLinks = AnalyzeLinks
			};
			// No validation or rounding is applied; values come back exactly as stored, including
			// zeros when nothing was set.
			return arrangeData;
		}
	}
}
