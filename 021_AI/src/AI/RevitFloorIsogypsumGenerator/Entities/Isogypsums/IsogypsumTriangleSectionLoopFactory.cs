namespace AI.RevitFloorIsogypsumGenerator.Entities.Isogypsums;


using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Represents IsogypsumTriangleSectionLoop collection factory implementation
/// </summary>
public class IsogypsumTriangleSectionLoopFactory : IIsogypsumTriangleSectionLoopFactory
{
    /// <inheritdoc />
    public IEnumerable<IsogypsumTriangleSectionLoop> Create(IEnumerable<IsogypsumTriangleSection> sections)
    {
        // The input is copied so that removing consumed sections never changes the caller's
        // sequence.
        List<IsogypsumTriangleSection> sectionsList = sections.ToList();

        List<IsogypsumTriangleSectionLoop> loops = new List<IsogypsumTriangleSectionLoop>();

        // Each pass seeds a new loop from the first unused section, so every section ends up in
        // exactly one loop.
        while (sectionsList.Any())
        {
            IsogypsumTriangleSectionLoop loop =
                new IsogypsumTriangleSectionLoop(sectionsList.First());
            sectionsList.RemoveAt(0);

            // Each successful call adds one section and removes it from the list; the loop ends
            // when no remaining section touches either open end.
            while (AssembleSectionLoop(loop, sectionsList))
            {
                
            }

            loops.Add(loop);
        }

        return loops;
    }

    /// <inheritdoc />
    public IEnumerable<IsogypsumTriangleSectionLoop> Create(IEnumerable<IsogypsumTriangleSectionLoop> loops,
        double tolerance)
    {
        List<IsogypsumTriangleSectionLoop> isogypsumLoops = loops.ToList();
        List<IsogypsumTriangleSectionLoop> assembledLoops = new List<IsogypsumTriangleSectionLoop>();

        while (isogypsumLoops.Any())
        {
            // The input loops themselves are grown in place; a loop absorbed into another is
            // removed from the list and not returned on its own.
            IsogypsumTriangleSectionLoop loop = isogypsumLoops.First();
            isogypsumLoops.RemoveAt(0);

            while (AssembleSectionLoop(loop, isogypsumLoops, tolerance))
            {
                
            }

            assembledLoops.Add(loop);
        }

        return assembledLoops;
    }

    /// <summary>
    /// Attempts to assemble an IsogypsumTriangleSectionLoop from a list of IsogypsumTriangleSection instances.
    /// </summary>
    /// <param name="loop">IsogypsumTriangleSectionLoop</param>
    /// <param name="isogypsumsSegments">Enumerable IsogypsumTriangleSections collection</param>
    /// <returns>True if IsogypsumTriangleSection added to the IsogypsumTriangleSectionLoop</returns>
    private static bool AssembleSectionLoop(IsogypsumTriangleSectionLoop loop, 
        ICollection<IsogypsumTriangleSection> isogypsumsSegments)
    {
        foreach (IsogypsumTriangleSection segment in isogypsumsSegments)
        {
            if (loop.TryAdd(segment))
            {
                // Removing from the collection during foreach is legal here only because the
                // method returns immediately afterwards, before the enumerator advances.
                isogypsumsSegments.Remove(segment);
                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Attempts to assemble an IsogypsumTriangleSectionLoop from a list of IsogypsumTriangleSectionLoop instances.
    /// </summary>
    /// <param name="loop">IsogypsumTriangleSectionLoop</param>
    /// <param name="isogypsumsSegmentsLoops">Enumerable IsogypsumTriangleSectionLoops collection</param>
    /// <param name="tolerance">Provides tolerance for calculation</param>
    /// <returns>True if IsogypsumTriangleSection added to the IsogypsumTriangleSectionLoop</returns>
    private static bool AssembleSectionLoop(IsogypsumTriangleSectionLoop loop, 
        ICollection<IsogypsumTriangleSectionLoop> isogypsumsSegmentsLoops, double tolerance)
    {
        foreach (IsogypsumTriangleSectionLoop segmentLoop in isogypsumsSegmentsLoops)
        {
            if (loop.TryAdd(segmentLoop, tolerance))
            {
                // Return right after Remove, for the same reason as in the section overload.
                isogypsumsSegmentsLoops.Remove(segmentLoop);
                return true;
            }
        }

        return false;
    }
}
