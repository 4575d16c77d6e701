using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace PuntoDeVenta.Tests
{
    /// <summary>
    /// The back office's licence check, as Splash runs it at every start: a missing licence, or one
    /// that can't be checked with the licence server, gives a status that Splash refuses.
    /// </summary>
    public class LicenciaTests
    {
        static LicenseStatus Validar() =>
            (LicenseStatus)typeof(LicenseManager).GetMethod("ValidateLicense", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

        /// <summary>The registry names LicenseManager reads, as the hidden string table gives them.</summary>
        const string clave = "-210871117", licencia = "-210853596", activacion = "-210853715";

        [Fact]
        public void ValidateLicense_RefusesAMissingOrUncheckedLicence()
        {
            Registry.CurrentUser.DeleteSubKeyTree(clave, false);
            Assert.Equal(LicenseStatus.NotInstalled, Validar());

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(clave))
            {
                key.SetValue(licencia, "licencia");
                key.SetValue(activacion, "activacion");
            }
            try
            {
                Assert.Equal(LicenseStatus.Error, Validar());
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(clave, false);
            }
        }
    }
}
