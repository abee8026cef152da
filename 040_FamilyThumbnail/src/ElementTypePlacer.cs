/*
 * Places one temporary element of a given element type near a fixed point away from the model
 * content, so the type can be shown in a thumbnail. The constructor reads that point and the Revit
 * version once. CreateElements stores the target view and picks one creation method from the
 * concrete type class, and for ceilings and the family-name branch, from the version. Each
 * creation method looks up the lowest level by elevation and builds a wall, floor, roof, ceiling,
 * railing, curtain system, toposolid, duct, pipe, cable tray or conduit around _farPoint. The
 * created elements are returned to the caller.
 */
using AfterRevit2020;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI.Selection;
using PluginLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 此类用于为各种类别创建对应的“桩族”，以便进行族类型缩略图的创建
/// </summary>
internal sealed class ElementTypePlacer
{
    #region 字段及属性
    /// <summary>
    /// Set on every CreateElements call; the creation methods only test whether it is a View3D, to
    /// decide whether to read the type's compound width.
    /// </summary>
    View _view;

    /// <summary>
    /// 视图中的远离视口的点
    /// </summary>
    XYZ _farPoint = new XYZ();
    // 当前版本
    int rvtVersion = 0;
    // 桩族尺寸参数：高、宽及放大倍数
    double _height = 20;
    /// <summary>
    /// Length used by the linear stubs (railing, duct, pipe, cable tray, conduit) and by the first
    /// wall curve, in Revit internal feet; with _height it also sizes the curtain rectangle at 20
    /// by 20.
    /// </summary>
    double _width = 20;
    /// <summary>
    /// Multiplier for the square outlines: a floor with compound width 0.5 ft gets a 1.5 by 1.5 ft
    /// square, and with no 3D view the 20 ft default gives 60 by 60 ft.
    /// </summary>
    int _multiple = 3;
    #endregion

    #region 构造函数及初始化

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="doc"></param>
    public ElementTypePlacer(Document doc)
    {
        // Read once, so every element this instance creates sits around the same point.
        _farPoint = StabFamilyCreator.GetFarPoint();
        // VersionNumber is a string such as "2022"; the parsed number decides the ceiling branch
        // (2022 and later), the family-name branch (2024 and later) and which floor API is used
        // (before or from 2023).
        rvtVersion = int.Parse(doc.Application.VersionNumber);

    }
    #endregion

    /// <summary>
    /// 根据类型创建对应的“桩族
    /// </summary>
    /// <param name="type"></param>
    /// <param name="createView"></param>
    /// <returns></returns>
    public List<Element> CreateElements(ElementType type, View createView)
    {
        // Stored in a field because the creation overloads read it instead of taking it as a
        // parameter.
        _view = createView;
        List<Element> eleList = new List<Element>();

        // The first matching branch wins; a CeilingType below 2022 fails its own test and every
        // later one, so it ends with an empty list.
        if (type is WallType wallType)
        {
            eleList.Add(CreateStab(wallType));
        }
        else if (type is FloorType floorType)
        {
            eleList.Add(CreateStab(floorType));
        }
        else if (type is RoofType roofType)
        {
            eleList.Add(CreateStab(roofType));
        }
        else if (type is RailingType railingType)
        {
            eleList.Add(CreateStab(railingType));
        }
        else if (type is CurtainSystemType curSysType)
        {
            // The curtain branch replaces the whole list: it returns the curtain system and the
            // helper DirectShape, or null if the shape cannot be built.
            eleList = CreateStab(curSysType);
        }
        else if (type is CeilingType ceilingType && rvtVersion >= 2022)
        {
            eleList.Add(CreateCeiling(ceilingType));
        }
        else if (type.FamilyName.Equals("体量") && rvtVersion >= 2024)
        {
            // Taken for any type whose FamilyName is exactly "体量" on 2024 or later, whatever its
            // class, as long as no earlier branch matched.
            eleList.Add(CreateStab(type));
        }
        else if (type is DuctType ductType)
        {
            eleList.Add(CreateStab(ductType));
        }
        else if (type is FlexDuctType flexDuctType)
        {
            eleList.Add(CreateStab(flexDuctType));
        }
        else if (type is PipeType pipeType)
        {
            eleList.Add(CreateStab(pipeType));
        }
        else if (type is FlexPipeType flexPipeType)
        {
            eleList.Add(CreateStab(flexPipeType));
        }
        else if (type is CableTrayType cableTrayType)
        {
            eleList.Add(CreateStab(cableTrayType));
        }
        else if (type is ConduitType conduitType)
        {
            eleList.Add(CreateStab(conduitType));
        }
        // A type that matches no branch gives an empty list.
        return eleList;
    }

