/*
 * Lets callers ask a text window for a sample string through GetSampleStr.
 */
namespace zenlezo
{
    public interface TextFormIf
    {
        string GetSampleStr();
    }
}
