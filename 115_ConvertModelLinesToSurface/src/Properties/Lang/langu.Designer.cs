using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace ConvertModelLinesToSurface.Properties.Lang
{
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
	[DebuggerNonUserCode]
	public class langu
	{
		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					ResourceManager resourceManager = (resourceMan = new ResourceManager(f.a(-478255497), typeof(langu).Assembly));
				}
				return resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static CultureInfo Culture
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

		public static string tdCaptionError => ResourceManager.GetString(f.a(-478255492), resourceCulture);

		public static string tdSelectToposurface => ResourceManager.GetString(f.a(-478255529), resourceCulture);

		public static string tdYouMustSelect => ResourceManager.GetString(f.a(-478255539), resourceCulture);

		public static string transactEditTopographyText => ResourceManager.GetString(f.a(-478255577), resourceCulture);

		public static string transactStep => ResourceManager.GetString(f.a(-478255610), resourceCulture);

		internal langu()
		{
		}
	}
}
