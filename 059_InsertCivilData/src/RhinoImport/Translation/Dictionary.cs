/*
 * Supplies the user-facing text for the Rhino import dialogs, menus, messages and progress output
 * through one shared MultiLan instance built from a language file. Each static property passes a
 * fixed source string to multiLan.Translate, so callers read a property such as
 * Dictionary.btnOkText instead of holding literals. The properties are expression-bodied, so
 * Translate runs again on every read and nothing is cached here; whatever multiLan holds at that
 * moment decides the result.
 */
using System.Collections.Generic;
using System.IO;

namespace RhinoImport.Translation
{
    public static class Dictionary
    {
        /// <summary>
        /// Relative path, so it is resolved against the process's current working directory, not
        /// the assembly's folder; Path.Combine only joins the parts, giving
        /// ..\Lang\InsertCivilDataGB.xml.
        /// </summary>
        public const string LANG_PATH = @"..\Lang";
        /// <summary>
        /// Created once by the static initializer, before any property reads it. The field is
        /// public and not readonly, so assigning another MultiLan instance changes the text every
        /// property returns from its next read.
        /// </summary>
        public static MultiLan.MultiLan multiLan = new MultiLan.MultiLan(Path.Combine(LANG_PATH, "InsertCivilDataGB.xml"));
                
        /// <summary>
        /// Button captions; each argument is the source text passed to Translate.
        /// </summary>
        public static string btnOkText => multiLan.Translate("Ok");
        public static string btnCancelText => multiLan.Translate("Cancel");
        public static string btnPreviewText => multiLan.Translate("Preview");
        /// <summary>
        /// The whole title string, digits included, is the argument passed to Translate, so editing
        /// it changes the text being looked up.
        /// </summary>
        public static string titleRhinoStuffWindow => multiLan.Translate("Rhino Stuff 32 1.8.8");
        public static string lbDisplayStyle => multiLan.Translate("Display Style:");
        public static string btnBrowse => multiLan.Translate("Browse");
        public static string titleComment => multiLan.Translate("Comment");
        public static string lbComment => multiLan.Translate("Comment:");
        public static string grbSurfaceScheme => multiLan.Translate("Surface Scheme");
        public static string grbLineScheme => multiLan.Translate("Line Scheme");

        /// <summary>
        /// Captions for adding a Rhino file and for the materials and add-file windows.
        /// </summary>
        public static string btnAddRhinoFile => multiLan.Translate("+ Rhino File");
        public static string btnApplyText => multiLan.Translate("Apply");
        public static string titleMaterials => multiLan.Translate("Rhino Stuff 32 Rhino");
        public static string titleAddRhinoFile => multiLan.Translate("Add Rhino File");
        public static string lbPath => multiLan.Translate("Path:");

