/*
 * Supplies UI text for MultiLangKey values, along with the add-in icon. Initialize builds a
 * MultiLan reader over a spreadsheet, found by walking up from the executing assembly's folder.
 * Translate2 asks that reader first, then falls back to the built-in dictionary, and finally to an
 * empty string. Translate2 also works before Initialize, because a null reader sends every lookup
 * straight to the fallback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DorleLin.Entities.MultilangManagerNS;

sealed class LocalizedTextProvider : ILocalizer
{
    private MultiLan multiLan;

    /// <summary>
    /// Fallback texts, used whenever the spreadsheet gives nothing usable for a key. Every entry
    /// starts with the same parenthesised prefix, so that prefix appears in the UI whenever the
    /// spreadsheet lookup failed.
    /// </summary>
    private Dictionary<MultiLangKey, string> trDictionary = new Dictionary<MultiLangKey, string>
    {
       {MultiLangKey.BtnCancelText        , "(Локализуемый) Отменить изменения и закрыть окно"                                                },
       {MultiLangKey.BtnOkText            , "(Локализуемый) Сформировать конструкцию и закрыть окно"                                          },
       {MultiLangKey.CaptionShapeByTopography, "(Локализуемый) Формирование конструкции по поверхности"                     },
       {MultiLangKey.GbCurveEdgeConditionText,"(Локализуемый) Граничные условия линий"                                                     },
       {MultiLangKey.GbSelectionText      , "(Локализуемый) Выбор элементов"                                                                  },
       {MultiLangKey.LbAtentionText       , "(Локализуемый) Внимание: работоспособность всех функций проверена только в плитах и топографии"  },
       {MultiLangKey.LbIncludePointsText  , "(Локализуемый) Включить опорные точки границы"                                                       },
       {MultiLangKey.LbRelatedElevationText,"(Локализуемый) Относительная отметка"                                                        },
       {MultiLangKey.LbSimplifyText       , "(Локализуемый) Упрощать граните при лишних углах до"                                            },
       {MultiLangKey.LbSlabText           , "(Локализуемый) Добавлено граней \"Плита\""                                                                       },
       {MultiLangKey.LbToposurfaceText    , "(Локализуемый) Добавлено граней \"Топоповерхность\""                                             },
       {MultiLangKey.RbConformText        , "(Локализуемый) Совпадает с перемычкой"                                                           },
       {MultiLangKey.RnClickAgainText     , "(Локализуемый) Нажмите снова, чтобы применить режим"                                            },
       {MultiLangKey.RnClickOnElementsText, "(Локализуемый) Укажите поверхность, используя предварительный просмотр"                          },
       {MultiLangKey.RnProjectToSideText  , "(Локализуемый) Проецировать на ближайшую сторону"                                                },
       {MultiLangKey.RnRecommendedText    , "(Локализуемый) Рекомендуемый"                                                                    },
       {MultiLangKey.TdcaptionRevitText   , "(Локализуемый) Revit API"                                                                        },
       {MultiLangKey.TransactGrSelectionText, "(Локализуемый) Выбор элементов"                                                                },
       {MultiLangKey.TxtWrongElevationValueText,"(Локализуемый) Неверное значение"                                                     },
       {MultiLangKey.LbSimplifyInteriorFaces,"(Локализуемый) Упростить срезы" },
       {MultiLangKey.LbJoinSlabWithToposolid,"(Локализуемый) Объединять плиту и топоповерхность"},
       {MultiLangKey.LbAlignStructuralLayer,"(Локализуемый) Выравнивать несущий слой" },
       {MultiLangKey.MsgToposolidCategory,"(Локализуемый) Ошибка создания топоповерхности.\n\nПроверьте категорию поверхности."},
       {MultiLangKey.ToposolidCategoryTopo,"(Локализуемый) Категория топоповерхностей"},
       {MultiLangKey.ToposolidCategorySlab,"(Локализуемый) Категория Плит"},
       {MultiLangKey.TextBoxStructural,"(Локализуемый) Несущий слой"},
       {MultiLangKey.FinishFaceTop,"(Локализуемый) Низ-внутренняя сторона"},
       {MultiLangKey.FinishFaceBottom,"(Локализуемый) Верх-внутренняя сторона"},
       {MultiLangKey.CoreTop,"(Локализуемый) Низ-внешняя сторона"},
       {MultiLangKey.CoreBottom,"(Локализуемый) Верх-внешняя сторона"},
    };

    public LocalizedTextProvider()
    {
    }

    public void Initialize()
    {
        // When no Addins folder is found, the helper returns an empty string. Path.Combine then
        // yields just the file name, which resolves against the process's current directory.
        string curPath = GetCurrentFolderPathWhereIsMsi();
        multiLan = new MultiLan(Path.Combine(curPath, "ShapebyTopographyLocalization.xls"));
    }

    /// <summary>
    /// Builds a new BitmapImage from the UriSource of the shared icon, so the caller gets a
    /// separate instance loaded from the same URI. Any failure returns null instead of throwing,
    /// for example a null icon or a URI that cannot be loaded during EndInit.
    /// </summary>
    public ImageSource GetIcon()
    {
        try
        {
            var bitmapImage = MultiLan.ResourceConfigurator.Icon;
            BitmapImage bitmapImageCopy = new BitmapImage();
            bitmapImageCopy.BeginInit();
            bitmapImageCopy.UriSource = bitmapImage.UriSource;
            bitmapImageCopy.EndInit();
            return bitmapImageCopy;
        }
        catch
        {
            return null;
        }
            

    }

    /// <summary>
    /// Walks up at most ten parent folders looking for one named exactly "Addins" (case-sensitive)
    /// and returns its "SELLARIO Tools" subfolder; reaching the root or exhausting the ten steps
    /// returns an empty string.
    /// </summary>
    private string GetCurrentFolderPathWhereIsMsi()
    {
        string pathToApplication = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        // The assembly folder itself is checked on the first pass. Addins is therefore found only
        // if it is that folder or one of its nine nearest ancestors. For example, a path ending in
        // Addins\a\b matches on the third pass.
        for (var i = 0; i < 10; i++)
        {
            var folderName = Path.GetFileName(pathToApplication);
            // Path.GetFileName of a drive root is empty, so reaching the root ends the climb.
            if (string.IsNullOrWhiteSpace(folderName)) return string.Empty;
            if (folderName.Equals("Addins"))
            {
                return Path.Combine(pathToApplication, "SELLARIO Tools");
            }
            // Directory.GetParent returns null at the root, and the null-conditional turns that
            // into a null path, which the next line catches.
            pathToApplication = Directory.GetParent(pathToApplication)?.FullName;
            if (string.IsNullOrWhiteSpace(pathToApplication)) return string.Empty;
        }

        return string.Empty;
    }
    /// <summary>
    /// A whitespace-only result from the reader counts as missing, just like a null reader before
    /// Initialize. A key absent from both sources returns an empty string.
    /// </summary>
    public string Translate2(MultiLangKey key)
    {
        string result = multiLan?.Translate(key.ToString());
        if (!string.IsNullOrWhiteSpace(result)) return result;
        return GetBackUpTranslation(key);
    }

    private string GetBackUpTranslation(MultiLangKey key)
    {
        if(!trDictionary.ContainsKey(key)) return string.Empty;
        return trDictionary[key];
    }
}
