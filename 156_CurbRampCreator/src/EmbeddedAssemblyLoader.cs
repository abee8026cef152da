/*
 * Maps requested assembly names to entries in a fixed table and answers resolve requests raised on
 * the current AppDomain, but only when the requesting assembly is this one.
 * RegisterResourceResolver attaches ResolveAssembly to AppDomain.ResourceResolve. Each request
 * then passes a requester check and a per-thread reentrancy guard. The shared table is built once
 * under a lock, and the request returns whatever the matching AssemblyEntry produces, or null when
 * nothing matches.
 */
using System;

internal static partial class EmbeddedAssemblyLoader
{
    #region Assembly resolver

    internal static void RegisterResourceResolver()
    {
        AppDomain.CurrentDomain.ResourceResolve += ResolveAssembly;
    }

    private static readonly System.Reflection.Assembly MyAssembly = typeof( EmbeddedAssemblyLoader ).Assembly;

    /// <summary>
    /// Volatile, so a thread that sees this as non-null outside the lock also sees the fully built
    /// dictionary; it is assigned only after being filled.
    /// </summary>
    private static volatile System.Collections.Generic.Dictionary<String, AssemblyEntry> AssembliesDictionary;

    [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
    private static System.Reflection.Assembly ResolveAssembly( object sender, ResolveEventArgs args )
    {
        if( args.RequestingAssembly != MyAssembly )
            return null;

        if( AllreadyResolved )
            return null;

        return ResolveAssembly( args.Name );
    }

    /// <summary>
    /// Per-thread guard: while a lookup runs on a thread, any nested request on that same thread
    /// gets null instead of re-entering the table. Other threads are unaffected.
    /// </summary>
    [ThreadStatic]
    private static Boolean AllreadyResolved;

    [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
    private static System.Reflection.Assembly ResolveAssembly( String assemblyName )
    {
        AllreadyResolved = true;
        try
        {
            EnsureAssemblyDictionaryIsInitialized();
            if( !AssembliesDictionary.TryGetValue( assemblyName, out var assemblyEntry ) )
                return null;
            return assemblyEntry.GetAssembly();
        }
        finally
        {
            // Cleared in finally, so a lookup that throws does not leave this thread refusing
            // every later request.
            AllreadyResolved = false;
        }
    }

    private static void EnsureAssemblyDictionaryIsInitialized()
    {
        if( AssembliesDictionary != null )
            return;
        // Double-checked: the second test inside the lock stops a thread that waited here from
        // building the table again.
        lock( MyAssembly )
        {
            if( AssembliesDictionary != null )
                return;
            var assemblies = "Microsoft.Practices.ServiceLocation|0E6291BF428501EDC97B2699948B98B4B6240F00E8F6D041F6FACD77436D9A6F"
                             + ":" + "Microsoft.Practices.Unity|e469c871cc6318f326f30257e893b87d1b9aa584960b8938f8c457a99185a1d6"
                             + ":" + "Microsoft.Practices.Unity.Configuration|6fa55dbf673eb290b377a5a0f2ac8db5e414d6de4b75d6f27ede19ebe9237076"
                             + ":" + "Microsoft.Practices.Unity.RegistrationByConvention|cfd31cdaa9ad7e1b1738f8cb3d39c97b73844d2c434dc89d6aed05f6fb513a9d"
                             + ":" + "Microsoft.Practices.Unity.StaticFactory|b56a6fc9e284d116cd27ad4496de90b25daaf71c16b69b0ba6b094814a1c5554";
            var assembliesSplitted = assemblies.Split( ':' );

            var count = assembliesSplitted.Length;
            var resultDictionary = new System.Collections.Generic.Dictionary<String, AssemblyEntry>( capacity: 3, comparer: StringComparer.Ordinal );
            for( var i = 0; i != count; ++i )
            {
                // Each record splits on '|'. The first field becomes the entry's name, and every
                // later field is a dictionary key pointing at that same entry, so lookups compare
                // the requested name ordinally against those later fields. A duplicate key would
                // make Add throw.
                var assemblyNameChecksum = assembliesSplitted[i].Split( '|' );
                var assemblyEntry = new AssemblyEntry( assemblyNameChecksum[0] );
                for( Int32 namesIndex = 1, nameCount = assemblyNameChecksum.Length; namesIndex != nameCount; ++namesIndex )
                {
                    var assemblyName = assemblyNameChecksum[namesIndex];
                    resultDictionary.Add( assemblyName, assemblyEntry );
                }
            }

            AssembliesDictionary = resultDictionary;
        }
    }

    private sealed partial class AssemblyEntry
    {
        private readonly String _name;
        private volatile System.Reflection.Assembly _assembly;

        internal AssemblyEntry( String name )
        {
            _name = name;
        }
    }

    #endregion
}
