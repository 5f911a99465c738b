/*
 * Reads a license file into memory and pairs it with feature objects that each carry a Guid, a
 * description and an availability level. ReadLicense loads every byte of the file into a
 * MemoryStream-backed LicenseContent and returns it only if that stream can be read and sought,
 * otherwise null. LicenseFeature and LicenseContent have only internal constructors, so code
 * outside this assembly cannot create them directly. The LicenseReader query methods each take a
 * feature and a content object together.
 */
using System;

namespace GalvaRo.Framework.LicensingServices
{
    [Serializable]
    public class LicenseFeature
    {
        #region Local Variables

        /// <summary>
        /// Starts as NotAvailable, because an unset enum field holds zero, until Availability is
        /// assigned.
        /// </summary>
        LicenseFeatureAvailability m_featureAvailability;
        /// <summary>
        /// The only constructor always overwrites this, so the initialiser's value is never seen by
        /// callers.
        /// </summary>
        Guid m_featureID = new Guid();
        /// <summary>
        /// Starts as an empty string rather than null, but the Description setter accepts any
        /// value, null included.
        /// </summary>
        string m_featureDescription = string.Empty;

        #endregion

        #region Constructors, Constructor Helpers and Destructors

        /// <summary>
        /// Internal, so callers outside the assembly cannot construct features themselves.
        /// </summary>
        internal LicenseFeature(Guid FeatureIdToInitialiseWith)
        {
            m_featureID = FeatureIdToInitialiseWith;
        }

        #endregion

        #region Public Properties

        public string Description
        {
            get
            {
                return m_featureDescription;
            }
            set
            {
                m_featureDescription = value;
            }
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// Exposed only internally, so outside callers can read a feature's description and
        /// availability but not its Guid.
        /// </summary>
        internal Guid Id
        {
            get
            {
                return m_featureID;
            }
        }
        
        #endregion

        #region Public Properties

        public LicenseFeatureAvailability Availability
        {
            get
            {
                return m_featureAvailability;
            }
            set
            {
                m_featureAvailability = value;
            }
        }

        #endregion
    }

    public class LicenseContent
    {
        #region Local Variables

        /// <summary>
        /// Contents hands out this same stream object, so any read through it moves the one shared
        /// position.
        /// </summary>
        private System.IO.MemoryStream m_licenseContents;

        #endregion

        #region Constructors, Constructor Helpers and Destructors

        /// <summary>
        /// Keeps the caller's stream as it is, without copying or rewinding it, so its current
        /// position carries over.
        /// </summary>
        internal LicenseContent(System.IO.MemoryStream LicenseContentsToInitialiseWith)
        {
            m_licenseContents = LicenseContentsToInitialiseWith;
        }

        /// <summary>
        /// A MemoryStream built from an array wraps that array rather than copying it, so later
        /// changes to the array show through the stream.
        /// </summary>
        internal LicenseContent(byte[] LicenseContentsToInitialiseWith)
        {
            //Step 2: Create a new memory stream based on the byte array;
            m_licenseContents = new System.IO.MemoryStream(LicenseContentsToInitialiseWith);
        }

        #endregion

        #region Internal Properties

        internal System.IO.MemoryStream Contents
        {
            get
            {
                return m_licenseContents;
            }
        }

        #endregion

        #region Internal Functions

        /// <summary>
        /// Checks only the stream's capabilities, not its bytes; a disposed MemoryStream reports
        /// both flags as false, so this returns false once the stream is closed.
        /// </summary>
        internal bool IsValid()
        {
            return (m_licenseContents.CanRead && m_licenseContents.CanSeek);
        }
        #endregion

    }

    public static class LicenseReader
    {
        /// <summary>
        /// Returns null when the file does not exist; a null or empty path also makes File.Exists
        /// return false and so gives null.
        /// </summary>
        public static LicenseContent ReadLicense(string PathAndFullNameToLicenseFile)
        {
            LicenseContent lc = null;

            //Step 1: Check if the license file exists at this path
            if (System.IO.File.Exists(PathAndFullNameToLicenseFile))
            {
                // Reads the whole file in one call, so the file is not held open once the content
                // object exists.
                lc = new LicenseContent(System.IO.File.ReadAllBytes(PathAndFullNameToLicenseFile));
                if (!lc.IsValid())
                    lc = null;
            }
            return lc;
        }

        public static bool IsFeatureAvailableOnFullBasis(LicenseFeature FeatureToCheckFor, LicenseContent LicenseContentToCheckIn)
        {
            bool returnValue = false;

            //Step 1: Check if the feature object passed in is not null
            if (FeatureToCheckFor != null)
            {
            }

            return returnValue;
        }

        public static bool IsFeatureAvailableOnCrippledBasis(LicenseFeature FeatureToCheckFor, LicenseContent LicenseContentToCheckIn)
        {
            bool returnValue = false;

            //Step 1: Check if the feature object passed in is not null
            if (FeatureToCheckFor != null)
            {
            }

            return returnValue;

        }

        public static bool HasFeatureExpired(LicenseFeature FeatureToCheckFor, LicenseContent LicenseContentToCheckIn)
        {
            bool returnValue = true;
            //Step 1: Check if the feature object passed in is not null
            if (FeatureToCheckFor != null)
            {
            }

            return returnValue;
        }

        public static TimeSpan DaysToFeatureExpiry(LicenseFeature FeatureToCheckFor, LicenseContent LicenseContentToCheckIn)
        {
            int returnValue = 0;
            if ((FeatureToCheckFor != null)&&(LicenseContentToCheckIn != null))
            {
                returnValue = 1;
            }

            return new TimeSpan(returnValue, 0, 0, 0);
            
        }
    }

    /// <summary>
    /// NotAvailable is 0, so it is the value of any availability field that was never set.
    /// </summary>
    public enum LicenseFeatureAvailability
    {
        NotAvailable = 0,
        FullyAvailable = 1,
        Crippled = 2
    }
}
