/*
 * Holds one product's daily requirement, safety stock and current stock, and turns them into
 * reorder quantities for a given number of days. The mapped scalars go through
 * ReportPropertyChanging/ReportPropertyChanged so the object context tracks each change. The 7, 10
 * and 15-day properties and SetPromedioXDias all send a ceiling-rounded requirement to
 * RestarStockActual. That method offsets the requirement by the current stock per day and adds the
 * safety stock. LoadFromProducto copies only descriptive fields from a Producto, so the numeric
 * fields must be set separately, for example through CreateProductoStockSeguridad.
 */
using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;

namespace ElleVex.Entities
{
    [Serializable]
    [EdmEntityType(NamespaceName = "PuntoDeVentaModel", Name = "ProductoStockSeguridad")]
    [DataContract(IsReference = true)]
    public class ProductoStockSeguridad : EntityObject
    {
        #region Primitive Properties
        private int _id;
        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        [DataMember]
        public int id
        {
            get
            {
                return _id;
            }
            set
            {
                // Only the key setter compares before writing: assigning the value it already
                // holds raises no change notifications. The other setters report a change on every
                // assignment, even an equal one.
                if (_id != value)
                {
                    this.ReportPropertyChanging("id");
                    _id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("id");
                }
            }
        }

        private int _idProducto;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public int idProducto
        {
            get
            {
                return _idProducto;
            }
            set
            {
                this.ReportPropertyChanging("idProducto");
                // The int overload of SetValidValue has no null case, so a plain value passes
                // through unchanged.
                _idProducto = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("idProducto");
            }
        }

        private decimal _promedio;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public decimal promedio
        {
            get
            {
                return _promedio;
            }
            set
            {
                this.ReportPropertyChanging("promedio");
                // promedio is stored and tracked, but none of the stock calculations in this class
                // read it.
                _promedio = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("promedio");
            }
        }

        private decimal _stockSeguridad;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public decimal stockSeguridad
        {
            get
            {
                return _stockSeguridad;
            }
            set
            {
                this.ReportPropertyChanging("stockSeguridad");
                _stockSeguridad = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("stockSeguridad");
            }
        }

        private string _codigo;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public string codigo
        {
            get
            {
                return _codigo;
            }
            set
            {
                this.ReportPropertyChanging("codigo");
                // Passing false makes SetValidValue throw ConstraintException on null, so codigo,
                // descripcion and categoria can never hold null. A Producto with a null codigo or
                // descripcion therefore makes LoadFromProducto throw partway through.
                _codigo = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("codigo");
            }
        }

        private string _descripcion;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public string descripcion
        {
            get
            {
                return _descripcion;
            }
            set
            {
                this.ReportPropertyChanging("descripcion");
                _descripcion = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("descripcion");
            }
        }

        private string _categoria;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public string categoria
        {
            get
            {
                return _categoria;
            }
            set
            {
                this.ReportPropertyChanging("categoria");
                _categoria = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("categoria");
            }
        }

        private decimal _stockNecesarioPorDia;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public decimal stockNecesarioPorDia
        {
            get
            {
                // Daily requirement that each StockPromedio property multiplies by its day count
                // before rounding up.
                return _stockNecesarioPorDia;
            }
            set
            {
                this.ReportPropertyChanging("stockNecesarioPorDia");
                _stockNecesarioPorDia = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("stockNecesarioPorDia");
            }
        }

        /// <summary>
        /// The only nullable numeric field. RestarStockActual treats null the same as zero or
        /// negative stock.
        /// </summary>
        private Nullable<decimal> _stockActual;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public Nullable<decimal> stockActual
        {
            get
            {
                return _stockActual;
            }
            set
            {
                this.ReportPropertyChanging("stockActual");
                _stockActual = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("stockActual");
            }
        }
        #endregion
        #region Simple Properties

        /// <summary>
        /// Returns the quantity to order for cantDias days, given necesario (the requirement
        /// already rounded up for those days). If stockActual is null or not positive, it returns
        /// necesario unchanged, without stockSeguridad. Otherwise it subtracts stockActual /
        /// cantDias. A negative result becomes 0; otherwise stockSeguridad is added. Example with
        /// stockNecesarioPorDia 2.3 and stockSeguridad 5: necesario for 7 days is 17. Stock 14
        /// gives 17 - 2 = 15, so the result is 20. Stock 140 gives 17 - 20 = -3, so the result is
        /// 0. Null stock gives 17.
        /// </summary>
        private decimal RestarStockActual( decimal necesario, int cantDias )
        {
            if ( stockActual.GetValueOrDefault() <= 0 )
                return necesario;

            // Division happens only when stock is positive, so cantDias 0 throws
            // DivideByZeroException only in that case. With no stock, zero days simply return
            // necesario.
            var total = necesario - stockActual.Value / cantDias;
            // An exact zero falls through and still returns stockSeguridad. Only a strictly
            // negative difference is clamped.
            if ( total < 0 )
                return 0;

            return stockSeguridad + total;
        }

        public decimal StockPromedio7Dias
        {
            // Math.Ceiling rounds the requirement up before the stock offset: 2.3 per day over 7
            // days is 16.1, which becomes 17.
            get { return RestarStockActual( Math.Ceiling( stockNecesarioPorDia * 7 ), 7 ); }
        }

        public decimal StockPromedio10Dias
        {
            get { return RestarStockActual( Math.Ceiling( stockNecesarioPorDia * 10 ), 10 ); }
        }

        public decimal StockPromedio15Dias
        {
            get { return RestarStockActual( Math.Ceiling( stockNecesarioPorDia * 15 ), 15 ); }
        }

        /// <summary>
        /// Has no EdmScalarProperty or DataMember, so it is neither mapped, change-tracked nor
        /// data-contract serialized. It stays 0 until SetPromedioXDias runs.
        /// </summary>
        public decimal StockPromedioXDias { get; set; }

        public void SetPromedioXDias( int cantidadDias )
        {
            // Stores a snapshot. Later changes to stockActual or stockNecesarioPorDia are not
            // reflected until this is called again.
            StockPromedioXDias = RestarStockActual( Math.Ceiling( stockNecesarioPorDia * cantidadDias ), cantidadDias );
        }

        /// <summary>
        /// Dereferences prod and fills only the descriptive fields and idProducto. id, promedio,
        /// stockSeguridad, stockNecesarioPorDia and stockActual stay as they were.
        /// </summary>
        public void LoadFromProducto( Producto prod )
        {
            // A product without a category gets the literal "(sin categoría)", which also keeps
            // the non-nullable categoria from receiving null.
            categoria = prod.Categoria != null ? prod.Categoria.descripcion : "(sin categoría)";
            codigo = prod.codigo;
            descripcion = prod.descripcion;
            idProducto = prod.id;
        }
        #endregion

        #region Factory Method

        /// <summary>
        /// Create a new ProductoStockSeguridad object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        public static ProductoStockSeguridad CreateProductoStockSeguridad( int id, int idProducto, decimal promedio, decimal stockSeguridad, string codigo, string descripcion, string categoria, decimal stockNecesarioPorDia )
        {
            // The object initializer runs each property setter, so the null checks on the strings
            // apply here. stockActual is not a parameter and stays null, which makes every
            // StockPromedio return its rounded requirement unchanged until it is set.
            return new ProductoStockSeguridad
            {
                id = id,
                idProducto = idProducto,
                promedio = promedio,
                stockSeguridad = stockSeguridad,
                codigo = codigo,
                descripcion = descripcion,
                categoria = categoria,
                stockNecesarioPorDia = stockNecesarioPorDia
            };
        }
        #endregion
    }
}
