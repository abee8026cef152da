/*
 * Holds one colour-range scheme for an analysis: a sorted list of break values splits the axis
 * into Values.Count + 1 ranges, and each range has a colour and a validity flag. CreateRanges
 * builds one EnvRangeElementNew per range and subscribes to its events, so edits made on a range
 * are written back into the shared Values, Colors, ValidList and AnchorColors lists and passed on
 * to the neighbouring range. UpdateValues regenerates the break values from the first and last
 * value using the creation rule, then rebuilds the ranges. GetPointsWithColor slices one triangle
 * by each range's Z limits into coloured sub-triangles, and the equality helpers compare schemes
 * by values, colours, validity and base element.
 */
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.ColorAnalyseCreatorNS.PreliminaryShapesGrouperNS.ElevationPreliminaryShapesGrouperNS;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using ColorAnalyseCommonSchemas.Misc;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Color = Autodesk.Revit.DB.Color;

namespace ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel
{
	public class EnvRangeSchema : INotifyPropertyChanged
	{
		#region Properties

		private readonly AnalysType analysType;
		private IList<EnvRangeElementNew> ranges;
		private IList<double> values;
		private IList<Color> colors;
		/// <summary>
		/// Used only with custom palettes: colours that ApplyPalette spreads over the ranges, with
		/// the first and last entries kept equal to the first and last range colours.
		/// </summary>
		private IList<Color> anchorColors = new List<Color>();
		private readonly string guid;
		private string elevationBaseElementGuid;
		private string colorSchemeUniqueId;
		private int numberOfRanges;
		private double rangeStep;
		private SchemaCreationRule schemaCreationRule;
		private string name;
		private double elevationBase;
		private readonly IColorPalette envColorScheme;
		private IList<bool> validList;

		#endregion

		#region Events and Constructors
		public EnvRangeSchema(
			string name,
			AnalysType analysType,
			IList<double> values,
			IList<Color> colors,
			IList<Color> anchorColors,
			IList<bool> isValidList,
			string schemeGuid,
			string elevationBaseElementGuid,
			string colorSchemeUniqueId,
			int numberOfRanges,
			double rangeStep,
			SchemaCreationRule rule)
		{
			this.analysType = analysType;
			ColorSchemeUniqueId = colorSchemeUniqueId;
			Name = name;
			Values = values.ToList();
			Colors = colors.ToList();
			AnchorColors = anchorColors.ToList();
			ValidList = isValidList.ToList();
			ElevationBaseElementGuid = elevationBaseElementGuid;
			elevationBase = IoCContainer.ResolveMain<ITopoExporter>().GetElevation(ElevationBaseElementGuid);
			ranges = CreateRanges(values, colors, isValidList);
			// A null guid gives the schema a new identity; Duplicate relies on this, while Clone
			// passes the existing guid through.
			guid = schemeGuid ?? System.Guid.NewGuid().ToString();
			NumberOfRanges = numberOfRanges;
			RangeStep = rangeStep;
			SchemaCreationRule = rule;
			envColorScheme = IoCContainer.ResolveMain<IColorPalette>();
		}

		#endregion

		public AnalysType AnalysType => analysType;

		public IList<double> Values
		{
			get => values;
			private set => values = value;
		}

		public IList<Color> Colors
		{
			get => colors;
			private set => colors = value;
		}

		public IList<Color> AnchorColors
		{
			get => anchorColors;
			private set => anchorColors = value;
		}

		public string Guid => guid;

		public string ElevationBaseElementGuid
		{
			get => elevationBaseElementGuid;
			private set => elevationBaseElementGuid = value;
		}

		public string ColorSchemeUniqueId
		{
			get => colorSchemeUniqueId;
			private set => colorSchemeUniqueId = value;
		}

		public int NumberOfRanges
		{
			get => numberOfRanges;
			private set => numberOfRanges = value;
		}

		public double RangeStep
		{
			get => rangeStep;
			private set => rangeStep = value;
		}

