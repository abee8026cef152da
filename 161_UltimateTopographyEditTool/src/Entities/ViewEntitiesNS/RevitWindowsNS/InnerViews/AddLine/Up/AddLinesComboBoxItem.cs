/*
 * Wraps one curve option for a combo box, resolving its display label once at construction through
 * the translation singleton and fixing a flag from whether that label is blank. All three values
 * are read-only after the constructor.
 */
using System;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Common.NamespaceMembersNS.ClassDataNS;
using UltimateTopographyEditTool.Entities.BaseClassesNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.MultiTranslations;
using UltimateTopographyEditTool.View;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddLine.Up
{
    class AddLinesComboBoxItem
    {
        /// <summary>
        /// ctor
        /// </summary>
        public AddLinesComboBoxItem(AddLinesTesCurveOption option)
        {
            Option = option; 
            // Option must be assigned first because GetText switches on it.
            Text=GetText();
            // True only when the label is blank or whitespace, e.g. for SmartPoints, which returns
            // an empty string.
            IsForComboBox=string.IsNullOrWhiteSpace(Text);
        }
        public AddLinesTesCurveOption Option {  get; }
        public string Text { get; }
        public bool IsForComboBox { get; }
        private string GetText()
        {
            switch (Option)
            {
                case AddLinesTesCurveOption.DistanceBetweenPoints:
                    return LanSingleton.Instance.TranslateThis("1765");

                //Divide Into Segments 
                case AddLinesTesCurveOption.DivideIntoSegments:
                    return LanSingleton.Instance.TranslateThis("1875");

                //Smart Points
                case AddLinesTesCurveOption.SmartPoints:
                    return string.Empty;

                // Any other enum value, including an undefined cast, throws here and so aborts the
                // constructor.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
