// Stand-in for System.Data.SqlServerCe.SqlCeDataReader (SQL Server Compact 4.0, not served by any
// registry): the rows of the SQLite reader, each value typed as SQL Server Compact types it, by the
// column's declared store type (int -> Int32, money -> Decimal, bit -> Boolean, ...; a REAL value of
// no declared type, money arithmetic, -> Decimal) or, for the commands Entity Framework generates,
// by the type the model expects; a column of the select list named as the query writes it.
using System.Collections;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeDataReader : DbDataReader
    {
        private readonly SqliteDataReader inner;
        private Type[] esperados;
        private readonly string lista;

        internal SqlCeDataReader(SqliteDataReader inner, Type[] esperados, string texto = null)
        {
            this.inner = inner;
            this.esperados = esperados;
            // The select list: SQL Compact names its columns as it writes them, SQLite a plain
            // column as its table declares it (idproducto comes back as idProducto).
            lista = texto == null ? null : Regex.Match(texto, @"^\s*SELECT\b(.*?)\bFROM\b", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value.TrimEnd();
        }

        private Type Tipo(int i)
        {
            if (esperados != null && i < esperados.Length && esperados[i] != null)
                return esperados[i];
            string nombre = inner.GetDataTypeName(i);
            // A value of no declared type (an expression) that SQLite holds as REAL comes from the
            // arithmetic of money and numeric columns, which SQL Compact gives as decimal.
            if (nombre == "REAL")
                return typeof(decimal);
            switch (nombre.Trim('[', ']').Split(' ')[0].ToLowerInvariant())
            {
                case "int": return typeof(int);
                case "bigint": return typeof(long);
                case "smallint": return typeof(short);
                case "tinyint": return typeof(byte);
                case "bit": return typeof(bool);
                case "money": case "numeric": case "decimal": return typeof(decimal);
                case "float": return typeof(double);
                case "real": return typeof(float);
                case "datetime": return typeof(DateTime);
                case "nvarchar": case "nchar": case "ntext": return typeof(string);
                case "uniqueidentifier": return typeof(Guid);
                case "image": case "varbinary": return typeof(byte[]);
                default: return null;
            }
        }

        public override object GetValue(int ordinal)
        {
            Type tipo = Tipo(ordinal);
            if (tipo == null || inner.IsDBNull(ordinal))
                return inner.GetValue(ordinal);
            if (tipo == typeof(DateTime))
                return inner.GetDateTime(ordinal);
            if (tipo == typeof(Guid))
                return inner.GetGuid(ordinal);
            // SQLite holds money and numeric values as REAL: the decimal amount of its 15 digits.
            if (tipo == typeof(decimal))
                return (decimal)inner.GetDouble(ordinal);
            if (tipo == typeof(byte[]))
                return inner.GetFieldValue<byte[]>(ordinal);
            return Convert.ChangeType(inner.GetValue(ordinal), tipo, CultureInfo.InvariantCulture);
        }

        public override Type GetFieldType(int ordinal) { return Tipo(ordinal) ?? inner.GetFieldType(ordinal); }
        public override bool GetBoolean(int ordinal) { return (bool)GetValue(ordinal); }
        public override byte GetByte(int ordinal) { return (byte)GetValue(ordinal); }
        public override char GetChar(int ordinal) { return inner.GetChar(ordinal); }
        public override DateTime GetDateTime(int ordinal) { return inner.GetDateTime(ordinal); }
        public override decimal GetDecimal(int ordinal) { return (decimal)inner.GetDouble(ordinal); }
        public override double GetDouble(int ordinal) { return inner.GetDouble(ordinal); }
        public override float GetFloat(int ordinal) { return inner.GetFloat(ordinal); }
        public override Guid GetGuid(int ordinal) { return inner.GetGuid(ordinal); }
        public override short GetInt16(int ordinal) { return Convert.ToInt16(inner.GetValue(ordinal)); }
        public override int GetInt32(int ordinal) { return Convert.ToInt32(inner.GetValue(ordinal)); }
        public override long GetInt64(int ordinal) { return inner.GetInt64(ordinal); }
        public override string GetString(int ordinal) { return Convert.ToString(GetValue(ordinal), CultureInfo.InvariantCulture); }
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override string GetDataTypeName(int ordinal) { return inner.GetDataTypeName(ordinal); }
        public override string GetName(int ordinal)
        {
            string nombre = inner.GetName(ordinal);
            Match escrito = string.IsNullOrEmpty(lista) ? Match.Empty : Regex.Match(lista, @"(?<![\w@])" + Regex.Escape(nombre) + @"(?=\s*(,|$))", RegexOptions.IgnoreCase);
            return escrito.Success ? escrito.Value : nombre;
        }
        public override int GetOrdinal(string name) { return inner.GetOrdinal(name); }
        public override bool IsDBNull(int ordinal) { return inner.IsDBNull(ordinal); }
        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        public override int FieldCount { get { return inner.FieldCount; } }
        public override bool HasRows { get { return inner.HasRows; } }
        public override bool IsClosed { get { return inner.IsClosed; } }
        public override int RecordsAffected { get { return inner.RecordsAffected; } }
        public override int Depth { get { return inner.Depth; } }
        public override bool Read() { return inner.Read(); }
        public override void Close() { inner.Close(); }
        public override DataTable GetSchemaTable() { return inner.GetSchemaTable(); }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++)
                values[i] = GetValue(i);
            return n;
        }

        public override bool NextResult()
        {
            esperados = null;
            return inner.NextResult();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
