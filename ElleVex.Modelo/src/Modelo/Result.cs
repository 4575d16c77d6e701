/*
 * Plain data carrier grouping a token, code, message, untyped results object and an integer record
 * count.
 */
using System;

namespace ElleVex.Modelo
{
    public class Result
    {
        public string token { get; set; }
        public string code { get; set; }
        public string message { get; set; }
        public Object results { get; set; }
        public Int32 totalRecords { get; set; }
    }
}
