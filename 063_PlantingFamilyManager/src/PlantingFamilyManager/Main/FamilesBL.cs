/*
 * Edits planting families in a Revit project and keeps a temporary preview copy of the family in
 * sync with the original. UpdateFamilyGeometry is the main path. It opens the preview family for
 * editing, deletes or hides 3D and nested geometry, then loads generated, prepared and
 * filled-region families into it as nested instances with visibility values. It then loads the
 * edited family back into the project and saves it to the temp path.
 * CreateTemporaryPreviewCopyOfSelectedFamily must run first, because it fills the
 * EnvRecoveryStorage that later calls read: the preview symbol id and the temp file path. The
 * shared EnvAddedGraphics list collects names of loaded and nested families, which later steps
 * read to size filled regions and to strip nested geometry.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using PlantingFamilyManager.Common;
using PlantingFamilyManager.Entities;
using PlantingFamilyManager.Handlers;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PlantingFamilyManager.Main
{
	/// <summary>
	/// Has no instance state, only constant parameter ids; every method works on the Document and
	/// Env objects the caller passes in.
	/// </summary>
	public static class FamilesBL
	{
		/// <summary>
		/// Raw BuiltInParameter value read from a family; EditFamilyName forces it to 3 on the
		/// edited family, and generated RPC families get 4.
		/// </summary>
		private const BuiltInParameter FamilyPlacementParameter = (BuiltInParameter)(-1005196);
		/// <summary>
		/// Family parameter that receives the RPC item's RpcId in a newly created family document.
		/// </summary>
		private const BuiltInParameter RpcParameter = (BuiltInParameter)(-1005195);
		/// <summary>
		/// Looked up on both a nested symbol and the host FamilyManager so that the two can be
		/// associated; nothing happens if either lookup is null.
		/// </summary>
		private const BuiltInParameter MaterialIdParameter = (BuiltInParameter)(-1005193);
		/// <summary>
		/// Integer visibility value read and written on elements and nested instances; the numbers
		/// come from RevitElementVisibilityUtils and are not built here.
		/// </summary>
		private const BuiltInParameter VisibilityParameter = (BuiltInParameter)(-1001808);

		/// <summary>
		/// Updates Family Geometry.
		/// </summary>
		public static void UpdateFamilyGeometry(
			Document doc,
			EnvRecoveryStorage recoveryStorage,
			EnvFamilyGeometriesForCombineCollection envFamilyGeometriesForCombineCollection,
			List<EnvAddedGraphics> addedGraphicsFamilies)
		{
			Document familyDoc = null;

			// Each flag is true when any item in the list has that mode; an empty list leaves all
			// three false.
			bool toCombineIsForMaterial = envFamilyGeometriesForCombineCollection.ToCombineList.Any(x => x.IsForMaterial);
			bool toCombineIs2D = envFamilyGeometriesForCombineCollection.ToCombineList.Any(x => x.IsFor2D);
			bool toCombineIsNone = envFamilyGeometriesForCombineCollection.ToCombineList.Any(x => x.IsNoneItem);

			// The preview symbol must exist: a failed cast gives null and the next line would
			// throw.
			FamilySymbol symbolForPreview = doc.GetElement(recoveryStorage.SymbolIdForPreview) as FamilySymbol;

			string symbolForPreviewName = symbolForPreview.Name;
			// EditFamily opens a separate family document, which is closed either after SaveAs
			// below or by Close(false) in the else branch.
			familyDoc = doc.EditFamily(symbolForPreview.Family);

			// IsCanvon already deletes the matching nested instances inside familyDoc; when it
			// finds any, the flag also forces needToEditFamily true, so that deletion is saved.
			bool isCanvon = IsCanvon(familyDoc);


			// Example: a list holding only None items, with no filled region, no matching nested
			// instances and no symbol size set, gives false, and the family document is closed
			// unchanged.
			bool needToEditFamily = toCombineIsForMaterial || toCombineIs2D || envFamilyGeometriesForCombineCollection.FilledRegionCustom != null || isCanvon || envFamilyGeometriesForCombineCollection.IsSymbolSizeSetted;
			if (needToEditFamily)
			{
				// Only 2D mode touches the current type and the placement parameter.
				bool needToEditFamilyName = toCombineIs2D;
				if (needToEditFamilyName)
				{
					EditFamilyName(familyDoc, symbolForPreviewName);
				}
				////
				//get ids of any 3D --> Delete/Hide
				List<ElementId> elementsIdsN3D = GetNon3D(familyDoc, false);
				////
				//get any linked elements by Symbol and Family  --> Delete/UnHide
				List<ElementId> linkedIs3D = GetLinkedIs3D(familyDoc, elementsIdsN3D);
				////

				using (TransactionGroup tg1 = new TransactionGroup(familyDoc))
				{
					// The group gathers every transaction started on familyDoc below into one undo
					// step, which Assimilate merges at the end.
					tg1.Start("UpdateIn Doc");

					#region set visibility property for 3d/2d/fillregion
					////Delete/Hide 3D geometry
					using (Transaction transaction = new Transaction(familyDoc))
					{
						// Both deletions share one transaction, and each has its own try so that a
						// failed first delete does not skip the second.
						transaction.Start("transaction_1");
						try
						{
							// Evaluates true exactly when a material item is present, because the
							// filled-region term also needs that flag.
							bool needToHide_RemoveGeometry = toCombineIsForMaterial || envFamilyGeometriesForCombineCollection.FilledRegionCustom != null && toCombineIsForMaterial;
							if (needToHide_RemoveGeometry)
							{
								// Deletes elements that are hidden in the {3D} view and are not in
								// the visible-3D list.
								familyDoc.Delete(linkedIs3D);
							}
						}
						catch(Exception)
						{
						}

						try
						{
							bool needToHide_3DGeometry = toCombineIs2D;
							if (needToHide_3DGeometry)
							{
								// In 2D mode, deletes the elements that GetNon3D reported as
								// visible 3D geometry.
								familyDoc.Delete(elementsIdsN3D);
							}
						}
						catch (Exception)
						{
						}

						// Commits whatever deletions succeeded; exceptions from either delete are
						// swallowed.
						transaction.Commit();
					}
					////
					#endregion
					////

					////get elements for combine
					elementsIdsN3D = GetNon3D(familyDoc, false);
					// Both lists are rebuilt after the deletions, so the steps below see only
					// surviving ids.
					linkedIs3D = GetLinkedIs3D(familyDoc, elementsIdsN3D);

					////collect space added visual styles
					SetSpaceGraphicsImages(familyDoc, addedGraphicsFamilies, linkedIs3D);

					////remove geometry from nested families
					RemoveGeometryFromNestedFamilies(familyDoc, linkedIs3D);

					////Visibility for geometry (3D)
					////if 3D (true) -> show geometry, if 2D (false) -> hide geometry
					if (!toCombineIs2D)
					{
						#region set visibility property for 3d/2d/fillregion

						// Geometry is made visible only when no None item exists and there is a
						// material item or a custom filled region.
						bool needToShowGeometry = !toCombineIsNone && (toCombineIsForMaterial || envFamilyGeometriesForCombineCollection.FilledRegionCustom != null);

						if (needToShowGeometry)
						{
							using (Transaction t = new Transaction(familyDoc))
							{
								t.Start("transaction_1");

								// Applies the "true" visibility value to every visible 3D element
								// whose current value is non-zero.
								SetVisibilityOnGeometryElements(familyDoc, elementsIdsN3D, true);

								t.Commit();
							}
						}
						else
						{
							// Example: a None item is present, 3 visible 3D elements remain and
							// none are hidden, so those 3 get the "false" visibility value.
							bool need2DPathHideCreatedAsVisivleIn3D = (toCombineIsNone || isCanvon) && elementsIdsN3D.Any() && !linkedIs3D.Any();

							if (need2DPathHideCreatedAsVisivleIn3D)
							{
								using (Transaction t = new Transaction(familyDoc))
								{
									t.Start("transaction_1");

									SetVisibilityOnGeometryElements(familyDoc, elementsIdsN3D, false);

									t.Commit();
								}
							}
						}
						#endregion
					}
					////

					////Prepare existing or create new and combine THEN set visibility
					foreach (EnvFamilyGeometriesForCombine envFamilyGeometriesForCombine in envFamilyGeometriesForCombineCollection.ToCombineList)
					{
						// None items are skipped. RPC items build a new family from the template;
						// the other items load the family file at their RfaPath.
						if (!envFamilyGeometriesForCombine.IsNoneItem)
						{
							if (envFamilyGeometriesForCombine.IsRPC)
							{
								PrepareForCombineVisibilityAndCombine(familyDoc, envFamilyGeometriesForCombine, addedGraphicsFamilies, toCombineIsForMaterial, envFamilyGeometriesForCombineCollection, linkedIs3D);
							}
							else
							{
								PrepareForCombineVisibilityAndCombine(familyDoc, envFamilyGeometriesForCombine, envFamilyGeometriesForCombineCollection.IsSymbolSizeSetted, addedGraphicsFamilies, toCombineIsForMaterial, envFamilyGeometriesForCombineCollection, linkedIs3D);
							}
						}
					}
					////

					//for filled region geometry
					if (envFamilyGeometriesForCombineCollection.FilledRegionCustom != null)
					{
						// Runs after every list item, so addedGraphicsFamilies already holds the
						// names recorded by those loads, which the height lookup in this overload
						// reads.
						PrepareForCombineVisibilityAndCombine(familyDoc, envFamilyGeometriesForCombineCollection.FilledRegionCustom, symbolForPreview, envFamilyGeometriesForCombineCollection.IsSymbolSizeSetted, envFamilyGeometriesForCombineCollection.SymbolSize, addedGraphicsFamilies);
					}

					// Merges the group's transactions into a single undo step in familyDoc.
					tg1.Assimilate();
				}

				////Load Family into project
				Family loaded_Family = null;
				try
				{
					// Loads the edited family into the project first, then saves a copy over the
					// temp path so that ReloadPreviewFamily can restore this state.
					loaded_Family = familyDoc.LoadFamily(doc, new FamilyLoadOption());

					SaveAsOptions options = new SaveAsOptions();
					options.OverwriteExistingFile = true;
					options.MaximumBackups = 1;
					// Overwrites the earlier temp file and keeps at most one backup.
					familyDoc.SaveAs(recoveryStorage.PathForFamilyInTemp, options);
					familyDoc.Close();

				}
				catch (Exception)
				{
				}
				finally
				{
					// Exceptions from loading, saving or closing are swallowed; the active view is
					// refreshed only when the load returned a family.
					if (loaded_Family != null)
					{
						UIDocument uidoc = new UIDocument(doc);
						uidoc.RefreshActiveView();
					}
				}
			}
			else
			{
				// No edit was needed, so the family document is closed without saving.
				familyDoc.Close(false);
			}
		}

		/// <summary>
		/// Collects the family names of nested instances among the given ids and appends them as
		/// one EnvAddedGraphics entry with Existing2DSymbols.
		/// </summary>
		private static void SetSpaceGraphicsImages(Document familyDoc, List<EnvAddedGraphics> addedGraphicsFamilies, List<ElementId> is3DIds)
		{
			// Created lazily, so no entry is appended when no id resolves to an instance with a
			// symbol and family.
			List<string> addedGraphicsForFamily = null;

			foreach (ElementId id in is3DIds)
			{
				Element element = familyDoc.GetElement(id);

				if (element is FamilyInstance instance)
				{
					if (instance.Symbol != null)
					{
						if (instance.Symbol.Family != null)
						{
							if (addedGraphicsForFamily == null)
							{
								addedGraphicsForFamily = new List<string>();
							}

							addedGraphicsForFamily.Add(instance.Symbol.Family.Name);
						}
					}
				}
			}

			if (addedGraphicsForFamily != null)
			{
				// Example: two instances of the same nested family give a single name.
				addedGraphicsForFamily = addedGraphicsForFamily.Distinct().ToList();

				addedGraphicsFamilies.Add(new EnvAddedGraphics() { Existing2DSymbols = addedGraphicsForFamily });
			}
		}

		/// <summary>
		/// Deletes every nested instance whose family name contains CommonData.Canvon, and reports
		/// whether any were found.
		/// </summary>
		private static bool IsCanvon(Document a)
		{
			Transaction t;

			bool isCanvon = false;

			////find any not 3d elements
			FilteredElementCollector collector = new FilteredElementCollector(a);
			// Null Symbol or Family entries are filtered out before the name is read.
			List<ElementId> canvonsIds = collector.OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(x => x.Symbol != null).Where(y => y.Symbol.Family != null).Where(z => z.Symbol.Family.Name.Contains(CommonData.Canvon)).Select(instance => instance.Id).ToList();


			bool needToDelete = canvonsIds.Any();
			if (needToDelete)
			{
				// Set as soon as matches are found, so the result is true even if the deletion
				// below throws.
				isCanvon = true;
				t = new Transaction(a);
				try
				{
					t.Start("trasaction_1");
					try
					{
						// A failed delete is swallowed and the transaction is still committed.
						a.Delete(canvonsIds);
					}
					catch (Exception)
					{
					}


					t.Commit();
				}
				finally
				{
					t.Dispose();
				}
			}

			return isCanvon;
		}

		/// <summary>
		/// Get ids of any 3D.
		/// </summary>
		private static List<ElementId> GetNon3D(Document a, bool needIsVisible)
		{
			View view;
			Options opt;

			// Collects elements visible in the {3D} view whose geometry Is3D reports as 3D.
			List<ElementId> elementsIdsN3D = new List<ElementId>();
			// Needs a view named exactly {3D}; First throws InvalidOperationException when the
			// family document has none.
			FilteredElementCollector collector = new FilteredElementCollector(a);
			////Get our 3d view
			view = collector.OfClass(typeof(View)).Cast<View>().Where(x => x.Name.Equals("{3D}")).First();

			// This collector is scoped to the {3D} view, so HiddenInView below is judged for that
			// view.
			FilteredElementCollector collector2 = new FilteredElementCollector(a, view.Id);
			////exlude ElementTypes
			ICollection<Element> elements = collector2.WhereElementIsNotElementType().Where(x => x.HiddenInView == false).Where(y => !(y.Category is null)).ToList();

			opt = null;
			// True makes the geometry include non-visible objects; the nested-family cleanup
			// methods pass true, and UpdateFamilyGeometry passes false.
			bool need_IncludeNonVisibleObjects = needIsVisible;
			if (need_IncludeNonVisibleObjects)
			{
				////Prepare options
				opt = new Options()
				{
					View = view,
					IncludeNonVisibleObjects = true
				};
			}
			else
			{
				////Prepare options
				opt = new Options()
				{
					View = view
				};
			}

			// Only elements that are not types, not hidden in the view, and have a category reach
			// this loop.
			foreach (Element element in elements)
			{
				bool is3D = false;

				// Geometry is taken in the context of the {3D} view; elements with null geometry
				// count as not 3D.
				GeometryElement geometryElement = element.get_Geometry(opt);

				if (geometryElement != null)
				{
					is3D = Is3D(geometryElement);
				}

				if (is3D)
				{
					elementsIdsN3D.Add(element.Id);
				}
			}

			return elementsIdsN3D;
		}

		/// <summary>
		/// Determines if Linked Is3 d.
		/// </summary>
		private static List<ElementId> GetLinkedIs3D(Document a, List<ElementId> e)
		{
			////find any linked elements by Symbol and Family
			List<ElementId> linkedIs3D = new List<ElementId>();
			// Returns elements hidden in the {3D} view that have a category, minus the ids in e.
			FilteredElementCollector collector = new FilteredElementCollector(a);
			////we need exactly 3d view
			View view = collector.OfClass(typeof(View)).Cast<View>().Where(x => x.Name.Equals("{3D}")).First();

			FilteredElementCollector collector2 = new FilteredElementCollector(a, view.Id);
			////include hidden, - not to Set to visual parameters
			ICollection<Element> hiddenelements = collector2.WhereElementIsNotElementType().Where(y => y.HiddenInView == true).Where(w => w.Category != null).ToList();

			// Example: hidden ids {5, 7} with e = {7} give {5}.
			IEnumerable<ElementId> collecctedLinked = hiddenelements.Select((hiddenelement) => (hiddenelement.Id));

			linkedIs3D = collecctedLinked.Except(e).ToList();

			return linkedIs3D;
		}

		/// <summary>
		/// Edit/Set Family Name.
		/// </summary>
		private static void EditFamilyName(Document a, string symbolForPreviewName)
		{

			// Picks the preview type as current and forces the placement parameter, all inside one
			// transaction.
			using (Transaction transaction = new Transaction(a))
			{
				transaction.Start("transaction_1");
				try
				{
					// With more than one type, the current type becomes the one whose name equals
					// the preview symbol name; a single type is left as is.
					if (a.FamilyManager.Types.Size > 1)
					{
						a.FamilyManager.CurrentType = a.FamilyManager.Types
							.Cast<FamilyType>()
							.Where(x => x.Name.Equals(symbolForPreviewName))
							.FirstOrDefault();
					}

					Family f = a.OwnerFamily;
					if (f != null)
					{
						Parameter parameter = f.get_Parameter(FamilyPlacementParameter);
						if (parameter != null)
						{
							// Writes 3 only when the stored value differs.
							if (!(parameter.AsInteger() == 3))
							{
								parameter.Set(3);
							}
						}
					}
					////other data not necessary, no need to "re"set
					transaction.Commit();
				}
				finally
				{
					transaction.Dispose();
				}
			}
		}

		/// <summary>
		/// Set Visibility On Geometries.
		/// </summary>
		private static void SetVisibilityOnGeometryElements(Document a, List<ElementId> ids, bool isTrue)
		{
			////Parameters and visibility
			foreach (ElementId id in ids)
			{
				// Ids that no longer resolve are skipped.
				Element element = a.GetElement(id);
				if (element != null)
				{
					Parameter par = element.get_Parameter(VisibilityParameter);
					if (par != null)
					{
						int visibilityNumber = par.AsInteger();

						// A value of 0 is left untouched; any other value is decoded into a tuple
						// and re-encoded for the requested state.
						if (visibilityNumber != 0)
						{
							(bool isCanonPath, bool isSurfacePath, bool isRectangular) visibilityData = RevitElementVisibilityUtils.GetVisibilityFromMagicNumber(visibilityNumber);

							// isTrue selects the visible or hidden variant of the decoded flags.
							int visibilityParam = RevitElementVisibilityUtils.GetVisibilityParameterValue(visibilityData, isTrue);

							par.Set(visibilityParam);
						}
					}
				}
			}
		}

		/// <summary>
		/// Determines whether is 3 d.
		/// </summary>
		private static bool Is3D(GeometryElement geometryElement)
		{
			// Any non-solid object (curve, mesh, point and so on) sets the flag; solids set it
			// only when they have volume or area.
			bool is3D = false;

			foreach (GeometryObject obj in geometryElement)
			{
				if (obj is GeometryInstance instance)
				{
					// A nested instance replaces the flag with its own recursive result, so a
					// later instance can reset an earlier true.
					is3D = Is3D(instance.SymbolGeometry);
				}
				else if (obj is Solid solid)
				{
					// A solid with zero volume and zero surface area leaves the flag unchanged.
					bool isValid = solid.Volume != 0 || solid.SurfaceArea != 0;
					if (isValid)
					{
						is3D = true;
					}
				}
				else
				{
					is3D = true;
				}
			}

			return is3D;
		}

		/// <summary>
		/// Creates the level based family.
		/// </summary>
		public static ElementId CreateLevelBasedFamily(Document doc, ElementId symbolId, XYZ placementPoint)
		{
			// Returns null when the id is not a FamilySymbol or the document has no levels; both
			// Activate and NewFamilyInstance change the document, so the caller needs an open
			// transaction.
			FamilySymbol fSymbol = doc.GetElement(symbolId) as FamilySymbol;

			if (fSymbol == null)
			{
				return null;
			}

			//Ensure family symbol is activated
			if (!fSymbol.IsActive)
			{
				fSymbol.Activate();
			}

			//Set the level for family instance. Get the lowest level in the document
			Level baseLevel = new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().OrderBy(x => x.Elevation).FirstOrDefault();

			if (baseLevel == null)
			{
				return null;
			}

			//create the family instance
			FamilyInstance fInstance = doc.Create.NewFamilyInstance(placementPoint, fSymbol, baseLevel, StructuralType.NonStructural);

			//return the family instance id
			return fInstance.Id;
		}


		/// <summary>
		/// Get Point for preview furthest from any existed objects in model 
		/// </summary>
		public static XYZ GetFarPoint(Document doc)
		{
			//far point
			XYZ farPoint = new XYZ(999, 999, 0);
			//determine outline around farPoint
			Outline outLine = new Outline(farPoint.Add(new XYZ(-100, -100, -100)), farPoint.Add(new XYZ(100, 100, 100)));

			// The box runs from (899, 899, -100) to (1099, 1099, 100) around the first candidate
			// point.
			IList<Element> elementsInOutline = new FilteredElementCollector(doc)
												.WherePasses(new BoundingBoxIntersectsFilter(outLine))
												.ToElements();

			//if there elements in the farPoint
			if (elementsInOutline.Count > 0)
			{
				//Try it from other point
				farPoint = new XYZ(-999, -999, 0);
			}

			// When the first box holds elements, (-999, -999, 0) is returned without checking that
			// it is empty.
			return farPoint;
		}

		/// <summary>
		/// Determines if valid Family Name.
		/// </summary>
		public static bool IsValidFamilyName(Document doc, string newFamilyName, out bool familyNameTheSame)
		{
			familyNameTheSame = false;

			// A name passes only if NamingUtils accepts it and it is non-empty.
			bool isValidFamilyName = Autodesk.Revit.DB.NamingUtils.IsValidName(newFamilyName) && !string.IsNullOrEmpty(newFamilyName);
			if (isValidFamilyName)
			{
				FilteredElementCollector fec = new FilteredElementCollector(doc);
				// Equals is case-sensitive, so a name that differs only in case is not treated as
				// a clash.
				bool isAnyFamilyWithTheSameName = fec.OfClass(typeof(Family)).Cast<Family>().Any(x => x.Name.Equals(newFamilyName));
				if (isAnyFamilyWithTheSameName)
				{
					familyNameTheSame = true;
					return false;
				}
				else
				{
					return true;
				}
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Determines if valid type name.
		/// </summary>
		public static bool IsValidTypeName(Document doc, ElementId sourceTypeId, string newTypeName, out bool typeNameTheSame)
		{
			// The out flag is true only when the name matches the source type's own name.
			typeNameTheSame = false;

			bool emptyTypeName = string.IsNullOrEmpty(newTypeName);
			if (emptyTypeName)
			{
				return false;
			}

			bool isValidTypeName = Autodesk.Revit.DB.NamingUtils.IsValidName(newTypeName);
			if (!isValidTypeName)
			{
				return false;
			}

			// Compares only against the source type; other types of the same family are not
			// checked, and a missing source type lets the name pass.
			FamilySymbol fs = doc.GetElement(sourceTypeId) as FamilySymbol;
			if (fs != null)
			{
				bool isNameTheSame = fs.Name.Equals(newTypeName);
				if (isNameTheSame)
				{
					typeNameTheSame = true;

					return false;
				}
				else
				{
					return true;
				}
			}
			return true;
		}

		/// <summary>
		/// Creates the temporary preview copy of selected family.
		/// </summary>
		public static void CreateTemporaryPreviewCopyOfSelectedFamily(EnvPlantingFamilySymbol selectedFamilySymbol)
		{
			// An existing RecoveryStorage means a preview copy was already made, so nothing is
			// repeated.
			if (selectedFamilySymbol == null) return;
			if (selectedFamilySymbol.Doc == null) return;
			if (selectedFamilySymbol.RecoveryStorage != null) return;
			if (selectedFamilySymbol.Id == null) return;
			////Get SELECTED FAMILY SYMBOL FROM FAMILY

			Document doc = selectedFamilySymbol.Doc;
			FamilySymbol symbol = doc.GetElement(selectedFamilySymbol.Id) as FamilySymbol;
			if (symbol != null)
			{
				////GetFamily from FamilySymbol document and edit family

				Document famdoc = doc.EditFamily(symbol.Family);
				// The temp folder path is concatenated directly with the file name below, with no
				// separator added.
				string path = Path.GetTempPath();

				SaveAsOptions options = new SaveAsOptions();
				options.OverwriteExistingFile = true;
				options.MaximumBackups = 1;

				////SAVE FAMILY FROM FAMILY DOCUMENT AS TEMP FILE
				string tempFamilyPath = path + selectedFamilySymbol.Id + ".name." + selectedFamilySymbol.Name.GetHashCode() + ".rfa";
				// File name example: symbol id 1234 gives "1234.name.<hash of symbol name>.rfa" in
				// the temp folder.
				famdoc.SaveAs(tempFamilyPath, options);
				famdoc.Close();

				// The load only runs when SaveAs actually produced the file.
				bool FileExists = File.Exists(tempFamilyPath);

				if (FileExists)
				{
					////LOAD TEMP FAMILY TO PROJECT
					Transaction t = new Transaction(doc);

					try
					{
						t.Start("t_1");

						Family loadedFamily = null;
						// Loads the saved copy into the project inside this transaction.
						bool loadSuccess = doc.LoadFamily(tempFamilyPath, new FamilyLoadOption(), out loadedFamily);
						if (loadSuccess)
						{
							////FIND LOADED FAMILYSYMBOL
							FamilySymbol symb = loadedFamily.GetFamilySymbolIds()
								.Select(id => doc.GetElement(id))
								.Cast<FamilySymbol>()
								.Where(x => x.Name.Equals(symbol.Name))
								.FirstOrDefault();

							// Prefers the loaded type whose name matches the original symbol;
							// otherwise the first type of the loaded family is used.
							if (symb != null)
							{
								if (!symb.IsActive)
								{
									symb.Activate();
								}

								// RecoveryStorage is set only when a type was found; on a failed
								// load it stays null, and callers that dereference it will throw.
								selectedFamilySymbol.RecoveryStorage = new EnvRecoveryStorage(symb.Id, tempFamilyPath);

							}
							////there are not family symbol with family symbol with same name like original symbol then find any familysymbol
							else
							{
								symb = loadedFamily.GetFamilySymbolIds()
									.Select(id => doc.GetElement(id))
									.Cast<FamilySymbol>()
									.Where(x => x != null)
									.FirstOrDefault();

								if (symb != null)
								{
									if (!symb.IsActive)
									{
										symb.Activate();
									}
									selectedFamilySymbol.RecoveryStorage = new EnvRecoveryStorage(symb.Id, tempFamilyPath);
								}
							}
						}

						// Committed whether or not the load succeeded.
						t.Commit();

					}
					finally
					{
						t.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Unloads the family from document.
		/// </summary>
		public static void UnloadFamilyFromDocument(Document doc, ElementId symbolIdForPreview)
		{
			FamilySymbol symbolForPreview = doc.GetElement(symbolIdForPreview) as FamilySymbol;
			if (symbolForPreview != null)
			{
				Transaction t = new Transaction(doc);
				try
				{
					t.Start("trans_1");
					try
					{
						// Deletes the whole family that owns the preview symbol; errors are
						// swallowed and the transaction still commits.
						doc.Delete(symbolForPreview.Family.Id);
					}
					catch (Exception)
					{
					}
					t.Commit();
				}
				finally
				{
					t.Dispose();
				}
			}
		}

		/// <summary>
		/// Renames the temporary family.
		/// </summary>
		public static void RenameTempFamily(Document doc, EnvPlantingFamilySymbol selectedFamilySymbol)
		{
			// RecoveryStorage must be non-null here, otherwise this line throws.
			FamilySymbol symbolInProject = doc.GetElement(selectedFamilySymbol.RecoveryStorage.SymbolIdForPreview) as FamilySymbol;
			if (symbolInProject != null)
			{
				Transaction t = new Transaction(doc);
				try
				{
					t.Start("trans_1");
					// Renames the preview family and its type to the selected family's names in
					// one transaction.
					symbolInProject.Family.Name = selectedFamilySymbol.PlantingFamily.Name;
					symbolInProject.Name = selectedFamilySymbol.Name;

					t.Commit();
				}
				finally
				{
					t.Dispose();
				}
			}
		}

		/// <summary>
		/// Saves the preview family to temporary.
		/// </summary>
		public static void SavePreviewFamilyToTemp(Document doc, EnvPlantingFamilySymbol selectedFamilySymbol)
		{
			// Requires RecoveryStorage; the family is saved over the same temp path that was
			// stored at creation.
			FamilySymbol symbolInProject = doc.GetElement(selectedFamilySymbol.RecoveryStorage.SymbolIdForPreview) as FamilySymbol;
			if (symbolInProject != null)
			{
				Document famdoc = doc.EditFamily(symbolInProject.Family);

				SaveAsOptions options = new SaveAsOptions();
				options.OverwriteExistingFile = true;
				options.MaximumBackups = 1;

				string path = selectedFamilySymbol.RecoveryStorage.PathForFamilyInTemp;

				famdoc.SaveAs(path, options);
				// Closing the family document right after saving keeps it from staying open in the
				// session.
				famdoc.Close();
			}
		}

		/// <summary>
		/// Reloads the preview family.
		/// </summary>
		public static void ReloadPreviewFamily(Document doc, EnvPlantingFamilySymbol selectedFamilySymbol)
		{
			// A missing temp file leaves the project and RecoveryStorage untouched.
			string path = selectedFamilySymbol.RecoveryStorage.PathForFamilyInTemp;
			if (File.Exists(path))
			{
				Transaction t = new Transaction(doc);

				try
				{
					t.Start("t_1");

					Family loadedFamily = null;
					bool loadSuccess = doc.LoadFamily(path, new FamilyLoadOption(), out loadedFamily);
					if (loadSuccess)
					{
						////FIND LOADED FAMILYSYMBOL
						FamilySymbol symb = loadedFamily.GetFamilySymbolIds()
							.Select(id => doc.GetElement(id))
							.Cast<FamilySymbol>()
							.Where(x => x.Name.Equals(selectedFamilySymbol.Name))
							.FirstOrDefault();

						// The same matching as the preview copy: a type with the selected name
						// first, any type otherwise.
						if (symb != null)
						{
							if (!symb.IsActive)
							{
								symb.Activate();
							}

							selectedFamilySymbol.RecoveryStorage = new EnvRecoveryStorage(symb.Id, path);

						}
						////there are not family symbol with family symbol with same name like original symbol then find any familysymbol
						else
						{
							symb = loadedFamily.GetFamilySymbolIds()
								.Select(id => doc.GetElement(id))
								.Cast<FamilySymbol>()
								.Where(x => x != null)
								.FirstOrDefault();

							if (symb != null)
							{
								if (!symb.IsActive)
								{
									symb.Activate();
								}
								selectedFamilySymbol.RecoveryStorage = new EnvRecoveryStorage(symb.Id, path);
							}
							else
							{
								// Storage is cleared only when the loaded family has no types; a
								// failed load keeps the old storage.
								selectedFamilySymbol.RecoveryStorage = null;
							}
						}
					}

					t.Commit();

				}
				finally
				{
					t.Dispose();
				}
			}
		}

		/// <summary>
		/// Fills each RPC's preview image, from the image folder or by loading families.
		/// </summary>
		public static void GetPreviewsForAllRPCs(Document doc, List<EnvRPCGeometry> rpcGeometries, ModifyGraphRepresentationView _modifyGraphRepresentationView)
		{
			// The folder is used only when its image count equals the RPC count exactly; example:
			// 12 images for 12 RPCs use the folder, 11 for 12 regenerate them.
			bool need_PreviewsFromImagesFolder = FileSystemBL.GetCountOfImagesFromRPCImagesFolder() == rpcGeometries.Count;
			if (need_PreviewsFromImagesFolder)
			{
				//get from folder
				GetPreviewsForAllRPCsFromImagesFolder(doc, rpcGeometries);
			}
			else
			{
				GetPreviewsForAllRPCsByLoadingFamilies(doc, rpcGeometries, _modifyGraphRepresentationView);
			}
		}

		/// <summary>
		/// Gets Previews For All RP Cs From Images Folder.
		/// </summary>
		private static void GetPreviewsForAllRPCsFromImagesFolder(Document doc, List<EnvRPCGeometry> rpcGeometries)
		{
			foreach (EnvRPCGeometry rpc in rpcGeometries)
			{
				// Looks up the image by the RPC's NewExtensionFullName.
				rpc.GeometryImage = FileSystemBL.GetImageFromRPCWithCurrentName(rpc.NewExtensionFullName);
			}
		}

		/// <summary>
		/// Gets Previews For All RP Cs By Loading Families.
		/// </summary>
		private static void GetPreviewsForAllRPCsByLoadingFamilies(Document doc, List<EnvRPCGeometry> rpcGeometries, ModifyGraphRepresentationView _modifyGraphRepresentationView)
		{
			//ensure we dont hawe any old preview    

			FileSystemBL.DeleteAllImagesFromDirectory();

			//image obtain
			RPCLoaderManager cloudLoaderManager = new RPCLoaderManager(doc, rpcGeometries, _modifyGraphRepresentationView);
			// Clears the image folder first, so old files cannot be counted by the check above on
			// a later call.
			cloudLoaderManager.DoWork();
		}

		/// <summary>
		/// Replaces the family geometry from preview.
		/// </summary>
		public static void ReplaceFamilyGeometryFromPreview(Document doc, EnvPlantingFamilySymbol selectedFamilySymbol)
		{
			// Without a preview copy there is nothing to replace.
			if (selectedFamilySymbol.RecoveryStorage != null)
			{
				FamilySymbol symbolInProject = doc.GetElement(selectedFamilySymbol.RecoveryStorage.SymbolIdForPreview) as FamilySymbol;

				FamilySymbol FamilySymbol = doc.GetElement(selectedFamilySymbol.Id) as FamilySymbol;

				if (symbolInProject != null && FamilySymbol != null)
				{
					// Both the preview symbol and the original symbol must still exist.
					Document tempLoaded = doc.EditFamily(symbolInProject.Family);

					string path = Path.GetTempPath();
					////Create folder if it does not exist
					string directory = Path.Combine(path, CommonData.FolderNameForFamiliesInTemp);
					// Creates the subfolder of the temp path on first use.
					if (!Directory.Exists(directory))
					{
						Directory.CreateDirectory(directory);
					}

					SaveAsOptions options = new SaveAsOptions();
					options.OverwriteExistingFile = true;
					options.MaximumBackups = 1;

					// The file is named after the original family, so loading it targets the
					// family with that name.
					string familyFullPath = directory + "\\" + FamilySymbol.FamilyName + ".rfa";

					tempLoaded.SaveAs(familyFullPath, options);
					tempLoaded.Close();

					Transaction transaction = new Transaction(doc);

					try
					{
						transaction.Start("trans_1");
						try
						{
							// The preview family is removed from the project before the saved file
							// is loaded; errors are swallowed.
							doc.Delete(symbolInProject.Family.Id);
						}
						catch (Exception)
						{
						}

						transaction.Commit();
					}
					finally
					{
						transaction.Dispose();
					}

					// The load runs only if SaveAs wrote the file.
					bool fileExists = File.Exists(familyFullPath);
					if (fileExists)
					{
						Transaction t = new Transaction(doc);

						try
						{
							t.Start("t_1");


							Family loadedFamily = null;

							// Loads with FamilyLoadWithoutParameters instead of the
							// FamilyLoadOption used elsewhere in this class.
							bool loadSuccess = doc.LoadFamily(familyFullPath, new FamilyLoadWithoutParameters(), out loadedFamily);


							t.Commit();
						}
						finally
						{
							t.Dispose();
						}

					}
				}
			}
		}

		/// <summary>
		/// Deletes the symbol or family.
		/// </summary>
		public static void DeleteSymbolOrFamily(Document doc, EnvPlantingFamilySymbol selectedFamilySymbol)
		{
			// Nothing happens when the id is no longer a FamilySymbol.
			FamilySymbol FamilySymbol = doc.GetElement(selectedFamilySymbol.Id) as FamilySymbol;
			if (FamilySymbol != null)
			{
				Transaction transaction = new Transaction(doc);
				try
				{
					transaction.Start("transaction_3");
					// Example: a family with types A and B loses only the selected type, while a
					// family with only A is deleted whole; exceptions here are not caught.
					bool firstSymbol = FamilySymbol.Family.GetFamilySymbolIds().Count > 1;
					if (firstSymbol)
					{
						doc.Delete(FamilySymbol.Id);
					}
					else
					{
						doc.Delete(FamilySymbol.Family.Id);
					}

					transaction.Commit();
				}
				finally
				{
					transaction.Dispose();
				}
			}
		}

		/// <summary>
		/// Delete 3 d geometry from 2 d family if exists.
		/// </summary>
		public static void Delete3DGeometryFrom2DFamilyIfExists(Document doc, ElementId symbolId, List<EnvAddedGraphics> addedGraphicsFamilies)
		{
			// Returns early unless some entry lists nested family names in Existing2DSymbols.
			bool hesSpaceImages = addedGraphicsFamilies.Any(x => x.Existing2DSymbols.Any());
			if (!hesSpaceImages) return;

			// Uses the first entry whose FamilyName is null.
			EnvAddedGraphics addedGraphicForFamily = addedGraphicsFamilies.Where(x => x.FamilyName == null).FirstOrDefault();
			if (addedGraphicForFamily == null) return;

			if (doc.GetElement(symbolId) is FamilySymbol famSym)
			{
				bool need_EditFamily = false;

				Document tempDocument = doc.EditFamily(famSym.Family);

				// Selects the nested families of the opened family whose names appear in that
				// entry's list.
				List<Family> children = new FilteredElementCollector(tempDocument).OfClass(typeof(Family)).Cast<Family>().Where(x => addedGraphicForFamily.Existing2DSymbols.Contains(x.Name)).ToList();

				if (children.Any())
				{
					foreach (Family fam in children)
					{
						bool need_EditChildFamily = false;


						// Each matching nested family is opened as its own family document.
						Document tempChild = tempDocument.EditFamily(fam);

						// Hidden objects are included, and every element that Is3D accepts is
						// returned for deletion.
						List<ElementId> is2DIds = GetNon3D(tempChild, true);

						bool need_DeleteIs2D = is2DIds.Any();
						if (need_DeleteIs2D)
						{
							need_EditChildFamily = true;
							// Marks both the child and the parent for reloading.
							need_EditFamily = true;

							Transaction transaction = new Transaction(tempChild);

							try
							{
								transaction.Start("transaction_1");
								try
								{
									// Exceptions are swallowed and the child transaction still
									// commits.
									tempChild.Delete(is2DIds);
								}
								catch (Exception)
								{
								}

								transaction.Commit();
							}
							finally
							{
								transaction.Dispose();
							}
						}

						bool need_LoadChild = need_EditChildFamily;

						if (need_LoadChild)
						{
							try
							{
								// The edited child is loaded back into the parent before the child
								// document is closed.
								tempChild.LoadFamily(tempDocument, new FamilyLoadOption());

								tempChild.Close(false);
							}
							catch (Exception)
							{
							}
						}
						else
						{
							// Unchanged children are closed without saving.
							tempChild.Close(false);
						}
					} //foreach
				}

				// The parent is reloaded into the project only if at least one child changed.
				if (need_EditFamily)
				{
					Family fam = null;

					try
					{
						// Exceptions from loading or closing are swallowed; the view is refreshed
						// only when a family came back.
						fam = tempDocument.LoadFamily(doc, new FamilyLoadOption());

						tempDocument.Close(false);
					}
					catch (Exception)
					{
					}

					if (fam != null)
					{
						UIDocument uiDocument = new UIDocument(doc);
						uiDocument.RefreshActiveView();
					}
				}
				else
				{
					// No child changed, so the parent is discarded.
					tempDocument.Close(false);
				}
			}
		}

		/// <summary>
		/// Removes geometry from the families nested in the given instances.
		/// </summary>
		private static void RemoveGeometryFromNestedFamilies(Document familyDoc, List<ElementId> ids)
		{
			// Processes each nested instance among the ids; a family used by several instances is
			// opened once per instance.
			foreach (ElementId id in ids)
			{
				Element element = familyDoc.GetElement(id);

				if (element is FamilyInstance instance)
				{
					if (instance.Symbol != null)
					{
						if (instance.Symbol.Family != null)
						{
							bool need_LoadChild = false;

							// Opens the nested family as a separate document owned by familyDoc.
							Document tempChild = familyDoc.EditFamily(instance.Symbol.Family);

							// Includes non-visible objects, so hidden 3D geometry is removed as
							// well.
							List<ElementId> childIds = GetNon3D(tempChild, true);

							if (childIds.Any())
							{
								need_LoadChild = true;

								// Shows a localized dialog before each deletion.
								TaskDialog.Show(Localizer.jm(StringTable.jc(521925219)), Localizer.jm(StringTable.jc(521925131)));

								Transaction transaction = new Transaction(tempChild);
								try
								{
									transaction.Start("transaction_1");
									try
									{
										// Exceptions are swallowed, and the transaction still
										// commits.
										tempChild.Delete(childIds);
									}
									catch (Exception)
									{
									}

									transaction.Commit();
								}
								finally
								{
									transaction.Dispose();
								}
							}

							if (need_LoadChild)
							{
								try
								{
									// Loads the edited nested family back into familyDoc, then
									// closes it; errors are swallowed.
									tempChild.LoadFamily(familyDoc, new FamilyLoadOption());

									tempChild.Close(false);
								}
								catch (Exception)
								{
								}
							}
							else
							{
								// Unchanged nested families are closed without saving.
								tempChild.Close(false);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Prepares RPC geometry for combine, visibility and combine.
		/// </summary>
		private static void PrepareForCombineVisibilityAndCombine(Document doc, EnvFamilyGeometriesForCombine toCombineItem, List<EnvAddedGraphics> addedGraphicsFamilies, bool isForPrefabParamForMaerial, EnvFamilyGeometriesForCombineCollection collection, List<ElementId> elementsIdsN3D)
		{
			////CreateEmtyFamily
			Document toCombineDoc = doc.Application.NewFamilyDocument(ApplicationSettings.FamilyTemplate);


			// Builds a new family from ApplicationSettings.FamilyTemplate, sets its placement and
			// RPC parameters, saves it through FileSystemBL, then loads it into doc as a nested
			// instance.
			Transaction t1 = new Transaction(toCombineDoc);
			try
			{
				t1.Start("trasaction_1");

				Family ownerfamily = toCombineDoc.OwnerFamily;
				if (ownerfamily != null)
				{
					Parameter parameter = ownerfamily.get_Parameter(FamilyPlacementParameter);
					if (parameter != null)
					{
						// Writes 4 unconditionally when the parameter exists.
						parameter.Set(4);
					}
				}


				t1.Commit();
			}
			finally
			{
				t1.Dispose();
			}

			Transaction t2_1 = new Transaction(toCombineDoc);
			try
			{
				t2_1.Start("trasaction_1");

				// If the template has no such family parameter, RpcId is not stored.
				FamilyParameter paramRPC = toCombineDoc.FamilyManager.get_Parameter(RpcParameter);
				if (paramRPC != null)
				{
					toCombineDoc.FamilyManager.Set(paramRPC, toCombineItem.RpcId);
				}
				t2_1.Commit();
			}
			finally
			{
				t2_1.Dispose();
			}

			////load specified family save it as temp file with name like familName
			string familyPath = FileSystemBL.CreateTempFamilyForPreview(toCombineDoc, toCombineItem.FamilyName);

			////prepare for unload emty family
			Transaction t2 = new Transaction(doc);
			try
			{
				t2.Start("trasaction_1");

				// Any family in doc with the item's name is deleted first, so the load below
				// brings in the file just saved.
				IEnumerable<Element> elements = from e in new FilteredElementCollector(doc).OfClass(typeof(Family))
												where e.Name.Equals(toCombineItem.FamilyName)
												select e;

				Element element = elements.FirstOrDefault();

				if (element != null)
				{
					try
					{
						doc.Delete(element.Id);
					}
					catch (Exception)
					{
					}
				}

				t2.Commit();
			}
			finally
			{
				t2.Dispose();
			}

			////load generated family into existing family to combine
			Family loadedFamily = null;
			bool loadSuccess = false;

			Transaction t3 = new Transaction(doc);
			try
			{
				t3.Start("t_2_1");

				loadSuccess = doc.LoadFamily(familyPath, new FamilyLoadOption(), out loadedFamily);

				if (loadSuccess)
				{
					// Recorded as a 3D family name, which the filled-region overload reads for its
					// height.
					addedGraphicsFamilies.Add(new EnvAddedGraphics() { FamilyName3D = loadedFamily.Name });

					////Create instance of FamilyInstance and Assign Loaded family to symbol for that instance
					FamilySymbol symbol = doc.GetElement(loadedFamily.GetFamilySymbolIds().First()) as FamilySymbol;
					// The symbol is activated inside t3 before the instance is created.
					symbol.Activate();

					// Placed at the origin of the host family.
					FamilyInstance instance = doc.FamilyCreate.NewFamilyInstance(XYZ.Zero, symbol, StructuralType.NonStructural);
					////set visibility to instance

					int visibilityParam = 57406; //False for all
					// The "true" visibility value is used in material mode, when a custom filled
					// region exists, or when any visible 3D element remains.
					bool need_AllTrue = isForPrefabParamForMaerial || collection.FilledRegionCustom != null || elementsIdsN3D.Any();
					if (need_AllTrue)
					{
						visibilityParam = RevitElementVisibilityUtils.GetVisibilityParameterValue(toCombineItem, true);
					}
					else
					{
						visibilityParam = RevitElementVisibilityUtils.GetVisibilityParameterValue(toCombineItem, false);
					}

					Parameter vparamInstance = instance.get_Parameter(VisibilityParameter);
					if (vparamInstance != null)
					{
						vparamInstance.Set(visibilityParam);
					}

					////Here we have to associte materialIdParam with parameter material of the family
					Parameter loadedFamilymaterialIdParam = symbol.get_Parameter(MaterialIdParameter);

					// Links the nested symbol's material parameter to the host family parameter of
					// the same id, when both exist.
					FamilyParameter familyParam = doc.FamilyManager.get_Parameter(MaterialIdParameter);

					if (loadedFamilymaterialIdParam != null && familyParam != null)
					{
						doc.FamilyManager.AssociateElementParameterToFamilyParameter(loadedFamilymaterialIdParam, familyParam);
					}
				}

				t3.Commit();
			}
			finally
			{
				t3.Dispose();
			}
		}

		/// <summary>
		/// Prepares for combine, visibility and combine.
		/// </summary>
		private static void PrepareForCombineVisibilityAndCombine(Document doc, EnvFamilyGeometriesForCombine toCombineItem, bool reScaleItem, List<EnvAddedGraphics> addedGraphicsFamilies,
			bool isForPrefabParamForMaerial, EnvFamilyGeometriesForCombineCollection collection, List<ElementId> elementsIdsN3D)
		{
			////prepare for unload emty family
			Transaction t1 = new Transaction(doc);
			// Removes a same-named family from doc before the item's file is loaded.
			try
			{
				t1.Start("trasaction_1");

				IEnumerable<Element> elements = from e in new FilteredElementCollector(doc).OfClass(typeof(Family))
												where e.Name.Equals(toCombineItem.FamilyName)
												select e;

				Element element = elements.FirstOrDefault();

				if (element != null)
				{
					try
					{
						doc.Delete(element.Id);
					}
					catch (Exception)
					{
					}
				}

				t1.Commit();
			}
			finally
			{
				t1.Dispose();
			}

			////load generated family into existing family to combine
			Family loadedFamily = null;
			bool loadSuccess = false;

			Transaction t2 = new Transaction(doc);
			try
			{
				t2.Start("asd");

				// Loads the prepared family from the item's RfaPath in its own transaction.
				loadSuccess = doc.LoadFamily(toCombineItem.RfaPath, new FamilyLoadOption(), out loadedFamily);

				t2.Commit();
			}
			finally
			{
				t2.Dispose();
			}

			// When the load fails, nothing else is done for this item.
			if (loadSuccess)
			{
				///get type of category
				ViewType viewType = toCombineItem.ViewType;
				// FloorPlan items are recorded as 2D names; every other view type is recorded as
				// 3D.
				if (viewType.Equals(ViewType.FloorPlan))
				{

					addedGraphicsFamilies.Add(new EnvAddedGraphics() { FamilyName2D = loadedFamily.Name });
				}
				else
				{

					addedGraphicsFamilies.Add(new EnvAddedGraphics() { FamilyName3D = loadedFamily.Name });

				}

				////Create instance of FamilyInstance and Assign Loaded family to symbol for that instance
				FamilySymbol symbol = doc.GetElement(loadedFamily.GetFamilySymbolIds().First()) as FamilySymbol;

				Transaction t3 = new Transaction(doc);
				try
				{
					t3.Start("asd");

					// Activation has its own transaction, committed before any instance exists.
					symbol.Activate();

					t3.Commit();
				}
				finally
				{
					t3.Dispose();
				}

				FamilyInstance instance = null;

				Transaction t4 = new Transaction(doc);

				try
				{
					t4.Start("asd");

					// Any view type other than ThreeD or FloorPlan leaves instance null, and no
					// visibility value is then set for it.
					if (viewType.Equals(ViewType.ThreeD))
					{
						instance = doc.FamilyCreate.NewFamilyInstance(XYZ.Zero, symbol, StructuralType.NonStructural);
					}
					else if (viewType.Equals(ViewType.FloorPlan))
					{
						// FloorPlan instances are placed at a fixed Z offset instead of at the
						// origin.
						instance = doc.FamilyCreate.NewFamilyInstance(new XYZ(0, 0, 3.44), symbol, StructuralType.NonStructural);
					}

					if (viewType.Equals(ViewType.ThreeD))
					{
						////set visibility for instance of 3d family
						int visibilityParam = 57406;                          ////57406 == Visibilitiy.False for all 
						// The same rule for the "true" value as in the RPC overload.
						bool need_AllTrue = isForPrefabParamForMaerial || collection.FilledRegionCustom != null || elementsIdsN3D.Any();
						if (need_AllTrue)
						{
							visibilityParam = RevitElementVisibilityUtils.GetVisibilityParameterValue(toCombineItem, true);
						}
						else
						{
							visibilityParam = RevitElementVisibilityUtils.GetVisibilityParameterValue(toCombineItem, false);
						}

						Parameter vparamInstance = instance.get_Parameter(VisibilityParameter);
						if (vparamInstance != null)
						{
							vparamInstance.Set(visibilityParam);
						}
					}
					else if (instance != null)
					{
						// A FloorPlan instance always gets the "true" value for its item.
						int visibilityParam = RevitElementVisibilityUtils.GetVisibilityParameterValue(toCombineItem, true);
						Parameter vparamInstance = instance.get_Parameter(VisibilityParameter);
						if (vparamInstance != null)
						{
							vparamInstance.Set(visibilityParam);
						}
					}

					t4.Commit();
				}
				finally
				{
					t4.Dispose();
				}

				////Here we have to associte materialIdParam with parameter material of the family
				if (viewType.Equals(ViewType.ThreeD))
				{
					// The material association is made only for 3D items.
					Transaction t5 = new Transaction(doc);

					try
					{
						t5.Start("trans_3");
						////parameters
						Parameter loadedFamilymaterialIdParam2 = symbol.get_Parameter(MaterialIdParameter);

						FamilyParameter familyParam = doc.FamilyManager.get_Parameter(MaterialIdParameter);
						if (loadedFamilymaterialIdParam2 != null && familyParam != null)
						{
							doc.FamilyManager.AssociateElementParameterToFamilyParameter(loadedFamilymaterialIdParam2, familyParam);
						}

						t5.Commit();
					}
					finally
					{
						t5.Dispose();
					}
				}
				else if (viewType.Equals(ViewType.FloorPlan))
				{
					////Set Height for 2D family
					if (!reScaleItem)
					{
						////Get family
						EnvBoundingBox newBb = new EnvBoundingBox(loadedFamily, BBMode.Mode2D);
						////need to scale it on 2D view
						double newScaleFactor = newBb.DifferXY;
						// When no symbol size was set, the 2D family's height is set from the
						// DifferXY of its 2D bounding box.
						FamilyPlanSizeBL.SetHeightInsideFamily(doc, loadedFamily, newScaleFactor);
					}
				}
			}
		}

		/// <summary>
		/// Prepares for combine.
		/// </summary>
		private static void PrepareForCombineVisibilityAndCombine(Document doc, EnvFilledRegionCustom toCombineItem, FamilySymbol symbolForPreview, bool reScaleItem, double scaleSize, List<EnvAddedGraphics> addedGraphicsFamilies)
		{
			////get FilledRegion height
			double fRegionheight = 0;

			// The height comes from the first source available: an already loaded filled-region
			// family, then 3D families, then a recorded 3D family's 3D box, then the default.
			if (addedGraphicsFamilies.Any(x => x.FamilyNameFilledRegion != null))
			{
				IEnumerable<Element> eee = from e in new FilteredElementCollector(doc).OfClass(typeof(Family))
										   select e;

				// Uses the first entry naming a filled-region family, then finds the project
				// family with that exact name.
				Family ownerfFamilySource = eee.Where(x => x.Name.Equals(addedGraphicsFamilies.Where(g => g.FamilyNameFilledRegion != null).FirstOrDefault().FamilyNameFilledRegion)).FirstOrDefault() as Family;

				if (ownerfFamilySource != null)
				{
					EnvBoundingBox oldBb3 = new EnvBoundingBox(ownerfFamilySource, BBMode.Mode2D);
					fRegionheight = oldBb3.DifferXY;
				}
			}
			else if (addedGraphicsFamilies.Any(x => x.Existing3DSymbols.Count() != 0))
			{
				// Takes the first entry that names a 3D family.
				EnvAddedGraphics addedGraphicFor3D = addedGraphicsFamilies.Where(x => x.FamilyName3D != null).FirstOrDefault();

				if (addedGraphicFor3D != null)
				{
					List<Family> families = new FilteredElementCollector(doc).OfClass(typeof(Family)).Cast<Family>().Where(x => x.Name.Equals(addedGraphicFor3D.FamilyName3D)).ToList();

					if (families.Any())
					{
						clOldConnector connectorOfSourceTargetBB = new clOldConnector(doc);
						// The bounding box spans every family with that name.
						EnvBoundingBox oldBb = new EnvBoundingBox(families);

						double scaleFactorForSourceFamily = oldBb.DifferXY;
						fRegionheight = scaleFactorForSourceFamily;
					}
				}
			}
			else if (addedGraphicsFamilies.Any(x => x.Existing2DSymbols.Count() != 0))
			{
				// Symbol
				IEnumerable<Element> elements = from e in new FilteredElementCollector(doc).OfClass(typeof(Family))
												where e.Name.Equals(addedGraphicsFamilies.Where(x => x.FamilyName3D != null).FirstOrDefault()?.FamilyName3D)
												select e;

				// When no entry names a 3D family, the name is null, nothing matches, and the
				// height stays 0.
				Element targetElement = elements.FirstOrDefault();

				Family ownerfFamilySource = targetElement as Family;

				if (ownerfFamilySource != null)
				{
					EnvBoundingBox oldBb = new EnvBoundingBox(ownerfFamilySource, BBMode.Mode3D);

					double scaleFactorForSourceFamily = oldBb.DifferXY;
					fRegionheight = scaleFactorForSourceFamily;
				}
			}
			else
			{
				// Default height when no entry provides a source.
				fRegionheight = 3.28;
			}


			////load FilledRegion
			string FilledRegionRFA = RevitGeometryBL.CreateCustomFilledRegion(doc, toCombineItem, symbolForPreview, fRegionheight, reScaleItem);


			// An empty path skips loading the fill; the center mark below is still processed.
			if (!string.IsNullOrEmpty(FilledRegionRFA))
			{
				////remove temporary Family

				Transaction t1 = new Transaction(doc);

				try
				{
					t1.Start("trasaction_1");
					// Deletes the first family whose name contains CommonData.FillregionTemp.
					IEnumerable<Element> elements = from e in new FilteredElementCollector(doc).OfClass(typeof(Family))
													where e.Name.Contains(CommonData.FillregionTemp)
													select e;

					Element element = elements.FirstOrDefault();

					if (element != null)
					{
						try
						{
							doc.Delete(element.Id);
						}
						catch (Exception)
						{
						}
					}

					t1.Commit();
				}
				finally
				{
					t1.Dispose();
				}

				////load FilledRegion
				bool loadSuccess = false;

				Family loadedFamily = null;

				Transaction t2 = new Transaction(doc);
				try
				{
					t2.Start("trasaction_2");


					// Loads the generated filled-region family inside t2.
					loadSuccess = doc.LoadFamily(FilledRegionRFA, new FamilyLoadOption(), out loadedFamily);

					if (loadSuccess)
					{
						// Recorded so that a later call finds the filled-region family by name.
						addedGraphicsFamilies.Add(new EnvAddedGraphics() { FamilyNameFilledRegion = loadedFamily.Name });

						////Create instance of FamilyInstance and Assign Loaded family to symbol for that instance
						FamilySymbol symbol = doc.GetElement(loadedFamily.GetFamilySymbolIds().First()) as FamilySymbol;

						symbol.Activate();

						// Placed at a fixed Z offset, equal to the default height above.
						FamilyInstance instance = doc.FamilyCreate.NewFamilyInstance(new XYZ(0, 0, 3.28), symbol, StructuralType.NonStructural);

						////set visibility for instance of 2d family which is filledRegion geometry
						int visibilityParam = RevitElementVisibilityUtils.GetVisibilityParameterValue(toCombineItem.ForCombineData, true);
						Parameter vparamInstance = instance.get_Parameter(VisibilityParameter);
						if (vparamInstance != null)
						{
							vparamInstance.Set(visibilityParam);
						}
					}

					t2.Commit();
				}
				finally
				{
					t2.Dispose();
				}

				// Scaling runs only when no entry has non-null Existing3DSymbols, some entry has a
				// null FamilyName3D and some entry names a 3D family.
				if (loadSuccess)
				{
					////need to scale it to Combine with RPC geommetry
					if (!addedGraphicsFamilies.Any(x => x.Existing3DSymbols != null) && addedGraphicsFamilies.Any(x => x.FamilyName3D == null))
					{
						EnvAddedGraphics addedGraphicForFamily = addedGraphicsFamilies.Where(x => x.FamilyName3D != null).FirstOrDefault();

						if (addedGraphicForFamily != null)
						{
							Family fam = new FilteredElementCollector(doc).OfClass(typeof(Family)).Cast<Family>().Where(x => x.Name.Equals(addedGraphicForFamily.FamilyName3D)).FirstOrDefault();

							if (fam != null)
							{
								// Sizes the loaded filled region against the named 3D family.
								FamilyPlanSizeBL.SetHeightInsideFilledRegion(doc, loadedFamily, fam);
							}
						}
					}
				}
			}

			// The center mark is handled whether or not the fill was loaded.
			if (toCombineItem.ShowCenterMark)
			{
				string marrkerFilledRegionRFA = RevitGeometryBL.CreateCenterMarkFilledRegion(doc, toCombineItem, symbolForPreview);

				if (!string.IsNullOrEmpty(marrkerFilledRegionRFA))
				{
					////remove temporary Family

					Transaction t4 = new Transaction(doc);

					try
					{
						t4.Start("trasaction_1");

						// Deletes the first family whose name contains CommonData.MarkerTemp.
						IEnumerable<Element> elements = from e in new FilteredElementCollector(doc).OfClass(typeof(Family))
														where e.Name.Contains(CommonData.MarkerTemp)
														select e;

						Element element = elements.FirstOrDefault();

						if (element != null)
						{
							try
							{
								doc.Delete(element.Id);
							}
							catch (Exception)
							{
							}
						}

						t4.Commit();
					}
					finally
					{
						t4.Dispose();
					}

					////load FilledRegion
					Transaction t5 = new Transaction(doc);
					try
					{
						t5.Start("trasaction_2");

						Family loadedFamily = null;

						// Loads the marker family; on failure nothing is placed and the
						// transaction still commits.
						bool loadSuccess = doc.LoadFamily(marrkerFilledRegionRFA, new FamilyLoadOption(), out loadedFamily);

						if (loadSuccess)
						{
							FamilySymbol symbol = doc.GetElement(loadedFamily.GetFamilySymbolIds().First()) as FamilySymbol;

							symbol.Activate();

							// The marker instance sits at the origin and gets the same visibility
							// value as the fill.
							FamilyInstance instance = doc.FamilyCreate.NewFamilyInstance(XYZ.Zero, symbol, StructuralType.NonStructural);
							////set visibility for instance of 2d family which is filledRegion geometry
							int visibilityParam = RevitElementVisibilityUtils.GetVisibilityParameterValue(toCombineItem.ForCombineData, true);
							Parameter vparamInstance = instance.get_Parameter(VisibilityParameter);
							if (vparamInstance != null)
							{
								vparamInstance.Set(visibilityParam);
							}
						}

						t5.Commit();
					}
					finally
					{
						t5.Dispose();
					}
				}
			}
		}
	}
}
