namespace PlantingFamilyManager; // the tool's own resource accessor: other parts hold global classes of the same name
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed class ResourceStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal ResourceStrings() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager() {
            if (object.ReferenceEquals(resourceMan, null)) {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LocalVsOnlineDiffUtil.Properties.AppResources", typeof(ResourceStrings).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
        
        internal static global::System.Globalization.CultureInfo Culture() {
            return resourceCulture;
        }
        
        internal static void SetCulture(global::System.Globalization.CultureInfo culture) {
            resourceCulture = culture;
        }
        
        internal static string ResourceString001() {
            return ResourceManager().GetString("ApplicationTitle", resourceCulture);
        }
        
        internal static string ResourceString002() {
            return ResourceManager().GetString("DefaultRibbonPanelName", resourceCulture);
        }
        
        internal static string ResourceString003() {
            return ResourceManager().GetString("DefaultRibbonTabName", resourceCulture);
        }
        
        internal static string ResourceString004() {
            return ResourceManager().GetString("DockableBtnAboutLongDescription", resourceCulture);
        }
        
        internal static string ResourceString005() {
            return ResourceManager().GetString("DockableBtnAboutLongDescription_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString006() {
            return ResourceManager().GetString("DockableBtnAboutShortDescription", resourceCulture);
        }
        
        internal static string ResourceString007() {
            return ResourceManager().GetString("DockableBtnAboutShortDescription_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString008() {
            return ResourceManager().GetString("DockableBtnAboutTitle", resourceCulture);
        }
        
        internal static string ResourceString009() {
            return ResourceManager().GetString("DockableBtnAddNameDescription", resourceCulture);
        }
        
        internal static string ResourceString010() {
            return ResourceManager().GetString("DockableBtnAddNameDescription_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString011() {
            return ResourceManager().GetString("DockableBtnAddNameText", resourceCulture);
        }
        
        internal static string ResourceString012() {
            return ResourceManager().GetString("DockableBtnAddNameText_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString013() {
            return ResourceManager().GetString("DockableBtnCheckGRCBlocksCSVDescription", resourceCulture);
        }
        
        internal static string ResourceString014() {
            return ResourceManager().GetString("DockableBtnCheckGRCBlocksCSVDescription_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString015() {
            return ResourceManager().GetString("DockableBtnCheckGRCBlocksCSVText", resourceCulture);
        }
        
        internal static string ResourceString016() {
            return ResourceManager().GetString("DockableBtnCheckGRCBlocksCSVText_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString017() {
            return ResourceManager().GetString("DockableBtnCheckMultiDescription", resourceCulture);
        }
        
        internal static string ResourceString018() {
            return ResourceManager().GetString("DockableBtnCheckMultiDescription_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString019() {
            return ResourceManager().GetString("DockableBtnCheckMultiText", resourceCulture);
        }
        
        internal static string ResourceString020() {
            return ResourceManager().GetString("DockableBtnCheckMultiText_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString021() {
            return ResourceManager().GetString("DockableBtnClearDescription", resourceCulture);
        }
        
        internal static string ResourceString022() {
            return ResourceManager().GetString("DockableBtnClearDescription_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString023() {
            return ResourceManager().GetString("DockableBtnClearText", resourceCulture);
        }
        
        internal static string ResourceString024() {
            return ResourceManager().GetString("DockableBtnClearText_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString025() {
            return ResourceManager().GetString("DockableBtnCSVAndDatabaseDiffDescription", resourceCulture);
        }
        
        internal static string ResourceString026() {
            return ResourceManager().GetString("DockableBtnCSVAndDatabaseDiffDescription_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString027() {
            return ResourceManager().GetString("DockableBtnCSVAndDatabaseDiffText", resourceCulture);
        }
        
        internal static string ResourceString028() {
            return ResourceManager().GetString("DockableBtnCSVAndDatabaseDiffText_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString029() {
            return ResourceManager().GetString("DockableBtnDatabaseDiffDescription", resourceCulture);
        }
        
        internal static string ResourceString030() {
            return ResourceManager().GetString("DockableBtnDatabaseDiffDescription_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString031() {
            return ResourceManager().GetString("DockableBtnDatabaseDiffText", resourceCulture);
        }
        
        internal static string ResourceString032() {
            return ResourceManager().GetString("DockableBtnDatabaseDiffText_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString033() {
            return ResourceManager().GetString("DockableBtnExchangeUploadDescription", resourceCulture);
        }
        
        internal static string ResourceString034() {
            return ResourceManager().GetString("DockableBtnExchangeUploadDescription_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString035() {
            return ResourceManager().GetString("DockableBtnExchangeUploadDescriptionTooltip", resourceCulture);
        }
        
        internal static string ResourceString036() {
            return ResourceManager().GetString("DockableBtnExchangeUploadDescriptionTooltip_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString037() {
            return ResourceManager().GetString("DockableBtnExchangeUploadTitle", resourceCulture);
        }
        
        internal static string ResourceString038() {
            return ResourceManager().GetString("DockableBtnExchangeUploadTitle_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString039() {
            return ResourceManager().GetString("DockableBtnFilterDataDescription", resourceCulture);
        }
        
        internal static string ResourceString040() {
            return ResourceManager().GetString("DockableBtnFilterDataDescription_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString041() {
            return ResourceManager().GetString("DockableBtnFilterDataText", resourceCulture);
        }
        
        internal static string ResourceString042() {
            return ResourceManager().GetString("DockableBtnFilterDataText_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString043() {
            return ResourceManager().GetString("DockableBtnFreightDataStructureProcessingDescription", resourceCulture);
        }
        
        internal static string ResourceString044() {
            return ResourceManager().GetString("DockableBtnFreightDataStructureProcessingDescription_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString045() {
            return ResourceManager().GetString("DockableBtnFreightDataStructureProcessingText", resourceCulture);
        }
        
        internal static string ResourceString046() {
            return ResourceManager().GetString("DockableBtnFreightDataStructureProcessingText_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString047() {
            return ResourceManager().GetString("DockableBtnHelpDescription", resourceCulture);
        }
        
        internal static string ResourceString048() {
            return ResourceManager().GetString("DockableBtnHelpDescription_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString049() {
            return ResourceManager().GetString("DockableBtnHelpDesText", resourceCulture);
        }
        
        internal static string ResourceString050() {
            return ResourceManager().GetString("DockableBtnHelpDesText_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString051() {
            return ResourceManager().GetString("DockableBtnHelpText", resourceCulture);
        }
        
        internal static string ResourceString052() {
            return ResourceManager().GetString("DockableBtnHelpText_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString053() {
            return ResourceManager().GetString("DockableBtnImportCSVFileDescription", resourceCulture);
        }
        
        internal static string ResourceString054() {
            return ResourceManager().GetString("DockableBtnImportCSVFileDescription_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString055() {
            return ResourceManager().GetString("DockableBtnImportCSVFileText", resourceCulture);
        }
        
        internal static string ResourceString056() {
            return ResourceManager().GetString("DockableBtnImportCSVFileText_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString057() {
            return ResourceManager().GetString("DockableBtnImportSignalListDescription", resourceCulture);
        }
        
        internal static string ResourceString058() {
            return ResourceManager().GetString("DockableBtnImportSignalListDescription_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString059() {
            return ResourceManager().GetString("DockableBtnImportSignalListText", resourceCulture);
        }
        
        internal static string ResourceString060() {
            return ResourceManager().GetString("DockableBtnImportSignalListText_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString061() {
            return ResourceManager().GetString("DockableBtnModifySignalDescription", resourceCulture);
        }
        
        internal static string ResourceString062() {
            return ResourceManager().GetString("DockableBtnModifySignalDescription_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString063() {
            return ResourceManager().GetString("DockableBtnModifySignalText", resourceCulture);
        }
        
        internal static string ResourceString064() {
            return ResourceManager().GetString("DockableBtnModifySignalText_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString065() {
            return ResourceManager().GetString("DockableBtnOnlineDiffDescription", resourceCulture);
        }
        
        internal static string ResourceString066() {
            return ResourceManager().GetString("DockableBtnOnlineDiffDescription_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString067() {
            return ResourceManager().GetString("DockableBtnOnlineDiffDescriptionTooltip", resourceCulture);
        }
        
        internal static string ResourceString068() {
            return ResourceManager().GetString("DockableBtnOnlineDiffDescriptionTooltip_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString069() {
            return ResourceManager().GetString("DockableBtnOnlineDiffTitle", resourceCulture);
        }
        
        internal static string ResourceString070() {
            return ResourceManager().GetString("DockableBtnOnlineDiffTitle_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString071() {
            return ResourceManager().GetString("DockableBtnQuitDescription", resourceCulture);
        }
        
        internal static string ResourceString072() {
            return ResourceManager().GetString("DockableBtnQuitDescription_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString073() {
            return ResourceManager().GetString("DockableBtnQuitTitle", resourceCulture);
        }
        
        internal static string ResourceString074() {
            return ResourceManager().GetString("DockableBtnQuitTitle_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString075() {
            return ResourceManager().GetString("DockableBtnReLoadXmlDatabaseDescription", resourceCulture);
        }
        
        internal static string ResourceString076() {
            return ResourceManager().GetString("DockableBtnReLoadXmlDatabaseDescription_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString077() {
            return ResourceManager().GetString("DockableBtnReLoadXmlDatabaseText", resourceCulture);
        }
        
        internal static string ResourceString078() {
            return ResourceManager().GetString("DockableBtnReLoadXmlDatabaseText_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString079() {
            return ResourceManager().GetString("DockableBtnReloadXmlTestDescription", resourceCulture);
        }
        
        internal static string ResourceString080() {
            return ResourceManager().GetString("DockableBtnReloadXmlTestDescription_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString081() {
            return ResourceManager().GetString("DockableBtnReloadXmlTestText", resourceCulture);
        }
        
        internal static string ResourceString082() {
            return ResourceManager().GetString("DockableBtnReloadXmlTestText_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString083() {
            return ResourceManager().GetString("DockableBtnRunAddNameDescription", resourceCulture);
        }
        
        internal static string ResourceString084() {
            return ResourceManager().GetString("DockableBtnRunAddNameDescription_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString085() {
            return ResourceManager().GetString("DockableBtnRunAddNameText", resourceCulture);
        }
        
        internal static string ResourceString086() {
            return ResourceManager().GetString("DockableBtnRunAddNameText_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString087() {
            return ResourceManager().GetString("DockableBtnRunAssignSignalDescription", resourceCulture);
        }
        
        internal static string ResourceString088() {
            return ResourceManager().GetString("DockableBtnRunAssignSignalDescription_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString089() {
            return ResourceManager().GetString("DockableBtnRunOnlineVersionDescription", resourceCulture);
        }
        
        internal static string ResourceString090() {
            return ResourceManager().GetString("DockableBtnRunOnlineVersionDescription_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString091() {
            return ResourceManager().GetString("DockableBtnRunOnlineVersionText", resourceCulture);
        }
        
        internal static string ResourceString092() {
            return ResourceManager().GetString("DockableBtnRunOnlineVersionText_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString093() {
            return ResourceManager().GetString("DockableBtnSignalViewerDescription", resourceCulture);
        }
        
        internal static string ResourceString094() {
            return ResourceManager().GetString("DockableBtnSignalViewerDescription_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString095() {
            return ResourceManager().GetString("DockableBtnSignalViewerText", resourceCulture);
        }
        
        internal static string ResourceString096() {
            return ResourceManager().GetString("DockableBtnSignalViewerText_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString097() {
            return ResourceManager().GetString("DockableBtnVersionMappingDescription", resourceCulture);
        }
        
        internal static string ResourceString098() {
            return ResourceManager().GetString("DockableBtnVersionMappingDescription_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString099() {
            return ResourceManager().GetString("DockablePanelCSVAndDatabaseDiffPanelTitle", resourceCulture);
        }
        
        internal static string ResourceString100() {
            return ResourceManager().GetString("DockablePanelCSVAndDatabaseDiffPanelTitle_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString101() {
            return ResourceManager().GetString("DockablePanelCSVFileProcessingTitle", resourceCulture);
        }
        
        internal static string ResourceString102() {
            return ResourceManager().GetString("DockablePanelCSVFileProcessingTitle_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString103() {
            return ResourceManager().GetString("DockablePanelCSVFileQueryTitle", resourceCulture);
        }
        
        internal static string ResourceString104() {
            return ResourceManager().GetString("DockablePanelCSVFileQueryTitle_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString105() {
            return ResourceManager().GetString("DockablePanelDataNullProcessTitle", resourceCulture);
        }
        
        internal static string ResourceString106() {
            return ResourceManager().GetString("DockablePanelDataNullProcessTitle_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString107() {
            return ResourceManager().GetString("DockablePanelDatabaseDiffPanelTitle", resourceCulture);
        }
        
        internal static string ResourceString108() {
            return ResourceManager().GetString("DockablePanelDatabaseDiffPanelTitle_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString109() {
            return ResourceManager().GetString("DockablePanelDataClearTitle", resourceCulture);
        }
        
        internal static string ResourceString110() {
            return ResourceManager().GetString("DockablePanelDataClearTitle_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString111() {
            return ResourceManager().GetString("DockablePanelExchangeFileProcessingTitle", resourceCulture);
        }
        
        internal static string ResourceString112() {
            return ResourceManager().GetString("DockablePanelExchangeFileProcessingTitle_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString113() {
            return ResourceManager().GetString("DockablePanelExchangeFileQueryPanelTitle", resourceCulture);
        }
        
        internal static string ResourceString114() {
            return ResourceManager().GetString("DockablePanelExchangeFileQueryPanelTitle_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString115() {
            return ResourceManager().GetString("DockablePanelReLoadXmlDBTitle", resourceCulture);
        }
        
        internal static string ResourceString116() {
            return ResourceManager().GetString("DockablePanelReLoadXmlDBTitle_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString117() {
            return ResourceManager().GetString("DockablePanelRunSignalAssignTitle", resourceCulture);
        }
        
        internal static string ResourceString118() {
            return ResourceManager().GetString("DockablePanelRunSignalAssignTitle_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString119() {
            return ResourceManager().GetString("DockablePanelSignalViewerTitle", resourceCulture);
        }
        
        internal static string ResourceString120() {
            return ResourceManager().GetString("DockablePanelSignalViewerTitle_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString121() {
            return ResourceManager().GetString("DockablePanelVersionMappingTitle", resourceCulture);
        }
        
        internal static string ResourceString122() {
            return ResourceManager().GetString("DockablePanelVersionMappingTitle_Tooltip", resourceCulture);
        }
        
        internal static string ResourceString123() {
            return ResourceManager().GetString("fscalc_add_calculation", resourceCulture);
        }
        
        internal static string ResourceString124() {
            return ResourceManager().GetString("fscalc_btn_change_name", resourceCulture);
        }
        
        internal static string ResourceString125() {
            return ResourceManager().GetString("fscalc_btn_clean_all", resourceCulture);
        }
        
        internal static string ResourceString126() {
            return ResourceManager().GetString("fscalc_btn_delete", resourceCulture);
        }
        
        internal static string ResourceString127() {
            return ResourceManager().GetString("fscalc_btn_import_databanks", resourceCulture);
        }
        
        internal static string ResourceString128() {
            return ResourceManager().GetString("fscalc_btn_modify", resourceCulture);
        }
        
        internal static string ResourceString129() {
            return ResourceManager().GetString("fscalc_btn_next", resourceCulture);
        }
        
        internal static string ResourceString130() {
            return ResourceManager().GetString("fscalc_btn_remove_unused_parameters", resourceCulture);
        }
        
        internal static string ResourceString131() {
            return ResourceManager().GetString("fscalc_cannot_format", resourceCulture);
        }
        
        internal static string ResourceString132() {
            return ResourceManager().GetString("fscalc_cannot_format_decimal_place", resourceCulture);
        }
        
        internal static string ResourceString133() {
            return ResourceManager().GetString("fscalc_cannot_use_formula", resourceCulture);
        }
        
        internal static string ResourceString134() {
            return ResourceManager().GetString("fscalc_combo_output_value_type_dynamic_prefix", resourceCulture);
        }
        
        internal static string ResourceString135() {
            return ResourceManager().GetString("fscalc_combo_output_value_type_static", resourceCulture);
        }
        
        internal static string ResourceString136() {
            return ResourceManager().GetString("fscalc_grp_calculation_title", resourceCulture);
        }
        
        internal static string ResourceString137() {
            return ResourceManager().GetString("fscalc_grp_output_value_title", resourceCulture);
        }
        
        internal static string ResourceString138() {
            return ResourceManager().GetString("fscalc_lbl_formula_title", resourceCulture);
        }
        
        internal static string ResourceString139() {
            return ResourceManager().GetString("fscalc_lbl_parameter_value_title", resourceCulture);
        }
        
        internal static string ResourceString140() {
            return ResourceManager().GetString("fscalc_lbl_title_name", resourceCulture);
        }
        
        internal static string ResourceString141() {
            return ResourceManager().GetString("fscalc_lbl_title_null_value_handling", resourceCulture);
        }
        
        internal static string ResourceString142() {
            return ResourceManager().GetString("fscalc_lbl_title_option", resourceCulture);
        }
        
        internal static string ResourceString143() {
            return ResourceManager().GetString("fscalc_lbl_title_output", resourceCulture);
        }
        
        internal static string ResourceString144() {
            return ResourceManager().GetString("fscalc_lbl_title_output_type", resourceCulture);
        }
        
        internal static string ResourceString145() {
            return ResourceManager().GetString("fscalc_lbl_title_static_value", resourceCulture);
        }
        
        internal static string ResourceString146() {
            return ResourceManager().GetString("fscalc_lbl_title_value_source", resourceCulture);
        }
        
        internal static string ResourceString147() {
            return ResourceManager().GetString("fscalc_lbl_variables_title", resourceCulture);
        }
        
        internal static string ResourceString148() {
            return ResourceManager().GetString("fscalc_show_calculation_number", resourceCulture);
        }
        
        internal static string ResourceString149() {
            return ResourceManager().GetString("fscalc_title_formulation_helper", resourceCulture);
        }
        
        internal static string ResourceString150() {
            return ResourceManager().GetString("fscalc_title_library_manager", resourceCulture);
        }
        
        internal static string ResourceString151() {
            return ResourceManager().GetString("fscalc_variable_manager", resourceCulture);
        }
        
        internal static string ResourceString152() {
            return ResourceManager().GetString("fscalc_warn_database_variable_is_not_found", resourceCulture);
        }
        
        internal static string ResourceString153() {
            return ResourceManager().GetString("fscalc_warn_no_parameter_linked", resourceCulture);
        }
        
        internal static string ResourceString154() {
            return ResourceManager().GetString("grc_gg", resourceCulture);
        }
        
        internal static string ResourceString155() {
            return ResourceManager().GetString("uws_add_command_caption", resourceCulture);
        }
        
        internal static string ResourceString156() {
            return ResourceManager().GetString("uws_add_command_caption_tooltip", resourceCulture);
        }
        
        internal static string ResourceString157() {
            return ResourceManager().GetString("uws_choose_panel_caption", resourceCulture);
        }
        
        internal static string ResourceString158() {
            return ResourceManager().GetString("uws_choose_panel_caption_tooltip", resourceCulture);
        }
        
        internal static string ResourceString159() {
            return ResourceManager().GetString("uws_choose_tab_caption", resourceCulture);
        }
        
        internal static string ResourceString160() {
            return ResourceManager().GetString("uws_choose_tab_caption_tooltip", resourceCulture);
        }
        
        internal static string ResourceString161() {
            return ResourceManager().GetString("uws_command_list", resourceCulture);
        }
        
        internal static string ResourceString162() {
            return ResourceManager().GetString("uws_command_list_tooltip", resourceCulture);
        }
        
        internal static string ResourceString163() {
            return ResourceManager().GetString("uws_command_name", resourceCulture);
        }
        
        internal static string ResourceString164() {
            return ResourceManager().GetString("uws_command_name_tooltip", resourceCulture);
        }
        
        internal static string ResourceString165() {
            return ResourceManager().GetString("uws_delete_command_caption", resourceCulture);
        }
        
        internal static string ResourceString166() {
            return ResourceManager().GetString("uws_delete_command_caption_tooltip", resourceCulture);
        }
        
        internal static string ResourceString167() {
            return ResourceManager().GetString("uws_html_manual_title", resourceCulture);
        }
        
        internal static string ResourceString168() {
            return ResourceManager().GetString("uws_html_manual_title_tooltip", resourceCulture);
        }
        
        internal static string ResourceString169() {
            return ResourceManager().GetString("uws_new_panel_name", resourceCulture);
        }
        
        internal static string ResourceString170() {
            return ResourceManager().GetString("uws_new_panel_name_tooltip", resourceCulture);
        }
        
        internal static string ResourceString171() {
            return ResourceManager().GetString("uws_new_panel_text", resourceCulture);
        }
        
        internal static string ResourceString172() {
            return ResourceManager().GetString("uws_new_panel_text_tooltip", resourceCulture);
        }
        
        internal static string ResourceString173() {
            return ResourceManager().GetString("uws_new_tab_text", resourceCulture);
        }
        
        internal static string ResourceString174() {
            return ResourceManager().GetString("uws_new_tab_text_tooltip", resourceCulture);
        }
        
        internal static string ResourceString175() {
            return ResourceManager().GetString("uws_panel_list_0", resourceCulture);
        }
        
        internal static string ResourceString176() {
            return ResourceManager().GetString("uws_panel_list_0_tooltip", resourceCulture);
        }
        
        internal static string ResourceString177() {
            return ResourceManager().GetString("uws_script_file", resourceCulture);
        }
        
        internal static string ResourceString178() {
            return ResourceManager().GetString("uws_script_file_tooltip", resourceCulture);
        }
        
        internal static string ResourceString179() {
            return ResourceManager().GetString("uws_script_main_title", resourceCulture);
        }
        
        internal static string ResourceString180() {
            return ResourceManager().GetString("uws_script_main_title_tooltip", resourceCulture);
        }
    }
