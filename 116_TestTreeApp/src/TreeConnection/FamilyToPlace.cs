using System.Windows.Media;

namespace TestTreeApp.TreeConnection
{
    /// <summary>
    /// One family type to place. The family header is created empty and the preview picture stays
    /// null until assigned.
    /// </summary>
    public class FamilyToPlace
    {
        #region properties

        int m_SymbID;
        string m_SymbName;
        FamilyHeader m_family;
        ImageSource m_Picture;

        /// <summary>
        /// Creates new instance of the FamilyToPlace class.
        /// </summary>
        public FamilyToPlace()
        {
            // Family starts as an empty header rather than null, so Family.Name can be read at
            // once.
            m_family = new FamilyHeader();
            m_Picture = null;
        }

        /// <summary>
        /// Family
        /// </summary>
        public FamilyHeader Family
        {
            get { return m_family; }
            set { m_family = value; }
        }

        /// <summary>
        /// Family type name
        /// </summary>
        public string SymbName
        {
            get { return m_SymbName; }
            set { m_SymbName = value; }
        }

        /// <summary>
        /// Family type id
        /// </summary>
        public int SymbId
        {
            get { return m_SymbID; }
            set { m_SymbID = value; }
        }

        /// <summary>
        /// Preview picture
        /// </summary>
        public ImageSource Picture
        {
            get { return m_Picture; }
            set { m_Picture = value; }
        }
        #endregion
    }
}
