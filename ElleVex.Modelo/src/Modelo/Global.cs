/*
 * Holds process-wide static state and helpers: the logged-in user read by the role checks, a list
 * of allowed control names, a bullet formatter, a date format string, and a builder that turns a
 * list of values into a predicate made of equality tests joined with OR. The role checks return
 * false until Usuario is set.
 */
using ElleVex.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using System.Linq.Expressions;
using System.Data.SqlClient;
using Dapper;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo.Entities.ValueObjects;

namespace ElleVex.Modelo
{
	public class Global
	{

	    /// <summary>
	    /// Shared by every caller in the process; OrquestadorPromociones reads it in its
	    /// constructor.
	    /// </summary>
	    public static Usuario Usuario { get; set; }

        /// <summary>
        /// Private, so the class is never instantiated and is used only through its static members.
        /// </summary>
        private Global() { }


        public static string Item(string texto)
        {
            return "• " + texto;
        }

	    /// <summary>Informa si el usuario que inciio sesion tiene el rol recibido por parametro.</summary>
	    public static bool EsUsuarioRol(RolesEnum rol)
	    {
            try
            {
                if (Usuario == null) return false;
                // Exact match only: true when some role's id equals the enum value. Any exception,
                // for instance from a null Roles or Rol, is caught and reported as false.
                return Usuario.Roles.Where(u => u.Rol.id == (int)rol).FirstOrDefault() != null;
            }
            catch
            {
                return false;
            }
	    }

        /* Informa si el usuario que inciio sesion tiene el rol recibido por parametro * o a la vez es administrador */
        public static bool EsUsuarioRolOMayor(RolesEnum rol)
        {
            try
            {
                if (Usuario == null) return false;
                // True when any role id is at least the enum value: if rol casts to 2, a user
                // holding ids 1 and 3 passes because 3 >= 2.
                return Usuario.Roles.Where(u => u.Rol.id >= (int)rol).FirstOrDefault() != null;
            }
            catch
            {
                return false;
            }
	    }

        /// <summary>
        /// Same test as above, run on the given user instead of the session one.
        /// </summary>
        public static bool EsUsuarioRolOMayor(Usuario usuario, RolesEnum rol)
        {
            try
            {
                if (usuario == null) return false;
                return usuario.Roles.Where(u => u.Rol.id >= (int)rol).FirstOrDefault() != null;
            }
            catch
            {
                return false;
            }
	    }

	    public static List<string> ControlesPermitidos { get; set; }

        public static Expression<Func<TElement, bool>> BuildContainsExpression<TElement, TValue>(
                                Expression<Func<TElement, TValue>> valueSelector, IEnumerable<TValue> values)
        {
            if (null == valueSelector)
            {
                throw new ArgumentNullException("valueSelector");
            }

            if (null == values)
            {
                throw new ArgumentNullException("values");
            }
            // The selector's own parameter is reused so that the new body still binds to it.
            ParameterExpression p = valueSelector.Parameters.Single();

            if (!values.Any())
            {
                // With no values nothing can match, so the predicate is always false.
                return e => false;
            }

            var equals = values.Select(value => (Expression)Expression.Equal(valueSelector.Body, Expression.Constant(value, typeof(TValue))));
            // For values 3 and 5 and the selector x => x.id, this produces x => (x.id == 3) |
            // (x.id == 5).
            var body = equals.Aggregate<Expression>((accumulate, equal) => Expression.Or(accumulate, equal));

            return Expression.Lambda<Func<TElement, bool>>(body, p);
        }

        /// <summary>
        /// HH is the 24-hour clock, so 14:30 is shown as 14:30.
        /// </summary>
        public static string FormatoFecha = "dd/MM/yyyy HH:mm";
	}
}
