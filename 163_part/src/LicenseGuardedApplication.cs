/*
 * Runs the schedule command behind license notices sent to the license manager singleton.
 * RegisterStartupServices initializes the application base, the translator and the schedule store
 * at startup. StartupWithLicenseCheck later stores the UIApplication, sends the Menu notice, and
 * calls BulkCreate only if that notice succeeds. BulkCreate loads the active document into the
 * parameter map, checks that its fields resolve, asks the options provider for settings, picks a
 * schedule mode from the active view, then sends Run, executes the command and sends Finish. The
 * UIApplication and active UI document are kept in fields shared by these steps.
 */
using System;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PlantingAreaSchedule.Entities.MultilangManagerNS;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
///     ライセンス確認付きアプリケーション
/// </summary>
internal sealed class LicenseGuardedApplication : IStartable
{
    /// <summary>
    ///     構築関数
    /// </summary>
    public LicenseGuardedApplication(
        IContextProvider OptionsProvider,
        IScheduleModeApplier ScheduleCommand,
        IElementProcessor ParameterMap,
        ApplicationBase ApplicationBase,
        ITextTranslator Localizer,
        IScheduleStore Store,
        IElementTagger ElementTagger,
        ActionPromptBase ActionPrompt
    )
    {
        optionsProvider = OptionsProvider;
        scheduleCommand = ScheduleCommand;
        parameterMap    = ParameterMap;
        applicationBase = ApplicationBase;
        localizer       = Localizer;
        store           = Store;
        elementTagger   = ElementTagger;
        actionPrompt    = ActionPrompt;
    }

    /// <summary>
    ///     開始関数
    /// </summary>
    public void StartupWithLicenseCheck(UIApplication UiApplication)
    {
        try
        {
            // Stored first because the Run, Finish and Cancel notices read this field rather than
            // the parameter, including the Cancel in the catch below.
            uiApplication = UiApplication;

            // 認証処理が失敗したら業務処理は実行しない
            if ( !OnLicenseMenuInternal(UiApplication))
                return;

            BulkCreate(UiApplication);
        }
        catch ( Exception ex )
        {
            // Any exception from BulkCreate, including one from the command after Run was sent,
            // ends the session with Cancel and shows the message with its stack trace.
            CancelLicenseManager();
            new TaskDialog("Error")
            {
                MainInstruction = ex.Message, MainContent = ex.StackTrace
            }.Show();
        }
    }

    /// <summary>
    ///     起動時サービス登録
    /// </summary>
    public void RegisterStartupServices(ControlledApplication ControlledApplication)
    {
        // Sets up the shared services with the ControlledApplication; the translator initialized
        // here supplies the text shown when the document check fails.
        applicationBase.Initialize(ControlledApplication);
        localizer.Initialize();
        store.Initialize(ControlledApplication);
    }

    /// <summary>
    ///     一括生成
    /// </summary>
    /// <param name="UiApplication"></param>
    private void BulkCreate(UIApplication UiApplication)
    {
        // 初期データセットアップ
        InitializeData(UiApplication);

        // 使用条件を満たしていない場合警告を表示して終了
        if ( !IsSuitablePropertiesInternal())
        {
            // Every early exit cancels the license session, so only a run that reaches Execute sends
            // the Run and Finish notices.
            ShowInvalidPropertiesError();
            CancelLicenseManager();
            return;
        }

        // アプリケーション情報が取得できない場合は終了
        ScheduleOptions? Options = optionsProvider.ShowSettings(UiApplication);
        if ( Options == null )
        {
            CancelLicenseManager();
            return;
        }

        // Comes after the settings dialog, so the user is asked about rebuilding only once valid
        // settings exist; it relies on InitializeData having stored the active UI document.
        ScheduleMode CreateOption = GetCreateOption();

        // 認証済みの場合は処理を実行
        OnLicenseRun();

        // Run is sent before the command fires. Finish is reached only if Execute returns without
        // throwing; otherwise the outer catch cancels.
        scheduleCommand.Execute(UiApplication, Options, CreateOption);

        // 完了通知
        OnLicenseFinish();
    }


