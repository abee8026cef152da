/*
 * Contract for an alignment editing mode: its UI mode definition, start and stop, the panel it is
 * given, and its gizmo arrows and vertex handles.
 */
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.Core.Handles;
using System.Windows;
using System.Windows.Controls;

namespace AlignmentCreator.Common.Modes.Core;
public interface IAlignmentMode
{
    UIAlignmentModes GetUIModeDefinition();

    void Start();
    void Stop();

    void SetUIPanel(UserControl panel);

    GizmoArrows GetGizmoArrows();
    VertexHandles GetVertexHandles();
}