        /// <summary>
        /// Labels and group boxes for grouping, units, layers, coordinate basis, worksets and
        /// family creation.
        /// </summary>
        public static string grbGroupObjects => multiLan.Translate("Group Objects");
        public static string lbRhinoUnits => multiLan.Translate("Rhino Units:");
        public static string lbLayers => multiLan.Translate("Layers:");
        public static string grbCoordinateBasis => multiLan.Translate("Coordinate Basis");
        public static string btnShared => multiLan.Translate("Shared");
        public static string btnInternal => multiLan.Translate("Internal");
        public static string lbWorkeset => multiLan.Translate("Workset:");
        public static string titleWorkeset => multiLan.Translate("Create Factory Room");
        public static string titleCreateFamily => multiLan.Translate("Create Family");
        public static string lbFamilyCategory => multiLan.Translate("Family category:");
        public static string lbFamilyName => multiLan.Translate("Family name:");
        /// <summary>
        /// The trailing space is part of the argument passed to Translate.
        /// </summary>
        public static string lbAppliedMaterial => multiLan.Translate("Applied material: ");
        public static string titleSettings => multiLan.Translate("Insert Civil Data - Settings");
        public static string btnImportAsCategory => multiLan.Translate("Import As Category");
        public static string lbApplySystemFamily => multiLan.Translate("Apply to System Family:");
        public static string btnReplaceWithFamily => multiLan.Translate("Replace With Family");
        public static string grbFamilySelection => multiLan.Translate("Family Selection");
        public static string btnNewFamily => multiLan.Translate("New Family");
        public static string lbDuplicateFamily => multiLan.Translate("Duplicate Family As:");
        public static string grbSetInstanceParameters => multiLan.Translate("Set New Family Instance Parameters");
        public static string titleApplyChanges => multiLan.Translate("Apply Changes to System Family");
        public static string titleLayers => multiLan.Translate("Rhino Layers");
        public static string btnCheckAll => multiLan.Translate("Check All");
        public static string btnCheckNone => multiLan.Translate("Uncheck All");
        public static string btnInvert => multiLan.Translate("Invert");
        /// <summary>
        /// Starts in lower case and has no subject, so on its own it is a sentence fragment rather
        /// than a full message.
        /// </summary>
        public static string strWrongCategory => multiLan.Translate("is wrong Civil Model category");
        public static string strToElements => multiLan.Translate("You can change category in selected elements parameters");
        /// <summary>
        /// Validation messages asking for a missing category, topography, line, floor or new
        /// category.
        /// </summary>
        public static string strErrorCategory => multiLan.Translate("Please, set category to Rhino model.");
        public static string strErrorTopography => multiLan.Translate("Please, add at least one topography to the model.");
        public static string strErrorLines => multiLan.Translate("Please, add at least one line to the model.");
        public static string strCreateError => multiLan.Translate("Please, create a category.");
        public static string strFloorError => multiLan.Translate("Please, select floor in List.");
        public static string strFamilyExists => multiLan.Translate("This family has been already applied to the element.");
        public static string strAlreadyExists => multiLan.Translate("Family has been created already.");
        /// <summary>
        /// strFamWithName and strUseAnotherName read as the two halves of one message with a family
        /// name between them; each half is translated separately.
        /// </summary>
        public static string strFamWithName => multiLan.Translate("Family with name");
        public static string strUseAnotherName => multiLan.Translate("already exsits. Please, use another name.");
        /// <summary>
        /// Menu captions; menuReloadFrom ends without an object, so its text is incomplete on its
        /// own.
        /// </summary>
        public static string menuUngroup => multiLan.Translate("Ungroup");
        public static string menuGroup => multiLan.Translate("Group");
        public static string menuReload => multiLan.Translate("Reload Rhino Files");
        public static string menuReloadFrom => multiLan.Translate("Reload Rhino files from");
        public static string menuGroupParameter => multiLan.Translate("Group by parameter");
        public static string menuWorkset => multiLan.Translate("Set workset");
        public static string menuRemove => multiLan.Translate("Remove");
        /// <summary>
        /// Label for choosing the floor that a point is set on.
        /// </summary>
        public static string lbLevelText => multiLan.Translate("Set point on a floor:");
        public static string titleEnvironment => multiLan.Translate("Enviroment objects");
        /// <summary>
        /// Longer message texts, each passed whole as one argument.
        /// </summary>
        public static string taskDialogMaterialsContent => multiLan.Translate("Materials will be applied after topography split into several parts");
        public static string taskDialogFilesContent => multiLan.Translate("Cannot reload, hold on to Rhino, then unload");
        /// <summary>
        /// Passes an identifier-style word rather than a readable phrase, unlike its neighbours.
        /// </summary>
        public static string additionalInfo => multiLan.Translate("additionalInfo");
        public static string filterLayers => multiLan.Translate("Filter layers");
        public static string useDefaultMaterial => multiLan.Translate("Use default material");
        /// <summary>
        /// strImported, strTopoSolidCreate, strFloorCreate and strGeneration begin with a space and
        /// dash, so they read as suffixes to another piece of text; strDeleteDuplicate and
        /// strPostProccess are whole phrases.
        /// </summary>
        public static string strImported => multiLan.Translate(" - imported");
        public static string strDeleteDuplicate => multiLan.Translate("Deleting duplicates");
        public static string strTopoSolidCreate => multiLan.Translate(" - creating toposolid");
        public static string strFloorCreate => multiLan.Translate(" - creating floor");
        public static string strGeneration => multiLan.Translate(" - generation");
        public static string strPostProccess => multiLan.Translate("Post-processing");
        /// <summary>
        /// Heading text for a critical error.
        /// </summary>
        public static string strCriticalError => multiLan.Translate("Critical error");
        /// <summary>
        /// btnShowList and btnHideList are opposite captions, translated independently.
        /// </summary>
        public static string btnShowList => multiLan.Translate("Show list");
        public static string btnHideList => multiLan.Translate("Hide list");

        /// <summary>
        /// Display style names; since strings are immutable, a list filled from these keeps the
        /// text current when it was filled, even if multiLan is replaced later.
        /// </summary>
        public static string DisplayStyleWireframe => multiLan.Translate("Wireframe");
        public static string DisplayStyleHiddenLine => multiLan.Translate("Hidden Line");
        public static string DisplayStyleShaded => multiLan.Translate("Shaded"); 
        public static string DisplayStyleFlatColors => multiLan.Translate("Flat Colors");
        public static string DisplayStyleRealistic => multiLan.Translate("Realistic");        
    }
}
