/*
 * Holds process-wide static state for the tool: a default tolerance, a log file path, localized
 * display and product names, a signature string, an enabled flag, and the current phase, profile,
 * stage, pending action and poll count. The static constructor calls Initialize before the first
 * member access, which builds the log path and resets everything else to defaults. Calling
 * Initialize again later resets the same values. The getters and setters read and write the fields
 * directly, with no locking or validation.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System.Reflection;

// ReSharper disable ArrangeTypeModifiers
// ReSharper disable ArrangeTypeMemberModifiers
// ReSharper disable BuiltInTypeReferenceStyle
// ReSharper disable InconsistentNaming
// ReSharper disable UnusedAutoPropertyAccessor.Global
// ReSharper disable MethodOverloadWithOptionalParameter
// ReSharper disable NonReadonlyMemberInGetHashCode
/// <summary>
/// Static holder that contains global variables
/// that required for correct flow work of the plug-in.
/// </summary>
internal static class AppConfig
{
    /// <summary>
    /// Not assigned in this class, so it stays 0.0 unless set before use. The curve loop builder
    /// falls back to it when its own tolerance is null or zero.
    /// </summary>
    internal static double DefaultTolerance;

    private static ExecutionMode activeProfile;

    private static CommandId currentPhase;

    private static ExecutionStatus pendingAction;

    private static WorkStage stage;

    private static int pollCount;

    private static string logPath;

    private static bool enabled;

    private static string displayName;

    private static string productName;

    private static string signature;

    static AppConfig()
    {
        // Initialize runs once here, so the log path and names are set before any getter is first
        // called.
        Initialize();
    }

    internal static CommandId GetCurrentPhase()
    {
        return currentPhase;
    }

    internal static void SetCurrentPhase(CommandId value)
    {
        currentPhase = value;
    }

    public static ExecutionMode GetActiveProfile()
    {
        return activeProfile;
    }

    public static void SetActiveProfile(ExecutionMode value)
    {
        activeProfile = value;
    }

    internal static ExecutionStatus GetPendingAction()
    {
        return pendingAction;
    }

    internal static void SetPendingAction(ExecutionStatus value)
    {
        pendingAction = value;
    }

    internal static WorkStage GetStage()
    {
        return stage;
    }

    internal static void SetStage(WorkStage value)
    {
        stage = value;
    }

    internal static int GetPollCount()
    {
        return pollCount;
    }

    internal static void SetPollCount(int value)
    {
        pollCount = value;
    }

    internal static string GetLogPath()
    {
        return logPath;
    }

    internal static void SetLogPath(string value)
    {
        logPath = value;
    }

    public static bool IsEnabled()
    {
        return enabled;
    }

    public static void SetEnabled(bool value)
    {
        enabled = value;
    }

    public static string GetDisplayName()
    {
        return displayName;
    }

    public static string GetProductName()
    {
        return productName;
    }

    public static string GetSignature()
    {
        return signature;
    }

    public static void Initialize()
    {
        // BuildLogPath runs first and sets only logPath. The lines below then fill the remaining
        // fields.
        BuildLogPath();
        displayName = Localizer.Translate(ResourceStrings.GetString(-1037880079));
        productName = Localizer.Translate(ResourceStrings.GetString(-1037882993));
        // Unlike the two names above, the signature is taken raw and not passed through
        // Localizer.Translate.
        signature = ResourceStrings.GetString(-1037879823);
        // Every call resets the enabled flag, phase, profile, stage, pending action and poll count
        // to their defaults.
        enabled = false;
        currentPhase = default(CommandId);
        activeProfile = default(ExecutionMode);
        stage = default(WorkStage);
        pendingAction = default(ExecutionStatus);
        pollCount = 0;
    }

    /// <summary>
    /// Builds full file path to local settings for this program.
    /// </summary>
    private static void BuildLogPath()
    {
        string directoryPath;
        string executingPath = Assembly.GetExecutingAssembly().Location;
        directoryPath = System.IO.Path.GetDirectoryName(executingPath);
        // Climbs two directory levels, so an assembly in A/B/C/x.dll gives A. At a root, GetParent
        // returns null, and Path.Combine below then throws.
        for (int i = 0, count = 2; i < count; i++)
            directoryPath = System.IO.Directory.GetParent(directoryPath)?.FullName;
        directoryPath = System.IO.Path.Combine(directoryPath, ResourceStrings.GetString(-1037879853));
        var executingName = System.IO.Path.GetFileNameWithoutExtension(executingPath);
        // The file name is the assembly name without its extension plus a resource suffix, placed
        // in a resource-named folder under that ancestor directory.
        logPath = System.IO.Path.Combine(directoryPath, executingName + ResourceStrings.GetString(-1037879860));
    }
}
