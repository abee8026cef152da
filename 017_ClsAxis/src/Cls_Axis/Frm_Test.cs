/*
 * Runs a test window over an open Revit document: on load it fills a list with the document's
 * grids and shows the current axis family name and default path from Mdl_Axis in two labels.
 * Button3 passes the selected grid's id to Cls_Axis.Grid_modify and then re-reads the labels, and
 * Bttn_Test hides or unhides every grid in the active view inside one transaction. Each control
 * property wires its Click handler when a control is assigned, so InitializeComponent must run
 * before any click can reach a handler. The document and UI application given to the constructor
 * are the state that all handlers share.
 */
using System;
using System.Runtime.CompilerServices;

namespace Cls_Axis
{
    [global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
    public partial class Frm_Test : global::System.Windows.Forms.Form
    {

        // Форма перезаписывает dispose для очистки списка компонентов.
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            // The try/finally makes base.Dispose run even if disposing the component container
            // throws.
            try
            {
                if (disposing)
                {
                    // InitializeComponent here never creates a container, so components can be
                    // null and must be checked.
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
            }
            finally
            {
                // The base call releases the form's handle and its child controls, whether or not
                // disposing is true.
                base.Dispose(disposing);
            }
        }

        // Является обязательной для конструктора форм Windows Forms.
        private System.ComponentModel.IContainer components;

        // Примечание: следующая процедура является обязательной для конструктора форм Windows Forms.
        // Для ее изменения используйте конструктор форм Windows Form.  
        // Не изменяйте ее в редакторе исходного кода.
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.Button1 = new global::System.Windows.Forms.Button();
            this.Button2 = new global::System.Windows.Forms.Button();
            this.Button3 = new global::System.Windows.Forms.Button();
            this.Button4 = new global::System.Windows.Forms.Button();
            this.Button5 = new global::System.Windows.Forms.Button();
            this.Button6 = new global::System.Windows.Forms.Button();
            this.Lbl_CF_Name = new global::System.Windows.Forms.Label();
            this.Lbl_CF_Path = new global::System.Windows.Forms.Label();
            this.LsBx_Grids = new global::System.Windows.Forms.ListBox();
            this.Bttn_Test = new global::System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // Button1
            // 
            this.Button1.Enabled = false;
            this.Button1.Location = new global::System.Drawing.Point(12, 12);
            this.Button1.Name = "Button1";
            this.Button1.Size = new global::System.Drawing.Size(190, 30);
            this.Button1.TabIndex = 0;
            this.Button1.Text = "Button1";
            this.Button1.UseVisualStyleBackColor = true;
            // 
            // Button2
            // 
            this.Button2.Enabled = false;
            this.Button2.Location = new global::System.Drawing.Point(208, 12);
            this.Button2.Name = "Button2";
            this.Button2.Size = new global::System.Drawing.Size(190, 30);
            this.Button2.TabIndex = 1;
            this.Button2.Text = "Button2";
            this.Button2.UseVisualStyleBackColor = true;
            // 
            // Button3
            // 
            this.Button3.Location = new global::System.Drawing.Point(12, 48);
            this.Button3.Name = "Button3";
            this.Button3.Size = new global::System.Drawing.Size(190, 30);
            this.Button3.TabIndex = 8;
            this.Button3.Text = "Анализ твердых тел";
            this.Button3.UseVisualStyleBackColor = true;
            // 
            // Button4
            // 
            this.Button4.Location = new global::System.Drawing.Point(208, 48);
            this.Button4.Name = "Button4";
            this.Button4.Size = new global::System.Drawing.Size(190, 30);
            this.Button4.TabIndex = 9;
            this.Button4.Text = "Поиск Объекта";
            this.Button4.UseVisualStyleBackColor = true;
            // 
            // Button5
            // 
            this.Button5.Enabled = false;
            this.Button5.Location = new global::System.Drawing.Point(404, 48);
            this.Button5.Name = "Button5";
            this.Button5.Size = new global::System.Drawing.Size(190, 30);
            this.Button5.TabIndex = 11;
            this.Button5.Text = "Button5";
            this.Button5.UseVisualStyleBackColor = true;
            // 
            // Button6
            // 
            this.Button6.Enabled = false;
            this.Button6.Location = new global::System.Drawing.Point(404, 12);
            this.Button6.Name = "Button6";
            this.Button6.Size = new global::System.Drawing.Size(190, 30);
            this.Button6.TabIndex = 12;
            this.Button6.Text = "Button2";
            this.Button6.UseVisualStyleBackColor = true;
            // 
            // Lbl_CF_Name
            // 
            this.Lbl_CF_Name.AutoSize = true;
            this.Lbl_CF_Name.Location = new global::System.Drawing.Point(12, 84);
            this.Lbl_CF_Name.Name = "Lbl_CF_Name";
            this.Lbl_CF_Name.Size = new global::System.Drawing.Size(94, 25);
            this.Lbl_CF_Name.TabIndex = 17;
            this.Lbl_CF_Name.Text = "Lbl_Name";
            // 
            // Lbl_CF_Path
            // 
            this.Lbl_CF_Path.AutoSize = true;
            this.Lbl_CF_Path.Location = new global::System.Drawing.Point(12, 120);
            this.Lbl_CF_Path.Name = "Lbl_CF_Path";
            this.Lbl_CF_Path.Size = new global::System.Drawing.Size(91, 25);
            this.Lbl_CF_Path.TabIndex = 15;
            this.Lbl_CF_Path.Text = "Lbl_Path";
            // 
            // LsBx_Grids
            // 
            this.LsBx_Grids.FormattingEnabled = true;
            this.LsBx_Grids.Location = new global::System.Drawing.Point(12, 196);
            this.LsBx_Grids.Name = "LsBx_Grids";
            this.LsBx_Grids.Size = new global::System.Drawing.Size(190, 129);
            this.LsBx_Grids.TabIndex = 14;
            // 
            // Bttn_Test
            // 
            this.Bttn_Test.Location = new global::System.Drawing.Point(208, 196);
            this.Bttn_Test.Name = "Bttn_Test";
            this.Bttn_Test.Size = new global::System.Drawing.Size(190, 30);
            this.Bttn_Test.TabIndex = 22;
            this.Bttn_Test.Text = "Спрятать \\ Показать Линии Сетки";
            this.Bttn_Test.UseVisualStyleBackColor = true;
            // 
            // Frm_Test
            // 
            this.AutoScaleDimensions = new global::System.Drawing.SizeF(8.0F, 25.0F);
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new global::System.Drawing.Size(604, 332);
            this.Controls.Add(this.Bttn_Test);
            this.Controls.Add(this.LsBx_Grids);
            this.Controls.Add(this.Lbl_CF_Path);
            this.Controls.Add(this.Lbl_CF_Name);
            this.Controls.Add(this.Button6);
            this.Controls.Add(this.Button5);
            this.Controls.Add(this.Button4);
            this.Controls.Add(this.Button3);
            this.Controls.Add(this.Button2);
            this.Controls.Add(this.Button1);
            this.Name = "Frm_Test";
            this.Text = "Frm_Test";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Getter returns the backing field; the setter moves the Click subscription from the old
        /// button to the new one.
        /// </summary>
        internal virtual global::System.Windows.Forms.Button Button1
        {
            get
            {
                return this._Button1;
            }

            // Synchronized locks on the form instance, so two concurrent assignments cannot
            // interleave their detach and attach steps.
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // A new delegate is made on each call; removing it still works because delegates
                // compare equal by target and method, not by instance.
                global::System.EventHandler eventHandler = new global::System.EventHandler(Button1_Click);
                global::System.Windows.Forms.Button button = this._Button1;
                if (button != null)
                {
                    // Detaching first keeps a replaced button from still calling Button1_Click.
                    button.Click -= eventHandler;
                }

                this._Button1 = value;
                button = this._Button1;
                if (button != null)
                {
                    // Assigning null only detaches, and assigning the same button twice detaches
                    // then reattaches, so the handler never runs twice per click.
                    button.Click += eventHandler;
                }
            }
        }

        /// <summary>
        /// Same rewiring as Button1, bound to Button2_Click.
        /// </summary>
        internal virtual global::System.Windows.Forms.Button Button2
        {
            get
            {
                return this._Button2;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                global::System.EventHandler eventHandler = new global::System.EventHandler(Button2_Click);
                global::System.Windows.Forms.Button button = this._Button2;
                if (button != null)
                {
                    button.Click -= eventHandler;
                }

                this._Button2 = value;
                button = this._Button2;
                if (button != null)
                {
                    button.Click += eventHandler;
                }
            }
        }

        /// <summary>
        /// Same rewiring as Button1, bound to Button3_Click, which acts on the selected grid.
        /// </summary>
        internal virtual global::System.Windows.Forms.Button Button3
        {
            get
            {
                return this._Button3;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                global::System.EventHandler eventHandler = new global::System.EventHandler(Button3_Click);
                global::System.Windows.Forms.Button button = this._Button3;
                if (button != null)
                {
                    button.Click -= eventHandler;
                }

                this._Button3 = value;
                button = this._Button3;
                if (button != null)
                {
                    button.Click += eventHandler;
                }
            }
        }

        /// <summary>
        /// Same rewiring as Button1, bound to Button4_Click.
        /// </summary>
        internal virtual global::System.Windows.Forms.Button Button4
        {
            get
            {
                return this._Button4;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                global::System.EventHandler eventHandler = new global::System.EventHandler(Button4_Click);
                global::System.Windows.Forms.Button button = this._Button4;
                if (button != null)
                {
                    button.Click -= eventHandler;
                }

                this._Button4 = value;
                button = this._Button4;
                if (button != null)
                {
                    button.Click += eventHandler;
                }
            }
        }

        /// <summary>
        /// Same rewiring as Button1, bound to Button5_Click.
        /// </summary>
        internal virtual global::System.Windows.Forms.Button Button5
        {
            get
            {
                return this._Button5;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                global::System.EventHandler eventHandler = new global::System.EventHandler(Button5_Click);
                global::System.Windows.Forms.Button button = this._Button5;
                if (button != null)
                {
                    button.Click -= eventHandler;
                }

                this._Button5 = value;
                button = this._Button5;
                if (button != null)
                {
                    button.Click += eventHandler;
                }
            }
        }

        /// <summary>
        /// Same rewiring as Button1, bound to Button6_Click.
        /// </summary>
        internal virtual global::System.Windows.Forms.Button Button6
        {
            get
            {
                return this._Button6;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                global::System.EventHandler eventHandler = new global::System.EventHandler(Button6_Click);
                global::System.Windows.Forms.Button button = this._Button6;
                if (button != null)
                {
                    button.Click -= eventHandler;
                }

                this._Button6 = value;
                button = this._Button6;
                if (button != null)
                {
                    button.Click += eventHandler;
                }
            }
        }

        /// <summary>
        /// The labels and the list box get no event handlers, so their setters only store the
        /// control.
        /// </summary>
        internal virtual global::System.Windows.Forms.Label Lbl_CF_Name
        {
            get
            {
                return this._Lbl_CF_Name;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._Lbl_CF_Name = value;
            }
        }

        internal virtual global::System.Windows.Forms.Label Lbl_CF_Path
        {
            get
            {
                return this._Lbl_CF_Path;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._Lbl_CF_Path = value;
            }
        }

        internal virtual global::System.Windows.Forms.ListBox LsBx_Grids
        {
            get
            {
                return this._LsBx_Grids;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._LsBx_Grids = value;
            }
        }

        /// <summary>
        /// Same rewiring as Button1, bound to Bttn_Test_Click, the grid visibility toggle.
        /// </summary>
        internal virtual global::System.Windows.Forms.Button Bttn_Test
        {
            get
            {
                return this._Bttn_Test;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                global::System.EventHandler eventHandler = new global::System.EventHandler(Bttn_Test_Click);
                global::System.Windows.Forms.Button button = this._Bttn_Test;
                if (button != null)
                {
                    button.Click -= eventHandler;
                }

                this._Bttn_Test = value;
                button = this._Bttn_Test;
                if (button != null)
                {
                    button.Click += eventHandler;
                }
            }
        }

        /// <summary>
        /// Backing fields for the control properties; the attribute maps each field to the property
        /// that must be used to set it, so handlers stay attached.
        /// </summary>
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Button1")]
        private global::System.Windows.Forms.Button _Button1;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Button2")]
        private global::System.Windows.Forms.Button _Button2;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Button3")]
        private global::System.Windows.Forms.Button _Button3;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Button4")]
        private global::System.Windows.Forms.Button _Button4;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Button5")]
        private global::System.Windows.Forms.Button _Button5;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Button6")]
        private global::System.Windows.Forms.Button _Button6;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Lbl_CF_Name")]
        private global::System.Windows.Forms.Label _Lbl_CF_Name;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Lbl_CF_Path")]
        private global::System.Windows.Forms.Label _Lbl_CF_Path;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("LsBx_Grids")]
        private global::System.Windows.Forms.ListBox _LsBx_Grids;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Bttn_Test")]
        private global::System.Windows.Forms.Button _Bttn_Test;

