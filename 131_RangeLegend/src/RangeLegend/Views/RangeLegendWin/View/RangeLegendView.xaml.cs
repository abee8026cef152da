/*
 * Code-behind for the range legend window. The constructor sets the icon through Icon_Base64,
 * instantiates a DefaultTriggerAttribute from Microsoft.Xaml.Behaviors, then loads the XAML.
 */
using RangeLegend.Views.RangeLegendWin.VM;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ColorAnalyseCommonSchemas.Entities;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
using System.Resources;
using Autodesk.Revit.DB.Architecture;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using ColorAnalyseCommonSchemas.Misc;


namespace RangeLegend.Views.RangeLegendWin.View
{
	/// <summary>
	/// Interaction logic for RangeLegendView.xaml
	/// </summary>
	public partial class RangeLegendView : Window, ICloseable
	{
		public RangeLegendView()
		{
			Icon = Icon_Base64.GetValueOfThisAssebly();
			new DefaultTriggerAttribute(typeof(System.Windows.Trigger), typeof(Microsoft.Xaml.Behaviors.TriggerBase), null);
			// Builds the controls from the XAML markup, so code touching named elements must come
			// after this call.
			InitializeComponent();
		}

		/// <summary>
		/// Explicit implementation, so a call through ICloseable reaches Window.Close via base.
		/// </summary>
		void ICloseable.Close()
		{
			base.Close();
		}
	}
}
