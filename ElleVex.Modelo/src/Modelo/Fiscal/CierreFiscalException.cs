/*
 * Exception type with only a parameterless constructor, carrying no message or data.
 */
using System;

namespace ElleVex.Modelo.Fiscal
{
    public class CierreFiscalException : Exception
    {
        public CierreFiscalException() { }
    }
}
