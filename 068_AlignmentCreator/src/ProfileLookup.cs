/*
 * Static lists shared by all callers: names that have been loaded, and family symbols paired with
 * their cross profiles.
 */
using AlignmentCreator.Common.Modes.CrossSectionsMode.Data;
using Autodesk.Revit.DB;
using System.Collections.Generic;

static class ProfileLookup
{
    public static List<string> LoadedNames = new List<string>();
    public static List<(FamilySymbol, CrossProfile)> ProfileEntries = new List<(FamilySymbol, CrossProfile)>();
}
