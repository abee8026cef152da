/*
 * Hosts a WPF ComboBox that lists Revit family types (FamilyToPlace entries) grouped under a
 * family name and sorted by three keys. The constructors ask BLogic.GetAllPlantingFamilies for the
 * entries, wrap them in a ListCollectionView and make that view the ComboBox source. The add and
 * delete methods edit the list under that view and keep the static FamilyCollectionKeeper.Families
 * list in step. The selection methods read the ComboBox's SelectedItem or look an id up in that
 * shared list. Every method reaches the ComboBox as the first child of the Grid that is the
 * control's Content, and the Loaded handler rescales nine GridLength properties from the control's
 * actual size.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Autodesk.Revit.DB;
using System.Windows.Documents;
using System.Windows.Markup;
using GroupedCmbForRevitFamilies.Converters;
using Grid = System.Windows.Controls.Grid;
using Panel = System.Windows.Controls.Panel;

namespace GroupedCmbForRevitFamilies
{
    /// <summary>
    ///     Interaction logic for GroupedRevitCmb.xaml
    /// </summary>
    public partial class GroupedRevitCmb
    {
        /// <summary>
        /// Registers a pixel GridLength dependency property under a name taken from
        /// ResourceStrings; registering the same name twice for this owner type throws, so the nine
        /// names must differ. The default comes from ConstantSource.mf(9), the same default
        /// DropCol1W uses.
        /// </summary>
        public static readonly DependencyProperty gHeadCol1W =
            DependencyProperty.Register(ResourceStrings.GetString(6144), typeof(GridLength), typeof(GroupedRevitCmb),
                new PropertyMetadata(new GridLength(ConstantSource.mf(9), GridUnitType.Pixel)));

        /// <summary>
        /// CLR wrapper over gHeadCol1W; the Loaded handler overwrites the default with a value
        /// scaled to the control's actual width.
        /// </summary>
        public GridLength GHeadCol1W
        {
            get => (GridLength)GetValue(gHeadCol1W);
            set => SetValue(gHeadCol1W, value);
        }

        /// <summary>
        /// Pixel GridLength whose default, ConstantSource.mf(10), is the one dropCol2W also uses.
        /// </summary>
        public static readonly DependencyProperty gHeadCol2W =
            DependencyProperty.Register(ResourceStrings.GetString(6187), typeof(GridLength), typeof(GroupedRevitCmb),
                new PropertyMetadata(new GridLength(ConstantSource.mf(10), GridUnitType.Pixel)));

        /// <summary>
        /// CLR wrapper over gHeadCol2W; reset on Loaded from the actual width.
        /// </summary>
        public GridLength GHeadCol2W
        {
            get => (GridLength)GetValue(gHeadCol2W);
            set => SetValue(gHeadCol2W, value);
        }

        /// <summary>
        /// Pixel GridLength defaulting to ConstantSource.mf(11); it is the only GHead value scaled
        /// by height rather than width on Loaded.
        /// </summary>
        public static readonly DependencyProperty gHeadRowH =
            DependencyProperty.Register(ResourceStrings.GetString(6199), typeof(GridLength), typeof(GroupedRevitCmb),
                new PropertyMetadata(new GridLength(ConstantSource.mf(11), GridUnitType.Pixel)));

        /// <summary>
        /// CLR wrapper over gHeadRowH; reset on Loaded from the actual height.
        /// </summary>
        public GridLength GHeadRowH
        {
            get => (GridLength)GetValue(gHeadRowH);
            set => SetValue(gHeadRowH, value);
        }

        /// <summary>
        /// Pixel GridLength defaulting to ConstantSource.mf(12).
        /// </summary>
        public static readonly DependencyProperty selCol1W =
            DependencyProperty.Register(ResourceStrings.GetString(6604), typeof(GridLength), typeof(GroupedRevitCmb),
                new PropertyMetadata(new GridLength(ConstantSource.mf(12), GridUnitType.Pixel)));

        /// <summary>
        /// CLR wrapper over selCol1W; reset on Loaded from the actual width.
        /// </summary>
        public GridLength SelCol1W
        {
            get => (GridLength)GetValue(selCol1W);
            set => SetValue(selCol1W, value);
        }

        /// <summary>
        /// Pixel GridLength defaulting to ConstantSource.mf(13).
        /// </summary>
        public static readonly DependencyProperty selCol2W =
            DependencyProperty.Register(ResourceStrings.GetString(6622), typeof(GridLength), typeof(GroupedRevitCmb),
                new PropertyMetadata(new GridLength(ConstantSource.mf(13), GridUnitType.Pixel)));

        /// <summary>
        /// CLR wrapper over selCol2W; reset on Loaded from the actual width.
        /// </summary>
        public GridLength SelCol2W
        {
            get => (GridLength)GetValue(selCol2W);
            set => SetValue(selCol2W, value);
        }

        /// <summary>
        /// Pixel GridLength defaulting to ConstantSource.mf(14).
        /// </summary>
        public static readonly DependencyProperty selRowH =
            DependencyProperty.Register(ResourceStrings.GetString(6205), typeof(GridLength), typeof(GroupedRevitCmb),
                new PropertyMetadata(new GridLength(ConstantSource.mf(14), GridUnitType.Pixel)));

        /// <summary>
        /// CLR wrapper over selRowH; reset on Loaded from the actual height.
        /// </summary>
        public GridLength SelRowH
        {
            get => (GridLength)GetValue(selRowH);
            set => SetValue(selRowH, value);
        }

        /// <summary>
        /// Pixel GridLength sharing its default, ConstantSource.mf(9), with gHeadCol1W.
        /// </summary>
        public static readonly DependencyProperty dropCol1W =
            DependencyProperty.Register(ResourceStrings.GetString(6181), typeof(GridLength), typeof(GroupedRevitCmb),
                new PropertyMetadata(new GridLength(ConstantSource.mf(9), GridUnitType.Pixel)));

        /// <summary>
        /// CLR wrapper over dropCol1W; reset on Loaded from the actual width.
        /// </summary>
        public GridLength DropCol1W
        {
            get => (GridLength)GetValue(dropCol1W);
            set => SetValue(dropCol1W, value);
        }

        /// <summary>
        /// Pixel GridLength sharing its default, ConstantSource.mf(10), with gHeadCol2W.
        /// </summary>
        public static readonly DependencyProperty dropCol2W =
            DependencyProperty.Register(ResourceStrings.GetString(6645), typeof(GridLength), typeof(GroupedRevitCmb),
                new PropertyMetadata(new GridLength(ConstantSource.mf(10), GridUnitType.Pixel)));

        /// <summary>
        /// CLR wrapper over dropCol2W; reset on Loaded from the actual width.
        /// </summary>
        public GridLength DropCol2W
        {
            get => (GridLength)GetValue(dropCol2W);
            set => SetValue(dropCol2W, value);
        }

        /// <summary>
        /// Pixel GridLength defaulting to ConstantSource.mf(15).
        /// </summary>
        public static readonly DependencyProperty dropRowH =
            DependencyProperty.Register(ResourceStrings.GetString(6599), typeof(GridLength), typeof(GroupedRevitCmb),
                new PropertyMetadata(new GridLength(ConstantSource.mf(15), GridUnitType.Pixel)));

        /// <summary>
        /// CLR wrapper over dropRowH; reset on Loaded from the actual height.
        /// </summary>
        public GridLength DropRowH
        {
            get => (GridLength)GetValue(dropRowH);
            set => SetValue(dropRowH, value);
        }

        /// <summary>
        /// Builds the control from integer type ids, fills the ComboBox if any entries are found,
        /// and always adds itself to parentPanel, even when the list is null, empty or yields
        /// nothing.
        /// </summary>
        public GroupedRevitCmb(Panel parentPanel, Document doc, List<int> familySymbols)
        {
            try
            {
                InitializeComponent();
            }
            catch
            {
                // If the generated InitializeComponent throws, the view is loaded from the
                // relative XAML path instead, so the Grid-with-ComboBox layout the later lookups
                // need still exists.
                this.LoadViewFromUri("view/GroupedRevitCmb.xaml");
            }

            if (familySymbols != null && familySymbols.Any())
            {
                // The lookup assumes Content is a Grid whose first child is the ComboBox; any
                // other layout leaves cmb null and the later ItemsSource assignment throws.
                var cmb = (Content as Grid).Children[0] as ComboBox;

                var familiesListAll = BLogic.GetAllPlantingFamilies(doc, familySymbols);
                // With no matching families, ItemsSource stays unset and the shared static list
                // keeps whatever an earlier control put there.
                if (familiesListAll.Any())
                {
                    // The shared list is replaced rather than appended to, so after this it holds
                    // only this control's entries; it is a second List holding the same objects as
                    // the view's source.
                    FamilyCollectionKeeper.Families = new List<FamilyToPlace>();

                    // The view wraps familiesListAll itself, so later AddNewItem and RemoveAt
                    // calls change this list directly.
                    var collection = new ListCollectionView(familiesListAll);
                    //Группировка по имени семейства
                    collection.GroupDescriptions.Add(new PropertyGroupDescription(ResourceStrings.GetString(6752)));
                    // Copies the same object references, which lets DeleteFamilySymbol remove an
                    // entry from the shared list by reference.
                    FamilyCollectionKeeper.Families.AddRange(familiesListAll);

                    // Sort keys apply in order: family name first, then the two resource-named
                    // properties break ties inside a group.
                    collection.SortDescriptions.Add(new SortDescription("Family.Name",
                        ListSortDirection.Ascending));
                    collection.SortDescriptions.Add(new SortDescription(ResourceStrings.GetString(6671),
                        ListSortDirection.Ascending));
                    collection.SortDescriptions.Add(new SortDescription(ResourceStrings.GetString(6678),
                        ListSortDirection.Ascending));

                    cmb.ItemsSource = collection;
                }
            }

            parentPanel.Children.Add(this);
        }

        /// <summary>
        /// Same construction as the integer-id overload, but the ids arrive as ElementId and a
        /// different set of resource strings names the grouping and the last two sort keys.
        /// </summary>
        public GroupedRevitCmb(Panel parentPanel, Document doc, List<ElementId> familySymbols)
        {
            try
            {
                InitializeComponent();
            }
            catch
            {
                this.LoadViewFromUri("view/GroupedRevitCmb.xaml");
            }

            if (familySymbols != null && familySymbols.Any())
            {
                var cmb = (Content as Grid).Children[0] as ComboBox;

                // Zero matches leave the ComboBox without a source; AddNewFamilySymbol and
                // AddCustomElementToComboBox later build one when they find ItemsSource null.
                var familiesListAll = BLogic.GetAllPlantingFamilies(doc, familySymbols);
                if (familiesListAll.Any())
                {
                    FamilyCollectionKeeper.Families = new List<FamilyToPlace>();

                    var collection = new ListCollectionView(familiesListAll);
                    //Группировка по имени семейства
                    collection.GroupDescriptions.Add(new PropertyGroupDescription(ResourceStrings.GetString(7142)));
                    FamilyCollectionKeeper.Families.AddRange(familiesListAll);

                    collection.SortDescriptions.Add(new SortDescription("Family.Name",
                        ListSortDirection.Ascending));
                    collection.SortDescriptions.Add(new SortDescription(ResourceStrings.GetString(7045),
                        ListSortDirection.Ascending));
                    collection.SortDescriptions.Add(new SortDescription(ResourceStrings.GetString(7057),
                        ListSortDirection.Ascending));

                    cmb.ItemsSource = collection;
                }
            }

            // The control joins the panel whether or not the ComboBox was filled.
            parentPanel.Children.Add(this);
        }

        /// <summary>
        ///     Создание группируемой коллекции выбранных семейств
        /// </summary>
        /// <param name="familySymbols">Выбранные семейства</param>
        public ListCollectionView GetCollectionOfGrouppedFamilies(Document doc, List<int> familySymbols)
        {
            // Returns a grouped and sorted view without attaching it to the ComboBox; the result
            // is null when the id list is null or empty or when no families are found.
            ListCollectionView collection = null;
            if (familySymbols != null && familySymbols.Any())
            {
                var cmb = (Content as Grid).Children[0] as ComboBox;

                List<FamilyToPlace> familiesListAll;
                familiesListAll = BLogic.GetAllPlantingFamilies(doc, familySymbols);

                if (familiesListAll.Any())
                {
                    // Building the view still replaces the shared static list, so calling this
                    // changes what SetSelectedItem searches even though the ComboBox is left as it
                    // was.
                    FamilyCollectionKeeper.Families = new List<FamilyToPlace>();
                    FamilyCollectionKeeper.Families.AddRange(familiesListAll);

                    // Group and sort keys here are literal property paths: entries group by
                    // Family.Name, then sort by Family.Name, SymbName and SymbId, so two types of
                    // one family with equal names are ordered by id.
                    collection = new ListCollectionView(familiesListAll);
                    //Группировка по имени семейства
                    collection.GroupDescriptions.Add(new PropertyGroupDescription("Family.Name"));
                    //Сортировка по имени семейства
                    collection.SortDescriptions.Add(new SortDescription("Family.Name",
                        ListSortDirection.Ascending));
                    //Сортировка по названию типоразмера
                    collection.SortDescriptions.Add(new SortDescription("SymbName",
                        ListSortDirection.Ascending));
                    //Сортировка по Id типоразмера
                    collection.SortDescriptions.Add(new SortDescription("SymbId",
                        ListSortDirection.Ascending));
                }
            }

            return collection;
        }

        /// <summary>
        ///     Создание группируемой коллекции выбранных семейств
        /// </summary>
        /// <param name="familySymbols">Выбранные семейства</param>
        public ListCollectionView GetCollectionOfGrouppedFamilies(Document doc, List<ElementId> familySymbols)
        {
            // ElementId version of the builder: same null result on null, empty or unmatched
            // input, and the same replacement of the shared list when entries exist.
            ListCollectionView collection = null;
            if (familySymbols != null && familySymbols.Any())
            {
                var cmb = (Content as Grid).Children[0] as ComboBox;

                List<FamilyToPlace> familiesListAll;
                familiesListAll = BLogic.GetAllPlantingFamilies(doc, familySymbols);

                if (familiesListAll.Any())
                {
                    FamilyCollectionKeeper.Families = new List<FamilyToPlace>();
                    FamilyCollectionKeeper.Families.AddRange(familiesListAll);

                    collection = new ListCollectionView(familiesListAll);
                    //Группировка по имени семейства
                    collection.GroupDescriptions.Add(new PropertyGroupDescription("Family.Name"));
                    //Сортировка по имени семейства
                    collection.SortDescriptions.Add(new SortDescription("Family.Name",
                        ListSortDirection.Ascending));
                    //Сортировка по названию типоразмера
                    collection.SortDescriptions.Add(new SortDescription("SymbName",
                        ListSortDirection.Ascending));
                    //Сортировка по Id типоразмера
                    collection.SortDescriptions.Add(new SortDescription("SymbId",
                        ListSortDirection.Ascending));
                }
            }

            return collection;
        }

        //Add new FamilySymbol
        public void AddNewFamilySymbol(Document doc, int symbId)
        {
            // Fetches at most one entry for the id; when BLogic returns nothing, FirstOrDefault
            // gives null and the method changes nothing.
            var cmb = (Content as Grid).Children[0] as ComboBox;
            var item = BLogic.GetAllPlantingFamilies(doc, new List<int> { symbId }).FirstOrDefault();

            if (item != null)
            {
                // The shared list may never have been set if no constructor found entries, so it
                // is created on demand before the add.
                if (FamilyCollectionKeeper.Families == null)
                    FamilyCollectionKeeper.Families = new List<FamilyToPlace>();

                //Add to static list as second data keeper
                FamilyCollectionKeeper.Families.Add(item);

                //Получение источника данных комбобокса
                var collection = cmb.ItemsSource as ListCollectionView;
                // No view yet, for example when the constructor found nothing: a one-item list
                // gets a new view with the same grouping and sorting, and that list becomes the
                // one later adds and deletes edit.
                if (collection == null)
                {
                    //создаем новый источник данных
                    collection = new ListCollectionView(new List<FamilyToPlace> { item });
                    //Группировка по имени семейства
                    collection.GroupDescriptions.Add(new PropertyGroupDescription("Family.Name"));
                    //Сортировка по имени семейства
                    collection.SortDescriptions.Add(new SortDescription("Family.Name",
                        ListSortDirection.Ascending));
                    //Сортировка по названию типоразмера
                    collection.SortDescriptions.Add(new SortDescription("SymbName",
                        ListSortDirection.Ascending));
                    //Сортировка по Id типоразмера
                    collection.SortDescriptions.Add(new SortDescription("SymbId", ListSortDirection.Ascending));
                    cmb.ItemsSource = collection;
                }
                else
                {
                    // AddNewItem appends the entry to the view's source list and starts an add
                    // transaction; CommitNew ends it, and the view then places the entry in its
                    // sorted position within its group.
                    collection.AddNewItem(item);

                    //Обновление загруженной коллекции элементов (кешированных)
                    collection.CommitNew();
                }
            }
        }

        /// <summary>
        /// Adds an entry that is not read from a Revit document: the caller supplies the id, the
        /// group title (header) and the displayed name (element), so it lands in its own group
        /// unless header matches an existing family name.
        /// </summary>
        public void AddCustomElementToComboBox(int symbId, string header, string element, Bitmap image)
        {
            // ComboBox found the same way as elsewhere; the new entry is then routed through the
            // same shared-list and view logic as AddNewFamilySymbol.
            var cmb = (Content as Grid).Children[0] as ComboBox;
            //Создание сущности элемента для заполнения комбобокса
            var item = new FamilyToPlace
            {
                //Имя семейства и типоразмера необходимо обязательно заполнять
                SymbId = new ElementId(symbId),
                SymbName = element,
                Family = new FamilyHeader
                {
                    Name = header,
                    Id = symbId.ToString()
                }
            };
            //Пробуем загрузить картинку
            try
            {
                // A failed image conversion is swallowed, so the entry is still added, with
                // Picture left at its default.
                item.Picture =
                    GroupedCmbForRevitFamilies.Converters.Converters.ImageConverterFromResource(image);
            }
            //Обрабатывать ошибку не нужно
            catch
            {
            }

            // Shared-list bookkeeping and the choice between building a new view and committing
            // into the existing one follow the same rules as AddNewFamilySymbol.
            if (item != null)
            {
                if (FamilyCollectionKeeper.Families == null)
                    FamilyCollectionKeeper.Families = new List<FamilyToPlace>();

                //Add to static list as second data keeper
                FamilyCollectionKeeper.Families.Add(item);

                //Получение источника данных комбобокса
                var collection = cmb.ItemsSource as ListCollectionView;
                // With no existing view, a single-item list becomes the source; later adds through
                // AddNewItem go into that list.
                if (collection == null)
                {
                    //создаем новый источник данных
                    collection = new ListCollectionView(new List<FamilyToPlace> { item });
                    //Группировка по имени семейства
                    collection.GroupDescriptions.Add(new PropertyGroupDescription("Family.Name"));
                    //Сортировка по имени семейства
                    collection.SortDescriptions.Add(new SortDescription("Family.Name",
                        ListSortDirection.Ascending));
                    //Сортировка по названию типоразмера
                    collection.SortDescriptions.Add(new SortDescription("SymbName",
                        ListSortDirection.Ascending));
                    //Сортировка по Id типоразмера
                    collection.SortDescriptions.Add(new SortDescription("SymbId", ListSortDirection.Ascending));
                    cmb.ItemsSource = collection;
                }
                else
                {
                    // The add transaction is committed at once so the view regroups and resorts
                    // with the new entry included.
                    collection.AddNewItem(item);

                    //Обновление загруженной коллекции элементов (кешированных)
                    collection.CommitNew();
                }
            }
        }

        /// <summary>
        /// ElementId version of the custom add; the id object is stored as given, and its string
        /// form becomes Family.Id.
        /// </summary>
        public void AddCustomElementToComboBox(ElementId symbId, string header, string element, Bitmap image)
        {
            var cmb = (Content as Grid).Children[0] as ComboBox;
            //Создание сущности элемента для заполнения комбобокса
            var item = new FamilyToPlace
            {
                //Имя семейства и типоразмера необходимо обязательно заполнять
                SymbId = symbId,
                SymbName = element,
                Family = new FamilyHeader
                {
                    Name = header,
                    Id = symbId.ToString()
                }
            };
            //Пробуем загрузить картинку
            try
            {
                // Same tolerant image load: an exception leaves Picture unset but does not stop
                // the add.
                item.Picture =
                    GroupedCmbForRevitFamilies.Converters.Converters.ImageConverterFromResource(image);
            }
            //Обрабатывать ошибку не нужно
            catch
            {
            }

            if (item != null)
            {
                if (FamilyCollectionKeeper.Families == null)
                    FamilyCollectionKeeper.Families = new List<FamilyToPlace>();

                //Add to static list as second data keeper
                FamilyCollectionKeeper.Families.Add(item);

                //Получение источника данных комбобокса
                var collection = cmb.ItemsSource as ListCollectionView;
                // Builds a fresh grouped view when the ComboBox has none, otherwise commits the
                // entry into the existing view.
                if (collection == null)
                {
                    //создаем новый источник данных
                    collection = new ListCollectionView(new List<FamilyToPlace> { item });
                    //Группировка по имени семейства
                    collection.GroupDescriptions.Add(new PropertyGroupDescription("Family.Name"));
                    //Сортировка по имени семейства
                    collection.SortDescriptions.Add(new SortDescription("Family.Name",
                        ListSortDirection.Ascending));
                    //Сортировка по названию типоразмера
                    collection.SortDescriptions.Add(new SortDescription("SymbName",
                        ListSortDirection.Ascending));
                    //Сортировка по Id типоразмера
                    collection.SortDescriptions.Add(new SortDescription("SymbId", ListSortDirection.Ascending));
                    cmb.ItemsSource = collection;
                }
                else
                {
                    collection.AddNewItem(item);

                    //Обновление загруженной коллекции элементов (кешированных)
                    collection.CommitNew();
                }
            }
        }

        //Delete FamilySymbol
        public void DeleteFamilySymbol(int symbId)
        {
            // Removes the first entry whose SymbId equals the given integer id, then rebuilds the
            // view; an id that is not present still triggers the rebuild.
            var cmb = (Content as Grid).Children[0] as ComboBox;
            // This control's own entries: the list under its view, which the constructors and the
            // add methods fill. The shared static list holds the entries of the last control built.
            var families = (cmb.ItemsSource as ListCollectionView)?.SourceCollection as List<FamilyToPlace>;

            //Обработка внутреннего списка
            if (families != null && families.Any())
            {
                // Linear scan; the break means only the first of any duplicate ids is removed.
                var existedElementIndex = -1;
                for (var i = 0; i < families.Count; i++)
                    if (families[i].SymbId == new ElementId(symbId))
                    {
                        existedElementIndex = i;
                        break;
                    }

                //Удаляем элемент из списка
                if (existedElementIndex >= 0)
                {
                    // Removes the same object reference from the shared list, if that list exists,
                    // before it leaves the control's own list.
                    FamilyCollectionKeeper.Families?.Remove(families[existedElementIndex]);
                    families.RemoveAt(existedElementIndex);
                }
            }

            // The view is rebuilt from the control's own list, not edited in place.
            if (families != null && families.Any())
            {
                //Обновление комбобокса
                var collection = new ListCollectionView(families);
                //Группировка по имени семейства
                collection.GroupDescriptions.Add(new PropertyGroupDescription("Family.Name"));
                //Сортировка по имени семейства
                collection.SortDescriptions.Add(new SortDescription("Family.Name",
                    ListSortDirection.Ascending));
                //Сортировка по названию типоразмера
                collection.SortDescriptions.Add(new SortDescription("SymbName",
                    ListSortDirection.Ascending));
                //Сортировка по Id типоразмера
                collection.SortDescriptions.Add(new SortDescription("SymbId", ListSortDirection.Ascending));
                // The fresh view carries the same grouping and sort keys as the one it replaces.
                cmb.ItemsSource = collection;
            }
            else
                cmb.ItemsSource = null;
        }

        //Delete FamilySymbol
        public void DeleteFamilySymbol(ElementId symbId)
        {
            // ElementId version of the delete: same first-match removal from both lists and the
            // same rebuild.
            var cmb = (Content as Grid).Children[0] as ComboBox;
            var families = (cmb.ItemsSource as ListCollectionView)?.SourceCollection as List<FamilyToPlace>;

            //Обработка внутреннего списка
            if (families != null && families.Any())
            {
                // Index of the first matching entry, left at -1 when nothing matches so no removal
                // happens.
                var existedElementIndex = -1;
                for (var i = 0; i < families.Count; i++)
                    if (families[i].SymbId == symbId)
                    {
                        existedElementIndex = i;
                        break;
                    }

                //Удаляем элемент из списка
                if (existedElementIndex >= 0)
                {
                    // Keeps the shared list in step by removing the identical object.
                    FamilyCollectionKeeper.Families?.Remove(families[existedElementIndex]);
                    families.RemoveAt(existedElementIndex);
                }
            }

            // When the last entry is gone, ItemsSource becomes null, so the next add builds a new
            // view.
            if (families != null && families.Any())
            {
                //Обновление комбобокса
                var collection = new ListCollectionView(families);
                //Группировка по имени семейства
                collection.GroupDescriptions.Add(new PropertyGroupDescription("Family.Name"));
                //Сортировка по имени семейства
                collection.SortDescriptions.Add(new SortDescription("Family.Name",
                    ListSortDirection.Ascending));
                //Сортировка по названию типоразмера
                collection.SortDescriptions.Add(new SortDescription("SymbName",
                    ListSortDirection.Ascending));
                //Сортировка по Id типоразмера
                collection.SortDescriptions.Add(new SortDescription("SymbId", ListSortDirection.Ascending));
                // The rebuilt view, not an edited one, becomes the ComboBox source.
                cmb.ItemsSource = collection;
            }
            else
                cmb.ItemsSource = null;
        }

        //Get selected FamilySymbol Id
        public int GetSelectedItem()
        {
            // Returns the selected entry's integer id; with no selection, or a selected object
            // that is not a FamilyToPlace, it falls back to InvalidElementId's integer value.
            var cmb = (Content as Grid).Children[0] as ComboBox;
            var item = cmb.SelectedItem as FamilyToPlace;
            return item?.SymbId.IntegerValue ?? ElementId.InvalidElementId.IntegerValue;
        }

        /// <summary>
        /// Same as GetSelectedItem but returns the ElementId itself, with InvalidElementId as the
        /// fallback.
        /// </summary>
        public ElementId GetSelectedItemId()
        {
            var cmb = (Content as Grid).Children[0] as ComboBox;
            var item = cmb.SelectedItem as FamilyToPlace;
            return item?.SymbId ?? ElementId.InvalidElementId;
        }

        //Get source of Data of Cmb
        public object GetItemSource()
        {
            // Returns whatever is bound: null if nothing was ever added, otherwise the current
            // ListCollectionView, which a delete may have replaced.
            var cmb = (Content as Grid).Children[0] as ComboBox;
            return cmb.ItemsSource;
        }

        //Select item of combobox
        public void SetSelectedItem(int? id)
        {
            //Выбираем (устанавливаем) сущность с Id в комбобоксе
            //Получаем комбобокс
            var cmb = (Content as Grid).Children[0] as ComboBox;

            //selecting min index
            if (id == null)
            {
                // A null id selects the first item in display order, which after sorting is the
                // first type of the alphabetically first family.
                cmb.SelectedIndex = 0;
                return;
            }

            // The lookup runs on the shared static list, not on the ComboBox items; that list must
            // already be set, since Where on a null list throws. When no entry matches,
            // FirstOrDefault yields null and the selection is cleared.
            if (FamilyCollectionKeeper.Families.Where(x => x.SymbId == new ElementId(id.Value)) != null)
                cmb.SelectedItem =
                    FamilyCollectionKeeper.Families.Where(x => x.SymbId == new ElementId(id.Value))
                        .FirstOrDefault();
        }

        /// <summary>
        /// ElementId version: null selects index 0, otherwise the first shared-list entry whose
        /// SymbId equals id becomes the selected item.
        /// </summary>
        public void SetSelectedItem(ElementId id)
        {
            //Выбираем (устанавливаем) сущность с Id в комбобоксе
            //Получаем комбобокс
            var cmb = (Content as Grid).Children[0] as ComboBox;

            //selecting min index
            if (id == null)
            {
                cmb.SelectedIndex = 0;
                return;
            }

            // Matching uses ElementId equality against each entry's SymbId in the shared list, so
            // the entry must have come from a constructor or one of the add methods.
            if (FamilyCollectionKeeper.Families.Where(x => x.SymbId == id) != null)
                cmb.SelectedItem = FamilyCollectionKeeper.Families.Where(x => x.SymbId == id).FirstOrDefault();
        }

        //Get Combobox
        public ComboBox GetCmbFromControl()
        {
            // Exposes the inner ComboBox, found by the same Grid-first-child lookup, so callers
            // can work with it directly.
            var cmb = (Content as Grid).Children[0] as ComboBox;
            return cmb;
        }

        #region Events

        /// <summary>
        /// Recomputes all nine GridLength properties once the control has a size: each width factor
        /// multiplies ActualWidth and each height factor multiplies ActualHeight, so a factor f
        /// with an actual width of 200 gives a column of f × 200 pixels.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // ActualWidth and ActualHeight are read once here, so all nine lengths come from the
            // same measured size.
            var updatedWidth = ActualWidth;
            var updatedHeight = ActualHeight;

            // ConstantSource.mf(0) through mf(8) supply one factor per property, in the order
            // GHead, Sel, Drop, each as two column widths and then a row height.
            GHeadCol1W = new GridLength(ConstantSource.mf(0) * updatedWidth, GridUnitType.Pixel);
            GHeadCol2W = new GridLength(ConstantSource.mf(1) * updatedWidth, GridUnitType.Pixel);
            GHeadRowH = new GridLength(ConstantSource.mf(2) * updatedHeight, GridUnitType.Pixel);

            SelCol1W = new GridLength(ConstantSource.mf(3) * updatedWidth, GridUnitType.Pixel);
            SelCol2W = new GridLength(ConstantSource.mf(4) * updatedWidth, GridUnitType.Pixel);
            SelRowH = new GridLength(ConstantSource.mf(5) * updatedHeight, GridUnitType.Pixel);

            DropCol1W = new GridLength(ConstantSource.mf(6) * updatedWidth, GridUnitType.Pixel);
            DropCol2W = new GridLength(ConstantSource.mf(7) * updatedWidth, GridUnitType.Pixel);
            DropRowH = new GridLength(ConstantSource.mf(8) * updatedHeight, GridUnitType.Pixel);

            // Forces a layout pass so the new lengths take effect right after they are set.
            UpdateLayout();
        }
        #endregion
    }
}
