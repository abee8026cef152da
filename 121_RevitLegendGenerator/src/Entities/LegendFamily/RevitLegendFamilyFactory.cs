using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RevitLegendGenerator.Entities.Query;
using RevitLegendGenerator.Entities.Options;
using RevitLegendGenerator.Entities.Embedded;
using RevitLegendGenerator.Entities.Transactions;

namespace RevitLegendGenerator.Entities.LegendFamily
{
    public class RevitLegendFamilyFactory : ILegendFamilyFactory
    {
        private readonly IModelQueryFactory _modelQueryFactory;
        private readonly IRevitResourcesFactory _resourcesFactory;
        private readonly ILegendFamilyContent _legendFamilyContent;
        private readonly ITransactionFactory _transactionFactory;

        public RevitLegendFamilyFactory(
            IModelQueryFactory modelQueryFactory, 
            IRevitResourcesFactory resourcesFactory,
            ILegendFamilyContent legendFamilyContent,
            ITransactionFactory transactionFactory)
        {
            _modelQueryFactory = modelQueryFactory;
            _resourcesFactory = resourcesFactory;
            _legendFamilyContent = legendFamilyContent;
            _transactionFactory = transactionFactory;
        }

        /// <summary>
        /// Opens the template, then runs all the edits inside one transaction group. The returned
        /// document is still open, and the caller must close it.
        /// </summary>
        public Document CreateLegendFamilyDocument(
            Document projectDocument, ThumbnailOptions thumbnailOptions, int thumbnailsCount)
        {
            var symbolName = GetLegendSymbolName(projectDocument);
            var templatePath = _resourcesFactory.GetSourceLegendFamily(symbolName);

            var familyDocument = projectDocument.Application.OpenDocumentFile(templatePath);
            using (var transactionGroup = _transactionFactory.StartTransactionGroup(
                familyDocument, "Create Legend Family."))
            {
                _legendFamilyContent.CreateContent(familyDocument, thumbnailOptions, thumbnailsCount);
                transactionGroup.Commit();
            }

            return familyDocument;
        }

        //Every RangeLegendXY has a *simple* name to help a user reading used symbols by Range Legend Generator.
        //Moreover, these Range Legend Symbols are kind of template ones because they exist to avoid creating a lot of
        //transactions when a user wants to create a symbol for their specific situation.
        //Example: the user wants to create a symbol with 10 thumbnails. The symbol template has only 8.
        //So, we need to create more 2 thumbnails. This creation would be slow because every thumbnail requires
        //at least 2 transactions (one for creation itself and more one per reference line alignment).
        //With this approach, the user will lose some time only creating a new symbol and
        //a lot of time will be saved for other symbols that'll need less components. 

        private string GetLegendSymbolName(Document projectDocument)
        {
            var rangeLegendSymbolsInProject = GetAllLegendSymbolsNames(projectDocument);

            // The bare prefix is used first. After that, prefixN is taken with the lowest N not
            // yet used in the project, for example prefix0, then prefix1.
            if (!rangeLegendSymbolsInProject.Contains(LocalizedStrings.LegendNamePrefix()))
            {
                return LocalizedStrings.LegendNamePrefix();
            }

            // Terminates as soon as a free name is found. The range is lazy, so int.MaxValue is
            // never enumerated in full.
            var symbolNamesInUse = Enumerable.Range(0, int.MaxValue)
                                             .Select(number => $"{LocalizedStrings.LegendNamePrefix()}{number}")
                                             .Where(rangeSymbol => !rangeLegendSymbolsInProject.Contains(rangeSymbol))
                                             .First();
            
            return symbolNamesInUse;
        }

        private ISet<string> GetAllLegendSymbolsNames(Document projectDocument)
        {
            return new HashSet<string>(
                new FilteredElementCollector(projectDocument)
                    .WherePasses(_modelQueryFactory.CreateRangeLegendSymbolsFilter())
                    .Select(elem => elem.Name));
        }
    }
}
