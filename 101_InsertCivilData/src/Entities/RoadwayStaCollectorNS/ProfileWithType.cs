/*
 * Holds a profile name together with its type (Design or Existed), a combined string that encodes
 * both, and a localized group name for the type. The combined string is the name, then Separator,
 * then "E" for Existed or "D" for Design. It can be parsed back into name and type or built from
 * them.
 */
using System;
using System.Linq;
using InsertCivilData.Common;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.RoadwayStaCollectorNS
{
    internal class ProfileWithType
    {
        private const string ExistedPostfix = "E";
        private const string DesignPostfix  = "D";
        private const string Separator      = "/\\%^";

        public ProfileWithType(string nameWithType)
        {
            // Without a separator, the whole string is the name, the type defaults to Design, and
            // the combined form is built with the "D" postfix. An empty string also takes this
            // branch.
            int separatorIndex = nameWithType.IndexOf(Separator);
            if (separatorIndex == -1)
            {
                Name = nameWithType;
                NameWithType = nameWithType + Separator + DesignPostfix;
                Type         = ProfileType.Design;
                GroupName    = GetGroupName();
                return;
            }

            NameWithType = nameWithType;
            // The name is everything before the first separator. For example, "Road1" + Separator
            // + "E" gives the name "Road1" and the type Existed.
            Name         = nameWithType.Substring(0, separatorIndex);
            // Only the final character decides the type: "E" means Existed, and any other
            // character falls back to Design.
            string typePostfix = nameWithType.LastOrDefault().ToString();
            Type = typePostfix.Equals(ExistedPostfix)
                ? ProfileType.Existed
                : ProfileType.Design;
            GroupName = GetGroupName();
        }
        public ProfileWithType(string name, ProfileType type)
        {
            Name = name;
            Type = type;

            string typePostfix = Type.Equals(ProfileType.Existed)
                ? ExistedPostfix
                : DesignPostfix;
            NameWithType = name + Separator + typePostfix;
            GroupName    = GetGroupName();
        }
        
        public string NameWithType { get; }
        public string Name         { get; }
        public ProfileType Type         { get; }
        public string GroupName    { get; }

        /// <summary>
        /// Resolves the multi-language manager on every call. A type value other than Existed or
        /// Design throws ArgumentOutOfRangeException.
        /// </summary>
        private string GetGroupName()
        {
            IMultiLangManager multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();
            switch (Type)
            {
                case ProfileType.Existed: return multiLangManager.GetValue(MultiLangKey.GroupNameExisted);
                case ProfileType.Design:  return multiLangManager.GetValue(MultiLangKey.GroupNameDesign);
                default:                  throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Equality uses only Name, compared case-sensitively, and Type. NameWithType and GroupName
        /// are ignored.
        /// </summary>
        public bool AreEqualByNameAndType(ProfileWithType profileWithType)
        {
            if (Name.Equals(profileWithType.Name))
            {
                return Type.Equals(profileWithType.Type);
            }
            return false;
        }
    }
}
