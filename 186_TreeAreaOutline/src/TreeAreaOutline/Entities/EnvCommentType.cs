/*
 * Bindable model of a comment type. It holds a display name, a visibility flag for a comment text
 * box, and a CommentTypeName value that converts to and from fixed strings. Name and
 * IsCommentTxtVisible raise PropertyChanged when set; CommentTypeName does not.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TreeAreaOutline.Entities
{
    public class EnvCommentType : INotifyPropertyChanged
    {
        string name;
        bool isCommentTxtVisible;
        /// <summary>
        /// Backing field for CommentTypeName, which ToStringName reads directly.
        /// </summary>
        CommentTypeName typeName;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsCommentTxtVisible { get => isCommentTxtVisible; set { isCommentTxtVisible = value; OnPropertyChanged(nameof(IsCommentTxtVisible)); } }

        public string Name { get => name; set { name = value; OnPropertyChanged(nameof(Name)); } }

        public CommentTypeName CommentTypeName { get => typeName; set => typeName = value; }

        /// <summary>
        /// Produces the strings that GetCommentTypeNameFromString reads back, so
        /// AssemblyContentParameter round-trips through "ParameterContent". Any other value gives
        /// an empty string.
        /// </summary>
        public string ToStringName()
        {
            string result;

            switch (typeName)
            {
                case CommentTypeName.None:
                    result = "None";
                    break;
                case CommentTypeName.AssemblyName:
                    result = "AssemblyName";
                    break;
                case CommentTypeName.AssemblyContentParameter:
                    result = "ParameterContent";
                    break;
                case CommentTypeName.CustomText:
                    result = "CustomText";
                    break;
                default:
                    result = string.Empty;
                    break;
            }

            return result;
        }

        /// <summary>
        /// A case-sensitive match on the four strings; anything else, including null, gives
        /// CommentTypeName.Empty. Example: "parametercontent" gives Empty.
        /// </summary>
        public CommentTypeName GetCommentTypeNameFromString(string name)
        {
            CommentTypeName result;

            switch (name)
            {
                case "None":
                    result = CommentTypeName.None;
                    break;
                case "AssemblyName":
                    result = CommentTypeName.AssemblyName;
                    break;
                case "ParameterContent":
                    result = CommentTypeName.AssemblyContentParameter;
                    break;
                case "CustomText":
                    result = CommentTypeName.CustomText;
                    break;
                default:
                    result = CommentTypeName.Empty;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Raises the event only when a handler is attached; the name defaults to the calling
        /// member's name, although the setters pass it explicitly.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
