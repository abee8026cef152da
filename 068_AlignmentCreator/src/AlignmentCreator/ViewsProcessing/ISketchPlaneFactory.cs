/*
 * Contract for activating, resetting and hiding a sketch plane and overriding view settings, with
 * the InnerLineStyle and EscSender enums declared next to it.
 */
using Autodesk.Revit.DB;

namespace AlignmentCreator.ViewsProcessing;
public interface ISketchPlaneFactory
{
    bool IsActivated { get; }

    void Activate(bool maxElevationNeeded);

    void Reset();

    void OverrideSettingsForWorkPlane();

    void Hide();

    void ResetViewSettings();
}

public enum InnerLineStyle { Sketch, Move, Highlight, CrossLine }
public enum EscSender { User, SpecifySurfaceApply }
