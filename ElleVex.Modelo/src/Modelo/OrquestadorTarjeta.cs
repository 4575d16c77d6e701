/*
 * Reads and maintains payment cards and their per-installment interest rates. Most methods go
 * through the GlobalEntities.Modelo context, while the static seeding methods run raw SQL over
 * GlobalEntities.Connection with Dapper. Every card is meant to carry installment rows 1 to 36. A
 * null interest marks an installment as not offered, which is the meaning
 * ObtenerCuotasDisponiblesPorTarjeta relies on. Rates travel to and from the UI as 36
 * culture-formatted strings with a " %" suffix: Traducir(Tarjeta) produces them and
 * ActualizarInteresCuota parses them back.
 */
namespace ElleVex.Modelo {
    using BaseLibrary;
    using ElleVex.Entities;
    using ElleVex.Modelo;
    using ElleVex.Entities.ValueObjects;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection.Emit;
    using Dapper;

    public class OrquestadorTarjeta
    {
        /// <summary>
        /// Credit cards are listed whether enabled or not, ordered by id. Any exception is caught
        /// and returned inside the result with the error flag set, so it is not thrown.
        /// </summary>
        public ResultadoOperacionGenerica<List<Tarjeta>> ObtenerTodasTarjetasCredito() {
            try {
                List<Tarjeta> datos = GlobalEntities.Modelo.Tarjeta.Where(f => f.esCredito).OrderBy(f => f.id).ToList();
                return new ResultadoOperacionGenerica<List<Tarjeta>>("Las tarjetas de crédito se han obtenido correctamente", datos);
            } catch(Exception exception) {
                return new ResultadoOperacionGenerica<List<Tarjeta>>(true, "No se han podido obtener las tarjetas de crédito.", exception);
            }
        }

        /// <summary>
        /// Returns null when no card has this id, and SingleOrDefault throws if more than one does.
        /// </summary>
        public Tarjeta ObtenerTarjetaById(int idTarjeta) {
            return GlobalEntities.Modelo.Tarjeta.Where(t=>t.id==idTarjeta).SingleOrDefault();
        }

        public ResultadoOperacionGenerica<List<Tarjeta>> ObtenerTarjetasDebito() {
            try {
                // Unlike the credit list, debit cards are limited to enabled ones.
                List<Tarjeta> datos = GlobalEntities.Modelo.Tarjeta.Where(f => !f.esCredito && f.Habilitada).OrderBy(f => f.id).ToList();
                return new ResultadoOperacionGenerica<List<Tarjeta>>("Las tarjetas de débito se han obtenido correctamente", datos);
            } catch(Exception exception) {
                return new ResultadoOperacionGenerica<List<Tarjeta>>(true, "No se han podido obtener las tarjetas de débito.", exception);
            }
        }

        public IEnumerable<int> ObtenerCuotasDisponiblesPorTarjeta(int idTarjeta) {
            IList<int> cuotas = new List<int>();
            // Installments with a null interest are excluded. A card fresh from AgregarTarjeta
            // therefore offers only installment 1 until more rates are set. A card with no rows
            // yields an empty list.
            IQueryable<CuotaTarjeta> cuotasTarjeta = GlobalEntities.Modelo.CuotaTarjeta.Where(ct => ct.idTarjeta == idTarjeta && ct.interes.HasValue);
            if(cuotasTarjeta.Any()) {
                cuotasTarjeta.ToList().ForEach(ct => cuotas.Add(ct.cuota));
            }

            return cuotas;
        }

