/*
 * Temporarily shows one subcategory in a 3D view and later restores it. TOPOEdgeSwitchON enables
 * temporary view properties on the view, finds the subcategory by fixed Id strings, and makes it
 * visible if it is hidden, recording it in SCGl and setting IsSwitchOFFTOpoLines.
 * TOPOEdgeSwitchOFF, called afterwards on the same instance, disables that temporary mode. It
 * hides the subcategory again only if ON was the call that showed it.
 */
using System;
using Autodesk.Revit.DB;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace prjUE
{
    public class clSwichVisibleTopoEdge
    {
        Category SCGl;
        Document doc;
        bool IsSwitchOFFTOpoLines;
        View3D view3D;

        public clSwichVisibleTopoEdge(Document doc1, View V3D)
        {
            SCGl = null;
            IsSwitchOFFTOpoLines = false;

            doc = doc1;
            // The cast throws InvalidCastException when the view passed in is not a View3D.
            view3D = (View3D)V3D;
        }



        // In'Sub комманды: TOPOEdgeSwitchON(), TOPOEdgeSwitchOFF()

        public void TOPOEdgeSwitchON()
        {
            var CategoriesGl = view3D.Document.Settings.Categories;

            view3D.EnableTemporaryViewPropertiesMode(view3D.Id);

            var CacheAll = new global::System.Collections.Generic.List<string>();

            // перебирается весь список категорий модели
            foreach (Category SС in CategoriesGl)
            {
                // добавляется в список кэша анализмруемую категорию
                CacheAll.Add(SС.Name);

                // проверяется - возможно это Линии_Пометок
                if (Operators.CompareString(SС.Id.ToString(), "-2001340", false) == 0)
                {
                    // перебираются внутренние категории модели, формируемые в классе Линии_Пометок
                    foreach (Category SС000 in SС.SubCategories)
                    {
                        // производится поиск категории "Линия_съемки"
                        if (Operators.CompareString(SС000.Id.ToString(), "-2001341", false) == 0)
                        {
                            // Exceptions from reading or changing visibility are swallowed,
                            // leaving SCGl and the flag unchanged for this subcategory.
                            try
                            {
                                // Данная категория - видима ?
                                bool isVisible = SС000.get_Visible(view3D);

                                if (isVisible)
                                {
                                    SCGl = SС000;
                                    // An already visible subcategory is recorded, but the flag
                                    // stays false. The break leaves only the subcategory loop, so
                                    // the outer scan of categories goes on.
                                    break;
                                }
                                else
                                {
                                    SС000.set_Visible((View)view3D, true);
                                    SCGl = SС000;
                                    IsSwitchOFFTOpoLines = true;
                                    return;
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
        }

        public bool TOPOEdgeSwitchOFF()
        {
            bool retIsSwitchOFFTOpoLines = false;
            var TM = TemporaryViewMode.TemporaryViewProperties;
            view3D.DisableTemporaryViewMode(TM);

            // Checking the flag leaves untouched a subcategory that was visible before ON ran.
            // Without a prior ON call, SCGl is null and only the temporary mode is turned off.
            if (IsSwitchOFFTOpoLines == true)
            {
                if (!(SCGl == null))
                {
                    try
                    {
                        SCGl.set_Visible((View)view3D, false);
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }


            return retIsSwitchOFFTOpoLines;
        }
    }
}
