/*
 * Declares the enumerations shared across the handlers: storage and selection modes, request
 * kinds, line colours, and a set of two- or three-member state flags. Where None is listed first
 * it has the numeric value zero, so an unassigned field or default(T) of that enum starts in the
 * inactive state.
 */
using System.Windows;

namespace TestTreeApp.Handlers
{
    #region Enums used globally
    /// <summary>
    /// AssemblyContentSettingsRead is the mode AssemblyCreateUpdater passes to StorageUtils when it
    /// looks up the stored settings schema.
    /// </summary>
    public enum StorageMode
    {
        Spline,
        Plant,
        Assembly,
        LineScatterAsmbl,
        AreaScatterAsmbl,
        NewPlant,
        NewSpline,
        PlantingRegionRead,
        PlantingRegionAssemblyRead,
        AssemblyContentSettingsRead
    }

    public enum ConnectionLineType
    {
        None,
        Line,
        Arc,
        Spline
    }

    public enum TransactionOperationType
    {
        Create,
        Commit,
        Rollback
    }

    public enum GlobalType
    {
        Run,
        Exit
    }

    public enum RequestId
    {
        None,
        Wait,
        PickTree,
        PlaceTag,
        PlaceTree,
        FindExisting,
        ResetPickTree,
        DeleteConnections,
        AssemblySettingsForm,
        ResetPlaceTree,
        ChangeFamilyPlaceTree,
        ChangeFamilyAddTree,
        DisassembleMode,
        AddTree,
        EditConnection,
        DeleteConnection,
        LineScatterGroup
    }

    public enum ChangeLineColor 
    {
        Default,
        Orange,
        Blue
    }

    public enum FindExistingMode
    {
        None,
        ShowSelected,
        ShowAll
    }

    public enum CreateAssemblyInEditMode
    {
        None,
        /// <summary>
        /// The trailing comma after Create is allowed by C# and adds no member.
        /// </summary>
        Create,
    }

    public enum AssemblyType
    {
        None,
        Create
    }

    public enum TaskDialogMessages
    {
        OneConnection,
        ManyConnections
    }

    public enum SelectionMode
    {
        Tree,
        Assembly,
        Spline,
        LineScatter
    }
    #endregion

    #region Enums used certain cases

    public enum EscCount
    {
        OneEsc,
        DoubleEsc
    }

    public enum UpdateElements
    {
        None,
        Working
    }

    public enum PlaceAndConnect
    {
        None,
        Working
    }

    /// <summary>
    /// Both updaters return from Execute without making changes while this is Active.
    /// </summary>
    public enum LineScatterActive
    {
        None,
        Active
    }

    /// <summary>
    /// This flag has three states, unlike the two-state flags around it, and None is its default.
    /// </summary>
    public enum LineScOrTreeConnMode 
    {
        None,
        Transforming,
        TreeConnection
    }

    public enum FormShowed
    {
        None,
        Showed
    }

    public enum FamilyChangedProgrammatically
    {
        None,
        Programmatically
    }

    public enum NeedToRecreateSpline
    {
        None,
        RecreateSpline
    }

    public enum ContentParameterExist 
    {
        None,
        Exist
    }
    #endregion
}
