/*
 * Two-way choice between a project context and a family context.
 */
namespace WalEditorAdvanced.Enums

{

    public enum ProjectOrFamily

    {

        Project,

        Family

    }

}
