namespace prjImportTopo.My.Resources
{
	/// <summary>
	///   Класс ресурсов со строгой типизацией для поиска локализованных строк и пр.
	/// </summary>
	// Этот класс создан автоматически классом StronglyTypedResourceBuilder
	// с помощью такого средства, как ResGen или Visual Studio.
	// Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
	// с параметром /str или перестройте свой проект VS.
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	public class langu
	{
		private static global::System.Resources.ResourceManager resourceMan;

		private static global::System.Globalization.CultureInfo resourceCulture;

		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal langu()
		{
		}

		/// <summary>
		///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("prjImportTopo.langu", typeof(langu).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		/// <summary>
		///   Перезаписывает свойство CurrentUICulture текущего потока для всех
		///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Globalization.CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		/// <summary>
		///   The button's image: built in as its own resource, as the build writes no images into
		///   this class's resources.
		/// </summary>
		public static System.Drawing.Bitmap aa_icon_TopoImport
		{
			get
			{
				return new System.Drawing.Bitmap(typeof(langu).Assembly.GetManifestResourceStream("prjImportTopo.aa_icon_TopoImport.png"));
			}
		}

		public static string btnCancelText
		{
			get
			{
				return ResourceManager.GetString("btnCancelText", resourceCulture);
			}
		}

		public static string btnOkText
		{
			get
			{
				return ResourceManager.GetString("btnOkText", resourceCulture);
			}
		}

		public static string captionFamilyChoosing
		{
			get
			{
				return ResourceManager.GetString("captionFamilyChoosing", resourceCulture);
			}
		}

		public static string captionFormat
		{
			get
			{
				return ResourceManager.GetString("captionFormat", resourceCulture);
			}
		}

		public static string cbIsLevelText
		{
			get
			{
				return ResourceManager.GetString("cbIsLevelText", resourceCulture);
			}
		}

		public static string CentimetersText
		{
			get
			{
				return ResourceManager.GetString("CentimetersText", resourceCulture);
			}
		}

		public static string FeetText
		{
			get
			{
				return ResourceManager.GetString("FeetText", resourceCulture);
			}
		}

		public static string InchesText
		{
			get
			{
				return ResourceManager.GetString("InchesText", resourceCulture);
			}
		}

		public static string lbFamilyText
		{
			get
			{
				return ResourceManager.GetString("lbFamilyText", resourceCulture);
			}
		}

		public static string lbLevelText
		{
			get
			{
				return ResourceManager.GetString("lbLevelText", resourceCulture);
			}
		}

		public static string lbOneUnitText
		{
			get
			{
				return ResourceManager.GetString("lbOneUnitText", resourceCulture);
			}
		}

		public static string MetersText
		{
			get
			{
				return ResourceManager.GetString("MetersText", resourceCulture);
			}
		}

		public static string MilimetersText
		{
			get
			{
				return ResourceManager.GetString("MilimetersText", resourceCulture);
			}
		}

		public static string msgCaptionAttention
		{
			get
			{
				return ResourceManager.GetString("msgCaptionAttention", resourceCulture);
			}
		}

		public static string msgCaptionError
		{
			get
			{
				return ResourceManager.GetString("msgCaptionError", resourceCulture);
			}
		}

		public static string msgCaptionMessage
		{
			get
			{
				return ResourceManager.GetString("msgCaptionMessage", resourceCulture);
			}
		}

		public static string msgCaptionWarning
		{
			get
			{
				return ResourceManager.GetString("msgCaptionWarning", resourceCulture);
			}
		}

		public static string msgFamilyNotSelectedText
		{
			get
			{
				return ResourceManager.GetString("msgFamilyNotSelectedText", resourceCulture);
			}
		}

		public static string msgNoLevelsText
		{
			get
			{
				return ResourceManager.GetString("msgNoLevelsText", resourceCulture);
			}
		}

		public static string msgNotCompleteText
		{
			get
			{
				return ResourceManager.GetString("msgNotCompleteText", resourceCulture);
			}
		}

		public static string msgpProjectCenterText
		{
			get
			{
				return ResourceManager.GetString("msgpProjectCenterText", resourceCulture);
			}
		}

		public static string msgWrongFormatText
		{
			get
			{
				return ResourceManager.GetString("msgWrongFormatText", resourceCulture);
			}
		}

		public static string transactLocateObjectsText
		{
			get
			{
				return ResourceManager.GetString("transactLocateObjectsText", resourceCulture);
			}
		}

		public static string transactRotateText
		{
			get
			{
				return ResourceManager.GetString("transactRotateText", resourceCulture);
			}
		}

		public static string transactSurfaceFromFileText
		{
			get
			{
				return ResourceManager.GetString("transactSurfaceFromFileText", resourceCulture);
			}
		}
	}
}
