/*
 * Describes one family symbol to place: an int symbol id, a symbol name, its FamilyHeader and an
 * optional WPF image.
 */
using System.Windows.Media;

namespace TestTreeApp.TreeConnection
{
    public class FamilyToPlace
    {
        private int _symbid;
        private string _symbname;
        private FamilyHeader _familyheader;
        private ImageSource _picture;

        public FamilyHeader Family { get { return _familyheader; } set { _familyheader = value; } }
        public string SymbName { get { return _symbname; } set { _symbname = value; } }
        public int SymbId { get { return _symbid; } set { _symbid = value; } }
        public ImageSource Picture { get { return _picture; } set { _picture = value; } }

        /// <summary>
        /// Family starts as an empty FamilyHeader instead of null; Picture starts null.
        /// </summary>
        public FamilyToPlace()
        {
            _familyheader = new FamilyHeader();
            _picture = null;
        }

    }
}
