/*
 * Builds civil curves, horizontal transitions and vertical parabolas by handing each request to a
 * more specific helper. GetCivilCurve reads the spiral-type attribute of an XML node, picks the
 * matching SpiralFactory and asks it for the curve. GetFillet turns the three create-flags of
 * TransitionCreationOptions into a TransitionType and passes the lines to a new ITransitionManager
 * for that type. The parabola methods rebase the two lines, rotate them a quarter turn about X,
 * let the IoC-resolved ILineFilletMaster build the parabola, and rotate the result back with the
 * inverse transform.
 */
using InsertCivilData.Entities.LineFilletMasterNS;
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using InsertCivilData.Entities.SpiralManagerNS.SpiralFactoryNS;
using InsertCivilData.Entities.SpiralManagerNS.SpiralManagersNS;
using InsertCivilData.IoC;
using InsertCivilData.TransitionCreationFactoryNS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using static InsertCivilData.TransitionCreationFactoryNS.TransitionCreationFactory;
using Curve = Autodesk.Revit.DB.Curve;
using Line = Autodesk.Revit.DB.Line;
using Transform = Autodesk.Revit.DB.Transform;
using TransitionType = InsertCivilData.Common.TransitionType;
using XYZ = Autodesk.Revit.DB.XYZ;

namespace InsertCivilData.Entities.SpiralManagerNS;

internal class MainSpiralManager : BaseSpiralManager, ISpiralManager
{
  public MainSpiralManager() : base()
  {
  }
  /// <summary>
  /// Returns null when GetSpiralFactory finds no factory for the node; otherwise the chosen factory
  /// alone decides the curve.
  /// </summary>
  public CivilCurve GetCivilCurve(XmlNode xmlNode)
  {
    SpiralFactory spiralFactory = GetSpiralFactory(xmlNode);
    if (spiralFactory == null)
    {
      return null;
    }

    return spiralFactory.GetCivilCurve();
  }

  public TransitionCreationResult GetFillet
    (JSONLine lineIn, JSONLine lineOut, TransitionCreationOptions options)
  {
    // When no flag is set, the answer is an empty curve list rather than CreateInvalid, so callers
    // can tell "nothing requested" apart from a failure.
    TransitionType transitionType = GetTransitionType(options);
    if (transitionType.Equals(TransitionType.Nothing))
    {
      return new TransitionCreationResult([]);
    }

    // A new manager is created on every call, so no state carries over from one fillet to the
    // next.
    ITransitionManager transitionManager = GetTransitionManager(transitionType);
    if (transitionManager == null)
    {
      return TransitionCreationResult.CreateInvalid();
    }

    return transitionManager.GetFillet(lineIn, lineOut, options);
  }

  private ITransitionManager GetTransitionManager(TransitionType transitionType)
  {
    // Nothing maps to null, and any enum value not listed here throws.
    switch (transitionType)
    {
      case TransitionType.SpiralArcSpiral:
        return new SpiralArcSpiralManager();

      case TransitionType.SpiralArc:
        return new SpiralArcManager();

      case TransitionType.ArcSpiral:
        return new ArcSpiralManager();

      case TransitionType.SpiralSpiral:
        return new SpiralSpiralManager();

      case TransitionType.SpiralIn:
        return new SpiralInManager();

      case TransitionType.SpiralOut:
        return new SpiralOutManager();

      case TransitionType.Arc:
        return new ArcManager();

      case TransitionType.Nothing:
        return null;

      default:
        throw new ArgumentOutOfRangeException(nameof(transitionType),
          transitionType, null);
    }
  }

