// Stand-in for WPF's PresentationFramework under Mono: only the loading of a window's markup, which its InitializeComponent calls: nothing is drawn, so nothing is loaded.
namespace System.Windows
{
    public class Application
    {
        public static void LoadComponent(object component, Uri resourceLocator)
        {
        }
    }
}