    #region 创建不同类型的“桩族”

    /// <summary>
    /// 墙类型的桩族
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    Element CreateStab(WallType type)
    {
        // The lowest level by elevation is used as the host level here and in every other creation
        // method.
        Level level = new FilteredElementCollector(type.Document).OfClass(typeof(Level)).Cast<Level>().OrderBy(c => c.Elevation).FirstOrDefault();

        // 定义创建直线段所需要的几何点
        Curve acurve = Line.CreateBound(_farPoint + XYZ.BasisX.Negate() * _width / 2, _farPoint + XYZ.BasisX * _width / 2);
        // 创建墙体
        Wall wall = Wall.Create(type.Document, acurve, level.Id, false);
        // Wall.Create in this form uses the document's default wall type, so the requested type is
        // assigned afterwards.
        wall.WallType = type;

        // 重设墙长度
        double length = wall.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM).AsDouble();
        // The stub length is set to the wall type's width, with a floor of 0.1 ft: a width of
        // 0.656 ft gives a 0.656 ft line centred on _farPoint, and a width of 0.05 ft gives 0.1
        // ft.
        length = length < 0.1 ? 0.1 : length;
        // The new line is centred on _farPoint like the first one but runs from +X to -X, the
        // reverse of the curve the wall was created with.
        acurve = Line.CreateBound(_farPoint + XYZ.BasisX.Negate() * length / 2, _farPoint + XYZ.BasisX * length / 2).CreateReversed();
        (wall.Location as LocationCurve).Curve = acurve;

