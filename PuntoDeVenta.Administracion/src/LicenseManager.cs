/*
 * Keeps the installation's license record in the current user's registry and checks it, locally
 * and against a remote security service. ValidateLicense is the main entry point. It reads the
 * stored license through ReadLicenseData, which calls RegisterInstallation when the record is
 * incomplete, so a first check can contact the service, generate keys, show dialogs or shut the
 * application down. Key material is stored encrypted with RijndaelSimple and the four static
 * cipher strings. The license is encrypted through Crypto.EncryptString with the stored public key
 * and read back with the stored private key. Once decrypted it is XML carrying expiry ticks and a
 * CPU id.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Xml;
using BaseLibrary;
using Microsoft.Win32;
using PuntoDeVenta.SeguridadWS;

public sealed class LicenseManager
{
    /// <summary>
    /// Every RijndaelSimple call passes these four strings together, so changing any of them makes
    /// all values already stored in the registry undecryptable.
    /// </summary>
    private static string cipherKey1 = StringTable.nf(-210851953);
    private static string cipherKey2 = StringTable.nf(-210851942);
    private static string cipherKey3 = StringTable.nf(-210851919);
    private static string cipherKey4 = StringTable.nf(-210851903);

    public LicenseManager()
    {
    }

    internal static LicenseStatus ValidateLicense()
    {
        // Any exception anywhere below, including a missing registry key or a service failure, is
        // logged and reported as Error rather than thrown.
        try
        {
            if (BaseUtil.EsDemo)
            {
                return LicenseStatus.Demo;
            }
            // This read comes before the bypass checks on purpose, so an incomplete record is
            // registered first and the bypass branch has license data to save.
            string licenseData = ReadLicenseData();
            if (BaseUtil.IsBypassed)
            {
                // The bypass flag persists itself by writing the license to an encrypted file. A
                // later run then finds a non-empty value there and takes the branch below without
                // the flag already being set.
                BaseUtil.SaveJSONEncryptedValueToFile(StringTable.nf(-210851887), licenseData);
                Wpf.Library.Util.ShowInfoTopMost(StringTable.nf(-210775812), StringTable.nf(-210851872));
                return LicenseStatus.Valid;
            }
            if (!string.IsNullOrEmpty(BaseUtil.GetJSONDecryptedValueFromFile<string>(StringTable.nf(-210851887))))
            {
                BaseUtil.IsBypassed = true;
                Wpf.Library.Util.ShowInfoTopMost(StringTable.nf(-210775812), StringTable.nf(-210851872));
                return LicenseStatus.Valid;
            }
            if (licenseData == null)
            {
                return LicenseStatus.NotInstalled;
            }
            // Both the machine key and the locally decrypted license are read before the service
            // call, and localLicense is the plaintext that the decrypted server reply must match.
            string machineKey = ReadDecryptedMachineKey();
            string localLicense = Crypto.DecryptString(licenseData, 1024, ReadPrivateKey());
            using (SecurityServiceClient client = CreateSecurityClient())
            {
                string response = client.IsValid2(licenseData, machineKey, ReadActivationCode());
                // The reply is decrypted with the same private key as the local license. Only
                // after that can it be compared with the status strings and with localLicense.
                response = Crypto.DecryptString(response, 1024, ReadPrivateKey());
                if (response == StringTable.nf(-210851848))
                {
                    return LicenseStatus.Pending;
                }
                if (response == StringTable.nf(-210853880))
                {
                    return LicenseStatus.Error;
                }
                if (response == StringTable.nf(-210820752))
                {
                    return LicenseStatus.Blocked;
                }
                // A matching reply alone is not enough. IsLicenseValid also re-reads the record
                // and requires the XML to be unexpired and its CPU id to equal this machine's.
                if (response == localLicense && IsLicenseValid())
                {
                    return LicenseStatus.Valid;
                }
                if (!BaseUtil.EsDemo)
                {
                    // When the reply differs, it replaces the stored license value, re-encrypted
                    // with the machine key, and the result is still Invalid for this call.
                    StoreRegistryCertificate(Crypto.EncryptString(response, 1024, machineKey));
                }
            }
            return LicenseStatus.Invalid;
        }
        catch (Exception ex)
        {
            BaseUtil.LogException(ex);
            return LicenseStatus.Error;
        }
    }

    private static SecurityServiceClient CreateSecurityClient()
    {
        return new SecurityServiceClient(StringTable.nf(-210853868), StringTable.nf(-210853828));
    }

    /// <summary>
    /// Returns a status text rather than throwing. The offline flag skips the service, so the
    /// method then only confirms that an activation code exists.
    /// </summary>
    internal static string ReadActivationStatus(bool offline)
    {
        if (BaseUtil.EsDemo)
        {
            return StringTable.nf(-210853752);
        }
        string result = string.Empty;
        try
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(StringTable.nf(-210853741));
            // A missing subkey makes key null and this line throws. The catch below turns that
            // into the formatted error text.
            string activationCode = (string)key.GetValue(StringTable.nf(-210853715));
            if (string.IsNullOrEmpty(activationCode))
            {
                return StringTable.nf(-210853703);
            }
            object encryptedPrivateKey = key.GetValue(StringTable.nf(-210853606));
            object encryptedLicense = key.GetValue(StringTable.nf(-210853596));
            if (!offline)
            {
                using (SecurityServiceClient client = CreateSecurityClient())
                {
                    string keyPair = client.KVP(activationCode);
                    if (!string.IsNullOrEmpty(keyPair))
                    {
                        // The service reply is Rijndael-decrypted and split on a separator with
                        // empty entries removed. At least two parts are needed, because keys[1] is
                        // used below, and fewer raise an exception caught at the end.
                        string[] keys = RijndaelSimple.Decrypt(keyPair, cipherKey1, cipherKey2, cipherKey3, cipherKey4).Split(new string[] { StringTable.nf(-210853586) }, StringSplitOptions.RemoveEmptyEntries);
                        string license = Crypto.DecryptString(encryptedLicense.ToString(), 1024, RijndaelSimple.Decrypt(encryptedPrivateKey.ToString(), cipherKey1, cipherKey2, cipherKey3, cipherKey4));
                        StoreRegistryValue(StringTable.nf(-210853606), keys[0], true);
                        StoreRegistryValue(StringTable.nf(-210853616), keys[1], true);
                        StoreEncryptedLicense(license, keys[1]);
                        return StringTable.nf(-210853574);
                    }
                }
            }
            // The offline path, and an empty reply from the service, both fall through to this
            // status.
            return StringTable.nf(-210853880);
        }
        catch (Exception ex)
        {
            result = string.Format(StringTable.nf(-210853558), ex.Message);
            BaseUtil.LogException(ex);
        }
        return result;
    }

    /// <summary>
    /// The days argument sets the expiry written into the hardware signature. Returns false only
    /// when no license could be produced, after requesting application shutdown.
    /// </summary>
    private static bool RegisterInstallation(int days)
    {
        RegistryKey key = Registry.CurrentUser.CreateSubKey(StringTable.nf(-210853741));
        string registeredName = (string)key.GetValue(StringTable.nf(-210889157));
        string registeredDetail = (string)key.GetValue(StringTable.nf(-210807458));
        string activationCode = (string)key.GetValue(StringTable.nf(-210853715));
        string branchesEnabled = (string)key.GetValue(StringTable.nf(-210853661));
        string branchNumber = (string)key.GetValue(StringTable.nf(-210853634));
        string licenseData = string.Empty;
        using (SecurityServiceClient client = CreateSecurityClient())
        {
            // Demo and bypassed installs never call the service for a license and generate a key
            // pair locally instead.
            if (BaseUtil.EsDemo || BaseUtil.IsBypassed)
            {
                licenseData = CreateLocalLicense(key, days);
            }
            else
            {
                licenseData = RequestServerLicense(days, client, key, activationCode, licenseData);
            }
            key.Close();
            if (licenseData == null)
            {
                Application.Current.Shutdown();
                return false;
            }
            // Branch settings and the activation report apply only to service-issued licenses. A
            // service failure that fell back to a local license in RequestServerLicense still
            // takes this path.
            if (!BaseUtil.EsDemo && !BaseUtil.IsBypassed)
            {
                ApplyBranchSettings(branchesEnabled, branchNumber);
                string fileName = string.Format(StringTable.nf(-210822594), DateTime.Now.ToString(StringTable.nf(-210825853)));
                SendActivationReport(BuildActivationSubject(registeredName, registeredDetail, activationCode, branchNumber, licenseData, client), registeredName, registeredDetail, branchNumber, licenseData, fileName);
            }
        }
        return true;
    }

    private static string BuildActivationSubject(string registeredName, string registeredDetail, string activationCode, string branchNumber, string licenseData, SecurityServiceClient client)
    {
        string subject = null;
        // The service call's boolean result only chooses between two subject formats. Both are
        // filled with the name, detail and branch number.
        if (client.AIS(licenseData, registeredName, registeredDetail, activationCode))
        {
            subject = string.Format(StringTable.nf(-210853541), registeredName, registeredDetail, branchNumber);
        }
        else
        {
            subject = string.Format(StringTable.nf(-210853490), registeredName, registeredDetail, branchNumber);
        }
        return subject;
    }

    private static string RequestServerLicense(int days, SecurityServiceClient client, RegistryKey key, string activationCode, string licenseData)
    {
        try
        {
            // In demo mode the random request id gets a suffix appended. The id is sent
            // Rijndael-encrypted together with the activation code.
            string requestId = BaseUtil.EsDemo ? Guid.NewGuid().ToString() + StringTable.nf(-210853752) : Guid.NewGuid().ToString();
            string response = RijndaelSimple.Decrypt(client.IASv272(activationCode, RijndaelSimple.Encrypt(requestId, cipherKey1, cipherKey2, cipherKey3, cipherKey4)), cipherKey1, cipherKey2, cipherKey3, cipherKey4);
            // The reply is tested for markers in a fixed order. The first three show a warning and
            // shut down, the fourth reports a pending activation with the code appended, and only
            // a reply containing the key-pair marker yields a license.
            if (response.Contains(StringTable.nf(-210853439)))
            {
                if (BaseUtil.EsDemo)
                {
                    Wpf.Library.Util.ShowWarningTopMost(StringTable.nf(-210775812), StringTable.nf(-210853416));
                }
                else
                {
                    Wpf.Library.Util.ShowWarningTopMost(StringTable.nf(-210775812), StringTable.nf(-210853347));
                }
                Application.Current.Shutdown();
                return null;
            }
            if (response.Contains(StringTable.nf(-210853251)))
            {
                Wpf.Library.Util.ShowWarningTopMost(StringTable.nf(-210775812), StringTable.nf(-210853238));
                Application.Current.Shutdown();
                return null;
            }
            if (response.Contains(StringTable.nf(-210853203)))
            {
                Wpf.Library.Util.ShowWarningTopMost(StringTable.nf(-210775812), StringTable.nf(-210853192));
                Application.Current.Shutdown();
                return null;
            }
            if (response.Contains(StringTable.nf(-210851848)))
            {
                Wpf.Library.Util.ShowInfoTopMost(StringTable.nf(-210775812), StringTable.nf(-210853117) + activationCode);
                Application.Current.Shutdown();
                return null;
            }
            if (!response.Contains(StringTable.nf(-210851848)) && response.Contains(StringTable.nf(-210852962)))
            {
                // A null resolver keeps LoadXml from fetching external resources the reply might
                // reference. The same setting is used for every XmlDocument here.
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.LoadXml(response);
                // The first element of each tag name is taken. A reply missing either tag throws,
                // and the catch below falls back to a local license outside demo mode.
                string publicKey = document.GetElementsByTagName(StringTable.nf(-210852946))[0].InnerXml;
                string privateKey = document.GetElementsByTagName(StringTable.nf(-210852935))[0].InnerXml;
                string encryptedPublicKey = RijndaelSimple.Encrypt(publicKey, cipherKey1, cipherKey2, cipherKey3, cipherKey4);
                string encryptedPrivateKey = RijndaelSimple.Encrypt(privateKey, cipherKey1, cipherKey2, cipherKey3, cipherKey4);
                // The license is encrypted with the plaintext public key, while the registry
                // receives only the Rijndael-encrypted copies of both keys.
                string encryptedLicense = Crypto.EncryptString(BuildHardwareSignature(days), 1024, publicKey);
                key.SetValue(StringTable.nf(-210853616), encryptedPublicKey);
                key.SetValue(StringTable.nf(-210853606), encryptedPrivateKey);
                key.SetValue(StringTable.nf(-210853596), encryptedLicense);
                licenseData = string.Format(StringTable.nf(-210852924), encryptedPublicKey, encryptedPrivateKey, encryptedLicense);
            }
            else
            {
                BaseUtil.LogText(StringTable.nf(-210846706) + response, false);
                return null;
            }
        }
        catch (Exception ex)
        {
            // A demo install cannot fall back to a local license here; it shuts down. A full
            // install logs the error and generates its own key pair instead.
            if (BaseUtil.EsDemo)
            {
                Wpf.Library.Util.ShowWarningTopMost(StringTable.nf(-210775812), StringTable.nf(-210846676));
                Application.Current.Shutdown();
                return null;
            }
            BaseUtil.LogException(ex);
            licenseData = CreateLocalLicense(key, days);
        }
        return licenseData;
    }

    private static void SendActivationReport(string subject, string registeredName, string registeredDetail, string branchNumber, string licenseData, string fileName)
    {
        try
        {
            // The file name is relative, so the file lands in the current working directory.
            // WriteTextFile only logs its own failures, so a write error surfaces when the
            // attachment is created and sends control to the copy fallback.
            WriteTextFile(fileName, licenseData);
            EmailHelper.DoSend(new Email
            {
                Subject = subject,
                AddressesTo = StringTable.nf(-210783257),
                PlainMessage = string.Format(StringTable.nf(-210846627), registeredName, registeredDetail, branchNumber),
                FriendlyFrom = StringTable.nf(-210846573),
                Attachment = new System.Net.Mail.Attachment(fileName)
            });
        }
        catch (Exception ex)
        {
            BaseUtil.LogException(ex);
            try
            {
                // First fallback: copy the report to the desktop for manual delivery. If that copy
                // fails, the next attempt goes to the executable's folder, and a failure there
                // propagates to the caller.
                File.Copy(fileName, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), fileName));
                Wpf.Library.Util.ShowInfoScrollTopMost(StringTable.nf(-210846542), string.Format(StringTable.nf(-210846530), fileName));
            }
            catch (Exception copyException)
            {
                BaseUtil.LogException(copyException);
                string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                File.Copy(fileName, Path.Combine(folder, fileName));
                Wpf.Library.Util.ShowInfoScrollTopMost(StringTable.nf(-210846542), string.Format(StringTable.nf(-210846291), fileName, folder));
            }
        }
    }

    private static string ReadPrivateKey()
    {
        // Throws NullReferenceException when the subkey is absent, because OpenSubKey returns null
        // for a missing key.
        return RijndaelSimple.Decrypt((string)Registry.CurrentUser.OpenSubKey(StringTable.nf(-210871117)).GetValue(StringTable.nf(-210853606)), cipherKey1, cipherKey2, cipherKey3, cipherKey4);
    }

    internal static string GetMachineKey()
    {
        return ReadDecryptedMachineKey();
    }

    /// <summary>
    /// Returns null only when the subkey is missing or registration fails. A missing license or
    /// activation code triggers registration for 30 days, or 7 days in demo mode, which may prompt
    /// the user or stop the application.
    /// </summary>
    internal static string ReadLicenseData()
    {
        RegistryKey key = Registry.CurrentUser.OpenSubKey(StringTable.nf(-210871117));
        if (key == null)
        {
            return null;
        }
        if (key.GetValue(StringTable.nf(-210853596)) == null || key.GetValue(StringTable.nf(-210853715)) == null)
        {
            if (!BaseUtil.EsDemo)
            {
                if (!RegisterInstallation(30))
                {
                    return null;
                }
            }
            else if (!RegisterInstallation(7))
            {
                return null;
            }
            // The key is reopened after registration and the freshly written license value is read
            // from it.
            key = Registry.CurrentUser.OpenSubKey(StringTable.nf(-210871117));
        }
        return (string)key.GetValue(StringTable.nf(-210853596));
    }

    /// <summary>
    /// Builds the same three-part format used for license records, but with the decrypted machine
    /// key and private key each re-encrypted with Rijndael. Calling it can therefore trigger
    /// registration through ReadLicenseData.
    /// </summary>
    internal static string BuildLicenseReport()
    {
        string machineKey = GetMachineKey();
        string privateKey = ReadPrivateKey();
        string licenseData = ReadLicenseData();
        string encryptedMachineKey = RijndaelSimple.Encrypt(machineKey, cipherKey1, cipherKey2, cipherKey3, cipherKey4);
        string encryptedPrivateKey = RijndaelSimple.Encrypt(privateKey, cipherKey1, cipherKey2, cipherKey3, cipherKey4);
        return string.Format(StringTable.nf(-210852924), encryptedMachineKey, encryptedPrivateKey, licenseData);
    }

    private static string CreateLocalLicense(RegistryKey key, int days)
    {
        // Generates a new 1024-bit key pair. The public and private XML forms are stored
        // encrypted, and the license is encrypted with the public key so only the stored private
        // key can read it.
        System.Security.Cryptography.RSACryptoServiceProvider rsa = new System.Security.Cryptography.RSACryptoServiceProvider(1024);
        string publicKey = rsa.ToXmlString(false);
        string privateKey = rsa.ToXmlString(true);
        string encryptedPublicKey = RijndaelSimple.Encrypt(publicKey, cipherKey1, cipherKey2, cipherKey3, cipherKey4);
        string encryptedPrivateKey = RijndaelSimple.Encrypt(privateKey, cipherKey1, cipherKey2, cipherKey3, cipherKey4);
        string encryptedLicense = Crypto.EncryptString(BuildHardwareSignature(days), 1024, publicKey);
        key.SetValue(StringTable.nf(-210853616), encryptedPublicKey);
        key.SetValue(StringTable.nf(-210853606), encryptedPrivateKey);
        key.SetValue(StringTable.nf(-210853596), encryptedLicense);
        return string.Format(StringTable.nf(-210852924), encryptedPublicKey, encryptedPrivateKey, encryptedLicense);
    }

    private static void WriteTextFile(string path, string content)
    {
        try
        {
            using (StreamWriter writer = File.CreateText(path))
            {
                writer.WriteLine(content);
            }
        }
        catch (Exception ex)
        {
            // Write failures are logged with the path and swallowed, so callers cannot tell
            // whether the file exists.
            BaseUtil.LogException(new ApplicationException(StringTable.nf(-210846073) + path, ex));
        }
    }

    private static void ApplyBranchSettings(string branchesEnabled, string branchNumber)
    {
        try
        {
            // Nothing is saved unless the configuration cache and both registry values are
            // present. A null branch number leaves the settings unchanged.
            if (ElleVex.Modelo.Cache.Configuraciones != null && branchesEnabled != null && branchNumber != null)
            {
                ElleVex.Modelo.Cache.Configuraciones.sucursales = branchesEnabled;
                int number;
                // A branch number that does not parse as an integer falls back to 1. For example,
                // "3" stores "3" and "abc" stores "1".
                ElleVex.Modelo.Cache.Configuraciones.nroSucursal = (int.TryParse(branchNumber, out number) ? number : 1).ToString();
                new ElleVex.Modelo.OrquestadorParametros().GuardarConfiguraciones(ElleVex.Modelo.Cache.Configuraciones);
                try
                {
                    // Each process start has its own catch, so a failure to start the first still
                    // lets the second run.
                    System.Diagnostics.Process.Start(StringTable.nf(-210803939), StringTable.nf(-210784705));
                }
                catch (Exception ex)
                {
                    BaseUtil.LogText(StringTable.nf(-210846034) + ex.Message, false);
                }
                try
                {
                    System.Diagnostics.Process.Start(StringTable.nf(-210803939), StringTable.nf(-210803926));
                }
                catch (Exception ex)
                {
                    BaseUtil.LogText(StringTable.nf(-210845977) + ex.Message, false);
                }
            }
        }
        catch (Exception ex)
        {
            BaseUtil.LogText(StringTable.nf(-210845920) + ex.Message, false);
        }
    }

    public static string ReadActivationCode()
    {
        return (string)Registry.CurrentUser.OpenSubKey(StringTable.nf(-210871117)).GetValue(StringTable.nf(-210853715));
    }

    internal static string ReadDecryptedMachineKey()
    {
        return RijndaelSimple.Decrypt((string)Registry.CurrentUser.OpenSubKey(StringTable.nf(-210871117)).GetValue(StringTable.nf(-210853616)), cipherKey1, cipherKey2, cipherKey3, cipherKey4);
    }

    /// <summary>
    /// Unlike ReadDecryptedMachineKey, this returns the stored value still Rijndael-encrypted.
    /// </summary>
    internal static string ReadRawMachineKey()
    {
        return (string)Registry.CurrentUser.OpenSubKey(StringTable.nf(-210871117)).GetValue(StringTable.nf(-210853616));
    }

    public static string ReadFirstLineConfig()
    {
        using (StreamReader reader = File.OpenText(StringTable.nf(-210845859)))
        {
            string line = reader.ReadLine();
            // The prefix runs from the line start to 14 characters past the start of the marker. A
            // marker at index 5 removes the first 19 characters wherever they recur. A missing
            // marker gives IndexOf -1, so the first 13 characters are removed. A line shorter than
            // the computed length throws.
            string prefix = line.Substring(0, line.IndexOf(StringTable.nf(-210845840)) + 14);
            return line.Replace(prefix, string.Empty);
        }
    }

    private static string BuildHardwareSignature(int days)
    {
        // The expiry is local time plus days, stored as ticks. For days = 30 it is 30 days after
        // the moment of registration, including the time of day.
        DateTime expiration = DateTime.Now.AddDays(days);
        string cpuId = WMI.GetCPUId();
        string macAddress = WMI.GetMACAddress();
        string diskInfo = WMI.GetDiskInfo();
        return string.Format(StringTable.nf(-210845819), new object[] { cpuId, macAddress, diskInfo, expiration.Ticks });
    }

    private static void StoreRegistryValue(string name, string value, bool encrypt)
    {
        RegistryKey key = Registry.CurrentUser.CreateSubKey(StringTable.nf(-210853741));
        // CreateSubKey opens the subkey or creates it if it is absent, so this also works on a
        // first install.
        key.SetValue(name, encrypt ? RijndaelSimple.Encrypt(value, cipherKey1, cipherKey2, cipherKey3, cipherKey4) : value);
        key.Close();
    }

    private static void StoreEncryptedLicense(string license, string publicKey)
    {
        RegistryKey key = Registry.CurrentUser.CreateSubKey(StringTable.nf(-210853741));
        string encryptedLicense = Crypto.EncryptString(license, 1024, publicKey);
        key.SetValue(StringTable.nf(-210853596), encryptedLicense);
        key.Close();
    }

    internal static void StoreRegistryCertificate(string certificate)
    {
        RegistryKey key = Registry.CurrentUser.CreateSubKey(StringTable.nf(-210853741));
        key.SetValue(StringTable.nf(-210853596), certificate);
        key.Close();
    }

    /// <summary>
    /// Only the expiry node is rewritten. The document is re-encrypted with the value GetMachineKey
    /// returns and stored back under the license value name.
    /// </summary>
    internal static void ExtendExpiration(DateTime expiration)
    {
        string licenseData = ReadLicenseData();
        string privateKey = ReadPrivateKey();
        string licenseXml = Crypto.DecryptString(licenseData, 1024, privateKey);
        XmlDocument document = new XmlDocument();
        document.XmlResolver = null;
        document.LoadXml(licenseXml);
        document.SelectSingleNode(StringTable.nf(-210845727)).InnerText = expiration.Ticks.ToString();
        StoreEncryptedLicense(document.OuterXml, GetMachineKey());
    }

    private static bool ValidateLicenseXml(string licenseXml)
    {
        XmlDocument document = new XmlDocument();
        document.XmlResolver = null;
        document.LoadXml(licenseXml);
        // Each failing check is logged with the stored value, then both are evaluated again for
        // the result. The second IsCpuMatching is skipped when the license has already expired.
        if (!IsNotExpired(document))
        {
            BaseUtil.LogText(StringTable.nf(-210845713) + document.SelectSingleNode(StringTable.nf(-210845727)).InnerText, true);
        }
        if (!IsCpuMatching(document))
        {
            BaseUtil.LogText(StringTable.nf(-210847727) + document.SelectSingleNode(StringTable.nf(-210847698)).InnerText, true);
        }
        return IsNotExpired(document) && IsCpuMatching(document);
    }

    /// <summary>
    /// Both fragments must appear, trimmed and case-insensitively, within this machine's CPU id. An
    /// empty fragment always matches.
    /// </summary>
    internal static bool MatchCpuId(string first, string second)
    {
        string cpuId = WMI.GetCPUId();
        return cpuId.Trim().ToUpper().Contains(first.Trim().ToUpper()) && cpuId.Trim().ToUpper().Contains(second.Trim().ToUpper());
    }

    private static bool IsCpuMatching(XmlDocument document)
    {
        try
        {
            XmlNode node = document.SelectSingleNode(StringTable.nf(-210847698));
            string cpuId = WMI.GetCPUId();
            // Requires exact equality with the current CPU id, unlike MatchCpuId. A missing node
            // throws and is caught as a mismatch.
            return node.InnerText == cpuId;
        }
        catch (Exception ex)
        {
            BaseUtil.LogException(ex);
            return false;
        }
    }

    private static bool IsNotExpired(XmlDocument document)
    {
        try
        {
            XmlNode node = document.SelectSingleNode(StringTable.nf(-210845727));
            DateTime expiration = new DateTime(long.Parse(node.InnerText));
            // A license expiring at this very moment still counts as not expired. A missing node
            // or non-numeric ticks yields false.
            return expiration.Subtract(DateTime.Now) >= new TimeSpan(0, 0, 0, 0);
        }
        catch (Exception ex)
        {
            BaseUtil.LogException(ex);
            return false;
        }
    }

    internal static bool IsLicenseValid()
    {
        try
        {
            // Reading can register the installation as a side effect when the record is
            // incomplete.
            string licenseData = ReadLicenseData();
            if (licenseData == null)
            {
                return false;
            }
            licenseData = Crypto.DecryptString(licenseData, 1024, ReadPrivateKey());
            return ValidateLicenseXml(licenseData);
        }
        catch (Exception ex)
        {
            BaseUtil.LogException(ex);
            return false;
        }
    }

    internal static int GetRemainingDays()
    {
        string licenseData = ReadLicenseData();
        licenseData = Crypto.DecryptString(licenseData, 1024, ReadPrivateKey());
        XmlDocument document = new XmlDocument();
        document.XmlResolver = null;
        document.LoadXml(licenseData);
        XmlNode node = document.SelectSingleNode(StringTable.nf(-210845727));
        // Seven extra days are added after expiry, and the span is measured from midnight today.
        // For example, an expiry three days from now at 15:00 gives 10.625 days, which
        // Convert.ToInt32 rounds to 11.
        TimeSpan gracePeriod = new TimeSpan(7, 0, 0, 0);
        DateTime expiration = new DateTime(long.Parse(node.InnerText));
        TimeSpan remaining = expiration.Add(gracePeriod).Subtract(DateTime.Today);
        return Convert.ToInt32(remaining.TotalDays);
    }
}
