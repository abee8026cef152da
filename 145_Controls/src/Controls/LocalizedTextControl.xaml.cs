/*
 * A WPF user control that holds its settings as dependency properties: enable and disable styles,
 * a localization key, a mode string, a main tool command, a text for the null case and a maximum
 * text width. All property names come from ConstantDecoder.bkq when the type is first used. Only
 * the Mode property has a change callback. When Mode changes, the callback parses the string into
 * a ToolCommand and passes it to kpz on a LocalizedResource held in the control's own Resources
 * under ModeResourceKey. The other properties just store values that bindings can read.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;

namespace Controls {
  internal sealed partial class LocalizedTextControl : UserControl {
    /// <summary>
    /// Key used by OnModeChanged to find the LocalizedResource in this control's Resources, so a
    /// resource of that type must be registered under this key before Mode is set.
    /// </summary>
    public static readonly string ModeResourceKey = ConstantDecoder.bkq(609423242);

    /// <summary>
    /// EnableStyle and DisableStyle have no default value and no change callback, so setting them
    /// runs no code in this class.
    /// </summary>
    public static readonly DependencyProperty EnableStyleProperty = DependencyProperty.Register(
        ConstantDecoder.bkq(609422928), typeof(Style), typeof(LocalizedTextControl), new PropertyMetadata());

    public static readonly DependencyProperty DisableStyleProperty = DependencyProperty.Register(
        ConstantDecoder.bkq(609422914), typeof(Style), typeof(LocalizedTextControl), new PropertyMetadata());

    public static readonly DependencyProperty MainTextKeyProperty = DependencyProperty.Register(
        ConstantDecoder.bkq(609422959), typeof(MultiLangKey), typeof(LocalizedTextControl), new PropertyMetadata());

    /// <summary>
    /// The default is null and WPF calls OnModeChanged only when the value actually changes, so
    /// setting the same string twice runs kpz once.
    /// </summary>
    public static readonly DependencyProperty ModeProperty = DependencyProperty.Register(
        ConstantDecoder.bkq(609441874), typeof(string), typeof(LocalizedTextControl), new PropertyMetadata(null, OnModeChanged));

    /// <summary>
    /// MainMode is stored separately from Mode; changing it does not reach kpz.
    /// </summary>
    public static readonly DependencyProperty MainModeProperty = DependencyProperty.Register(
        ConstantDecoder.bkq(609425813), typeof(ToolCommand), typeof(LocalizedTextControl), new PropertyMetadata());

    public static readonly DependencyProperty MainTextNullProperty = DependencyProperty.Register(
        ConstantDecoder.bkq(609423257), typeof(string), typeof(LocalizedTextControl), new PropertyMetadata());

    /// <summary>
    /// Defaults to 50 when nothing sets a width.
    /// </summary>
    public static readonly DependencyProperty MaxTextWidthProperty = DependencyProperty.Register(
        ConstantDecoder.bkq(609423140), typeof(int), typeof(LocalizedTextControl), new PropertyMetadata(50));

    public LocalizedTextControl() {
      // Loads the control's markup.
      InitializeComponent();
    }

    public Style EnableStyle {
      get {
        return (Style)GetValue(EnableStyleProperty);
      }
      set {
        SetValue(EnableStyleProperty, value);
      }
    }

    public Style DisableStyle {
      get {
        return (Style)GetValue(DisableStyleProperty);
      }
      set {
        SetValue(DisableStyleProperty, value);
      }
    }

    public MultiLangKey MainTextKey {
      get {
        return (MultiLangKey)GetValue(MainTextKeyProperty);
      }
      set {
        SetValue(MainTextKeyProperty, value);
      }
    }

    /// <summary>
    /// Turns the new Mode string into a ToolCommand with Enum.Parse, which is case-sensitive. A
    /// null or unknown name throws, so every value bound to Mode, including a reset to null, must
    /// be a valid ToolCommand name.
    /// </summary>
    private static void OnModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      // The property is registered on this sealed class, so d is always a LocalizedTextControl
      // here.
      LocalizedTextControl control = d as LocalizedTextControl;
      (control.Resources[ModeResourceKey] as LocalizedResource).kpz((ToolCommand)Enum.Parse(typeof(ToolCommand), control.Mode));
    }

    public string Mode {
      get {
        return (string)GetValue(ModeProperty);
      }
      set {
        SetValue(ModeProperty, value);
      }
    }

    public ToolCommand MainMode {
      get {
        return (ToolCommand)GetValue(MainModeProperty);
      }
      set {
        SetValue(MainModeProperty, value);
      }
    }

    public string MainTextNull {
      get {
        return (string)GetValue(MainTextNullProperty);
      }
      set {
        SetValue(MainTextNullProperty, value);
      }
    }

    public int MaxTextWidth {
      get {
        return (int)GetValue(MaxTextWidthProperty);
      }
      set {
        SetValue(MaxTextWidthProperty, value);
      }
    }
  }
}