        /// <summary>
        /// Obtiene el interés para una determinada cuota según la tarjeta indicada.
        /// </summary>
        /// <param name="cuota">Número de cuota a investigar.</param>
        /// <param name="idTarjeta">Id de la tarjeta seleccionada.</param>
        /// <returns>Devuelve el interes de la tarjeta.</returns>
        public decimal ObtenerInteresPorCuota(int cuota, int idTarjeta) {
            // When the card has no row for that installment the result is 0. More than one
            // matching row makes SingleOrDefault throw.
            IQueryable<CuotaTarjeta> cuotasTarjeta = GlobalEntities.Modelo.CuotaTarjeta.Where(ct => ct.idTarjeta == idTarjeta && ct.cuota == cuota);
            if(cuotasTarjeta.Any()) {
                return cuotasTarjeta.SingleOrDefault().interes.Value;
            }
            return 0;
        }
        /// <summary>
        /// Only name, credit flag and enabled flag come from the VO. The loop attaches 36
        /// installments: i=0 gives installment 1 with interest 0, and i=1..35 give installments 2
        /// to 36 with a null interest, which means "not offered".
        /// </summary>
        public void AgregarTarjeta(TarjetaVO tjVO) {
            Tarjeta t = Traducir(tjVO);
            for(int i = 0; i < 36; i++) {
                t.CuotaTarjeta.Add(new CuotaTarjeta() { cuota = i + 1, interes = (i == 0) ? 0 : (decimal?)null });
            }
            GlobalEntities.Modelo.Tarjeta.AddObject(t);
            // One SaveChanges persists the new card together with the rows added to its
            // CuotaTarjeta collection.
            GlobalEntities.SaveChanges();
        }
        /// <summary>
        /// For each VO, the method loads the card with its installments and copies the enabled
        /// flag. It then walks the 36 rate strings and parses only those whose text differs from
        /// the stored value. VOs whose card id is not found are skipped.
        /// </summary>
        public void ActualizarInteresCuota(IEnumerable<TarjetaVO> tarjetas) {
            foreach(TarjetaVO ct in tarjetas) {
                Tarjeta og = GlobalEntities.Modelo.Tarjeta.Include("CuotaTarjeta").Where(t => t.id == ct.IdTarjeta).FirstOrDefault();
                if(og != null) {
                    og.Habilitada = ct.EsHabilitada;
                    // If no rates were sent or the card has no rows, only the enabled flag is
                    // saved before moving on to the next card.
                    if(ct.InteresesCuotas == null || !ct.InteresesCuotas.Any() || og.CuotaTarjeta == null || !og.CuotaTarjeta.Any()) {
                        GlobalEntities.SaveChanges();
                        continue;
                    }
                    // Index c maps to installment c+1. InteresesCuotas needs at least 36 entries,
                    // and the card needs rows 1 to 36.
                    for(int c = 0; c < 36; c++) {
                        // The comparison is on text. A null stored rate prints as "" and so
                        // matches an empty input, while a formatted value such as "3.00 %" never
                        // equals a number's ToString and is parsed again.
                        if(og.CuotaTarjeta.Where(c2 => c2.cuota == (c + 1)).SingleOrDefault().interes.ToString() == ct.InteresesCuotas[c])
                            continue;
                        CuotaTarjeta cuota = GlobalEntities.Modelo.CuotaTarjeta.Where(c3 => c3.cuota == (c + 1) && c3.idTarjeta == og.id).SingleOrDefault();
                        // An empty input string leaves the stored rate unchanged; it does not
                        // clear it.
                        if(cuota != null && !string.IsNullOrEmpty(ct.InteresesCuotas[c])) {
                            // The '%' is stripped and the number parsed with the current culture.
                            // For example, "12,5 %" under a comma-decimal culture becomes 12.5,
                            // and the trailing space is accepted. Non-numeric text throws, and
                            // this call's remaining pending edits are not saved.
                            cuota.interes = decimal.Parse(ct.InteresesCuotas[c].Replace("%", ""));
                        }
                    }
                }
            }
            // A single SaveChanges commits all rate edits gathered across the cards.
            GlobalEntities.SaveChanges();
        }

        public bool ExisteTarjetaConEstosDatos(TarjetaVO tjVO) {
            // Matches on both name and credit flag, so the same name may exist once as credit and
            // once as debit.
            return GlobalEntities.Modelo.Tarjeta.Where(t => t.nombre == tjVO.NombreTarjeta && t.esCredito == tjVO.Escredito).Any();
        }

        #region Métodos de traducción
        private Tarjeta Traducir(TarjetaVO tarjetaVO) {
            // Id and rates are not copied; the installment rows are added by AgregarTarjeta.
            Tarjeta tarjeta = new Tarjeta() {
                nombre = tarjetaVO.NombreTarjeta,
                esCredito = tarjetaVO.Escredito,
                Habilitada = tarjetaVO.EsHabilitada
            };

            return tarjeta;
        }

        private TarjetaVO Traducir(Tarjeta tarjeta) {
            // Position i of InteresesCuotas holds installment i+1. Installments with no row or a
            // null interest stay null in the array, and a card with no rows leaves the array
            // itself unset.
            TarjetaVO TarjVO = new TarjetaVO() {
                IdTarjeta = tarjeta.id,
                NombreTarjeta = tarjeta.nombre,
                Escredito = tarjeta.esCredito,
                EsHabilitada = tarjeta.Habilitada
            };
            if(tarjeta.CuotaTarjeta.Any()) {
                TarjVO.InteresesCuotas = new string[36];
                for(int i = 0; i < 36; i++) {
                    IEnumerable<CuotaTarjeta> query = tarjeta.CuotaTarjeta.Where(t => t.cuota == (i + 1));
                    if(query.Any()) {
                        if(query.SingleOrDefault().interes.HasValue) {
                            // Rounding to four decimals keeps at most four digits after the
                            // separator in the text.
                            string interes = (query.SingleOrDefault().interes == null) ? string.Empty : Math.Round(query.SingleOrDefault().interes.Value, 4).ToString();
                            // The separator test and the suffix follow the current culture, the
                            // same one ActualizarInteresCuota parses with.
                            string sep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                            if(interes.Contains(sep)) {
                                TarjVO.InteresesCuotas[i] = string.Format("{0} %", interes);
                            }
                            else {
                                // Whole numbers gain the separator and "00". With '.' as
                                // separator, 3 becomes "3.00 %", while 2.5 is shown as "2.5 %".
                                TarjVO.InteresesCuotas[i] = string.Format("{0}{1}00 %", interes, sep);
                            }
                        }
                    }
                }
            }
            return TarjVO;
        }
        #endregion


