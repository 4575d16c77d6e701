using System.Linq;

namespace ElleVex.Entities
{
    public partial class Usuario
    {
        /// <summary>
        /// The user's highest role (roles rise with their id); null without roles.
        /// </summary>
        public Rol RolPrincipal
        {
            get
            {
                return this.Roles.Where(r => r.Rol != null).Select(r => r.Rol).OrderByDescending(r => r.id).FirstOrDefault();
            }
        }
    }
}
