/*
 * Branch descriptor whose display names are built from Id and an optional stored name, plus
 * TranSuc, a plain record of identifier, line, file and finished flag.
 */
namespace ElleVex.Modelo
{
    public class Sucursal
    {
        public int Id { get; set; }

        /// <summary>The branch number as MELIVentas' branch combo takes it (SelectedValuePath).</summary>
        public int IdSucursal
        {
            get { return Id; }
        }
        public string Carpeta { get; set; }

        string _nombreSucursal;
        public string NombreSucursal
        {
            // With stored name "Centro" and Id 3 this gives "3 Centro"; a null or empty name falls
            // back to Nombre, "Sucursal 3".
            get {
                if (!string.IsNullOrEmpty(_nombreSucursal))
                    return string.Format("{0} {1}", Id, _nombreSucursal);
                else
                    return this.Nombre;
            }
            set { _nombreSucursal = value; }
        }

        public string Nombre
        {
            get { return string.Format("Sucursal {0}", Id); }
        }

        public string NombreSinId
        {
            // Shares _nombreSucursal with NombreSucursal, so setting either one changes both;
            // without a name it also returns "Sucursal 3".
            get
            {
                if (!string.IsNullOrEmpty(_nombreSucursal))
                    return _nombreSucursal;
                else
                    return this.Nombre;
            }
            set { _nombreSucursal = value; }
        }

        public bool Habilitada { get; set; }

        public string nroSucursal
        {
            get { return Id.ToString(); }
        }
    }

    public class TranSuc
    {
        public string identificador { get; set; }
        public int linea { get; set; }
        public string archivo { get; set; }
        public bool finalizado { get; set; }
    }
}
