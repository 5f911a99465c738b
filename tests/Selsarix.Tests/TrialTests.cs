using System;
using System.IO;
using Xunit;

namespace Selsarix.Tests
{
    /// <summary>
    /// The trial as the first start records it: the install's key in Mivarel.conf, then the trial
    /// licence saved with it as TaxstarMain.WriteLicense saves it. Mono keeps the licence in
    /// /usr/share (CommonApplicationData), outside the test's root, so a file found there is put
    /// back after each test and a folder the test made is removed.
    /// </summary>
    [Collection("DataFolder")]
    public class TrialTests : DataFolderTest
    {
        private static readonly string LicenceFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Taxstar", "Taxstar.lix");

        private static void AfterFirstStart(Action test)
        {
            string folder = Path.GetDirectoryName(LicenceFile);
            bool hadFolder = Directory.Exists(folder);
            byte[] kept = File.Exists(LicenceFile) ? File.ReadAllBytes(LicenceFile) : null;
            try
            {
                if (kept != null) File.Delete(LicenceFile);
                // The first start: the key, then WriteLicense's save of the fresh licence.
                new TaxstarConfig().WriteKey();
                TaxstarLicense trial = new TaxstarLicense();
                trial.LicenseFrom = DateTime.Today;
                trial.Save();
                test();
            }
            finally
            {
                if (kept != null) File.WriteAllBytes(LicenceFile, kept);
                else if (hadFolder) File.Delete(LicenceFile);
                else if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void FirstStart_WritesTheKey_AndTheTrialLicenceReadsBackWithItsDates()
        {
            AfterFirstStart(() =>
            {
                TaxstarConfig config = new TaxstarConfig();
                Assert.True(config.HasKey);
                Assert.NotEqual("", config.Validator);
                Assert.True(File.Exists(LicenceFile));

                TaxstarLicense lic = new TaxstarLicense();
                lic.ReadLicense();
                Assert.Equal("Trial", lic.PersonalLevel);
                Assert.Equal(DateTime.Today, lic.LicenseFrom);
                Assert.Equal(DateTime.Today.AddDays(60), lic.Expires);
                Assert.Equal(60, lic.DaysLeft);
            });
        }

        [Fact]
        public void LicenceWhoseExpiryHasPassed_IsReadBackAsExpired()
        {
            AfterFirstStart(() =>
            {
                TaxstarLicense lic = new TaxstarLicense();
                lic.ReadLicense();
                lic.Expires = DateTime.Today.AddDays(-1);
                lic.Save();

                TaxstarLicense expired = new TaxstarLicense();
                expired.ReadLicense();
                // TaxstarMain's expiry test.
                Assert.True(expired.Expires < DateTime.Today.Date);
                Assert.Equal(-1, expired.DaysLeft);
            });
        }
    }
}
