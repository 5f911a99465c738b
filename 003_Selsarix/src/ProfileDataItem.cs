using System;

namespace Selsarix
{
    public class ProfileDataItem
    {
    }
}
