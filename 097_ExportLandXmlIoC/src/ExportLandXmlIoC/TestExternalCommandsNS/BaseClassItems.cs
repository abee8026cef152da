/*
 * A small model for polymorphic XML. BaseClass holds abstract BaseItem entries, and each one is
 * written as a FirstBaseItem or SecondBaseItem element through XmlArrayItem. XmlInclude lets the
 * serializer accept both subclasses.
 */
namespace ExportLandXmlIoC.TestExternalCommandsNS {
	using System.Collections.Generic;
	using System.Xml.Serialization;

	public class BaseClass {
		private List<BaseItem> baseCollection;

		public BaseClass() { }

		[XmlArrayItem( Type = typeof( FirstBaseItem ) )]
		[XmlArrayItem( Type = typeof( SecondBaseItem ) )]
		public List<BaseItem> BaseCollection {
			get => this.baseCollection;
			set => this.baseCollection = value;
		}
	}

	[XmlInclude( typeof( FirstBaseItem ) )]
	[XmlInclude( typeof( SecondBaseItem ) )]
	public abstract class BaseItem {
		protected BaseItem() { }
	}

	public class FirstBaseItem : BaseItem {
		public FirstBaseItem() { }
	}

	public class SecondBaseItem : BaseItem {
		public SecondBaseItem() { }
	}
}
