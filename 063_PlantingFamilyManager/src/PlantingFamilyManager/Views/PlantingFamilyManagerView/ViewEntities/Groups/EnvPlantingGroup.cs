/*
 * Keeps the editable state of one environment planting group for a WPF view: its name, grid size,
 * placing method, linked floor and a list of type rows with ratios, spacings and densities. It
 * raises PropertyChanged for bindings and a separate PreviewStateChanged event when the 3D preview
 * may need redrawing. Setters and type-row change handlers mark the group as modified, push
 * spacing to the rows and recompute per-type amounts from densities. Nested suspension scopes hold
 * back preview events during these chains so that at most one preview event fires when the
 * outermost scope closes. The list always keeps one placeholder row at its end for adding new
 * types.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Autodesk.Revit.DB;
using PlantingFamilyManager.Common;
using PlantingFamilyManager.Main;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewModels;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups
{
    public class EnvPlantingGroup : INotifyPropertyChanged
    {
        /// <summary>
        /// 预览状态改变事件，当会影响3D预览的属性发生变化时触发
        /// </summary>
        public event Action PreviewStateChanged;
        
        /// <summary>
        /// Nesting depth of open PreviewSuspension scopes; preview events fire directly only while
        /// it is zero.
        /// </summary>
        private int _suspendPreviewCount = 0;
        /// <summary>
        /// Only a newly created group gets its GridSize derived from type spacings when the placing
        /// method changes.
        /// </summary>
        private bool _isNewlyCreated = false;
       
        /// <summary>
        /// The view model is kept for the edit-mode query and for the duplicate-floor check against
        /// the other groups.
        /// </summary>
        public EnvPlantingGroup(Document doc, PlantingGroupsViewModel plantingGroupsViewModel)
        {
            _plantingGroupsViewModel = plantingGroupsViewModel;
            Doc = doc;
            Types = new ObservableCollection<EnvTypeRatio>();
            Types.CollectionChanged += OnTypesCollectionChanged;
        }

        /// <summary>
        /// Returns false when the group was built without a view model.
        /// </summary>
        internal bool IsInEditMode()
        {
            return _plantingGroupsViewModel?.IsEditMode ?? false;
        }

        /// <summary>
        /// Filters out placeholder rows each time it is enumerated, so it follows later changes to
        /// Types.
        /// </summary>
        public IEnumerable<EnvTypeRatio> DisplayableTypes =>
            Types.Where(t => !t.IsPlaceholder);

        private bool _isModified;

        public bool IsModified
        {
            get { return _isModified; }
            // The setter is private: MarkAsModified sets the flag, AcceptChanges clears it, and it
            // notifies only on an actual change.
            private set
            {
                if (_isModified == value) return;
                _isModified = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// While true, MarkAsModified does nothing; ToggleModificationLock flips it, and Clone uses
        /// two calls to bracket its copying.
        /// </summary>
        private bool _editModeEnabled;

        internal void ToggleModificationLock()
        {
            _editModeEnabled = !_editModeEnabled;
        }

        private readonly PlantingGroupsViewModel _plantingGroupsViewModel;
        
        /// <summary>
        /// 临时暂停预览事件的触发，用于复合操作
        /// </summary>
        public IDisposable SuspendPreviewEvents(bool triggerOnResume = true)
        {
            // Dispose the returned object to end the scope, typically through using; with
            // triggerOnResume false the closing scope raises no preview event.
            return new PreviewSuspension(this, triggerOnResume);
        }

        /// <summary>
        /// 预览暂停范围，用于确保资源的正确释放
        /// </summary>
        private sealed class PreviewSuspension : IDisposable
        {
            /// <summary>
            /// Opening a scope increments the owner's counter and disposing decrements it; only the
            /// scope that brings the counter back to zero may raise PreviewStateChanged. For
            /// example, an outer scope opened with true and an inner one opened by a setter give
            /// one event when the outer closes, while an outer scope opened with false raises none.
            /// </summary>
            private readonly EnvPlantingGroup _group;
            private readonly bool _triggerOnResume;
            
            public PreviewSuspension(EnvPlantingGroup group, bool triggerOnResume = true)
            {
                _group = group;
                _triggerOnResume = triggerOnResume;
                _group._suspendPreviewCount++;
            }
            
            public void Dispose()
            {
                _group._suspendPreviewCount--;
                if (_triggerOnResume && _group._suspendPreviewCount == 0)
                {
                    _group.PreviewStateChanged?.Invoke();
                }
            }
        }
       

        private Document _doc;

        public Document Doc
        {
            get => _doc;
            // Setting Doc does not mark the group as modified.
            set
            {
                _doc = value;
                OnPropertyChanged();
            }
        }

        private bool _isSpacingEditable;

        public bool IsSpacingEditable
        {
            get => _isSpacingEditable;
            // The PlacingMethod setter also writes this through the field; this setter does not
            // mark the group as modified.
            set
            {
                _isSpacingEditable = value;
                OnPropertyChanged();
            }
        }

        private string _name;

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged();
                MarkAsModified();
            }
        }

        private ObservableCollection<EnvTypeRatio> _types;

        public ObservableCollection<EnvTypeRatio> Types
        {
            get => _types;
            // Moves the collection-changed handler from the old collection to the new one, so
            // edits to a replaced list no longer mark the group. Per-row PropertyChanged handlers
            // are not attached here; Initialize does that.
            set
            {
                if (_types != null)
                {
                    _types.CollectionChanged -= OnTypesCollectionChanged;
                }
                _types = value;
                if (_types != null)
                {
                    _types.CollectionChanged += OnTypesCollectionChanged;
                }
                OnPropertyChanged();
            }
        }

        private double _gridSize;

        public double GridSize
        {
            get => _gridSize;
            set
            {
                // Values within 0.000001 of the current one, or that the document-based comparison
                // treats as equal, are ignored, so re-entering the same size changes nothing.
                if (Math.Abs(_gridSize - value) < 0.000001) return;
                if (CommonDocQuery.IsApproximatelyEqual(value, _gridSize, _doc)) return;
                _gridSize = value;
                MarkAsModified();
                OnPropertyChanged();
                // Pushes the new size into every real row's spacing when the method is not Dense.
                UpdateAllSpacingsOnlyForGridSize();
            }
        }

        private bool _createTypeSchedule;

        public bool CreateTypeSchedule
        {
            get { return _createTypeSchedule; }
            set
            {
                _createTypeSchedule = value;
                OnPropertyChanged();
                MarkAsModified();
            }
        }

        private string _scheduleId;

        public string ScheduleId
        {
            get => _scheduleId;
            // Changing the schedule id does not mark the group as modified.
            set
            {
                _scheduleId = value;
                OnPropertyChanged();
            }
        }

        private DisplayItem<GroupNameLogicType> _alignWithOption;

        public DisplayItem<GroupNameLogicType> AlignWithOption
        {
            get => _alignWithOption;
            set
            {
                _alignWithOption = value;
                OnPropertyChanged();
                MarkAsModified();
            }
        }

        private DisplayItem<PlacingMethod> _placingMethod;

        public DisplayItem<PlacingMethod> PlacingMethod
        {
            get => _placingMethod;
            set
            {
                // A null value or the same reference is ignored.
                if (value == null || _placingMethod == value) return;
                
                // 使用作用域确保所有属性修改最后才触发预览更新
                using (SuspendPreviewEvents(triggerOnResume: true))
                {
                    // 先更新PlacingMethod
                    _placingMethod = value;
                    OnPropertyChanged();
                    MarkAsModified();
                    
                    // 其他相关操作
                    OnPlacingMethodChanged();
                    // Runs after OnPlacingMethodChanged, so for a newly created group the spacings
                    // use the GridSize just derived there.
                    UpdateAllSpacingsBasedOnMethod();
                    
                    // 设置允许编辑
                    _isSpacingEditable = _placingMethod.RealName == Groups.PlacingMethod.Dense;
                    // Spacing can be edited only under Dense; in the other methods every spacing
                    // follows GridSize.
                    OnPropertyChanged(nameof(IsSpacingEditable));
                }
            }
        }

        /// <summary>
        /// For a newly created group with a non-Dense method, it sets GridSize to the largest
        /// spacing among non-placeholder rows, for example 0.5 and 1.2 give 1.2. Going through the
        /// GridSize setter also updates every row's spacing.
        /// </summary>
        private void OnPlacingMethodChanged()
        {
            if (this.PlacingMethod == null) return;
            
            // 只有新添加的组才计算AvailableGridSize
            if (!IsNewlyCreated) return;
            
            // 临时暂停预览更新，确保所有属性修改完成后再触发预览更新
            using (SuspendPreviewEvents(triggerOnResume: true))
            {
                // 对于Simple和Grid两种方式，计算合理的AvailableGridSize
                if (this.PlacingMethod.RealName != Groups.PlacingMethod.Dense)
                {
                    // 计算每个名录的spacing的最大值
                    var nonPlaceholderTypes = this.Types.Where(t => !t.IsPlaceholder);
                    // With no real rows, Max would throw on an empty sequence, so GridSize stays
                    // as it is.
                    if (nonPlaceholderTypes.Any())
                    {
                        // 使用现有的最大spacing作为起始值，确保不会小于当前类型的spacing
                        this.GridSize = this.Types.Where(t => !t.IsPlaceholder).Max(t => t.Spacing);
                    }
                }
                // 全密植情况下不需要修改GridSize，因为此时GridSize不会被使用
            }
        }

        private EnvGroupFloor _envFloorRepresentation;
        
        public EnvGroupFloor FloorRepresentation
        {
            get => _envFloorRepresentation;
            set
            {
                // A null value skips the check and is stored.
                if (value != null)
                {
                    // 检查绿地名称是否重复，排除"无"选项
                    if (_plantingGroupsViewModel != null && _plantingGroupsViewModel.ListOfGroups != null && !value.IsNone)
                    {
                        // Compares SchemaName without regard to case against every other group
                        // whose floor is set and is not the None entry.
                        var isDuplicate = _plantingGroupsViewModel.ListOfGroups.Any(existingGroup => 
                            existingGroup != this && existingGroup.FloorRepresentation != null && !existingGroup.FloorRepresentation.IsNone &&
                            string.Equals(existingGroup.FloorRepresentation.SchemaName, value.SchemaName, StringComparison.OrdinalIgnoreCase));
                        
                        if (isDuplicate)
                        {
                            MessageBox.Show(
                                "此绿地名称已在环境栽植组中被引用过，不可重复添加。".Localize(),
                                "重复绿地名称".Localize(),
                                MessageBoxButton.OK,
                                MessageBoxImage.Error
                            );
                            // The field is left unchanged; raising the change lets the bound
                            // control re-read and show the previous value.
                            OnPropertyChanged(); // 通知UI属性没有改变，恢复原有状态
                            return;
                        }
                    }
                }
                
                _envFloorRepresentation = value;
                OnPropertyChanged();
                MarkAsModified();
            }
        }

        private string _guidValue;

        public string GuidValue
        {
            get => _guidValue;
            // Setting GuidValue raises no change and does not mark the group.
            set => _guidValue = value;
        }

        public bool IsNewlyCreated
        {
            get => _isNewlyCreated;
            set => _isNewlyCreated = value;
        }

        /// <summary>
        /// 为这个PlantingGroup执行深克隆
        /// </summary>
        /// <returns></returns>
        public EnvPlantingGroup Clone()
        {
            // The first toggle turns modification tracking off, so the setters below leave the
            // clone's IsModified false.
            var clonedGroup = new EnvPlantingGroup(_doc, _plantingGroupsViewModel);
            clonedGroup.ToggleModificationLock();
            
            // 使用作用域暂停克隆过程中的预览更新
            using (clonedGroup.SuspendPreviewEvents(triggerOnResume: false))
            {
                clonedGroup.GuidValue = this.GuidValue;
                clonedGroup.Name = this.Name;
                clonedGroup.GridSize = this.GridSize;
                clonedGroup.CreateTypeSchedule = this.CreateTypeSchedule;
                clonedGroup.ScheduleId = this.ScheduleId;
                clonedGroup.AlignWithOption = this.AlignWithOption;
                // Going through the setter also runs the method-dependent spacing updates, while
                // Types still holds only the constructor's empty list.
                clonedGroup.PlacingMethod = this.PlacingMethod;
                // Writing the field skips the setter's duplicate-floor check and its message box.
                clonedGroup._envFloorRepresentation = this.FloorRepresentation?.Clone();
                clonedGroup.IsNewlyCreated = this.IsNewlyCreated;
                // Placeholder rows are not copied; Initialize below adds one and attaches the row
                // handlers.
                clonedGroup.Types = new ObservableCollection<EnvTypeRatio>(
                    this.Types.Where(t => !t.IsPlaceholder)
                        .Select(t => t.Clone())
                        .ToList());
                clonedGroup.Initialize(_placeholderType);
            }
            
            clonedGroup.ToggleModificationLock(); // 恢复修改跟踪
            return clonedGroup;
        }

        /// <summary>
        /// Symbol given to new placeholder rows; set by Initialize and handed to clones.
        /// </summary>
        private EnvPlantingFamilySymbol _placeholderType;

        /// <summary>
        /// Sets the flag once per accepted change set and never while tracking is off through
        /// ToggleModificationLock.
        /// </summary>
        private void MarkAsModified()
        {
            if (!IsModified && !_editModeEnabled)
            {
                IsModified = true;
            }
        }

        /// <summary>
        /// Call this after filling or replacing Types: it attaches the row handlers, refreshes
        /// densities and amounts and adds the trailing placeholder.
        /// </summary>
        public void Initialize(EnvPlantingFamilySymbol placeholder)
        {
            // 使用作用域暂停预览更新，只在方法结束后触发一次
            using (SuspendPreviewEvents(triggerOnResume: true))
            {
                _placeholderType = placeholder;
                foreach (var type in Types)
                {
                    // Removing before adding keeps each row with one handler even when Initialize
                    // runs again on the same rows, because removing a handler that was not
                    // attached has no effect.
                    type.PropertyChanged -= OnTypePropertyChanged;
                }
                foreach (var type in Types)
                {
                    type.PropertyChanged += OnTypePropertyChanged;
                    type.UpdateDensity();
                }
                RecalculateAmountsBasedOnDensity();
                EnsurePlaceholderExists();
            }
        }
        
        /// <summary>
        /// 格式化所有类型的密度和间距为当前项目单位
        /// </summary>
        public void FormatDensitiesAndSpacings()
        {
            // Also rewrites the text of placeholder rows, using the document's units for spacing.
            foreach (var type in Types)
            {
                type.SpacingText = PlantingMixBL.ToText(_doc, type.Spacing);
                type.DensityText = PlantingMixBL.ToText(type.Density);
            }
        }

        /// <summary>
        /// 当环境栽植组的名录集合发生变化时触发预览更新
        /// </summary>
        private void OnTypesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every add, remove or replace of a row marks the group, even a placeholder row being
            // added.
            MarkAsModified();
            // 只有在非临时暂停状态下才触发预览更新
            if (_suspendPreviewCount == 0)
            {
                PreviewStateChanged?.Invoke();
            }
        }

        /// <summary>
        /// A null type makes a placeholder row; the handler is attached before Add so the row's
        /// later changes are tracked.
        /// </summary>
        private void AddNewType(EnvPlantingFamilySymbol type)
        {
            using (SuspendPreviewEvents(triggerOnResume: true))
            {
                var newType = new EnvTypeRatio(this, _doc);
                newType.Type = type ?? _placeholderType;
                newType.PropertyChanged += OnTypePropertyChanged;
                Types.Add(newType);
            }
        }

        private void OnTypePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is EnvTypeRatio changedType)) return;
            
            bool isPreviewImpacting = false;

            // These names only describe the row's identity or metadata, so they neither update the
            // preview nor mark the group.
            if (e.PropertyName == nameof(EnvTypeRatio.FamilyName) ||
                e.PropertyName == nameof(EnvTypeRatio.TypeName) ||
                e.PropertyName == nameof(EnvTypeRatio.Type) ||
                e.PropertyName == nameof(EnvTypeRatio.WorkItemAttributeModel) ||
                e.PropertyName == nameof(EnvTypeRatio.ScheduleSerial))
            {
                // 这些属性变化既不触发预览更新，也不标记为已修改
                return;
            }
            else if (e.PropertyName == "PropertyChangedTrigger")
            {
                // 使用作用域确保相关操作的属性修改最后才触发预览更新
                using (SuspendPreviewEvents(triggerOnResume: true))
                {
                    // Keeps the rule that only the last row is a placeholder: filling the last row
                    // adds a new placeholder, and turning an earlier row back into a placeholder
                    // removes it.
                    if (changedType.Type != null)
                    {
                        // 如果修改的是最后一个元素且不是占位符，则添加新的占位符
                        if (!changedType.Type.IsPlaceholder && Types.LastOrDefault() == changedType)
                        {
                            EnsurePlaceholderExists();
                        }
                        // 如果不是最后一个元素却被改成了占位符，则将其移除
                        else if (changedType.Type.IsPlaceholder && Types.LastOrDefault() != changedType)
                        {
                            RemoveType(changedType);
                        }
                    }
                }
            }
            else if (e.PropertyName == "RatioAmount")
            {
                // Both a changed ratio amount and a changed spacing lead to a recount of every
                // row's amount.
                RecalculateAmountsBasedOnDensity();
            }
            else if (e.PropertyName == nameof(EnvTypeRatio.Spacing))
            {
                RecalculateAmountsBasedOnDensity();
            }
            else if (e.PropertyName == nameof(EnvTypeRatio.SpacingText))
            {
                // Text and percent edits raise the preview event at once unless a scope is open.
                isPreviewImpacting = true;
            }
            else if (e.PropertyName == nameof(EnvTypeRatio.EditablePercent))
            {
                isPreviewImpacting = true;
            }

            if (isPreviewImpacting && _suspendPreviewCount == 0)
            {
                PreviewStateChanged?.Invoke();
            }
            
            // Reached for every name not filtered above, including names with no branch of their
            // own.
            MarkAsModified();
        }

        private void RemoveType(EnvTypeRatio type)
        {
            if (type == null) return;
            
            using (SuspendPreviewEvents(triggerOnResume: true))
            {
                // The handler is detached first so the removed row no longer drives this group.
                type.PropertyChanged -= OnTypePropertyChanged;
                Types.Remove(type);
                RecalculateAmountsBasedOnDensity();
            }
        }

        /// <summary>
        /// 确保集合中存在一个占位符行
        /// </summary>
        private void EnsurePlaceholderExists()
        {
            // Adds a placeholder when the list is empty or its last row is not a placeholder, as
            // long as fewer than 100 rows are not placeholders; a row with a null Type counts as
            // not a placeholder. With 100 such rows, no placeholder is added.
            var lastType = Types.LastOrDefault();
            if ((lastType == null || lastType.Type?.IsPlaceholder != true) &&
                Types.Where(t => t.Type == null || !t.Type.IsPlaceholder).Count() < 100)
            {
                AddNewType(null);
            }
        }

        /// <summary>
        /// 根据栽植方式更新所有类型的间距
        /// </summary>
        public void UpdateAllSpacingsBasedOnMethod()
        {
            if (this.PlacingMethod == null) return;
            
            // 使用作用域确保所有相关属性修改最后才触发预览更新
            using (SuspendPreviewEvents(triggerOnResume: true))
            {
                // Rows with a null Type and placeholder rows are skipped in both branches.
                if (this.PlacingMethod.RealName != Groups.PlacingMethod.Dense)
                {
                    // 对于Simple和Grid两种方式，所有有效类型的间距都等于GridSize
                    foreach (var type in Types)
                    {
                        if (type.Type != null && !type.Type.IsPlaceholder)
                        {
                            // Each spacing write is wrapped by clearing and then setting the row's
                            // spacing constraint.
                            type.ClearSpacingConstraintUnchecked();
                            type.Spacing = GridSize;
                            type.SetSpacingConstraintUnchecked();
                        }
                    }
                }
                else // 保持原样
                {
                    foreach (var type in Types)
                    {
                        if (type.Type != null && !type.Type.IsPlaceholder)
                        {
                            type.ClearSpacingConstraintUnchecked();
                            // 对于全密植，保持元素原有的间距，不强制设置为GridSize
                            var familySymbol = _doc.GetElement(type.Type.Id) as FamilySymbol;
                            if (familySymbol != null)
                            {
                                type.Spacing = familySymbol.GetFamilySymbolSize();
                            }
                            else
                            {
                                // 如果无法获取family symbol信息，使用默认计算方式
                                type.Spacing = 3.28083989501312335958005249343832 * 0.5 * 2;
                            }
                            type.SetSpacingConstraintUnchecked();
                        }
                    }
                }
                
                // 重新计算数量以确保在切换绿地类型后正确显示
                RecalculateAmountsBasedOnDensity();
            }
        }
        
        // 仅在GridSize变化时更新间距
        public void UpdateAllSpacingsOnlyForGridSize()
        {
            if (this.PlacingMethod == null) return;
            
            // 使用作用域确保所有相关属性修改最后才触发预览更新
            using (SuspendPreviewEvents(triggerOnResume: true))
            {
                // 只有Simple和Grid方法需要因为GridSize变化而更新间距
                if (this.PlacingMethod.RealName != Groups.PlacingMethod.Dense)
                {
                    foreach (var type in Types)
                    {
                        if (type.Type != null && !type.Type.IsPlaceholder)
                        {
                            type.ClearSpacingConstraintUnchecked();
                            type.Spacing = GridSize;
                            type.SetSpacingConstraintUnchecked();
                        }
                    }
                
                    // 重新计算数量
                    RecalculateAmountsBasedOnDensity();
                }
            }
        }

        /// <summary>
        /// 根据密度重新计算所有类型的数量
        /// </summary>
        public void RecalculateAmountsBasedOnDensity()
        {
            // Does nothing without real rows or unless the editable percents sum to within 0.01 of
            // 100, so existing amounts stay as they were.
            var validTypes = Types.Where(t => !t.IsPlaceholder).ToList();
            if (!validTypes.Any()) return;

            var totalPercent = validTypes.Sum(t => t.EditablePercent);
            if (Math.Abs(totalPercent - 100) > 0.01) return; // 如果百分比不是100%，不进行计算

            const double density_threshold = 0.0000001;
            
            // 计算每个类型的有效密度
            var densities = new List<double>();
            
            foreach (var type in validTypes)
            {
                // 密度 = 密度 * 百分比
                densities.Add(PlantingMixBL.DensityFromInternalUnits(type.Density) * type.EditablePercent);
            }
            
            // 如果都是0的密度，说明面积是无限大，不能计算数量
            if (densities.All(d => d < density_threshold))
            {
                using (SuspendPreviewEvents(triggerOnResume: true))
                {
                    foreach (var type in validTypes)
                    {
                        type.RatioAmount = 0;
                    }
                }
                return;
            }

            // Densities are turned into long values and divided by their greatest common divisor
            // to give the smallest whole-number ratio. For example, long values 200 and 300 have
            // divisor 100, giving amounts 2 and 3.
            var longDensities = densities.Select(d => d.ToInternalUnits()).ToList();
            
            var greatestCommonDivisor = longDensities[0];
            
            for (var i = 1; i < longDensities.Count; i++)
            {
                greatestCommonDivisor = GetGreatestCommonDivisor(greatestCommonDivisor, longDensities[i]);
            }
                
            // 然后计算每个类型的数量
            using (SuspendPreviewEvents(triggerOnResume: true))
            {
                for (var i = 0; i < validTypes.Count; i++)
                {
                    var density = longDensities[i];
                    var amount = 0;
                    // A density that becomes 0 as a long but is still above 0.000001 gets at least
                    // one plant.
                    if (density == 0 && densities[i] > 0.000001)
                    {
                        amount = 1;
                    } else if (greatestCommonDivisor > 0)
                    {
                        // When every long value is 0, the divisor stays 0 and those rows get 0.
                        amount = (int)(density / greatestCommonDivisor);
                    }
                    
                    // 数量 = 密度 / 最大公约数
                    validTypes[i].RatioAmount = Math.Max(0, amount);
                }
            }
        }
        
        /// <summary>
        /// 使用欧几里得算法计算两个数的最大公约数
        /// </summary>
        private long GetGreatestCommonDivisor(long a, long b)
        {
            // Euclid's loop: for (300, 200) it goes to (200, 100), then (100, 0) and returns 100;
            // with b equal to 0 it returns a unchanged.
            while (b != 0)
            {
                var temp = b;
                b = a % b;
                a = temp;
            }
            return a;
        }

        /// <summary>
        /// 将剩余的百分比自动分配到可编辑的类型中
        /// </summary>
        public void DistributeRemainingPercent()
        {
            var validTypes = Types.Where(t => !t.IsPlaceholder).ToList();
            if (!validTypes.Any()) return;

            using (SuspendPreviewEvents(triggerOnResume: true))
            {
                // The gap is measured from Percent, but each target's new value is built on its
                // EditablePercent.
                var totalInputPercent = validTypes.Sum(t => t.Percent);
                // 计算需要平分的剩余百分比
                var remainingPercent = 100 - totalInputPercent;

                // Exiting inside the scope still closes it, so a preview event can fire even when
                // nothing changed.
                if (remainingPercent == 0)
                    return;

                var nonZeroTypes = validTypes.Where(t => t.Percent != 0).ToList();

                // A positive gap goes only to rows whose Percent is nonzero, if any exist;
                // otherwise, and for any negative gap, it is spread over all real rows.
                bool shouldDistributeToAll = remainingPercent > 0 && nonZeroTypes.Any();

                var targetTypes = (shouldDistributeToAll ? nonZeroTypes : validTypes).ToList();

                var targetCount = targetTypes.Count;
                var baseDistribution = remainingPercent / targetCount; // 基础整数百分分配值
                // With integer values, a gap of 10 over three targets gives a base of 3 and
                // remainder 1, so the first target gains 4 and the others 3. A gap of -10 gives a
                // base of -3 and remainder -1, since the remainder takes the sign of the dividend,
                // so the first target loses 4.
                var remainder = remainingPercent % targetCount; // 剩余不整的部分

                for (var i = 0; i < targetCount; i++)
                {
                    var additionalPercent = targetTypes[i].EditablePercent;
                    var distributedPercent = additionalPercent + baseDistribution;
                    
                    if (remainder > 0)
                    {
                        distributedPercent += 1;
                        remainder--;
                    }
                    else if (remainder < 0)
                    {
                        distributedPercent -= 1;
                        remainder++;
                    }
                    
                    // Results below zero are clamped to 0, so a negative gap may not be fully
                    // removed.
                    targetTypes[i].EditablePercent = Math.Max(0,distributedPercent);
                }
            }
        }

        /// <summary>
        /// 接受更改并重置修改状态
        /// </summary>
        public void AcceptChanges()
        {
            // Clears the flag so later edits can mark the group again.
            IsModified = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when none is given.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
