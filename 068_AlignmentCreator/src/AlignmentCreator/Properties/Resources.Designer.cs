namespace AlignmentCreator.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                bool isUninitialized = resourceMan == null;
                global::System.Resources.ResourceManager manager;
                if (isUninitialized)
                {
                    manager = new global::System.Resources.ResourceManager(StringTable.bff(-1649603990), typeof(Resources).Assembly);
                    resourceMan = manager;
                }
                global::System.Resources.ResourceManager result = resourceMan;
                return result;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                global::System.Globalization.CultureInfo culture = resourceCulture;
                return culture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        public static global::System.Drawing.Icon control_add
        {
            get
            {
                object obj = ResourceManager.GetObject(StringTable.bff(-1649603906), resourceCulture);
                global::System.Drawing.Icon icon = ((global::System.Drawing.Icon)(obj));
                return icon;
            }
        }

        public static global::System.Drawing.Icon control_delete
        {
            get
            {
                object obj = ResourceManager.GetObject(StringTable.bff(-1649603928), resourceCulture);
                global::System.Drawing.Icon icon = ((global::System.Drawing.Icon)(obj));
                return icon;
            }
        }

        public static global::System.Drawing.Icon element_by_arc_tangent_draw
        {
            get
            {
                object obj = ResourceManager.GetObject(StringTable.bff(-1649603963), resourceCulture);
                global::System.Drawing.Icon icon = ((global::System.Drawing.Icon)(obj));
                return icon;
            }
        }

        public static global::System.Drawing.Icon element_by_line_draw
        {
            get
            {
                object obj = ResourceManager.GetObject(StringTable.bff(-1649603865), resourceCulture);
                global::System.Drawing.Icon icon = ((global::System.Drawing.Icon)(obj));
                return icon;
            }
        }

        public static global::System.Drawing.Icon environment
        {
            get
            {
                object obj = ResourceManager.GetObject(StringTable.bff(-1649603878), resourceCulture);
                global::System.Drawing.Icon icon = ((global::System.Drawing.Icon)(obj));
                return icon;
            }
        }
    }
}
