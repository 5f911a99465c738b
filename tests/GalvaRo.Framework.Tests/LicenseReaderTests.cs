/*
 * ReadLicense gives null for a missing path and otherwise a LicenseContent holding the file's
 * bytes, which are read back here through the non-public Contents property. Given a null feature,
 * the feature checks still report not available and expired.
 */
using System.IO;
using System.Reflection;
using GalvaRo.Framework.LicensingServices;
using Xunit;

namespace GalvaRo.Framework.Tests
{
    public class LicenseReaderTests
    {
        [Fact]
        public void MissingFileGivesNull()
        {
            // A random file name in the temporary folder, so the path names no existing file.
            Assert.Null( LicenseReader.ReadLicense( Path.Combine( Path.GetTempPath(), Path.GetRandomFileName() ) ) );
        }

        [Fact]
        public void ExistingFileGivesItsContentAndChecksStillRefuse()
        {
            // GetTempFileName creates the file; finally deletes it even when an assert fails.
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes( path, new byte[] { 1, 2, 3 } );
                LicenseContent content = LicenseReader.ReadLicense( path );

                // LicenseContent shows its bytes to no public caller.
                MemoryStream bytes = (MemoryStream)typeof( LicenseContent )
                    .GetProperty( "Contents", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( content );
                Assert.Equal( new byte[] { 1, 2, 3 }, bytes.ToArray() );

                Assert.False( LicenseReader.IsFeatureAvailableOnFullBasis( null, content ) );
                Assert.False( LicenseReader.IsFeatureAvailableOnCrippledBasis( null, content ) );
                Assert.True( LicenseReader.HasFeatureExpired( null, content ) );
            }
            finally
            {
                File.Delete( path );
            }
        }
    }
}
