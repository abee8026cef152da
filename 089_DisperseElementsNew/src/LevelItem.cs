/*
 * Holds one entry of a level drop-down: a Revit Level, its display name, enabled, selectable and
 * group-header flags, and the WPF content object shown for it. The Level constructor fills the
 * entry from a valid level, or otherwise builds a header entry with a translated name and no
 * level. In both cases the content starts as a TextBlock with the name, and CreateHeaderPanel can
 * replace it with the name above a separator.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Controls;
using Newtonsoft.Json;

internal sealed class LevelItem
{
	#region Поля и свойства
	private string _name = string.Empty;
	private Level _level = null;
	private bool _isEnabled = false;
	private bool _isSelectable = false;
	private bool _isGroupHeader = false;
	private object _content;

	public string Name
	{
		get { return _name; }
		set { _name = value; }
	}
	public Level GetLevel()
	{
		return _level;
	}
	public void SetLevel(Level level)
	{
		_level = level;
	}
	public bool IsEnabled
	{
		get { return _isEnabled; }
		set { _isEnabled = value; }
	}
	public bool IsSelectable
	{
		get { return _isSelectable; }
		set { _isSelectable = value; }
	}
	/// <summary>  Является ли дополнительным пунктом драпдауна  </summary>
	public bool IsGroupHeader()
	{
		return _isGroupHeader;
	}
	public void SetGroupHeader(bool isGroupHeader)
	{
		_isGroupHeader = isGroupHeader;
	}
	public object GetContent()
	{
		return _content;
	}
	public void SetContent(object content)
	{
		_content = content;
	}
	#endregion

	#region Конструкторы
	public LevelItem()
	{
		IsEnabled = false;
		IsSelectable = false;
		SetGroupHeader(false);
	}
	public LevelItem(Level level)
	{
		// A null or deleted level (IsValidObject not true) goes to the header branch instead of
		// throwing.
		if (level?.IsValidObject == true)
		{
			Name = level.Name;
			SetLevel(level);
			IsEnabled = true;
			IsSelectable = true;
			SetGroupHeader(false);
		}
		else
		{
			Name = LocalizationHelper.Translate("ch9");
			SetLevel(null);
			IsEnabled = true;
			IsSelectable = true;
			SetGroupHeader(true);
		}
		// The TextBlock copies Name at this point, so later changes to Name do not reach the
		// displayed text.
		SetContent(new TextBlock { Text = Name });
	}
	#endregion

	#region Методы
	/// <summary>
	/// Overwrites the content set by the constructor, so Name should already be final when this is
	/// called.
	/// </summary>
	public void CreateHeaderPanel()
	{
		SetContent(new StackPanel
		{
			Children =
			{
				new TextBlock
				{
					Text = Name
				},
				new Separator
				{
					Margin = new System.Windows.Thickness(0, 2, 0, 2)
				}
			}
		});
	}
	#endregion
}
