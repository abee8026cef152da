/*
 * Revit command that serializes a sample object holding two derived items to a fixed XML file,
 * replacing any earlier file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ExportLandXmlIoC.TestExternalCommandsNS;

[Transaction(TransactionMode.Manual)]
public class SimpleCommand : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        var dc = new BaseClass()
        {
            BaseCollection = new List<BaseItem>()
            {
                new FirstBaseItem(),
                new SecondBaseItem()
            }
        };

        var path = @"C:/Users/jdoe/Desktop/test.xml";
        // The old file is deleted first because FileMode.CreateNew throws IOException when the
        // file exists.
        if (File.Exists(path)) File.Delete(path);

        using var logFile = new FileStream(path, FileMode.CreateNew);

        // The derived types are passed as extra types so the serializer can write them where the
        // base type is declared.
        var serializer = new XmlSerializer(typeof(BaseClass), new Type[]
        {
            typeof(BaseItem),
            typeof(FirstBaseItem),
            typeof(SecondBaseItem)
        });

        serializer.Serialize(logFile, dc);
        return Result.Succeeded;
    }
}

public class BaseClass
{
    /// <summary>
    /// Each item is written as an element named after its own derived type, inside the
    /// BaseCollection wrapper.
    /// </summary>
    [XmlArrayItem(Type = typeof(FirstBaseItem))]
    [XmlArrayItem(Type = typeof(SecondBaseItem))]
    public List<BaseItem> BaseCollection { get; set; }
}

[XmlInclude(typeof(FirstBaseItem))]
[XmlInclude(typeof(SecondBaseItem))]
public abstract class BaseItem
{
}

public class FirstBaseItem : BaseItem
{
}

public class SecondBaseItem : BaseItem
{
}
