namespace ElleVex.Modelo
{
    using ElleVex.Entities;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// E-mail campaigns and the addresses customers leave at the till to receive them.
    /// </summary>
    public class OrquestadorCampania : OrquestadorBase
    {
        public OrquestadorCampania()
        {
            this.Usuario = Global.Usuario;
        }

        public void CrearCampania(Campania campania)
        {
            GlobalEntities.Modelo.AddToCampania(campania);
            GlobalEntities.SaveChanges();
        }

        /// <summary>An address already stored (compared without case or spaces) is not added twice.</summary>
        public void AgregarEmailParaCampania(EmailCampania email)
        {
            string direccion = email.Email.Trim().ToLower();
            if (GlobalEntities.Modelo.EmailCampania.Any(e => e.Email.Trim().ToLower() == direccion))
                return;
            GlobalEntities.Modelo.AddToEmailCampania(email);
            GlobalEntities.SaveChanges();
        }

        public List<EmailCampania> ObtenerEmails()
        {
            return GlobalEntities.Modelo.EmailCampania.ToList();
        }
    }
}
