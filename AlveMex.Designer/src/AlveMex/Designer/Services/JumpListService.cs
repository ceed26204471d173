/*
 * Holds one internal static method that takes a file name and returns nothing.
 */
namespace AlveMex.Designer.Services;

internal class JumpListService
{
    internal static void AddFileToJumpList (string fileName)
    {
    }
}
