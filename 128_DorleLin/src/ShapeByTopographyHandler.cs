/*
 * Runs one interactive pick session as an external event. Settings are loaded from the registry,
 * the mode's color key and any preselected references are applied, and then the user picks points
 * on elements until an escape signal ends the loop. All of this runs inside a transaction group
 * that is rolled back, so the overrides only give feedback while picking. The shared
 * InteractionState escape sender says how the loop ended: only Apply refreshes settings and
 * invokes the post command, while any other ending cancels through the license manager. The Set
 * methods provide the filter, message, references and command that Execute reads.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using DorleLin.Common;
using DorleLin.Entities;
using DorleLin.Entities.MultilangManagerNS;
using DorleLin.Events;
using Microsoft.Win32;
using ShapeByTopography;
using System;
using System.Collections.Generic;
using System.Reflection;

#nullable disable
internal sealed partial class ShapeByTopographyHandler : IExtendedExtrenalEventHandler, IExternalEventHandler
{
  private PostCommand postCommand;
  private ISelectionFilter selectionFilter;
  private string selectionMessage;
  private Autodesk.Revit.DB.Document document;
  private UIDocument uiDocument;
  private IList<Reference> selectedReferences;
  private bool isApplied;
  private IModeProvider modeProvider;
  private IOverrideRegistry overrideRegistry;
  private IColorResolver colorResolver;
  private IElementRegistry elementRegistry;
  private ILocalizer localizer;

  public void Execute(UIApplication app)
  {
    this.InitializeContext(app);
    this.LoadSettings();
    TransactionGroup transactionGroup = new TransactionGroup(this.document);
    try
    {
      transactionGroup.Start(this.localizer.GetText(MultiLangKey.TransactGrSelectionText));
      this.ApplyColorKey(this.modeProvider.GetColorKey());
      this.ApplyPreselection();
      this.RunSelectionLoop();
      // The group rollback undoes every per-pick transaction committed inside it.
      transactionGroup.RollBack();
    }
    finally
    {
      transactionGroup?.Dispose();
    }
    // Only the Apply branch of RunSelectionLoop sets this.
    if (this.isApplied)
    {
      ShapeSettingsFacade.Refresh();
      this.postCommand?.Invoke(null);
    }
    else
      LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(app, Assembly.GetExecutingAssembly().Location);
  }

  /// <summary>
  /// Each pass picks one reference in its own committed transaction. The loop only leaves through
  /// the catch block, because PickObject throws when picking is cancelled.
  /// </summary>
  private void RunSelectionLoop()
  {
    while (true)
    {
      try
      {
        Transaction transaction = new Transaction(this.document);
        try
        {
          transaction.Start(t.fa(1658895388));
          this.PickReference();
          transaction.Commit();
        }
        finally
        {
          transaction?.Dispose();
        }
        ShapeSettingsFacade.UpdateTexts();
      }
      catch (Exception)
      {
        // The escape sender classifies the exception. User resets settings and stops, Cancel and
        // Close stop, Apply stops and marks the session applied, and ChangeSelectionColor recolors
        // and keeps picking.
        if (InteractionState.GetEscSender().Equals(EscSender.User))
        {
          ShapeSettingsFacade.Reset();
          break;
        }
        if (InteractionState.GetEscSender().Equals(EscSender.Cancel))
        {
          InteractionState.SetEscSender(EscSender.User);
          break;
        }
        if (InteractionState.GetEscSender().Equals(EscSender.Close))
        {
          InteractionState.SetEscSender(EscSender.User);
          break;
        }
        if (InteractionState.GetEscSender().Equals(EscSender.Apply))
        {
          InteractionState.SetEscSender(EscSender.User);
          this.isApplied = true;
          break;
        }
        if (InteractionState.GetEscSender().Equals(EscSender.ChangeSelectionColor))
        {
          InteractionState.SetEscSender(EscSender.User);
          this.ApplyColorKey(InteractionState.GetColorKey());
        }
        // This is reached only when picking continues, for example after a color change, so the
        // next exception is read as a user abort.
        InteractionState.SetEscSender(EscSender.User);
      }
    }
  }

  /// <summary>
  /// Recolors the existing active overrides in their own transaction. It is used once at start and
  /// again whenever the user switches color.
  /// </summary>
  private void ApplyColorKey(ColorKey colorKey)
  {
    Transaction transaction = new Transaction(this.document);
    try
    {
      transaction.Start(t.fa(1658895388));
      this.overrideRegistry.Apply(colorKey);
      transaction.Commit();
    }
    finally
    {
      transaction?.Dispose();
    }
  }

  private void ApplyPreselection()
  {
    // Preselection is skipped when the pending text equals a fixed value or the registry flag
    // blocks selection.
    if (t.fa(1658895407).Equals(InteractionState.pendingText) || this.IsSelectionBlocked())
      return;
    this.ApplySelectedReferences();
    ShapeSettingsFacade.UpdateTexts();
  }

  private void LoadSettings()
  {
    clShapeByTopography clShapeByTopography = new clShapeByTopography();
    double elevation = clShapeByTopography.GetValueFromReestr(t.fa(1658895412), clShapeByTopography.folderPath, 0.0);
    // Rounds the converted elevation to three decimals, away from zero; for example, 1.2346
    // becomes 1.235.
    elevation = Math.Round(clShapeByTopography.ConvertFromFeetUnits(this.document, elevation), 3, MidpointRounding.AwayFromZero);
    clOldConnector connector = new clOldConnector(this.document);
    // ToString follows the current culture, so the separator is turned into a dot before the text
    // is reformatted in document units.
    ShapeSettingsFacade.Settings.RelativeElevation = connector.ChangeTextToExternalUnitFormat(NumberTextHelper.NormalizeDecimalSeparator(elevation.ToString()), this.document.GetUnits(), InternalUnitType.Length);
    // Registry flags are stored as doubles and count as set only when they are exactly 1.0.
    // Conform-curve is always the inverse of project-to-side.
    ShapeSettingsFacade.Settings.IsProjectToSide = clShapeByTopography.GetValueFromReestr(t.fa(1658895439), clShapeByTopography.folderPath, 1.0) == 1.0;
    ShapeSettingsFacade.Settings.IsConformCurve = !ShapeSettingsFacade.Settings.IsProjectToSide;
    ShapeSettingsFacade.Settings.IsSimplifySlops = clShapeByTopography.GetValueFromReestr(t.fa(1658895449), clShapeByTopography.folderPath, 0.0) == 1.0;
    // The stored accuracy is read only while simplification is on, and the cast truncates it (15.7
    // becomes 15). Otherwise it is fixed at 20.
    if (ShapeSettingsFacade.Settings.IsSimplifySlops)
      ShapeSettingsFacade.Settings.AccuracyValue = (int) clShapeByTopography.GetValueFromReestr(t.fa(1658895475), clShapeByTopography.folderPath, 20.0);
    else
      ShapeSettingsFacade.Settings.AccuracyValue = 20;
    ShapeSettingsFacade.Settings.IsIncludePoints = clShapeByTopography.GetValueFromReestr(t.fa(1658895503), clShapeByTopography.folderPath, 1.0) == 1.0;
  }

  private bool IsSelectionBlocked()
  {
    try
    {
      // Any failure while reading the registry counts as not blocked.
      return ShapeByTopographyHandler.ReadRegistryValue(t.fa(1658895515), t.fa(1658895537), t.fa(1658895380)) == t.fa(1658895566);
    }
    catch (Exception)
    {
      return false;
    }
  }

  /// <summary>
  /// Reads a string value under the current user hive and returns defaultValue when the value is
  /// absent. When the key itself is absent, the key is created and the default is returned.
  /// </summary>
  public static string ReadRegistryValue(string valueName, string keyPath, string defaultValue)
  {
    string empty = string.Empty;
    RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(keyPath, true);
    if (registryKey == null)
    {
      Registry.CurrentUser.CreateSubKey(keyPath);
      empty = defaultValue;
    }
    else
      empty = registryKey.GetValue(valueName) == null ? defaultValue : registryKey.GetValue(valueName).ToString();
    return empty;
  }

  private void ApplySelectedReferences()
  {
    Transaction transaction = new Transaction(this.document);
    try
    {
      transaction.Start(t.fa(1658895574));
      this.overrideRegistry.Apply(this.selectedReferences);
      transaction.Commit();
    }
    finally
    {
      transaction?.Dispose();
    }
  }

  private void PickReference()
  {
    Reference reference = this.uiDocument.Selection.PickObject(ObjectType.PointOnElement, this.selectionFilter, this.selectionMessage);
    if (this.IsSelectionBlocked() || t.fa(1658895407).Equals(InteractionState.pendingText))
      return;
    // The override registry decides how a repeated pick of the same reference behaves.
    this.overrideRegistry.Apply(reference);
    ShapeSettingsFacade.UpdateTexts();
  }

  public string GetName() => t.fa(1658895592);

  public void SetPostCommand(PostCommand command) => this.postCommand = command;

  public void SetSelectionArgs(SelectionArgs args)
  {
    // When picks inside links are allowed, the caller's filter is wrapped so that linked elements
    // are tested against it.
    this.selectionFilter = !args.IsSelectionInLinkNeeded ? args.Filter : (ISelectionFilter) new LinkAwareSelectionFilter(args.Filter);
    this.selectionMessage = args.Message;
  }

  public void SetSelectedReferences(IList<Reference> references) => this.selectedReferences = references;
}
