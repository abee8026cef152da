/*
 * Loads cursors from the assembly's embedded resources into a dictionary keyed by cursor kind, and
 * returns them by kind. The parameterless GetCursor fills the dictionary and must run before the
 * lookup overload, which reads cursors.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CursorCache : ICursorProvider
{
    private Dictionary<CursorKind, Cursor> cursors;

    public void GetCursor()
    {
        Dictionary<CursorKind, string> temp = new Dictionary<CursorKind, string>
        {
            { CursorKind.FilterByPersonalFilter, "CurveDrawer_2024.Resources.Cursors.FilterByPersonalFilterCursor.cur" }
        };
        // If a resource can't be loaded, its kind is still stored, with a null cursor.
        cursors = temp.ToDictionary(x => x.Key, x => LoadCursor(x.Value));
    }

    Cursor LoadCursor(string resource)
    {
        Assembly assembly = Assembly.GetExecutingAssembly();
        // The match is by suffix, so any namespace prefix on the resource name is accepted. The
        // first match wins.
        string manifestResourceName = assembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith(resource));

        if (manifestResourceName == null) { return null; }

        Stream stream = assembly.GetManifestResourceStream(manifestResourceName);

        if (stream == null) { return null; }

        return new Cursor(stream);
    }

	public Cursor GetCursor(CursorKind customCursorType) 
		=> cursors.ContainsKey(customCursorType) ? cursors[customCursorType] : null;
}
