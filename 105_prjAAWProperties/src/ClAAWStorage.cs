/*
 * Defines the extensible-storage schema for the plugin's stored values. GetSchema returns the
 * schema already registered under the fixed GUID, or else builds it with three string fields and
 * two boolean fields.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Storage;
using System;
using System.Linq;

public class clAAWStorage : Storage.ClDataStorage
{
  public clAAWStorage(Document doc) : base(doc)
  { }

  private static readonly Guid _aawdata =
    new Guid("{87F5CEFC-9EC8-4CE7-A74A-A469AD40915A}");

  public override Schema GetSchema()
  {
    // The lookup comes first because a GUID can hold only one schema per session, so changing
    // these fields needs a new GUID.
    var o = Schema.Lookup(_aawdata);
    if (o != null)
      return o;

    var builder = new SchemaBuilder(_aawdata);
    builder.SetSchemaName("AAW_Shema");
    builder.AddSimpleField("LenPoint", typeof(string));
    builder.AddSimpleField("PointString", typeof(string));
    builder.AddSimpleField("IsJoined", typeof(bool));
    builder.AddSimpleField("RotateAngle", typeof(string));
    builder.AddSimpleField("ConnectShortSegments", typeof(bool));
    o = builder.Finish();
    o.ListFields();
    return o;
  }
}
