namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System;
using System.Collections.Generic;
using ResultingSurfaceIoC.Entities.MultilangManagerNS;
using ResultingSurfaceIoC.Entities.PanelNS;

/// <summary>
/// Assigns ids per part kind; each kind keeps its own counter.
/// </summary>
internal sealed class ElementIdCounter : IIdAssigner
{
	[Serializable]
	class ElementIdSelectorCache
	{
		public static Func<PartKind, PartKind> IdMapper;

		public static Func<PartKind, uint> IdToUintSelector;

		public static readonly ElementIdSelectorCache Instance = new ElementIdSelectorCache();
	}

	/// <summary>
	/// Every read or write of counters must hold lockObject, because ids can be assigned from
	/// several threads.
	/// </summary>
	private Dictionary<PartKind, uint> counters;

	private object lockObject = new object();
}
