using System.IO;
using CurbRampCreator.Handlers;

/// <summary>
/// Prompts come from the language JSON file when it exists, otherwise from the embedded resource
/// strings.
/// </summary>
internal static class Localizer
{
    private static MultiLan _multiLan;

    internal static string Translate( string text )
    {
        var result = string.Empty;
        if( File.Exists( ApplicationSettings.LangJsonFile ) )
        {
            // The JSON file is parsed once on first use and the same translator is reused
            // afterwards.
            if( _multiLan == null )
                _multiLan = new MultiLan( ApplicationSettings.LangJsonFile );
            result = _multiLan.Translate( text );
        }
        else
        {
            result = ResourceStrings.GetResourceManager().GetString( text );
        }

        return result;
    }
}
