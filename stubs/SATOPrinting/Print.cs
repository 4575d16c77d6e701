// Stand-in for SATOPrinting.Print (the SATO label printer driver): loads a label template (.prn),
// replaces its placeholders and records each label job instead of sending it to the printer.
using System;
using System.Collections.Generic;
using System.IO;

namespace SATOPrinting
{
    /// <summary>A label job as it would have reached the printer.</summary>
    public class TrabajoSATO
    {
        public string Impresora { get; set; }

        public string ArchivoEtiqueta { get; set; }

        public string Contenido { get; set; }
    }

    public class Print
    {
        private static readonly List<TrabajoSATO> _enviados = new List<TrabajoSATO>();

        private string _impresora;
        private string _archivo;
        private string _contenido;

        /// <summary>Every label job printed in this process, oldest first.</summary>
        public static IList<TrabajoSATO> Enviados
        {
            get { lock (_enviados) return _enviados.ToArray(); }
        }

        public static void LimpiarEnviados()
        {
            lock (_enviados) _enviados.Clear();
        }

        public int ErrorNumero { get; private set; }

        public string ErrorDescripcion { get; private set; }

        /// <summary>
        /// Loads the template for the printer; 1 when ready. Errors: 101 no printer named, 103 no
        /// template file.
        /// </summary>
        public int Iniciar(string archivoEtiqueta, string impresora)
        {
            ErrorNumero = 0;
            ErrorDescripcion = string.Empty;
            if (string.IsNullOrEmpty(impresora))
                return Error(101, "Impresora no encontrada");
            if (string.IsNullOrEmpty(archivoEtiqueta) || !File.Exists(archivoEtiqueta))
                return Error(103, "Etiqueta no encontrada");
            _impresora = impresora;
            _archivo = archivoEtiqueta;
            _contenido = File.ReadAllText(archivoEtiqueta);
            return 1;
        }

        public void ReemplazarValores(string buscar, string reemplazo)
        {
            if (_contenido != null && !string.IsNullOrEmpty(buscar))
                _contenido = _contenido.Replace(buscar, reemplazo ?? string.Empty);
        }

        /// <summary>Sends the filled template; 1 when sent, 102 when Iniciar did not succeed.</summary>
        public int PrintLabel()
        {
            if (_contenido == null)
                return Error(102, "La etiqueta no fue iniciada");
            lock (_enviados) _enviados.Add(new TrabajoSATO { Impresora = _impresora, ArchivoEtiqueta = _archivo, Contenido = _contenido });
            return 1;
        }

        private int Error(int numero, string descripcion)
        {
            ErrorNumero = numero;
            ErrorDescripcion = descripcion;
            return 0;
        }
    }
}
