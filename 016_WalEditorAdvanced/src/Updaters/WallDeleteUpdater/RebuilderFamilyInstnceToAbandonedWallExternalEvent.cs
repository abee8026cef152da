using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using WalEditorAdvanced.Common;
using WalEditorAdvanced.Sequence;
using System.Linq;
using WalEditorAdvancedData;
using WalEditorAdvanced.OldInstancesWork;
using WalEditorAdvanced.IoC;
using System.Text.RegularExpressions;

namespace WalEditorAdvanced.Updaters.WallDeleteUpdater
{
    /// <summary>
    /// Runs later in the Revit API context, raised from WallDeleteUpdater, so it can open its own
    /// transactions; it keeps the ids of the elements deleted in the triggering change.
    /// </summary>
    internal class RebuilderFamilyInstnceToAbandonedWallExternalEvent : IExternalEventHandler
    {
        private Document doc;
        private CuttingManager m_cuttingManager;
        private ICollection<ElementId> m_deletedIds;
        public RebuilderFamilyInstnceToAbandonedWallExternalEvent(CuttingManager cuttingManager ,ICollection<ElementId> deleteIds)

        {
            m_cuttingManager = cuttingManager;
            m_deletedIds = deleteIds;
        }

        public void Execute(UIApplication app)
        {
            doc = app.ActiveUIDocument.Document;
            // Obtiene todas las familias del documento con un nombre específico

            // Se Obtienen todos los Tipos de todas las familias
            List<Family> oldcuttingFamiliesWithName = GetFamiliesByNameSubstring(doc, "Hueco-");
            // Keeps only types whose name contains a deleted element id as text, so a symbol can
            // be added once per matching family and id pair and appear more than once.
            List<FamilySymbol> typesCuttingFamilies = GetFilteredFamilyTypes(doc, oldcuttingFamiliesWithName);
            // Reduces the matched types to their distinct owning families, each looked up again by
            // id.
            List<Family> nonEmptyFamilies = GetFamilyListFromWalls(typesCuttingFamilies);

            var familiesLists = GetWallListsFromFamilyList(doc, nonEmptyFamilies);

            // Deletes unused types, or whole families left with no types, each in its own
            // transaction, and rewrites or removes the list entries in place; it must run before the wall
            // lookup below reads those lists.
            FilterUnwantedTypesFromList(doc, familiesLists, typesCuttingFamilies);
            // Each surviving type name carrying "Hueco-" plus digits is read as a wall id; only
            // ids that still resolve to a Wall are kept, and a wall already collected for an
            // earlier family is skipped.
            var oldWalls = FilterMisMatchedFamilies(familiesLists);

            // Copies every inner list so the chain builder gets lists of its own.
            oldWalls = oldWalls.Select(wallList => wallList.ToList()).ToList();
            List<List<Wall>> wallChains = new List<List<Wall>>();
         
            for(int i = 0; i < oldWalls.Count; i++)
            {
                // One family's walls may split into several chains, and all of them are appended
                // in order.
                wallChains.AddRange(Sequences.GetWallSecuences(oldWalls[i]));
            }

            TransmitterInit.Run(app);
            // Every chain is passed to the rebuild step in order.
            for (int i = 0; i < wallChains.Count; i++)
            {
                var familyBasic = Copier.GetFam(wallChains[i]);

                // Obtener lista de huecos a reacondicionar
                var familyInstanceList = wallChains[i]
                    .ToList()                                   
                    .SelectMany(GetElementsFromWall)
                    .ToList()
                    .Cast<FamilyInstance>()
                    .ToList();

                OldInstances.ChangeOldInstancesToNew(doc, wallChains[i] , familyBasic , familyInstanceList);

            }
           
            var tg = new TransactionGroup(doc, "reacondiciona");
            tg.Start();

            try
            {

            }
            finally
            {
                // Assimilate runs even on failure, merging whatever ran inside the group, and the
                // updaters are then switched back on with Run.
                tg.Assimilate();
                Transmitter.listUpdaterController.Run(doc , true);
            }
        }

