/*
 * Signs data as CMS/PKCS#7 with a certificate loaded from a file; PedidoToken uses both methods
 * when it builds the WSAA login request. ObtenerCertificado reads the certificate file, and
 * FirmarCMS embeds the message in a SignedCms, signs it and returns the encoded bytes. Both wrap
 * any failure in a plain Exception that starts with a fixed prefix.
 */
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Pkcs;
using System.IO;
using BaseLibrary;

namespace ElleVex.Facturacion
{
    using System;

    internal sealed class Firmador
    {
        /// <summary>
        /// Shared static switch: when set, FirmarCMS writes progress lines to the console before
        /// and after signing.
        /// </summary>
        public static bool VerboseMode = false;

        public static byte[] FirmarCMS(byte[] mensaje, X509Certificate2 certificado)
        {
            try
            {
                // The content is attached to the signature, so the encoded result contains the
                // message itself as well as the signature.
                ContentInfo infoContent = new ContentInfo(mensaje);

                // Creo un objeto CMS firmado a partir del ContentInfo
                SignedCms cms = new SignedCms(infoContent);

                // Creo el objeto que contiene la información del firmante
                CmsSigner cmsFirmante = new CmsSigner(certificado);
                // Only the signer's own certificate goes into the CMS, not the rest of its chain.
                cmsFirmante.IncludeOption = X509IncludeOption.EndCertOnly;

                if (VerboseMode)
                    Console.WriteLine(p.hu(1172090133));

                // Firmo el mensaje PKCS #7/CMS
                cms.ComputeSignature(cmsFirmante);

                if (VerboseMode)
                    Console.WriteLine(p.hu(1172090156));

                // Codifico el mensaje CMS/PKCS #7 en coma de bytes
                return cms.Encode();
            }
            catch (Exception excepcionAlFirmar)
            {
                throw new Exception(p.hu(1172089552) + excepcionAlFirmar.Message);
            }
        }

        public static X509Certificate2 ObtenerCertificado(System.String path)
        {
            X509Certificate2 rv_x509 = new X509Certificate2();
            try
            {
                // Imports the whole file with default flags; signing later needs the private key
                // to be present in this file.
                rv_x509.Import(File.ReadAllBytes(path));
                return rv_x509;
            }
            catch (Exception ex)
            {
                // The message adds the path, the inner message and the inner stack trace to the
                // text.
                throw new Exception(p.hu(1172089595) + path + p.hu(1172089573) + ex.Message + p.hu(1172090474) + ex.StackTrace);
            }
        }
    }

}
