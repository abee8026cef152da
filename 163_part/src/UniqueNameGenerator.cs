/*
 * Returns the name unchanged when the set lacks it; otherwise returns the first "name (n)" not in
 * the set, with n counted up from a trailing number in the name, or returns null when none is
 * free.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class UniqueNameGenerator
{
    public string GenerateUniqueName( string name, HashSet<string> existingNames )
    {
        if ( !existingNames.Contains( name ) )
            return name;

        var offset = GetNameOffset( name );

        return Enumerable
            .Range( offset, int.MaxValue - Math.Max( offset, 1 ) + 1 )
            .Select(
                sub => $"{name} ({sub})" )
            .FirstOrDefault(
                sub => !existingNames.Contains( sub ) );
    }

    private int GetNameOffset( string name )
    {
        var array = name.Split( ' ' );

        if ( array.Length < 2 )
            return 0;

        if ( !int.TryParse( array[ array.Length - 1 ], NumberStyles.Any, CultureInfo.InvariantCulture,
                out var result ) )
            return 0;

        // For "Bed 2" the last space-separated token parses as 2, so candidates start at "Bed 2
        // (3)"; a name without one starts at "(0)".
        return result + 1;
    }
}
