/*
 * Channel modes the converter reports, DependOnTheInputFile before any conversion.
 */
namespace PeltaRel
{
    public enum AudioMode
    {
        DependOnTheInputFile,
        Mono,
        Stereo
    }
}
