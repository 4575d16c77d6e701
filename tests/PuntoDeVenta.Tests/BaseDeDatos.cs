using System;
using System.IO;
using System.Text.RegularExpressions;
using BaseLibrary;
using ElleVex.Entities;
using Xunit;

namespace PuntoDeVenta.Tests
{
    [CollectionDefinition("BaseDeDatos")]
    public class BaseDeDatosColeccion : ICollectionFixture<BaseDeDatos> { }

    /// <summary>
    /// A local database made from the schema that ships with the model, through the SQL Compact
    /// stand-in, with BaseUtil and GlobalEntities pointed at it as the programs point them.
    /// </summary>
    public class BaseDeDatos : IDisposable
    {
        public readonly string Archivo = Path.Combine(Path.GetTempPath(), "PuntoDeVenta.Tests",
            System.Diagnostics.Process.GetCurrentProcess().Id.ToString(), "Datos_v2.sdf");

        public BaseDeDatos()
        {
            Reiniciar();
        }

        /// <summary>
        /// A new empty database from the schema, in Archivo or in the file given; the model reads
        /// it from now on.
        /// </summary>
        public void Reiniciar(string archivo = null)
        {
            GlobalEntities.Close();
            archivo = archivo ?? Archivo;
            Directory.CreateDirectory(Path.GetDirectoryName(archivo));
            File.Delete(archivo);
            BaseUtil.DataDirectory = archivo;
            string esquema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PuntoDeVentaModel.sql"));
            using (var conexion = GlobalEntities.Connection)
            {
                conexion.Open();
                foreach (string sentencia in Regex.Split(esquema, @"^GO\s*$", RegexOptions.Multiline))
                {
                    if (sentencia.Trim().Length == 0)
                        continue;
                    var comando = conexion.CreateCommand();
                    comando.CommandText = sentencia;
                    comando.ExecuteNonQuery();
                }
            }
            GlobalEntities.RefreshModel();
        }

        public void Dispose()
        {
            GlobalEntities.Close();
        }
    }
}
