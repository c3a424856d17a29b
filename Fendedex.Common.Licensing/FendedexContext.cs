/*
 * Carries an explicit license file path that FendedexProvider.GetLicense reads instead of
 * searching for a .lic file next to the assembly.
 */
using System.ComponentModel;

namespace Fendedex.Common.Licensing
{
    /// <summary>
    /// Standard licence context object
    /// </summary>
    public sealed class FendedexContext : LicenseContext
    {
        /// <summary>
        /// Set only by the constructor; a null or nonexistent path makes GetLicense throw
        /// InvalidLicenseException.
        /// </summary>
        private string _licensePath;
        
        public FendedexContext(string licensePath)
        {
            this._licensePath = licensePath;
        }
        public string LicensePath
        {
            get { return this._licensePath; }
        } // prop LicensePath
    } // class
}
