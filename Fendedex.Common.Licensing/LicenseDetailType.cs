/*
 * Two categories, Information and Constraint, that separate general license details from
 * constraint entries.
 */
namespace Fendedex.Common.Licensing
{
    /// <summary>
    /// Used in a common current status/help dialog to show the information
    /// included in the current license, used to display some succinct error details where
    /// a license has been validated unsuccessfully.
    /// </summary>
    public enum LicenseDetailType
    {
        Information,
        Constraint
    }
}
