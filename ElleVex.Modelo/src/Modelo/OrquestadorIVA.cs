/*
 * Reads VAT rates from the entity model, optionally limited to one country, and narrows them to
 * the 21 rate when the cached configuration forbids any other rate. The list, or any exception, is
 * wrapped in a generic operation result rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseLibrary;
using ElleVex.Entities;
using System.Data;
using ElleVex.Entities.ValueObjects;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.Data.Entity;
using ICSharpCode.SharpZipLib.Zip;
namespace ElleVex.Modelo
{
    /// <summary>
    /// Clase orquestadora para la administracion de tipos de iva.
    /// </summary>
    public class OrquestadorIVA : OrquestadorBase
    {
        /// <summary>
        /// Obtiene la lista de IVA
        /// </summary>
        /// <returns></returns>
        public ResultadoOperacionGenerica<List<Iva>> ListarIva(string pais = "")
        {
            try
            {
                // A null or empty pais returns every row; otherwise only rows whose pais matches
                // exactly. The 21 filter runs in memory after the query, on top of the country
                // filter.
                List<Iva> ivaList = null;
                //Obtenemos los iva
                if (string.IsNullOrEmpty(pais))
                    ivaList = GlobalEntities.Modelo.Iva.Select(p => p).ToList();
                else
                    ivaList = GlobalEntities.Modelo.Iva.Where(p => p.pais == pais).ToList();

                //Se los filtra correspondientemente
                if (Cache.Configuraciones.NoPermiteIVADistinto21)
                    ivaList = ivaList.Where(v => v.valor == 21).ToList();
                return new ResultadoOperacionGenerica<List<Iva>>("Los valores de Iva se han obtenido correctamente.", ivaList);
            }
            catch (Exception ex)
            {
                // The exception is logged and also carried in the error result.
                BaseUtil.LogException(ex);
                return new ResultadoOperacionGenerica<List<Iva>>(true, "No se han podido obtener los valores de Iva.", ex);
            }
        }
    }
}
