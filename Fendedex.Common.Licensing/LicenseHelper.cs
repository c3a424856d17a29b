using System;
using System.Collections.Generic;
using System.Text;
using System.Management;
using System.Security.Cryptography;
using System.Reflection;
using System.Resources;

namespace Fendedex.Common.Licensing
{
    /// <summary>
    /// Utility method class such as computer name, operating system,
    /// processor etc.
    /// </summary>
    internal class LicenseHelper
	{
        private static ResourceManager _resourceManager =
            new ResourceManager("Fendedex.Common.Licensing.Properties.Resources",
            Assembly.GetExecutingAssembly());

        private LicenseHelper()
        {

        }


		/// <summary>
		/// Gets the domain name for a computer system.
		/// </summary>
		public static string GetDomainName()
		{
			// Returns an empty string if WMI reports no Win32_ComputerSystem instance.
			return GetWmiValue("Win32_ComputerSystem", "Domain");
        }

        /// <summary>
        /// Gets the language id for the Windows operating system.
        /// </summary>
        public static string GetOSLanguage()
        {
            return GetWmiValue("Win32_OperatingSystem", "OSLanguage");
        }
        
		/// <summary>
		/// Gets the value of a WMI property from a class, taking the first value.
		/// </summary>
		/// <param name="className">Class to examine</param>
		/// <param name="propertyName">Property name</param>
		public static string GetWmiValue(string className, string propertyName)
		{
            using (ManagementClass mc = new ManagementClass(className))
            {
                using (ManagementObjectCollection moc = mc.GetInstances())
                {
                    string result = string.Empty;

                    foreach (ManagementObject mo in moc)
                    {
                        // Throws if the property exists but its value is null; only the first
                        // instance is read, even if WMI returns several.
                        result = mo.Properties[propertyName].Value.ToString();
                        break; // Only first value
                    }

                    return result;
                }
            }
		}


        /// <summary>
        /// Gets all values for a particular property in a WMI class. Useful for getting
        /// collections of properties. For example, return a list of all network cards, or
        /// accept a restricting where condition for limiting to network cards with IP addresses
        /// enabled, etc
        /// </summary>
        /// <param name="className">The class to search in</param>
        /// <param name="propertyName">The property to return</param>
        /// <param name="condition">A condition restricting the objects we get property values from</param>
        private static List<string>  GetWmiValues(string className, string propertyName, string condition)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("SELECT ");
            sb.Append(propertyName);
            sb.Append(" FROM ");
            sb.Append(className);

            if (!string.IsNullOrEmpty(condition))
            {
                sb.Append(" WHERE ");
                sb.Append(condition);
            }

            SelectQuery q = new SelectQuery(sb.ToString());
            
            // The searcher is not disposed here and each returned object is read once.
            ManagementObjectSearcher query = new ManagementObjectSearcher(q);            

            string value = string.Empty;
            List <string> values = new List<string> ();

            foreach (ManagementObject mo in query.Get())
            {
                // Adapters with a null or empty property are skipped, so the list can be shorter
                // than the number of adapters.
                if (mo.Properties[propertyName].Value != null)
                {
                    value = mo.Properties[propertyName].Value.ToString();
                    if (!string.IsNullOrEmpty(value))
                        values.Add(value);
                }
                
            } // for each
            
            return values;
        } // func

		/// <summary>
		/// Performs an MD5 Hash encryption on data and converts to base64 encoding.
		/// </summary>
		public static string HashString(string data)
		{
			// ASCII encoding turns non-ASCII characters into '?', which does not matter for MAC
			// strings such as "00:1A:2B:3C:4D:5E".
			byte[] b = System.Text.Encoding.ASCII.GetBytes(data);

			HashAlgorithm alg = HashAlgorithm.Create("MD5");
			byte[] hash = alg.ComputeHash(b);
			
			// An MD5 hash is 16 bytes, which Base64 encodes as 24 characters ending in "==".
			return Convert.ToBase64String(hash);
		}

		/// <summary>
		/// Given a type, retrieve its assembly product name, if one exists.
		/// </summary>
		/// <returns>Returns the product name, or an empty string if no attribute has been specified.</returns>
		public static string GetProductName(Type type)
		{
			Assembly assembly = type.Assembly;

            object[] customAttributes = assembly.GetCustomAttributes(
                typeof(System.Reflection.AssemblyProductAttribute), false);
			
			// No attribute gives an empty string, which never equals a non-empty licensed product
			// name.
			if ((customAttributes == null) || (customAttributes.Length == 0))
			{
                return string.Empty;
			}
			AssemblyProductAttribute attribute = (AssemblyProductAttribute) customAttributes[0];

            return attribute.Product;
		}

		/// <summary>
		/// Given a type, retrieve it's product version, if one exists. Will be stored
		/// as Major.Minor.
		/// </summary>
		/// <returns>Returns a version number as a string, or an empty string if no attribute
        /// has been specified.</returns>
		public static string GetProductVersion(Type type)
		{
			Assembly assembly = type.Assembly;

            object[] customAttributes = assembly.GetCustomAttributes(
                typeof(ProductVersionAttribute), false);

            if ((customAttributes == null) || (customAttributes.Length == 0))
			{
                return string.Empty;
			}
            ProductVersionAttribute attribute = (ProductVersionAttribute)customAttributes[0];

            return attribute.ToString();
		}

		/// <summary>
		/// Gets the hashed MAC address for the current machine.
		/// </summary>
		public static string GetHardwareId()
		{
            List<string> macs = GetWmiValues("Win32_NetworkAdapterConfiguration", "MACAddress", "IPEnabled = true");

            if (macs.Count == 0)
                return string.Empty;

            // Only the first IP-enabled adapter is hashed; its order in WMI decides which MAC the
            // ID is made from.
            return HashString(macs[0]);
		}


        /// <summary>
        /// Retrives all MAC addresses for this computer system, for use when licensing
        /// against a single physical MAC rather than the entire hardware platform. Returns
        /// all network adapters with IP addressing enabled.
        /// </summary>
        public static List<string> GetAllMACAddresses()
        {
            return GetWmiValues("Win32_NetworkAdapterConfiguration", "MACAddress", "IPEnabled = true");
        }


        /// <summary>
        /// Returns null if the name is not in the resources for the current UI culture or its
        /// fallbacks.
        /// </summary>
        public static string GetResourceString(string name)
        {
            return LicenseHelper._resourceManager.GetString(name);
        }


        /// <summary>
        /// A globally accessible constant not dependent on the culture of the current thread.
        /// Compares two strings for equality, ignoring case equality and comparing under an
        /// invariant culture.
        /// </summary>
        public static bool AreStringsEqual(string string1, string string2)
        {
            // Throws NullReferenceException if string1 is null; a null string2 simply gives false.
            return string1.Equals(string2, StringComparison.InvariantCultureIgnoreCase);
        }
    } // class
} // namespace
