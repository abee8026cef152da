/*
 * Ties one endpoint, named by Kind, to a draggable billboard text and two billboard images in a
 * preview scene. When that endpoint moves, EndpointMoved reports its kind and its new XYZ
 * position.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using HelixToolkit.Wpf.SharpDX;
using RevitWPFConnector.Model.Common.Templates;

internal sealed class BillboardController
{
    public EndpointKind Kind { get; }
    private readonly DraggableBillboardTextModel3D _textModel;
    private readonly BillboardSingleImage3D _firstImage;
    private readonly BillboardSingleImage3D _secondImage;
    private readonly PreviewScene _scene;
    public event Action<EndpointKind, XYZ> EndpointMoved;
    private bool _isActive;
    private bool _isUpdating;

    /// <summary>
    /// This is the Win32 key poll. The high bit of the returned short is set while the key is held
    /// down.
    /// </summary>
    [DllImport("user32.dll")]
    private static extern short GetAsyncKeyState(int key);

    public bool IsPending { get; private set; }
    private int _counter;

    public bool IsActive
    {
        get => _isActive;
        set => _isActive = value;
    }
}
