/*
 * Returns provinces from the shared model: all of them when pais is null or empty, otherwise only
 * those with a matching pais.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVex.Entities;

namespace ElleVex.Modelo
{
    public class OrquestadorProvincias : OrquestadorBase
    {
        public OrquestadorProvincias()
        {
            Usuario = Global.Usuario;
        }

        public List<Provincia> GetProvincias(string pais="")
        {
            if (string.IsNullOrEmpty(pais))
                return GlobalEntities.Modelo.Provincia.ToList();
            return (from p in GlobalEntities.Modelo.Provincia
                    where p.pais == pais
                    select p).ToList();
        }
    }
}