		public SchemaCreationRule SchemaCreationRule
		{
			get => schemaCreationRule;
			private set => schemaCreationRule = value;
		}

		public event Action IsValidHasChanged;
		public event Action StartValueChanged;
		public event Action EndValueChanged;

		public string Name
		{
			get => name;
			private set
			{
				name = value;
				OnPropertyChanged();
			}
		}

		public IList<bool> ValidList
		{
			get => validList;
			private set => validList = value;
		}

		/// <summary>
		/// Pads the break values with null at both ends, so range i runs from padded[i] to padded[i
		/// + 1]. For values {0, 3, 6} this gives four ranges: (null..0), (0..3), (3..6), (6..null),
		/// so the first and last ranges are open-ended. Colours and validity flags are read by
		/// range index and need at least Values.Count + 1 entries.
		/// </summary>
		private IList<EnvRangeElementNew> CreateRanges(IList<double> rangeValues, IList<Color> rangeColors, IList<bool> isValidList)
		{
			List<double?> valuesWithNullElements = rangeValues.Cast<double?>().ToList();
			valuesWithNullElements.Add(null);
			valuesWithNullElements.Insert(0, null);

			EnvRangeElementNew[] out_ENVCollection = new EnvRangeElementNew[rangeColors.Count];

			for (int i = 0; i < rangeValues.Count + 1; i++)
			{
				double? startValue = valuesWithNullElements[i];
				double? endValue = valuesWithNullElements[i + 1];
				Color color = rangeColors[i];
				bool isValid = isValidList[i];
				// Each range is given its own index, which the handlers below use to find the
				// matching slot in the shared lists and the neighbouring ranges.
				EnvRangeElementNew rangeElement = new EnvRangeElementNew(startValue, endValue, color, isValid, i, elevationBase);
				rangeElement.StartValueChanged += HandleStartValueChanged;
				rangeElement.EndValueChanged += HandleEndValueChanged;
				rangeElement.IsValidChanged += HandleIsValidChanged;
				rangeElement.ColorChanged += HandleColorChanged;

				out_ENVCollection[i] = rangeElement;
			}

			return out_ENVCollection;
		}

		/// <summary>
		/// With a custom palette, the first and last range colours are the anchors the palette is
		/// spread between, so changing either one also updates AnchorColors.
		/// </summary>
		private void HandleColorChanged(Color color, int rangeIndex)
		{
			Colors[rangeIndex] = color;
			if (envColorScheme.GetPalette(ColorSchemeUniqueId).IsCustom)
			{
				if (rangeIndex == 0)
				{
					AnchorColors[0] = color;
				}

				if (rangeIndex == ranges.Count - 1)
				{
					AnchorColors[AnchorColors.Count - 1] = color;
				}
			}
		}

		private void HandleIsValidChanged(bool isValid, int index)
		{
			ValidList[index] = isValid;
			IsValidHasChanged?.Invoke();
		}

		/// <summary>
		/// The end of range index is Values[index], which is also the start of range index + 1.
		/// Index 0 holds the overall start value, and index ranges.Count - 2 holds the last break
		/// value, so those two cases raise the schema-level events.
		/// </summary>
		private void HandleEndValueChanged(double? currentValue, int index)
		{
			Values[index] = currentValue.Value;
			ranges[index + 1].SetStartValue(currentValue);
			if (index == 0)
			{
				StartValueChanged?.Invoke();
			}

			if (index == ranges.Count - 2)
			{
				EndValueChanged?.Invoke();
			}
		}

		/// <summary>
		/// The start of range index is Values[index - 1], which is also the end of range index - 1.
		/// Index 1 starts at the first break value, and the last range, at Colors.Count - 1, starts
		/// at the last one.
		/// </summary>
		private void HandleStartValueChanged(double? currentValue, int index)
		{
			Values[index - 1] = currentValue.Value;
			ranges[index - 1].SetEndValue(currentValue);

			if (index == Colors.Count - 1)
			{
				EndValueChanged?.Invoke();
			}

			if (index == 1)
			{
				StartValueChanged?.Invoke();
			}
		}

