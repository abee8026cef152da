using System.Globalization;
using System.Resources;

[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[System.Diagnostics.DebuggerNonUserCode]
internal sealed class LocalizedMessages
{
    private static ResourceManager resourceMan;
    private static CultureInfo resourceCulture;

    internal LocalizedMessages() { }

    internal static ResourceManager GetResourceManager()
    {
        if (resourceMan == null)
            resourceMan = new ResourceManager("AssemblyContentParameterSettings.LocalizedMessages", typeof(LocalizedMessages).Assembly);
        return resourceMan;
    }

    internal static CultureInfo GetCulture()
    {
        return resourceCulture;
    }

    internal static void SetCulture(CultureInfo culture)
    {
        resourceCulture = culture;
    }

    private static string Text(string key)
    {
        return GetResourceManager().GetString(key, resourceCulture);
    }

    internal static string LocalizedText01() { return Text("LocalizedText01"); }
    internal static string LocalizedText02() { return Text("LocalizedText02"); }
    internal static string LocalizedText03() { return Text("LocalizedText03"); }
    internal static string LocalizedText04() { return Text("LocalizedText04"); }
    internal static string LocalizedText05() { return Text("LocalizedText05"); }
    internal static string LocalizedText06() { return Text("LocalizedText06"); }
    internal static string LocalizedText07() { return Text("LocalizedText07"); }
    internal static string LocalizedText08() { return Text("LocalizedText08"); }
    internal static string LocalizedText09() { return Text("LocalizedText09"); }
    internal static string LocalizedText10() { return Text("LocalizedText10"); }
    internal static string LocalizedText11() { return Text("LocalizedText11"); }
    internal static string LocalizedText12() { return Text("LocalizedText12"); }
    internal static string LocalizedText13() { return Text("LocalizedText13"); }
    internal static string LocalizedText14() { return Text("LocalizedText14"); }
    internal static string LocalizedText15() { return Text("LocalizedText15"); }
    internal static string LocalizedText16() { return Text("LocalizedText16"); }
    internal static string LocalizedText17() { return Text("LocalizedText17"); }
    internal static string LocalizedText18() { return Text("LocalizedText18"); }
    internal static string LocalizedText19() { return Text("LocalizedText19"); }
    internal static string LocalizedText20() { return Text("LocalizedText20"); }
    internal static string LocalizedText21() { return Text("LocalizedText21"); }
    internal static string LocalizedText22() { return Text("LocalizedText22"); }
    internal static string LocalizedText23() { return Text("LocalizedText23"); }
    internal static string LocalizedText24() { return Text("LocalizedText24"); }
    internal static string LocalizedText25() { return Text("LocalizedText25"); }
    internal static string LocalizedText26() { return Text("LocalizedText26"); }
    internal static string LocalizedText27() { return Text("LocalizedText27"); }
    internal static string LocalizedText28() { return Text("LocalizedText28"); }
    internal static string LocalizedText29() { return Text("LocalizedText29"); }
    internal static string LocalizedText30() { return Text("LocalizedText30"); }
    internal static string LocalizedText31() { return Text("LocalizedText31"); }
    internal static string LocalizedText32() { return Text("LocalizedText32"); }
    internal static string LocalizedText33() { return Text("LocalizedText33"); }
    internal static string LocalizedText34() { return Text("LocalizedText34"); }
    internal static string LocalizedText35() { return Text("LocalizedText35"); }
    internal static string LocalizedText36() { return Text("LocalizedText36"); }
    internal static string LocalizedText37() { return Text("LocalizedText37"); }
    internal static string LocalizedText38() { return Text("LocalizedText38"); }
    internal static string LocalizedText39() { return Text("LocalizedText39"); }
    internal static string LocalizedText40() { return Text("LocalizedText40"); }
    internal static string LocalizedText41() { return Text("LocalizedText41"); }
    internal static string LocalizedText42() { return Text("LocalizedText42"); }
    internal static string LocalizedText43() { return Text("LocalizedText43"); }
    internal static string LocalizedText44() { return Text("LocalizedText44"); }
    internal static string LocalizedText45() { return Text("LocalizedText45"); }
    internal static string LocalizedText46() { return Text("LocalizedText46"); }
    internal static string LocalizedText47() { return Text("LocalizedText47"); }
    internal static string LocalizedText48() { return Text("LocalizedText48"); }
    internal static string LocalizedText49() { return Text("LocalizedText49"); }
    internal static string LocalizedText50() { return Text("LocalizedText50"); }
    internal static string LocalizedText51() { return Text("LocalizedText51"); }
    internal static string LocalizedText52() { return Text("LocalizedText52"); }
    internal static string LocalizedText53() { return Text("LocalizedText53"); }
    internal static string LocalizedText54() { return Text("LocalizedText54"); }
    internal static string LocalizedText55() { return Text("LocalizedText55"); }
    internal static string LocalizedText56() { return Text("LocalizedText56"); }
}
