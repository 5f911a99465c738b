using System;

namespace Selsarix
{
    public class Profile
    {
    }
}
