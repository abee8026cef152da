/*
 * Code-behind for the edit-mode vertex panel, which edits a vertex's vertical arc radius,
 * elevation and station through three text boxes. One LostFocus handler parses any of the boxes as
 * a length, validates it according to which box sent it, re-formats the text and writes the value
 * to the matching property on the edit mode's controller. Elevations are shown relative to the
 * view model's selected elevation base and stored as absolute values. Stations must lie within the
 * trajectory length and must not land on another vertex point. The Update methods feed controller
 * values back into the boxes.
 */
using Autodesk.Revit.DB;
using AlignmentCreator.MVVM.ViewModels.EditModeViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlignmentCreator.MVVM.Views.UserControls.Panels
{
	/// <summary>
	/// Логика взаимодействия для EditModeVertexPanel.xaml
	/// </summary>
	public partial class EditModeVertexPanel : UserControl
	{
		Document _pDoc;
		Common.Modes.EditMode.Management.EditMode _editMode;

		public EditModeVertexPanel(Document doc, Common.Modes.EditMode.Management.EditMode editMode)
		{
			_pDoc = doc;
			_editMode = editMode;

			InitializeComponent();

			// Only fills the text boxes with formatted zeros, so it does not need the view model
			// created on the next line.
			SetDefaultData();
			viewModel = new EditModeVertexPanelViewModel(doc, editMode);
			this.DataContext = viewModel;
		}

		public void SetDefaultData()
		{
			double iValue = AlignmentSetup.Connector.ConvertFromInternalUnits(_pDoc, 0, InternalUnitType.Length);

			verticalArcRadiusTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(iValue.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length);
			elevationTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(iValue.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length);
			stationTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(iValue.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length);
		}

		public void UpdateVerticalArcRadiusField(double value)
		{
			// The box is rewritten only when the formatted text differs from what it already
			// shows.
			double iValue = AlignmentSetup.Connector.ConvertFromInternalUnits(_editMode.ModeDocument, value, InternalUnitType.Length);

			string sText = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(iValue.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length);

			if (!verticalArcRadiusTextBox.Text.Equals(sText))
			{
				verticalArcRadiusTextBox.Text = sText;
			}
		}

		public void UpdateStationField(double value)
		{
			double iValue = AlignmentSetup.Connector.ConvertFromInternalUnits(_editMode.ModeDocument, value, InternalUnitType.Length);

			string sText = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(iValue.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length);

			if (!stationTextBox.Text.Equals(sText))
			{
				stationTextBox.Text = sText;
			}
		}

		/// <summary>
		/// Clearing logical and keyboard focus makes the focused box raise LostFocus, which commits
		/// its value.
		/// </summary>
		private void LostFocus_FreeFocus(object sender, MouseEventArgs e)
		{
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope(elevationTextBox), null);
			Keyboard.ClearFocus();
		}

		private void OnTextBoxNumberValueLostFocus(object sender, RoutedEventArgs e)
		{
			TextBox sender_tb = sender as TextBox;

			//Parse value from string into internal units
			double iValue = 0;
			// Parsing accepts a decimal comma. The result is in internal length units and stays 0
			// if parsing fails.
			bool bIsValidNumber = AlignmentSetup.Connector.TryParse(sender_tb.Text.Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length, ref iValue);

			// Each box has its own rule: the radius box rejects bad text and takes the magnitude
			// of negatives, while the elevation and station boxes only reject bad text.
			if (sender_tb.Name.Equals(verticalArcRadiusTextBox.Name))
			{
				if (!bIsValidNumber)
				{
					Others.WindowTools.BlinkError(verticalArcRadiusTextBox);
					return;
				}

				if (iValue < 0)
				{
					iValue = Math.Abs(iValue);
				}
			}
			else if (sender_tb.Name.Equals(elevationTextBox.Name) && !bIsValidNumber)
			{
				Others.WindowTools.BlinkError(elevationTextBox);
				return;
			}
			else if (sender_tb.Name.Equals(stationTextBox.Name) && (!bIsValidNumber))
			{
				Others.WindowTools.BlinkError(stationTextBox);
				return;
			}

			// Re-displays the parsed value in project units with the caret at the end.
			sender_tb.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(AlignmentSetup.Connector.ConvertFromInternalUnits(_pDoc, iValue, InternalUnitType.Length).ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length);
			sender_tb.SelectionStart = sender_tb.Text.Length;
			sender_tb.SelectionLength = 0;

			if (sender_tb.Name.Equals(verticalArcRadiusTextBox.Name)) //vertical curve arc radius
			{
				
				_editMode._controller.VertexArcRadius = iValue;
			}
			else if (sender_tb.Name.Equals(elevationTextBox.Name)) //Vertical elevation
			{


				if (DataContext is EditModeVertexPanelViewModel viewModel)
				{
					if (viewModel?.SelectedElevationBase?.Elevation is not null)
					{
						// The box shows elevation relative to the selected base, so the base is
						// added back; with a base of 10 and an entry of 2, the controller receives
						// 12.
						iValue += viewModel.SelectedElevationBase.Elevation;
					}
				}


				_editMode._controller.VertexElevation = iValue;
			}
			else if (sender_tb.Name.Equals(stationTextBox.Name)) //область ввода информации о stationa
			{
				// If the alignment or its structure is null, the lifted comparison with the length
				// is false, so only negative stations are rejected.
				if (iValue < 0 || iValue > _editMode?.GetEnvAlignment()?.Structure?.TrajectoryLength)
				{
					// The mouse handler is detached while the modal dialog is open and the window
					// is disabled, then both are restored.
					this.MouseLeave -= this.LostFocus_FreeFocus;
					Common.UIController.UIControlHandler.Window?.Disable();
					Autodesk.Revit.UI.TaskDialog.Show(LocalizationHelper.GetStringValue("Warning"), LocalizationHelper.GetStringValue("VertexInformationInvalidStaionMessage"));
					Common.UIController.UIControlHandler.Window?.Enable();
					this.MouseLeave += this.LostFocus_FreeFocus;

					// The box is reset to the controller's current station after a rejected entry.
					UpdateStationField(_editMode._controller.VertexStation);
					return;
				}

				if (CheckUnavailableStationValue(iValue))
				{
					// A station already used by another vertex is refused unless it equals the
					// current station to 6 decimals; in that case nothing is changed.
					if (!Math.Round(_editMode._controller.VertexStation, 6).Equals(Math.Round(iValue, 6)))
					{
						this.MouseLeave -= this.LostFocus_FreeFocus;
						Common.UIController.UIControlHandler.Window?.Disable();
						Autodesk.Revit.UI.TaskDialog.Show(LocalizationHelper.GetStringValue("Warning"), LocalizationHelper.GetStringValue("VertexStationChangeModeDenied"));
						Common.UIController.UIControlHandler.Window?.Enable();
						this.MouseLeave += this.LostFocus_FreeFocus;

						UpdateStationField(_editMode._controller.VertexStation);

						return;
					}
				}
				else
				{
					_editMode._controller.VertexStation = iValue;

				}
			}
		}

		/// <summary>
		/// Returns true only when some vertex point other than the one being edited already sits at
		/// this station.
		/// </summary>
		private bool CheckUnavailableStationValue(double iValue)
		{
			List<Common.Modes.EditMode.Data.Profile.VertexPoint> pVPList = _editMode.GetEnvAlignment().Structure.GetAllVertexPoints();

			// Stations are compared after rounding to 6 decimals, so 12.3456789 and 12.3456791
			// both become 12.345679 and count as equal.
			Common.Modes.EditMode.Data.Profile.VertexPoint? pVP = pVPList.FirstOrDefault(vp => Math.Round(vp.Station, 6).Equals(Math.Round(iValue, 6)));

			if (pVP is null) return false;

			// The vertex currently being edited does not block its own station.
			if (_editMode?._controller?._vertexPointInstance is not null && _editMode._controller._vertexPointInstance.Guid.Equals(pVP.Guid))
			{
				return false;
			}

			return true;
		}

		private void TextBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			(sender as TextBox).SelectAll();
		}

		internal EditModeVertexPanelViewModel viewModel;
		public void UpdateVertexElevationField(double value)
		{
			if (this is null || this.DataContext is null) return;

			// Any failure while reading the base leaves the value unadjusted.
			try
			{
				EditModeVertexPanelViewModel? viewModel = (EditModeVertexPanelViewModel)DataContext;

				if (viewModel?.SelectedElevationBase?.Elevation is not null)
				{
					// Subtracts the base to turn the absolute elevation into the relative value
					// the box shows, the inverse of the addition made on LostFocus.
					value -= (double)viewModel?.SelectedElevationBase?.Elevation;
				}
			}
			catch
			{
			}


			double iValue = AlignmentSetup.Connector.ConvertFromInternalUnits(_pDoc, value, InternalUnitType.Length);
			string sText = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(iValue.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length);

			if (!elevationTextBox.Text.Equals(sText))
			{
				elevationTextBox.Text = sText;
			}
		}

		private void VerticalCurveDesign_click(object sender, RoutedEventArgs e)
		{
			// Does nothing unless the DataContext is the expected view model.
			if (DataContext is EditModeVertexPanelViewModel viewModel)
			{
				viewModel.CallCurveSettingsWindow();
			}
		}
	}
}
