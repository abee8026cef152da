using ResultingSurfaceIoC.Entities.MultilangManagerNS;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ITranslator
{
    /// <summary>
    /// Returns the text for a given key.
    /// </summary>
    string Translate(MultiLangKey key);

    /// <summary>Reads the language file (the facade does it at the start).</summary>
    void Initialize();
}