        // Filtra las familias de huecos no empleados y las elimina
        private List<List<Wall>> FilterMisMatchedFamilies(
            List<(Family family, List<FamilySymbol> typesList)> inputFamilyList)
        {
            List<List<Wall>> unusedTypeFamilies = new List<List<Wall>>();

            foreach ((Family family, List<FamilySymbol> typesList) in inputFamilyList)
            {
                List<Wall> listWallsToAdd = new List<Wall>();
                foreach (FamilySymbol typeFamilySymbol in typesList)
                {
                    string name = typeFamilySymbol.Name;
                    // The match ignores case; "hueco-12" yields the group "12".
                    var match = Regex.Match(name, @"Hueco-(\d+)", RegexOptions.IgnoreCase);
                    if (match.Success)
                    {
                        string idStr = match.Groups[1].Value.Trim();

                        ElementId id = ElementId.InvalidElementId;
                        // Digits that overflow a long fail to parse and the type is skipped.
                        if (long.TryParse(idStr, out long idNumber))
                        {
                            id = new ElementId(idNumber);
                        }
                        else
                        {
                            continue; // Si no se puede convertir, continúa con el siguiente elemento
                        }

                        if (id != ElementId.InvalidElementId)
                        {
                            var wall = doc.GetElement(id) as Wall;
                            if (wall != null && !IsWallInList(unusedTypeFamilies, wall))
                            {
                                listWallsToAdd.Add(wall);
                            }
                        }
                    }
                }

                if (listWallsToAdd.Count > 0)
                {
                    unusedTypeFamilies.Add(listWallsToAdd);
                }
            }

            return unusedTypeFamilies;
        }




        public bool IsWallInList(List<List<Wall>> wallLists, Wall wallToFind)
        {
            // Compares references, so a wall counts only if the same object instance is already in
            // a list.
            return wallLists.Any(wallList => wallList.Any(wall => wall == wallToFind));
        }

        // Filtra TypesFamilias para eliminar los que se hayan queado sin uso 
        private void FilterUnwantedTypesFromList(
            Document doc,
            List<(Family family, List<FamilySymbol> wallsList)> familyTravelerList,
            List<FamilySymbol> deletedTypeFamiliesList)
        {

            // Narrows the candidates to symbols whose own id is among the deleted ids; the
            // caller's list is left unchanged.
            deletedTypeFamiliesList = deletedTypeFamiliesList
                .Where(fs => m_deletedIds.Contains(fs.Id)).ToList();
            // Recorrer en sentido inverso para evitar problemas al eliminar elementos 
            for (int i = familyTravelerList.Count - 1; i >= 0; i--)
            {
                // Obtener el elemento actual
                Transaction transaction = new Transaction(doc, "data");
                transaction.Start();
                try 
                { 
                    var (familie, symbolList) = familyTravelerList[i];
                    List<FamilySymbol> familySymbolList = symbolList;

                    // Lista de Ids de los FamilySymbols del inputList que requieren modificación
                    List<ElementId> deletableFamilySymbolsId = deletedTypeFamiliesList
                        .Where(fs => fs.Family.Id == familie.Id)
                        .Select(fs => fs.Id)
                        .ToList();

                    // Lista de FamilySymbols que estarían del inputList que requieren modificación
                    familySymbolList = familySymbolList
                        .Where(fs => fs.Family.Id == familie.Id)
                        .Where(fs => !deletableFamilySymbolsId.Contains(fs.Id))
                        .ToList();

                    // Si no hay familias para más allá de eliminar juntas las elimina
                    if (familySymbolList.Count == 0)
                    {
                        // Eliminar manualmente el elemento en el índice actual
                        doc.Delete(familyTravelerList[i].family.Id);
                        familyTravelerList.RemoveAt(i);
                    }
                    else
                    {
                        // ELeimina la lista de Tipos que no cumple con los filtros y pone la lista filtrada en el
                        doc.Delete(deletableFamilySymbolsId);
                        familyTravelerList[i] = (familyTravelerList[i].family, familySymbolList);
                    }
                }
                 catch (Exception ex)
                {
                    // Any failure is swallowed and the transaction is still committed, keeping
                    // whatever changes were made before the throw.
                    ex.Message.ToString();
                }
                transaction.Commit();
            }
        }

