/*
 * Holds one view model in a static field and exposes its selection count, chosen face and settings
 * to code that has no reference to it. SetState must be called before any other member, since each
 * of them dereferences the stored view model.
 */
namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;
using Converters;
using System;
using PickMode = Converters.SurfacePosition;

internal static class SelectionState
{
    private static ExportViewModel _inhibitUiTopogSlabViewModel;

    public static void SetState(ExportViewModel argInhibitUiTopogSlabViewModel)
    {
        _inhibitUiTopogSlabViewModel = argInhibitUiTopogSlabViewModel;
    }

    public static void SetTopoCount(int argNumberOfTopoSlab)
    {
        _inhibitUiTopogSlabViewModel.NumberOfTopo = argNumberOfTopoSlab.ToString();
    }

    public static MeasurementSettings GetState()
    {
        return _inhibitUiTopogSlabViewModel.BuildExportSettings();
    }

    public static FloorFace GetSelectedFloorFace()
    {
        // Only the Bottom mode maps to FloorFace.Bottom, and any other pick mode is treated as
        // Top.
        if (_inhibitUiTopogSlabViewModel.SelectionType== PickMode.Bottom)
            return FloorFace.Bottom;
        return FloorFace.Top;
    }

    public static void IncrementTopoCount()
    {
        // The count round-trips through a string, so int.Parse throws if NumberOfTopo does not
        // hold a number. Starting at 3, one increment stores 4.
        int numberOfSlabs = int.Parse(_inhibitUiTopogSlabViewModel.NumberOfTopo);
        _inhibitUiTopogSlabViewModel.NumberOfTopo = (numberOfSlabs + 1).ToString();
    }

    public static void DecrementTopoCount()
    {
        int numberOfSlabs = int.Parse(_inhibitUiTopogSlabViewModel.NumberOfTopo);
        _inhibitUiTopogSlabViewModel.NumberOfTopo = (numberOfSlabs - 1).ToString();
    }

    public static SelectionTypeSettings GetStateData()
    {
        return _inhibitUiTopogSlabViewModel.GetSelectionOptions();
    }

    public static PickMode GetSelectionType()
    {
        return _inhibitUiTopogSlabViewModel.SelectionType;
    }

    public static FloorFace GetPreviousFloorFace()
    {
        if (_inhibitUiTopogSlabViewModel.PreviousSelectionType.Equals(PickMode.Bottom ))
            return FloorFace.Bottom;
        return FloorFace.Top;
    }

    public static void SetUpdateCallback(Action argAction)
    {
        // The action is passed on to the view model's subscription, and SelectionState keeps no
        // reference to it.
        _inhibitUiTopogSlabViewModel.SubscribeSelectionChanged(argAction);
    }
}
