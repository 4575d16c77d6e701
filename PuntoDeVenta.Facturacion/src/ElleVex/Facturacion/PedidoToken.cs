/*
 * Keeps the AFIP WSAA access ticket (token, sign, creation time and expiry) in static fields
 * shared by the whole process. ValidarToken is the entry point: with FEWeb on it returns true at
 * once. Otherwise it renews the ticket through SolicitarToken when the ticket is missing or near
 * expiry, then reports whether a usable ticket is held. SolicitarToken fills a request template,
 * signs it as CMS with Firmador, sends it to loginCms and stores the parsed reply through the
 * setter methods.
 */
using System;
using System.Text;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using BaseLibrary;

namespace ElleVex.Facturacion
{
    public static class PedidoToken
    {
        private static string token;

        private static string sign;

        private static System.DateTime creacion;

        private static System.DateTime vencimiento;

        /// <summary>
        /// Written into the request template and then incremented, so each request built in this
        /// process carries a different value, starting at 0.
        /// </summary>
        private static int xmlCounter = 0;

        private static object xmlLock = new object();

        public static string FEToken()
        {
            return token;
        }

        public static void FEToken(string value)
        {
            token = value;
        }

        public static string FESign()
        {
            return sign;
        }

        public static void FESign(string value)
        {
            sign = value;
        }

        public static System.DateTime FECreacion()
        {
            return creacion;
        }

        public static void FECreacion(System.DateTime value)
        {
            creacion = value;
        }

        public static System.DateTime FEVencimiento()
        {
            return vencimiento;
        }

        public static void FEVencimiento(System.DateTime value)
        {
            vencimiento = value;
        }

        /// <summary>
        /// Returns false instead of throwing when renewal fails; the exception is logged.
        /// </summary>
        public static System.Boolean ValidarToken()
        {
            try
            {
                if (ElleVex.Modelo.Cache.Configuraciones.FEWeb)
                {
                    return true;
                }
                // Renews five minutes ahead of expiry. For example, with expiry 12:04 and the time
                // now 12:00, 12:04 < 12:05, so a new ticket is requested.
                if (string.IsNullOrEmpty(FEToken()) || FEVencimiento() < System.DateTime.Now.AddMinutes(5))
                {
                    // Solicitar un nuevo Token a AFIP
                    SolicitarToken();
                }

                // Checked again after renewal, because the new ticket must have token, sign and at
                // least five minutes left to count as valid.
                return ((!string.IsNullOrEmpty(FEToken())) && (!string.IsNullOrEmpty(FESign()))) && (FEVencimiento() >= System.DateTime.Now.AddMinutes(5));
            }
            catch (System.Exception exc)
            {
                BaseUtil.LogException(exc);
            }
            return false;
        }

        /// <summary>
        /// Each of the four stages wraps its failure in an Exception whose message starts with a
        /// stage prefix, so the logged text shows which stage failed.
        /// </summary>
        private static void SolicitarToken()
        {
            System.String SEFirmado;
            System.String SETicketRespuesta;
            XmlDocument xmlLoginTicketRequest = new XmlDocument(); 
            try 
            { 
                xmlLoginTicketRequest.LoadXml(p.hu(1172090802));

                XmlNode origen = xmlLoginTicketRequest.SelectSingleNode(p.hu(1172090053));
                XmlNode generationTime = xmlLoginTicketRequest.SelectSingleNode(p.hu(1172090102));
                XmlNode expirationTime = xmlLoginTicketRequest.SelectSingleNode(p.hu(1172090013));
                XmlNode fuenteCertificado = xmlLoginTicketRequest.SelectSingleNode(p.hu(1172089988));

                // The ticket window runs from ten minutes before to ten minutes after the local
                // clock, twenty minutes in all.
                generationTime.InnerText = DateTime.Now.AddMinutes(-10).ToString(p.hu(1172090036));
                expirationTime.InnerText = DateTime.Now.AddMinutes(10).ToString(p.hu(1172090036));
                origen.InnerText = Convert.ToString(xmlCounter);
                fuenteCertificado.InnerText = p.hu(1172090028);
                lock (xmlLock)
                {
                    System.Threading.Interlocked.Increment(ref xmlCounter);
                }
            } 
            catch(Exception ex) 
            { 
                throw new Exception(p.hu(1172090023) + ex.Message); 
            } 

            try 
            { 
                // The certificate file is found through BaseUtil.ArchivoCarpetaCC, and it must
                // hold the private key for FirmarCMS to sign.
                X509Certificate2 certificado = Firmador.ObtenerCertificado(BaseUtil.ArchivoCarpetaCC(p.hu(1172089969)));
                // The UTF-8 bytes of the whole request XML are signed, and the CMS result is
                // Base64-encoded because loginCms takes text.
                SEFirmado = Convert.ToBase64String(Firmador.FirmarCMS(Encoding.UTF8.GetBytes(xmlLoginTicketRequest.OuterXml), certificado));
            } 
            catch (System.Exception ex) 
            { 
                throw new System.Exception(p.hu(1172089953) + ex.Message); 
            } 

            try 
            { 
                // Invocar al wsaa para obtener el login ticket 
                PuntoDeVenta.AFIP.auth.LoginCMSClient wsAuth = new PuntoDeVenta.AFIP.auth.LoginCMSClient(); 
                SETicketRespuesta = wsAuth.loginCms(SEFirmado); 
            } 
            catch(Exception ex) 
            { 
                throw new Exception(p.hu(1172089906) + ex.Message); 
            } 

            try 
            { 
                // Procesar respuesta 
                XmlDocument xmlTicketRespuesta = new XmlDocument(); 
                // A null XmlResolver stops external resources named in the reply from being
                // fetched while it is parsed.
                xmlTicketRespuesta.XmlResolver = null;
                xmlTicketRespuesta.LoadXml(SETicketRespuesta);
                // Times are read with the same selectors as the request template, and
                // DateTime.Parse uses the current culture.
                FECreacion(DateTime.Parse(xmlTicketRespuesta.SelectSingleNode(p.hu(1172090102)).InnerText));
                FEVencimiento(DateTime.Parse(xmlTicketRespuesta.SelectSingleNode(p.hu(1172090013)).InnerText));
                FESign(xmlTicketRespuesta.SelectSingleNode(p.hu(1172090311)).InnerText);
                FEToken(xmlTicketRespuesta.SelectSingleNode(p.hu(1172090356)).InnerText);
                try
                {
                    // A token that is not valid Base64 is only logged; it stays stored and is used
                    // as is.
                    Convert.FromBase64String(FEToken());
                }
                catch { BaseUtil.LogText(p.hu(1172090346), false); }
            } 
            catch (Exception ex) 
            { 
                throw new Exception(p.hu(1172090261) + ex.Message); 
            } 
        }
    }
}
