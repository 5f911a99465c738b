using System;

namespace Selsarix
{
    public class PersonalYears
    {
    }
}
