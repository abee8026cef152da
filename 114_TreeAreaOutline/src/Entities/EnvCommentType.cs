/*
 * Bindable option for how a comment is filled in, holding a display name, a visibility flag for a
 * comment text box and a CommentTypeName value. Name and IsCommentTxtVisible raise PropertyChanged
 * when set; CommentTypeName does not. ToStringName and GetCommentTypeNameFromString map the same
 * four values to the same four strings, so each of those values round-trips.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TreeAreaOutline.Entities
{
    public class EnvCommentType : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _name;
        private bool _isCommentTxtVisible = false;
        private CommentTypeName _commentTypeName;

        public EnvCommentType()
        {
            //Empty
        }

        public bool IsCommentTxtVisible
        {
            get
            {
                return _isCommentTxtVisible;
            }
            set
            {
                _isCommentTxtVisible = value;
                OnPropertyChanged(nameof(IsCommentTxtVisible));
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public CommentTypeName CommentTypeName
        {
            get
            {
                return _commentTypeName;
            }
            set
            {
                _commentTypeName = value;
            }
        }

        public string ToStringName()
        {
            // Any value outside the four named cases, such as Empty, gives an empty string, which
            // maps back to Empty.
            switch (_commentTypeName)
            {
                case CommentTypeName.None:
                    return "None";
                case CommentTypeName.AssemblyName:
                    return "AssemblyName";
                case CommentTypeName.AssemblyContentParameter:
                    return "Assembly.Content.";
                case CommentTypeName.CustomText:
                    return "CustomText";
                default:
                    return string.Empty;
            }
        }

        public CommentTypeName GetCommentTypeNameFromString(string name)
        {
            // Matching is exact and case-sensitive, so "none" or "CustomText " with a trailing
            // space falls through to Empty.
            switch (name)
            {
                case "None":
                    return CommentTypeName.None;
                case "AssemblyName":
                    return CommentTypeName.AssemblyName;
                case "Assembly.Content.":
                    return CommentTypeName.AssemblyContentParameter;
                case "CustomText":
                    return CommentTypeName.CustomText;
                default:
                    return CommentTypeName.Empty;
            }
        }

        /// <summary>
        /// CallerMemberName would fill in the name when it is omitted, but the setters pass it
        /// explicitly through nameof.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
