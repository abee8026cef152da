using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryGraphicImagesManagerNS
{
    /// <summary>
    /// The point images that the temporary graphics show (the part ships no image files): Init draws
    /// one small dot per kind into the temp folder, GetFilePath hands its path. Selected points are
    /// red, others blue, halftone ones grey; a prehighlighted point gets a ring around its dot.
    /// </summary>
    internal class TemporaryGraphicImagesManager : ITemporaryGraphicImagesManager
    {
        private const int Size = 16;
        private readonly Dictionary<TemporaryGraphicImageType, string> _paths = new Dictionary<TemporaryGraphicImageType, string>();

        public void Init()
        {
            var folder = Path.Combine(Path.GetTempPath(), "UltimateTopographyEditTool");
            Directory.CreateDirectory(folder);
            foreach (TemporaryGraphicImageType type in Enum.GetValues(typeof(TemporaryGraphicImageType)))
            {
                var path = Path.Combine(folder, type + ".png");
                using (var bitmap = Draw(type))
                    bitmap.Save(path, ImageFormat.Png);
                _paths[type] = path;
            }
        }

        public string GetFilePath(TemporaryGraphicImageType temporaryGraphicImageType)
        {
            if (!_paths.ContainsKey(temporaryGraphicImageType))
                Init();
            return _paths[temporaryGraphicImageType];
        }

        private static Bitmap Draw(TemporaryGraphicImageType type)
        {
            var selected = type is TemporaryGraphicImageType.Selected or TemporaryGraphicImageType.PrehighlightedSelected or TemporaryGraphicImageType.PrehighlightSelected;
            var halftone = type is TemporaryGraphicImageType.HalfTone or TemporaryGraphicImageType.PointHalfTone;
            var prehighlighted = type is TemporaryGraphicImageType.PrehighlightedSelected or TemporaryGraphicImageType.PrehighlightedUnselected
                or TemporaryGraphicImageType.PrehighlightSelected or TemporaryGraphicImageType.PrehighlightNotSelected;
            var color = halftone ? Color.Gray : selected ? Color.Red : Color.Blue;

            var bitmap = new Bitmap(Size, Size);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.Transparent);
                using (var brush = new SolidBrush(color))
                    graphics.FillEllipse(brush, 4, 4, Size - 8, Size - 8);
                if (prehighlighted)
                    using (var pen = new Pen(color, 2))
                        graphics.DrawEllipse(pen, 1, 1, Size - 3, Size - 3);
            }
            return bitmap;
        }
    }
}
