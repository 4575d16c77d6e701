/*
 * Holds a fixed table of AlicuotaTipoFactura entries, built once in the static constructor, plus a
 * nullable date that starts with no value. Entries are grouped by type ids 7, 10, 15, 20 and 30.
 * Types 20 and 30 each hold more than one VAT rate, and IvaEx appears under both 20 and 30 with
 * different names but the same short name.
 */
using BaseLibrary;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using ElleVex.Modelo.Entities.ValueObjects;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Management;
using System.Web.Script.Serialization;

namespace ElleVex.Facturacion
{
    public static class TipoFacturacion
    {
        private static DateTime? fecha;

        /// <summary>
        /// The list order is the declaration order below, and the same list instance is shared by
        /// every caller.
        /// </summary>
        private static List<AlicuotaTipoFactura> alicuotas;

        static TipoFacturacion()
        {
            fecha = new DateTime?();
            alicuotas = new List<AlicuotaTipoFactura>
    {
      new AlicuotaTipoFactura
      {
        // Each entry sets a rate, a type id and names. The IvaNrtOi and IvaNg entries set no
        // NombreAbreviado, so it stays null there.
        Alicuota = FacturaAlicuota.Iva0,
        IdTipoFactura = 7,
        Nombre = p.hu(1172088392),
        NombreAbreviado = p.hu(1172088416)
      },
      new AlicuotaTipoFactura
      {
        Alicuota = FacturaAlicuota.Iva105,
        IdTipoFactura = 10,
        Nombre = p.hu(1172088323),
        NombreAbreviado = p.hu(1172088795)
      },
      new AlicuotaTipoFactura
      {
        Alicuota = FacturaAlicuota.Iva21,
        IdTipoFactura = 20,
        Nombre = p.hu(1172088822),
        NombreAbreviado = p.hu(1172088718)
      },
      new AlicuotaTipoFactura
      {
        Alicuota = FacturaAlicuota.Iva27,
        IdTipoFactura = 15,
        Nombre = p.hu(1172088745),
        NombreAbreviado = p.hu(1172088640)
      },
      new AlicuotaTipoFactura
      {
        Alicuota = FacturaAlicuota.IvaEx,
        IdTipoFactura = 20,
        Nombre = p.hu(1172088674),
        NombreAbreviado = p.hu(1172088633)
      },
      new AlicuotaTipoFactura
      {
        Alicuota = FacturaAlicuota.IvaEx,
        IdTipoFactura = 30,
        Nombre = p.hu(1172088027),
        NombreAbreviado = p.hu(1172088633)
      },
      new AlicuotaTipoFactura
      {
        Alicuota = FacturaAlicuota.IvaNrtOi,
        IdTipoFactura = 30,
        Nombre = p.hu(1172088051)
      },
      new AlicuotaTipoFactura
      {
        Alicuota = FacturaAlicuota.IvaNg,
        IdTipoFactura = 30,
        Nombre = p.hu(1172087961)
      }
    };
        }
    }

}
