/// <summary>
/// A mutable settings object for library choices. It has a details flag and, for both 3D and 2D, an
/// active library name plus a library string and a geometry string for each of three levels:
/// Coarse, Medium and Fine. Every property reads and writes its backing field directly, with no
/// checks, so values may be null or empty and nothing is notified on change. A new instance has
/// NeedDetails false and all strings null.
/// </summary>
internal sealed class LibraryConfig {
    
    /// <summary>
    /// Backing field for NeedDetails; it is false until set.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool needDetails;
    
    /// <summary>
    /// Active 3D library name. The six fields after it pair a library string and a geometry string
    /// for each 3D level.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private string activeLibrary3D;
    
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private string library3DCoarse;
    
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private string geometry3DCoarse;
    
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private string library3DMedium;
    
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private string geometry3DMedium;
    
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private string library3DFine;
    
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private string geometry3DFine;
    
    /// <summary>
    /// Active 2D library name, followed by the same library and geometry pairs for the 2D levels.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private string activeLibrary2D;
    
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private string library2DCoarse;
    
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private string geometry2DCoarse;
    
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private string library2DMedium;
    
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private string geometry2DMedium;
    
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private string library2DFine;
    
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private string geometry2DFine;
    
    /// <summary>
    /// Leaves every field at its default, so callers must set the properties after construction.
    /// </summary>
    public LibraryConfig() {
    }
    
    /// <summary>
    /// The flag is stored and returned as given; nothing in this class reads it.
    /// </summary>
    public bool NeedDetails {
        get {
            return this.needDetails;
        }
        set {
            this.needDetails = value;
        }
    }
    
    /// <summary>
    /// Name of the 3D library in use. It is not checked against the per-level strings.
    /// </summary>
    public string ActiveLibrary3D {
        get {
            return this.activeLibrary3D;
        }
        set {
            this.activeLibrary3D = value;
        }
    }
    
    /// <summary>
    /// Library and geometry strings for the 3D Coarse level. Medium and Fine follow the same
    /// pattern.
    /// </summary>
    public string Library3DCoarse {
        get {
            return this.library3DCoarse;
        }
        set {
            this.library3DCoarse = value;
        }
    }
    
    public string Geometry3DCoarse {
        get {
            return this.geometry3DCoarse;
        }
        set {
            this.geometry3DCoarse = value;
        }
    }
    
    public string Library3DMedium {
        get {
            return this.library3DMedium;
        }
        set {
            this.library3DMedium = value;
        }
    }
    
    public string Geometry3DMedium {
        get {
            return this.geometry3DMedium;
        }
        set {
            this.geometry3DMedium = value;
        }
    }
    
    /// <summary>
    /// Fine-level 3D library string, read back as stored with no fallback to Medium or Coarse.
    /// </summary>
    public string Library3DFine {
        get {
            return this.library3DFine;
        }
        set {
            this.library3DFine = value;
        }
    }
    
    public string Geometry3DFine {
        get {
            return this.geometry3DFine;
        }
        set {
            this.geometry3DFine = value;
        }
    }
    
    /// <summary>
    /// 2D counterpart of ActiveLibrary3D, independent of all 3D settings.
    /// </summary>
    public string ActiveLibrary2D {
        get {
            return this.activeLibrary2D;
        }
        set {
            this.activeLibrary2D = value;
        }
    }
    
    /// <summary>
    /// 2D Coarse library string; together with Geometry2DCoarse it mirrors the 3D Coarse pair.
    /// </summary>
    public string Library2DCoarse {
        get {
            return this.library2DCoarse;
        }
        set {
            this.library2DCoarse = value;
        }
    }
    
    public string Geometry2DCoarse {
        get {
            return this.geometry2DCoarse;
        }
        set {
            this.geometry2DCoarse = value;
        }
    }
    
    public string Library2DMedium {
        get {
            return this.library2DMedium;
        }
        set {
            this.library2DMedium = value;
        }
    }
    
    public string Geometry2DMedium {
        get {
            return this.geometry2DMedium;
        }
        set {
            this.geometry2DMedium = value;
        }
    }
    
    public string Library2DFine {
        get {
            return this.library2DFine;
        }
        set {
            this.library2DFine = value;
        }
    }
    
    public string Geometry2DFine {
        get {
            return this.geometry2DFine;
        }
        set {
            this.geometry2DFine = value;
        }
    }
}
