/*
 * Splits one or more Revit walls into short straight wall segments that approximate the source
 * path, and copies the source wall's look onto them. Approximate splits and rotates the given
 * curves into lines, builds one wall per line with CreateWallWithAppropriatlyOffset, then records
 * which side faces of the source wall are painted in tops. SpecificActions later paints those
 * materials onto the matching side faces of each new wall. GetEditWallInPlaceVoids reads void
 * instance ids stored through extensible storage on walls into the two public void lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using PluginLib.Utils;

namespace prjAAWProperties.ApproximateWallPath.Splitter.Splitters
{
  public partial class WallSplitter : AbstractElementSplitter
  {
    private readonly Guid BottomEditWallVoidSchemaGuid;
    private readonly Guid EditWallOutlineSchemaGuid;
    private readonly WallLocationLine _wallExtensionType;
    private readonly Wall _sourceWall;
    private readonly List<Wall> _sourceWalls;
    /// <summary>
    /// Set by CalculateOffset; the reference vector passed to CreateOffset, so negating it moves
    /// the offset to the other side of the curve.
    /// </summary>
    private XYZ _offsetDirection;
    /// <summary>
    /// One entry per painted side of the source wall: the shell layer, the source face and that
    /// face's MaterialElementId. It is only assigned in Approximate, so PaintNewWallsSideFaces
    /// needs Approximate to have run first.
    /// </summary>
    private List<(ShellLayerType, Face, ElementId)> tops;
    private readonly double _sourceWidth;
    /// <summary>
    /// Used as the new wall's top elevation, minus the level's elevation, to give the base offset.
    /// </summary>
    private double heightOffsetOnTop;
    private double heightOffsetOnDown;
    public List<Wall> NewWalls;
    public List<FamilyInstance> BottomEditWallInPlaceVoids;
    public List<FamilyInstance> TopEditWallInPlaceVoids;

    private void CalculateOffset()
    {
      this._offsetDirection = XYZ.BasisZ;
      switch (this._wallExtensionType)
      {
        case WallLocationLine.WallExtInOut:
        case WallLocationLine.WallExtOutdoor:
          // Walls extended in-out or outdoor reverse the reference vector, which flips the side
          // CreateOffset moves toward.
          this._offsetDirection = this._offsetDirection.Negate();
          break;
      }
    }

    private Curve GetSourceCurve(Wall wall)
    {
      Curve sourceCurve = (wall.Location as LocationCurve).Curve;
      // Indoor and in-in walls keep their location curve; every other type is shifted half the
      // source width. If the offset throws, the plain curve is used.
      bool flag = this._wallExtensionType == WallLocationLine.WallExtIndoor || this._wallExtensionType == WallLocationLine.WallExtInIn;
      Curve offsetCurve;
      if (flag)
      {
        offsetCurve = sourceCurve;
      }
      else
      {
        try
        {
          offsetCurve = sourceCurve.CreateOffset(this._sourceWidth / 2.0, this._offsetDirection);
        }
        catch
        {
          offsetCurve = sourceCurve;
        }
      }
      return offsetCurve;
    }

    private void PaintNewWallsSideFaces()
    {
      // With no painted faces on the source wall there is nothing to copy, so the walls are not
      // visited.
      bool flag = this.tops.Count > 0;
      if (flag)
      {
        foreach (Wall newWall in this.NewWalls)
        {
          bool flag2 = DocumentValidation.CanDeleteElement(this._doc, newWall.Id);
          if (flag2)
          {
            this.PaintSideFaces(newWall);
          }
        }
      }
    }

    private void PaintSideFaces(Wall newWall)
    {
      foreach ((ShellLayerType, Face, ElementId) top in this.tops)
      {
        // Only the first side-face reference for the layer is used; a wall with several faces on
        // that side gets only one painted.
        Face geometryObjectFromReference = HostObjectUtils.GetSideFaces(newWall, top.Item1).FirstOrDefault<Reference>().GetGeometryObjectFromReference(this._doc) as Face;
        bool flag = geometryObjectFromReference != null;
        if (flag)
        {
          try
          {
            // Item3 is the source face's material id, so the new face takes the same material as
            // the painted source face.
            this._doc.Paint(newWall.Id, geometryObjectFromReference, top.Item3);
          }
          catch (Exception ex)
          {
            Log.LogError(ex, $"Face <{geometryObjectFromReference?.Reference.ElementId}> failed to paint on Wall <{newWall.Id}>.");
          }
        }
      }
    }

    private Wall CreateWallWithAppropriatlyOffset(Curve sourceCurve)
    {
      try
      {
        // The shift is -width/2, the opposite sign of GetSourceCurve. A failed offset is ignored
        // and the curve is used unshifted.
        bool flag1 = this._wallExtensionType == WallLocationLine.WallExtOutdoor || this._wallExtensionType == WallLocationLine.WallExtInOut;
        if (flag1)
        {
          sourceCurve = sourceCurve.CreateOffset(-this._sourceWidth / 2.0, this._offsetDirection);
        }
        else
        {
          bool flag2 = this._wallExtensionType == WallLocationLine.WallExtOutdoorTopOnly || this._wallExtensionType == WallLocationLine.WallExtIndoorTopOnly;
          if (flag2)
            sourceCurve = sourceCurve.CreateOffset(-this._sourceWidth / 2.0, this._offsetDirection);
        }
      }
      catch (Exception)
      {
      }
      try
      {
        Level element = this._doc.GetElement(this._sourceWall.LevelId) as Level;
        bool result = this._sourceWall.get_Parameter(BuiltInParameter.WALL_STRUCTURAL_SIGNIFICANT)?.AsInteger() == 1;
        // Height is the gap between the two offsets and the base is the top value measured from
        // the level. Example: top 10, down 3 and level elevation 2 give height 7 and base offset
        // 8.
        double num1 = Math.Abs(this.heightOffsetOnTop - this.heightOffsetOnDown);
        double num2 = this.heightOffsetOnTop - element.ProjectElevation;
        Wall newWall = Wall.Create(this._doc, sourceCurve, this._sourceWall.WallType.Id, element.Id, num1, num2, this._sourceWall.Flipped, result);
        // Stores the extension type as an integer on the new wall.
        newWall.get_Parameter(BuiltInParameter.WALL_KEY_REF_PARAM)?.Set((int) this._wallExtensionType);
        return newWall;
      }
      catch (Exception ex)
      {
        Log.LogError(ex, string.Empty);
      }
      return null;
    }

    /// <summary>
    /// Any constructor exception is logged with the wall ids and turns into null, so callers must
    /// check the result.
    /// </summary>
    public static AbstractElementSplitter Create(List<Wall> walls, double minHordLength)
    {
      try
      {
        return new WallSplitter(walls, minHordLength);
      }
      catch (Exception ex)
      {
        Log.LogError(ex, "Problem creating for one or more Walls with ids..." + string.Join(", ", walls.Select<Wall, ElementId>(q => q.Id)) + "...throwing away.");
        return null;
      }
    }

    public override void SpecificActions() => this.PaintNewWallsSideFaces();

    protected override void Approximate(List<Wall> sourceWalls, params Curve[] curves)
    {
      List<Line> list = this.Rotate(this.SplitCurve(curves)).Where<Line>(q => true).ToList<Line>();
      this.NewWalls = new List<Wall>();
      for (int index = 0; index < list.Count; ++index)
      {
        // A null or invalid wall is dropped. NewWalls can therefore hold fewer walls than there
        // are lines.
        Wall wall = this.CreateWallWithAppropriatlyOffset(list[index]);
        bool? isValidObject = wall?.IsValidObject;
        bool flag = !isValidObject.GetValueOrDefault();
        if (!flag)
        {
          RevitSet.CopyParameters(wall, this._sourceWall);
          this.NewWalls.Add(wall);
        }
      }
      this._createdElements = Ext.CastToList<Element>(this.NewWalls);
      // Goes through every ShellLayerType, takes that side face of the source wall and its
      // material, and keeps only the faces that are actually painted.
      this.tops = Ext.CastToList<ShellLayerType>(Enum.GetValues(typeof (ShellLayerType))).Select(new Func<ShellLayerType, (ShellLayerType, Face)>(this.GetFaces)).Select(fInfo => (fInfo.Item1, fInfo.Item2, fInfo.Item2?.MaterialElementId)).Where(new Func<(ShellLayerType, Face, ElementId), bool>(this.FaceIsPainted)).ToList();
    }

    private void GetEditWallInPlaceVoids(List<Wall> newWalls)
    {
      try
      {
        Schema schema = null;
        // The outline schema is tried before the bottom-void schema, and the first valid one is
        // used for every wall.
        foreach (Guid guid in new List<Guid>()
        {
          this.EditWallOutlineSchemaGuid,
          this.BottomEditWallVoidSchemaGuid
        })
        {
          schema = Schema.Lookup(guid);
          bool? isValidObject = schema?.IsValidObject;
          bool flag = isValidObject.GetValueOrDefault();
          if (flag)
            break;
        }
        bool? isValidObject1 = schema?.IsValidObject;
        if (!isValidObject1.GetValueOrDefault())
          return;
        List<string> stringList = new List<string>()
        {
          "EditWallInPlaceBottomVoids",
          "EditWallInPlaceTopVoids"
        };
        foreach (Wall newWall in newWalls)
        {
          Entity entity = newWall.GetEntity(schema);
          bool? isValidObject2 = entity?.IsValidObject;
          bool flag = !isValidObject2.GetValueOrDefault();
          if (!flag)
          {
            foreach (string str in stringList)
            {
              // Invalid ids and missing elements are skipped. The rest are cast to FamilyInstance.
              // Any exception ends the whole scan, keeping whatever was already added.
              List<FamilyInstance> list = entity.Get<IList<ElementId>>(str).Where(q => q != ElementId.InvalidElementId).Select(new Func<ElementId, Element>(this.ElementWithId)).Where<Element>(q => q != null).Cast<FamilyInstance>().ToList<FamilyInstance>();
              if (str.Equals("EditWallInPlaceBottomVoids"))
                this.BottomEditWallInPlaceVoids.AddRange(list);
              else if (str.Equals("EditWallInPlaceTopVoids"))
                this.TopEditWallInPlaceVoids.AddRange(list);
            }
          }
        }
      }
      catch (Exception)
      {
      }
    }

    private (ShellLayerType, Face) GetFaces(ShellLayerType v)
    {
      // A side with no face reference gives a null face, and FaceIsPainted then filters it out.
      return (v, (Face) HostObjectUtils.GetSideFaces(this._sourceWall, v).FirstOrDefault<Reference>().GetGeometryObjectFromReference(this._doc));
    }

    private bool FaceIsPainted((ShellLayerType, Face, ElementId) t)
    {
      return t.Item2 != null && this._doc.IsPainted(this._sourceWall.Id, t.Item2);
    }

    private Element ElementWithId(ElementId q) => this._doc.GetElement(q);
  }
}
