using System;

namespace Selsarix
{
    public class ProfileDataItemListHelper
    {
    }
}
