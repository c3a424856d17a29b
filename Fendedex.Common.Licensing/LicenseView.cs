using System.Collections.Generic;
using Fendedex.Common.Licensing.Constraints;

namespace Fendedex.Common.Licensing
{
    /// <summary>
    /// Class for displaying license information to a user interface.
    /// Designed to return license information in a format that can easily
    /// be bound to a TreeView or ListView control.
    /// </summary>
    public class LicenseView
    {
        private FendedexLicense _licence;

        /// <summary>
        /// The license is held as given; it must stay undisposed while details are read.
        /// </summary>
        public LicenseView(FendedexLicense fendedexLicense)
        {
            this._licence = fendedexLicense;
        }

        /// <summary>
        /// Returns all information about the license and its constraints.
        /// </summary>
        public List<LicenseDetail> GetLicenseDetails()
        {
            List<LicenseDetail> ld = new List<LicenseDetail>();

            // The four fixed information rows always come first, in this order, before one row per
            // constraint.
            ld.Add(new LicenseDetail("Licensed To", _licence.LicensedTo, LicenseDetailType.Information));
            ld.Add(new LicenseDetail("Serial Number", _licence.SerialNumber, LicenseDetailType.Information));
            ld.Add(new LicenseDetail("Company Name", _licence.CompanyName, LicenseDetailType.Information));
            ld.Add(new LicenseDetail("Edition", _licence.IsTrial ? "Trial Edition" : "Standard Edition", LicenseDetailType.Information));
            
            // Constraint rows follow the order of the license's constraints and show each one's
            // Name and Details.
            foreach (LicenseConstraint lc in this._licence.Constraints)
            {
                ld.Add(new LicenseDetail(lc.Name, lc.Details, LicenseDetailType.Constraint));
            }

                return ld;
        }
        
    } // class
}
