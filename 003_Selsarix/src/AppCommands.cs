/*
 * Exposes ribbon commands declared as application resources through static properties, so code can
 * reach them by name without holding the resource dictionary. Each getter looks up its key in
 * Application.Current.Resources on every call and casts the result. It therefore needs a running
 * Application whose resources define that key: a missing key yields null, and an entry of another
 * type throws InvalidCastException.
 */
using System.Windows;
using Microsoft.Windows.Controls.Ribbon;

namespace Selsarix
{
    public static class AppCommands
    {
        #region Help Commands

        /// <summary>
        /// Each resource key is the property name with "Command" appended, so adding a command
        /// means adding both a matching resource entry and a property here.
        /// </summary>
        public static RibbonCommand Help
        { get { return (RibbonCommand)Application.Current.Resources["HelpCommand"]; } }        
        public static RibbonCommand HelpAbout
        { get { return (RibbonCommand)Application.Current.Resources["HelpAboutCommand"]; } }

        #endregion

        #region Commands

        /// <summary>
        /// Nothing is cached, so if the resource is replaced at run time, later reads return the
        /// new object.
        /// </summary>
        public static RibbonCommand Backup
        { get { return (RibbonCommand)Application.Current.Resources["BackupCommand"]; } }
        public static RibbonCommand Restore
        { get { return (RibbonCommand)Application.Current.Resources["RestoreCommand"]; } }
        public static RibbonCommand Calculator
        { get { return (RibbonCommand)Application.Current.Resources["CalculatorCommand"]; } }
        public static RibbonCommand Preferences
        { get { return (RibbonCommand)Application.Current.Resources["PreferencesCommand"]; } }
        public static RibbonCommand Export
        { get { return (RibbonCommand)Application.Current.Resources["ExportCommand"]; } }
        public static RibbonCommand Import
        { get { return (RibbonCommand)Application.Current.Resources["ImportCommand"]; } }
        public static RibbonCommand Clone
        { get { return (RibbonCommand)Application.Current.Resources["CloneCommand"]; } }
        public static RibbonCommand License
        { get { return (RibbonCommand)Application.Current.Resources["LicenseCommand"]; } }
        public static RibbonCommand RollFrom
        { get { return (RibbonCommand)Application.Current.Resources["RollFromCommand"]; } }
        public static RibbonCommand NewProfile
        { get { return (RibbonCommand)Application.Current.Resources["NewProfileCommand"]; } }
        public static RibbonCommand DeleteProfile
        { get { return (RibbonCommand)Application.Current.Resources["DeleteProfileCommand"]; } }
        public static RibbonCommand ShowCalculators
        { get { return (RibbonCommand)Application.Current.Resources["ShowCalculatorsCommand"]; } }
        public static RibbonCommand ShowConverters
        { get { return (RibbonCommand)Application.Current.Resources["ShowConvertersCommand"]; } }

        #endregion
    }
}
