/*
 * Declares an empty public class with no fields, properties or methods.
 */
using System.Web;

namespace MelroNia
{
    public class EstructuraRedGrid
    {
    }
}
