/*
 * Builds a license object from an XML key string. The constructor stores the key, and
 * ParseKeyString reads LicensedTo, SerialNumber, CompanyName and Trial from anywhere in the
 * document. It then turns each Constraint element into an instance of the type named by that
 * element's name and src attributes. Elements are matched with local-name(), so any namespace or
 * prefix is accepted. All parsing happens once, inside the constructor, so a malformed key makes
 * construction throw. The constraints are added in document order into one live collection that
 * callers read through Constraints.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;
using System.IO;
using System.Globalization;
using System.Xml.Serialization;

namespace Fendedex.Common.Licensing
{
    /// <summary>
    /// Implementation of the inherited License class. This is returned when the user
    /// calls LicenseManager.Validate() and the key has beeen validated
    /// </summary>
    public sealed class FendedexLicense : License
    {
        string _licensedTo;
        string _companyName;
        string _serialNumber;
        bool _trialLicense;
        string _key;
        /// <summary>
        /// Created at declaration, so Constraints is never null, even for a key with no Constraint
        /// elements.
        /// </summary>
        Collection<LicenseConstraint> _constraints = new Collection<LicenseConstraint>();
       

        /// <summary>
        /// The owner argument is neither stored nor used here.
        /// </summary>
        public FendedexLicense(FendedexProvider owner, string key)          
        {
            _key = key;                  
            // These defaults are set before ParseKeyString runs, so optional elements that are
            // absent leave empty strings rather than null.
            _serialNumber = string.Empty;
            _licensedTo = string.Empty;
            _companyName = string.Empty;
            // read the raw license and constraint information
            ParseKeyString(_key);          
        }

        #region License overrides

        /// <summary>
        /// Suppresses finalization of this license
        /// </summary>
        public sealed override void Dispose()
        {
            GC.SuppressFinalize(this);           
        }

        #endregion

        #region Private Methods

        // take the xml license string, strip out the top level elements into the initial constraints, then parse
        // the details of each constraint
        private void ParseKeyString(string key)
        {
            XmlDocument doc = new XmlDocument();
            // A null resolver keeps LoadXml from fetching external DTDs or entities referenced by
            // the key.
            doc.XmlResolver = null;
            doc.LoadXml(key);

            // first the licensed to
            XmlNode nodeLicensedTo = doc.SelectSingleNode("//*[local-name()='LicensedTo']");
            _licensedTo = nodeLicensedTo.InnerText;

            // now the serial number
            XmlNode node = doc.SelectSingleNode("//*[local-name()='SerialNumber']");
            // A missing SerialNumber rejects the key with InvalidLicenseException. CompanyName and
            // Trial are optional and keep their defaults when they are absent.
            if (null ==node)
            {
                throw new InvalidLicenseException(LicenseHelper.GetResourceString("IDS_1"));
            }
            _serialNumber = node.InnerText;

            // now the company name
            node = doc.SelectSingleNode("//*[local-name()='CompanyName']");
            if (!(null == node))
                _companyName = node.InnerText;

            // if its a trial license
            node = doc.SelectSingleNode("//*[local-name()='Trial']");
            // Convert.ToBoolean accepts "true" or "false" in any letter case and throws
            // FormatException for other text, such as "1".
            if(!(null == node))
                _trialLicense = Convert.ToBoolean(node.InnerText, CultureInfo.InvariantCulture);
            // now build an array of the license constraints
            XmlNodeList constraintList = doc.SelectNodes("//*[local-name()='Constraint']");

            // For example, name="Fendedex.Common.Licensing.Constraints.MachineNameConstraint" with
            // src="SomeAssembly" resolves
            // "Fendedex.Common.Licensing.Constraints.MachineNameConstraint, SomeAssembly". Without
            // src, Type.GetType looks only in the calling assembly and mscorlib.
            foreach (XmlNode nodeConstraint in constraintList)
            { 
                string assemblyName = string.Empty;
                string typeName = string.Empty;
                // find the name of the constraint type
                XmlNode attr = nodeConstraint.Attributes.GetNamedItem("name");
                if (null == attr)
                {
                    throw new InvalidLicenseException("The license file contains invalid constraint definitions.");
                }
                typeName = attr.InnerText;
                // now the assembly
                attr = nodeConstraint.Attributes.GetNamedItem("src");
                if (!(null == attr)) assemblyName = attr.InnerText;
                
                string qualifiedAssemblyName = typeName;              
                if (assemblyName.Length>0)
                {
                    qualifiedAssemblyName += ", " + assemblyName;
                }
                // now get the actual type from the name and serialise the object
                Type constraintType = Type.GetType(qualifiedAssemblyName);
                // This rejects names that do not resolve, abstract types and types not derived
                // from LicenseConstraint, so the cast after Deserialize cannot fail on the type.
                if (null == constraintType || constraintType.IsAbstract || !typeof(LicenseConstraint).IsAssignableFrom(constraintType))
                {
                    throw new InvalidLicenseException("The license file contains invalid constraint definitions.");
                }
                // Each constraint is deserialised from its own outer XML. The element must
                // therefore match the root that the target type declares; MachineNameConstraint,
                // for example, expects a Constraint element in its schema namespace. Otherwise
                // Deserialize throws InvalidOperationException.
                StringReader sr = new StringReader(nodeConstraint.OuterXml);
                XmlTextReader reader = new XmlTextReader(sr);
                reader.XmlResolver = null;
                XmlSerializer xs = new XmlSerializer(constraintType);
                LicenseConstraint constraint = (LicenseConstraint)xs.Deserialize(reader);               
                _constraints.Add(constraint);
            }           
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Who the license was assigned to
        /// </summary>
        public string LicensedTo
        {
            get { return _licensedTo;}
        }

        /// <summary>
        /// The company name
        /// </summary>
        public string CompanyName
        {
            get { return _companyName;}
        }


        /// <summary>
        /// The serial number of the license
        /// </summary>
        public string SerialNumber
        {
            get { return _serialNumber;}
        }

        /// <summary>
        /// Trial license?
        /// </summary>
        public bool IsTrial
        {
            get { return _trialLicense;}
        }

        /// <summary>
        /// The xml string containing the license information
        /// </summary>
        public override string LicenseKey
        {
            get { return _key;}
        }

        /// <summary>
        /// Each constraint is a separate class inherited from
        /// an abstract LicenseConstraint implementation
        /// </summary>
        public Collection<LicenseConstraint> Constraints
        {
            // Returns the internal collection itself, so changes made by a caller are seen by
            // every later reader of this license.
            get { return _constraints;}
        }
        #endregion
    }


}
