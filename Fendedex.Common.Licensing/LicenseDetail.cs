using Fendedex.Common.Licensing.Constraints;

namespace Fendedex.Common.Licensing
{
    /// <summary>
    /// Used for placing information in UI elements like ListView, TreeView, tool tips, or graphs.
    /// </summary>
    public class LicenseDetail
    {
        private string _name;
        private string _details;
        private LicenseDetailType _detailType;

        /// <summary>
        /// Only this assembly can create details; callers can change them afterwards through the
        /// setters.
        /// </summary>
        internal LicenseDetail(string name, string details, LicenseDetailType detailType)
        {
            _name = name;
            _details = details;
            _detailType = detailType;
        }

        /// <summary>
        /// Gets and sets the name of this detail
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Gets and sets the details about this license.
        /// </summary>
        public string Details
        {
            get { return _details; }
            set { _details = value; }
        }

        /// <summary>
        /// Gets and sets the type of this piece of license information.
        /// </summary>
        public LicenseDetailType DetailType
        {
            get { return _detailType; }
            set { _detailType = value; }
        }
    }
}
