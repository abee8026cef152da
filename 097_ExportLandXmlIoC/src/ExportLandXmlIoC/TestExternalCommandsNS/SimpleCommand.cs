/*
 * A Revit test command that serializes a BaseClass, holding one item of each subclass, to a fixed
 * file path, replaces any existing file and returns success.
 */
namespace ExportLandXmlIoC.TestExternalCommandsNS {
	using System.Collections.Generic;
	using System.IO;
	using System.Xml.Serialization;

	using global::Autodesk.Revit.Attributes;
	using global::Autodesk.Revit.DB;
	using global::Autodesk.Revit.UI;

	[Transaction( TransactionMode.Manual )]
	public class SimpleCommand : IExternalCommand {
		public Result Execute( ExternalCommandData commandData, ref string message, ElementSet elements ) {
			var baseClass = new BaseClass {
				BaseCollection = new List<BaseItem> {
					new FirstBaseItem(),
					new SecondBaseItem()
				}
			};

			{
				var path = @"f:\tpt.xml";
				if ( File.Exists( path ) ) {
					File.Delete( path );
				}

				// FileMode.CreateNew throws IOException if the file already exists, so the delete
				// above must come first.
				using ( var fileStream = new FileStream( path, FileMode.CreateNew ) ) {
					// The extra-types array names the subclasses a second time, alongside the
					// XmlInclude attributes on BaseItem.
					var xmlSerializer = new XmlSerializer(
						typeof( BaseClass ),
						new[] {
							typeof( BaseItem ), typeof( FirstBaseItem ), typeof( SecondBaseItem )
						} );
					xmlSerializer.Serialize( fileStream, baseClass );
				}
			}

			return Result.Succeeded;
		}
	}
}
