using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVex.Modelo
{
    public static class StatisticalMath
    {
        /// <summary>
        /// Population standard deviation: the square root of the mean squared distance to the
        /// mean. An empty sequence gives 0.
        /// </summary>
        public static decimal CalculateStandardDeviation(IEnumerable<decimal> valores)
        {
            var lista = valores.ToList();
            if (lista.Count == 0)
                return 0;
            decimal promedio = lista.Average();
            double varianza = lista.Average(v => Math.Pow((double)(v - promedio), 2));
            return (decimal)Math.Sqrt(varianza);
        }
    }
}
