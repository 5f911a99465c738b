using System;

namespace Selsarix
{
    internal class StudentLoan : ItemBase
    {
    }
}
