/*
 * Plain class whose only logic is isOff, which compares one stored registry string against a fixed
 * expected string.
 */
using Autodesk.Windows;
using System;
using System.Diagnostics.Eventing.Reader;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Windows.Interop;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.TrackBar;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace Environment
{
    public class clNewInterfaceVideo
    {
        public clNewInterfaceVideo()
        {
        }

        public bool isOff()
        {
            // A missing registry value is compared as an empty string; isOff is true only on an
            // exact, case-sensitive ordinal match.
            if ((RegistryStore.ReadStringValue(StringDecoder.jb(1483206449), StringDecoder.jb(1483169222), StringDecoder.jb(1483169257)) ?? string.Empty) == (StringDecoder.jb(1483169249) ?? string.Empty))
            {
                return true;
            }
            return false;
        }
    }
}
