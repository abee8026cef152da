/*
 * Splits a host element's sketch profile into inner and outer curve loops. The element's dependent
 * Sketch supplies the profile, and each CurveArray becomes a CurveLoop. The loops are sorted into
 * a RevitFloorSketch set at the sketch plane's Z, and inner loops are returned before outer ones
 * as curve lists.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace DorleLin.Common
{
    public class RevitHostObjectSketchFactory
    {
        public RevitHostObjectSketchFactory()
        {
        }

        public List<List<Curve>> Create(HostObject elem)
        {
            Sketch sketch = GetSketchForHostObject( elem );
            var floor = new RevitFloorSketch( sketch.SketchPlane.GetPlane().Origin.Z );
            var loops = sketch.Profile.Cast<CurveArray>()
                .Select( a => CurveLoop.Create( a.Cast<Curve>().ToList() ) ).ToList();
            var pip = new PointInPolygon();
            // Loops are popped from the end, so each is tested only against loops earlier in the
            // profile. For [outer, hole], the hole lies inside outer and is inner; outer is then
            // tested against nothing and is outer.
            while (loops.Count > 0)
            {
                var loop1 = loops[loops.Count - 1];
                loops.Remove( loop1 );
                var pointInLoop = loop1.First().GetEndPoint( 0 );
                if (loops.Any( other => pip.IsInside( pointInLoop, other ) ))
                    floor.AddInner( loop1 );
                else
                    floor.AddOuter( loop1 );
            }

            return floor.InnerLoops
                .Concat( floor.OuterLoops ).Select(a=>a.ToList()).ToList();
        }

        private static Sketch GetSketchForHostObject( HostObject elem )
        {
            var sketchIdFilter = new LogicalAndFilter(
                new ElementClassFilter( typeof( HostObject ) ),
                new ElementParameterFilter( ParameterFilterRuleFactory.CreateEqualsRule(
                    new ElementId( BuiltInParameter.HOST_SKETCH_ID_PARAM ),
                    elem.Id ) ) );
            // First throws if no dependent Sketch has the sketch category.
            var sketch = elem.GetDependentElements( new ElementClassFilter( typeof( Sketch ) ) )
                .Select( elem.Document.GetElement ).Cast<Sketch>()
                .First( s => s.Category.IsId( BuiltInCategory.OST_Sketch ) );
            return sketch;
        }
    }
}
