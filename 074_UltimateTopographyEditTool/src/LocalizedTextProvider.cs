/*
 * Supplies interface text by key. After InitialiseLanguage loads a MultiLan translation file,
 * found by walking up from the assembly's folder to one named Loader, each lookup asks that
 * translator first. It falls back to the built-in Polish table when the translator returns nothing
 * usable. Before InitialiseLanguage runs, every lookup comes from the table alone. GetIcon
 * separately wraps the icon exposed by MultiLan's resource configurator in a new bitmap.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Represents a service that handles multi-language functionality.
/// </summary>
internal sealed class LocalizedTextProvider : IStringLocalizer
{
    /// <summary>
    /// Stays null until InitialiseLanguage runs. GetLocalizedText reads it with a null-conditional
    /// call, so lookups still work before then and are served only from _dic.
    /// </summary>
    private MultiLan _multiLan;
    
    /// <summary>
    /// Holds the fallback texts used when MultiLan gives no non-blank translation; keys not listed
    /// here produce an empty string. Entries containing {0} are composite-format templates with one
    /// argument slot. Adding the same key twice would make this initializer throw ArgumentException
    /// when the provider is constructed.
    /// </summary>
    private readonly Dictionary<MultiLangKey, string> _dic = new Dictionary<MultiLangKey, string>()
    {
        {MultiLangKey.TitleMainWindow, "Dynamiczne edytowanie wszystkich topografii"},
        {MultiLangKey.BtnPlacePoint, "Umieść punkt"},
        {MultiLangKey.BtnAddLine, "Dodaj linię"},
        {MultiLangKey.BtnFromEdge, "Pobierz z krawędzi"},
        {MultiLangKey.BtnPickFace, "Wskaż powierzchnię"},
        {MultiLangKey.BtnInsertMidPoints, "Wstaw punkty środkowe"},
        {MultiLangKey.BtnSlopePath, "Ścieżka spadku"},
        {MultiLangKey.BtnCancel, @"_Anuluj"},
        {MultiLangKey.BtnFinish, @"_Zamknij"},
        {MultiLangKey.BtnInsertPoints, "Wstaw punkty"},
        {MultiLangKey.LbAccuracy, "Dokładność"},
        {MultiLangKey.RbWholeFace, "Cała twarz"},
        {MultiLangKey.RbSpecifyMesh, "Określ siatkę:"},
        {MultiLangKey.LbHeightOffset, "Przesunięcie wysokości"},
        {MultiLangKey.BtnAddLines, "Dodaj linię(e)"},
        {MultiLangKey.LbCadSource, "Źródło cad:"},
        {MultiLangKey.LbSelectCadSource, "Wybierz źródło cad:"},
        {MultiLangKey.LbLinesSelected, "Wybrano {0} linii cad."},
        {MultiLangKey.LbPoints, "Punkty:"},
        {MultiLangKey.RbSmartPoint, "Inteligentny punkt"},
        {MultiLangKey.RbCustomSettings, "Niestandardowe ustawienia"},
        {MultiLangKey.LbDensity, "Zagęszczacz:"},
        {MultiLangKey.LbArc, "Łuk"},
        {MultiLangKey.LbPointsOnBoundary, "Punkty na granicy:"},
        {MultiLangKey.LbGetConnectedPoints, "Pobierz połączone punkty obrazu podkładowego"},
        {MultiLangKey.LbElevation, "Wysokość"},
        {MultiLangKey.LbChangeElevation, "Zmień wysokość:"},
        {MultiLangKey.LbPointsSelected, "Wybrano {0} punktów."},
        {MultiLangKey.BtnInterpolate, "Interpoluj"},
        {MultiLangKey.ChkMultiple, "Wiele"},
        {MultiLangKey.LbVerticalAlign, "Wyrównanie w pionie:"},
        {MultiLangKey.RbElevation, "Wysokość"},
        {MultiLangKey.RbSlope, "Nachylenie"},
        {MultiLangKey.LbStart, "Początek:"},
        {MultiLangKey.LbEnd, "Koniec:"},
        {MultiLangKey.LbSlope, "Nachylenie"},
        {MultiLangKey.RbWholeEdge, "Cała krawędź"},
        {MultiLangKey.RbOnePoint, "Jeden punkt"},
        { MultiLangKey.ChkChain, "Łańcuch"},
        { MultiLangKey.ChkContours, "Warstwice"},
        {MultiLangKey.BtnCheckAll, @"_Sprawdź wszystko"},
        {MultiLangKey.BtnCheckNone, @"S_prawdź brak"},
        {MultiLangKey.BtnInvert, @"_Odwróć"},
        {MultiLangKey.BtnOk, @"_Ok"},
        {MultiLangKey.MsgTopoLessThanThreePoints, "To za mało punktów"},
        {MultiLangKey.MsgOutsideRevitBoundaries, "Jeden z punktów jest poza granicami Revit "},
        {MultiLangKey.MsgPointNotInTopoBoundary, "Punkt leży poza obszarem topografii, element zostanie odrzucony"},
        {MultiLangKey.BtnPointNotInTopoBoundary, "Punkt nie leży w granicach topografii"},
        {MultiLangKey.TransactionCaption, "Nowa Topografia"},
        {MultiLangKey.GroupBoundaryPoints, "Punkty graniczne:"},
        {MultiLangKey.GroupInternalPoints, "Punkty wewnętrzne :"},
        {MultiLangKey.SlCadImport, "Import cad"},
        {MultiLangKey.TxbThereAreNoCadImport, " W bieżącym Widoku nie ma importu cad "},
        {MultiLangKey.TxbInsertHighlightPoints, "Wstaw podświetlone punkty"},
        {MultiLangKey.SlFirstTopoSurfPoint, "Pierwszy punkt topografii"},
        {MultiLangKey.SlSecondTopoSurfPoint, "Drugi topografią punkt"},
        {MultiLangKey.SlSelectFaceOrTopo, "Wybierz twarz, topografię lub siatkę"},
        {MultiLangKey.SlClickToAddPoint, "Kliknij, aby dodać punkt"},
        {MultiLangKey.SlSecondBorderTopoSurfPoint, "Drugi punkt topografii granicy"},
        {MultiLangKey.SlFirstBorderTopoSurfPoint, "Pierwszy punkt topografii granicznej"},
        {MultiLangKey.SlSelectFace, "Wybierz twarz"},
        {MultiLangKey.SlFirstPoint, "Pierwszy punkt"},
        {MultiLangKey.SlSecondPoint, "Drugi punkt"},
        {MultiLangKey.SlTopographySurfPoints, "Pobierz punkty topografii"},
        {MultiLangKey.SlSpecifyPoint, "Określ punkt"},
        {MultiLangKey.DstBetweenPoints, "Odległość między dwoma punktami w siatce"},
        {MultiLangKey.DivideLineIntoSegments, "Podziel linię na segmenty o długości"},
        {MultiLangKey.LbApplySelectionRegion, "Zastosuj region wyboru"},
        {MultiLangKey.LbDrawSelectionRegion, "Narysuj region wyboru"},
        {MultiLangKey.LbVaries, "(Zmienia się)"},
        {MultiLangKey.TxbThereAreNoSuitableElementsInsideCad, "W imporcie programu Cad nie ma odpowiednich elementów,\nsprawdź, czy importujesz plik: .dwg, .dxf, .dgn"},
        {MultiLangKey.GroupInternalOrigin, "Punkt wewnętrzny"},
        {MultiLangKey.GroupProjectBasePoint, "Punkt bazowy projektu"},
        {MultiLangKey.GroupRelativeSurface, "Relacyjna topografia"},
        {MultiLangKey.GroupSurveyPoint, "Punkt pomiarowy"},
        { MultiLangKey.BtnAddPointsImportList, "Wstaw punkty z pliku"},
    };
    
    /// <summary>
    /// Must run before translations are available. The file name is combined with whatever
    /// GetResourcesDirectory returns, so when no Loader folder is found the path collapses to the
    /// bare relative name MultiLan.mlang.
    /// </summary>
    public void InitialiseLanguage()
    {
        var  resourcesFolder = GetResourcesDirectory();
        _multiLan = new MultiLan(Path.Combine(resourcesFolder, "MultiLan.mlang"));
    }

    public ImageSource GetIcon()
    {
        try
        {
            // Only the UriSource of the configurator's icon is copied into a fresh BitmapImage,
            // set between BeginInit and EndInit as BitmapImage requires. Any exception, including
            // one from a null icon, makes the method return null instead of throwing.
            var img = MultiLan.ResourceConfigurator.Icon;
            var bi3 = new BitmapImage();
            bi3.BeginInit();
            bi3.UriSource = img.UriSource;
            bi3.EndInit();
            return bi3;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Walks up from the executing assembly's folder, checking at most ten folder names, and
    /// returns the UTET_Resources subfolder of the first one named exactly Loader (case-sensitive).
    /// Example: an assembly in C:\App\Loader\bin\x64 checks x64, then bin, then Loader, and returns
    /// C:\App\Loader\UTET_Resources. An empty result means no match.
    /// </summary>
    private string GetResourcesDirectory()
    {
        var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        var depth = 0;
        while (depth < 10)
        {
            var folderName = Path.GetFileName(path);
            // A drive root has no file-name part, so reaching it ends the search with an empty
            // result.
            if (string.IsNullOrWhiteSpace(folderName))
            {
                return string.Empty;
            }
            
            if (folderName.Equals("Loader"))
            {
                return Path.Combine(path, "UTET_Resources");
            }

            // GetParent yields null above the root; the null-conditional passes that null on to
            // the check below.
            path = Directory.GetParent(path)?.FullName;
            if (string.IsNullOrWhiteSpace(path))
            {
                return string.Empty;
            }

            depth++;
        }

        // Ten levels were checked without finding a Loader folder.
        return string.Empty;
    }
    
    /// <summary>
    /// Récupère le texte traduit associé à la clé multilingue donnée en utilisant MultiLan.
    /// Si la traduction n'est pas disponible, la méthode récupère le texte à partir d'un dictionnaire interne.
    /// </summary>
    /// <param name="key">La clé multilingue pour laquelle récupérer le texte traduit.</param>
    /// <returns>Une chaîne qui représente le texte traduit associé à la clé multilingue donnée.</returns>
    public string GetLocalizedText(MultiLangKey key)
    {
        // A null _multiLan yields a null translation here. Blank or whitespace-only translations
        // also count as missing, so both cases fall through to the static table.
        var translation = _multiLan?.Translate(key.ToString());
        if (!string.IsNullOrWhiteSpace(translation))
        {
            return translation;
        }
        
        // Fallback to internal dictionary.
        return GetStaticValue(key);
    }
    
    private string GetStaticValue(MultiLangKey key)
    {
        // Returns an empty string for keys outside the table rather than letting the indexer throw
        // KeyNotFoundException.
        if (!_dic.ContainsKey(key))
        {
            return string.Empty;
        }

        return _dic[key];
    }
}