        return wall as Element;
    }

    /// <summary>
    /// 楼板类型的桩族
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    Element CreateStab(FloorType type)
    {
        // Defaults to 20 ft; only in a 3D view is it replaced by the compound structure width, and
        // any exception while reading it leaves the default.
        double widthC = _height;

        if (_view is View3D view3D)
        {
            try
            {
                widthC = (type as FloorType).GetCompoundStructure().GetWidth();
            }
            catch
            {
            }
        }

        // 创建边界轮廓
        CurveArray curveArray = GeometryHelper.CreateHorizontalRectangularCurveArray(_farPoint, widthC * _multiple, widthC * _multiple);

        // 获取最低标高
        Level level = new FilteredElementCollector(type.Document).OfClass(typeof(Level)).Cast<Level>().OrderBy(c => c.Elevation).FirstOrDefault();

        // 在标高 层中根据轮廓创建楼板
        Floor floor = null;
        // Foundation slabs need their own call only before 2023; from 2023 both branches use the
        // same CreateFloor with the type id.
        if (!type.IsFoundationSlab)
        {
            if (rvtVersion < 2023)
            {
                // The older creation call takes no level, so the level parameter is set afterwards
                // if the floor was created and is still valid.
                floor = UntilRevit2020.RevitApiOverrideUntil2020.CreateFloor(type, curveArray, false);
                if (floor?.IsValidObject == true)
                {
                    Parameter paraLimit = floor.get_Parameter(BuiltInParameter.LEVEL_PARAM);
                    paraLimit?.Set(level.Id);
                }
            }
            else
            {
                // The rectangle is converted to one closed CurveLoop, and the level is passed
                // directly.
                floor = RevitApiOverrideAfter2020.CreateFloor(type.Document, new List<CurveLoop>() { GeometryHelper.CurveArrayToCurveLoop(curveArray) }, type.Id, level.Id);
            }
        }
        else
        {
            if (rvtVersion < 2023)
            {
                floor = UntilRevit2020.RevitApiOverrideUntil2020.CreateFoundationSlab(type, curveArray, false);
                if (floor?.IsValidObject == true)
                {
                    Parameter paraLimit = floor.get_Parameter(BuiltInParameter.LEVEL_PARAM);
                    paraLimit?.Set(level.Id);
                }
            }
            else
            {
                floor = RevitApiOverrideAfter2020.CreateFloor(type.Document, new List<CurveLoop>() { GeometryHelper.CurveArrayToCurveLoop(curveArray) }, type.Id, level.Id);
            }
        }

        return floor as Element;
    }

    /// <summary>
    /// 屋顶类型
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    Element CreateStab(RoofType type)
    {
        // Same width rule as floors: the compound width applies only in a 3D view, with 20 ft
        // otherwise or on failure.
        double widthC = _height;
        if (_view is View3D view3D)
        {
            try
            {
                widthC = (type as RoofType).GetCompoundStructure().GetWidth();
            }
            catch
            {
            }
        }

        // 创建边界轮廓
        CurveArray curveArray = GeometryHelper.CreateHorizontalRectangularCurveArray(_farPoint, widthC * _multiple, widthC * _multiple);

        // 获取最低标高
        Level level = new FilteredElementCollector(type.Document).OfClass(typeof(Level)).Cast<Level>().OrderBy(c => c.Elevation).FirstOrDefault();


        // 在标高 层中根据轮廓创建屋顶
        FootPrintRoof floor = null;
        // The model curves produced for the roof footprint are received here but not used
        // afterwards.
        ModelCurveArray mca = new ModelCurveArray();
        floor = type.Document.Create.NewFootPrintRoof(curveArray, level, type, out mca);

        return floor;
    }

    /// <summary>
    /// Repeats the 2022 check so a direct call on an older version returns null instead of creating
    /// anything.
    /// </summary>
    public Element CreateCeiling(CeilingType type)
    {
        Ceiling ceiling = null;
        if (rvtVersion >= 2022)
        {
            double widthC = _height;
            if (_view is View3D view3D)
            {
                try
                {
                    widthC = (type as CeilingType).GetCompoundStructure().GetWidth();
                }
                catch
                {
                }
            }

            // 创建边界轮廓
            CurveArray curveArray = GeometryHelper.CreateHorizontalRectangularCurveArray(_farPoint, widthC * _multiple, widthC * _multiple);

            // 获取最低标高
            Level level = new FilteredElementCollector(type.Document).OfClass(typeof(Level)).Cast<Level>().OrderBy(c => c.Elevation).FirstOrDefault();

            // Uses the newer creation API for ceilings, passing the same square outline as a
            // single loop on the lowest level.
            ceiling = RevitApiOverrideAfter2020.CreateCeiling(type.Document, new List<CurveLoop>() { GeometryHelper.CurveArrayToCurveLoop(curveArray) }, type.Id, level.Id);
        }
        return ceiling;
    }

    /// <summary>
    /// Unlike the wall, the railing path starts at _farPoint and runs 20 ft along +X instead of
    /// being centred on it.
    /// </summary>
    Element CreateStab(RailingType type)
    {

        // 定义创建直线段所需要的几何点
        CurveLoop curve = CurveLoop.Create(new List<Curve>() { Line.CreateBound(_farPoint, _farPoint + XYZ.BasisX * _width) });

        // 获取最低标高
        Level level = new FilteredElementCollector(type.Document).OfClass(typeof(Level)).Cast<Level>().OrderBy(c => c.Elevation).FirstOrDefault();

        // 创建栏杆
        Railing railing = Railing.Create(type.Document, curve, type.Id, level.Id);

        return railing;
    }

    /// <summary>
    /// 幕墙类型的桩族
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    List<Element> CreateStab(CurtainSystemType type)
    {
        // 光创建轮廓线不行，必须创建轮廓面
        TessellatedShapeBuilder builder = new TessellatedShapeBuilder();
        // A vertical 20 by 20 ft rectangle at _farPoint is the single face the curtain system will
        // be hosted on.
        CurveLoop crLp = GeometryHelper.CurveArrayToCurveLoop(GeometryHelper.CreateVerticalRectangularCurveArray(_farPoint, _width, _height));
        // Taking each edge's start point gives one polygon vertex per edge, in loop order.
        List<XYZ> pts = crLp.Select(c => c.GetEndPoint(0)).ToList();

        // InvalidElementId leaves the face without a material.
        TessellatedFace face = new TessellatedFace(pts, ElementId.InvalidElementId);

        // Salvage lets the builder return whatever geometry it can instead of failing when the
        // face does not form a valid solid.
        builder.Fallback = TessellatedShapeBuilderFallback.Salvage;
        builder.Target = TessellatedShapeBuilderTarget.AnyGeometry;

        // The argument asks for a solid, and the face set holds this one face only.
        builder.OpenConnectedFaceSet(true);
        builder.AddFace(face);
        builder.CloseConnectedFaceSet();
        builder.Build();
        TessellatedShapeBuilderResult result = builder.GetBuildResult();

        CurtainSystem eleBase = null;
        // With no outcome nothing is created, and the null reaches CreateElements' caller as the
        // whole result.
        if (result.Outcome.Equals(TessellatedShapeBuilderOutcome.Nothing))
        {
            return null;
        }
        else
        {
            // Only a Solid can feed the DirectShape; a result holding only meshes leaves solid1
            // null and the method returns null.
            Solid solid1 = result.GetGeometricalObjects().Cast<Solid>().FirstOrDefault();
            if (solid1 == null)
                return null;

            DirectShape ds = DirectShapeFactory.CreateFromSolid(type.Document, solid1, "GelCurtainCrash", BuiltInCategory.OST_GenericModel);

            // 这一步非常关键，以获得环境中几何对象的一些必要属性
            type.Document.Regenerate();

            // ComputeReferences gives the re-read faces references to the DirectShape in the
            // document, which the in-memory solid from the builder does not have.
            solid1 = ds.get_Geometry(new Options() { ComputeReferences = true, IncludeNonVisibleObjects = true }).Cast<Solid>().FirstOrDefault();

            // 重新构建面阵
            FaceArray fa = new FaceArray();
            // Only the first face of the solid is handed to NewCurtainSystem.
            fa.Append(solid1.Faces.Cast<Autodesk.Revit.DB.Face>().FirstOrDefault());

            eleBase = type.Document.Create.NewCurtainSystem(fa, type);

            // The DirectShape is returned with the curtain system so the caller receives both
            // created elements.
            return new List<Element>() { eleBase as Element, ds };


        }
    }

    /// <summary>
    /// 概念体量类型
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    Element CreateStab(ElementType type)
    {
        // Same width rule as floors; a type that is not HostObjAttributes makes the cast null, and
        // the exception is swallowed, keeping 20 ft.
        double widthC = _height;
        if (_view is View3D view3D)
        {
            try
            {
                widthC = (type as HostObjAttributes).GetCompoundStructure().GetWidth();
            }
            catch
            {
            }
        }

        // 创建边界轮廓
        CurveArray curveArray = GeometryHelper.CreateHorizontalRectangularCurveArray(_farPoint, widthC * _multiple, widthC * _multiple);

        // 获取最低标高
        Level level = new FilteredElementCollector(type.Document).OfClass(typeof(Level)).Cast<Level>().OrderBy(c => c.Elevation).FirstOrDefault();

        // The element is created as a toposolid on the lowest level using the square outline,
        // sized by the width above.
        Element floor = RevitApiOverrideAfter2020.CreateToposolid(type.Document, new List<CurveLoop>() { GeometryHelper.CurveArrayToCurveLoop(curveArray) }, type.Id, level.Id);
        return floor;
    }

    /// <summary>
    /// 风管类型的桩族
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    Element CreateStab(DuctType type)
    {
        Level level = new FilteredElementCollector(type.Document).OfClass(typeof(Level)).Cast<Level>().OrderBy(c => c.Elevation).FirstOrDefault();
        // Takes the first mechanical (duct) system type; a document with none makes mep
        // null.
        MEPSystemType mep = new FilteredElementCollector(type.Document).OfClass(typeof(MechanicalSystemType)).Cast<MEPSystemType>().FirstOrDefault();
        // A straight 20 ft duct from _farPoint along +X on the lowest level.
        Duct duct = Duct.Create(type.Document, mep.Id, type.Id, level.Id, _farPoint, _farPoint + XYZ.BasisX * _width);

        return duct;
    }

    /// <summary>
    /// 软风管
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    Element CreateStab(FlexDuctType type)
    {
        Level level = new FilteredElementCollector(type.Document).OfClass(typeof(Level)).Cast<Level>().OrderBy(c => c.Elevation).FirstOrDefault();
        MEPSystemType mep = new FilteredElementCollector(type.Document).OfClass(typeof(MechanicalSystemType)).Cast<MEPSystemType>().FirstOrDefault();
        // A flex duct through just the two end points of the same 20 ft span.
        FlexDuct duct = FlexDuct.Create(type.Document, mep.Id, type.Id, level.Id, new List<XYZ>() { _farPoint, _farPoint + XYZ.BasisX * _width });

        return duct;
    }

    /// <summary>
    /// 管道类型的桩族
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    Element CreateStab(PipeType type)
    {
        Level level = new FilteredElementCollector(type.Document).OfClass(typeof(Level)).Cast<Level>().OrderBy(c => c.Elevation).FirstOrDefault();
        // Chooses the first system type classified as domestic cold water; other piping systems
        // are not considered.
        MEPSystemType mep = new FilteredElementCollector(type.Document).OfClass(typeof(MEPSystemType)).Cast<MEPSystemType>().FirstOrDefault(m => m.SystemClassification.Equals(MEPSystemClassification.DomesticColdWater));
        Pipe pipe = Pipe.Create(type.Document, mep.Id, type.Id, level.Id, _farPoint, _farPoint + XYZ.BasisX * _width);

        return pipe;
    }

    Element CreateStab(FlexPipeType type)
    {
        Level level = new FilteredElementCollector(type.Document).OfClass(typeof(Level)).Cast<Level>().OrderBy(c => c.Elevation).FirstOrDefault();
        // Same domestic cold water system choice as for rigid pipes.
        MEPSystemType mep = new FilteredElementCollector(type.Document).OfClass(typeof(MEPSystemType)).Cast<MEPSystemType>().FirstOrDefault(m => m.SystemClassification.Equals(MEPSystemClassification.DomesticColdWater));
        FlexPipe pipe = FlexPipe.Create(type.Document, mep.Id, type.Id, level.Id, new List<XYZ>() { _farPoint, _farPoint + XYZ.BasisX * _width });

        return pipe;
    }

    Element CreateStab(CableTrayType type)
    {
        Level level = new FilteredElementCollector(type.Document).OfClass(typeof(Level)).Cast<Level>().OrderBy(c => c.Elevation).FirstOrDefault();
        // Cable trays take no system type; the level id is the last argument.
        CableTray cableTray = CableTray.Create(type.Document, type.Id, _farPoint, _farPoint + XYZ.BasisX * _width, level.Id);

        return cableTray;
    }

    Element CreateStab(ConduitType type)
    {
        Level level = new FilteredElementCollector(type.Document).OfClass(typeof(Level)).Cast<Level>().OrderBy(c => c.Elevation).FirstOrDefault();
        // Conduits, like cable trays, need only the type, the two end points and the level.
        Conduit conduit = Conduit.Create(type.Document, type.Id, _farPoint, _farPoint + XYZ.BasisX * _width, level.Id);

        return conduit;
    }
    #endregion

}
