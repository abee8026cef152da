/*
 * Pairs a family name with an id, both plain strings that stay null until set; FamilyToPlace
 * creates an empty one for its Family property.
 */
namespace TestTreeApp.TreeConnection
{
    public class FamilyHeader
    {
        #region properties

        /// <summary>
        /// The setters store any value, null included, without checks.
        /// </summary>
        string m_name = null;
        string m_id = null;

        /// <summary>
        /// Family name
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// Family id
        /// </summary>
        public string Id
        {
            get { return m_id; }
            set { m_id = value; }
        }
        #endregion
    }
}
