namespace Selsarix
{
    /// <summary>
    /// The transfer settings that the profile import checks when it ends. Taxstar keeps no such
    /// settings (it has no Options:Settings tab, and no preference or config entry for them):
    /// imported workpapers always go where they belong, so every transfer reads as on and there
    /// is nothing persisted to load.
    /// </summary>
    public class GlobalSettings
    {
        public const int CurrentSchemaVersion = 1;

        public static GlobalSettings Settings { get; } = new GlobalSettings();

        public bool TransferInsert { get; } = true;
        public bool TransferInsertPersonal { get; } = true;
        public bool TransferInsertRental { get; } = true;
        public bool TransferInsertSelfEmployment { get; } = true;
        public bool TransferInsertDividends { get; } = true;

        public void LoadPersisted(int schemaVersion)
        {
        }
    }
}
