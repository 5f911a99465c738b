using System;

namespace Selsarix
{
    internal class Liability : ItemBase
    {
    }
}
