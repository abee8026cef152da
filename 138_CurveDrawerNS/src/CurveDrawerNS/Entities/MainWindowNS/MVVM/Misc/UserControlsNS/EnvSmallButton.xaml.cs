/*
 * A Button subclass whose code-behind adds dependency properties for enable and disable styles, an
 * active flag and a mode, for XAML to bind and style against.
 */
using System.Windows;
using System.Windows.Controls;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.Misc.UserControlsNS;

public partial class EnvSmallButton : Button {
	/// <summary>
	/// The property names come from the same ResourceDecoder.atp calls as EnvMenuItem's.
	/// Registering one name for two owner types is allowed, but registering it twice on this type
	/// would throw.
	/// </summary>
	public static readonly DependencyProperty EnableStyleProperty = DependencyProperty.Register(ResourceDecoder.atp(-359538356), typeof(Style), typeof(EnvSmallButton), new PropertyMetadata(null));

	public static readonly DependencyProperty DisableStyleProperty = DependencyProperty.Register(ResourceDecoder.atp(-359538342), typeof(Style), typeof(EnvSmallButton), new PropertyMetadata(null));

	/// <summary>
	/// Default metadata is false, matching the bool property type.
	/// </summary>
	public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(ResourceDecoder.atp(-359538263), typeof(bool), typeof(EnvSmallButton), new PropertyMetadata(false));

	/// <summary>
	/// Typed as object with a default of null, so any value can be bound.
	/// </summary>
	public static readonly DependencyProperty ModeProperty = DependencyProperty.Register(ResourceDecoder.atp(-359538296), typeof(object), typeof(EnvSmallButton), new PropertyMetadata(null));

	public Style EnableStyle
	{
		get
		{
			return (Style)GetValue(EnableStyleProperty);
		}
		set
		{
			SetValue(EnableStyleProperty, value);
		}
	}

	public Style DisableStyle
	{
		get
		{
			return (Style)GetValue(DisableStyleProperty);
		}
		set
		{
			SetValue(DisableStyleProperty, value);
		}
	}

	/// <summary>
	/// XAML and bindings call SetValue directly, bypassing this wrapper.
	/// </summary>
	public bool IsActive
	{
		get
		{
			return (bool)GetValue(IsActiveProperty);
		}
		set
		{
			SetValue(IsActiveProperty, value);
		}
	}

	public object Mode
	{
		get
		{
			return GetValue(ModeProperty);
		}
		set
		{
			SetValue(ModeProperty, value);
		}
	}

	/// <summary>
	/// InitializeComponent loads the companion XAML.
	/// </summary>
	public EnvSmallButton()
	{
		InitializeComponent();
	}
}
