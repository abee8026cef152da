using System;
using Microsoft.VisualBasic.CompilerServices;

/// <summary>
///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
/// </summary>
// Этот класс был автоматически создан при помощи StronglyTypedResourceBuilder
// Класса генератором, в рамках построения, таких как ResGen или Visual Studio.
// Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
// с параметром /str или перестройте свой VS-проект.
[StandardModule]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::Microsoft.VisualBasic.HideModuleName()]
internal sealed class AddinIdResource {
	
	private static global::System.Resources.ResourceManager resourceMan;
	
	private static global::System.Globalization.CultureInfo resourceCulture;
	
	/// <summary>
	///   Возврат кэшированного экземпляра ResourceManager, используемого этим классом.
	/// </summary>
	internal static global::System.Resources.ResourceManager GetResourceManager() {
		if (object.ReferenceEquals(resourceMan, null)) {
			global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Environment.Models.Icon.AddinIdResource", typeof(AddinIdResource).Assembly);
			resourceMan = temp;
		}
		return resourceMan;
	}

	/// <summary>
	///   Перезаписывает свойство CurrentUICulture текущего потока для всех
	///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
	/// </summary>
	internal static global::System.Globalization.CultureInfo GetCulture() {
		return resourceCulture;
	}
	
	internal static void SetCulture(global::System.Globalization.CultureInfo e) {
		resourceCulture = e;
	}
	
