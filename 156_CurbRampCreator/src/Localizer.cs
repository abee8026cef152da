using System.IO;
using CurbRampCreator.Handlers;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Prompts come from the language JSON file when it exists, otherwise from the embedded resource
/// strings.
/// </summary>
internal static class Localizer
{
    private static MultiLan.MultiLan _multiLan;

    internal static string Translate( string text )
    {
        var result = string.Empty;
        if( File.Exists( ApplicationSettings.LangJsonFile ) )
        {
            // The JSON file is parsed once on first use and the same translator is reused
            // afterwards.
            if( _multiLan == null )
                _multiLan = new MultiLan.MultiLan( ApplicationSettings.LangJsonFile );
            result = _multiLan.Translate( text );
        }
        else
        {
            result = ResourceStrings.GetResourceManager().GetString( text );
        }

        return result;
    }
}
