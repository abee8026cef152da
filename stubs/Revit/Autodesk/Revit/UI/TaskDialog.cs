// Stand-in for the host (Revit API): a message dialog; with no user here it prints itself and answers its default.
using System;

namespace Autodesk.Revit.UI
{
    public class TaskDialog
    {
        public TaskDialog(string title)
        {
            Title = title;
        }

        public bool AllowCancellation { get; set; }

        private readonly System.Collections.Generic.List<TaskDialogCommandLinkId> _commandLinks = new System.Collections.Generic.List<TaskDialogCommandLinkId>();

        public void AddCommandLink(TaskDialogCommandLinkId id, string mainContent) => _commandLinks.Add(id);

        public void AddCommandLink(TaskDialogCommandLinkId id, string mainContent, string supportingContent) => _commandLinks.Add(id);

        public TaskDialogCommonButtons CommonButtons { get; set; } = TaskDialogCommonButtons.Close;

        public TaskDialogResult DefaultButton { get; set; } = TaskDialogResult.None;

        /// <summary>The dialog offers "do not show again" under the id; with no user here it is never ticked.</summary>
        public void EnableDoNotShowAgain(string id, bool enable, string text)
        {
            DoNotShowAgainId = enable ? id : null;
        }

        /// <summary>Stand-in only: the id that "do not show again" was offered under.</summary>
        public string DoNotShowAgainId { get; private set; }

        public string Id { get; set; }

        public string MainContent { get; set; }

        public TaskDialogIcon MainIcon { get; set; }

        public string MainInstruction { get; set; }

        public TaskDialogResult Show()
        {
            Console.WriteLine($"TaskDialog [{Title}] {MainInstruction} {MainContent}".TrimEnd());
            if (DefaultButton != TaskDialogResult.None)
                return DefaultButton;
            if (_commandLinks.Count > 0)
                return (TaskDialogResult)(int)_commandLinks[0];
            if (CommonButtons.HasFlag(TaskDialogCommonButtons.Ok))
                return TaskDialogResult.Ok;
            if (CommonButtons.HasFlag(TaskDialogCommonButtons.Yes))
                return TaskDialogResult.Yes;
            return CommonButtons.HasFlag(TaskDialogCommonButtons.Cancel) ? TaskDialogResult.Cancel : TaskDialogResult.Close;
        }

        public static TaskDialogResult Show(string title, string mainInstruction) => new TaskDialog(title) { MainInstruction = mainInstruction }.Show();

        public static TaskDialogResult Show(string title, string mainInstruction, TaskDialogCommonButtons buttons) =>
            new TaskDialog(title) { MainInstruction = mainInstruction, CommonButtons = buttons }.Show();

        public static TaskDialogResult Show(string title, string mainInstruction, TaskDialogCommonButtons buttons, TaskDialogResult defaultButton) =>
            new TaskDialog(title) { MainInstruction = mainInstruction, CommonButtons = buttons, DefaultButton = defaultButton }.Show();

        public string Title { get; set; }

        public bool TitleAutoPrefix { get; set; } = true;

        public string VerificationText { get; set; }

        /// <summary>With no user here the verification box stays as it starts: unchecked.</summary>
        public bool WasVerificationChecked() => false;
    }
}
