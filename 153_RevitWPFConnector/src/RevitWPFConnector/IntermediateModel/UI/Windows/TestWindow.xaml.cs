/*
 * A window that appends numbered, time-stamped messages to a list view.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using System;

using Application = Autodesk.Revit.ApplicationServices.Application;

namespace RevitWPFConnector.IntermediateModel.UI.Windows;

/// <summary>
/// Логика взаимодействия для TestWindow.xaml
/// </summary>
public partial class TestWindow : System.Windows.Window
{
	private int ListItemsCount = 1;
    public TestWindow(UIApplication uiapp)
    {
        InitializeComponent();
    }

	public void AddToListBox(string text)
	{
		// Produces, for example, "1) Start >> <current date and time>:<milliseconds>"; the counter
		// starts at 1 and rises by one with each call.
		string message = ListItemsCount.ToString() + ") " + text + " >> " + DateTime.Now.ToString() + ':' + DateTime.Now.Millisecond.ToString();
		MessageListView.Items.Add(message);
		ListItemsCount++;
	}
}
