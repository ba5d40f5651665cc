/*
 * Converter VBR methods; NONE is 0 here, while the DLL's VBRMETHOD uses -1.
 */
namespace PeltaRel
{
    public enum VBRMethod
    {
        NONE,
        DEFAULT,
        OLD,
        NEW,
        MTRH,
        ABR
    }
}