        /// <summary>
        /// Both Revit objects are stored before the form can be shown, because Load and the click
        /// handlers read them.
        /// </summary>
        public Frm_Test(Autodesk.Revit.DB.Document _Rvt_Doc, Autodesk.Revit.UI.UIApplication _Rvt_UIApp)
        {
            // Load fires only when the form is shown, after the constructor, so Rvt_Doc is already
            // set when Frm_Load runs.
            this.Load += Frm_Test_Load;

            Rvt_Doc = _Rvt_Doc;
            // InitializeComponent assigns the controls through their properties, which attaches
            // the Click handlers.
            InitializeComponent();

            Rvt_UIApp = _Rvt_UIApp;

            return;
        }

        /// <summary>
        /// Set once in the constructor and used by every handler for queries and transactions.
        /// </summary>
        private Autodesk.Revit.DB.Document Rvt_Doc;

        private Autodesk.Revit.UI.UIApplication Rvt_UIApp;

        private void Button4_Click(object sender, System.EventArgs e)
        {
            
            return;
        }

        private void Button5_Click(object sender, System.EventArgs e)
        {
        }

        private void Button6_Click(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// The list is filled before the labels are set; the two steps read different sources and
        /// do not depend on each other.
        /// </summary>
        private void Frm_Test_Load(object sender, System.EventArgs e)
        {
            Frm_Load();

            Lbl_Update();

            return;
        }

        /// <summary>
        /// Button1 and Button2 start disabled in the designer, as Button5 and Button6 do.
        /// </summary>
        private void Button1_Click(object sender, System.EventArgs e)
        {
        }

        private void Button2_Click(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Makes the axis family of the grid chosen in the list (Cls_Axis.Grid_modify), then shows it in the labels.
        /// </summary>
        private void Button3_Click(object sender, System.EventArgs e)
        {
            // The as-cast gives null when nothing is selected or the item is of another type, and
            // the click then does nothing.
            Mdl_Axis.GridListItem item = LsBx_Grids.SelectedItem as Mdl_Axis.GridListItem;
            if (item == null) return;

            // familyId starts null and is passed by ref so Grid_modify can fill it.
            Autodesk.Revit.DB.ElementId familyId = null;
            new Cls_Axis().Grid_modify(Rvt_Doc, Rvt_UIApp, item.Obj_Elm.Id, ref familyId);

            // The labels are read again from Mdl_Axis, so they show whatever state Grid_modify
            // left there.
            Lbl_Update();
        }

        /// <summary>
        /// Hides the grid lines in the active view while any of them shows, else shows them all again.
        /// </summary>
        private void Bttn_Test_Click(object sender, System.EventArgs e)
        {
            // The same view is used both to test visibility and to hide or unhide, so the toggle
            // acts on what the user sees.
            Autodesk.Revit.DB.View view = Rvt_Doc.ActiveView;
            global::System.Collections.Generic.List<Autodesk.Revit.DB.ElementId> grids = new global::System.Collections.Generic.List<Autodesk.Revit.DB.ElementId>();
            bool anyShown = false;
            foreach (Autodesk.Revit.DB.Element grid in new Autodesk.Revit.DB.FilteredElementCollector(Rvt_Doc).OfClass(typeof(Autodesk.Revit.DB.Grid)))
            {
                grids.Add(grid.Id);
                // anyShown turns true once any grid is visible. For example, with three grids
                // where one is hidden and two show, anyShown is true and all three get hidden.
                // With all three hidden, all three are unhidden.
                anyShown |= !grid.IsHidden(view);
            }
            // With no grids in the document, the method returns before any transaction is opened.
            if (grids.Count == 0) return;

            // Revit requires an open transaction to change the view. The button text is used as
            // the transaction name, and the using block disposes the transaction even if a call
            // throws.
            using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(Rvt_Doc, Bttn_Test.Text))
            {
                transaction.Start();
                if (anyShown)
                    view.HideElements(grids);
                else
                    view.UnhideElements(grids);
                // The commit makes the hide or unhide take effect in the document.
                transaction.Commit();
            }
        }

        /// <summary>
        /// Lists the document's grids.
        /// </summary>
        private void Frm_Load()
        {
            // Clearing first keeps repeated loads from listing a grid twice.
            LsBx_Grids.Items.Clear();
            foreach (Autodesk.Revit.DB.Element grid in new Autodesk.Revit.DB.FilteredElementCollector(Rvt_Doc).OfClass(typeof(Autodesk.Revit.DB.Grid)))
            {
                // Each item keeps the grid element and the document, and Button3 later reads the
                // element's Id from it.
                LsBx_Grids.Items.Add(new Mdl_Axis.GridListItem(grid, Rvt_Doc));
            }
        }

        /// <summary>
        /// Shows the current axis family and the default path it is made from.
        /// </summary>
        private void Lbl_Update()
        {
            // Both values come from Mdl_Axis's static members, so they reflect any change made
            // elsewhere since the last call.
            Lbl_CF_Name.Text = Mdl_Axis.Axis_Cur.Ax_AltName;
            Lbl_CF_Path.Text = Mdl_Axis.Str_DefPath;
        }
    }
}
