/*
 * Shows a settings dialog for numbering elements in an open Revit document and fills a
 * clNumberArrayInfo with the choices when OK is pressed. The constructor works out the mark
 * parameter's display name. The Load handler fills the type list from fixed entries plus the
 * categories of marked elements, preselects an entry from the first selected element and restores
 * saved values. Choosing a type refills the parameter list through GetWritableParameterNames and
 * CollectElements, which share the familyInstancesOnly flag with IsNameUnique so that they search
 * the same scope. OkButton_Click checks the start value and increment, fills NumberingInfo, and
 * saves the entries in a transaction through ClDataStorage so that LoadStoredValues can read them
 * back later.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using MultiLan;
using prjNumberArray;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Color = System.Drawing.Color;
using Form = System.Windows.Forms.Form;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

/// <summary>
/// Each control field has a getter method and a synchronized setter. Setters for controls that
/// carry handlers move those handlers from the old control to the new one.
/// </summary>
internal sealed class NumberingForm : Form
{
    private System.ComponentModel.IContainer components;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Label startValueLabel;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private TextBox startValueBox;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Label modeLabel;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Label firstValueLabel;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Button okButton;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private GroupBox settingsGroup;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Label incrementLabel;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private TextBox suffixBox;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Label suffixLabel;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Label prefixLabel;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private TextBox incrementBox;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ComboBox typeComboBox;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private TextBox prefixBox;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private TextBox parameterReadOnlyBox;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Label selectionLabel;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ComboBox modeComboBox;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Button cancelButton;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private RadioButton selectionRadio;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private RadioButton modelRadio;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private RadioButton currentViewRadio;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Label storageLabel;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ComboBox storageComboBox;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private CheckBox formatCheckBox;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Label formatLabel;

    /// <summary>
    /// Document that every collector, transaction and ClDataStorage in this form works on; the
    /// constructor sets it from uiDocument.
    /// </summary>
    private Document doc;

    private Autodesk.Revit.UI.UIDocument uiDoc;

    private string noneText;

    /// <summary>
    /// The caller reads this result after the dialog returns. The handlers fill SelectionType and
    /// SelectElementType, and OkButton_Click fills StartValue, PreStartValue, Increment,
    /// EditableParameter, Format, Prefix and Suffix.
    /// </summary>
    public clNumberArrayInfo NumberingInfo;

    /// <summary>
    /// Ids passed in by the caller; the Load handler inspects only the first one, to preselect a
    /// type entry.
    /// </summary>
    private ICollection<ElementId> selectedIds;

    /// <summary>
    /// Chooses the collector scope: true means every FamilyInstance in the document, false means
    /// non-type elements in the active view. GetWritableParameterNames changes it, and IsNameUnique
    /// reads it afterwards.
    /// </summary>
    private bool familyInstancesOnly;

    /// <summary>
    /// Built-in mark parameter; HasMarkParameter tests for it and the constructor uses its label
    /// when no element in the view has it.
    /// </summary>
    private BuiltInParameter markParameter;

    /// <summary>
    /// Display name of the mark parameter. Elements are searched by this name, the Mode item with
    /// this name is preselected, and that item is drawn in black.
    /// </summary>
    private string markParameterName;

    public NumberingForm(Autodesk.Revit.UI.UIDocument uiDocument, ICollection<ElementId> elementIds)
    {
        // Load fires when the form is first shown, after this constructor has set doc, uiDoc and
        // selectedIds, which the handler relies on.
        Load += new EventHandler(NumberingForm_Load);
        noneText = StringResolver.dj(1772141627);
        NumberingInfo = new clNumberArrayInfo();
        familyInstancesOnly = false;
        markParameter = BuiltInParameter.ALL_MODEL_MARK;
        // The controls must exist before the lines below set the radio captions and the Mode
        // items.
        InitializeComponent();
        Icon = ResourceConfigurator.WinIcon;
        ModelRadio().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772140503));
        SelectionRadio().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141636));
        CurrentViewRadio().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141992));
        // These four fixed entries are temporary: TypeComboBox_SelectedIndexChanged clears the
        // Mode list and refills it with parameter names.
        ModeComboBox().Items.AddRange(new object[] {
            TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141081)),
            TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141208)),
            TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141190)),
            TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141305))
        });
        doc = uiDocument.Document;
        uiDoc = uiDocument;
        selectedIds = elementIds;
        // familyInstancesOnly was set to false just above, so the else branch always replaces this
        // collector with one limited to non-type elements in the active view.
        FilteredElementCollector collector = new FilteredElementCollector(doc);

        if (familyInstancesOnly)
        {
            ElementClassFilter classFilter = new ElementClassFilter(typeof(FamilyInstance));
            collector.WherePasses(classFilter);
        }
        else
        {
            collector = new FilteredElementCollector(doc, doc.ActiveView.Id).WhereElementIsNotElementType();
        }

        var elements = collector.ToList().ToList();

        // HasMarkParameter keeps only elements on which the built-in mark parameter is present.
        var markedElements = elements.Where(new Func<Element, bool>(HasMarkParameter)).ToList();
        bool hasMarked = CollectionChecks.HasElements(markedElements);

        // The mark name comes from the first element in the view that has the mark parameter. If
        // there is none, the built-in label of the mark parameter is used instead.
        if (hasMarked)
        {
            Element firstElement = markedElements.First();
            bool found = !Information.IsNothing(firstElement);

            if (found)
            {
                // The name comes from the parameter's definition on a real element, so it is the
                // name the document shows for that parameter.
                markParameterName = firstElement.get_Parameter(markParameter).Definition.Name;
            }
            else
            {
                markParameterName = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141008));
            }

            // Both branches also copy the name into the static clNumberArray.parMarkName.
            clNumberArray.parMarkName = markParameterName;
        }
        else
        {
            // With no marked element in the active view, the name falls back to the label that
            // LabelUtils gives for ALL_MODEL_MARK.
            markParameterName = LabelUtils.GetLabelFor(markParameter);
            clNumberArray.parMarkName = markParameterName;
        }
    }

    /// <summary>
    /// Disposes the designer container, if there is one, and then lets the base form release its
    /// own resources. The finally block makes sure the base call runs even if disposing the
    /// container throws.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode()]
    protected override void Dispose(bool disposing)
    {
        try
        {
            bool disposeComponents = (disposing && components != null);
            if (disposeComponents)
            {
                components.Dispose();
            }
        }
        finally
        {
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Builds and positions the controls; all of them sit inside SettingsGroup except OK and
    /// Cancel. ParameterReadOnlyBox and ModeComboBox occupy almost the same spot, and once a type
    /// is chosen only one of them is visible. CurrentViewRadio starts checked, and OK carries
    /// DialogResult.OK and is the AcceptButton. Cancel is assigned through base.CancelButton
    /// because the CancelButton method hides that property. Layout is suspended while the controls
    /// are added and resumed at the end.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NumberingForm));
        SetStartValueLabel(new Label());
        SetStartValueBox(new TextBox());
        SetModeLabel(new Label());
        SetFirstValueLabel(new Label());
        SetOkButton(new Button());
        SetSettingsGroup(new GroupBox());
        SetFormatLabel(new Label());
        SetFormatCheckBox(new CheckBox());
        SetStorageLabel(new Label());
        SetStorageComboBox(new ComboBox());
        SetSelectionRadio(new RadioButton());
        SetModelRadio(new RadioButton());
        SetCurrentViewRadio(new RadioButton());
        SetModeComboBox(new ComboBox());
        SetSelectionLabel(new Label());
        SetParameterReadOnlyBox(new TextBox());
        SetSuffixBox(new TextBox());
        SetSuffixLabel(new Label());
        SetPrefixLabel(new Label());
        SetPrefixBox(new TextBox());
        SetIncrementBox(new TextBox());
        SetTypeComboBox(new ComboBox());
        SetIncrementLabel(new Label());
        SetCancelButton(new Button());
        SettingsGroup().SuspendLayout();
        SuspendLayout();
        //
        // StartValueLabel
        //
        StartValueLabel().AutoSize = true;
        StartValueLabel().Font = new System.Drawing.Font(StringResolver.dj(1772140263), 8.25f);
        StartValueLabel().Location = new Point(10, 94);
        StartValueLabel().Name = StringResolver.dj(1772140493);
        StartValueLabel().Size = new Size(105, 13);
        StartValueLabel().TabIndex = 6;
        StartValueLabel().Text = StringResolver.dj(1772140327);
        //
        // StartValueBox
        //
        StartValueBox().Font = new System.Drawing.Font(StringResolver.dj(1772140263), 8.25f);
        StartValueBox().Location = new Point(171, 159);
        StartValueBox().Name = StringResolver.dj(1772140289);
        StartValueBox().Size = new Size(236, 20);
        StartValueBox().TabIndex = 5;
        //
        // ModeLabel
        //
        ModeLabel().AutoSize = true;
        ModeLabel().Font = new System.Drawing.Font(StringResolver.dj(1772140263), 8.25f);
        ModeLabel().Location = new Point(10, 128);
        ModeLabel().Name = StringResolver.dj(1772140405);
        ModeLabel().Size = new Size(96, 13);
        ModeLabel().TabIndex = 10;
        ModeLabel().Text = StringResolver.dj(1772140399);
        //
        // FirstValueLabel
        //
        FirstValueLabel().AutoSize = true;
        FirstValueLabel().Font = new System.Drawing.Font(StringResolver.dj(1772140263), 8.25f);
        FirstValueLabel().Location = new Point(10, 162);
        FirstValueLabel().Name = StringResolver.dj(1772140360);
        FirstValueLabel().Size = new Size(59, 13);
        FirstValueLabel().TabIndex = 11;
        FirstValueLabel().Text = StringResolver.dj(1772139707);
        //
        // OkButton
        //
        OkButton().DialogResult = DialogResult.OK;
        OkButton().Font = new System.Drawing.Font(StringResolver.dj(1772140263), 8.25f);
        OkButton().Location = new Point(321, 371);
        OkButton().Name = StringResolver.dj(1772140095);
        OkButton().Size = new Size(98, 24);
        OkButton().TabIndex = 10;
        OkButton().Text = StringResolver.dj(1772140075);
        OkButton().UseVisualStyleBackColor = true;
        //
        // SettingsGroup
        //
        SettingsGroup().Controls.Add(FormatLabel());
        SettingsGroup().Controls.Add(FormatCheckBox());
        SettingsGroup().Controls.Add(StorageLabel());
        SettingsGroup().Controls.Add(StorageComboBox());
        SettingsGroup().Controls.Add(SelectionRadio());
        SettingsGroup().Controls.Add(ModelRadio());
        SettingsGroup().Controls.Add(CurrentViewRadio());
        SettingsGroup().Controls.Add(ModeComboBox());
        SettingsGroup().Controls.Add(SelectionLabel());
        SettingsGroup().Controls.Add(ParameterReadOnlyBox());
        SettingsGroup().Controls.Add(SuffixBox());
        SettingsGroup().Controls.Add(SuffixLabel());
        SettingsGroup().Controls.Add(PrefixLabel());
        SettingsGroup().Controls.Add(PrefixBox());
        SettingsGroup().Controls.Add(IncrementBox());
        SettingsGroup().Controls.Add(TypeComboBox());
        SettingsGroup().Controls.Add(IncrementLabel());
        SettingsGroup().Controls.Add(FirstValueLabel());
        SettingsGroup().Controls.Add(ModeLabel());
        SettingsGroup().Controls.Add(StartValueLabel());
        SettingsGroup().Controls.Add(StartValueBox());
        SettingsGroup().Location = new Point(12, 3);
        SettingsGroup().Name = StringResolver.dj(1772140458);
        SettingsGroup().Size = new Size(418, 362);
        SettingsGroup().TabIndex = 12;
        SettingsGroup().TabStop = false;
        //
        // FormatLabel
        //
        FormatLabel().AutoSize = true;
        FormatLabel().Font = new System.Drawing.Font(StringResolver.dj(1772140263), 8.25f);
        FormatLabel().Location = new Point(10, 226);
        FormatLabel().Name = StringResolver.dj(1772139693);
        FormatLabel().Size = new Size(79, 13);
        FormatLabel().TabIndex = 48;
        FormatLabel().Text = StringResolver.dj(1772139674);
        //
        // FormatCheckBox
        //
        FormatCheckBox().AutoSize = true;
        FormatCheckBox().Location = new Point(171, 226);
        FormatCheckBox().Name = StringResolver.dj(1772139663);
        FormatCheckBox().Size = new Size(15, 14);
        FormatCheckBox().TabIndex = 47;
        FormatCheckBox().UseVisualStyleBackColor = true;
        //
        // StorageLabel
        //
        StorageLabel().AutoSize = true;
        StorageLabel().Font = new System.Drawing.Font(StringResolver.dj(1772140263), 8.25f);
        StorageLabel().Location = new Point(10, 334);
        StorageLabel().Name = StringResolver.dj(1772139775);
        StorageLabel().Size = new Size(51, 13);
        StorageLabel().TabIndex = 46;
        StorageLabel().Text = StringResolver.dj(1772139728);
        //
        // StorageComboBox
        //
        StorageComboBox().DropDownStyle = ComboBoxStyle.DropDownList;
        StorageComboBox().FormattingEnabled = true;
        StorageComboBox().Location = new Point(171, 326);
        StorageComboBox().Name = StringResolver.dj(1772139712);
        StorageComboBox().Size = new Size(236, 21);
        StorageComboBox().TabIndex = 45;
        //
        // SelectionRadio
        //
        SelectionRadio().AutoSize = true;
        SelectionRadio().Location = new Point(171, 34);
        SelectionRadio().Name = StringResolver.dj(1772139570);
        SelectionRadio().Size = new Size(80, 17);
        SelectionRadio().TabIndex = 2;
        SelectionRadio().UseVisualStyleBackColor = true;
        //
        // ModelRadio
        //
        ModelRadio().AutoSize = true;
        ModelRadio().Location = new Point(171, 55);
        ModelRadio().Name = StringResolver.dj(1772139583);
        ModelRadio().Size = new Size(72, 17);
        ModelRadio().TabIndex = 1;
        ModelRadio().UseVisualStyleBackColor = true;
        //
        // CurrentViewRadio
        //
        CurrentViewRadio().AutoSize = true;
        CurrentViewRadio().Checked = true;
        CurrentViewRadio().Location = new Point(171, 14);
        CurrentViewRadio().Name = StringResolver.dj(1772139537);
        CurrentViewRadio().Size = new Size(92, 17);
        CurrentViewRadio().TabIndex = 0;
        CurrentViewRadio().TabStop = true;
        CurrentViewRadio().UseVisualStyleBackColor = true;
        //
        // ModeComboBox
        //
        ModeComboBox().DropDownStyle = ComboBoxStyle.DropDownList;
        ModeComboBox().Font = new System.Drawing.Font(StringResolver.dj(1772140263), 8.25f);
        ModeComboBox().FormattingEnabled = true;
        ModeComboBox().Location = new Point(171, 124);
        ModeComboBox().Name = StringResolver.dj(1772139522);
        ModeComboBox().Size = new Size(236, 21);
        ModeComboBox().TabIndex = 4;
        //
        // SelectionLabel
        //
        SelectionLabel().AutoSize = true;
        SelectionLabel().Font = new System.Drawing.Font(StringResolver.dj(1772140263), 8.25f);
        SelectionLabel().Location = new Point(10, 15);
        SelectionLabel().Name = StringResolver.dj(1772139634);
        SelectionLabel().Size = new Size(74, 13);
        SelectionLabel().TabIndex = 44;
        SelectionLabel().Text = StringResolver.dj(1772139624);
        //
        // ParameterReadOnlyBox
        //
        ParameterReadOnlyBox().Font = new System.Drawing.Font(StringResolver.dj(1772140263), 8.25f);
        ParameterReadOnlyBox().Location = new Point(171, 123);
        ParameterReadOnlyBox().Name = StringResolver.dj(1772139613);
        ParameterReadOnlyBox().ReadOnly = true;
        ParameterReadOnlyBox().Size = new Size(236, 20);
        ParameterReadOnlyBox().TabIndex = 43;
        //
        // SuffixBox
        //
        SuffixBox().Font = new System.Drawing.Font(StringResolver.dj(1772140263), 8.25f);
        SuffixBox().Location = new Point(171, 294);
        SuffixBox().Name = StringResolver.dj(1772139960);
        SuffixBox().Size = new Size(236, 20);
        SuffixBox().TabIndex = 8;
        //
        // SuffixLabel
        //
        SuffixLabel().AutoSize = true;
        SuffixLabel().Font = new System.Drawing.Font(StringResolver.dj(1772140263), 8.25f);
        SuffixLabel().Location = new Point(10, 297);
        SuffixLabel().Name = StringResolver.dj(1772139944);
        SuffixLabel().Size = new Size(33, 13);
        SuffixLabel().TabIndex = 41;
        SuffixLabel().Text = StringResolver.dj(1772139927);
        //
        // PrefixLabel
        //
        PrefixLabel().AutoSize = true;
        PrefixLabel().Font = new System.Drawing.Font(StringResolver.dj(1772140263), 8.25f);
        PrefixLabel().Location = new Point(10, 263);
        PrefixLabel().Name = StringResolver.dj(1772139908);
        PrefixLabel().Size = new Size(33, 13);
        PrefixLabel().TabIndex = 40;
        PrefixLabel().Text = StringResolver.dj(1772140019);
        //
        // PrefixBox
        //
        PrefixBox().Font = new System.Drawing.Font(StringResolver.dj(1772140263), 8.25f);
        PrefixBox().Location = new Point(171, 260);
        PrefixBox().Name = StringResolver.dj(1772140000);
        PrefixBox().Size = new Size(236, 20);
        PrefixBox().TabIndex = 7;
        //
        // IncrementBox
        //
        IncrementBox().Font = new System.Drawing.Font(StringResolver.dj(1772140263), 8.25f);
        IncrementBox().Location = new Point(171, 193);
        IncrementBox().Name = StringResolver.dj(1772139984);
        IncrementBox().Size = new Size(236, 20);
        IncrementBox().TabIndex = 6;
        //
        // TypeComboBox
        //
        TypeComboBox().DropDownStyle = ComboBoxStyle.DropDownList;
        TypeComboBox().Font = new System.Drawing.Font(StringResolver.dj(1772140263), 8.25f);
        TypeComboBox().FormattingEnabled = true;
        TypeComboBox().Location = new Point(171, 89);
        TypeComboBox().Name = StringResolver.dj(1772139971);
        TypeComboBox().Size = new Size(236, 21);
        TypeComboBox().TabIndex = 3;
        //
        // IncrementLabel
        //
        IncrementLabel().AutoSize = true;
        IncrementLabel().Font = new System.Drawing.Font(StringResolver.dj(1772140263), 8.25f);
        IncrementLabel().Location = new Point(10, 196);
        IncrementLabel().Name = StringResolver.dj(1772139838);
        IncrementLabel().Size = new Size(54, 13);
        IncrementLabel().TabIndex = 18;
        IncrementLabel().Text = StringResolver.dj(1772139792);
        //
        // CancelButton
        //
        CancelButton().DialogResult = DialogResult.Cancel;
        CancelButton().Font = new System.Drawing.Font(StringResolver.dj(1772140263), 8.25f);
        CancelButton().Location = new Point(12, 371);
        CancelButton().Name = StringResolver.dj(1772140226);
        CancelButton().Size = new Size(98, 24);
        CancelButton().TabIndex = 9;
        CancelButton().Text = StringResolver.dj(1772140082);
        CancelButton().UseVisualStyleBackColor = true;
        //
        // NumberingForm
        //
        AcceptButton = OkButton();
        AutoScaleDimensions = new SizeF(6.0f, 13.0f);
        AutoScaleMode = AutoScaleMode.Font;
        base.CancelButton = CancelButton();
        ClientSize = new Size(442, 407);
        Controls.Add(CancelButton());
        Controls.Add(OkButton());
        Controls.Add(SettingsGroup());
        FormBorderStyle = FormBorderStyle.FixedSingle;
        Icon = (System.Drawing.Icon)resources.GetObject(StringResolver.dj(1772140442));
        MaximizeBox = false;
        MinimizeBox = false;
        Name = StringResolver.dj(1772139776);
        SizeGripStyle = SizeGripStyle.Hide;
        StartPosition = FormStartPosition.Manual;
        Text = StringResolver.dj(1772140767);
        SettingsGroup().ResumeLayout(false);
        SettingsGroup().PerformLayout();
        ResumeLayout(false);
    }

    internal Label StartValueLabel()
    {
        return startValueLabel;
    }

    /// <summary>
    /// MethodImplOptions.Synchronized locks on the form instance, so two of these setters never run
    /// at the same time.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetStartValueLabel(Label value)
    {
        startValueLabel = value;
    }

    internal TextBox StartValueBox()
    {
        return startValueBox;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetStartValueBox(TextBox value)
    {
        startValueBox = value;
    }

    internal Label ModeLabel()
    {
        return modeLabel;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetModeLabel(Label value)
    {
        modeLabel = value;
    }

    internal Label FirstValueLabel()
    {
        return firstValueLabel;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetFirstValueLabel(Label value)
    {
        firstValueLabel = value;
    }

    internal Button OkButton()
    {
        return okButton;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetOkButton(Button value)
    {
        // A new delegate for the same method and target compares equal to the one attached
        // earlier. The -= below therefore removes it from the previous button before the handler
        // moves to the new one.
        EventHandler handler = new EventHandler(OkButton_Click);
        Button current = okButton;

        if (current != null)
        {
            current.Click -= handler;
        }

        okButton = value;
        current = okButton;

        if (current != null)
        {
            current.Click += handler;
        }
    }

    internal GroupBox SettingsGroup()
    {
        return settingsGroup;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetSettingsGroup(GroupBox value)
    {
        settingsGroup = value;
    }

    internal Label IncrementLabel()
    {
        return incrementLabel;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetIncrementLabel(Label value)
    {
        incrementLabel = value;
    }

    internal TextBox SuffixBox()
    {
        return suffixBox;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetSuffixBox(TextBox value)
    {
        suffixBox = value;
    }

    internal Label SuffixLabel()
    {
        return suffixLabel;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetSuffixLabel(Label value)
    {
        suffixLabel = value;
    }

    internal Label PrefixLabel()
    {
        return prefixLabel;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetPrefixLabel(Label value)
    {
        prefixLabel = value;
    }

    internal TextBox IncrementBox()
    {
        return incrementBox;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetIncrementBox(TextBox value)
    {
        incrementBox = value;
    }

    internal ComboBox TypeComboBox()
    {
        return typeComboBox;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetTypeComboBox(ComboBox value)
    {
        // Both handlers move together. The value-changed handler records the chosen type, and the
        // index-changed handler rebuilds the parameter list.
        EventHandler valueChanged = new EventHandler(TypeComboBox_SelectedValueChanged);
        EventHandler indexChanged = new EventHandler(TypeComboBox_SelectedIndexChanged);
        ComboBox current = typeComboBox;

        if (current != null)
        {
            current.SelectedValueChanged -= valueChanged;
            current.SelectedIndexChanged -= indexChanged;
        }

        typeComboBox = value;
        current = typeComboBox;

        if (current != null)
        {
            current.SelectedValueChanged += valueChanged;
            current.SelectedIndexChanged += indexChanged;
        }
    }

    protected TextBox PrefixBox()
    {
        return prefixBox;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    protected void SetPrefixBox(TextBox value)
    {
        prefixBox = value;
    }

    internal TextBox ParameterReadOnlyBox()
    {
        return parameterReadOnlyBox;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetParameterReadOnlyBox(TextBox value)
    {
        parameterReadOnlyBox = value;
    }

    internal Label SelectionLabel()
    {
        return selectionLabel;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetSelectionLabel(Label value)
    {
        selectionLabel = value;
    }

    internal ComboBox ModeComboBox()
    {
        return modeComboBox;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetModeComboBox(ComboBox value)
    {
        // DrawItem fires only once DrawMode is an owner-draw mode; the Load handler and
        // TypeComboBox_SelectedIndexChanged set that mode.
        DrawItemEventHandler drawHandler = new DrawItemEventHandler(ModeComboBox_DrawItem);
        ComboBox current = modeComboBox;

        if (current != null)
        {
            current.DrawItem -= drawHandler;
        }

        modeComboBox = value;
        current = modeComboBox;

        if (current != null)
        {
            current.DrawItem += drawHandler;
        }
    }

    /// <summary>
    /// Declared with new because Form already has a CancelButton property; InitializeComponent sets
    /// the real property through base.
    /// </summary>
    internal new Button CancelButton()
    {
        return cancelButton;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetCancelButton(Button value)
    {
        EventHandler handler = new EventHandler(CancelButton_Click);
        Button current = cancelButton;

        if (current != null)
        {
            current.Click -= handler;
        }

        cancelButton = value;
        current = cancelButton;

        if (current != null)
        {
            current.Click += handler;
        }
    }

    internal RadioButton SelectionRadio()
    {
        return selectionRadio;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetSelectionRadio(RadioButton value)
    {
        // All three radios share Radio_CheckedChanged, which records the caption of whichever
        // radio becomes checked.
        EventHandler handler = new EventHandler(Radio_CheckedChanged);
        RadioButton current = selectionRadio;

        if (current != null)
        {
            current.CheckedChanged -= handler;
        }

        selectionRadio = value;
        current = selectionRadio;

        if (current != null)
        {
            current.CheckedChanged += handler;
        }
    }

    internal RadioButton ModelRadio()
    {
        return modelRadio;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetModelRadio(RadioButton value)
    {
        EventHandler handler = new EventHandler(Radio_CheckedChanged);
        RadioButton current = modelRadio;

        if (current != null)
        {
            current.CheckedChanged -= handler;
        }

        modelRadio = value;
        current = modelRadio;

        if (current != null)
        {
            current.CheckedChanged += handler;
        }
    }

    internal RadioButton CurrentViewRadio()
    {
        return currentViewRadio;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetCurrentViewRadio(RadioButton value)
    {
        EventHandler handler = new EventHandler(Radio_CheckedChanged);
        RadioButton current = currentViewRadio;

        if (current != null)
        {
            current.CheckedChanged -= handler;
        }

        currentViewRadio = value;
        current = currentViewRadio;

        if (current != null)
        {
            current.CheckedChanged += handler;
        }
    }

    internal Label StorageLabel()
    {
        return storageLabel;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetStorageLabel(Label value)
    {
        storageLabel = value;
    }

    internal ComboBox StorageComboBox()
    {
        return storageComboBox;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetStorageComboBox(ComboBox value)
    {
        storageComboBox = value;
    }

    internal CheckBox FormatCheckBox()
    {
        return formatCheckBox;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetFormatCheckBox(CheckBox value)
    {
        formatCheckBox = value;
    }

    internal Label FormatLabel()
    {
        return formatLabel;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetFormatLabel(Label value)
    {
        formatLabel = value;
    }

    /// <summary>
    /// Replaces each occurrence of two fixed strings in the box with the first character of the
    /// current culture's currency decimal separator, and writes the result back into the box.
    /// </summary>
    public void NormalizeSeparators(TextBox box)
    {
        char separator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0];
        box.Text = box.Text.Replace(StringResolver.dj(1772139901), Conversions.ToString(separator)).Replace(StringResolver.dj(1772139877), Conversions.ToString(separator));
    }

    /// <summary>
    /// Does the same replacement as NormalizeSeparators, but on a string, and returns the result.
    /// OkButton_Click and TrySplitStartValue apply it before parsing, so double.TryParse sees the
    /// current culture's separator.
    /// </summary>
    public string NormalizeDecimal(string value)
    {
        string result;
        char separator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0];
        value = value.Replace(StringResolver.dj(1772139901), Conversions.ToString(separator)).Replace(StringResolver.dj(1772139877), Conversions.ToString(separator));
        result = value;
        return result;
    }

    /// <summary>
    /// Returns false when at least one element that has the mark parameter and belongs to
    /// NumberingInfo.SelectElementType lacks a parameter named parameterName. It returns true
    /// otherwise, including when no element qualifies. The scope follows familyInstancesOnly:
    /// family instances across the whole document when true, non-type elements of the active view
    /// when false.
    /// </summary>
    public bool IsNameUnique(string parameterName)
    {
        var result = false;
        var collector = new FilteredElementCollector(doc);

        if (familyInstancesOnly)
        {
            ElementClassFilter classFilter = new ElementClassFilter(typeof(FamilyInstance));
            collector.WherePasses(classFilter);
        }
        else
        {
            collector = new FilteredElementCollector(doc, doc.ActiveView.Id).WhereElementIsNotElementType();
        }

        var elements = collector.ToList().ToList();

        elements = elements.Where(new Func<Element, bool>(delegate (Element element) {
            // Elements with no category or no category name are dropped before the name
            // comparison, which is exact and case-sensitive.
            bool sameCategory = (!Information.IsNothing(element.Category) && !Information.IsNothing(element.Category.Name) && Operators.CompareString(element.Category.Name, NumberingInfo.SelectElementType, false) == 0);
            return sameCategory;
        })).ToList();

        var marked = elements.Where(new Func<Element, bool>(delegate (Element element) {
            bool hasMark = !Information.IsNothing(element.LookupParameter(markParameterName));
            return hasMark;
        })).ToList();

        var lacking = marked.Where(new Func<Element, bool>(delegate (Element element) {
            bool missing = Information.IsNothing(element.LookupParameter(parameterName));
            return missing;
        })).ToList();

        if (CollectionChecks.HasElements(lacking))
        {
            result = false;
        }
        else
        {
            result = true;
        }

        return result;
    }

    private void OkButton_Click(object sender, EventArgs e)
    {
        double increment = default;
        // The OK button carries DialogResult.OK, which would close the form on click. Resetting it
        // to None keeps the dialog open when a check below returns early; it is set to OK again
        // only after saving.
        DialogResult = DialogResult.None;
        string selectionName;
        char lastChar;

        // The Mode list is visible only when parameter names were found. A failed name check only
        // shows a message, and the handler carries on.
        bool modeVisible = ModeComboBox().Visible;
        if (modeVisible)
        {
            bool notUnique = !IsNameUnique(ModeComboBox().Text);
            if (notUnique)
            {
                MessageBox.Show(TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772139885)), TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141090)));
            }
        }

        // The trimmed, normalized start value is written back into the box, so the later checks
        // and the saved value both use it.
        StartValueBox().Text = Microsoft.VisualBasic.Strings.Trim(NormalizeDecimal(StartValueBox().Text));

        bool isEmpty = Operators.CompareString(StartValueBox().Text, string.Empty, false) == 0;
        if (isEmpty)
        {
            MessageBox.Show(TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772139184)));
            StartValueBox().Focus();
            return;
        }

        // The text is non-empty at this point, so the last character exists. That character must
        // be a letter or a digit: 'A1' passes, and 'A1-' is rejected.
        lastChar = StartValueBox().Text[StartValueBox().Text.Length - 1];
        bool invalidEnd = !(char.IsDigit(lastChar) | char.IsLetter(lastChar));

        if (invalidEnd)
        {
            MessageBox.Show(TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772139184)));
            StartValueBox().Focus();
            return;
        }

        // TrySplitStartValue fills NumberingInfo.StartValue and PreStartValue; that method
        // explains how the text is split.
        bool notSplit = !TrySplitStartValue();
        if (notSplit)
        {
            MessageBox.Show(TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772139184)));
            StartValueBox().Focus();
            return;
        }

        // An increment is accepted only when the start value ends in a digit. 'B' with increment
        // '2' is rejected, while 'B' with a blank increment is allowed.
        bool incrementNotAllowed = !Versioned.IsNumeric(lastChar) & Operators.CompareString(Microsoft.VisualBasic.Strings.Trim(IncrementBox().Text), string.Empty, false) != 0;
        if (incrementNotAllowed)
        {
            MessageBox.Show(TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772139159)));
            IncrementBox().Focus();
            return;
        }

        // These checks apply only when the type is the first fixed entry. They refuse the model
        // and selection scopes, and in a 3D view they also refuse perspective or locked views.
        bool firstType = Operators.CompareString(TypeComboBox().Text, TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141081)), false) == 0;
        if (firstType)
        {
            bool modelSelected = Operators.CompareString(NumberingInfo.SelectionType, TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772140503)), false) == 0;
            if (modelSelected)
            {
                MessageBox.Show(TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772139233)));
                ModelRadio().Focus();
                return;
            }

            bool selectionSelected = Operators.CompareString(NumberingInfo.SelectionType, TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141636)), false) == 0;
            if (selectionSelected)
            {
                MessageBox.Show(TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772139208)));
                SelectionRadio().Focus();
                return;
            }

            bool is3DView = (doc.ActiveView.GetType() == typeof(View3D));
            if (is3DView)
            {
                View3D view3D = (View3D)doc.ActiveView;
                bool unsupportedView = view3D.IsPerspective | view3D.IsLocked;
                if (unsupportedView)
                {
                    MessageBox.Show(TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772139027)));
                    TypeComboBox().Focus();
                    return;
                }

                bool modelSelectedIn3D = Operators.CompareString(NumberingInfo.SelectionType, TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772140503)), false) == 0;
                if (modelSelectedIn3D)
                {
                    MessageBox.Show(TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772139110)));
                    ModelRadio().Focus();
                    return;
                }
            }
        }

        // For every type, the selection scope is refused in a 3D view. This message uses a Revit
        // TaskDialog rather than a MessageBox.
        bool activeIs3D = (doc.ActiveView.GetType() == typeof(View3D));
        if (activeIs3D)
        {
            bool selectionIn3D = Operators.CompareString(NumberingInfo.SelectionType, TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141636)), false) == 0;
            if (selectionIn3D)
            {
                Autodesk.Revit.UI.TaskDialog.Show(TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141090)), TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772139083)));
                SelectionRadio().Focus();
                return;
            }
        }

        string incrementText = NormalizeDecimal(IncrementBox().Text);

        // When the read-only box is shown, meaning no writable parameter names were found, its
        // fixed text becomes the parameter to edit. Otherwise the chosen Mode item becomes that
        // parameter.
        bool readOnlyVisible = ParameterReadOnlyBox().Visible;
        if (readOnlyVisible)
        {
            NumberingInfo.EditableParameter = ParameterReadOnlyBox().Text;
        }
        else
        {
            NumberingInfo.EditableParameter = ModeComboBox().Text;
        }

        // A blank increment leaves Increment null. Otherwise the normalized text is stored and
        // also parsed into increment, which stays 0 if parsing fails.
        bool noIncrement = Operators.CompareString(Microsoft.VisualBasic.Strings.Trim(IncrementBox().Text), string.Empty, false) == 0;
        if (noIncrement)
        {
            NumberingInfo.Increment = null;
        }
        else
        {
            NumberingInfo.Increment = incrementText;
            double.TryParse(Conversions.ToString(NumberingInfo.Increment), out increment);
        }

        // For a start value ending in a digit, an increment that is blank, zero or unparsable
        // becomes 1: '5' with a blank increment gives 1, and '5' with '3' keeps the text '3'. For
        // a start value ending in a letter, the increment must be blank by now, so Increment stays
        // null.
        bool defaultIncrement = (Versioned.IsNumeric(lastChar) & (Information.IsNothing(increment) || increment == 0d));
        if (defaultIncrement)
        {
            NumberingInfo.Increment = 1;
        }

        // Format is the inverse of the check box: when the box is checked, Format is false.
        NumberingInfo.Format = !FormatCheckBox().Checked;
        NumberingInfo.Prefix = PrefixBox().Text;
        NumberingInfo.Suffix = SuffixBox().Text;

        // All ClDataStorage writes happen inside this transaction. Each key must match the key
        // that LoadStoredValues or LoadTextNoteTypes reads.
        var transaction = new Transaction(doc, TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141862)));
        transaction.Start();

        var storage = new Storage.ClDataStorage(doc);
        storage.WriteField(StringResolver.dj(1772139435), StorageComboBox().Text);
        storage.WriteField(StringResolver.dj(1772139792), IncrementBox().Text);
        storage.WriteField(StringResolver.dj(1772140019), PrefixBox().Text);
        storage.WriteField(StringResolver.dj(1772139927), SuffixBox().Text);
        storage.WriteField(StringResolver.dj(1772139422), StartValueBox().Text);
        storage.WriteField(StringResolver.dj(1772139407), TypeComboBox().Text);
        storage.WriteField(StringResolver.dj(1772139495), ModeComboBox().Text);
        // The stored boolean is the same inverted value as NumberingInfo.Format; LoadStoredValues
        // inverts it back when it restores the check box.
        storage.WriteBoolField(StringResolver.dj(1772139476), Conversions.ToBoolean(Interaction.IIf(FormatCheckBox().Checked, false, true)));

        selectionName = string.Empty;

        // The radio's Name is stored rather than its translated Text, and LoadStoredValues matches
        // the saved value against Name.
        bool currentViewChecked = CurrentViewRadio().Checked;
        if (currentViewChecked)
        {
            selectionName = CurrentViewRadio().Name;
        }
        else
        {
            bool selectionChecked = SelectionRadio().Checked;
            if (selectionChecked)
            {
                selectionName = SelectionRadio().Name;
            }
            else
            {
                selectionName = ModelRadio().Name;
            }
        }

        storage.WriteField(StringResolver.dj(1772139458), selectionName);
        transaction.Commit();
        DialogResult = DialogResult.OK;
        Close();
    }

    /// <summary>
    /// The Cancel button's DialogResult.Cancel becomes the form's result, so the caller sees
    /// Cancel. NumberingInfo may still hold values that the selection handlers wrote.
    /// </summary>
    private void CancelButton_Click(object sender, EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Records the chosen entry as NumberingInfo.SelectElementType, which CollectElements and
    /// IsNameUnique compare with category names. It also fills the read-only box: the first two
    /// fixed entries share one fixed text, the other three fixed entries share another, and any
    /// category entry shows the mark name.
    /// </summary>
    private void TypeComboBox_SelectedValueChanged(object sender, EventArgs e)
    {
        NumberingInfo.SelectElementType = TypeComboBox().Text;
        string typeText = TypeComboBox().Text;

        if (Operators.CompareString(typeText, TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141081)), false) == 0)
        {
            ParameterReadOnlyBox().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141208));
        }
        else if (Operators.CompareString(typeText, TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141208)), false) == 0)
        {
            ParameterReadOnlyBox().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141208));
        }
        else if (Operators.CompareString(typeText, TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141190)), false) == 0)
        {
            ParameterReadOnlyBox().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141769));
        }
        else if (Operators.CompareString(typeText, TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141305)), false) == 0)
        {
            ParameterReadOnlyBox().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141769));
        }
        else if (Operators.CompareString(typeText, TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141293)), false) == 0)
        {
            ParameterReadOnlyBox().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141769));
        }
        else
        {
            ParameterReadOnlyBox().Text = markParameterName;
        }
    }

    /// <summary>
    /// Fills the type list with five fixed entries followed by categories, translates the captions,
    /// fills the storage list, and preselects a type based on the first selected element.
    /// </summary>
    private void NumberingForm_Load(object sender, EventArgs e)
    {
        TypeComboBox().Items.AddRange(new object[] {
            TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141081)),
            TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141208)),
            TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141190)),
            TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141305)),
            TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141293))
        });

        Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772139318));
        SelectionLabel().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772139311));
        FirstValueLabel().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772139273));
        CurrentViewRadio().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141992));
        SelectionRadio().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141636));
        ModelRadio().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772140503));
        StartValueLabel().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772139360));
        ModeLabel().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772139358));
        IncrementLabel().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772138684));
        PrefixLabel().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772138642));
        SuffixLabel().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772138629));
        StorageLabel().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772138744));
        CancelButton().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772140163));
        OkButton().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772140279));

        Element firstElement;
        bool match;

        // LoadTextNoteTypes runs inside its own transaction, which is started and committed here.
        var transaction = new Transaction(doc, TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141872)));
        transaction.Start();
        LoadTextNoteTypes();
        transaction.Commit();

        // Matches CurrentViewRadio, which starts checked; Radio_CheckedChanged keeps the value up
        // to date after that.
        NumberingInfo.SelectionType = CurrentViewRadio().Text;

        // Non-type elements from the whole document that have a parameter with the mark name and
        // are not materials supply the category entries. These entries are distinct, sorted by
        // name, and added after the fixed entries.
        var collector = new FilteredElementCollector(doc).WhereElementIsNotElementType();

        var markedElements = collector.Where(new Func<Element, bool>(delegate (Element element) {
            bool hasMark = !Information.IsNothing(element.LookupParameter(markParameterName));
            return hasMark;
        })).Where(new Func<Element, bool>(delegate (Element element) {
            bool notMaterial = element.Category.Id != Category.GetCategory(doc, BuiltInCategory.OST_Materials).Id;
            return notMaterial;
        }));

        var categoryNames = markedElements.Select(new Func<Element, string>(delegate (Element element) {
            string categoryName = element.Category.Name;
            return categoryName;
        })).Distinct().OrderBy(new Func<string, string>(delegate (string name) {
            string key = name;
            return key;
        })).ToList();

        foreach (string categoryName in categoryNames)
        {
            TypeComboBox().Items.Add(categoryName);
        }

        // Setting Text on this drop-down list selects the item with that text, if one exists. That
        // raises the selection handlers, which set SelectElementType and rebuild the parameter
        // list.
        TypeComboBox().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141081));

        var ids = selectedIds.ToList();
        // With nothing selected, the first fixed entry stays chosen and LoadStoredValues is not
        // called.
        bool noSelection = ids.Count == 0;

        if (noSelection)
        {
            TypeComboBox().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141081));
        }
        else
        {
            firstElement = doc.GetElement(ids[0]);
            match = true;

            // match is always true, so each test checks whether the first selected element's
            // runtime type is exactly the named class; subclasses do not match.
            if (match == (firstElement.GetType() == typeof(TextNote)))
            {
                TypeComboBox().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141208));
            }
            else if (match == (firstElement.GetType() == typeof(Grid)))
            {
                TypeComboBox().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141190));
            }
            else if (match == (firstElement.GetType() == typeof(Level)))
            {
                TypeComboBox().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141305));
            }
            else
            {
                if (match == (firstElement.GetType() == typeof(Room)))
                {
                    TypeComboBox().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141293));
                }
                else
                {
                    if (match == (firstElement.GetType() == typeof(ElevationMarker)))
                    {
                        // An ElevationMarker chooses an entry from a resolved string and returns,
                        // which skips LoadStoredValues.
                        TypeComboBox().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772138733));
                        return;
                    }

                    // A plain Element whose category name equals a fixed string is checked against
                    // the family name of its ViewFamilyType. Two family names map to fixed entries
                    // and return early.
                    bool isViewElement = (firstElement.GetType() == typeof(Element) & !Information.IsNothing(firstElement.Category) && Operators.CompareString(firstElement.Category.Name, StringResolver.dj(1772141502), false) == 0);
                    if (isViewElement)
                    {
                        var viewType = (ViewFamilyType)doc.GetElement(firstElement.GetTypeId());
                        bool firstFamily = Operators.CompareString(viewType.FamilyName, StringResolver.dj(1772138693), false) == 0;
                        if (firstFamily)
                        {
                            TypeComboBox().Text = StringResolver.dj(1772138549);
                            return;
                        }

                        bool secondFamily = Operators.CompareString(viewType.FamilyName, StringResolver.dj(1772138534), false) == 0;
                        if (secondFamily)
                        {
                            TypeComboBox().Text = StringResolver.dj(1772138516);
                            return;
                        }
                    }

                    // Any other element selects the entry named after its own category, provided
                    // it has a category.
                    bool hasCategory = !Information.IsNothing(firstElement.Category);
                    if (hasCategory)
                    {
                        TypeComboBox().Text = firstElement.Category.Name;
                    }
                }

                // Reached only for Room and category cases; TextNote, Grid and Level selections
                // skip this block, including the saved-value restore.
                NumberingInfo.SelectElementType = TypeComboBox().Text;
                // Switches the Mode list to owner drawing, so ModeComboBox_DrawItem colors its
                // items.
                ModeComboBox().DrawMode = DrawMode.OwnerDrawFixed;
                LoadStoredValues();
            }
        }
    }

    /// <summary>
    /// Restores the saved fields only when the saved type entry equals the current type text, so
    /// values saved for one type are not applied to another. Missing fields read as empty strings.
    /// The format flag defaults to true, which leaves the check box unchecked.
    /// </summary>
    public void LoadStoredValues()
    {
        var storage = new Storage.ClDataStorage(doc);
        bool sameType = Operators.CompareString(TypeComboBox().Text, storage.ReadField(StringResolver.dj(1772139407), string.Empty), false) == 0;
        if (sameType)
        {
            IncrementBox().Text = storage.ReadField(StringResolver.dj(1772139792), string.Empty);
            PrefixBox().Text = storage.ReadField(StringResolver.dj(1772140019), string.Empty);
            SuffixBox().Text = storage.ReadField(StringResolver.dj(1772139927), string.Empty);
            StartValueBox().Text = storage.ReadField(StringResolver.dj(1772139422), string.Empty);
            string selectionName = storage.ReadField(StringResolver.dj(1772139458), string.Empty);
            // Matched by the radio Name saved in OkButton_Click; an unknown or empty name checks
            // CurrentViewRadio.
            bool isModel = Operators.CompareString(selectionName, ModelRadio().Name, false) == 0;
            if (isModel)
            {
                ModelRadio().Checked = true;
            }
            else
            {
                bool isSelection = Operators.CompareString(selectionName, SelectionRadio().Name, false) == 0;
                if (isSelection)
                {
                    SelectionRadio().Checked = true;
                }
                else
                {
                    CurrentViewRadio().Checked = true;
                }
            }

            // Each combo entry is restored only if an item with exactly the same text exists;
            // SelectComboItem does the matching.
            SelectComboItem(ModeComboBox(), storage.ReadField(StringResolver.dj(1772139495), string.Empty));
            SelectComboItem(StorageComboBox(), storage.ReadField(StringResolver.dj(1772139435), string.Empty));

            bool formatted = storage.ReadBoolField(StringResolver.dj(1772139476), true);
            if (formatted)
            {
                FormatCheckBox().Checked = false;
            }
            else
            {
                FormatCheckBox().Checked = true;
            }
        }
    }

    /// <summary>
    /// Selects the first item whose ToString equals text exactly, case included. Empty text, or no
    /// matching item, leaves the current selection unchanged.
    /// </summary>
    public void SelectComboItem(ComboBox combo, string text)
    {
        bool isEmpty = Operators.CompareString(text, string.Empty, false) == 0;

        if (isEmpty)
        {
            return;
        }

        int lastIndex = combo.Items.Count - 1;

        for (int index = 0; index <= lastIndex; index++)
        {
            bool found = Operators.CompareString(combo.Items[index].ToString(), text, false) == 0;
            if (found)
            {
                combo.SelectedItem = RuntimeHelpers.GetObjectValue(combo.Items[index]);
                break;
            }
        }
    }

    /// <summary>
    /// Adds the names of all text note types in the document to the storage list. It then selects
    /// the saved name if that name is in the list, and otherwise the first item. With an empty list
    /// nothing is selected.
    /// </summary>
    private void LoadTextNoteTypes()
    {
        var noteTypes = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).WhereElementIsElementType().Cast<TextNoteType>().ToList();

        var typeNames = noteTypes.Select(new Func<TextNoteType, string>(delegate (TextNoteType noteType) {
            string name = noteType.Name;
            return name;
        })).ToList();

        StorageComboBox().Items.AddRange(typeNames.ToArray());

        var storedName = string.Empty;
        var storage = new Storage.ClDataStorage(doc);
        storedName = storage.ReadField(StringResolver.dj(1772139435), string.Empty);

        bool hasStored = Conversions.ToBoolean(Interaction.IIf(Operators.CompareString(storedName, string.Empty, false) == 0, false, true));
        if (hasStored)
        {
            bool contains = StorageComboBox().Items.Contains(storedName);
            if (contains)
            {
                StorageComboBox().Text = storedName;
            }
            else
            {
                bool hasItems = StorageComboBox().Items.Count > 0;
                if (hasItems)
                {
                    StorageComboBox().Text = Conversions.ToString(StorageComboBox().Items[0]);
                }
            }
        }
        else
        {
            bool hasItems = StorageComboBox().Items.Count > 0;
            if (hasItems)
            {
                StorageComboBox().Text = Conversions.ToString(StorageComboBox().Items[0]);
            }
        }
    }

    /// <summary>
    /// Splits the StartValueBox text into a fixed part (PreStartValue) and the part to be counted
    /// (StartValue), and expects the text to be non-empty. If the last character is a letter, that
    /// letter is the start value: 'A1B' gives 'A1' and 'B'. Otherwise the tails are tried from
    /// position 0 onward: for 'AB12', 'AB12' and 'B12' fail and '12' parses, giving 'AB' and '12'.
    /// </summary>
    public bool TrySplitStartValue()
    {
        string text = StartValueBox().Text;
        string tail;
        char lastChar = text[text.Length - 1];
        bool endsWithLetter = char.IsLetter(lastChar);
        if (endsWithLetter)
        {
            NumberingInfo.StartValue = Conversions.ToString(lastChar);
            NumberingInfo.PreStartValue = text.Remove(text.Length - 1);
            return true;
        }

        // Also trims and normalizes the increment box, before OkButton_Click reads it.
        IncrementBox().Text = Microsoft.VisualBasic.Strings.Trim(NormalizeDecimal(IncrementBox().Text));
        int lastIndex = text.Length - 1;

        for (int position = 0; position <= lastIndex; position++)
        {
            bool isFirst = position == 0;
            if (isFirst)
            {
                tail = text;
            }
            else
            {
                tail = text.Substring(position);
            }

            // The first success wins, so the longest tail that parses is used. A sign counts as
            // part of the number, so 'W-12' gives PreStartValue 'W' and StartValue '-12'. Text
            // that parses as a whole, such as '12', gives an empty PreStartValue.
            bool parsed = double.TryParse(tail, out double number);
            if (parsed)
            {
                NumberingInfo.StartValue = tail;
                NumberingInfo.PreStartValue = text.Remove(position);
                return true;
            }
        }

        // If no tail parses, the whole text becomes StartValue, PreStartValue keeps its previous
        // value, and the caller reports an error.
        NumberingInfo.StartValue = text;
        return false;
    }

    /// <summary>
    /// Rebuilds the Mode list from GetWritableParameterNames, which depends on
    /// NumberingInfo.SelectElementType as set by this combo's value-changed handler. The item with
    /// the mark parameter's name is preselected when present; otherwise the first name is
    /// preselected.
    /// </summary>
    private void TypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        ModeComboBox().Items.Clear();

        var names = GetWritableParameterNames().ToList();
        int selectedIndex = 0;

        int lastIndex = names.Count - 1;
        for (int index = 0; index <= lastIndex; index++)
        {
            string name = Conversions.ToString(names[index]);
            ModeComboBox().Items.Add(name);
            if (Operators.ConditionalCompareObjectEqual(ModeComboBox().Items[index], markParameterName, false))
            {
                selectedIndex = index;
            }
        }

        // When there are names, the editable list replaces the read-only box. When there are none,
        // the read-only box shows the text set by TypeComboBox_SelectedValueChanged.
        bool hasItems = ModeComboBox().Items.Count > 0;

        if (hasItems)
        {
            ParameterReadOnlyBox().Visible = false;
            ModeComboBox().Visible = true;
            ModeComboBox().SelectedIndex = selectedIndex;
            // Owner drawing makes ModeComboBox_DrawItem paint each item in this list.
            ModeComboBox().DrawMode = DrawMode.OwnerDrawVariable;
        }
        else
        {
            ParameterReadOnlyBox().Visible = true;
            ModeComboBox().Visible = false;
        }
    }

    /// <summary>
    /// Returns elements whose category name equals info.SelectElementType and that either have a
    /// parameter with the mark name or have a category name equal to a fixed resolved string. When
    /// familyInstances is true it searches every FamilyInstance in the document; when false it
    /// searches non-type elements of the active view.
    /// </summary>
    public List<Element> CollectElements(Document document, clNumberArrayInfo info, bool familyInstances)
    {
        List<Element> result;

        var collector = new FilteredElementCollector(document);
        List<Element> inCategory, matching;

        if (familyInstances)
        {
            var classFilter = new ElementClassFilter(typeof(FamilyInstance));
            collector.WherePasses(classFilter);
        }
        else
        {
            collector = new FilteredElementCollector(document, document.ActiveView.Id).WhereElementIsNotElementType();
        }

        inCategory = collector.ToList().ToList();

        inCategory = inCategory.Where(new Func<Element, bool>(delegate (Element element) {
            bool sameCategory = (!Information.IsNothing(element.Category) && !Information.IsNothing(element.Category.Name) && Operators.CompareString(element.Category.Name, info.SelectElementType, false) == 0);
            return sameCategory;
        })).ToList();

        matching = inCategory.Where(new Func<Element, bool>(delegate (Element element) {
            bool accepted = (!Information.IsNothing(element.LookupParameter(markParameterName)) | (Operators.CompareString(element.Category.Name, StringResolver.dj(1772140523), false) == 0 && Operators.CompareString(info.SelectElementType, element.Category.Name, false) == 0));
            return accepted;
        })).ToList();

        result = matching;
        return result;
    }

    /// <summary>
    /// Collects the names of writable string parameters from the elements that CollectElements
    /// returns, sorted and without duplicates. It first searches family instances across the
    /// document and sets familyInstancesOnly to true. If that finds nothing and the condition on
    /// the type entry holds, it searches the active view instead and sets the flag to false, so
    /// later IsNameUnique calls use the same scope.
    /// </summary>
    public List<string> GetWritableParameterNames()
    {
        familyInstancesOnly = true;

        List<string> names;

        List<Element> elements = CollectElements(doc, NumberingInfo, true);
        List<string> result;

        bool allowFallback = ((Operators.CompareString(TypeComboBox().Text, TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141081)), false) != 0) | (Operators.CompareString(TypeComboBox().Text, TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141208)), false) != 0) | (Operators.CompareString(TypeComboBox().Text, TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141190)), false) != 0) | (Operators.CompareString(TypeComboBox().Text, TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772141305)), false) == 0) | (Operators.CompareString(TypeComboBox().Text, TranslatorProvider.GetTranslator().Translate(StringResolver.dj(1772138733)), false) == 0));

        if (allowFallback)
        {
            bool noElements = elements.Count == 0;
            if (noElements)
            {
                familyInstancesOnly = false;
                elements = CollectElements(doc, NumberingInfo, false);
            }
        }

        names = new List<string>();

        foreach (Element element in elements)
        {
            // Parameters are read from each element, so a name found on several elements is added
            // several times; Distinct removes the repeats below.
            foreach (Parameter parameter in element.Parameters)
            {
                bool writableText = !parameter.IsReadOnly && parameter.StorageType == StorageType.String;

                if (writableText)
                {
                    names.Add(parameter.Definition.Name);
                }
            }
        }

        // An empty list is returned as it is, which leaves the Mode list empty and shows the
        // read-only box.
        bool noNames = names.Count == 0;
        if (noNames)
        {
            result = names;
        }
        else
        {
            result = names.OrderBy(new Func<string, string>(delegate (string name) {
                string key = name;
                return key;
            })).Distinct().ToList();
        }

        return result;
    }

    /// <summary>
    /// Colors each Mode item: aqua when IsNameUnique finds a qualifying element without that
    /// parameter, black for the mark parameter, and blue for every other name. Every drawn item
    /// calls IsNameUnique, so each redraw collects the elements again.
    /// </summary>
    private void ModeComboBox_DrawItem(object sender, DrawItemEventArgs e)
    {
        Color color;
        System.Drawing.Font font = ModeComboBox().Font;
        color = default(Color);

        // An index of -1 means there is no item to draw, and nothing is painted.
        bool noItem = (e.Index == -1);

        if (noItem)
        {
            return;
        }

        bool notUnique = !IsNameUnique(Conversions.ToString(ModeComboBox().Items[e.Index]));

        if (notUnique)
        {
            color = Color.Aqua;
        }
        else
        {
            bool isMark = Operators.ConditionalCompareObjectEqual(ModeComboBox().Items[e.Index], markParameterName, false);

            if (isMark)
            {
                color = Color.Black;
            }
            else
            {
                color = Color.Blue;
            }
        }

        var brush = new SolidBrush(color);

        // The background is painted first so that the selection highlight sits under the text. The
        // text is then drawn in the list's font and the chosen color, inside the item's bounds.
        e.DrawBackground();
        Graphics graphics = e.Graphics;
        string itemText = Conversions.ToString(ModeComboBox().Items[e.Index]);

        var x = e.Bounds.X;
        var y = e.Bounds.Y;
        var width = e.Bounds.Width;
        var height = e.Bounds.Height;

        graphics.DrawString(itemText, font, brush, new RectangleF(x, y, width, height));
    }

    /// <summary>
    /// Only the radio that becomes checked updates SelectionType; the radio that loses its check
    /// also fires this event but is ignored. The stored value is the translated caption, which
    /// OkButton_Click compares with translated strings.
    /// </summary>
    private void Radio_CheckedChanged(object sender, EventArgs e)
    {
        RadioButton radio = (RadioButton)sender;
        bool isChecked = radio.Checked;
        if (isChecked)
        {
            NumberingInfo.SelectionType = radio.Text;
        }
    }

    /// <summary>
    /// True when the element has the built-in mark parameter; the constructor uses it to choose
    /// which element supplies the mark name.
    /// </summary>
    private bool HasMarkParameter(Element element)
    {
        bool hasMark = (!Information.IsNothing(element.get_Parameter(markParameter)));
        return hasMark;
    }
}
