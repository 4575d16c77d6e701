/*
 * Returns fiscal conditions from the shared model: all of them, or only those whose pais equals
 * the given value.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVex.Entities;

namespace ElleVex.Modelo
{
    public class OrquestadorCondicionFiscal : OrquestadorBase
    {
        public OrquestadorCondicionFiscal()
        {
            Usuario = Global.Usuario;
        }

        public List<CondicionFiscal> GetCondicionesFiscales(string pais = "")
        {
            // A null or empty pais means no filter, so the default argument returns every row.
            if (string.IsNullOrEmpty(pais))
                return GlobalEntities.Modelo.CondicionFiscal.ToList();
            return (from cf in GlobalEntities.Modelo.CondicionFiscal
                    where cf.pais == pais
                    select cf).ToList();
        }
    }
}
