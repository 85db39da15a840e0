/*
 * Small helpers: a null-safe emptiness test for any non-generic sequence, and two enum helpers
 * that read a [Description] text and turn an int into an enum value.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;

namespace MonitorIntegracaoECommerce.Enums
{
    public static class EnumerableExtensions
    {
        public static bool HasItems(this IEnumerable list)
        {
            // Any stops at the first element, so a long sequence is not fully enumerated; null
            // gives false.
            return list != null && list.Cast<object>().Any();
        }

        public static string ToDescriptionString(this Enum val)
        {
            DescriptionAttribute[] attributes = (DescriptionAttribute[])val.GetType().GetField(val.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes.Length == 0)
            {
                return string.Empty;
            }
            else
            {
                return attributes[0].Description;
            }
        }

        /// <summary>
        /// Enum.ToObject does not check that the number is a declared member, so
        /// IntToEnum&lt;TipoIntegracao&gt;(999) returns an unnamed value; a T that is not an enum
        /// throws ArgumentException.
        /// </summary>
        public static T IntToEnum<T>(int value)
        {
            return (T)Enum.ToObject(typeof(T), value);
        }
    }
}
