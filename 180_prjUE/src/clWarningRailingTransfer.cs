/*
 * Carries two public strings, par1 and par2; the constructor sets neither.
 */
namespace prjUE
{
    public class clWarningRailingTransfer
    {
        public string par1;
        public string par2;

        public clWarningRailingTransfer()
        {
        }
    }
}
