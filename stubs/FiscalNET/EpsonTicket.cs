// Stand-in for FiscalNET.EpsonTicket (the driver's Epson command set, not served by any
// registry): each command goes to the recording DriverFiscal as "@NAME|field|field...".
using System;
using System.Globalization;

namespace FiscalNET
{
    public class EpsonTicket : DriverFiscal
    {
        private int Enviar(string comando, params object[] campos)
        {
            string texto = "@" + comando;
            foreach (object campo in campos)
            {
                texto += "|" + Convert.ToString(campo, CultureInfo.InvariantCulture);
            }
            return IF_WRITE(texto);
        }

        public int SINCRO() { return Enviar("SINCRO"); }

        public int ESTADO(string tipo) { return Enviar("ESTADO", tipo); }

        public int PONEENCABEZADO(int linea, string texto) { return Enviar("PONEENCABEZADO", linea, texto); }

        public int NOFISABRE() { return Enviar("NOFISABRE"); }

        public int NOFISITEM(string texto) { return Enviar("NOFISITEM", texto); }

        public int NOFISCIERRA(string corte) { return Enviar("NOFISCIERRA", corte); }

        public int FACTABRE(string tipoDocumento, string tipoSalida, string letra, string copias, string formulario,
            string tamanioCaracteres, string ivaEmisor, string ivaComprador, string nombreL1, string nombreL2,
            string tipoDocComprador, string numeroDocComprador, string bienDeUso, string domicilioL1, string domicilioL2,
            string domicilioL3, string remitoL1, string remitoL2, string tipoTabla)
        {
            return Enviar("FACTABRE", tipoDocumento, tipoSalida, letra, copias, formulario, tamanioCaracteres, ivaEmisor,
                ivaComprador, nombreL1, nombreL2, tipoDocComprador, numeroDocComprador, bienDeUso, domicilioL1, domicilioL2,
                domicilioL3, remitoL1, remitoL2, tipoTabla);
        }

        public int FACTITEM(string descripcion, double cantidad, double precio, double alicuotaIva, string operacion,
            short bultos, double tasaAjuste, string descripcionL1, string descripcionL2, string descripcionL3,
            double acrecentamiento, double impuestosInternos)
        {
            return Enviar("FACTITEM", descripcion, cantidad, precio, alicuotaIva, operacion, bultos, tasaAjuste,
                descripcionL1, descripcionL2, descripcionL3, acrecentamiento, impuestosInternos);
        }

        public int FACTPERCEP(string descripcion, string tipo, double monto) { return Enviar("FACTPERCEP", descripcion, tipo, monto); }

        public int FACTPAGO(string descripcion, double monto, string operacion) { return Enviar("FACTPAGO", descripcion, monto, operacion); }

        public int FACTCIERRA(string tipoDocumento, string letra, string texto) { return Enviar("FACTCIERRA", tipoDocumento, letra, texto); }

        public int FACTCANCEL() { return Enviar("FACTCANCEL"); }

        public int CIERREX() { return Enviar("CIERREX"); }

        public int CIERREZ() { return Enviar("CIERREZ"); }

        public int AUDITORIAF(string desde, string hasta, string tipo) { return Enviar("AUDITORIAF", desde, hasta, tipo); }

        public int AUDITORIAZ(short desde, short hasta, string tipo) { return Enviar("AUDITORIAZ", desde, hasta, tipo); }
    }
}
