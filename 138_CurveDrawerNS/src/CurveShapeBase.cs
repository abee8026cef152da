/*
 * Serves as the base for curve shapes shown in a HelixToolkit SharpDX viewport through the
 * RevitWPFConnector shape model. Each shape keeps a main curve line, a dimension line, extra
 * geometry models and an element collection of annotations, and it raises events for hover, model,
 * activity and endpoint changes. GetShapeElements rebuilds one group from all of these parts on
 * every call. On a camera change, the element collection updates, and the curves are redrawn only
 * while something is selected.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using HelixToolkit.Wpf.SharpDX;
using RevitWPFConnector.Model.Common;

internal partial class CurveShapeBase : RevitWPFConnectorShape
    {
        protected readonly LineGeometryModel3D curveLine;
        protected readonly SplineBase curveOwner;
        private readonly ShapeStyle style;
        protected readonly GroupModel3D shapeGroup;
        protected IList<Curve> curves;
        protected readonly AnnotationFactory lineFactory;
        protected readonly double tolerance;
        /// <summary>
        /// Subclasses add their extra models here, and GetShapeElements appends each one to the
        /// group.
        /// </summary>
        protected IList<GeometryModel3D> geometryModels;
        protected readonly UIApplication uiApplication;
        protected readonly GeometryHelper interactionState;
        protected readonly NavigationHelper navigation;
        protected readonly OptionsProvider sceneRenderer;
        protected bool isActive;
        private readonly Guid shapeId;
        /// <summary>
        /// ViewportCameraChanged and GetShapeElements both dereference this field, so it must be
        /// non-null before either one runs.
        /// </summary>
        public ElementCollection shapeManager;

        public event Action MouseEntered;

        public event Action MouseLeft;

        public event Action<GeometryModel3D> ModelAdded;

        public event Action<GeometryModel3D> ModelRemoved;

        public event Action<GeometryModel3D> ModelSelected;

        private bool isHovered;

        public event Action Changed;

        public event Action<bool> ActiveChanged;

        public event Action<EndpointKind, XYZ> EndpointMoved;

        public ShapeHost Host { get; set; }

        /// <summary>
        /// ViewportCameraChanged reads this count, and a value of zero or less skips the redraw.
        /// </summary>
        protected int selectedCount;
        protected readonly InputState inputState;
        private readonly ShapeSettings settings;
        protected Type shapeType;
        protected LineGeometryModel3D dimensionLine;
        private bool isInitialized;
        public bool isEnabled;

        public override void MouseLeave(object sender, MouseEventArgs e)
        {
            MouseLeft?.Invoke();
        }

        public override void ViewportCameraChanged(object sender, RoutedEventArgs e)
        {
            // The annotations update on every camera move. The redraw passes the stored curves and
            // null as the second argument.
            shapeManager.Update();
            if (selectedCount > 0)
            {
                DrawCurves(curves, null);
            }
        }

        public override GroupModel3D GetShapeElements()
        {
            // Clearing first stops a repeated call from adding the same children again.
            shapeGroup.Children.Clear();
            // Children go in a fixed order: the curve line, then the annotation elements, the
            // extra models and the billboards, with the dimension line last.
            shapeGroup.Children.Add(curveLine);

            foreach (Element3D element in shapeManager.GetElements())
            {
                shapeGroup.Children.Add(element);
            }

            foreach (GeometryModel3D model in geometryModels)
            {
                shapeGroup.Children.Add(model);
            }

            foreach (Element3D billboard in GetBillboards().GetElements())
            {
                shapeGroup.Children.Add(billboard);
            }

            shapeGroup.Children.Add(dimensionLine);
            return shapeGroup;
        }
    }
