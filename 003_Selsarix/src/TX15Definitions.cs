/*
 * Declares an empty class whose parameterless constructor does nothing.
 */
namespace Selsarix
{
    class TX15Definitions
    {
        public TX15Definitions()
        {
        }
    }
}
