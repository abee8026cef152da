/*
 * Builds one WPF check box per element and stacks them in the window's root grid. Each box starts
 * checked, carries its element id in Tag, takes the shared measurement style when the resource
 * dictionary has it, and routes its checked, unchecked and focus events to this builder. The
 * elements must all come from one document, since only the first element's document is kept.
 */
using Autodesk.Revit.DB;
using RevitWPFConnector.IntermediateModel.UI.Windows;
using RevitWPFConnector.Model.Interaction.CheckBoxElementsSelection;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Panel = System.Windows.Controls.Panel;

internal sealed partial class CheckBoxListBuilder : INotifyPropertyChanged
{
	public CheckBoxListBuilder(IntermediateWindowViewport3DX window, IEnumerable<Element> elements, CheckBoxElementSelectorOptions checkBoxElementSelectorOptions)
	{
		// First throws on an empty sequence, so at least one element is required.
		this.doc = elements.First<Element>().Document;
		this.window = window;
		// This is a lazy projection over the caller's sequence, so every later enumeration
		// re-reads the elements.
		this.elementIds = elements.Select((Element elem) => elem.Id);
		this.checkBoxElementSelectorOptions = checkBoxElementSelectorOptions;
		int orderNumber = 0;
		ResourceDictionary resources = new ResourceDictionary
		{
			Source = new Uri("/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/MeasurementToolbar/MeasurementStyles.xaml", UriKind.Relative)
		};
		using (List<ElementId>.Enumerator enumerator = this.elementIds.ToList<ElementId>().GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				ElementId elementId = enumerator.Current;
				CheckBox checkBox = new CheckBox
				{
					Tag = elementId,
					IsChecked = new bool?(true),
					SnapsToDevicePixels = true
				};
				string TRANSFORM= "MeasurementCheckBox";
				
				// Without the key the box keeps its default look rather than failing.
				if (resources.Contains(TRANSFORM))
				{
					checkBox.Style = (resources[TRANSFORM] as Style);
				}
				checkBox.Checked += this.OnCheckBoxChecked;
				checkBox.Unchecked += this.OnCheckBoxUnchecked;
				checkBox.GotFocus += this.OnCheckBoxFocused;
				this.checkBoxes.Add(checkBox);
				window.RootGrid.Children.Add(checkBox);
				// Earlier boxes get higher z-index so they draw on top: with 3 elements the boxes
				// get 2, 1 and 0.
				Panel.SetZIndex(checkBox, this.elementIds.Count<ElementId>() - 1 - orderNumber++);
			}
		}
	}

	public event PropertyChangedEventHandler PropertyChanged;

	private Document doc;

	private IntermediateWindowViewport3DX window;

	private CheckBoxElementSelectorOptions checkBoxElementSelectorOptions;

	private IEnumerable<ElementId> elementIds = new List<ElementId>();

	private List<CheckBox> checkBoxes = new List<CheckBox>();

	private bool isSorted = true;

	private List<List<CheckBox>> listOfCheckBoxList = new List<List<CheckBox>>();

	private List<CheckBox> sortedCheckBoxes = new List<CheckBox>();
}
