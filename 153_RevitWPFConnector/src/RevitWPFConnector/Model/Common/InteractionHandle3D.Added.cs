using System.Windows;

namespace RevitWPFConnector.Model.Common;

// The other half of InteractionHandle3D: a new material is handed on to its four nodes.
public sealed partial class InteractionHandle3D
{
    private static void OnMaterialChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is InteractionHandle3D handle)
        {
            foreach (var node in handle.nodeRepList)
            {
                if (node != null) node.Material = (HelixToolkit.Wpf.SharpDX.Material)e.NewValue;
            }
        }
    }
}
