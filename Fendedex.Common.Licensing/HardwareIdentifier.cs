/*
 * Collects a machine fingerprint from the OS environment, WMI and the registry as soon as it is
 * constructed. Each value is exposed as a settable string so XmlSerializer can write and read it.
 * GetDifferenceCount compares two fingerprints field by field, which lets a caller allow for some
 * hardware change. Serialise writes the public properties as XML without a declaration, and
 * SerialiseAndEncrypt and DecryptAndDeserialise wrap that XML in Rijndael encryption and Base64
 * using the static KEY and IV. XmlSerializer calls the public constructor first, so deserialising
 * a stored fingerprint still queries the local machine before the stored values overwrite the
 * fields.
 */
using System;
using System.Text;
using System.Management;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;
using System.IO;


namespace Fendedex.Common.Licensing
{
    /// <summary> 
    /// Class to enumerate various hardware details about a computer.
    /// This information is used for the purposes of generating a HardwareId.
    /// </summary>
    public sealed class HardwareIdentifier
    {
        /// <summary>
        /// Initialise fills every field. Any field read through WMI can be null when the query
        /// returns no object or the property has no value.
        /// </summary>
        private string _platform;
        private string _osVersionNo;
        private string _systemDirectory;
        private string _windowsProductKey;
        private string _windowsInstallDate;
        private string _serialNumber;
        private string _systemDevice;
        private string _windowsDirectory;
        private string _computerManufacturer;
        private string _computerModel;
        private string _computerType;
        private string _hardDriveSerialNumber;
        private string _macAddress;

        public HardwareIdentifier()
        {
            Initialise();
        }
        #region Public properties

        public string Platform
        {
            get { return _platform; }
            set { _platform=value; }
        }

        public string OSVersionNo
        {
            get { return _osVersionNo; }
            set { _osVersionNo=value; }
        }

        public string SystemDirectory
        {
            get { return _systemDirectory; }
            set { _systemDirectory=value; }
        }

        public string WindowsProductKey
        {
            get { return _windowsProductKey; }
            set { _windowsProductKey=value; }
        }

        public string WindowsInstallDate
        {
            get { return _windowsInstallDate; }
            set { _windowsInstallDate=value; }
        }

        public string SerialNumber
        {
            get { return _serialNumber; }
            set { _serialNumber= value; }
        }

        public string SystemDevice
        {
            get { return _systemDevice; }
            set { _systemDevice=value;}
        }

        public string WindowsDirectory
        {
            get { return _windowsDirectory; }
            set {_windowsDirectory=value;}
        }

        public string ComputerManufacturer
        {
            get { return _computerManufacturer; }
            set { _computerManufacturer=value; }
        }

        public string ComputerModel
        {
            get { return _computerModel; }
            set { _computerModel= value; }
        }

        public string ComputerType
        {
            get { return _computerType; }
            set { _computerType=value; }
        }

        public string HardDriveSerialNo
        {
            get { return _hardDriveSerialNumber; }
            set { _hardDriveSerialNumber=value; }
        }

        public string MACAddress
        {
            get { return _macAddress;}
            set { _macAddress =value; }
        }
        #endregion

        #region Public Method

