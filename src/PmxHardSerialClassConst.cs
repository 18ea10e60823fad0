/*
 * Declares an empty class in this library's namespace, with no members.
 */
namespace PmxSerialLibrary
{
    public class PmxHardSerialClassConst
    {
    }
}
