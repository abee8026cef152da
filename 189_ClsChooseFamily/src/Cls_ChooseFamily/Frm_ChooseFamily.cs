/*
 * Presents a Revit dialog for picking a family type and writes the choice into the project's data
 * storage. On load, the list is filled first with .rfa files from a version-specific shared
 * components folder, each opened as its own document. It then adds family types whose labels were
 * stored earlier under "long_variable" and still match one of the types passed to the constructor.
 * Selecting a list entry makes that entry's document the current Doc and refills the view combo
 * with its printable views; choosing a view rebuilds the embedded preview. The add, load and
 * remove actions keep the stored label array in step with the list, each inside a short
 * transaction on the project document. Apply Changes writes the selected entry under "Family_Save"
 * and "isPathFamily".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Autodesk.Revit.DB;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using WindowLocationProviderNS;
using Storage;
using Document = Autodesk.Revit.DB.Document;
using Form = System.Windows.Forms.Form;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Font = System.Drawing.Font;
using FontStyle = System.Drawing.FontStyle;

namespace Cls_ChooseFamily
{

    /// <summary>
    /// Two documents are in play. _revitDoc is the project document that receives every transaction
    /// and storage write. Doc is whichever document the preview is currently showing.
    /// </summary>
    public class Frm_ChooseFamily : Form
    {

        // Fields
        private IContainer components;
        private Button _CancelButton;
        private Button _OkButton;
        private GroupBox _FamilyGroup;
        private ListBox _FamilyList;
        private Button _RemoveButton;
        private Button _AddExistingButton;
        private ComboBox _UnusedCombo;
        private ElementHost _PreviewHost;
        private ComboBox _ViewCombo;
        private Button _LoadButton;
        private Button _RemoveAllButton;
        private Button _RefreshButton;
        /// <summary>
        /// Id of the view currently shown in the preview; it is rewritten on every view-combo
        /// change.
        /// </summary>
        private ElementId elId = null;
        /// <summary>
        /// Switches between family documents as list entries are selected. Read_Views and the
        /// preview both read it, so it must own the views listed in the combo.
        /// </summary>
        private Document Doc;
        private Autodesk.Revit.ApplicationServices.Application appl;
        private Autodesk.Revit.UI.UIApplication _application_UI;
        private Document _revitDoc;
        /// <summary>
        /// Becomes true only when the try block in Btn_Ok_Click runs to its end; Confirmed exposes
        /// it.
        /// </summary>
        private bool _Bln_Ok = false;
        /// <summary>
        /// Gates every exception filter in the form. While true, the catch blocks swallow the
        /// error; once set to false, the same exceptions propagate to the caller instead.
        /// </summary>
        public bool Bln_IsError = true;
        /// <summary>
        /// Candidate types for the picker and for matching stored labels; every element is cast to
        /// FamilySymbol, so other element kinds throw.
        /// </summary>
        private List<Element> Lst_Fam_Types;
        /// <summary>
        /// Set from VersionNumber, for example "2022"; Read_SaveFamily uses it as the components
        /// folder suffix.
        /// </summary>
        private string RevitVer;

        // Methods
        public Frm_ChooseFamily(List<Element> lst, Document _dbDocument1, Autodesk.Revit.ApplicationServices.Application _application1, Autodesk.Revit.UI.UIApplication _uiApplication1)
        {
            // Load is hooked here so that Frm_Load, which fills the list, runs only once the form
            // is shown and all constructor fields are set.
            this.Load += new System.EventHandler(this.Frm_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DialogForm_FormClosed);
            this.elId = null;
            this.Doc = null;
            this.appl = null;
            this._revitDoc = null;
            this._Bln_Ok = false;
            this.Bln_IsError = true;
            // Creates the controls through their setter methods, which also attach the click and
            // selection handlers. The document and application fields assigned below are not read
            // until Load.
            this.InitializeComponent();
            this.Lst_Fam_Types = lst;
            this._revitDoc = _dbDocument1;
            this.Doc = _dbDocument1;
            this.appl = _application1;
            this._application_UI = _uiApplication1;
            this.RevitVer = _application1.VersionNumber;
        }

        /// <summary>
        /// Disposes the designer component container when disposing is true, and always calls the
        /// base class afterwards, even if that disposal throws.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if ((disposing && (this.components != null)))
                {
                    this.components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Lays the form out in designer style: each control is created through its setter so its
        /// handlers get attached, then positioned. Frm_Load later replaces the captions of the
        /// group box and the OK, Cancel, Add, Load and Remove buttons with translated text.
        /// LoadButton and RemoveAllButton sit inside the group box's bounds but are added after it,
        /// so the group box is in front of them in z-order.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(Frm_ChooseFamily));
            this.CancelButton(new Button());
            this.OkButton(new Button());
            this.FamilyGroup(new GroupBox());
            this.RefreshButton(new Button());
            this.RemoveButton(new Button());
            this.AddExistingButton(new Button());
            this.ViewCombo(new ComboBox());
            this.UnusedCombo(new ComboBox());
            this.PreviewHost(new ElementHost());
            this.FamilyList(new ListBox());
            this.LoadButton(new Button());
            this.RemoveAllButton(new Button());
            this.FamilyGroup().SuspendLayout();
            this.SuspendLayout();
            // 
            // btn_cancel
            // 
            this.CancelButton().DialogResult = DialogResult.Cancel;
            this.CancelButton().Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, Conversions.ToByte(204));
            this.CancelButton().Location = new Point(12, 404);
            this.CancelButton().Name = "btn_cancel";
            this.CancelButton().Size = new Size(98, 24);
            this.CancelButton().TabIndex = 14;
            this.CancelButton().Text = "Cancel";
            this.CancelButton().UseVisualStyleBackColor = true;
            // 
            // btn_ok
            // 
            this.OkButton().Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, Conversions.ToByte(204));
            this.OkButton().Location = new Point(584, 404);
            this.OkButton().Name = "btn_ok";
            this.OkButton().Size = new Size(98, 24);
            this.OkButton().TabIndex = 13;
            this.OkButton().Text = "Apply Changes";
            this.OkButton().UseVisualStyleBackColor = true;
            // 
            // GroupBox1
            // 
            this.FamilyGroup().Controls.Add(this.RefreshButton());
            this.FamilyGroup().Controls.Add(this.RemoveButton());
            this.FamilyGroup().Controls.Add(this.AddExistingButton());
            this.FamilyGroup().Controls.Add(this.ViewCombo());
            this.FamilyGroup().Controls.Add(this.UnusedCombo());
            this.FamilyGroup().Controls.Add(this.PreviewHost());
            this.FamilyGroup().Controls.Add(this.FamilyList());
            this.FamilyGroup().Location = new Point(12, 13);
            this.FamilyGroup().Name = "GroupBox1";
            this.FamilyGroup().Size = new Size(670, 385);
            this.FamilyGroup().TabIndex = 12;
            this.FamilyGroup().TabStop = false;
            this.FamilyGroup().Text = "Family Types";
            // 
            // Btn_Load
            // 
            this.RefreshButton().Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, Conversions.ToByte(204));
            this.RefreshButton().Location = new Point(115, 353);
            this.RefreshButton().Name = "Btn_Load";
            this.RefreshButton().Size = new Size(98, 24);
            this.RefreshButton().TabIndex = 22;
            this.RefreshButton().Text = "Load Family";
            this.RefreshButton().UseVisualStyleBackColor = true;
            // 
            // Btn_Delete
            // 
            this.RemoveButton().Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, Conversions.ToByte(204));
            this.RemoveButton().Location = new Point(224, 353);
            this.RemoveButton().Name = "Btn_Delete";
            this.RemoveButton().Size = new Size(98, 24);
            this.RemoveButton().TabIndex = 18;
            this.RemoveButton().Text = "Remove";
            this.RemoveButton().UseVisualStyleBackColor = true;
            // 
            // Btn_Add
            //
            this.AddExistingButton().Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, Conversions.ToByte(204));
            this.AddExistingButton().Location = new Point(6, 353);
            this.AddExistingButton().Name = "Btn_Add";
            this.AddExistingButton().Size = new Size(98, 24);
            this.AddExistingButton().TabIndex = 17;
            this.AddExistingButton().Text = "Add";
            this.AddExistingButton().UseVisualStyleBackColor = true;
            // 
            // ComboBox2
            // 
            this.ViewCombo().FormattingEnabled = true;
            this.ViewCombo().Location = new Point(336, 358);
            this.ViewCombo().Name = "ComboBox2";
            this.ViewCombo().Size = new Size(325, 21);
            this.ViewCombo().TabIndex = 21;
            // 
            // ComboBox1
            // 
            this.UnusedCombo().FormattingEnabled = true;
            this.UnusedCombo().Location = new Point(6, 358);
            this.UnusedCombo().Name = "ComboBox1";
            this.UnusedCombo().Size = new Size(200, 21);
            this.UnusedCombo().TabIndex = 20;
            this.UnusedCombo().Visible = false;
            // 
            // ElementHost1
            // 
            this.PreviewHost().Location = new Point(337, 19);
            this.PreviewHost().Name = "ElementHost1";
            this.PreviewHost().Size = new Size(325, 325);
            this.PreviewHost().TabIndex = 19;
            this.PreviewHost().Text = "ElementHost1";
            this.PreviewHost().Child = null;
            // 
            // ListBox1
            // 
            this.FamilyList().FormattingEnabled = true;
            this.FamilyList().Location = new Point(6, 19);
            this.FamilyList().Name = "ListBox1";
            this.FamilyList().Size = new Size(316, 329);
            this.FamilyList().TabIndex = 0;
            // 
            // btn_ReadFamily
            // 
            this.LoadButton().Font = new Font("Microsoft Sans Serif", 10.0F);
            this.LoadButton().Location = new Point(12, 323);
            this.LoadButton().Name = "btn_ReadFamily";
            this.LoadButton().Size = new Size(98, 24);
            this.LoadButton().TabIndex = 17;
            this.LoadButton().Text = "Add";
            this.LoadButton().UseVisualStyleBackColor = true;
            // 
            // btn_openFamily
            // 
            this.RemoveAllButton().Font = new Font("Microsoft Sans Serif", 10.0F);
            this.RemoveAllButton().Location = new Point(127, 323);
            this.RemoveAllButton().Name = "btn_openFamily";
            this.RemoveAllButton().Size = new Size(98, 24);
            this.RemoveAllButton().TabIndex = 18;
            this.RemoveAllButton().Text = "Remove";
            this.RemoveAllButton().UseVisualStyleBackColor = true;
            // 
            // DialogForm
            // 
            this.AcceptButton = this.OkButton();
            this.AutoScaleDimensions = new SizeF(6.0F, 13.0F);
            this.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.CancelButton();
            this.ClientSize = new Size(691, 437);
            this.Controls.Add(this.CancelButton());
            this.Controls.Add(this.OkButton());
            this.Controls.Add(this.FamilyGroup());
            this.Controls.Add(this.RemoveAllButton());
            this.Controls.Add(this.LoadButton());
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)componentResourceManager.GetObject("$this.Icon"));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DialogForm";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Family";
            this.FamilyGroup().ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The getter returns the backing field; the same-named overload below swaps the button.
        /// Declared new, it hides Form.CancelButton, which is why InitializeComponent sets the
        /// form's own cancel button through base.CancelButton.
        /// </summary>
        internal new virtual Button CancelButton()
        {
            return this._CancelButton;
        }

        /// <summary>
        /// Synchronized locks on the form instance during the swap. Detaching from the old button
        /// first stops a replaced button from still firing Btn_Cancel_Click. Delegates built from
        /// the same method and target compare equal, so -= finds the earlier subscription.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal new virtual void CancelButton(Button value)
        {
            EventHandler handler = new EventHandler(this.Btn_Cancel_Click);
            Button Button = this._CancelButton;
            if ((Button != null))
            {
                Button.Click -= handler;
            }
            this._CancelButton = value;
            Button = this._CancelButton;
            if ((Button != null))
            {
                Button.Click += handler;
            }
        }

        internal virtual Button OkButton()
        {
            return this._OkButton;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void OkButton(Button value)
        {
            EventHandler handler = new EventHandler(this.Btn_Ok_Click);
            Button Button = this._OkButton;
            if ((Button != null))
            {
                Button.Click -= handler;
            }
            this._OkButton = value;
            Button = this._OkButton;
            if ((Button != null))
            {
                Button.Click += handler;
            }
        }

        internal virtual GroupBox FamilyGroup()
        {
            return this._FamilyGroup;
        }

        /// <summary>
        /// No handlers are attached to the group box, so this setter only stores the value.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void FamilyGroup(GroupBox value)
        {
            this._FamilyGroup = value;
        }

        internal virtual ListBox FamilyList()
        {
            return this._FamilyList;
        }

        /// <summary>
        /// Wires both Click (an empty handler) and SelectedIndexChanged. Read_FamType and
        /// Btn_OpenFam_Click pass the same ListBox back in. That removes each handler and adds it
        /// again, so each stays subscribed once.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void FamilyList(ListBox value)
        {
            EventHandler handler = new EventHandler(this.ListBox1_Click);
            EventHandler handler2 = new EventHandler(this.ListBox1_SelectedIndexChanged);
            ListBox ListBox = this._FamilyList;
            if ((ListBox != null))
            {
                ListBox.Click -= handler;
                ListBox.SelectedIndexChanged -= handler2;
            }
            this._FamilyList = value;
            ListBox = this._FamilyList;
            if ((ListBox != null))
            {
                ListBox.Click += handler;
                ListBox.SelectedIndexChanged += handler2;
            }
        }

        internal virtual Button RemoveButton()
        {
            return this._RemoveButton;
        }

        /// <summary>
        /// Wires Btn_Remove_Click; RemoveAllButton is wired to the same handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void RemoveButton(Button value)
        {
            EventHandler handler = new EventHandler(this.Btn_Remove_Click);
            Button Button = this._RemoveButton;
            if ((Button != null))
            {
                Button.Click -= handler;
            }
            this._RemoveButton = value;
            Button = this._RemoveButton;
            if ((Button != null))
            {
                Button.Click += handler;
            }
        }

        internal virtual Button AddExistingButton()
        {
            return this._AddExistingButton;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void AddExistingButton(Button value)
        {
            EventHandler handler = new EventHandler(this.btn_AddNew_Click);
            Button Button = this._AddExistingButton;
            if ((Button != null))
            {
                Button.Click -= handler;
            }
            this._AddExistingButton = value;
            Button = this._AddExistingButton;
            if ((Button != null))
            {
                Button.Click += handler;
            }
        }

        internal virtual ComboBox UnusedCombo()
        {
            return this._UnusedCombo;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void UnusedCombo(ComboBox value)
        {
            this._UnusedCombo = value;
        }

        internal virtual ElementHost PreviewHost()
        {
            return this._PreviewHost;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void PreviewHost(ElementHost value)
        {
            this._PreviewHost = value;
        }

        internal virtual ComboBox ViewCombo()
        {
            return this._ViewCombo;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void ViewCombo(ComboBox value)
        {
            EventHandler handler = new EventHandler(this.Cmb_SelectView_SelectedIndexChanged);
            ComboBox ComboBox = this._ViewCombo;
            if ((ComboBox != null))
            {
                ComboBox.SelectedIndexChanged -= handler;
            }
            this._ViewCombo = value;
            ComboBox = this._ViewCombo;
            if ((ComboBox != null))
            {
                ComboBox.SelectedIndexChanged += handler;
            }
        }

        internal virtual Button LoadButton()
        {
            return this._LoadButton;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void LoadButton(Button value)
        {
            EventHandler handler = new EventHandler(this.btn_AddNew_Click);
            Button Button = this._LoadButton;
            if ((Button != null))
            {
                Button.Click -= handler;
            }
            this._LoadButton = value;
            Button = this._LoadButton;
            if ((Button != null))
            {
                Button.Click += handler;
            }
        }

        internal virtual Button RemoveAllButton()
        {
            return this._RemoveAllButton;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void RemoveAllButton(Button value)
        {
            EventHandler handler = new EventHandler(this.Btn_Remove_Click);
            Button Button = this._RemoveAllButton;
            if ((Button != null))
            {
                Button.Click -= handler;
            }
            this._RemoveAllButton = value;
            Button = this._RemoveAllButton;
            if ((Button != null))
            {
                Button.Click += handler;
            }
        }

        internal virtual Button RefreshButton()
        {
            return this._RefreshButton;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void RefreshButton(Button value)
        {
            EventHandler handler = new EventHandler(this.Btn_OpenFam_Click);
            Button Button = this._RefreshButton;
            if ((Button != null))
            {
                Button.Click -= handler;
            }
            this._RefreshButton = value;
            Button = this._RefreshButton;
            if ((Button != null))
            {
                Button.Click += handler;
            }
        }

        /// <summary>
        /// Returns the boxed _Bln_Ok. It is true only after Btn_Ok_Click finished its try block,
        /// even when nothing was selected.
        /// </summary>
        public object Confirmed
        {
            get
            {
                return this._Bln_Ok;
            }
        }

        /// <summary>
        /// Нажатие кнопки ОК.
        /// Запись в хранилище выбранного семейства для открытия
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Ok_Click(object sender, EventArgs e)
        {
            // Even when an exception is caught here, the dialog still closes with DialogResult.OK,
            // so Confirmed is the only sign that the save completed.
            try
            {
                // With no selection nothing is stored, yet _Bln_Ok is still set to true below.
                if (!Information.IsNothing(this.FamilyList().SelectedItem))
                {
                    FamilyItem familyItem = (FamilyItem)FamilyList().SelectedItem;

                    // The storage writes below change the project document, so they run inside
                    // this transaction.
                    Transaction transaction = new Transaction(_revitDoc, Translator.GetTranslator().Translate("Сохранение семейства для сапуска"));
                    transaction.Start();
                    // Entries from the components folder store the full path of their opened
                    // document. Entries added from project types store their label, for example
                    // "Door_900x2100_". isPathFamily tells the reader which of the two forms
                    // Family_Save holds.
                    if (!familyItem.IsFromFile)
                    {
                        AddValueToStorage("Family_Save", FamilyList().SelectedItem.ToString());
                        AddValueToStorage("isPathFamily", "No");
                    }
                    else
                    {
                        AddValueToStorage("Family_Save", familyItem.Document2.PathName);
                        AddValueToStorage("isPathFamily", "Yes");
                    }

                    transaction.Commit();

                }
                _Bln_Ok = true;
            }
            catch (Exception ex) when (Bln_IsError)
            {
                Error_Msg(ex);
                ProjectData.ClearProjectError();
            }
            // Set here explicitly because the OK button has no DialogResult of its own in
            // InitializeComponent.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void Btn_Cancel_Click(object sender, EventArgs e)
        {
            // Nothing is written to storage and _Bln_Ok stays false.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Нажатие кнопки Add New.
        /// Добавление типоразмера из существующего семейства
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_AddNew_Click(object sender, EventArgs e)
        {
            // Opens the picker with the same candidate types, placed at the point
            // WindowLocationProvider returns for the current UI application.
            frmChooseFamily frmSelectLoaded = new frmChooseFamily(Lst_Fam_Types);
            frmSelectLoaded.Location = WindowLocationProvider.GetLocationPoint(_application_UI);
            // Proceeds only when the picker returns OK and its SelectedElementId is not null.
            if (frmSelectLoaded.ShowDialog() == DialogResult.OK && !Information.IsNothing(frmSelectLoaded.SelectedElementId))
            {
                Element element = _revitDoc.GetElement(frmSelectLoaded.SelectedElementId);
                // The picked id may not resolve in the project document; in that case a message is
                // shown and nothing changes.
                if (Information.IsNothing(element))
                {
                    Interaction.MsgBox(Translator.GetTranslator().Translate("Не найден тип семейства"), MsgBoxStyle.Critical, Translator.GetTranslator().Translate("Ошибка"));
                    return;
                }
                // The cast assumes a FamilySymbol. Any other element throws here, and this handler
                // has no try block.
                FamilySymbol fs = (FamilySymbol)element;
                Autodesk.Revit.DB.Family family = fs.Family;
                // EditFamily opens the family as a separate document for the preview. This runs
                // before the duplicate check, so a duplicate pick still opens it.
                Document doc = this._revitDoc.EditFamily(family);
                // The label joins family name and type name with trailing underscores: family
                // "Door" and type "900x2100" give "Door_900x2100_".
                string label = fs.FamilyName + "_" + element.Name + "_";
                // A duplicate label shows a message and stops before anything is added to the list
                // or to storage.
                if (GroupfilledListBox(this.FamilyList(), label))
                {
                    Interaction.MsgBox(Translator.GetTranslator().Translate("Данный типоразмер уже загружен в список"), MsgBoxStyle.Information, Translator.GetTranslator().Translate("Ошибка"));
                    return;
                }
                FamilyItem vaItem = new FamilyItem(doc, label, false);
                FamilyList().Items.Add(vaItem);

                // Selecting the new last item raises SelectedIndexChanged, which already switches
                // Doc and refreshes the views. The Doc assignment and Read_Views below repeat that
                // with the same document.
                FamilyList().SelectedItem = this.FamilyList().Items[checked(FamilyList().Items.Count - 1)];
                // Appends the label to the stored array so that ReadAny_elementFamType restores
                // this entry the next time the dialog opens.
                Transaction transaction = new Transaction(_revitDoc, Translator.GetTranslator().Translate("Добавление семейства в хранилище"));
                transaction.Start();
                AddArrayValueToStorage("long_variable", label);
                transaction.Commit();
                Doc = doc;
                Read_Views();
            }
        }

        /// <summary>
        /// Проверка наличия элемента с указанным именем в списке
        /// </summary>
        /// <param name="listBox"></param>
        /// <param name="LFam"></param>
        /// <returns></returns>
        private bool GroupfilledListBox(ListBox listBox, string LFam)
        {
            // Compares each item's ToString, the FamilyItem label, with binary case-sensitive
            // comparison, so "Door_A_" and "door_A_" count as different. An empty list returns
            // false.
            foreach (object item in listBox.Items)
            {
                if (Operators.CompareString(item.ToString(), LFam, false) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Загрузка формы
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Frm_Load(object sender, EventArgs e)
        {
            // Applies the translated title and captions before the list is filled.
            Icon = MultiLan.ResourceConfigurator.WinIcon;
            Text = Translator.GetTranslator().Translate("Выбор семейства");
            FamilyGroup().Text = Translator.GetTranslator().Translate("Типоразмеры");
            OkButton().Text = Translator.GetTranslator().Translate("ОК");
            CancelButton().Text = Translator.GetTranslator().Translate("Отменить");
            AddExistingButton().Text = Translator.GetTranslator().Translate("Добавить");
            RefreshButton().Text = Translator.GetTranslator().Translate("Загрузить");
            RemoveButton().Text = Translator.GetTranslator().Translate("Удалить");
            Read_FamType();
        }

        /// <summary>
        /// Чтение в окно существующих типовых семейств в файле
        /// </summary>
        /// <returns></returns>
        private bool Read_FamType()
        {
            // Order matters. Folder files come first, and the first one gets selected, which sets
            // Doc through the selection event. Stored types follow without any selection. When the
            // folder held no files, Doc is still null when Read_Views runs.
            bool bln_outFunction = false;
            try
            {
                ListBox listBox = FamilyList();
                // The ListBox is passed by ref and then handed back to the setter, which
                // reattaches the same handlers to the same control.
                Read_SaveFamily(ref listBox, RevitVer);
                FamilyList(listBox);
                listBox = FamilyList();
                ReadAny_elementFamType(ref listBox);
                FamilyList(listBox);
                Read_Views();
                // Reached only when all three steps finished; any exception caught along the way
                // returns false.
                bln_outFunction = true;
            }
            catch (Exception ex) when (Bln_IsError)
            {
                Error_Msg(ex);
                ProjectData.ClearProjectError();
                return bln_outFunction;
            }
            return bln_outFunction;
        }

        private void ListBox1_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Создание предпросмотра семейства
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cmb_SelectView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Both the sender and the selected item are checked, so a cleared combo, which has no
            // selected item, returns early without touching the preview.
            ComboBox cb = (ComboBox)sender;
            if (Information.IsNothing(cb)) return;

            DBViewItem dBViewItem = (DBViewItem)cb.SelectedItem;
            if (Information.IsNothing(dBViewItem)) return;

            // The previous PreviewControl is disposed before it is replaced, so the host holds one
            // live preview at a time.
            Autodesk.Revit.UI.PreviewControl p = (Autodesk.Revit.UI.PreviewControl)PreviewHost().Child;
            if (!Information.IsNothing(p)) p.Dispose();

            // The preview needs the document that owns the view. Read_Views built the combo from
            // this same Doc, so the id and the document match.
            PreviewHost().Child = new Autodesk.Revit.UI.PreviewControl(Doc, dBViewItem.Id);
            elId = dBViewItem.Id;
        }

        /// <summary>
        /// Чтение семейств из общей папки
        /// </summary>
        /// <param name="ListBox"></param>
        /// <param name="RevitVer"></param>
        /// <returns></returns>
        private bool Read_SaveFamily(ref ListBox ListBox, string RevitVer)
        {
            try
            {
                // CommonDocuments is the all-users Documents folder. The folder name is a fixed
                // prefix, "_" and the version, so version "2022" gives a folder ending in "_2022".
                string myDocumentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments);
                DirectoryInfo directoryInfo = new DirectoryInfo(myDocumentsPath + "\\MELREREL_components_Revit"+"_"+ RevitVer);
                // After creating the folder, a new DirectoryInfo is built because an existing
                // instance keeps the Exists state it read before the folder was created.
                if (!directoryInfo.Exists)
                {
                    Directory.CreateDirectory(directoryInfo.FullName);
                    directoryInfo = new DirectoryInfo(myDocumentsPath + "\\MELREREL_components_Revit" + "_" + RevitVer);          
                }
                // For any version other than 2017, .rfa files that exist in the 2017 folder but
                // not here are copied over; files already present are left as they are. RevitVer
                // is a by-value parameter, so setting it to "2017" does not change the field.
                if (directoryInfo.Exists & Operators.CompareString(RevitVer, "2017",false) != 0)
                {
                    RevitVer = "2017";
                    DirectoryInfo directoryInfo2 = new DirectoryInfo(myDocumentsPath + "\\MELREREL_components_Revit" + "_" + RevitVer);
                    // A missing 2017 folder yields an empty array, so nothing is copied.
                    FileInfo[] files = directoryInfo2.Exists ? directoryInfo2.GetFiles("*.rfa") : new FileInfo[0];
                    foreach (FileInfo fileInfo in files)
                    {
                        if (!File.Exists(directoryInfo.FullName + "\\" + fileInfo.Name))
                        {
                            File.Copy(fileInfo.FullName, directoryInfo.FullName + "\\" + fileInfo.Name);
                        }
                    }
                }
                // Each .rfa file is opened as its own document through the application. It is
                // labelled with its file name, for example "Chair.rfa", and flagged IsFromFile so
                // that OK stores its path.
                FileInfo[] files2 = directoryInfo.GetFiles("*.rfa");
                foreach (FileInfo fileInfo in files2)
                {
                    Document document = appl.OpenDocumentFile(fileInfo.FullName);
                    FamilyItem familyItem = new FamilyItem(document, fileInfo.Name, true);
                    ListBox.Items.Add(familyItem);
                }
                // Selecting the first entry raises SelectedIndexChanged, which makes that file's
                // document the current Doc.
                if (ListBox.Items.Count > 0)
                {
                    ListBox.SelectedItem = RuntimeHelpers.GetObjectValue(ListBox.Items[0]);
                }
            }
            catch (Exception ex) when (Bln_IsError)
            {
                Error_Msg(ex);
                ProjectData.ClearProjectError();
            }
            // Returns true whether or not an exception was caught.
            return true;
        }

        /// <summary>
        /// Копирование семейства в новое место
        /// </summary>
        /// <param name="existingFamilyPath"></param>
        /// <param name="newFamilyPath"></param>
        public void CopyExistingFamily(string existingFamilyPath, string newFamilyPath)
        {
            try
            {
                // Открываем существующее семейство
                Document doc = _application_UI.Application.OpenDocumentFile(existingFamilyPath);
                // Сохраняем копию семейства в новом месте
                SaveAsOptions options = new SaveAsOptions();
                // Overwrite lets the copy replace an existing file at newFamilyPath instead of
                // failing.
                options.OverwriteExistingFile = true;
                doc.SaveAs(newFamilyPath, options);
                // Closes the opened source without saving, so only the saved copy remains on disk.
                doc.Close(false);
            }
            catch (Exception ex)
            {
                // Errors are reported in a Revit task dialog that includes the exception message;
                // nothing is rethrown to the caller.
                ProjectData.SetProjectError(ex);
                Exception exception = ex;
                Autodesk.Revit.UI.TaskDialog.Show(Translator.GetTranslator().Translate("Ошибка сохранения"), Translator.GetTranslator().Translate("На этапе копирования, проверьте структуру и настройку каталогов в указанных путях \n") + exception.Message);
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Метод копирует отсутствующие семейства с предыдущей версии
        /// </summary>
        /// <param name="publicDocumentsPath"></param>
        /// <param name="vers"></param>
        public void CopyMissingFamilies(string publicDocumentsPath, string vers)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(publicDocumentsPath);
            // The source is built from the folder two levels above publicDocumentsPath, then the
            // prefix folder, then a "2017" subfolder. If publicDocumentsPath has fewer than two
            // ancestors, ?. yields null and reading FullName throws.
            string sourcePath = System.IO.Path.Combine((directoryInfo.Parent?.Parent).FullName, "MELREREL_components_Revit_", "2017");
            string destinationPath = publicDocumentsPath;

            var destinationFiles = Directory.GetFiles(destinationPath, "*.rfa");
            // Получаем список имен файлов в целевом каталоге
            var hashSet = new HashSet<string>(destinationFiles
                .Select(path => System.IO.Path.GetFileName(path)));

            // Получаем все файлы в исходном каталоге
            var sourceFiles = Directory.GetFiles(sourcePath, "*.rfa");

            // Проходим по файлам в исходном каталоге
            foreach (var sourceFile in sourceFiles)
            {
                var fileName = System.IO.Path.GetFileName(sourceFile);

                // Если файл отсутствует в целевом каталоге, копируем его
                if (!hashSet.Contains(fileName))
                {
                    var destinationFile = System.IO.Path.Combine(destinationPath, fileName);
                    var sourceFile_ = System.IO.Path.Combine(sourcePath, fileName);
                    // Each missing family is copied by opening it and saving it through Revit, not
                    // by a plain file copy.
                    CopyExistingFamily(sourceFile_, destinationFile);
                }
            }
        }

        /// <summary>
        /// Загрузка семейства из выбранного файла
        /// </summary>
        /// <param name="ListBox"></param>
        /// <returns></returns>
        private bool Read_FromPathFam(ref ListBox ListBox)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "Семейства | *.rfa";
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    string fileName = openFileDialog.FileName;
                    try
                    {
                        // The picked file is opened as a separate document for the preview and is
                        // also loaded into the project by LoadFamily inside this transaction.
                        Document document = appl.OpenDocumentFile(fileName);
                        Transaction transaction = new Transaction(_revitDoc, Translator.GetTranslator().Translate("Загрузка семейства"));
                        transaction.Start();
                        _revitDoc.LoadFamily(fileName, out Autodesk.Revit.DB.Family family);
                        if (!Information.IsNothing(family))
                        {
                            // The label is built from the family's first type. family.Document is
                            // the project document the family was just loaded into.
                            FamilySymbol element = (FamilySymbol)family.Document.GetElement(family.GetFamilySymbolIds().ElementAtOrDefault(0));
                            // Flagged as not from file, so OK stores the label rather than a path.
                            // Unlike btn_AddNew_Click, this path runs no duplicate check.
                            FamilyItem vaItem = new FamilyItem(document, family.Name + "_" + element.Name + "_", false);
                            AddArrayValueToStorage("long_variable", vaItem.Label);
                            ListBox.Items.Add(vaItem);
                            if (ListBox.Items.Count > 0)
                            {
                                // Count is at least 1 after the Add above, so the checked
                                // subtraction cannot go negative.
                                ListBox.SelectedItem = RuntimeHelpers.GetObjectValue(ListBox.Items[checked(ListBox.Items.Count - 1)]);
                            }
                            _revitDoc.Regenerate();
                        }
                        else
                        {
                            Autodesk.Revit.UI.TaskDialog.Show(Translator.GetTranslator().Translate("Ошибка загрузки"), Translator.GetTranslator().Translate("Файл недоступен или не является семейством"));
                        }
                        // Commit runs on both branches, so a null family still ends with the
                        // transaction committed.
                        transaction.Commit();
                    }
                    catch (Exception ex2) when (Bln_IsError)
                    {
                        Error_Msg(ex2);
                        ProjectData.ClearProjectError();
                    }
                }
            }
            catch (Exception ex) when (Bln_IsError)
            {
                Error_Msg(ex);
                ProjectData.ClearProjectError();
            }
            return true;
        }

        /// <summary>
        /// Добавление значения в массив хранилища
        /// </summary>
        /// <param name="ParameterName"></param>
        /// <param name="Value"></param>
        public void AddArrayValueToStorage(string ParameterName, string Value)
        {
            // Reads the whole array, appends one value and writes it back. Duplicates are not
            // filtered, so adding the same label twice stores it twice. Callers wrap this in an
            // open transaction on _revitDoc.
            ClDataStorage dataStorage = new ClDataStorage(_revitDoc);
            IList<string> fieldValues = dataStorage.ReadArrayField(ParameterName);
            fieldValues.Add(Value);
            dataStorage.WriteArrayField(ParameterName, fieldValues);
        }

        /// <summary>
        /// Запись в хранилище
        /// </summary>
        /// <param name="ParameterName"></param>
        /// <param name="Value"></param>
        public void AddValueToStorage(string ParameterName, string Value)
        {
            // Replaces whatever value the field held before; callers open a transaction on
            // _revitDoc first.
            ClDataStorage dataStorage = new ClDataStorage(_revitDoc);
            dataStorage.WriteField(ParameterName, Value);
        }

        /// <summary>
        /// Чтение сохраненных в хранилище типоразмеров
        /// </summary>
        /// <param name="ListBox"></param>
        /// <returns></returns>
        private bool ReadAny_elementFamType(ref ListBox ListBox)
        {
            try
            {
                // Each stored label is matched against labels built the same way from
                // Lst_Fam_Types. For a stored "Door_900x2100_", the first symbol with FamilyName
                // "Door" and Name "900x2100" wins and the inner loop stops. Labels with no
                // matching type are skipped. Repeated labels add repeated entries. Nothing gets
                // selected here.
                List<string> source = new ClDataStorage(_revitDoc).ReadArrayField("long_variable").ToList();
                if (source.Count > 0)
                {
                    foreach (string f in source)
                    {
                        foreach (Element element in Lst_Fam_Types)
                        {
                            // A non-FamilySymbol element throws InvalidCastException here. The
                            // filter catches it, which ends the whole restore.
                            FamilySymbol familySymbol = (FamilySymbol)element;
                            string text = familySymbol.FamilyName.ToString() + "_" + familySymbol.Name + "_";
                            if (Operators.CompareString(f.ToString(), text, false) == 0)
                            {
                                Autodesk.Revit.DB.Family family = ((FamilySymbol)element).Family;
                                // Every match opens its family with EditFamily as a separate
                                // document for the preview.
                                Document doc = _revitDoc.EditFamily(family);
                                FamilyItem value = new FamilyItem(doc, text, false);
                                FamilyList().Items.Add(value);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex) when (Bln_IsError)
            {
                Error_Msg(ex);
                ProjectData.ClearProjectError();
            }
            return true;
        }

        /// <summary>
        /// Заполнение списка видов для предпросмотра
        /// </summary>
        private void Read_Views()
        {
            // Only views that report CanBePrinted are listed, taken from whatever document Doc
            // holds at call time.
            IEnumerable<Autodesk.Revit.DB.View> enumerable = new FilteredElementCollector(this.Doc).OfClass(typeof(Autodesk.Revit.DB.View)).Where(p => ((Autodesk.Revit.DB.View)p).CanBePrinted).Select(p => p as Autodesk.Revit.DB.View);
            ViewCombo().Items.Clear();
            // The first added item becomes the default. The branch below can replace it with the
            // latest added item whose view type is exactly View3D, because GetType equality
            // ignores subclasses.
            DBViewItem selectedItem = null;
            if (enumerable.Count() > 0)
            {
                using (IEnumerator<Autodesk.Revit.DB.View> enumerator = enumerable.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        Autodesk.Revit.DB.View current = enumerator.Current;
                        ViewCombo().Items.Add(new DBViewItem(current, Doc));
                        if (Information.IsNothing(selectedItem))
                        {
                            selectedItem = (DBViewItem)ViewCombo().Items[0];
                        }
                        else if (selectedItem.GetType() != typeof(View3D))
                        {
                            if (current.GetType() == typeof(View3D))
                            {
                                selectedItem = (DBViewItem)ViewCombo().Items[checked(ViewCombo().Items.Count - 1)];
                            }
                        }
                    }
                }
                // Setting SelectedItem raises the combo's SelectedIndexChanged, which builds the
                // preview. When there are no printable views the combo stays empty and the
                // previous preview stays in the host.
                ViewCombo().SelectedItem = (object)selectedItem;
            }
        }

        /// <summary>
        /// Выбор семейства в списке
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With no selection, for example right after a removal, the first entry's document is
            // used without selecting that entry. An empty list clears the view combo.
            FamilyItem familyItem = (FamilyItem)FamilyList().SelectedItem;
            if (Information.IsNothing(familyItem))
            {
                if (FamilyList().Items.Count > 0)
                {
                    familyItem = (FamilyItem)FamilyList().Items[0];
                }
                else
                {
                    ViewCombo().Items.Clear();
                    return;
                }
            }
            Document doc = familyItem.Document2;
            // A null document leaves Doc and the view list unchanged.
            if (!Information.IsNothing(doc))
            {
                Doc = doc;
                Read_Views();
            }
        }

        public void Error_Msg(Exception _ex) { }

        /// <summary>
        /// Нажатие кнопки загрузки семейства из файла
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_OpenFam_Click(object sender, EventArgs e)
        {
            // The same ref-then-setter pattern as Read_FamType, so the ListBox's handlers stay
            // attached once each.
            ListBox ListBox = FamilyList();
            Read_FromPathFam(ref ListBox);
            FamilyList(ListBox);
            // Runs even when the file dialog was cancelled; in that case it only refreshes the
            // views for the current Doc.
            Read_Views();
        }

        /// <summary>
        /// Закрытие окна
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DialogForm_FormClosed(object sender, FormClosedEventArgs e) { }

        /// <summary>
        /// Удаление выбранного типоразмера из списка и хранилища
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Remove_Click(object sender, EventArgs e)
        {
            // Requires a selection. The selected label is removed from the stored "long_variable"
            // array inside a transaction, then the item is removed from the list.
            if (this.FamilyList().Items.Count > 0 && !Information.IsNothing(this.FamilyList().SelectedItem))
            {
                Transaction transaction = new Transaction(_revitDoc, Translator.GetTranslator().Translate("Удаление типоразмера из хранилища"));
                transaction.Start();
                //Удаляем запись из хранилища
                ProjectRegistryHelpers.RemoveStoredValue(_revitDoc, "long_variable", this.FamilyList().SelectedItem.ToString());
                transaction.Commit();
                // Removing the selected item raises SelectedIndexChanged; that handler then falls
                // back to the first remaining entry, or clears the views when the list is empty.
                this.FamilyList().Items.Remove(RuntimeHelpers.GetObjectValue(this.FamilyList().SelectedItem));
            }
        }

        /// <summary>
        /// Элемент списка семейств
        /// </summary>
        private sealed class FamilyItem
        {
            /// <summary>
            /// The document the preview shows: either an opened .rfa file or a family opened with
            /// EditFamily.
            /// </summary>
            public Document Document2;
            public string Label;
            /// <summary>
            /// True only for entries read from the components folder; Btn_Ok_Click uses it to
            /// choose between storing the path and storing the label.
            /// </summary>
            public bool IsFromFile;

            public FamilyItem(Document doc, string name1, bool isFromFile)
            {
                Document2 = doc;
                Label = name1;
                IsFromFile = isFromFile;
            }

            /// <summary>
            /// Returning the label makes it the list text. GroupfilledListBox, the Family_Save
            /// write for non-file entries and the removal from storage all use this same string.
            /// </summary>
            public override string ToString() => Label;
        }

        /// <summary>
        /// Pairs a display name with a document. The parameterless constructor marks an empty
        /// entry, which displays a translated placeholder instead of a name.
        /// </summary>
        public class DBDocumentItem
        {
            private bool _IsNull;
            private string _Name;
            private Document _Document;
            public DBDocumentItem(string name1, Document doc)
            {
                this.Name = name1;
                this.Document = doc;
                this.IsNull = false;
            }

            public DBDocumentItem()
            {
                this.IsNull = true;
            }
            public override string ToString()
            {
                string result;
                if (this.IsNull)
                {
                    result = Translator.GetTranslator().Translate("-нет-");
                }
                else
                {
                    result = this.Name;
                }
                return result;
            }
            public bool IsNull
            {
                get
                {
                    return this._IsNull;
                }
                set
                {
                    this._IsNull = value;
                }
            }

            public string Name
            {
                get
                {
                    return this._Name;
                }
                set
                {
                    this._Name = value;
                }
            }

            public Document Document
            {
                get
                {
                    return this._Document;
                }
                set
                {
                    this._Document = value;
                }
            }
        }
    }
}
