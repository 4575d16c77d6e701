/*
 * Builds and sends an email campaign from a WPF popup control, using a sender address, a subject,
 * a description and two JPEG images. Each image is read from disk and uploaded through the
 * security web service, and the path it returns is kept in LogoPath or PromoPath. One send button
 * validates everything including a test address and mails only that address. The other gathers all
 * client and stored addresses and mails each one. Both buttons first write the recipient file and
 * fill the emails field, then create the Campania record, render the HTML template once, send, and
 * clear the form.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using BaseLibrary;
using Microsoft.Win32;
using System.Linq;
using ElleVex.Entities;
using ElleVex.Modelo;
using System.Text.RegularExpressions;
using Wpf.Library;

namespace PuntoDeVenta
{
    public sealed partial class ControlCampanias  : Wpf.Library.IPopupChild
    {
        #region Campos

        /// <summary>
        /// Path A la imagen del logo
        /// </summary>
        private string LogoPath;
        /// <summary>
        /// Path A la imagen de la promo
        /// </summary>
        private string PromoPath;
        /// <summary>
        /// Orquestador de Campanias
        /// </summary>
        private OrquestadorCampania orquestador;
        /// <summary>
        /// Path De los emails de clientes actuales
        /// </summary>
        private string PathEmailClientes;
        /// <summary>
        /// Lista de emails
        /// </summary>
        private List<string> emails;


        #endregion



        public ControlCampanias()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the orchestrator exists before either send button
            // can be clicked; both buttons reuse this one instance.
            InitializeControls();
        }

        #region Carga

        private void InitializeControls()
        {
            orquestador = new OrquestadorCampania();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            
            EmailTextBox.Focus();
        }

        #endregion

        #region Key Down

        /// <summary>
        /// Enter moves focus along the chain sender email, subject, description, test email, then
        /// the send-test button; any other key keeps focus in the same box.
        /// </summary>
        private void TbREmailRespondeCampaniaKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e)) SubjectTextBox.Focus();
                else EmailTextBox.Focus();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void TbRAsuntoKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e)) DescriptionTextBox.Focus();
                else SubjectTextBox.Focus();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void TbRDescripcionKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e)) TestEmailTextBox.Focus();
                else DescriptionTextBox.Focus();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void TbREmailPruebaKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e)) SendTestButton.Focus();
                else TestEmailTextBox.Focus();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
        #endregion


        #region Botones


        #region Picture En Email

        private void BtnPictureEmailClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The filter offers several formats, but the extension check below only accepts
                // ".jpg", so ".jpeg", ".png" and ".gif" files end with a warning.
                var dialog = new OpenFileDialog { Filter = "Imagenes|*.jpg;*.png;*.jpeg;*.gif" };
                var result = dialog.ShowDialog();

                if (result.HasValue && (bool) result)
                {
                    try
                    {
                        string extension = Path.GetExtension(dialog.FileName).ToLower();

                        if (extension != ".jpg")
                        {
                            Util.ShowWarning("Archivo Inválido", "El archivo seleccionado no es valido");
                            return;
                        }

                        var fi = new FileInfo(dialog.FileName);

                        // The limit is 1024*100 = 102400 bytes: a file of exactly 102400 bytes
                        // passes, and one of 102401 bytes is rejected.
                        if (fi.Length > 1024*100)
                        {
                            Util.ShowWarning("Archivo Inválido", string.Format("El archivo superá los {0}Kb", 100));
                            return;
                        }

                        byte[] file;

                        using (var fileStream = File.OpenRead(dialog.FileName))
                        {
                            file = new byte[fileStream.Length];
                            // The whole file is read into memory; the size check above keeps the
                            // length small enough for the int cast.
                            fileStream.Read(file, 0, (int) fileStream.Length);
                        }

                        string fileName = Path.GetFileName(dialog.FileName);

                        // The upload password comes from Crypto.EncryptString, given a fixed
                        // string, 1024 and the first line of the license configuration.
                        string savePassword = Crypto.EncryptString("guardarImagen", 1024, LicenseManager.ReadFirstLineConfig());

                        // GetImageFromServer returns an empty string on any failure. PromoPath
                        // then stays empty, and ValidarEstaCompleto later blocks sending with the
                        // "select an image" warning.
                        PromoPath = GetImageFromServer(file, fileName, savePassword);
                    }
                    catch
                    {
                        // Any exception inside this block is replaced by one generic "could not
                        // load image" error, so the original cause is not shown.
                        Util.HandleException(new ApplicationException("No se pudo cargar la imagen"));
                    }
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        #endregion

        #region Picture Barra

        private void BtnPictureBarraClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var dialog = new OpenFileDialog { Filter = "Imagenes|*.jpg;*.png;*.jpeg;*.gif" };
                var result = dialog.ShowDialog();

                if (result.HasValue && (bool)result)
                {
                    try
                    {
                        string extension = Path.GetExtension(dialog.FileName).ToLower();

                        if (extension != ".jpg")
                        {
                            Util.ShowWarning("Archivo Inválido", "El archivo seleccionado no es valido");
                            return;
                        }

                        var fi = new FileInfo(dialog.FileName);

                        if (fi.Length > 1024*100)
                        {
                            Util.ShowWarning("Archivo Inválido", string.Format("El archivo superá los {0}Kb", 100));
                            return;
                        }


                        // A local copy is stored under a GUID name in the ArchivosEmail folder
                        // beside the executing assembly and is used only for the preview. If that
                        // folder is missing, File.Copy throws and the inner catch reports the
                        // generic error.
                        string tempPath = Path.Combine(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"ArchivosEmail"), Guid.NewGuid() + ".jpg");
                        File.Copy(dialog.FileName, tempPath);

                        byte[] file;
                        using (var fileStream = File.OpenRead(dialog.FileName))
                        {
                            file = new byte[fileStream.Length];
                            fileStream.Read(file, 0, (int)fileStream.Length);
                        }

                        string fileName = Path.GetFileName(dialog.FileName);
                        string savePassword = Crypto.EncryptString("guardarImagen", 1024, LicenseManager.ReadFirstLineConfig());                     

                        // As with the promo image, an empty return here leaves LogoPath empty, so
                        // validation will ask for a logo.
                        LogoPath = GetImageFromServer(file, fileName, savePassword);
                        // The preview shows the local copy, so it appears even when the server
                        // upload returned an empty path.
                        PreviewImage.Source = GetImage(tempPath);

                    }
                    catch
                    {
                        Util.HandleException(new ApplicationException("No se pudo cargar la imagen"));
                    }
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        #endregion

        #region Crear Campania

        /// <summary>
        /// Sends the campaign to the test address only. ValidarTest requires all fields plus a
        /// valid test email, and CreateListOfEmailToSend(true) makes that address the single entry
        /// in emails.
        /// </summary>
        private void BtnHacerCampaniaClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!ValidarTest()) return;

                var campania = new Campania
                                   {
                                       EmailEnvio = EmailTextBox.Text,
                                       Asunto = SubjectTextBox.Text,
                                       Descripcion = DescriptionTextBox.Text,
                                       PathLogo = LogoPath
                                   };

                // This call must come before SendEmails, because it sets both emails and
                // PathEmailClientes. On failure it has already shown the error, so the handler
                // just returns.
                if (!CreateListOfEmailToSend(true)) return;

                campania.PathEmailClientes = PathEmailClientes;
                campania.PathImage = PromoPath;
                campania.PathEmailHTML = string.Empty;

                // The campaign is recorded before any email goes out, so a send failure afterwards
                // still leaves the record in place.
                orquestador.CrearCampania(campania);

                SendEmails();

                Util.ShowInfo("Envío de Campañía", "La campaña se envio correctamente al email de prueba");

                // Clear empties the text boxes and PromoPath but leaves LogoPath and the preview,
                // so the logo carries over into the next campaign.
                Clear();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
        #endregion

        #region Probar Campania

        /// <summary>
        /// Sends to every subscriber. It only checks the main fields, since no test address is
        /// used, and CreateListOfEmailToSend(false) loads all client and stored addresses into
        /// emails.
        /// </summary>
        private void BtnTesearCampaniaClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!ValidarEstaCompleto()) return;
                var campania = new Campania
                {
                    EmailEnvio = EmailTextBox.Text,
                    Asunto = SubjectTextBox.Text,
                    Descripcion = DescriptionTextBox.Text,
                    PathLogo = LogoPath
                };

                if (!CreateListOfEmailToSend(false)) return;

                campania.PathEmailClientes = PathEmailClientes;
                campania.PathEmailHTML = string.Empty;


                orquestador.CrearCampania(campania);

                SendEmails();

                Util.ShowInfo("Envío de Campañía", "La campaña se envio correctamente a todos los suscriptores");

                Clear();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        #endregion

        #endregion

        #region Metodos

        /// <summary>
        /// Renders the template once and sends one Email per address, using the sender box text as
        /// FriendlyFrom. If a send throws, the remaining addresses are skipped and the caller's
        /// catch runs, so its success message and Clear are skipped too.
        /// </summary>
        private void SendEmails()
        {
            string htmlmessage = GetHTMLMessage();

            foreach (string email  in emails)
            {
                var email1 = new Email { FriendlyFrom = EmailTextBox.Text, HtmlMessage = htmlmessage, AddressesTo = email, Subject = SubjectTextBox.Text };
                EmailHelper.SendEmail(email1);
            }
        }

        private void Clear()
        {
            EmailTextBox.Clear();
            SubjectTextBox.Clear();
            DescriptionTextBox.Clear();
            TestEmailTextBox.Clear();
            PromoPath = string.Empty;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure with a warning. Every failure returns
        /// focus to the sender email box, whichever field was wrong.
        /// </summary>
        private bool ValidarEstaCompleto()
        {

            if(string.IsNullOrEmpty(EmailTextBox.Text))
            {
                Util.ShowWarning("Error de Validación", "Debe Completar Todos los Campos");
                EmailTextBox.Focus();
                return false;
            }

            if (!IsEmail(EmailTextBox.Text))
            {
                Util.ShowWarning("Error de Validación", "El email de envio no es valido");
                EmailTextBox.Focus();
                return false;
            }

            if (string.IsNullOrEmpty(SubjectTextBox.Text))
            {
                Util.ShowWarning("Error de Validación", "Debe Completar Todos los Campos");
                EmailTextBox.Focus();
                return false;
            }

            if (string.IsNullOrEmpty(DescriptionTextBox.Text))
            {
                Util.ShowWarning("Error de Validación", "Debe Completar Todos los Campos");
                EmailTextBox.Focus();
                return false;
            }


            if (string.IsNullOrEmpty(LogoPath))
            {
                Util.ShowWarning("Error de Validación", "Debe Seleccionar Un Logo");
                EmailTextBox.Focus();
                return false;
            }

            if (string.IsNullOrEmpty(PromoPath))
            {
                Util.ShowWarning("Error de Validación", "Debe Seleccionar Una Imagen Para Enviar Por Email");
                EmailTextBox.Focus();
                return false;
            }

            return true;


        }

        /// <summary>
        /// Adds the two test-address checks on top of the full form check; the test address is only
        /// required by the test-send button.
        /// </summary>
        private bool ValidarTest()
        {
            if (!ValidarEstaCompleto()) 
                return false;

            if (string.IsNullOrEmpty(TestEmailTextBox.Text))
            {
                Util.ShowWarning("Error de Validación", "Debe Completar Email De Pruebas");
                EmailTextBox.Focus();
                return false;
            }
            if (!IsEmail(TestEmailTextBox.Text))
            {
                Util.ShowWarning("Error de Validación", "El Email de Prueba no es valido");
                EmailTextBox.Focus();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null for an empty path. new Uri needs an absolute path here, which the GUID temp
        /// path built in BtnPictureBarraClick always is.
        /// </summary>
        private ImageSource GetImage(string imagePath)
        {
            if (!string.IsNullOrEmpty(imagePath))
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(imagePath);
                image.EndInit();
                return image;
            }
            return null;
            
        }
        /// <summary>
        /// When esProduccion is true, only the test address is used, both in the file and in the
        /// emails list. Otherwise the file holds every address joined by "|". Returns false, after
        /// showing the error, when the list or its file could not be made.
        /// </summary>
        private bool CreateListOfEmailToSend(bool esProduccion)
        {
            try
            {

                // In the test case the file holds the single test address. Otherwise it holds the
                // "|"-joined list, and ObtenerPathEmails fills emails as a side effect.
                string email = string.Empty;

                if (esProduccion)
                {
                    email = TestEmailTextBox.Text;
                    emails = new List<string> { email };
                }
                else
                {
                    email = ObtenerPathEmails();
                }

                // A new GUID-named .txt file is made on every call, so each campaign gets its own
                // recipient file and earlier ones are not overwritten.
                string path = Path.Combine(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"ArchivosEmail"), string.Format("Campania_{0}", Guid.NewGuid()) + ".txt");

                StreamWriter sw = File.CreateText(path);

                sw.WriteLine(email);
                sw.Close();

                PathEmailClientes = path;
                return true;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
                return false;
            }
        }
        /// <summary>
        /// Client emails come from OrquestadorClientes with an empty filter, and blank ones are
        /// dropped. Stored campaign emails are then appended without a blank or duplicate check.
        /// The result is kept in the emails field and also returned joined by "|".
        /// </summary>
        private string ObtenerPathEmails()
        {
            long count = 0;
            long countNow = 0;

            var emailsList = new StringBuilder();

            emails = new OrquestadorClientes().ObtenerClientes(string.Empty).Valores.Select(i => i.email).Where(e => !string.IsNullOrWhiteSpace(e)).ToList();
            var saveEmail = new OrquestadorCampania().ObtenerEmails().Select(i => i.Email).ToList();

            emails.AddRange(saveEmail);

            count = emails.Count();

            foreach (string toSave in emails)
            {
                emailsList.Append(toSave);
                // A separator is added except after the last item. For a, b, c (count 3),
                // countNow+1 equals 3 only at c, giving "a|b|c". An empty list gives "".
                if (count != countNow + 1) emailsList.Append("|");
                countNow++;
            }

            return emailsList.ToString();
        }
        private bool IsEmail(string email)
        {
            var regex = new Regex(@"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*");
            return regex.Match(email).Success;
        }

        private string GetHTMLMessage()
        {
            string message;

            string emailTemplate = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase.Replace("file:///", string.Empty));

            const string templatename = @"ArchivosEmail\template.htm";

            using (StreamReader oReader = File.OpenText(Path.Combine(emailTemplate, templatename)))
            {
                // The {#Logo} and {#Promo} placeholders get the server paths, and {#Description}
                // gets the description text inserted as typed.
                message = oReader.ReadToEnd().Replace("{#Logo}", LogoPath).Replace("{#Promo}", PromoPath).Replace("{#Description}", DescriptionTextBox.Text);
            }

            return message;
        }

        /// <summary>
        /// Creates a new service client on each call. Any exception from creating it or from
        /// SaveImage is swallowed and becomes an empty string, which the callers store as an unset
        /// image path.
        /// </summary>
        private string GetImageFromServer(byte[] imagefile, string imageName, string password)
        {
            try
            {
                var securityClient = new SeguridadWS.SecurityServiceClient();
                return securityClient.SaveImage(imagefile, imageName, password);
            }
            catch
            {
                return string.Empty;
            }

            
        }
        #endregion
    }
}
