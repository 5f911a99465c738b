using System;

namespace Selsarix
{
    public class FilesList
    {
    }
}
