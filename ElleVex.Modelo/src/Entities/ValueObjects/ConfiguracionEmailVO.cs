/*
 * Plain settable flags and strings for email notifications, with no validation or logic, so
 * callers decide what each value means.
 */
using System;

namespace ElleVex.Entities.ValueObjects
{
    public class ConfiguracionEmailVO
    {
        public bool emailHabilitado { get; set; }
        public bool emailCierreCaja { get; set; }
        public bool emailDiario { get; set; }
        public bool emailSemanal { get; set; }
        public bool emailMensual { get; set; }
        public bool emailControlStock { get; set; }
        public string emailCuentas { get; set; }
        public string emailUltimoHorario { get; set; }
        /// <summary>
        /// Left unset, this is DayOfWeek.Sunday, the enum's zero value.
        /// </summary>
        public DayOfWeek emailUltimoDiaSemana { get; set; }
    }
}
