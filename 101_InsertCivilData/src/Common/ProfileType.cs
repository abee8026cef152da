namespace InsertCivilData.Common
{
    internal enum ProfileType
    {
        Existed,
        Design,
        // The names AlignmentWithProfileLinkElement gives them: a profile read off the horizontal
        // alignment is an existing one, a full profile view a design one.
        ProfileView = Existed,
        ProfileViewFull = Design
    }
}