	/// <summary>
	///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap Save64() {
		object obj = GetResourceManager().GetObject("16-save_64", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap ReleaseIcon() {
		object obj = GetResourceManager().GetObject("ReleaseIcon", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Atm3135() {
		object obj = GetResourceManager().GetObject("Round_-_3135_-_ATM_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap FreetypeAtm() {
		object obj = GetResourceManager().GetObject("Freetype_-_85_-_Atm_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Atm01() {
		object obj = GetResourceManager().GetObject("atm01", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Spacer2() {
		object obj = GetResourceManager().GetObject("spacer_2", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Logo3131() {
		object obj = GetResourceManager().GetObject("Rounded_-_3131_-_GalraNex_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap StuffTool() {
		object obj = GetResourceManager().GetObject("Rounded_-_3132_-_Stuff_tool_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Freetype3138() {
		object obj = GetResourceManager().GetObject("Rounded_-_3138_-_Freetype_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Atm3129() {
		object obj = GetResourceManager().GetObject("Rounded_-_3129_-_Atm_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Assistant() {
		object obj = GetResourceManager().GetObject("Rounded_-_3137_-_Pomoshnik_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Brick() {
		object obj = GetResourceManager().GetObject("Rounded_-_3125_-_Brick_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Freetype2024White() {
		object obj = GetResourceManager().GetObject("Rounded_-_3136_-_Freetype_2024_16_white", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Pen828() {
		object obj = GetResourceManager().GetObject("Rounded_-_828_-_Pen_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Cipher() {
		object obj = GetResourceManager().GetObject("Rounded_-_435_-_Shifr_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Cluster() {
		object obj = GetResourceManager().GetObject("Rounded_-_3130_-_Klaster_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Wire() {
		object obj = GetResourceManager().GetObject("Rounded_-_3133_-_Wire_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Walcro() {
		object obj = GetResourceManager().GetObject("Rounded_-_3134_-_Walcro_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap MirrorH() {
		object obj = GetResourceManager().GetObject("Rounded_-_3123_-_Mirror_h_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Checklist() {
		object obj = GetResourceManager().GetObject("Rounded_-_713_-_Checklist_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Blocks() {
		object obj = GetResourceManager().GetObject("Rounded_-_608_-_Blocks_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Basement3128() {
		object obj = GetResourceManager().GetObject("Rounded_-_3128_-_Podval_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap ImagePlus() {
		object obj = GetResourceManager().GetObject("Rounded_-_791_-_ImagePlus_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap MirrorA() {
		object obj = GetResourceManager().GetObject("Rounded_-_3126_-_Mirror_a_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap EnvironmentBadge01() {
		object obj = GetResourceManager().GetObject("sybebex_-_envir_-_01", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Filter437() {
		object obj = GetResourceManager().GetObject("Rounded_-_437_-_Filter_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Environment16() {
		object obj = GetResourceManager().GetObject("Environment_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Swap() {
		object obj = GetResourceManager().GetObject("Rounded_-_3127_swap_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Remount() {
		object obj = GetResourceManager().GetObject("Rounded_-_3124_-_Remount_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap StackOverflow16() {
		object obj = GetResourceManager().GetObject("stackoverflow_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Param3122() {
		object obj = GetResourceManager().GetObject("Rounded_-_3122_-_Param_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Stairs() {
		object obj = GetResourceManager().GetObject("Rounded_-_756_-_Stairs_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Etag() {
		object obj = GetResourceManager().GetObject("Rounded_-_243_-_ETaG_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Tickets() {
		object obj = GetResourceManager().GetObject("Rounded_-_796_-_Tickets_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Grid146() {
		object obj = GetResourceManager().GetObject("Rounded_-_146_-_Grid_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap ArrowBentLeft() {
		object obj = GetResourceManager().GetObject("Rounded_-_15_-_Arrow_-_bent_-_left_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Pickaxe() {
		object obj = GetResourceManager().GetObject("Rounded_-_20_-_Pickaxe_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap ColumnTool() {
		object obj = GetResourceManager().GetObject("Rounded_-_188_-_ColumnElrino_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Logo16Xp() {
		object obj = GetResourceManager().GetObject("GalraNex_-_16xp", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Gear206() {
		object obj = GetResourceManager().GetObject("Rounded_-_206_-_Gear_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Attention() {
		object obj = GetResourceManager().GetObject("Rounded_-_207_-_Attention_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Chats() {
		object obj = GetResourceManager().GetObject("Rounded_-_201_-_Chats_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Duplicate2038() {
		object obj = GetResourceManager().GetObject("Duplicate_-_2038_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap TableQuality() {
		object obj = GetResourceManager().GetObject("Rounded_-_330_-_Table_-_quality_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap GroupObjects() {
		object obj = GetResourceManager().GetObject("Rounded_-_294_-_Group_Objects_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Duplicate2028() {
		object obj = GetResourceManager().GetObject("Duplicate_-_2028_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap ScheduleQualityClock() {
		object obj = GetResourceManager().GetObject("Rounded_-_285_-_Schedule_-_quality_-_3_-_Clock_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Duplicate2021() {
		object obj = GetResourceManager().GetObject("Duplicate_-_2021_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Linemen() {
		object obj = GetResourceManager().GetObject("Rounded_-_166_-_linemen_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Hide() {
		object obj = GetResourceManager().GetObject("Rounded_-_164_-_Hide_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Duplicate2010() {
		object obj = GetResourceManager().GetObject("Duplicate_-_2010_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Tiling() {
		object obj = GetResourceManager().GetObject("Rounded_-_155_-_Tiling_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Coins2() {
		object obj = GetResourceManager().GetObject("Rounded_-_337_-_Coins_-_2_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Radar() {
		object obj = GetResourceManager().GetObject("Rounded_-_338_-_Radar_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Adblock() {
		object obj = GetResourceManager().GetObject("Rounded_-_326_-_Adblock_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap MoveToAnotherProject() {
		object obj = GetResourceManager().GetObject("GalraNex_-_16_-_Move_to_another_project", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Coins() {
		object obj = GetResourceManager().GetObject("Rounded_-_337_-_Coins_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Check318() {
		object obj = GetResourceManager().GetObject("Rounded_-_318_-_Check_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap SelectMultiple() {
		object obj = GetResourceManager().GetObject("Rounded_-_307_-_Select_multiple_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Back308() {
		object obj = GetResourceManager().GetObject("Rounded_-_308_-_Back_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Archive356() {
		object obj = GetResourceManager().GetObject("Rounded_-_356_-_Archive_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap BookNotepad() {
		object obj = GetResourceManager().GetObject("Rounded_-_351_-_Book_-_notepad_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Confetti() {
		object obj = GetResourceManager().GetObject("Rounded_-_347_-_Confetti_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Duplicate2059() {
		object obj = GetResourceManager().GetObject("Duplicate_-_2059_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap HandCursor3() {
		object obj = GetResourceManager().GetObject("Rounded_-_272_-_Hand_-_Cursor_-_3_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Arabesque() {
		object obj = GetResourceManager().GetObject("Rounded_-_256_-_Arabesc_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Duplicate2049() {
		object obj = GetResourceManager().GetObject("Duplicate_-_2049_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Train() {
		object obj = GetResourceManager().GetObject("Rounded_-_262_-_Train_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Tag() {
		object obj = GetResourceManager().GetObject("Rounded_-_260_-_Tag_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Numbering() {
		object obj = GetResourceManager().GetObject("Rounded_-_251_-_Numbering_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap RecycleBin() {
		object obj = GetResourceManager().GetObject("Rounded_-_236_-_Recycle_Bin_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Shoe246() {
		object obj = GetResourceManager().GetObject("Rounded_-_246_-_Shoe_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Duplicate2066() {
		object obj = GetResourceManager().GetObject("Duplicate_-_2066_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Petya() {
		object obj = GetResourceManager().GetObject("Rounded_-_479_-_Petya_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Wishes() {
		object obj = GetResourceManager().GetObject("Rounded_-_739_-_Wishes_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Blueprint() {
		object obj = GetResourceManager().GetObject("Rounded_-_705_-_Blueprint_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Ears() {
		object obj = GetResourceManager().GetObject("Rounded_-_482_-_Ears_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap ElectricScooter() {
		object obj = GetResourceManager().GetObject("Rounded_-_473_-_Electric_Scooter_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap StackOverflow24() {
		object obj = GetResourceManager().GetObject("stackoverflow_-_24", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap College2() {
		object obj = GetResourceManager().GetObject("Rounded_-_500_-_College_-_2_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Duplicate2143() {
		object obj = GetResourceManager().GetObject("Duplicate_-_2143_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Balancer7() {
		object obj = GetResourceManager().GetObject("Rounded_-_452_-_Balancer_-_7_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Parameter2() {
		object obj = GetResourceManager().GetObject("Rounded_-_606_-_Parameter_-_2_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Tart() {
		object obj = GetResourceManager().GetObject("Rounded_-_487_-_Tart_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Flats() {
		object obj = GetResourceManager().GetObject("Rounded_-_593_-_Flats_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Command988() {
		object obj = GetResourceManager().GetObject("Free_-_988_-_Command_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Hat() {
		object obj = GetResourceManager().GetObject("Rounded_-_539_-_Hat_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Pointer() {
		object obj = GetResourceManager().GetObject("Rounded_-_622_-_Pointer_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Cash() {
		object obj = GetResourceManager().GetObject("Rounded_-_602_-_Cash_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Link() {
		object obj = GetResourceManager().GetObject("Rounded_-_631_-_Link_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Trash555() {
		object obj = GetResourceManager().GetObject("Rounded_-_555_-_Trash_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Duplicate2079() {
		object obj = GetResourceManager().GetObject("Duplicate_-_2079_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Binocular567() {
		object obj = GetResourceManager().GetObject("Rounded_-_567_-_Binocular_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Camera() {
		object obj = GetResourceManager().GetObject("Rounded_-_661_-_Camera_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Duplicate2075() {
		object obj = GetResourceManager().GetObject("Duplicate_-_2075_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Tomato() {
		object obj = GetResourceManager().GetObject("Rounded_-_556_-_Tomato_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap AirVent() {
		object obj = GetResourceManager().GetObject("Rounded_-_691_-_Air_vent_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Ant() {
		object obj = GetResourceManager().GetObject("Rounded_-_677_-_Ant_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Grid738() {
		object obj = GetResourceManager().GetObject("Rounded_-_738_-_Grid_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Scoop() {
		object obj = GetResourceManager().GetObject("Rounded_-_693_-_Scoop_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Scoop2() {
		object obj = GetResourceManager().GetObject("Rounded_-_693_-_Scoop_-_2_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap ChangePath() {
		object obj = GetResourceManager().GetObject("Rounded_-_712_-_Change_Path_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Glasses() {
		object obj = GetResourceManager().GetObject("Rounded_-_699_-_Glasses_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Toilet() {
		object obj = GetResourceManager().GetObject("Rounded_-_745_-_Unitazik_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Duplicate2118() {
		object obj = GetResourceManager().GetObject("Duplicate_-_2118_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Kitten() {
		object obj = GetResourceManager().GetObject("Rounded_-_779_-_Kitten_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Pen3009() {
		object obj = GetResourceManager().GetObject("Round_-_3009_-_pen_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap OpenEnvelope() {
		object obj = GetResourceManager().GetObject("Rounded_-_765_-_Open_Envelope_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Pen3023() {
		object obj = GetResourceManager().GetObject("Round_-_3023_-_pen_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Desk() {
		object obj = GetResourceManager().GetObject("Rounded_-_793_-_Desk_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Hammer797() {
		object obj = GetResourceManager().GetObject("Rounded_-_797_-_hammer_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap BackLeft() {
		object obj = GetResourceManager().GetObject("Rounded_-_843_-_Back_-_left_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap BackLeftRotate() {
		object obj = GetResourceManager().GetObject("Rounded_-_843_-_Back_-_left_rotate_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Map() {
		object obj = GetResourceManager().GetObject("Rounded_-_827_-_Map_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap AddMoney() {
		object obj = GetResourceManager().GetObject("Rounded_-_878_-_Add_Money_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Lego() {
		object obj = GetResourceManager().GetObject("Rounded_-_846_-_LEGO_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap MetroLogo() {
		object obj = GetResourceManager().GetObject("GalraNex_-_24_-_Pelvonix_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Excavator() {
		object obj = GetResourceManager().GetObject("Round_-_3010_-_Excavator_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Money() {
		object obj = GetResourceManager().GetObject("Rounded_-_888_-_Money_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Sp822() {
		object obj = GetResourceManager().GetObject("Rounded_-_822_-_SP_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Bucket() {
		object obj = GetResourceManager().GetObject("Rounded_-_749_-_Bucket_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap TotalAudit() {
		object obj = GetResourceManager().GetObject("Rounded_-_891_-_Total_Audit_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Email() {
		object obj = GetResourceManager().GetObject("Rounded_-_903_-_Email_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Automatic908() {
		object obj = GetResourceManager().GetObject("Rounded_-_908_-_Automatic_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Dog() {
		object obj = GetResourceManager().GetObject("Rounded_-_887_-_Dog_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap ShowNumber() {
		object obj = GetResourceManager().GetObject("GalraNex_-_16_-_Show_number", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap EmojiFun() {
		object obj = GetResourceManager().GetObject("16_-_Emoji_-_Fun", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap EnvirPict16() {
		object obj = GetResourceManager().GetObject("Envir_-_puct_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap EnvirPict16_09() {
		object obj = GetResourceManager().GetObject("Envir_-_puct_-_16_-_09", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Duplicate2085() {
		object obj = GetResourceManager().GetObject("Duplicate_-_2085_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap EnvirPict32_09() {
		object obj = GetResourceManager().GetObject("Envir_-_puct_-_32_-_09", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap EnvirPict16_08() {
		object obj = GetResourceManager().GetObject("Envir_-_puct_-_16_-_08", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap EnvirPict16_05() {
		object obj = GetResourceManager().GetObject("Envir_-_puct_-_16_-_05", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap EnvirPict32_04() {
		object obj = GetResourceManager().GetObject("Envir_-_puct_-_32_-_04", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap EnvirPict16_06() {
		object obj = GetResourceManager().GetObject("Envir_-_puct_-_16_-_06", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap EnvirPict16_07() {
		object obj = GetResourceManager().GetObject("Envir_-_puct_-_16_-_07", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap ListBullet32() {
		object obj = GetResourceManager().GetObject("List_-_12-Bullet-2_-_32", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap FrameFormat() {
		object obj = GetResourceManager().GetObject("FrameFormat_-_18_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap EnvirPict16_02() {
		object obj = GetResourceManager().GetObject("Envir_-_puct_-_16_-_02", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Refresh() {
		object obj = GetResourceManager().GetObject("Rounded_-_914_-_Refresh_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Download() {
		object obj = GetResourceManager().GetObject("Rounded_-_912_-_Download_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap LearningToolCircle() {
		object obj = GetResourceManager().GetObject("LearningTool_-_circle_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Bed16() {
		object obj = GetResourceManager().GetObject("GalraNex_-_72_-_Bed_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Exchange916() {
		object obj = GetResourceManager().GetObject("Rounded_-_916_-_Exchange_-_16x16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Sale16() {
		object obj = GetResourceManager().GetObject("GalraNex_-_48_-_Sale_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Cat16() {
		object obj = GetResourceManager().GetObject("GalraNex_-_96_-_Cat_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap EnvirPict32_06() {
		object obj = GetResourceManager().GetObject("Envir_-_puct_-_32_-_06", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap EnvirPict16_03() {
		object obj = GetResourceManager().GetObject("Envir_-_puct_-_16_-_03", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Dog2() {
		object obj = GetResourceManager().GetObject("GalraNex_-_96_-_Dog_2_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Cat32() {
		object obj = GetResourceManager().GetObject("GalraNex_-_96_-_Cat_-_32", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Tank7_16() {
		object obj = GetResourceManager().GetObject("GalraNex_-_58_-_Tank_7_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Tank7_32() {
		object obj = GetResourceManager().GetObject("GalraNex_-_58_-_Tank_7_-_32", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Compass() {
		object obj = GetResourceManager().GetObject("Rounded_-_652_-_Compass_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Bed32() {
		object obj = GetResourceManager().GetObject("GalraNex_-_72_-_Bed_-_32", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Calendar() {
		object obj = GetResourceManager().GetObject("Rounded_-_57_-_Calendar_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap House() {
		object obj = GetResourceManager().GetObject("Rounded_-_648_-_House_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Sale32() {
		object obj = GetResourceManager().GetObject("GalraNex_-_48_-_Sale_-_32", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Unclear() {
		object obj = GetResourceManager().GetObject("Rounded_-_78_-_unclear_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Notebook() {
		object obj = GetResourceManager().GetObject("Rounded_-_646_-_Notebook_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Filter682() {
		object obj = GetResourceManager().GetObject("Rounded_-_682_-_Filter_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Palette() {
		object obj = GetResourceManager().GetObject("Rounded_-_668_-_Palette_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Heyes() {
		object obj = GetResourceManager().GetObject("Round_-_2995_-_Heyes_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap ColorSample() {
		object obj = GetResourceManager().GetObject("Rounded_-_698_-_Color_Sample_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Skull() {
		object obj = GetResourceManager().GetObject("Rounded_-_693_-_Skull_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Trash667() {
		object obj = GetResourceManager().GetObject("Rounded_-_667_-_Trash_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap PieChart32() {
		object obj = GetResourceManager().GetObject("Rounded_-_61_-_Pie_-_Chart_-_32", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Clock() {
		object obj = GetResourceManager().GetObject("Rounded_-_56_-_Clock_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Sale64() {
		object obj = GetResourceManager().GetObject("GalraNex_-_48_-_Sale_-_64", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Duplicate2104() {
		object obj = GetResourceManager().GetObject("Duplicate_-_2104_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Off() {
		object obj = GetResourceManager().GetObject("DesignSets_-_96_-_Off_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Headphones() {
		object obj = GetResourceManager().GetObject("data-headphones_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Tank3_16() {
		object obj = GetResourceManager().GetObject("GalraNex_-_58_-_Tank_3_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Tank3_32() {
		object obj = GetResourceManager().GetObject("GalraNex_-_58_-_Tank_3_-_32", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Shoe1021() {
		object obj = GetResourceManager().GetObject("Rounded_-_1021_-_Shoe_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Shoe1021_3() {
		object obj = GetResourceManager().GetObject("Rounded_-_1021_-_Shoe_-_3_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap AddressBook() {
		object obj = GetResourceManager().GetObject("Rounded_-_1025_-_Address_Book_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Building() {
		object obj = GetResourceManager().GetObject("Rounded_-_1007_-_Building_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Nut() {
		object obj = GetResourceManager().GetObject("Rounded_-_1017_-_Nut_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Fuel3() {
		object obj = GetResourceManager().GetObject("Rounded_-_1027_-_Fuel_-_3_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap List3() {
		object obj = GetResourceManager().GetObject("Rounded_-_1001_-_List_-_3_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Tube() {
		object obj = GetResourceManager().GetObject("Rounded_-_993_-_Tube_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Chains() {
		object obj = GetResourceManager().GetObject("Rounded_-_1022_-_Chains_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap TestTube() {
		object obj = GetResourceManager().GetObject("Rounded_-_995_-_Test_-_Tube_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Window() {
		object obj = GetResourceManager().GetObject("Rounded_-_1024_-_Window_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Search959() {
		object obj = GetResourceManager().GetObject("Rounded_-_959_-_search_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap CurrencyBitcoin() {
		object obj = GetResourceManager().GetObject("Rounded_-_1009_-_Currency_-_Bitcoin_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Bullhorn() {
		object obj = GetResourceManager().GetObject("Rounded_-_968_-_Bullhorn_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Clip() {
		object obj = GetResourceManager().GetObject("Rounded_-_1012_-_Clip_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Cog() {
		object obj = GetResourceManager().GetObject("Rounded_-_1011_-_Cog_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Medal() {
		object obj = GetResourceManager().GetObject("Rounded_-_999_-_Medal_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Axe() {
		object obj = GetResourceManager().GetObject("Rounded_-_1006_-_Axe_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Calculator() {
		object obj = GetResourceManager().GetObject("Rounded_-_972_-_Calculator_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Clipboard() {
		object obj = GetResourceManager().GetObject("Rounded_-_1104_-_Clipboard_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Hammer1103() {
		object obj = GetResourceManager().GetObject("Rounded_-_1103_-_Hammer_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Aim() {
		object obj = GetResourceManager().GetObject("Rounded_-_1041_-_Aim_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap AddFiles() {
		object obj = GetResourceManager().GetObject("Rounded_-_1039_-_Add_Files_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Brain() {
		object obj = GetResourceManager().GetObject("Rounded_-_1119_-_Brain_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Node() {
		object obj = GetResourceManager().GetObject("Rounded_-_1094_-_Node_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Ruler() {
		object obj = GetResourceManager().GetObject("Rounded_-_1093_-_Ruler_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap AlignRight() {
		object obj = GetResourceManager().GetObject("Rounded_-_1090_-_Align_Right_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Disability() {
		object obj = GetResourceManager().GetObject("Rounded_-_1084_-_Disability_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Trello() {
		object obj = GetResourceManager().GetObject("Rounded_-_1096_-_Trello_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Binocular1123() {
		object obj = GetResourceManager().GetObject("Rounded_-_1123_-_Binocular_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Broom() {
		object obj = GetResourceManager().GetObject("Rounded_-_1081_-_Broom_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Exchange1097() {
		object obj = GetResourceManager().GetObject("Rounded_-_1097_-_Exchange_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Info() {
		object obj = GetResourceManager().GetObject("Rounded_-_1073_-_Info_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap StuffedRabbit() {
		object obj = GetResourceManager().GetObject("Rounded_-_1113_-_Stuffed_rabbit_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap InventoryNet() {
		object obj = GetResourceManager().GetObject("Rounded_-_1085_-_Inventory-Net_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Block() {
		object obj = GetResourceManager().GetObject("Rounded_-_1078_-_Block_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Audio32() {
		object obj = GetResourceManager().GetObject("GalraNex_-_10_-_Audio_32_01", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Copy1058() {
		object obj = GetResourceManager().GetObject("Rounded_-_1058_-_Copy_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Suitcase1038() {
		object obj = GetResourceManager().GetObject("Free_-_1038_-_Suitcase_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Inspection() {
		object obj = GetResourceManager().GetObject("Rounded_-_1086_-_Inspection_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Document() {
		object obj = GetResourceManager().GetObject("Rounded_-_1059_-_Document_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Convert() {
		object obj = GetResourceManager().GetObject("Rounded_-_1071_-_Convert_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap AddressBookWhite() {
		object obj = GetResourceManager().GetObject("Rounded_-_1025_-_Address_Book_-_16_white", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap UserInformation() {
		object obj = GetResourceManager().GetObject("Rounded_-_1060_-_User_Information_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap FindOffice() {
		object obj = GetResourceManager().GetObject("Rounded_-_1056_-_Find_office_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap InspectionWhite() {
		object obj = GetResourceManager().GetObject("Rounded_-_1086_-_Inspection_-_16_white", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap SchoolBinder() {
		object obj = GetResourceManager().GetObject("Rounded_-_1035_-_School_Binder_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Shower() {
		object obj = GetResourceManager().GetObject("Rounded_-_1032_-_Shower_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Devices() {
		object obj = GetResourceManager().GetObject("Rounded_-_1134_-_Devices_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Contacts() {
		object obj = GetResourceManager().GetObject("Rounded_-_1050_-_Contacts_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap CheckUp() {
		object obj = GetResourceManager().GetObject("Rounded_-_1068_-_Check_up_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Invisibility() {
		object obj = GetResourceManager().GetObject("Rounded_-_1028_-_Invisibility_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Cursor() {
		object obj = GetResourceManager().GetObject("Rounded_-_1048_-_Cursor_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap TargetGroup() {
		object obj = GetResourceManager().GetObject("Rounded_-_1201_-_Target_Group_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Marker() {
		object obj = GetResourceManager().GetObject("Rounded_-_1206_-_MARKER_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Undo() {
		object obj = GetResourceManager().GetObject("Rounded_-_1187_-_Undo_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap OpenBook() {
		object obj = GetResourceManager().GetObject("Rounded_-_1173_-_Open_book_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Folder() {
		object obj = GetResourceManager().GetObject("Rounded_-_1160_-_Folder_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap SecurityChecked() {
		object obj = GetResourceManager().GetObject("Rounded_-_1178_-_Security-checked_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap FolderSettings() {
		object obj = GetResourceManager().GetObject("Rounded_-_1159_-_folder-settings_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Assign() {
		object obj = GetResourceManager().GetObject("Rounded_-_1193_-_assign_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap ArchiveBag() {
		object obj = GetResourceManager().GetObject("Rounded_-_1170_-_Archive-bag_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap StackOverflow16Copy() {
		object obj = GetResourceManager().GetObject("stackoverflow_-_16_-_copy", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Files() {
		object obj = GetResourceManager().GetObject("Rounded_-_1195_-_Files_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Add() {
		object obj = GetResourceManager().GetObject("Rounded_-_1185_-_Add_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Reschedule() {
		object obj = GetResourceManager().GetObject("Rounded_-_1165_-_Reschedule_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap AlignmentCentre() {
		object obj = GetResourceManager().GetObject("Rounded_-_1219_-_Alignment_Centre_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap HearingLoss() {
		object obj = GetResourceManager().GetObject("Rounded_-_1236_-_Hearing_Loss_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Home() {
		object obj = GetResourceManager().GetObject("Rounded_-_1228_-_Home_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap FullMoon() {
		object obj = GetResourceManager().GetObject("Rounded_-_1215_-_Full_Moon_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap AdditionalIcon() {
		object obj = GetResourceManager().GetObject(StringDecoder.Decode(1483162502), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Call() {
		object obj = GetResourceManager().GetObject("Rounded_-_1217_-_Call_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap AlignmentCentreWhite() {
		object obj = GetResourceManager().GetObject("Rounded_-_1219_-_Alignment_Centre_-_16_white", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Pin() {
		object obj = GetResourceManager().GetObject("Rounded_-_1205_-_Pin_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Unlock() {
		object obj = GetResourceManager().GetObject("Rounded_-_1213_-_Unlock_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Copy1243() {
		object obj = GetResourceManager().GetObject("Rounded_-_1243_-_Copy_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap PaintBrush() {
		object obj = GetResourceManager().GetObject("Rounded_-_1267_-_Paint_Brush_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap HighPriority() {
		object obj = GetResourceManager().GetObject("Rounded_-_1240_-_High_Priority_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Duplicate2077() {
		object obj = GetResourceManager().GetObject("Duplicate_-_2077_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Laptop() {
		object obj = GetResourceManager().GetObject("Rounded_-_1248_-_Laptop_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap EditFile() {
		object obj = GetResourceManager().GetObject("Rounded_-_1260_-_Edit_File_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap HearingLossWhite() {
		object obj = GetResourceManager().GetObject("Rounded_-_1236_-_Hearing_Loss_-_16_white", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Internet() {
		object obj = GetResourceManager().GetObject("Rounded_-_1208_-_Internet_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap CompressImage() {
		object obj = GetResourceManager().GetObject("Rounded_-_1273_-_Compress_Image_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Move() {
		object obj = GetResourceManager().GetObject("Rounded_-_1262_-_Move_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Layers() {
		object obj = GetResourceManager().GetObject("Rounded_-_1269_-_Layers_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Orl1274Free() {
		object obj = GetResourceManager().GetObject("Free_-_1274_-_ORL_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap GoldMedal() {
		object obj = GetResourceManager().GetObject("Io_-_Icons_-_Competition_-_Gold_-_medal_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Print() {
		object obj = GetResourceManager().GetObject("Rounded_-_1244_-_Print_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Deleted() {
		object obj = GetResourceManager().GetObject("Rounded_-_1246_-_Deleted_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Delete3() {
		object obj = GetResourceManager().GetObject("Rounded_-_1254_-_Delete_-_3_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap MergeCells() {
		object obj = GetResourceManager().GetObject("Rounded_-_1275_-_Merge_Cells_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Blockchain() {
		object obj = GetResourceManager().GetObject("Rounded_-_1261_-_Blockchain_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Filter1247() {
		object obj = GetResourceManager().GetObject("Rounded_-_1247_-_Filter_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap CloseWindow() {
		object obj = GetResourceManager().GetObject("Rounded_-_1264_-_Close_Window_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap LeftOn() {
		object obj = GetResourceManager().GetObject("Rounded_-_1278_-_LeftOn_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap NoVolumeWhite() {
		object obj = GetResourceManager().GetObject("Io_-_Environment_-_no_volume_-_white_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap BadDecision() {
		object obj = GetResourceManager().GetObject("Rounded_-_1233_-_Bad_Decision_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Replace() {
		object obj = GetResourceManager().GetObject("Rounded_-_1276_-_Replace_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Graffiti() {
		object obj = GetResourceManager().GetObject("Rounded_-_1268_-_Graffiti_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap CogwheelSetting() {
		object obj = GetResourceManager().GetObject("16_-_Cogwheel_-_Gear_-_Setting", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap AnimalDog32() {
		object obj = GetResourceManager().GetObject("animal-dog_-_32_-_6", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Duplicate2150() {
		object obj = GetResourceManager().GetObject("Duplicate_-_2150_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap DocumentEdit2() {
		object obj = GetResourceManager().GetObject("Best_Steab_-_43_-_document-edit_-_2_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Duplicate2149() {
		object obj = GetResourceManager().GetObject("Duplicate_-_2149_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap VideoTutorial() {
		object obj = GetResourceManager().GetObject("GalraNex_-_210_-_Video_Tutorial_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Category32() {
		object obj = GetResourceManager().GetObject("category_-_32_-_30", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Totoro32() {
		object obj = GetResourceManager().GetObject("GalraNex_-_150_-_Totoro-32", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap DesignBack() {
		object obj = GetResourceManager().GetObject("DesignSets_-_156_-_Back_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap BasicList() {
		object obj = GetResourceManager().GetObject("basic_-_005_-_list_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Forward() {
		object obj = GetResourceManager().GetObject("DesignSets_-_76_-_Forward_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap ListArrowRight32() {
		object obj = GetResourceManager().GetObject("List_-_09-Arrow-Right_-_32", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Person() {
		object obj = GetResourceManager().GetObject("GalraNex_-_46_-_Person_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap StackOverflow48() {
		object obj = GetResourceManager().GetObject("stackoverflow_-_48", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap LineDesign() {
		object obj = GetResourceManager().GetObject("Line_-_42_-_Design_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Community() {
		object obj = GetResourceManager().GetObject("Complete_-_160_-_Community_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Inquiry3() {
		object obj = GetResourceManager().GetObject("Inquiry_-_3_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap UserBullets() {
		object obj = GetResourceManager().GetObject("user_bullets_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap StackOverflow24Copy() {
		object obj = GetResourceManager().GetObject("stackoverflow_-_24_-_copy", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Unicode1F31A() {
		object obj = GetResourceManager().GetObject("Unicode_-_1F31A_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Ii4344() {
		object obj = GetResourceManager().GetObject("II_4344_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap DatabaseHighPriority() {
		object obj = GetResourceManager().GetObject("Rounded_-_509_-_Database_-_High_Priority_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Schedule342() {
		object obj = GetResourceManager().GetObject("Rounded_-_342_-_Schedule_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap AddressBookGreen() {
		object obj = GetResourceManager().GetObject("Best_Steab_-_23_-_address-book_-_green_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Sound() {
		object obj = GetResourceManager().GetObject("Free_-_1225_-_Sound_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Basement214() {
		object obj = GetResourceManager().GetObject("GalraNex_-_214_-_23_-_Podval_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Environment214() {
		object obj = GetResourceManager().GetObject("GalraNex_-_214_-_7_-_Environment_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap ScheduleQuality() {
		object obj = GetResourceManager().GetObject("Rounded_-_336_-_Schedule_-_quality_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Audio214() {
		object obj = GetResourceManager().GetObject("GalraNex_-_214_-_10_-_Audio_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Filter214() {
		object obj = GetResourceManager().GetObject("GalraNex_-_214_-_16_-_Filter_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Pipes1() {
		object obj = GetResourceManager().GetObject("GalraNex_-_214_-_27_-_Pipes_1_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Text() {
		object obj = GetResourceManager().GetObject("GalraNex_-_214_-_13_-_Text_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Gear1022() {
		object obj = GetResourceManager().GetObject("Free_-_1022_-_Gear_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Reminders() {
		object obj = GetResourceManager().GetObject("Free_-_1253_-_Reminders_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Building2() {
		object obj = GetResourceManager().GetObject("GalraNex_-_214_-_34_-_Building2_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap PrintWhite() {
		object obj = GetResourceManager().GetObject("Rounded_-_1244_-_Print_-_White_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Rhomb7() {
		object obj = GetResourceManager().GetObject("GalraNex_-_208_-_18_-_Rhomb_-_7_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Basement208() {
		object obj = GetResourceManager().GetObject("GalraNex_-_208_-_24_-_Podval_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Audio208() {
		object obj = GetResourceManager().GetObject("GalraNex_-_208_-_16_-_Audio_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Orl1274() {
		object obj = GetResourceManager().GetObject("Rounded_-_1274_-_ORL_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap New() {
		object obj = GetResourceManager().GetObject("Rounded_-_444_-_New_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Temperature() {
		object obj = GetResourceManager().GetObject("Rounded_-_430_-_Temperature_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Bejero() {
		object obj = GetResourceManager().GetObject("Rounded_-_396_-_Bejero_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap RunningMan() {
		object obj = GetResourceManager().GetObject("Rounded_-_395_-_Running_Man_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Cat414() {
		object obj = GetResourceManager().GetObject("Rounded_-_414_-_Cat_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap ChildrenCare() {
		object obj = GetResourceManager().GetObject("Rounded_-_370_-_Children_Care_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Love() {
		object obj = GetResourceManager().GetObject("Rounded_-_445_-_Love_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Snowman() {
		object obj = GetResourceManager().GetObject("Rounded_-_397_-_Snowman_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Strawberry() {
		object obj = GetResourceManager().GetObject("Rounded_-_421_-_Strawberry_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Elephant() {
		object obj = GetResourceManager().GetObject("Rounded_-_404_-_Elephant_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap StackOverflow16Copy2() {
		object obj = GetResourceManager().GetObject("stackoverflow_-_16_-_copy_-_2", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Environment32() {
		object obj = GetResourceManager().GetObject("Environment_-_32", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Popcorn() {
		object obj = GetResourceManager().GetObject("Rounded_-_432_-_Popcorn_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Math() {
		object obj = GetResourceManager().GetObject("Rounded_-_508_-_Math_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Release560() {
		object obj = GetResourceManager().GetObject("Rounded_-_560_-_Release_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap FindDocument() {
		object obj = GetResourceManager().GetObject("Rounded_-_520_-_Find_Document_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Dolphin() {
		object obj = GetResourceManager().GetObject("Rounded_-_491_-_Dolphin_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap ListArrowRight16() {
		object obj = GetResourceManager().GetObject("List_-_09-Arrow-Right_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Help() {
		object obj = GetResourceManager().GetObject("Rounded_-_551_-_Help_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Suitcase532() {
		object obj = GetResourceManager().GetObject("Rounded_-_532_-_Suitecase_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap SearchOthers() {
		object obj = GetResourceManager().GetObject("Rounded_-_542_-_Search_Others_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap ImportantNotice() {
		object obj = GetResourceManager().GetObject("Rounded_-_534_-_Important_Notice_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap CodeWhite() {
		object obj = GetResourceManager().GetObject("Rounded_-_504_-_Code_-_White_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Duplicate2126() {
		object obj = GetResourceManager().GetObject("Duplicate_-_2126_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Envelope() {
		object obj = GetResourceManager().GetObject("Rounded_-_675_-_Envelope_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Appearance() {
		object obj = GetResourceManager().GetObject("Rounded_-_619_-_Appearance_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap UserMale() {
		object obj = GetResourceManager().GetObject("Rounded_-_673_-_User_-_Male_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Sanitary() {
		object obj = GetResourceManager().GetObject("Rounded_-_750_-_Sanitary_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Glasses2() {
		object obj = GetResourceManager().GetObject("Rounded_-_699_-_Glasses_-_2_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap EditProperty() {
		object obj = GetResourceManager().GetObject("Rounded_-_819_-_Edit_Property_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap NotebookWhite() {
		object obj = GetResourceManager().GetObject("Rounded_-_646_-_Notebook_-_White_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap ToDo() {
		object obj = GetResourceManager().GetObject("Rounded_-_751_-_To_Do_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap MapWhite() {
		object obj = GetResourceManager().GetObject("Rounded_-_827_-_Map_-_White_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap OpenEnvelopeWhite() {
		object obj = GetResourceManager().GetObject("Rounded_-_765_-_Open_Envelope_-_White_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap DeskWhite() {
		object obj = GetResourceManager().GetObject("Rounded_-_793_-_Desk_-_16_-_White", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Check747() {
		object obj = GetResourceManager().GetObject("Rounded_-_747_-_Check_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Automatic861() {
		object obj = GetResourceManager().GetObject("Rounded_-_861_-_Automatic_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Automatic908White() {
		object obj = GetResourceManager().GetObject("Rounded_-_908_-_Automatic_-_16_-_White", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Certificate() {
		object obj = GetResourceManager().GetObject("Rounded_-_799_-_Certificate_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Gift() {
		object obj = GetResourceManager().GetObject("Rounded_-_88_-_Gift_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap BackWhite() {
		object obj = GetResourceManager().GetObject("Rounded_-_843_-_Back_-_White_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
	
	internal static global::System.Drawing.Bitmap Privacy() {
		object obj = GetResourceManager().GetObject("Rounded_-_788_-_Privacy_-_16", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
}
