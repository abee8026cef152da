/*
 * Plain name-and-id holder: two string properties over private fields, no validation.
 */
namespace TestTreeApp.TreeConnection
{
    public class FamilyHeader
    {
        string _name;
        string _id;

        public string Name { get { return _name; } set { _name = value; } }
        public string Id { get { return _id; } set { _id = value; } }

    }
}
