using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Timers;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Modes.EditMode.Management;
using AlignmentCreator.Extensions;
using AlignmentCreator.MVVM.ViewModels.EditModeViewModels;

internal static partial class ViewInfoRegistry
{
    /// <summary>
    /// Shared across the session and read by ViewZoomFilter to find stored zoom data by view id.
    /// </summary>
    public static List<ViewInfo> ViewInfos = new List<ViewInfo>();
}
