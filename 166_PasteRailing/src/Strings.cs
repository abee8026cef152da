// The railing updaters' ids and names in the global Strings table (152_Common holds its hidden-string part):
// each id is its own fixed GUID, and each name is its key.
internal static partial class Strings
{
    internal static string Element_Updater_ElementDeletion_id => "24b85403-6b9d-47fd-8cc6-58cde46403a6";

    internal static string Element_Updater_ElementDeletion_2020_id => "89bd0fbe-93ef-41a0-a7ad-94a9d1199a18";

    internal static string updater_to_detach_railing_from_host => nameof(updater_to_detach_railing_from_host);

    internal static string updater_to_detach_railing_from_host_with_warning => nameof(updater_to_detach_railing_from_host_with_warning);
}
