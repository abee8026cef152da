/*
 * Holds a section id and an isBuilding flag, which starts false.
 */
namespace prjUE
{
    // Класс описывает секцию земли  ====================================
    public class clSection
    {
        public int id;
        public bool isBuilding;
        public clSection()
        {
            isBuilding = false;
        }
    }
}