    private ScheduleMode GetCreateOption()
    {
        View ActiveView = current_UIDocument.ActiveGraphicalView;


        // Any active view that is not a schedule, such as a plan or 3D view, leads to a new
        // schedule without prompting.
        if ( ActiveView is not ViewSchedule ActiveSchedule )
            return ScheduleMode.CreateNew; // スケジュールビューがない場合は新規作成

        if ( !elementTagger.MatchesFilter(ActiveSchedule) ) return ScheduleMode.CreateNew; // 対象のスケジュールでない場合は新規作成

        // Reached only for an active schedule that passes the tagger's filter; the prompt's answer
        // is returned unchanged as the mode.
        return actionPrompt.PromptRebuildOrCreate2(); // それ以外はユーザー選択
    }

    /// <summary>
    ///     完了通知
    /// </summary>
    private void OnLicenseFinish()
    {
        Assembly MyAssembly = Assembly.GetExecutingAssembly();
        // Finish, Run and Cancel all identify the caller by the executing assembly's file
        // location.
        LicenseManager.EnvLicenseManagerProvider.GetInstance().Finish(uiApplication, MyAssembly.Location);
    }

    /// <summary>
    ///     執行注解
    /// </summary>
    private void OnLicenseRun()
    {
        Assembly MyAssembly = Assembly.GetExecutingAssembly();
        LicenseManager.EnvLicenseManagerProvider.GetInstance().Run(uiApplication, MyAssembly.Location);
    }

    /// <summary>
    ///     キャンセル
    /// </summary>
    private void CancelLicenseManager()
    {
        Assembly MyAssembly = Assembly.GetExecutingAssembly();
        LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(uiApplication, MyAssembly.Location);
    }

    /// <summary>
    ///     使用条件をチェック
    /// </summary>
    /// <returns>書類に対し使用可能な場合</returns>
    private bool IsSuitablePropertiesInternal()
    {
        return IsSuitableProperties();
    }

    /// <summary>
    ///     メニュー起動を通知し、失敗したらfalseを返す。
    /// </summary>
    private bool OnLicenseMenuInternal(UIApplication rUiApplication)
    {
        try
        {
            // 開始通知
            Assembly MyAssembly = Assembly.GetExecutingAssembly();
            LicenseManager.EnvLicenseManagerProvider.GetInstance().Menu(rUiApplication, MyAssembly.Location);
            return true;
        }
        catch
        {
            // Any exception from the Menu notice is swallowed; the caller then returns without
            // sending Cancel and without touching the document.
            return false;
        }
    }


    /// <summary>
    ///     書類条件チェックでNGの場合
    /// </summary>
    private void ShowInvalidPropertiesError()
    {
        TaskDialog.Show("環境部材", localizer.Translate2(MultiLangKey.MsgProjectIsNotSuitable));
    }


    /// <summary>
    ///     初期データセットアップ
    /// </summary>
    /// <param name="rUiApplication"></param>
    private void InitializeData(UIApplication rUiApplication)
    {
        // 書類の格納
        command_Document        = rUiApplication.ActiveUIDocument.Document;
        // Initializes the parameter map for the active document, which AreFieldsResolvable later
        // checks; the active UI document is then kept for GetCreateOption.
        parameterMap.Initialize(rUiApplication.ActiveUIDocument.Document);
        current_UIDocument = rUiApplication.ActiveUIDocument;
    }

    private bool IsSuitableProperties()
    {
        // Usability of the document depends solely on whether the parameter map can resolve its
        // fields.
        return parameterMap.AreFieldsResolvable();
    }

    #region field

    private readonly IContextProvider optionsProvider;
    private readonly IScheduleModeApplier scheduleCommand;
    private readonly IElementProcessor parameterMap;
    private readonly ApplicationBase applicationBase;
    private readonly ITextTranslator localizer;
    private readonly IScheduleStore store;
    private readonly IElementTagger elementTagger;
    private readonly ActionPromptBase actionPrompt;

    private Document command_Document;
    private UIDocument current_UIDocument;
    private UIApplication uiApplication;

    #endregion
}
