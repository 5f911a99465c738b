using System;

namespace Selsarix
{
    public class ProfileList
    {
    }
}