  /// <summary>
  /// The three flags give eight combinations, each mapped to exactly one type. For example, in =
  /// true, arc = false, out = true gives SpiralSpiral, and all false gives Nothing.
  /// </summary>
  private TransitionType GetTransitionType(TransitionCreationOptions options)
  {
    bool hasSpiralIn = options.CreateSpiralIn;
    bool hasArc = options.CreateArc;
    bool hasSpiralOut = options.CreateSpiralOut;

    if (hasSpiralIn)
    {
      if (hasArc)
      {
        if (hasSpiralOut)
        {
          return TransitionType.SpiralArcSpiral;
        }
        else
        {
          return TransitionType.SpiralArc;
        }
      }
      else
      {
        if (hasSpiralOut)
        {
          return TransitionType.SpiralSpiral;
        }
        else
        {
          return TransitionType.SpiralIn;
        }
      }
    }
    else
    {
      if (hasArc)
      {
        if (hasSpiralOut)
        {
          return TransitionType.ArcSpiral;
        }
        else
        {
          return TransitionType.Arc;
        }
      }
      else
      {
        if (hasSpiralOut)
        {
          return TransitionType.SpiralOut;
        }
        else
        {
          return TransitionType.Nothing;
        }
      }
    }
  }

  /// <summary>
  /// The total parabola length comes from GetFullLength, where value is either the length itself or
  /// a factor on the grade difference, and it is split equally before and after the vertex.
  /// </summary>
  public TransitionCreationResult CreateSymmetricParabola(
    JSONLine lineIn, JSONLine lineOut, SymmetricParabolaParam symmetricParabolaParam,
    double value)
  {
    (Line rebasedLineIn, Line rebasedLineOut) = RebaseLines(lineIn.GetCurve() as Line, lineOut.GetCurve() as Line);
    // Only the first rebased line is tested for null; a null there marks the pair as unusable.
    if (rebasedLineIn == null)
    {
      return TransitionCreationResult.CreateInvalid(Strings.Parabola_Is_Invalid);
    }
    // A +90° turn about X sends a point (x, y, z) to (x, −z, y), so heights end up on the Y axis
    // of the rotated lines.
    Transform transform = Transform.CreateRotation(XYZ.BasisX, Math.PI / 2);
    Line newLineIn = rebasedLineIn.CreateTransformed(transform) as Line;
    Line newLineOut = rebasedLineOut.CreateTransformed(transform) as Line;

    IEnumerable<XYZ> endPointsOut = Enumerable.Range(0, 2).Select(newLineOut.GetEndPoint);
    // Both end points of the rotated outgoing line must have |Y| within 0.0001. Given the mapping
    // above, this means the rebased outgoing line must lie at zero height.
    if (endPointsOut.Any(x => Math.Abs(x.Y) > 0.0001))
    {
      return TransitionCreationResult.CreateInvalid(Strings.Parabola_Is_Invalid);
    }

    double fullLength = GetFullLength(newLineIn, newLineOut, symmetricParabolaParam, value);
    // The parabola is built in the rotated frame and then mapped back with transform.Inverse, so
    // the result is in the same frame as the rebased lines.
    var symVert = IoCContainer.ResolveMain<ILineFilletMaster>().CreateAstelsatracParabola(
      newLineIn, newLineOut, fullLength * 0.5, fullLength * 0.5).CreateTransformed(transform.Inverse);
    // The vertical curve is anchored at the end point of the rebased incoming line.
    JSONVerticalCurve verticalCurve = new(new VerticalCurve(symVert, rebasedLineIn.GetEndPoint(1)));

    return new TransitionCreationResult(new List<JSONCurve> { verticalCurve });
  }

  /// <summary>
  /// Puts the origin at the line start, takes X from the horizontal part of its direction, Z as
  /// world up and Y as Z × X. It returns the inverse, which maps world points into that local
  /// frame.
  /// </summary>
  private Transform GetVerticalTransform(Line newLineIn)
  {
    Transform result = Transform.Identity;
    result.Origin = newLineIn.GetEndPoint(0);
    result.BasisX = new XYZ(newLineIn.Direction.X, newLineIn.Direction.Y, 0).Normalize();
    result.BasisZ = XYZ.BasisZ;
    result.BasisY = result.BasisZ.CrossProduct(result.BasisX);
    return result.Inverse;
  }

