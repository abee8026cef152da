// The state flags of the maker's hidden-string table (global enum), which StringLookup sets as it loads.
[System.Flags]
internal enum StringFlags
{
    Loaded = 1
}
