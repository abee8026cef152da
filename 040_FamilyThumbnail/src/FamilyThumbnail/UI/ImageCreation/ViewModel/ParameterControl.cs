/*
 * Adds each family symbol's generated image to the document as an ImageType and points the shared
 * thumbnail parameter at it. CreateParameters binds that parameter in its own transaction, using
 * SharedFileReloader to supply the definition and category binding. UpdateParameters then runs in
 * one transaction: it builds an image-type lookup once, and for each symbol it replaces the
 * symbol's earlier image and sets the parameter.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PluginLib.Extensions;
using PluginLib.Override;
using PluginLib.Transact;
using PluginLib.Utils;

namespace FamilyThumbnail.UI.ImageCreation.ViewModel
{
    public static class ParameterControl
    {
        public static string ActiveParameterName = "ThumbnailPath";

        public static void UpdateParameters(
            IEnumerable<FamilyModels.FamilySymbolModel> symbols)
        {
            var doc = symbols.FirstOrDefault()
                .FamilySymbol.Document;

            using (doc.StartTransaction(
                       "FamilyThumbnail update parameters", TrAction.Commit))
            {
                // The lookup is built once, before any deletes. ToDictionary throws if two image
                // types share a name.
                var imageTypes = doc.GetCollector<ImageType>().ToDictionary(c => c.Name);

                symbols.ForEach(symbol => UpdateParameters(symbol, imageTypes));
            }
        }

        private static void UpdateParameters(FamilyModels.FamilySymbolModel symbol,
            Dictionary<string, ImageType> c)
        {
            // The name carries the symbol id, so symbol id 12345 gives FamilyThumbnail_12345 and a
            // rerun finds and deletes that image first.
            var imageName = $"FamilyThumbnail_{symbol.FamilySymbol.Id}";
            if (c.ContainsKey(imageName))
            {
                symbol.FamilySymbol.Document.Delete(c[imageName]
                    .Id);
            }

            var path = symbol.GetImagePath();

            var img = RevitApiOverride.CreateImageType(symbol.FamilySymbol.Document, path);
            img.Name = imageName;

            try
            {
                // The parameter is found by the shared GUID. A symbol without it still gets the
                // new image but no assignment, and any exception from Set is ignored.
                var existedParameter = symbol.FamilySymbol.get_Parameter(SharedFileReloader.ParGuid);
                if (existedParameter == null)
                {
                    return;
                }

                existedParameter.Set(img.Id);
            }
            catch (System.Exception)
            {
            }
        }

        public static void CreateParameters(Document doc)
        {
            // The reloader may point the application at its temporary shared parameters file until
            // it is disposed, so GetDefenition must run inside this block.
            using (var sfr = new SharedFileReloader(doc))
            {
                using (var trNew = doc.StartTransaction("Create thumbnail parameter", TrAction.Commit))
                {
                    var (pDef, insert) = sfr.GetDefenition();
                    if (pDef == null)
                    {
                        return;
                    }

                    var binding = sfr.GetBinding();

                    // insert is false when the document already binds the parameter. ReInsert then
                    // applies the existing binding with any newly allowed categories added.
                    if (insert)
                    {
                        try
                        {
                            doc.ParameterBindings.Insert(pDef, binding);
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                    else
                    {
                        try
                        {
                            doc.ParameterBindings.ReInsert(pDef, binding);
                        }
                        catch (System.Exception)
                        {
                        }
                    }

                    doc.Regenerate();
                }
            }
        }
    }
}
