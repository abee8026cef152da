/*
 * Resolves Revit references to geometry objects and elements, and rebuilds references from their
 * stable string form. One path asks the owning element for the geometry behind a reference and
 * filters it by reference kind. Another walks a geometry tree and compares each face's or curve's
 * stable string with a target string. The stable-representation helpers split that string on
 * colons and rebuild it as a surface reference through GetRepresentationStablReference. They then
 * parse it back in the given document, and the link overload first maps the reference into the
 * link instance.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;

namespace PluginLib.Utils
{
    public static class ReferenceExtensions
    {
        public static GeometryObject GetGeomObjWithReferene(this Reference refet, Element elem)
        {
            // The lookup runs in the element's own document; the element itself is used only to
            // find that document.
            Document document = elem.Document;
            return refet.GetGeometryObjectFromReference(document);
        }

        public static GeometryObject GetGeometryObjectFromReference(this Reference reference, Document doc)
        {
            Element element = doc.GetElement(reference);
            GeometryObject geometryObjectFromReference = element.GetGeometryObjectFromReference(reference);
            // Accepted cases, checked in order: a planar face from a surface reference, a curve or
            // edge from a linear reference, then any face whatever the reference type. Anything
            // else, including a null geometry object, yields null.
            bool flag = geometryObjectFromReference != null;
            GeometryObject result;
            if (flag)
            {
                bool flag2 = geometryObjectFromReference is PlanarFace && reference.ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_SURFACE;
                if (flag2)
                {
                    result = geometryObjectFromReference;
                    return result;
                }
                bool flag3 = geometryObjectFromReference is Curve && reference.ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_LINEAR;
                if (flag3)
                {
                    result = geometryObjectFromReference;
                    return result;
                }
                bool flag4 = geometryObjectFromReference is Edge && reference.ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_LINEAR;
                if (flag4)
                {
                    result = geometryObjectFromReference;
                    return result;
                }
                // This last check accepts non-planar faces and also planar faces whose reference
                // is not a surface reference.
                bool flag5 = geometryObjectFromReference is Face;
                if (flag5)
                {
                    result = geometryObjectFromReference;
                    return result;
                }
            }
            result = null;
            return result;
        }

        public static GeometryObject GetGeometryObjectViaStableRefRepresentation(GeometryElement gObj, string referStable, Document doc)
        {
            bool flag = gObj == null;
            GeometryObject result;
            if (flag)
            {
                result = null;
            }
            else
            {
                // The first GeometryInstance met ends the scan: its nested geometry is searched
                // recursively and that result, even null, is returned, so objects after the
                // instance are not examined.
                foreach (GeometryObject geometryObject in gObj)
                {
                    bool flag2 = geometryObject is GeometryInstance;
                    if (flag2)
                    {
                        GeometryInstance geometryInstance = geometryObject as GeometryInstance;
                        GeometryElement geometryElement = null;
                        // A stable string containing ':GEOM_OBJECT' is matched against the symbol
                        // geometry, otherwise against the geometry already placed by the instance.
                        bool flag3 = referStable.Contains(":GEOM_OBJECT");
                        if (flag3)
                        {
                            geometryElement = geometryInstance.GetSymbolGeometry();
                        }
                        else
                        {
                            geometryElement = geometryInstance.GetInstanceGeometry();
                        }
                        result = ReferenceExtensions.GetGeometryObjectViaStableRefRepresentation(geometryElement, referStable, doc);
                        return result;
                    }
                    bool flag4 = geometryObject is Solid;
                    if (flag4)
                    {
                        foreach (object obj in ((Solid)geometryObject).Faces)
                        {
                            Face face = (Face)obj;
                            // Matching is exact string equality against each face's
                            // ConvertToStableRepresentation in doc.
                            bool flag5 = face.Reference.ConvertToStableRepresentation(doc) == referStable;
                            if (flag5)
                            {
                                result = face;
                                return result;
                            }
                        }
                    }
                    else
                    {
                        bool flag6 = geometryObject is Curve;
                        if (flag6)
                        {
                            bool flag7 = ((Curve)geometryObject).Reference.ConvertToStableRepresentation(doc) == referStable;
                            if (flag7)
                            {
                                result = (Curve)geometryObject;
                                return result;
                            }
                        }
                        else
                        {
                            bool flag8 = geometryObject is Face;
                            if (flag8)
                            {
                                bool flag9 = ((Face)geometryObject).Reference.ConvertToStableRepresentation(doc) == referStable;
                                if (flag9)
                                {
                                    result = (Face)geometryObject;
                                    return result;
                                }
                            }
                        }
                    }
                }
                // Reached when no solid face, curve or face matched and no GeometryInstance was
                // found.
                result = null;
            }
            return result;
        }

        public static Element GetElement(this Reference refer, Document doc = null)
        {
            bool flag = doc == null;
            if (flag)
            {
                // With no document given, the lookup falls back to the shared Glob.Doc.
                doc = Glob.Doc;
            }
            return doc.GetElement(refer);
        }

        public static bool IsInstanceReference(this Reference refer, Document doc)
        {
            // True exactly when the stable string contains ':GEOM_OBJECT', the same marker that
            // makes the geometry search use symbol geometry.
            bool flag = refer.ConvertToStableRepresentation(doc).Contains(":GEOM_OBJECT");
            bool result;
            if (flag)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        public static Reference GetStableReferenceRepresentation(this Reference reference, RevitLinkInstance revitLinkInstance, Document doc)
        {
            // The reference is first mapped into the link instance, so its stable string is
            // expressed from the host document doc.
            Reference reference2 = reference.CreateLinkReference(revitLinkInstance);
            string text = reference2.ConvertToStableRepresentation(doc);
            string[] refStr = text.Split(new char[]
            {
                ':'
            });
            string text2 = ReferenceExtensions.GetRepresentationStablReference(refStr);
            return Reference.ParseFromStableRepresentation(doc, text2);
        }

        public static Reference GetStableReferenceRepresentation(this Reference reference, Document doc)
        {
            string text = reference.ConvertToStableRepresentation(doc);
            string[] refStr = text.Split(new char[]
            {
                ':'
            });
            string text2 = ReferenceExtensions.GetRepresentationStablReference(refStr);
            return Reference.ParseFromStableRepresentation(doc, text2);
        }

        public static string GetRepresentationStablReference(string[] refStr)
        {
            // Writes segment 0, then ':SURFACE:', then segment 1 cut at its first '/', then ':'
            // with segment 2 and ':' with segment 3, dropping any later segments. For
            // {"a","b/c","d","e","f"} the result is "a:SURFACE:b:d:e". Fewer than four segments
            // throws IndexOutOfRangeException.
            return refStr[0] + ":SURFACE:" + refStr[1].Split(new char[]
            {
                '/'
            })[0] + ":" + refStr[2] + ":" + refStr[3];
        }
    }
}
