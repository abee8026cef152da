using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RevitLegendGenerator.Entities.Options;
using RevitLegendGenerator.Utils.Extensions;
using RevitLegendGenerator.Entities.Transactions;

namespace RevitLegendGenerator.Entities.LegendFamily
{
    public class RevitLegendFamilySymbolFactory : ILegendFamilySymbolFactory
    {
        private readonly ILegendFamilyFactory _legendFamilyFactory;
        private readonly ITransactionFactory _transactionFactory;

        public RevitLegendFamilySymbolFactory(ILegendFamilyFactory legendFamilyFactory, ITransactionFactory transactionFactory)
        {
            _legendFamilyFactory = legendFamilyFactory;
            _transactionFactory = transactionFactory;
        }

        /// <summary>
        /// The number of tiles built equals the number of chosen materials, so material i ends up
        /// on Thumbnail{i+1}.
        /// </summary>
        public ElementId CreateRangeFamilySymbol(Document document, LegendCreationOptions creationOptions)
        {
            //Creates legend family document based on the selected options.

            var legendFamilyDocument = _legendFamilyFactory
                                       .CreateLegendFamilyDocument(document, 
                                           creationOptions.Thumbnail,
                                           creationOptions.ThumbnailMaterials.Count);

            //Loads family into the project
            var family = legendFamilyDocument.LoadFamily(document);
            // Closed without saving once loaded, because the family only lives in the project
            // after this point.
            legendFamilyDocument.Close(false);

            //Possibly there is only one Family Symbol.
            var symbol = document.GetElement(
                               family.GetFamilySymbolIds().Single());

            //The vertical layout is just the inverse of horizontal layout.

            //The logic is we want to flip tag when it'll be horizontal layout to guarantee that tag is at the opposite
            // side of thumbnail while vertical layout will always be opposite.
            if (creationOptions.TagCreationOptions.TagPosition.IsHorizontalLayout())
            {
                FlipLayout(symbol);
            }
            // The null-conditional means a symbol without FlipHorizontalVertical is silently left
            // as it is. Vertical layouts set the flag to 1 and others set it to 0.
            using (var transaction = _transactionFactory
                                     .StartTransaction(document, "Set layout flip according to user choice.", false))
            {
                symbol.LookupParameter("FlipHorizontalVertical")?
                      .Set(creationOptions.TagCreationOptions.TagPosition.IsVerticalLayout()? 1 : 0);

                transaction.Commit();
            }

            //Set thumbnails orientation based on option selected by user.

            SetThumbnailsOrientation(symbol, creationOptions.ThumbnailMaterials);

            return symbol.Id;
        }

        private void SetThumbnailsOrientation(Element symbol, IReadOnlyList<ElementId> materialIds)
        {
            using var transaction =
                _transactionFactory.StartTransaction(symbol.Document, "Set thumbnail type according to user choice.", false);

            for (var materialIndex = 0; materialIndex < materialIds.Count; materialIndex++)
            {
                //Structure ensures the parameters exist.
                symbol.LookupParameter($"Thumbnail{materialIndex + 1}")?.Set(materialIds[materialIndex]);
            }

            transaction.Commit();
        }

        private void FlipLayout(Element symbol)
        {
            using var transaction = _transactionFactory
                                    .StartTransaction(symbol.Document, "", false); 

            symbol.LookupParameter("FlipHorizontalVertical")?.Set(0);

            transaction.Commit();
        }
    }
}
