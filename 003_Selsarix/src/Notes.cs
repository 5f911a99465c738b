using System;

namespace Selsarix
{
    public class Notes
    {
    }
}
