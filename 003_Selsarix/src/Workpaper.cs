/*
 * Declares an empty internal Workpaper class with only a parameterless constructor.
 */
using GalvaRo.Framework.Library;

namespace Selsarix
{
    internal class Workpaper
    {
        public Workpaper()
        {
        }
    }
 }
