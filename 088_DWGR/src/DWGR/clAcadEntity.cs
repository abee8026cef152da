/*
 * Mutable record for one entity: handle, name, X/Y/Z position, original block name, an image path
 * with its IsImageProceed flag, and a list of clAcadAttribute.
 */
using System.Collections.Generic;

namespace DWGR
{
    public class clAcadEntity
    {
        string mHandle;
        string mName;
        double mX;
        double mY;
        double mZ;
        string mOriginalBlockName;
        string mImagePath;
        bool mIsImageProceed;
        List<clAcadAttribute> mAttributes;

        /// <summary>
        /// Only the flag is initialised. Attributes stays null until a list is assigned, so callers
        /// must set it before adding to it.
        /// </summary>
        public clAcadEntity()
        {
            IsImageProceed = false;
        }

        public string Handle { get => mHandle; set => mHandle = value; }
        public string Name { get => mName; set => mName = value; }
        public double X { get => mX; set => mX = value; }
        public double Y { get => mY; set => mY = value; }
        public double Z { get => mZ; set => mZ = value; }
        public string OriginalBlockName { get => mOriginalBlockName; set => mOriginalBlockName = value; }
        public string ImagePath { get => mImagePath; set => mImagePath = value; }
        public bool IsImageProceed { get => mIsImageProceed; set => mIsImageProceed = value; }
        public List<clAcadAttribute> Attributes { get => mAttributes; set => mAttributes = value; }
    }
}
