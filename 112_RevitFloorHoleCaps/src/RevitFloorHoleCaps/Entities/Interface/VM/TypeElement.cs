/*
 * Display wrapper for a floor or roof type in the options dialog. It captures the element's name
 * and id, plus a localized group heading chosen by the element's runtime type. The translator and
 * feature flags are resolved from the main IoC container on every construction.
 */
using RevitFloorHoleCaps.Entities.MultilangManagerNS;
using Autodesk.Revit.DB;
using RevitFloorHoleCaps.IoC;

namespace RevitFloorHoleCaps.Entities.Interface.VM
{
    public class TypeElement
    {
        private readonly bool isFeetUnitType;
        private readonly ITextTranslator localizationManager;
        private readonly string name;
        private readonly string groupName;
        private readonly ElementId id;

        public TypeElement(Element element)
        {
            localizationManager = IoCContainer.ResolveMain<ITextTranslator>();
            isFeetUnitType = IoCContainer.ResolveMain<FeatureFlags>().GetDefaultUnit();
            name = element.Name;
            groupName = GetGroupName(element);
            id = element.Id;
        }

        public string Name => name;

        public string GroupName => groupName;

        public ElementId Id => id;

        /// <summary>
        /// FloorType and RoofType each get their own heading; any other element falls into the
        /// others group.
        /// </summary>
        private string GetGroupName(Element element)
        {
            switch (element)
            {
                case FloorType _:
                    return localizationManager.Translate2(MultiLangKey.ComboboxFloorTypeGroup);
                case RoofType _:
                    return localizationManager.Translate2(MultiLangKey.ComboboxRoofTypeGroup);
                default:
                    return localizationManager.Translate2(MultiLangKey.ComboboxOthersTypeGroup);
            }
        }
    }
}
