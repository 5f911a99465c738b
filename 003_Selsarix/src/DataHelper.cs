using System;

namespace Selsarix
{
    public static class DataHelper
    {
    }
}
