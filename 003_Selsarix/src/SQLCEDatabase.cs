using System;

namespace Selsarix
{
    public class SQLCEDatabase
    {
    }
}
