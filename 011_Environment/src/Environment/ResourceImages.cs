/*
 * Provides images to the rest of the program in two forms: WPF BitmapImage objects built from
 * absolute URIs, and GDI+ System.Drawing.Bitmap objects read from resources embedded in the
 * running assembly. Both kinds get their URI or resource name from StringDecoder.jb with an
 * integer argument, so the text is computed at call time rather than written here.
 * BitmapToBitmapImage joins the two by re-encoding a GDI+ bitmap as PNG in memory and loading it
 * into a frozen BitmapImage, so a ManifestBitmap result can be shown in WPF. The class has no
 * fields, so nothing is cached and calls may come in any order. ShowResources only reports which
 * embedded resource names exist.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Environment
{
    /// <summary>
    /// Static class with no fields, so no state is shared between calls. Every accessor builds a
    /// new object each time it is called. A caller that shows the same image in several places can
    /// keep one returned reference instead of calling again, which avoids a second load and decode.
    /// </summary>
    public static class ResourceImages
    {



        /// <summary>
        /// First of the numbered accessors ResourceImage001 to ResourceImage270, which all follow
        /// the same pattern: decode one string with StringDecoder.jb, wrap it in an absolute Uri
        /// and hand that to the BitmapImage(Uri) constructor. The number appears only in the method
        /// name and is not used in the body, so callers pick an image by calling a particular
        /// method, not by index.
        /// </summary>
        internal static BitmapImage ResourceImage001()
        {
            // UriKind.Absolute makes the Uri constructor throw UriFormatException if the decoded
            // text is a relative path or malformed. That happens before BitmapImage is created, so
            // a bad string fails here and never produces a half-built image.
            return new BitmapImage(new Uri(StringDecoder.jb(1483175616), UriKind.Absolute));
        }



        /// <summary>
        /// The access level is internal, so only code in this assembly (or an assembly it grants
        /// InternalsVisibleTo) can call these accessors. Only BitmapToBitmapImage and ShowResources
        /// are public.
        /// </summary>
        internal static BitmapImage ResourceImage002()
        {
            // The BitmapImage(Uri) constructor either returns a usable object or throws, so a
            // caller never gets null from this family. Any failure comes from the Uri constructor,
            // from StringDecoder.jb, or from WPF opening the source.
            return new BitmapImage(new Uri(StringDecoder.jb(1483175598), UriKind.Absolute));
        }



        /// <summary>
        /// Unlike BitmapToBitmapImage, this result is not frozen. It therefore belongs to the
        /// thread that created it: create it on the UI thread that will display it, or call Freeze
        /// on it before passing it to another thread.
        /// </summary>
        internal static BitmapImage ResourceImage003()
        {
            // If StringDecoder.jb returned null here, the Uri constructor would throw
            // ArgumentNullException rather than produce an empty image.
            return new BitmapImage(new Uri(StringDecoder.jb(1483175436), UriKind.Absolute));
        }



        /// <summary>
        /// The returned BitmapImage can be assigned directly to a WPF ImageSource property such as
        /// Image.Source. The ManifestBitmap methods below instead return GDI+ bitmaps that first
        /// need BitmapToBitmapImage.
        /// </summary>
        internal static BitmapImage ResourceImage004()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483175933), UriKind.Absolute));
        }



        /// <summary>
        /// BitmapImage does not implement IDisposable, so the caller does not dispose it. Its
        /// memory is released once no reference to it remains.
        /// </summary>
        internal static BitmapImage ResourceImage005()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483175854), UriKind.Absolute));
        }



        /// <summary>
        /// DecodePixelWidth and DecodePixelHeight are left unset, so the source is decoded at full
        /// resolution. A 1024×768 source keeps 1024×768 pixels even when it is shown much smaller.
        /// </summary>
        internal static BitmapImage ResourceImage006()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483175701), UriKind.Absolute));
        }



        /// <summary>
        /// No CacheOption is set here, so WPF uses its default loading behavior. Only
        /// BitmapToBitmapImage forces OnLoad, because its source stream is disposed right after
        /// loading.
        /// </summary>
        internal static BitmapImage ResourceImage007()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483175164), UriKind.Absolute));
        }



        /// <summary>
        /// For an http or https URI, WPF downloads the source asynchronously. IsDownloading can be
        /// true and the pixel size still zero when this method returns, and DownloadCompleted or
        /// DownloadFailed reports the outcome later.
        /// </summary>
        internal static BitmapImage ResourceImage008()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483175076), UriKind.Absolute));
        }



        /// <summary>
        /// For a local or pack source that cannot be opened or decoded, the exception can surface
        /// from this constructor call, so the caller is where a missing image would need handling.
        /// </summary>
        internal static BitmapImage ResourceImage009()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483174924), UriKind.Absolute));
        }



        /// <summary>
        /// The method name is not derived from the argument passed to StringDecoder.jb. Renaming or
        /// moving a method does not change which image it returns; only the integer argument
        /// determines that.
        /// </summary>
        internal static BitmapImage ResourceImage010()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483175422), UriKind.Absolute));
        }



        /// <summary>
        /// The integer arguments are not in ascending order across the numbered methods. The
        /// sequence in the method names does not follow the values passed to StringDecoder.jb.
        /// </summary>
        internal static BitmapImage ResourceImage011()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483175328), UriKind.Absolute));
        }



        /// <summary>
        /// Each call evaluates StringDecoder.jb again. This class keeps no decoded string, so the
        /// decode cost is paid on every call.
        /// </summary>
        internal static BitmapImage ResourceImage012()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483175197), UriKind.Absolute));
        }



        /// <summary>
        /// WPF sizes the returned image in device-independent units from the source's DPI. A
        /// 200-pixel-wide source at 96 DPI is 200 units wide, while one at 192 DPI is 100 units
        /// wide.
        /// </summary>
        internal static BitmapImage ResourceImage013()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483174602), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage014()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483174590), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage015()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483174498), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage016()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483174867), UriKind.Absolute));
        }



        /// <summary>
        /// Same pattern as ResourceImage001. Only the integer passed to StringDecoder.jb differs
        /// from its neighbours.
        /// </summary>
        internal static BitmapImage ResourceImage017()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483174788), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage018()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483174763), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage019()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483174098), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage020()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483174017), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage021()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483174000), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage022()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483173925), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage023()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483174282), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage024()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483174268), UriKind.Absolute));
        }



        /// <summary>
        /// Because each call returns a new object, two calls to the same method give two distinct
        /// BitmapImage instances, and reference comparison between them is false.
        /// </summary>
        internal static BitmapImage ResourceImage025()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483174190), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage026()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483173527), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage027()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483173488), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage028()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483173414), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage029()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483173772), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage030()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483173754), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage031()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483173672), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage032()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483173020), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage033()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483172928), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage034()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483172913), UriKind.Absolute));
        }



        /// <summary>
        /// Changing this method's argument changes the image for every caller of ResourceImage035.
        /// Nothing else in this class refers to the value.
        /// </summary>
        internal static BitmapImage ResourceImage035()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483173346), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage036()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483173205), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage037()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483173176), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage038()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483172584), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage039()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483172440), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage040()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483172373), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage041()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483172802), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage042()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483172784), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage043()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483172718), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage044()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483172048), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage045()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483171970), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage046()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483171957), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage047()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483172312), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage048()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483172224), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage049()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483172200), UriKind.Absolute));
        }



        /// <summary>
        /// Same pattern as ResourceImage001. The argument to StringDecoder.jb is an int literal, so
        /// the URI text can only be seen by running the decode.
        /// </summary>
        internal static BitmapImage ResourceImage050()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483171537), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage051()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483171514), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage052()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483171433), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage053()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483171800), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage054()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483171720), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage055()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483171704), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage056()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483171630), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage057()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483170964), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage058()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483170939), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage059()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483170850), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage060()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483171223), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage061()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483171196), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage062()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483171106), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage063()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483170440), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage064()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483170374), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage065()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483170356), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage066()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483170787), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage067()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483170642), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage068()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483170561), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage069()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483170032), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage070()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483169952), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage071()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483169808), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage072()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483170241), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage073()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483170226), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage074()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483170148), UriKind.Absolute));
        }



        /// <summary>
        /// From ResourceImage075 onward the arguments fall in a lower numeric range than the
        /// preceding methods, but the code treats every value the same way.
        /// </summary>
        internal static BitmapImage ResourceImage075()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483153110), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage076()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483153030), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage077()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483153014), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage078()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483152935), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage079()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483153288), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage080()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483153275), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage081()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483153198), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage082()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483152535), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage083()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483152496), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage084()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483152418), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage085()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483152788), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage086()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483152764), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage087()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483152676), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage088()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483152015), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage089()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483151978), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage090()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483152347), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage091()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483152268), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage092()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483152243), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage093()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483151578), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage094()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483151499), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage095()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483151484), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage096()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483151395), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage097()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483151754), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage098()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483151729), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage099()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483151064), UriKind.Absolute));
        }



        /// <summary>
        /// Same pattern as ResourceImage001. The returned image is unfrozen and owned by the
        /// calling thread.
        /// </summary>
        internal static BitmapImage ResourceImage100()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483150981), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage101()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483150946), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage102()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483151305), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage103()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483151280), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage104()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483151133), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage105()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483150586), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage106()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483150508), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage107()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483150366), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage108()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483150798), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage109()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483150782), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage110()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483150692), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage111()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483150026), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage112()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483150003), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage113()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483149852), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage114()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483150331), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage115()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483150170), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage116()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483150094), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage117()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483149554), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage118()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483149400), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage119()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483149326), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage120()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483149820), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage121()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483149738), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage122()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483149593), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage123()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483149000), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage124()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483148985), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage125()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483148906), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage126()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483149274), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage127()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483149194), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage128()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483149181), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage129()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483149088), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage130()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483148435), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage131()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483148358), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage132()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483148335), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage133()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483148680), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage134()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483148667), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage135()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483148590), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage136()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483147927), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage137()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483147888), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage138()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483147808), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage139()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483148176), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage140()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483148102), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage141()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483148076), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage142()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483147400), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage143()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483147380), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage144()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483147737), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage145()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483147662), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage146()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483147646), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage147()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483147566), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage148()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483146900), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage149()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483146874), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage150()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483146799), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage151()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483147156), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage152()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483147135), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage153()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483146458), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage154()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483146382), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage155()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483146354), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage156()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483146716), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage157()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483146630), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage158()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483146601), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage159()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483145948), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage160()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483145857), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage161()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483145846), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage162()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483146193), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage163()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483146172), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage164()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483146095), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage165()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483145426), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage166()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483145349), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage167()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483145320), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage168()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483145681), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage169()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483145658), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage170()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483145579), UriKind.Absolute));
        }



        /// <summary>
        /// From ResourceImage171 onward the arguments jump to a higher range again. The method body
        /// is unchanged, so only StringDecoder.jb interprets the difference.
        /// </summary>
        internal static BitmapImage ResourceImage171()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483161308), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage172()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483161218), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage173()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483161192), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage174()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483161564), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage175()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483161472), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage176()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483161450), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage177()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483160788), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage178()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483160764), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage179()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483160676), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage180()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483161026), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage181()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483160992), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage182()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483160854), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage183()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483160316), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage184()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483160236), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage185()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483160092), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage186()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483160514), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage187()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483160488), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage188()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483160346), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage189()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483159756), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage190()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483159728), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage191()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483159652), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage192()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483160020), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage193()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483159940), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage194()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483159914), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage195()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483159248), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage196()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483159170), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage197()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483159156), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage198()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483159516), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage199()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483159428), UriKind.Absolute));
        }



        /// <summary>
        /// Same pattern as ResourceImage001. A new BitmapImage is constructed on each call, with no
        /// caching in this class.
        /// </summary>
        internal static BitmapImage ResourceImage200()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483159404), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage201()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483158740), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage202()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483158706), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage203()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483158544), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage204()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483159034), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage205()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483158948), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage206()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483158788), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage207()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483158244), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage208()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483158095), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage209()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483158058), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage210()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483158411), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage211()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483158380), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage212()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483157722), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage213()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483157640), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage214()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483157628), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage215()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483157536), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage216()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483157910), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage217()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483157884), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage218()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483157795), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage219()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483157130), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage220()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483157111), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage221()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483157460), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage222()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483157383), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage223()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483157354), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage224()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483156691), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage225()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483156668), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage226()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483156577), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage227()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483156950), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage228()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483156867), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage229()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483156848), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage230()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483156771), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage231()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483156118), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage232()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483156037), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage233()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483156020), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage234()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483156452), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage235()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483156308), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage236()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483156227), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage237()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483155698), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage238()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483155623), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage239()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483155468), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage240()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483155966), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage241()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483155872), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage242()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483155720), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage243()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483155184), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage244()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483155119), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage245()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483154974), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage246()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483155395), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage247()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483155368), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage248()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483155228), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage249()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483154624), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage250()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483154602), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage251()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483154452), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage252()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483154939), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage253()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483154850), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage254()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483154714), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage255()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483154120), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage256()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483154053), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage257()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483154027), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage258()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483154385), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage259()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483154365), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage260()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483154201), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage261()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483153620), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage262()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483153598), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage263()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483153519), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage264()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483153873), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage265()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483153854), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage266()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483153691), UriKind.Absolute));
        }



        /// <summary>
        /// From ResourceImage267 the arguments move to yet another range. ResourceImage270 is the
        /// last of the numbered URI accessors.
        /// </summary>
        internal static BitmapImage ResourceImage267()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483202297), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage268()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483202215), UriKind.Absolute));
        }



        internal static BitmapImage ResourceImage269()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483202069), UriKind.Absolute));
        }



        /// <summary>
        /// Last of the numbered URI accessors. After this method, the class switches to GDI+
        /// bitmaps read from resources embedded in the assembly.
        /// </summary>
        internal static BitmapImage ResourceImage270()
        {
            return new BitmapImage(new Uri(StringDecoder.jb(1483202553), UriKind.Absolute));
        }






        /// <summary>
        /// Reads one resource embedded in the assembly that contains this class, under the name
        /// StringDecoder.jb returns, and decodes it as a GDI+ bitmap. It returns a copy that has no
        /// tie to the resource stream. The caller owns the returned Bitmap and disposes it when
        /// done, because Bitmap holds unmanaged GDI+ memory. Pass it to BitmapToBitmapImage to show
        /// it in WPF.
        /// </summary>
        internal static System.Drawing.Bitmap ManifestBitmap01 ()
        {
            // Declared outside the using blocks so the copy outlives both the stream and the
            // temporary source bitmap, which are disposed before the return.
            System.Drawing.Bitmap bmp;
            // GetManifestResourceStream matches the full resource name, including its
            // default-namespace and folder prefix, and gives null when nothing matches. A null
            // stream is rejected by the Bitmap constructor with an exception. ShowResources lists
            // the names that are available.
            using (Stream manifestResourceStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream (StringDecoder.jb(1483202485)))
            {
                // The bitmap is copied inside the using block, so it does not need the stream,
                // which is disposed as soon as this member returns.
                using (System.Drawing.Bitmap src = new System.Drawing.Bitmap(manifestResourceStream)) bmp = new System.Drawing.Bitmap(src);
            }
            // By this point both the stream and src are disposed. Only bmp remains, and the caller
            // now owns it.
            return bmp;
        }



        /// <summary>
        /// Same steps as ManifestBitmap01 for a different embedded resource. The caller owns and
        /// disposes the returned Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ManifestBitmap02 ()
        {
            System.Drawing.Bitmap bmp;
            // The stream and the temporary bitmap are nested so they are disposed in reverse
            // order: src first, then the stream it was read from.
            using (Stream manifestResourceStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream (StringDecoder.jb(1483202384)))
            {
                // The Bitmap(Image) constructor draws src into a new bitmap of the same width and
                // height. Once that copy exists, src and the stream can both be disposed.
                using (System.Drawing.Bitmap src = new System.Drawing.Bitmap(manifestResourceStream)) bmp = new System.Drawing.Bitmap(src);
            }
            return bmp;
        }



        /// <summary>
        /// Same steps as ManifestBitmap01 for a different embedded resource.
        /// </summary>
        internal static System.Drawing.Bitmap ManifestBitmap03 ()
        {
            System.Drawing.Bitmap bmp;
            // GetExecutingAssembly returns the assembly that contains this code. Moving this
            // method to another assembly would change where the resource is looked up.
            using (Stream manifestResourceStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream (StringDecoder.jb(1483202427)))
            {
                using (System.Drawing.Bitmap src = new System.Drawing.Bitmap(manifestResourceStream)) bmp = new System.Drawing.Bitmap(src);
            }
            // A failure while decoding, such as data that is not an image, throws before this
            // return. The using blocks still dispose whatever had already been opened.
            return bmp;
        }



        /// <summary>
        /// Same steps as ManifestBitmap01 for a different embedded resource.
        /// </summary>
        internal static System.Drawing.Bitmap ManifestBitmap04 ()
        {
            System.Drawing.Bitmap bmp;
            // Same lookup as the other ManifestBitmap methods. Only the integer passed to
            // StringDecoder.jb selects the resource.
            using (Stream manifestResourceStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream (StringDecoder.jb(1483202333)))
            {
                using (System.Drawing.Bitmap src = new System.Drawing.Bitmap(manifestResourceStream)) bmp = new System.Drawing.Bitmap(src);
            }
            // Returns the independent copy. Disposing it is the caller's job, as with the other
            // ManifestBitmap methods.
            return bmp;
        }


        /// <summary>
        /// Converts a GDI+ bitmap into a WPF image by encoding it as PNG into memory and decoding
        /// that PNG with BitmapImage. PNG is lossless and keeps the alpha channel, so a 100×50
        /// bitmap with transparency becomes a 100×50 BitmapImage with the same pixels. The input is
        /// only read, not disposed, so the caller still owns it. A null bmp throws
        /// NullReferenceException at Save. The returned image is frozen, so it can be handed to any
        /// thread.
        /// </summary>
        public static BitmapImage BitmapToBitmapImage(Bitmap bmp)
        {
       
            // The stream is disposed when the using block exits after the return value is built.
            // Nothing breaks, because by then the image already holds its decoded pixels.
            using (MemoryStream ms = new MemoryStream())
            {
                // 모든 Bitmap 포맷에 대응하도록 PNG로 고정 저장
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                // Save leaves the stream position at the end of the written data. Without
                // rewinding, BitmapImage would start reading at the end, find no image data and
                // fail in EndInit.
                ms.Position = 0;

                // The parameterless constructor is used so CacheOption and StreamSource can be set
                // before loading starts. The Uri constructor used above starts loading
                // immediately.
                BitmapImage bitmapImage = new BitmapImage();
                // BeginInit and EndInit bracket the property setup. Setting these properties
                // outside the bracket, or calling EndInit without BeginInit, makes WPF throw
                // InvalidOperationException.
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad; // 스트림 닫아도 사용 가능하도록
                // StreamSource is read from its current position, which is why the rewind above
                // must come before this assignment and before EndInit.
                bitmapImage.StreamSource = ms;
                // EndInit performs the load. With OnLoad, the whole PNG is decoded here, so any
                // decoding error is thrown from this line.
                bitmapImage.EndInit();
                bitmapImage.Freeze(); // Cross-thread 사용 & 불필요 리소스 해제

                // Returned inside the using block. The return value is computed first, and then
                // the MemoryStream is disposed on the way out.
                return bitmapImage;
            }
        }




            /// <summary>
            /// Opens a resource embedded in the executing assembly by its exact name, fails with
            /// FileNotFoundException if that name does not exist, and otherwise decodes it with the
            /// Bitmap(Stream) constructor. Unlike the ManifestBitmap methods, the caller passes the
            /// name directly instead of getting it from StringDecoder.jb.
            /// </summary>
            private static Bitmap LoadBitmap(string resourceName)
            {
                    using (Stream stream =
                    System.Reflection.Assembly.GetExecutingAssembly()
                    .GetManifestResourceStream(resourceName))
                    {
                          // GetManifestResourceStream returns null instead of throwing when no
                          // resource has this name. The check turns that null into an exception
                          // whose message contains the missing name, which makes a typo easier to
                          // spot than a generic argument error from Bitmap.
                          if (stream == null)
                              throw new FileNotFoundException($"Resource not found: {resourceName}");

                          return new Bitmap(stream);
                    }
                }

        /// <summary>
        /// Shows every resource name embedded in the executing assembly, one per line, in a WPF
        /// message box. It is useful for finding the exact full names that
        /// GetManifestResourceStream expects. It changes no state and returns once the box is
        /// closed.
        /// </summary>
        public static void ShowResources()
        {
            // This lists the assembly that contains this class, the same one the ManifestBitmap
            // methods and LoadBitmap read from, so the list matches what they can find.
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            var sb = new System.Text.StringBuilder();

            // Names appear in the order reflection returns them. With no embedded resources the
            // loop adds nothing, and the message box body is empty.
            foreach (var name in assembly.GetManifestResourceNames())
                sb.AppendLine(name);

            // MessageBox here is System.Windows.MessageBox from the System.Windows import. Show
            // blocks until the user closes it, so it needs a thread that can display UI.
            MessageBox.Show(sb.ToString(), "Embedded resources");
        }

    }
}