        /// <summary>
        /// Counts how many of the 13 properties differ, using exact ordinal comparison. Two nulls
        /// count as equal, but null against "" counts as a difference. Letter case matters, so
        /// "Dell" and "DELL" also differ. Two fingerprints that differ only in MACAddress return 1.
        /// </summary>
        public int GetDifferenceCount(HardwareIdentifier hardwareId)
        {
            int difference = 0;

            if (String.CompareOrdinal(this.ComputerManufacturer, hardwareId.ComputerManufacturer) != 0)
                difference++;
            
            if (String.CompareOrdinal(this.ComputerModel, hardwareId.ComputerModel) != 0)
                difference++;

            if (String.CompareOrdinal(this.ComputerType, hardwareId.ComputerType) != 0)
                difference++;
            
            if (String.CompareOrdinal(this.HardDriveSerialNo, hardwareId.HardDriveSerialNo) != 0)
                difference++;

            if (String.CompareOrdinal(this.OSVersionNo, hardwareId.OSVersionNo) != 0)
                difference++;
            
            if (String.CompareOrdinal(this.Platform, hardwareId.Platform) != 0)
                difference++;
            
            if (String.CompareOrdinal(this.SerialNumber, hardwareId.SerialNumber) != 0)
                difference++;

            if (String.CompareOrdinal(this.SystemDevice, hardwareId.SystemDevice) != 0)
                difference++;

            if (String.CompareOrdinal(this.SystemDirectory, hardwareId.SystemDirectory) != 0)
                difference++;
            
            if (String.CompareOrdinal(this.WindowsDirectory, hardwareId.WindowsDirectory) != 0)
                difference++;

            if (String.CompareOrdinal(this.WindowsInstallDate, hardwareId.WindowsInstallDate) != 0)
                difference++;

            if (String.CompareOrdinal(this.WindowsProductKey, hardwareId.WindowsProductKey) != 0)
                difference++;

            if (String.CompareOrdinal(this.MACAddress, hardwareId.MACAddress)!=0)
                difference++;

            return difference;
        }

        /// <summary>
        /// XmlSerializer writes only the public read/write properties, so each fingerprint field is
        /// written through its property. With the declaration omitted, the output starts directly
        /// with the HardwareIdentifier root element.
        /// </summary>
        public static string Serialise(HardwareIdentifier hardwareId)
        {
          XmlWriterSettings settings = new XmlWriterSettings();	
          settings.OmitXmlDeclaration=true;  
          MemoryStream ms = new MemoryStream();  
          XmlWriter writer = XmlWriter.Create(ms,settings);
          XmlSerializer xs = new XmlSerializer(typeof(HardwareIdentifier));
          xs.Serialize(writer,hardwareId);
          // MemoryStream.ToArray still returns the written bytes after Close, so closing the
          // stream first does not lose the output.
          ms.Close();         
          return System.Text.Encoding.UTF8.GetString(ms.ToArray());     			
        }

        public static string SerialiseAndEncrypt(HardwareIdentifier hardwareId)
        {
            return EncryptText(HardwareIdentifier.Serialise(hardwareId));
        }

        /// <summary>
        /// Returns the decrypted XML text without building an object from it.
        /// </summary>
        public static string Decrypt(string objectData)
        {
            return DecryptText(objectData);
        }
       

