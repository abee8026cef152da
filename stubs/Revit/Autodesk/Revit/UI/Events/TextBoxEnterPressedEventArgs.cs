// Stand-in for the host (Revit API): tells that Enter was pressed in a ribbon text box.
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.UI.Events
{
    public class TextBoxEnterPressedEventArgs : RevitAPIEventArgs
    {
        public TextBoxEnterPressedEventArgs(UIApplication application)
        {
            Application = application;
        }

        public UIApplication Application { get; }
    }
}