        public Tarjeta ObtenerTarjetaByLote(string numeroLote) {
            // Takes the first payment with that batch number; no match returns null.
            var pago = GlobalEntities.Modelo.Pago.Where(p => p.numeroLote == numeroLote).FirstOrDefault();
            return pago == null ? null : pago.Tarjeta;
        }

        /// <summary>
        /// Seeds a fixed set of card names, then bank 999, then fills missing installment rows. The
        /// whole card batch is gated on one name: if that name exists nothing is inserted, and if
        /// it is missing every name is inserted again, even ones already present.
        /// </summary>
        public static void InsertarTarjetasShopping()
        {
            bool exist = false;
            using (var cn = GlobalEntities.Connection)
            {
                cn.Open();
                // FirstOrDefault yields 0 when no row matches, and 0 is read as "absent".
                exist = cn.Query<int>("SELECT ID FROM TARJETA WHERE NOMBRE = 'C&A PRIVATE LABEL'").FirstOrDefault() != 0;
                cn.Close();
            }

            if (!exist)
            {
                // Each insert is a separate call, and none of them adds installment rows. Those
                // rows come from ValidarCuotasTarjetas at the end.
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('ARGENCARD', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('ARGENTA', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('C&A PRIVATE LABEL', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('CABAL', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('CABAL DEBITO (24 HORAS)', 0, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('CARTA AUTO', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('CARTA FRANCA', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('CASTILLO', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('CENCOSUD', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('CLIPPER', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('CREDENTIAL', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('CREDIAL', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('CREDICASH', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('CREDICRED', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('CREDIMAS', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('CRM FALABELLA', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('DATA 2000', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('DINNERS', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('ELEBAR', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('EMPRESUR', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('FAVACARD', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('FEDIL', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('ITALCRED', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('KADICARD', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('LIDER', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('TARJETA CONFIABLE', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('MAESTRO', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('MAS', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('MIRA', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('NATIVA', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('NEVADA', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('NEXO', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('NOVACASH', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('OKEY GROUP', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('PRIMICIA', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('PROVENCRED', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('SALTCARD', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('SALTO 96', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('SHOPPING CASH', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('SOL', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('SUCREDITO', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('TARJETA AZUL', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('TARJETA MENDOZA PLAZA SHOPPING', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('TARJETA MUSIMUNDO', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('TARJETA NARANJA PLAN ZETA', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('TARJETA PLATINO', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('GIFTCARD APSA', 1, 1)");
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO TARJETA (NOMBRE, ESCREDITO, HABILITADA) VALUES ('GIFTCARD OTROS', 1, 1)");
            }

            using (var cn = GlobalEntities.Connection)
            {
                cn.Open();
                // The same absent-equals-0 check decides whether bank 999 must be inserted.
                exist = cn.Query<int>("SELECT ID FROM BANCO WHERE ID = 999").FirstOrDefault() != 0;
                cn.Close();
            }

            if (!exist)
            {
                OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO BANCO (ID, NOMBRE) VALUES (999, 'ALTOCHECKS')");
            }

            // Metodo para Validar Tarjetas con cuotabancaria Nulas
            ValidarCuotasTarjetas();
        }

        /// <summary>
        /// Gives every card that has no installment rows at all the installments 1 to 36 at
        /// interest 0, so all 36 count as offered, unlike after AgregarTarjeta. Cards with only
        /// some rows are left as they are.
        /// </summary>
        public static void ValidarCuotasTarjetas()
        {
            using (var cn = GlobalEntities.Connection)
            {
                cn.Open();

                // Dapper buffers results by default, so the ids are fully read before the same
                // connection runs the inserts below.
                IEnumerable<int> tarjetasSinCuotas = cn.Query<int>("select id from tarjeta where id not in (select idtarjeta from cuotatarjeta)");

                foreach(int IdTarjeta in tarjetasSinCuotas)
                {
                    for(int i=1; i <= 36; i++)
                    {
                        // Issues one INSERT per installment. For a card with id 7 that means 36
                        // statements with installment numbers 1 through 36.
                        cn.Execute(string.Format("insert into cuotatarjeta (idtarjeta, cuota, interes) values ({0},{1}, 0)",IdTarjeta, i));
                    }
                }

                cn.Close();
            }
        }

    }
}
