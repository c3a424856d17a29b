using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Management;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace Fendedex.Common.Licensing.Constraints
{

    /// <summary>
    /// Constraint that limits a license to a particular computer, based on the 
    /// unique hardware identifier computed from its MAC address for the network adapter,
    /// media information for hard disks, total memory in the system, and processor type.
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = "http://schemas.fendedex.com/Common/Licensing/2006/07",
        ElementName = "Constraint")]
    public sealed class HardwareConstraint : LicenseConstraint
    {
        /// <summary>
        /// The hardware identifier passes if at most 3 of its parts differ from this machine,
        /// allowing some hardware to change without breaking the license.
        /// </summary>
        private const int MAX_DIFFERENCES = 3;

        private string _hardwareId;

        /// <summary>
        /// Sets the hardware Id property that this license will be valid for.
        /// </summary>
        [XmlElement("HardwareId")]
        public string HardwareId
        {
            get { return this._hardwareId; }
            set { this._hardwareId = value; }
        }

        /// <summary>
        /// Determines whether or not this constraint is valid
        /// </summary>
        /// <param name="licensedType">The type of the component being licensed</param>
        /// <returns>Returns true if the constraint has been met, false if this constraint is no longer valid</returns>
        public override bool IsValid(Type licensedType)
        {
            // Keeps only the last exception so that a failure in both checks can still be reported
            // after the fallback has run.
            Exception savedException = null;
            bool valid = false;

            try
            {
                // The identifier is tried first as an encrypted hardware platform record; if that
                // fails or does not match, it is tried as a hashed MAC address.
                valid = this.ValidateHardwarePlatform(licensedType);

                if (valid)
                    return true;
            }
            catch (Exception e)
            {
                savedException = e;
            }


            if (!valid)
            {
                try
                {
                    valid = this.ValidateMacAddress(licensedType);

                    if (valid)
                        return true;
                }
                catch (Exception e)
                {
                    savedException = e;
                }
            }

            // A plain mismatch returns false, but an error in the last check that ran is rethrown,
            // which replaces its original stack trace.
            if (!valid && (savedException != null))
                throw savedException;

            return valid;
        }

        /// <summary>
        /// Gets the description of this constraint.
        /// </summary>
        /// <value>Returns "Constrains the license to a particular machine".</value>
        public override string Description
        {
            get { return "Constrains the license to a particular machine"; }
        }


        /// <summary>
        /// Gets the name of this constraint.
        /// </summary>
        /// <value>Returns "Hardware Constraint".</value>
        public override string Name
        {
            get { return "Hardware Constraint"; }
        }


        /// <summary>
        /// Gets the description given when this constraint fails.
        /// </summary>
        /// <value>Returns "The license is not valid for use on this machine"</value>
        public override string ErrorDescription
        {
            get { return "The license is not valid for use on this machine"; }
        }


        /// <summary>
        /// Gets details about the constraint.
        /// </summary>
        /// <value>Returns details about the hardware ID that this license will run on.</value>
        public override string Details
        {
            get { return string.Format("Restricted to machine hardware identifier {0}", 
                this._hardwareId); }
        }


        /// <summary>
        /// Gets an exception to throw if the constraint is violated.
        /// </summary>
        /// <param name="licensedType">The type of the component being licensed.</param>
        /// <returns>A InvalidHardwareException</returns>
        public override LicenseException Exception(Type licensedType)
        {
            InvalidHardwareException e = new InvalidHardwareException(licensedType,
            null, this.ErrorDescription);
            return e;
        }


        /// <summary>
        /// Validates that this hardware constraint is restricted to a physical MAC address
        /// rather than to a hardware platform. Returns a valid constraint if the MAC address
        /// of any NIC card in this machine is the same as has been stored in this constraint.
        /// </summary>
        /// <param name="licensedType">The type that this license is intended to be used for</param>
        private bool ValidateMacAddress(Type licensedType)
        {
            // Only adapters with IP enabled are listed, so a machine with every adapter disabled
            // cannot match at all.
            List<string> macs = LicenseHelper.GetAllMACAddresses();

            if (macs.Count == 0)
                throw new InvalidHardwareException(licensedType, null, 
                    LicenseHelper.GetResourceString("IDS_6"));

            string hashMac;

            foreach (string mac in macs)
            {
                // Each MAC is hashed the same way as GetHardwareId, and any adapter matching the
                // stored hash validates the license.
                hashMac = LicenseHelper.HashString(mac);

                if (LicenseHelper.AreStringsEqual (hashMac, this._hardwareId))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Ensures that the hardware constraint is valid for the hardware identifier
        /// that this license is restricted to. Will match the number of differences between
        /// hardware platforms.
        /// </summary>
        private bool ValidateHardwarePlatform(Type licensedType)
        {
            HardwareIdentifier thisDevice;

            try
            {
                // Any decryption or parsing failure, such as an identifier that is really a MAC
                // hash, becomes an InvalidHardwareException, which sends IsValid on to the MAC
                // check.
                thisDevice = HardwareIdentifier.DecryptAndDeserialise(this._hardwareId);
            }
            catch
            {
                throw new InvalidHardwareException(licensedType, null, 
                    LicenseHelper.GetResourceString("IDS_5"));
            }

            HardwareIdentifier runtimeDevice = new HardwareIdentifier();

            // The runtime identifier is read from the current machine when it is constructed.
            return thisDevice.GetDifferenceCount(runtimeDevice) <= MAX_DIFFERENCES;
        }
    }

    /// <summary>
    /// Exception thrown when the license being used is restricted to another machine 
    /// hardware Id
    /// </summary>
    [Serializable]
    public sealed class InvalidHardwareException : LicenseException
    {
        private InvalidHardwareException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) :
            base(info, context)
        {
            
        }
        public InvalidHardwareException(Type type, object instance, string message)
            : base(type, instance, message)
        {

        }
    } // class
}
