/*
 * Declares an internal class with no members, holding no state or behavior.
 */
namespace QuariDor.Services
{
    internal class ExcelAppContext
    {
    }
}