        // Obtiene la lista de paredes basada en los familysymbols con el Id embebido en el nombrea
        private List<(Family, List<FamilySymbol>)> GetWallListsFromFamilyList(
            Document doc,
            List<Family> oldCuttingFamiliesWithName
        )
        {
            var resultWallsList = new List<(Family, List<FamilySymbol>)>();

            var collectorOfFamilySymboils = new FilteredElementCollector(doc);

            // Every family symbol in the document is collected once and then scanned again for
            // each family.
            var familyTypeList = collectorOfFamilySymboils.OfClass(typeof(FamilySymbol))
                .ToElements();
            oldCuttingFamiliesWithName.ForEach(oldFamily =>
            {
                var symbolListToAdd = new List<FamilySymbol>();

                foreach (var aperture in familyTypeList.Cast<FamilySymbol>().Where(familyType => familyType.Family != null))
                {
                    var familieOfApertureType = doc.GetElement(aperture.Family.Id) as Family;

                    // This is a substring test, so a family named "Hueco-1" also claims symbols of
                    // "Hueco-10".
                    if (familieOfApertureType != null && familieOfApertureType.Name.Contains(oldFamily.Name))
                    {
                        symbolListToAdd.Add(aperture);
                    }
                }
                if (symbolListToAdd.Count > 0)
                {
                    resultWallsList.Add((oldFamily, symbolListToAdd));
                }
            });
            return resultWallsList;
        }
        private List<Family> GetFamilyListFromWalls(List<FamilySymbol> specialFamilyList)
        {
            var resultFamilyList = specialFamilyList
                .Select(specialFamily => specialFamily.Family.Id)
                .Distinct()
                .Select(GetFamilyById)
                .Cast<Family>()
                .ToList();

            return resultFamilyList;
        }

        // Método para buscar familias cuyo nombre contenga una subcadena
        public List<Family> GetFamiliesByNameSubstring(Document doc, string nameSubstring)
        {
            var matchingFamilies = new List<Family>();
            var collector = new FilteredElementCollector(doc);

            // Filtrar por la categoría de la familia de paredes
            collector.OfClass(typeof(Family));

            foreach (Family family in collector.Cast<Family>().Where(family => family.Name.Contains(nameSubstring)))
            {
                matchingFamilies.Add(family);
            }
            return matchingFamilies;
        }

        // Método para obtener todos los tipos de familia basados en la subcadena
        public List<FamilySymbol> GetFilteredFamilyTypes(Document doc, List<Family> families)
        {
            var matchingFamiliesSymbol = new List<FamilySymbol>();
            var collector = new FilteredElementCollector(doc);

            IEnumerable<FamilySymbol> familySymbols = collector.OfClass(typeof(FamilySymbol))
                .ToElements()
                .Cast<FamilySymbol>()
                .Where(x => x.Name.Contains("-"));

            foreach (var familySymbol in familySymbols)
            {
                Family doorFamily = doc.GetElement(familySymbol.Family.Id) as Family;

                foreach (var family in families)
                {
                    foreach (var idat in m_deletedIds)
                    {
                        // The id is matched as a substring of the type name, so id 12 also matches
                        // a type named with 123.
                        if (doorFamily != null && doorFamily.Name.Contains(family.Name) && familySymbol.Name.Contains(idat.ToString()))
                        {
                            matchingFamiliesSymbol.Add(familySymbol);
                        }
                    }
                }
            }
            return matchingFamiliesSymbol;
        }

        // Método para obtener el nombre de la aplicación externa
        public string GetName()
        {
            return "WallDeleteUpdater"; // Nombre del evento ExternalEvent
        }

        private IEnumerable<Element> GetElementsFromWall(Wall wall)
        {
           
                // Resolves each hosted id against the current document; an id that no longer
                // exists yields null.
                return WallEditorAdvanced.GetInstanceIds(wall)
                    .Select(idat => GetElementById(idat));
        }
        
        
        private Element GetElementById(ElementId id)
        {
            return doc.GetElement(id);
        }

        private Element GetFamilyById(ElementId id)
        {
            return doc.GetElement(id);
        }
    }
}
