/*
 * Lets the user build a list of grid elements for a Revit document and pick one from it. The
 * constructor stores the candidate elements and the document; on Load the captions are translated
 * and the list box is filled from names held by the Mdl_ChooseGrid Rgs_ helpers. Each name is
 * matched against the candidate list, and matched elements are removed from it. Add, Delete and Ok
 * then keep those stored names in step with the list box, and OkFlag reports whether Ok was
 * pressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Cls_ErrorLog;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using MultiLan;
using WindowLocationProviderNS;

namespace Cls_ChooseGrid
{
	public partial class Frm_ChooseFamily : System.Windows.Forms.Form
	{
		/// <summary>
		/// lst is kept by reference as symlst, so removals made while loading change the caller's
		/// list. _Bln_Ok stays false unless Btn_Ok_Click runs.
		/// </summary>
		public Frm_ChooseFamily(List<Element> lst, Document _dbDocument1, Autodesk.Revit.ApplicationServices.Application _application1, UIApplication _uiApplication1)
		{
			Load += frmGridType_Load;
			MeName = "Frm_ChooseFamily/";
			InitializeComponent();

			Bln_IsError = true;
			_Bln_Ok = false;
			Log = new Cls_ErrorLog.Cls_ErrorLog(true, MeName, ProductName, ProductVersion, false, "");

			_currentDBViewId = null;
			_dbDocument = null;
			_application = null;

			FolderPath = "";
			Main_Doc = null;
			btValidationAreaForward = false;
			balidationAreaBackward = false;

			symlst = lst;


			_dbDocument = _dbDocument1;
			_uiApplication = _uiApplication1;
			_application = _application1;
			Main_Doc = _dbDocument1;
		}


		private void Btn_Add_Click(object sender, System.EventArgs e)
		{
			frmChooseFamily frmFamSyst = new frmChooseFamily(symlst, Main_Doc);
			frmFamSyst.Location = WindowLocationProviderNS.WindowLocationProvider.GetLocationPoint(_uiApplication);
			// Nothing is added unless the picker returns OK with a non-null elId.
			if (frmFamSyst.ShowDialog() != DialogResult.OK || frmFamSyst.elId is null)
			{
				return;
			}

			var el = Main_Doc.GetElement(frmFamSyst.elId);

			if (el is null)
			{
				Interaction.MsgBox("Erreur dans frmFamSyst.", MsgBoxStyle.OkOnly | MsgBoxStyle.Critical, "Choix grille");
				return;
			}

			string name = el.Name;
			// Duplicates are found by the element's Name text, not by element id.
			if (LsBx_ChooseFamily_Exist_Item(LsBx_ChooseGrid, name))
			{
				Interaction.MsgBox("Cette grille est déjà dans la liste.", MsgBoxStyle.OkOnly | MsgBoxStyle.Exclamation, "Choix grille");
				return;
			}

			var lbTp = new Mdl_ChooseGrid.ListBoxGridType(el, Main_Doc, true);
			this.LsBx_ChooseGrid.Items.Add(lbTp);
			// Selecting the new last item makes it the current choice, as if the user had clicked
			// it.
			LsBx_ChooseGrid.SelectedItem = LsBx_ChooseGrid.Items[LsBx_ChooseGrid.Items.Count - 1];

			Mdl_ChooseGrid.Rgs_Add(name);
		}

		private void Btn_Delete_Click(object sender, System.EventArgs e)
		{
			if (LsBx_ChooseGrid.SelectedItem != null)
			{
				// The stored name is removed before the item, because the item's ToString is the
				// key used to find it.
				Mdl_ChooseGrid.Rgs_Remove(LsBx_ChooseGrid.SelectedItem.ToString());
				if (LsBx_ChooseGrid.Items.Count > 0)
				{
					LsBx_ChooseGrid.Items.Remove(LsBx_ChooseGrid.SelectedItem);
				}
			}
		}

		private void Btn_Ok_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (LsBx_ChooseGrid.SelectedItem != null)
				{
					var SelectedItem = (Mdl_ChooseGrid.ListBoxGridType)LsBx_ChooseGrid.SelectedItem;
					// This runs only when an item is selected, but _Bln_Ok below is set either
					// way; on an exception the error is logged and the form still closes.
					Mdl_ChooseGrid.Rgs_Add(LsBx_ChooseGrid.SelectedItem.ToString(), "Std_GrTpName");
					Mdl_ChooseGrid.Rgs_Add("Std_Grids", "Pg_CurrChoice");
				}
				_Bln_Ok = true;
			}
			catch (Exception ex)
			{
				Log.AddError(ex, MeName + "Btn_Ok_Click");
			}

			Close();
		}

		private void Btn_Cancel_Click(object sender, System.EventArgs e)
		{
			// Closing this way leaves _Bln_Ok false, so OkFlag reports a cancel.
			Close();
		}

		private void frmGridType_Load(object sender, System.EventArgs e)
		{
			// Label
			Text = LocalMultiLan.Instance.Translate("Choisir les grilles");

			// On traduit
			GrBx_ChooseFamily.Text = LocalMultiLan.Instance.Translate("Choix grille");
			Btn_Add.Text = LocalMultiLan.Instance.Translate("Ajouter grille");
			Btn_Ok.Text = LocalMultiLan.Instance.Translate("Ok");
			Btn_Cancel.Text = LocalMultiLan.Instance.Translate("Annuler");
			// Frm_Load runs after the other captions are set, and the delete caption is set after
			// it returns.
			Frm_Load();
			Btn_Delete.Text = LocalMultiLan.Instance.Translate("Supprimer");
		}
		private bool Frm_Load()
		{
			bool Bln_Answer = false;
			try
			{
				_elementHostWPF.Enabled = false;
				// A property cannot be passed by ref, so the list box goes through a local and
				// back. Reassigning the same box through its setter detaches and reattaches
				// SelectedIndexChanged, leaving one subscription.
				var _LsBx = LsBx_ChooseGrid;
				Bln_Answer = LsBx_ChooseGrid_Add_Rgs(ref _LsBx, "ChoixGrille");
				LsBx_ChooseGrid = _LsBx;
				_cbViews.Visible = false;
				_elementHostWPF.Visible = false;
				Log.AddMessage("Nombre de grilles : " + Conversions.ToString(LsBx_ChooseGrid.Items.Count), MeName + "frmGridType_Load");

				_cbViews.Enabled = false;

				var _LsBx1 = LsBx_ChooseGrid;
				Bln_Answer = LsBx_ChooseGrid_ActiveItem(ref _LsBx1);
				LsBx_ChooseGrid = _LsBx1;
			}
			catch (Exception ex)
			{
				Log.AddError(ex, MeName + "frmGridType_Load");
			}

			return Bln_Answer;
		}

		private bool LsBx_ChooseGrid_ActiveItem(ref ListBox _LsBx)
		{
			bool LsBx_ChooseGrid_ActiveItem = default;
			bool Bln_Answer = false;
			String Str_ListGrTp_ActivName = "";
			try
			{
				// If no active name can be read, the method returns false at once and no item is
				// selected.
				Bln_Answer = Mdl_ChooseGrid.Rgs_Get(ref Str_ListGrTp_ActivName, "Pb_with_Item");

				if (Bln_Answer == false)
				{
					return LsBx_ChooseGrid_ActiveItem;
				}

				// Item
				if (_LsBx.Items.Count > 0)
				{
					int Int_Index;
					// The loop does not stop at a match, so with two equal names the last one ends
					// up selected.
					for (Int_Index = 0; Int_Index <= _LsBx.Items.Count - 1; Int_Index++)
					{
						// The comparison is binary, so "Grid A" and "grid a" do not match.
						if (Operators.CompareString(_LsBx.Items[Int_Index].ToString(), Str_ListGrTp_ActivName, false) == 0)
						{
							// Trouvé !!
							_LsBx.SelectedIndex = Int_Index;
						}
					}
				}

				Bln_Answer = true;
			}
			catch (Exception ex)
			{
				Log.AddError(ex, MeName + "LsBx_ChooseGrid_ActiveItem/");
			}

			LsBx_ChooseGrid_ActiveItem = Bln_Answer;
			return LsBx_ChooseGrid_ActiveItem;
		}
		private bool LsBx_ChooseGrid_Add_Rgs(ref ListBox _LsBx, string Str_GrTp_Name_Def)
		{
			bool Bln_Answer = false;
			List<string> ListGrTp_Lst;
			String Str_ListGrTp_Name;
			String Str_CurName;

			// Liste de type de grille
			try
			{
				ListGrTp_Lst = new List<string>();
				// Stored names set the order of the list box; each name adds at most one element.
				Bln_Answer = Mdl_ChooseGrid.Rgs_Fill_Values(ref ListGrTp_Lst);
				if (Bln_Answer)
				{
					Str_ListGrTp_Name = "";
					foreach (string _Str_ListGrTp_Name in ListGrTp_Lst)
					{
						Str_ListGrTp_Name = _Str_ListGrTp_Name;
						foreach (Element lSymbol in symlst)
						{
							if (lSymbol is null)
							{
								// A null entry gets a placeholder name so the comparison below
								// does not throw.
								Str_CurName = "Element vide";
							}
							else
							{
								Str_CurName = lSymbol.Name.ToString();
							}
							if (Operators.CompareString(Str_ListGrTp_Name, Str_CurName, false) == 0)
							{
								// Trouve le type
								var lbTp = new Mdl_ChooseGrid.ListBoxGridType(lSymbol, Main_Doc, true);
								LsBx_ChooseGrid.Items.Add(lbTp);
								// The break is required: removing from symlst inside its own
								// foreach would make the next MoveNext throw. The removal also
								// keeps a listed grid out of the list that Btn_Add passes to the
								// picker.
								symlst.Remove(lSymbol);
								break;
							}
						}
					}
				}
				// The method returns true even when no names were read; it returns false only if
				// an exception occurs.
				Bln_Answer = true;
			}
			catch (Exception ex)
			{
				Log.AddError(ex, MeName + "LsBx_ChooseGrid_Add_Rgs/");
			}

			return Bln_Answer;
		}

		private bool LsBx_ChooseFamily_Exist_Item(ListBox _lb, string _Name)
		{
			bool Bln_Answer = false;
			System.Collections.IEnumerator EnumLstBox = null;
			try
			{
				EnumLstBox = _lb.Items.GetEnumerator();
				while (EnumLstBox.MoveNext())
				{
					// A case-sensitive exact match on each item's ToString decides existence; an
					// empty list box gives false.
					if (Operators.CompareString(RuntimeHelpers.GetObjectValue(EnumLstBox.Current).ToString(), _Name, false) == 0)
					{
						// match existency!
						Bln_Answer = true;
						break;
					}
				}
			}
			finally
			{
				(EnumLstBox as IDisposable)?.Dispose();
			}

			return Bln_Answer;
		}

		private void LsBx_ChooseFamily_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (Information.IsNothing((Mdl_ChooseGrid.ListBoxGridType)LsBx_ChooseGrid.SelectedItem) && LsBx_ChooseGrid.Items.Count > 0)
			{
				var SelectedItem = (Mdl_ChooseGrid.ListBoxGridType)LsBx_ChooseGrid.Items[0];
			}
		}
	}
}
