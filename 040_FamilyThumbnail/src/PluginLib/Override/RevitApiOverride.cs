/*
 * Creates an ImageType from a file path through one of two version-specific implementations,
 * chosen by the Revit year from RevitContext: 2020 and earlier use one, any later year the other.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Visibility = System.Windows.Visibility;

namespace PluginLib.Override
{
    public static class RevitApiOverride
    {
        public static ImageType CreateImageType(this Document document, string path)
        {
            ImageType imageType = null;
            switch (RevitContext.GetRevitYear())
            {
                case var revitYear when revitYear <= 2020:
                    imageType = UntilRevit2020.RevitApiOverrideUntil2020.CreateImageType(document, path);
                    break;
                default:
                    imageType = AfterRevit2020.RevitApiOverrideAfter2020.CreateImageType(document, path);
                    break;
            }

            return imageType;
        }
    }
}
