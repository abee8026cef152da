// Stand-in for CGALDotNet (not served by NuGet): the exact-predicates, exact-constructions kernel as a type marker.
namespace CGALDotNet
{
    public class EEK
    {
    }
}