		/// <summary>
		/// Invalid ranges are left out of the legend here, while CollectAllElements includes every
		/// range.
		/// </summary>
		internal IList<LegendItem> CollectElementsInRange(Document activeDocument, double minValue, double maxValue)
		{
			return ranges
				.Where(x => x.IsValid)
				.Select(x => x.ToEnvViewShape(activeDocument, minValue, maxValue)).ToList();
		}

		/// <summary>
		/// The ranges whose limits meet the values from start to end.
		/// </summary>
		internal IList<EnvRangeElementNew> GetElementsInRange(Document activeDocument, double start, double end)
		{
			// Validity is not checked here, so disabled ranges are returned too.
			return ranges
				.Where(x => x.AreLimitsIntersecting(start, end))
				.ToList();
		}

		internal IList<LegendItem> CollectAllElements(Document activeDocument)
		{
			return ranges.Select(x => x.CreateDisplay(activeDocument)).ToList();
		}

		/// <summary>
		/// Keeps the same Guid, so the copy stands for the same scheme; the constructor copies the
		/// four lists with ToList, so edits to the copy do not reach this schema's lists.
		/// </summary>
		public EnvRangeSchema Clone()
		{
			return new EnvRangeSchema(
				this.Name,
				this.AnalysType,
				this.Values,
				this.Colors,
				AnchorColors,
				ValidList,
				Guid,
				ElevationBaseElementGuid,
				ColorSchemeUniqueId,
				NumberOfRanges,
				RangeStep,
				SchemaCreationRule
			);
		}

