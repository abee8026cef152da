/*
 * Offers a single checkbox alignment option, ElementCenter, relative to elements.
 */
namespace RevitWPFConnector.Model.Interaction.CheckBoxElementsSelection  
{
    public enum CheckBoxAlignment
    {
        ElementCenter,
    }
}
