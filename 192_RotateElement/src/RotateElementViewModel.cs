/*
 * Holds the rotate window's inputs and the rotation history that RotateElementHandler reads and
 * writes. The constructor gives the StatesManager one rotation record for every family instance in
 * the document that ElementSelectionFilter accepts. It then fills the window's angle text and
 * base-mode list. The property setters raise PropertyChanged so bound controls refresh. The
 * handler reads RotationAngle, IsRandomRotation, MaximumAngle and RotationBaseMode when it
 * rotates.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RotateElement.Common.States;
using RotateElement.UI.View;
using System.ComponentModel;

internal sealed class RotateElementViewModel : INotifyPropertyChanged
{
	public RotateElementWindow Window;

	public StatesManager States;

	public RotateElement.Common.ElementSelectionFilter SelectionFilter;

	/// <summary>
	/// Used only by PopulateBaseModes to format the stored angle for the text box.
	/// </summary>
	private clOldConnector unitConnector;

	private int countTargetElements = 0;

	private bool isRandomRotation = false;

	private double rotationAngle = 0.0;

	private int maximumAngle = 1;

	private int rotationBaseMode = 0;

	private Document revitDocument;

	public event PropertyChangedEventHandler PropertyChanged;

	public void RaisePropertyChanged(string property)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
	}

	public Document RevitDocument
	{
		get
		{
			return revitDocument;
		}
		set
		{
			revitDocument = value;
			RaisePropertyChanged(StringTable.ba(-1552261826));
		}
	}

	public int CountTargetElements
	{
		get
		{
			return countTargetElements;
		}
		set
		{
			countTargetElements = value;
			RaisePropertyChanged(StringTable.ba(-1552261870));
			// IsRandomRotation and RotationAngle raise this same second notification.
			RaisePropertyChanged(StringTable.ba(-1552261880));
		}
	}

	public bool IsRandomRotation
	{
		get
		{
			return isRandomRotation;
		}
		set
		{
			isRandomRotation = value;
			RaisePropertyChanged(StringTable.ba(-1552261785));
			RaisePropertyChanged(StringTable.ba(-1552261880));
		}
	}

	public double RotationAngle
	{
		get
		{
			return rotationAngle;
		}
		set
		{
			rotationAngle = value;
			RaisePropertyChanged(StringTable.ba(-1552261794));
			RaisePropertyChanged(StringTable.ba(-1552261880));
		}
	}

	public int MaximumAngle
	{
		get
		{
			return maximumAngle;
		}
		set
		{
			// Clamps the value to 1..360, so 0 becomes 1 and 500 becomes 360.
			if (value < 1)
			{
				value = 1;
			}
			else if (value > 360)
			{
				value = 360;
			}
			maximumAngle = value;
			RaisePropertyChanged(StringTable.ba(-1552261710));
		}
	}

	public int RotationBaseMode
	{
		get
		{
			return rotationBaseMode;
		}
		set
		{
			rotationBaseMode = value;
			RaisePropertyChanged(StringTable.ba(-1552261727));
		}
	}

	/// <summary>
	/// True once at least one target has been counted.
	/// </summary>
	public bool IsApplyButtonEnabled => countTargetElements > 0;

	public RotateElementViewModel(Document document, RotateElementWindow window)
	{
		revitDocument = document;
		Window = window;
		unitConnector = new clOldConnector(document);
		// States stays null when window.hl is null, and the loop below then adds nothing.
		States = window.hl?.GetStatesManager();
		SelectionFilter = new RotateElement.Common.ElementSelectionFilter();
		// RotateElements builds each batch's records from this list.
		foreach (FamilyInstance item in (from w in new FilteredElementCollector(revitDocument).OfClass(typeof(FamilyInstance))
			where IsAllowed(w)
			select w).ToList())
		{
			States?.ElementRotations?.Add(new ElementRotation(item));
		}
		PopulateBaseModes();
	}

	public void PopulateBaseModes()
	{
		// Runs only when the window exposes hh; otherwise neither the text nor the list is filled.
		if (Window?.hh != null)
		{
			((System.Windows.Controls.TextBox)Window.hh).Text = unitConnector.ChangeTextToExternalUnitFormat(unitConnector.ConvertFromInternalUnits(revitDocument, rotationAngle, InternalUnitType.Length).ToString().Replace(',', '.'), revitDocument.GetUnits(), InternalUnitType.Angle);
			Array values = Enum.GetValues(typeof(RotateElement.Common.RotationBaseMode));
			// Adds one list entry per enum value in declaration order, and a value without a case
			// adds an empty string.
			foreach (RotateElement.Common.RotationBaseMode value in values)
			{
				string text = string.Empty;
				switch (value)
				{
				case RotateElement.Common.RotationBaseMode.InsertionPoint:
					text = Localizer.Translate(StringTable.ba(-1552261418));
					break;
				case RotateElement.Common.RotationBaseMode.GeometryCenter:
					text = Localizer.Translate(StringTable.ba(-1552261382));
					break;
				}
				Window.hi.Items.Add(text);
			}
			// Resets to mode 0 through the setter, so bound controls are notified.
			RotationBaseMode = 0;
		}
	}

	private bool IsAllowed(Element e)
	{
		return SelectionFilter.AllowElement(e);
	}
}