  /// <summary>
  /// A thin wrapper: a null curve from CreateAsymmetricParabolaCurve becomes an invalid result
  /// carrying its message.
  /// </summary>
  public TransitionCreationResult CreateAsymmetricParabola(JSONLine lineIn, JSONLine lineOut,
    double inLength, double outLength)
  {
    var (asymParabola, endPoint) = CreateAsymmetricParabolaCurve(lineIn, lineOut, inLength, outLength, out string message);

    if (asymParabola is null)
    {
      return TransitionCreationResult.CreateInvalid(message);
    }

    var verticalCurve = new JSONVerticalCurve(new VerticalCurve(asymParabola, endPoint));

    return new TransitionCreationResult([verticalCurve]);
  }

  /// <summary>
  /// On success message stays empty and the tuple holds the curve and the anchor point; on failure
  /// both are null. Unlike the symmetric path, the outgoing line's height is not checked here.
  /// </summary>
  public (Curve, XYZ) CreateAsymmetricParabolaCurve(JSONLine lineIn, JSONLine lineOut, double inLength, double outLength, out string message)
  {
    message = string.Empty;
    (Line rebasedLineIn, Line rebasedLineOut) = RebaseLines(lineIn.GetCurve() as Line, lineOut.GetCurve() as Line);
    if (rebasedLineIn == null)
    {
      message = Strings.Parabola_Is_Invalid;
      return (null, null);
    }

    Transform transform = Transform.CreateRotation(XYZ.BasisX, Math.PI / 2);
    Line newLineIn = rebasedLineIn.CreateTransformed(transform) as Line;
    Line newLineOut = rebasedLineOut.CreateTransformed(transform) as Line;

    // inLength and outLength are passed through as the two unequal sides of the parabola.
    var asymParabola = IoCContainer.ResolveMain<ILineFilletMaster>().CreateAstelsatracParabola(
      newLineIn, newLineOut, inLength, outLength).CreateTransformed(transform.Inverse);

    return (asymParabola, rebasedLineIn.GetEndPoint(1));
  }

  /// <summary>
  /// For any param other than Length, the result is |gradeIn − gradeOut| × value. For example,
  /// grades 0.02 and −0.03 with value 50 give 0.05 × 50 = 2.5.
  /// </summary>
  private double GetFullLength(Line planeInLine, Line planeOutLine,
    SymmetricParabolaParam symmetricParabolaParam, double value)
  {
    if (symmetricParabolaParam.Equals(SymmetricParabolaParam.Length))
    {
      return value;
    }

    return (Math.Abs(GetGrade(planeInLine) - GetGrade(planeOutLine)) * value);
  }

  /// <summary>
  /// Grade is the Z over X ratio of the unit direction. For example, direction (100, 0, 2) gives
  /// about 0.02.
  /// </summary>
  private double GetGrade(Line line)
  {
    XYZ normXYZ = line.Direction.Normalize();
    return normXYZ.Z / normXYZ.X;
  }

  /// <summary>
  /// The null-conditional chain lets a null node or a missing attribute reach the switch without
  /// throwing, and any name that matches no case yields null.
  /// </summary>
  private SpiralFactory GetSpiralFactory(XmlNode xmlNode)
  {
    string spiralName = xmlNode?.Attributes?[JSONStrings.SpiralType]?.Value ?? string.Empty;
    switch (spiralName)
    {
      case Strings.JapaneseCubicSpiral:
        return new JapaneseCubicSpiralFactory(xmlNode);

      case Strings.Sine_Half_Wave_Spiral:
        return new SineHalfWaveSpiralFactory(xmlNode);

      case Strings.Sinusoidal_Spiral:
        return new SinusoidalSpiralFactory(xmlNode);

      case Strings.Clothoid:
        return new ClothoidSpiralFactory(xmlNode);

      case Strings.Bloss:
        return new BlossSpiralFactory(xmlNode);

      case Strings.Cubic_Parabola_Spiral:
        return new CubicParabolaSpiralFactory(xmlNode);

      case Strings.Biquadratic_Spiral:
        return new BiquadraticSpiralFactory(xmlNode);

      default:
        return null;
    }
  }
}
