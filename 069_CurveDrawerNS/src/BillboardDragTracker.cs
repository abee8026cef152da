/*
 * Keeps the state for one pointer interaction on a 3D billboard: a text model, two single-image
 * billboards and an image source, keyed by a curve type kind. It has a callback that receives that
 * kind and a Revit point, plus flags and a click counter for tracking the interaction.
 */
using System;
using System.Runtime.InteropServices;
using HelixToolkit.Wpf.SharpDX;
using RevitWPFConnector.Model.Common.Templates;
using XYZ = Autodesk.Revit.DB.XYZ;

internal sealed class BillboardDragTracker
{
	private readonly CurveTypeKind _curveTypeKind;

	private readonly DraggableBillboardTextModel3D _textModel;

	private readonly BillboardSingleImage3D _firstImage;

	private readonly BillboardSingleImage3D _secondImage;

	private readonly IImageSource _imageSource;

	private Action<CurveTypeKind, XYZ> _onDragged;

	private bool _isDragging;

	/// <summary>
	/// Win32 call that reads the key state at the moment of the call; the high-order bit of the
	/// returned short is set while the key is down.
	/// </summary>
	[DllImport("user32.dll", EntryPoint = "GetAsyncKeyState")]
	private static extern short GetAsyncKeyState(int key);

	private bool _wasPressed;

	private int _clickCount;

	public bool IsActive { get; set; }
}
