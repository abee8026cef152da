/// <summary>
/// Joins the geometry of every element in one ID list with every element in another, skipping pairs
/// Revit already reports as joined. JoinElements resolves both lists through GetElements, then
/// checks each pair with the second list in the outer loop. Each join runs in its own transaction.
/// Any exception ends the whole pass and is swallowed, leaving joins already committed in place.
/// </summary>
internal sealed class ElementJoiner {
    public ElementJoiner() {
    }
    internal static void JoinElements(Autodesk.Revit.DB.Document document, System.Collections.Generic.List<Autodesk.Revit.DB.ElementId> firstIds, System.Collections.Generic.List<Autodesk.Revit.DB.ElementId> secondIds) {
        try {
            int secondIndex, firstIndex;
            System.Collections.Generic.List<Autodesk.Revit.DB.Element> firstElements = GetElements(document, firstIds);
            System.Collections.Generic.List<Autodesk.Revit.DB.Element> secondElements = GetElements(document, secondIds);
            {
                // With an empty list, lastSecond is -1 and the loop body never runs; for example 2
                // second and 3 first elements give 6 pair checks.
                int lastSecond = checked(secondElements.Count - 1);
                secondIndex = 0;
                for (; secondIndex <= lastSecond; secondIndex = checked(secondIndex + 1)) {
                    {
                        int lastFirst = checked(firstElements.Count - 1);
                        firstIndex = 0;
                        for (; firstIndex <= lastFirst; firstIndex = checked(firstIndex + 1)) {
                            if (!Autodesk.Revit.DB.JoinGeometryUtils.AreElementsJoined(document, firstElements[firstIndex], secondElements[secondIndex])) {
                                // Each pair gets its own transaction, so an exception on a later
                                // pair leaves earlier committed joins intact.
                                using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(document, StringDecoder.fb(-1035159454))) {
                                    transaction.Start();
                                    Autodesk.Revit.DB.JoinGeometryUtils.JoinGeometry(document, firstElements[firstIndex], secondElements[secondIndex]);
                                    transaction.Commit();
                                }
                            }
                        }
                    }
                }
            }
        } catch (System.Exception ex) {
            // Setting and then clearing the project error leaves nothing recorded, so the caller
            // gets no exception and no sign of how far the pass got.
            Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
            Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
        }
    }
    private static System.Collections.Generic.List<Autodesk.Revit.DB.Element> GetElements(Autodesk.Revit.DB.Document document, System.Collections.Generic.List<Autodesk.Revit.DB.ElementId> ids) {
        System.Collections.Generic.List<Autodesk.Revit.DB.Element> elements = new System.Collections.Generic.List<Autodesk.Revit.DB.Element>();
        for (int last = checked(ids.Count - 1), index = 0; index <= last; index = checked(index + 1)) {
            // The GetElement result is added unchecked, so an ID the document cannot resolve puts
            // null in the list, and that null then reaches the join calls.
            elements.Add(document.GetElement(ids[index]));
        }
        return elements;
    }
}
