/*
 * Adds string helpers used to turn database names into code names: pluralize, singularize,
 * lowercase the first letter, strip spaces, and rename a property that would clash with its class.
 */
using System;
using System.Data.Entity.Design.PluralizationServices;
using System.Globalization;

namespace DatabaseToCode.ExtensionMethods
{
    public static class StringExtensions
    {
        /// <summary>
        /// The service is created once, on first use, and then shared by every call.
        /// </summary>
        private static Lazy<PluralizationService> pluralizationService = new Lazy<PluralizationService>(() => PluralizationService.CreateService(CultureInfo.GetCultureInfo(1033)));

        public static string Plurialize(this string value)
        {
            // A word already plural is returned unchanged rather than pluralized again.
            if (pluralizationService.Value.IsPlural(value)) return value;
            return pluralizationService.Value.Pluralize(value);
        }

        public static string Singuliarize(this string value)
        {
            if (pluralizationService.Value.IsSingular(value)) return value;
            return pluralizationService.Value.Singularize(value);
        }

        public static string Kamelize(this string value)
        {
            // "OrderLine" becomes "orderLine". An empty string throws, because Substring(0, 1)
            // needs at least one character.
            return value.Substring(0, 1).ToLower() + value.Substring(1);
        }

        public static string Safe(this string value)
        {
            return value.Replace(" ", String.Empty);
        }

        public static string SafeForeignKeyProperty(this string value, string foreignProperty, string containingClass)
        {
            // With value "Order", foreignProperty "Parent" and containingClass "Order", the result
            // is "ParentOrder"; otherwise value comes back unchanged.
            if (value.Equals(containingClass))
            {
                value = foreignProperty + containingClass;
            }
            return value;
        }
    }
}