		public void SetName(string newName)
		{
			Name = newName;
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Pushes the new base elevation into every existing range, so their limits stay consistent
		/// without rebuilding them.
		/// </summary>
		public void SetBaseElevation(string elevationBaseElementUniqueId, double  baseElevation)
		{
			ElevationBaseElementGuid = elevationBaseElementUniqueId;
			elevationBase = baseElevation;
			foreach (EnvRangeElementNew rangeElement in ranges)
			{
				rangeElement.SetBaseElevation(baseElevation);
			}
		}

		/// <summary>
		/// Picks the first range whose validity flag is set and disables its check box.
		/// </summary>
		public void DisableLastValidCheckBox()
		{
			int index = ValidList.Select((x, i) => (x, i)).FirstOrDefault(x => x.x).i;
			if (index == -1)
			{
				return;
			}
			ranges[index].DisableCheckBox();
		}

		public void EnableAllCheckBoxes()
		{
			foreach (EnvRangeElementNew rangeElement in ranges)
			{
				rangeElement.EnableCheckBox();
			}
		}

		public IList<EnvRangeElementNew> GetEnvRangeElements()
		{
			return ranges;
		}

		public EnvRangeSchema Duplicate(string name)
		{
			return new EnvRangeSchema(
				name,
				AnalysType,
				Values,
				Colors,
				AnchorColors,
				ValidList,
				null,
				ElevationBaseElementGuid,
				ColorSchemeUniqueId,
				NumberOfRanges,
				RangeStep,
				SchemaCreationRule
				);
		}

		/// <summary>
		/// Values are compared with a 0.00001 tolerance and colours by RGB only; the name, creation
		/// rule, range count and step are not compared.
		/// </summary>
		public bool AreEqual(EnvRangeSchema modifiedSchema)
		{
			return AreValuesEqual(modifiedSchema) &&
				   AreColorsEqual(modifiedSchema.Colors) &&
				   AreValidsEqual(modifiedSchema.ValidList) &&
				   IsEqualBaseElevationGuid(modifiedSchema.ElevationBaseElementGuid);
		}

		private bool IsEqualBaseElevationGuid(string modifiedSchemaBaseGuid)
		{
			return ElevationBaseElementGuid.Equals(modifiedSchemaBaseGuid);
		}

		private bool AreValidsEqual(IList<bool> modifiedSchemaValidList)
		{
			if (ValidList.Count != modifiedSchemaValidList.Count)
			{
				return false;
			}

			for (int i = 0; i < ValidList.Count; i++)
			{
				if (ValidList[i] != modifiedSchemaValidList[i])
				{
					return false;
				}
			}

			return true;
		}

		private bool AreColorsEqual(IList<Color> modifiedSchemaColors)
		{
			if (Colors.Count != modifiedSchemaColors.Count)
			{
				return false;
			}

			for (int i = 0; i < Colors.Count; i++)
			{
				if (!AreColorsEqual(Colors[i], modifiedSchemaColors[i]))
				{
					return false;
				}
			}

			return true;
		}

		private bool AreColorsEqual(Color thisColor, Color otherSchemaColor)
		{
			return thisColor.Red == otherSchemaColor.Red &&
				   thisColor.Green == otherSchemaColor.Green &&
				   thisColor.Blue == otherSchemaColor.Blue;
		}

		private bool AreValuesEqual(EnvRangeSchema modifiedSchema)
		{
			if (Values.Count != modifiedSchema.Values.Count)
			{
				return false;
			}

			for (int i = 0; i < Values.Count; i++)
			{
				if (!(Math.Abs(Values[i] - modifiedSchema.Values[i]) < 0.00001))
				{
					return false;
				}
			}

			return true;
		}

		public double  GetBaseElevation()
		{
			return elevationBase;
		}

		/// <summary>
		/// When switching into a custom palette from a palette that is not custom, the old
		/// palette's colours become the anchors, with the ends replaced by the current first and
		/// last range colours, so the visible end colours are kept. A custom-to-custom switch keeps
		/// the existing anchors. A palette that is not custom is spread over ranges.Count and
		/// written into every range.
		/// </summary>
		public void SetColorScheme(string colorSchemeUniqueId)
		{
			string currentColorSchemeUniqueId = ColorSchemeUniqueId;
			ColorSchemeUniqueId = colorSchemeUniqueId;
			ColorScheme currentColorScheme = envColorScheme.GetPalette(ColorSchemeUniqueId);
			if (currentColorScheme.IsCustom)
			{
				if (envColorScheme.GetPalette(currentColorSchemeUniqueId).IsCustom)
				{
					return;
				}

				List<Color> customColor = envColorScheme.GetPalette(currentColorSchemeUniqueId).Colors.ToList();
				customColor[0] = Colors.FirstOrDefault();
				customColor[customColor.Count - 1] = Colors.LastOrDefault();
				AnchorColors = customColor;
				return;
			}

			Colors = GetMappedColorsBasedAsNecessaryCount(currentColorScheme.Colors);
			for (int i = 0; i < Colors.Count; i++)
			{
				ranges[i].SetColorThrowCode(Colors[i]);
			}
		}

		private IList<Color> GetMappedColorsBasedAsNecessaryCount(IList<Color> currentColorSchemeColors)
		{
			return envColorScheme.ApplyPalette(currentColorSchemeColors, ranges.Count);
		}

		public bool AreValuesOrColorsCustom()
		{
			return AreValuesCustom() || AreColorsCustom();
		}

		/// <summary>
		/// Only custom palettes can count as custom colours: the expected colours are rebuilt from
		/// the anchors for Values.Count + 1 ranges, and any RGB difference from the current colours
		/// makes the result true.
		/// </summary>
		private bool AreColorsCustom()
		{
			ColorScheme envColorScheme = this.envColorScheme.GetPalette(ColorSchemeUniqueId);
			if (!envColorScheme.IsCustom)
			{
				return false;
			}

			int requiredApproxLength = Values.Count + 1;
			IList<Color> sourceColors = envColorScheme.IsCustom ? AnchorColors : envColorScheme.Colors;
			IList<Color> anchoredMappedColors = this.envColorScheme.ApplyPalette(sourceColors, requiredApproxLength);

			bool result = AreColorsEqual(anchoredMappedColors);
			result = !result;
			return result;
		}

		/// <summary>
		/// Values count as custom when they differ, beyond 0.00001 or in count, from the partition
		/// the creation rule would produce from the current first and last values.
		/// </summary>
		private bool AreValuesCustom()
		{
			IList<double> rangePartitionValues = GetRangePartitionValues();
			return !AreValuesEquals(Values, rangePartitionValues);
		}

		private bool AreValuesEquals(IList<double> first, IList<double> second)
		{
			if (first.Count == second.Count)
			{
				return first.Select((x, i) => Math.Abs(x - second[i]) < 0.00001).All(x => x);
			}

			return false;
		}

		public void SetNumberOfRanges(int numberOfRanges)
		{
			NumberOfRanges = numberOfRanges;
		}

		/// <summary>
		/// Values[0] is both the end of range 0 and the start of range 1, so both ranges are
		/// updated.
		/// </summary>
		public void SetStartValue(double startValue)
		{
			Values[0] = startValue;
			ranges[0].SetEndValue(startValue);
			ranges[1].SetStartValue(startValue);
		}

		/// <summary>
		/// Regenerates the break values, then keeps the existing colours and validity flags only if
		/// the range count is unchanged; otherwise colours are re-spread from the palette or
		/// anchors, and every range is made valid again. Ranges are rebuilt last, because
		/// CreateRanges reads the new lists.
		/// </summary>
		public void UpdateValues()
		{
			Values = GetRangePartitionValues();
			int requiredApproxLength = Values.Count + 1;
			ColorScheme envColorScheme = this.envColorScheme.GetPalette(ColorSchemeUniqueId);
			IList<Color> sourceColors = envColorScheme.IsCustom? AnchorColors : envColorScheme.Colors;
			Colors = GetMappedColors(sourceColors, requiredApproxLength);
			ValidList = GetMappedValidList(requiredApproxLength);
			ranges = CreateRanges();
		}

		/// <summary>
		/// Unsubscribes from the old range elements first, so that events they raise later no
		/// longer write into this schema's lists with indexes that may be stale.
		/// </summary>
		private IList<EnvRangeElementNew> CreateRanges()
		{
			foreach (EnvRangeElementNew rangeElement in ranges??new List<EnvRangeElementNew>())
			{
				rangeElement.StartValueChanged -= HandleStartValueChanged;
				rangeElement.EndValueChanged -= HandleEndValueChanged;
				rangeElement.IsValidChanged -= HandleIsValidChanged;
				rangeElement.ColorChanged -= HandleColorChanged;
			}

			return CreateRanges(Values, Colors, ValidList);
		}

		private IList<bool> GetMappedValidList(int requiredApproxLength)
		{
			if (ValidList.Count.Equals(requiredApproxLength))
			{
				return ValidList;
			}
			return Enumerable.Range(0, requiredApproxLength).Select(x => true).ToList();
		}

		private IList<Color> GetMappedColors(IList<Color> sourceColors, int requiredApproxLength)
		{
			if (!Colors.Count.Equals(requiredApproxLength) )
			{
				return envColorScheme.ApplyPalette(sourceColors, requiredApproxLength);
			}
			return Colors;
		}

		/// <summary>
		/// Both rules keep the current first and last values as the outer break values; only the
		/// points in between change.
		/// </summary>
		private IList<double> GetRangePartitionValues()
		{
			switch (SchemaCreationRule)
			{
				case SchemaCreationRule.NumberOfRanges:
					return GetRangePartitionValueBasedInNumberOfValues(NumberOfRanges);
				case SchemaCreationRule.RangeInterval:
					return GetRangePartitionValuesBasedInInterval();
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Steps from the start by RangeStep and always ends on the exact end value. Example: start
		/// 0, end 10, step 3 gives ceil(10 / 3) + 1 = 5, so the loop adds 0, 3, 6, 9 and then 10 is
		/// appended, making the last interval shorter.
		/// </summary>
		private IList<double> GetRangePartitionValuesBasedInInterval()

		{
			double rangeStart = Values.FirstOrDefault();
			double rangeEnd = Values.LastOrDefault();

			int numberOfIntervals = Convert.ToInt32(Math.Ceiling((rangeEnd - rangeStart) / RangeStep)) + 1;
			List<double> partitionValues = new List<double>();
			for (int i = 0; i < numberOfIntervals - 1; i++)
			{
				partitionValues.Add(rangeStart + RangeStep * i);
			}

			partitionValues.Add(rangeEnd);
			return partitionValues;
		}

		/// <summary>
		/// NumberOfRanges counts the open-ended outer ranges, so it needs NumberOfRanges - 1 break
		/// values. Example: 5 ranges, start 0, end 9 gives step 9 / 3 = 3 and values 0, 3, 6, 9,
		/// which produce ranges (..0), 0-3, 3-6, 6-9 and (9..).
		/// </summary>
		private IList<double> GetRangePartitionValueBasedInNumberOfValues(int numberOfIntervals)
		{
			double rangeStart = Values.FirstOrDefault();
			double rangeEnd = Values.LastOrDefault();

			int exclusiveNumberOfValues = numberOfIntervals - 1;
			double stepSize = (rangeEnd - rangeStart) / (exclusiveNumberOfValues - 1);
			List<double> partitionValues = new List<double>();
			for (int i = 0; i < exclusiveNumberOfValues - 1; i++)
			{
				partitionValues.Add(rangeStart + stepSize * i);
			}

			partitionValues.Add(rangeEnd);
			return partitionValues;
		}

		/// <summary>
		/// The last break value is the end of the second-to-last range and the start of the last
		/// range.
		/// </summary>
		public void SetEndValue(double endValue)
		{
			Values[Values.Count - 1] = endValue;
			ranges[ranges.Count - 2].SetEndValue(endValue);
			ranges[ranges.Count - 1].SetStartValue(endValue);
		}

		public void SetCreationRule(SchemaCreationRule rule)
		{
			SchemaCreationRule = rule;
		}

		public void SetRangeInterval(double rangeInterval)
		{
			RangeStep = rangeInterval;
		}

		/// <summary>
		/// Returns the colour of the first valid range that contains the value, or null when no
		/// valid range contains it.
		/// </summary>
		public Color GetColor(double value)
		{
			EnvRangeElementNew currentRangeElement =
				ranges.Where(x => x.IsValid).FirstOrDefault(x => x.IsValueInside(value));

			return currentRangeElement?.GetColor();
		}

		/// <summary>
		/// Takes the three corners of one triangle and, for each range whose limits overlap the
		/// triangle's Z span, cuts out the polygon between the range's start and end heights. The
		/// polygon is made from the cut points plus the corners inside the band, and it is
		/// fan-triangulated into one to three triangles with the range colour; invalid ranges yield
		/// a null colour.
		/// </summary>
		public IList<PointsWithColor> GetPointsWithColor(IList<XYZ> points)
		{
			List<PointsWithColor> resultPointsWithColor = new List<PointsWithColor>();
			List<EnvRangeElementNew> rangeElements = ranges.ToList();
			if (!rangeElements.Any())
			{
				return resultPointsWithColor;
			}

			double tolerance = 1 / 304.8;
			// Edges shorter than the length threshold are dropped, so a nearly degenerate triangle
			// gives fewer curves; the Z extent is taken from the start points of the remaining
			// edges.
			IList<Curve> curves = CreateCurves(points);
			List<XYZ> allXYZs = curves.Select(x => x.GetEndPoint(0)).ToList();
			double minZ = allXYZs.Min(x => x.Z);
			double maxZ = allXYZs.Max(x => x.Z);
			RangeLimit planeRangeLimit = new RangeLimit(minZ, maxZ);

			foreach (EnvRangeElementNew rangeElementNew in rangeElements)
			{
				RangeLimit currentRangeLimit = rangeElementNew.RangeLimit;
				if (!currentRangeLimit.Intersects(planeRangeLimit))
				{
					continue;
				}

				double startValue = currentRangeLimit.GetStartValueDouble();
				double endValue = currentRangeLimit.GetEndValueDouble();

				List<XYZ> intersects = curves.SelectMany(x => CreateIntersections(x, startValue))
					.Distinct(new XYZComparer(0.00001)).ToList();
				bool areAnyStart = intersects.Any();
				List<XYZ> intersectsEnd = curves.SelectMany(x => CreateIntersections(x, endValue))
					.Distinct(new XYZComparer(0.00001)).ToList();
				bool areAnyEnd = intersectsEnd.Any();
				List<XYZ> currentXYZs = new List<XYZ>();
				// Only the lower plane cuts the triangle: the kept part is the corners above it
				// plus the cut points.
				if (areAnyStart && !areAnyEnd)
				{
					List<XYZ> totalXyzs = allXYZs.Where(x => x.Z> startValue).ToList();
					totalXyzs.AddRange(intersects);
					currentXYZs = totalXyzs.Distinct(new XYZComparer(0.00001)).ToList();
				}

				// Both planes cut the triangle: keep both sets of cut points and the vertices
				// between the two planes.
				if (areAnyStart & areAnyEnd)
				{
					intersects.AddRange(intersectsEnd);
					intersects.AddRange(allXYZs.Where(x => x.Z > startValue && x.Z < endValue).ToList());
					currentXYZs = intersects.Distinct(new XYZComparer(0.00001)).ToList();
				}

				// Only the upper plane cuts the triangle: the kept part is the corners below it
				// plus the cut points.
				if (!areAnyStart & areAnyEnd)
				{
					List<XYZ> totalXyzs = allXYZs.Where(x => x.Z < endValue).ToList();
					totalXyzs.AddRange(intersectsEnd);
					currentXYZs = totalXyzs.Distinct(new XYZComparer(0.00001)).ToList();
				}

				// Neither plane cuts, and the whole triangle lies inside the band within 0.00001,
				// so the triangle is kept whole.
				if (!currentXYZs.Any() && minZ > startValue - 0.00001 && maxZ < endValue + 0.00001)
				{
					currentXYZs = allXYZs;
				}

				// Merging again with the coarser tolerance removes near-duplicate points, so
				// slivers with fewer than three distinct points are skipped.
				currentXYZs = currentXYZs.Distinct(new XYZComparer(tolerance)).ToList();
				if (currentXYZs.Count < 3)
				{
					continue;
				}

				IList<XYZ> oredered = Order(currentXYZs);
				if (oredered==null||!oredered.Any())
				{
					continue;
				}

				Color color = ValidateRange(rangeElementNew);
				// A triangle cut by two planes gives at most five points, so other counts are not
				// emitted; the points are joined as a fan from the first point.
				switch (oredered.Count)
				{
					case 3:
						resultPointsWithColor.Add(new PointsWithColor(oredered, color));
						break;
					case 4:
						resultPointsWithColor.Add(new PointsWithColor(new List<XYZ>{oredered[0], oredered[1], oredered[2]}, color));
						resultPointsWithColor.Add(new PointsWithColor(new List<XYZ>{oredered[0], oredered[2], oredered[3]}, color));
						break;
					case 5:
						resultPointsWithColor.Add(new PointsWithColor(new List<XYZ>{oredered[0], oredered[1], oredered[2]}, color));
						resultPointsWithColor.Add(new PointsWithColor(new List<XYZ>{oredered[0], oredered[2], oredered[3]}, color));
						resultPointsWithColor.Add(new PointsWithColor(new List<XYZ>{oredered[0], oredered[3], oredered[4]}, color));
						break;
				}
			}
			
			return resultPointsWithColor;
		}

		private Color ValidateRange(EnvRangeElementNew rangeElementNew)
		{
			if (!rangeElementNew.IsValid)
			{
				return null;
			}

			return rangeElementNew.GetColor();
		}

		/// <summary>
		/// Builds a local frame at the centroid: X points toward the first point, and Z is the
		/// polygon normal turned to face upward. The points are sorted by their angle in that frame
		/// and then mapped back to world coordinates. Any exception while building the frame gives
		/// an empty list, which the caller skips.
		/// </summary>
		private IList<XYZ> Order(List<XYZ> currentXYZs)
		{
			if (currentXYZs.Count < 3)
			{
				return null;
			}

			try
			{
				Plane plane = Plane.CreateByThreePoints(currentXYZs[0], currentXYZs[1], currentXYZs[2]);
				XYZ mid = currentXYZs.Aggregate((x, y) => x + y) / currentXYZs.Count;
				Transform transform = Transform.Identity;
				transform.Origin = mid;
				transform.BasisX = (currentXYZs.First() - mid).Normalize();
				transform.BasisZ = plane.Normal.DotProduct(XYZ.BasisZ) > 0 ? plane.Normal.Normalize() : plane.Normal.Negate().Normalize();
				transform.BasisY = transform.BasisZ.CrossProduct(transform.BasisX).Normalize();

				transform = transform.Inverse;
				// After the first Inverse, transform maps world to local, so
				// transform.Inverse.OfPoint maps the sorted local points back to world.
				return currentXYZs.Select(transform.OfPoint).OrderBy(GetAngle).Select(transform.Inverse.OfPoint).ToList();
			}
			catch
			{
				return new List<XYZ>();
			}
		}

		/// <summary>
		/// Signed angle from the local X axis in the range -π to π, the same value Math.Atan2(Y, X)
		/// would give.
		/// </summary>
		private double GetAngle(XYZ xyz)
		{
			double value = Math.Sqrt(Math.Pow(xyz.X, 2) + Math.Pow(xyz.Y, 2));
			return (xyz.Y > 0 ? 1 : -1) * Math.Acos(xyz.X / value);
		}

		/// <summary>
		/// Endpoints that CompareToHeightZZ matches to the height are returned as they are.
		/// Otherwise an edge that strictly crosses the height is interpolated. Example: (0,0,0) to
		/// (2,0,2) at height 1 gives a slope of (0.707, 0, 0.707) and a distance of 1 / 0.707 =
		/// 1.414, which yields the point (1, 0, 1).
		/// </summary>
		private List<XYZ> CreateIntersections(Curve curve, double heightZ)
		{
			const double tolerance = 0.00001;
			List<XYZ> xyzs = Enumerable.Range(0, 2).Select(curve.GetEndPoint).OrderBy(x => x.Z).ToList();
			if (xyzs.Any(x => x.CompareToHeightZZ(heightZ)))
			{
				return xyzs.Where(x => x.CompareToHeightZZ(heightZ)).ToList();
			}

			// The strict crossing test rules out horizontal edges, so slope.Z is never zero in the
			// division below.
			if (xyzs[0].Z < heightZ - tolerance && xyzs[1].Z > heightZ + tolerance)
			{
				XYZ slope = (xyzs[1] - xyzs[0]).Normalize();
				double percernt = (heightZ - xyzs[0].Z) / slope.Z;
				double newX = slope.X * percernt + xyzs[0].X;
				double newY = slope.Y * percernt + xyzs[0].Y;

				return new List<XYZ> { new XYZ(newX, newY, heightZ) };
			}

			return new List<XYZ>();
		}

		/// <summary>
		/// Expects at least three points and uses only the first three, treating them as a closed
		/// triangle; an edge is skipped when its length is not above the threshold.
		/// </summary>
		private IList<Curve> CreateCurves(IList<XYZ> xyzs)
		{
			List<Curve> curves = new List<Curve>();
			if (xyzs[0].DistanceTo(xyzs[1])>0.0032808398950131233)
			{
				curves.Add(Line.CreateBound(xyzs[0],xyzs[1]));
			}

			if (xyzs[1].DistanceTo(xyzs[2])>0.0032808398950131233)
			{
				curves.Add(Line.CreateBound(xyzs[1], xyzs[2]));
			}

			if (xyzs[2].DistanceTo(xyzs[0])>0.0032808398950131233)
			{
				curves.Add(Line.CreateBound(xyzs[2], xyzs[0]));
			}

			return curves;
		}
	}
}
