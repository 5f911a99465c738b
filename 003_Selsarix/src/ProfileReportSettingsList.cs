using System;

namespace Selsarix
{
    internal class ProfileReportSettingsList
    {
    }
}
