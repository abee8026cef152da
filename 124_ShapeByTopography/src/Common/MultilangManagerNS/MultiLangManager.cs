/*
 * Supplies localized interface strings and the add-in icon. Init finds the resource folder and
 * loads the language file into a MultiLan instance. GetValue then asks that instance for the enum
 * key's name and falls back to the built-in Russian defaults when the answer is null or blank.
 * Before Init runs, _multiLang is null, so every string comes from the defaults. GetIcon turns the
 * image from ResourceConfigurator into a Windows icon.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;

namespace ShapeByTopography.Common.MultilangManagerNS
{
    public class MultiLangManager
    {
        #region private fields

        private const string ShapeByTopography = @"ShapeByTopography";
        private const string MultiLangTxt = @"MultiLang.ini";
        private const string CommonName = @"common";
        private const string Res = @"res";

        #endregion private fields 

        #region public fields

        /// <summary>
        /// Fallback texts keyed by enum; a key missing here makes GetValue return an empty string.
        /// </summary>
        public static Dictionary<MultiLangKey, string> _defaultDict = new Dictionary<MultiLangKey, string>()
        {
            {MultiLangKey.MsgNoPointText, "Точки вне допустимой зоны"},
            {MultiLangKey.TxtAddSplitLineText, "Обработка разделительных линий площадки по рельефу"},
            {MultiLangKey.MsgCaptionAttentionText, "Внимание!"},
            {MultiLangKey.MsgCaptionMessageText, "Сообщение!"},
            {MultiLangKey.MsgNoTopographyText, "Рельеф не найден!"},
            {MultiLangKey.TxtFromText, "из"},
            {MultiLangKey.TxtProgressText, "обработано"},
            {MultiLangKey.MsgTheInputPoint, @"точке вставки:"},
            {MultiLangKey.MsgAnyFloorsOrRoofsText, "перечисленных"},
            {MultiLangKey.MsgSomeFloorsOrRoofsText, "которых"},
            {MultiLangKey.TransactGrShapeFloorText, "Построение площадки по рельефу"},
            {MultiLangKey.TxtAddPointsText, "Редактирование площадки"},
            {MultiLangKey.MsgStructuralLayerLiftMessage, "В одном или нескольких полах имеется структурный слой с положительным смещением.\nВ процессе редактирования площадки будет скорректировано смещение структурного слоя на высоту отметки площадки"},
        };

        #endregion public fields

        #region public methods

        public static void Init()
        {
            string resPath = GetResourceMainPath();
            // The file name is the two constants joined with no separator, giving
            // commonMultiLang.ini; when no resource folder was found, Path.Combine with an empty
            // path leaves just that bare name.
            _multiLang = new MultiLan.MultiLan(Path.Combine(resPath, (string.Format(@"{0}{1}", CommonName, MultiLangTxt))));
        }
        #region private fields 

        private static MultiLan.MultiLan _multiLang;

        #endregion private fields 

        #region public methods

        public static Icon GetIcon()
        {
            return Icon.FromHandle(GetBitmapFromBitmapImage(MultiLan.ResourceConfigurator.Icon).GetHicon());
        }

        /// <summary>
        /// Copies the WPF image into a 32-bit ARGB bitmap: each row takes width × 4 bytes, so a 16
        /// × 16 image gives a stride of 64 and a 1,024-byte buffer, written into the locked bitmap
        /// memory in one copy.
        /// </summary>
        private static Bitmap GetBitmapFromBitmapImage(BitmapImage bitmapImage)
        {
            BitmapSource source = bitmapImage;
            Bitmap bmp = new Bitmap(source.PixelWidth,
                source.PixelHeight,
                PixelFormat.Format32bppArgb);
            int stride = bmp.Width * 4;
            byte[] bits = new byte[bmp.Height * stride];
            source.CopyPixels(bits, stride, 0);
            BitmapData bmpdata = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height),
                ImageLockMode.WriteOnly,
                bmp.PixelFormat);
            Marshal.Copy(bits, 0, bmpdata.Scan0, bits.Length);
            bmp.UnlockBits(bmpdata);
            return bmp;
        }

        /// <summary>
        /// Walks up from the assembly's folder, checking at most eleven folders (i from 0 to 10),
        /// until one named exactly ShapeByTopography is met, and returns its res subfolder. For an
        /// assembly in …\ShapeByTopography\bin\Debug that is two steps up, giving
        /// …\ShapeByTopography\res. At the root or with no match it returns an empty string.
        /// </summary>
        private static string GetResourceMainPath()
        {
            string exePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            for (int i = 0; i <= 10; i++)
            {
                var title = Path.GetFileName(exePath);
                if (string.IsNullOrWhiteSpace(title))
                    return string.Empty;

                if (title.Equals(ShapeByTopography))
                    return Path.Combine(exePath, Res);

                exePath = Directory.GetParent(exePath)?.FullName;
                if (string.IsNullOrWhiteSpace(exePath))
                    return string.Empty;
            }
            return string.Empty;
        }

        public static string GetValue(MultiLangKey multiLangKey)
        {
            var value = _multiLang?.Translate(multiLangKey.ToString());
            return !string.IsNullOrWhiteSpace(value) ? value : GetValueFromDict(multiLangKey);
        }

        private static string GetValueFromDict(MultiLangKey multiLangKey)
        {
            return !_defaultDict.ContainsKey(multiLangKey)
                ? string.Empty
                : _defaultDict[multiLangKey];
        }

        #endregion public methods


        #endregion
    }
}