        /// <summary>
        /// Expects Base64 text produced by SerialiseAndEncrypt with the same KEY and IV. Invalid
        /// Base64 throws FormatException, and a mismatched key or damaged padding throws
        /// CryptographicException from DecryptText.
        /// </summary>
        public static HardwareIdentifier DecryptAndDeserialise(string objectData)
        {          
            //decypher the xml      
            string xmlHardwareInfo = DecryptText(objectData);             
            //now read it into our object
            MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xmlHardwareInfo));
            XmlSerializer xs = new XmlSerializer(typeof(HardwareIdentifier));           
            HardwareIdentifier hardwareId = (HardwareIdentifier)xs.Deserialize(ms);
            return hardwareId;
        }
       

        #endregion
        #region Private Methods

        /// <summary>
        /// The operating system version is formatted as major.minor.build, for example "6.1.7601".
        /// Only the value returned by LicenseHelper.HashString is kept for the product key, never
        /// the decoded key itself.
        /// </summary>
        private void Initialise()
        {
            _platform = System.Environment.OSVersion.Platform.ToString();
            _osVersionNo = string.Format(
                    "{0}.{1}.{2}",
                    System.Environment.OSVersion.Version.Major,
                    System.Environment.OSVersion.Version.Minor,
                    System.Environment.OSVersion.Version.Build);
            _systemDirectory = System.Environment.SystemDirectory;
            _windowsProductKey = LicenseHelper.HashString(this.GetWindowsProductKey());
            string tempWindowsInstallDate = this.GetOSInfoItem("InstallDate");
            // WMI returns InstallDate as a DMTF datetime string, which is converted to a local
            // DateTime and then formatted day first. In a custom format, '/' and ':' are replaced
            // by the current culture's separators, so the same install date can produce different
            // text under different cultures.
            _windowsInstallDate = (tempWindowsInstallDate == null) ? string.Empty : ManagementDateTimeConverter.ToDateTime(tempWindowsInstallDate).ToString("dd/MM/yyyy HH:mm:ss");
            _serialNumber = this.GetOSInfoItem("SerialNumber");
            _systemDevice = this.GetOSInfoItem("SystemDevice");
            _windowsDirectory = this.GetOSInfoItem("WindowsDirectory");
            _computerManufacturer = this.GetComputerInfoItem("Manufacturer");
            _computerModel = this.GetComputerInfoItem("Model");
            _computerType = this.GetComputerInfoItem("SystemType");
            _hardDriveSerialNumber = GetBootDriveSerialNumber();
            // Takes the MAC address of the first IP-enabled adapter that WMI enumerates, as chosen
            // by GetWMIItem.
            _macAddress = this.GetWMIItem("Win32_NetworkAdapterConfiguration", "MACAddress", "IPEnabled = true");
        }

        /// <summary>
        /// Reads the binary DigitalProductID value and decodes bytes 52 to 66 into a 25-character
        /// key in five dash-separated groups. Returns an empty string when the value is missing or
        /// is not a byte array.
        /// </summary>
        private string GetWindowsProductKey()
        {
            object digitalProductId = this.GetRegValue(
                 "Software\\Microsoft\\Windows NT\\CurrentVersion",
                 "DigitalProductID");
            byte[] digitalProductIdBytes = digitalProductId as byte[];
            if (digitalProductIdBytes == null)
                return string.Empty;
            // Decode the product key
            string key = "BCDFGHJKMPQRTVWXY2346789";
            byte[] decodedProductKeyBytes = new byte[15];
            StringBuilder productKey = new StringBuilder();
            for (int i = 52; i <= 66; i++)
                decodedProductKeyBytes[i - 52] = digitalProductIdBytes[i];
            // Each of the 25 passes divides the 15-byte number in place by 24, starting from the
            // most significant byte, and prepends the character that the remainder selects from
            // the key alphabet. A dash is prepended after every fifth character except at the
            // start.
            for (int i = 24; i >= 0; i--)
            {
                int r = 0;
                for (int j = 14; j >= 0; j--)
                {
                    // Multiplication binds tighter than ^, and the low 8 bits of r*256 are zero.
                    // XOR with the byte therefore equals adding it, which carries the previous
                    // remainder into the next byte.
                    r = r * 256 ^ decodedProductKeyBytes[j];
                    decodedProductKeyBytes[j] = (byte)(r / 24);
                    r %= 24;
                }
                productKey.Insert(0, key[r]);
                if ((i % 5) == 0 && 0 != i)
                    productKey.Insert(0, '-');
            }
            return productKey.ToString();
        }

        string GetOSInfoItem(string itemName)
        {
            return this.GetWMIItem(
                "Win32_OperatingSystem",
                itemName);
        }


        string GetComputerInfoItem(string itemName)
        {
            return this.GetWMIItem(
                    "Win32_ComputerSystem",
                    itemName);
        }


        string GetWMIItem(
            string objectName,
            string itemName)
        {
            return this.GetWMIItem(
                    objectName,
                    itemName,
                    null);
        }

        /// <summary>
        /// Builds a query such as "SELECT * FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled
        /// = true", with the WHERE clause only when a condition is given. Returns the named
        /// property of the first object found, trimmed, or null when there is no object or the
        /// property is null.
        /// </summary>
        string GetWMIItem(
               string objectName,
               string itemName,
               string condition)
        {
            string result = null;
            string query = string.Format("SELECT * FROM {0}",objectName);
            if (!string.IsNullOrEmpty(condition))
            {
                query += string.Format(" WHERE {0}",condition);
            }
            ManagementObjectSearcher mos = new ManagementObjectSearcher(query);
            foreach (ManagementObject mbo in mos.Get())
            {
                if (mbo != null)
                {
                    object item = mbo[itemName];
                    if (item != null)
                    {
                        result = item.ToString();
                    }
                    // The loop stops at the first non-null object even when its property is null,
                    // so later objects are never tried.
                    break;
                }
            }
            return result == null ? null : result.Trim();
        }



        /// <summary>
        /// Returns an empty string on OS major versions 5 and below. Unlike GetWMIItem, the loop
        /// visits every Win32_PhysicalMedia entry and keeps the last one, so with several disks the
        /// last one enumerated wins. A null serial becomes "None", and no entries at all gives
        /// null.
        /// </summary>
        string GetBootDriveSerialNumber()
        {
            // Get the hard drive serial number using WMI
            // Not supported on older Windows versions, which throw an exception
            if(System.Environment.OSVersion.Version.Major <= 5 
            || (System.Environment.OSVersion.Version.Major == 5 && System.Environment.OSVersion.Version.Minor == 0))
            {
                return string.Empty;
            }
            
            else
               {
                string serialNumber = null;
                ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");
                foreach (ManagementObject mo in mos.Get())
                {
                    if (mo["SerialNumber"] == null)
                        serialNumber = "None";
                    else
                        serialNumber = mo["SerialNumber"].ToString();
                }
                return serialNumber;
            }
        }
        /// <summary>
        /// Opens the HKEY_LOCAL_MACHINE subkey read-only. Returns null when either the subkey or
        /// the named value does not exist.
        /// </summary>
        object GetRegValue(string key, string name)
        {

            RegistryKey regKey = Registry.LocalMachine.OpenSubKey(key);
            if (regKey != null)
            {
                return regKey.GetValue(name);
            }
            return null;
        }

        #endregion
        // encryption stuff
        // placeholder key: supply the real 32-byte key
        static byte[] KEY = new byte[32];

    // Initialization vector as a byte array 
    static byte[] IV = new byte[16]{0x86, 0x49, 0x28, 0x0a, 0x76, 0x89, 0x1f, 0xb2,
        0xde, 0xff, 0x0a, 0xaf, 0x17, 0xac, 0xf1, 0x0b}; 
    /// <summary>
    /// Encrypts the UTF-8 bytes with RijndaelManaged in its default CBC mode with PKCS7 padding,
    /// using the shared KEY and IV, and returns Base64. Because the IV is fixed, the same plaintext
    /// always gives the same output, which DecryptText depends on only through sharing the same KEY
    /// and IV.
    /// </summary>
    static private string EncryptText(string clearText)
    {
        // have to turn the clear text into bytes to pass into the crytostream
        byte[] data = System.Text.Encoding.UTF8.GetBytes(clearText);

        // create a Rijndael instance
        RijndaelManaged rmCrypto = new RijndaelManaged();
        rmCrypto.Key = KEY;
        rmCrypto.IV = IV;

        MemoryStream ms = new MemoryStream();
        CryptoStream cs = new CryptoStream(ms, rmCrypto.CreateEncryptor(), CryptoStreamMode.Write);

        cs.Write(data, 0, data.Length);
        // FlushFinalBlock pads and writes the last block. Without it the ciphertext would be
        // incomplete and could not be decrypted.
        cs.FlushFinalBlock();
        cs.Close();

        return System.Convert.ToBase64String(ms.ToArray());
    } //Encrypt()

    /// <summary>
    /// Reverses EncryptText: decodes the Base64, writes it through a decrypting CryptoStream into
    /// memory and reads the result as UTF-8.
    /// </summary>
    static private string DecryptText(string cypherText)
    {
        byte[] secured = System.Convert.FromBase64String(cypherText);

        RijndaelManaged rmCrypto = new RijndaelManaged();
        rmCrypto.Key = KEY;
        rmCrypto.IV = IV;

        MemoryStream ms = new MemoryStream();
        CryptoStream cs = new CryptoStream(ms, rmCrypto.CreateDecryptor(), CryptoStreamMode.Write);

        cs.Write(secured, 0, secured.Length);
        // Padding is checked and removed here, so a wrong key or altered data usually throws
        // CryptographicException at this point.
        cs.FlushFinalBlock();
        cs.Close();

        return System.Text.Encoding.UTF8.GetString(ms.ToArray());
    } //Decrypt()
    }
}
