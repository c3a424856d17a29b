using System;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Xml.Serialization;

namespace Fendedex.Common.Licensing.Constraints
{
    /// <summary>
    /// Constraint that verifies the IP address to the address being stored at the time
    /// the license is checked
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = "http://schemas.fendedex.com/Common/Licensing/2006/07", 
        ElementName = "Constraint")]
    public sealed class IPAddressConstraint : LicenseConstraint
    {
        /// <summary>
        /// Compared as text with the output of IPAddress.ToString, so an IPv6 address must be
        /// stored in that same canonical form.
        /// </summary>
        private string _storedIPAddress;


        /// <summary>
        /// Gets the name of this constraint.
        /// </summary>
        /// <value>The text IP Address Constraint</value>
        public override string Name
        {
            get { return "IP Address Constraint"; }
        }

        /// <summary>
        /// Gets the description of this constraint.
        /// </summary>
        /// <value>Description of this constraint</value>
        public override string Description
        {
            get { return "Constrains the license to a specific IP address"; }
        }

        /// <summary>
        /// Gets the details about this constraint.
        /// </summary>
        /// <value>Details about this constraint</value>
        public override string Details
        {
            get
            {
                return string.Format("Restricted for use with IP address {0}", 
                    this._storedIPAddress);
            }
        }

        /// <summary>
        /// Gets the description given when this license fails.
        /// </summary>
        /// <value>The text Your license is not valid for this IP address</value>
        public override string ErrorDescription
        {
            get { return "Your license is not valid for this IP address"; }
        }


        /// <summary>
        /// Gets and sets the IP Address
        /// </summary>
        [XmlElement ("IPAddress")]
        public string IPAddress
        {
            get { return this._storedIPAddress; }
            set { this._storedIPAddress = value; }
        }


        /// <summary>
        /// Gets the exception that should be thrown because this license has failed a constraint test;
        /// in this case the machines local IP address is not the same as the address that we have stored
        /// in this constraint.
        /// </summary>
        /// <param name="licensedType">The type of the component that we're licensing</param>
        /// <returns>Returns an InvalidIPAddressException</returns>
        public override LicenseException Exception(Type licensedType)
        {
            InvalidIPAddressException e = new InvalidIPAddressException(licensedType,
                null, this.ErrorDescription);
            return e;
        }


        /// <summary>
        /// Validates this license constraint. This license constraint is valid if one of the IP addresses
        /// in our NetworkInterface.GetAllNetworkInterfaces() collection is the identical IP address to the one that
        /// we are storing in this constraint.
        /// </summary>
        /// <param name="licensedType">The licensed type</param>
        public override bool IsValid(Type licensedType)
        {
            // The address counts if any interface has it, whether the interface is up or down.
            return HasIPAddress(this._storedIPAddress);
        }


        /// <summary>
        /// Returns true if an IP address can be found in this machine's network interfaces.
        /// </summary>
        private bool HasIPAddress(string ipAddressToFind)
        {
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            
            UnicastIPAddressInformationCollection ipAddressList;
            string ipAddressAsString;

            foreach( NetworkInterface nic in nics )
            {
                // Only unicast addresses are checked; multicast and anycast addresses on the
                // interface are ignored.
                ipAddressList = nic.GetIPProperties().UnicastAddresses;
                
                foreach( UnicastIPAddressInformation ip in ipAddressList )
                {
                    ipAddressAsString = ip.Address.ToString();
                    // Case is ignored so that IPv6 hex digits match whatever case was stored.
                    if( ipAddressAsString.Equals(ipAddressToFind,
                        StringComparison.InvariantCultureIgnoreCase ))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Exception thrown when a license is invalid for this IP address
    /// </summary>
    [Serializable]
    public sealed class InvalidIPAddressException : LicenseException
    {
        public InvalidIPAddressException ( Type type, object instance, string message ) : 
            base ( type, instance, message )
        {

        }
        
        private InvalidIPAddressException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) :
            base(info, context)
        {

        }
    }


    
}
