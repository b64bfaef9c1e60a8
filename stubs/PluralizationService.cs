// Stand-in for PluralizationService of .NET Framework's System.Data.Entity.Design, which no registry serves
// for .NET: the members that StringExtensions calls, handed on to the NuGet package PluralizeService.Core.
extern alias PluralizeServiceCore;

using System.Globalization;
using PluralizeServiceCore::PluralizationService;
using PluralizeServiceCore::PluralizationService.English;

namespace System.Data.Entity.Design.PluralizationServices
{
    public class PluralizationService
    {
        private readonly IPluralizationApi api;
        private readonly CultureInfo culture;

        private PluralizationService(IPluralizationApi api, CultureInfo culture)
        {
            this.api = api;
            this.culture = culture;
        }

        /// <summary>
        /// Any culture is given the English provider here; the .NET Framework class throws
        /// NotImplementedException for one that is not English.
        /// </summary>
        public static PluralizationService CreateService(CultureInfo culture)
        {
            var builder = new PluralizationApiBuilder();
            builder.AddEnglishProvider();
            return new PluralizationService(builder.Build(), culture);
        }

        public bool IsPlural(string word)
        {
            return this.api.IsPlural(word, this.culture);
        }

        public bool IsSingular(string word)
        {
            return this.api.IsSingular(word, this.culture);
        }

        public string Pluralize(string word)
        {
            return this.api.Pluralize(word, this.culture);
        }

        public string Singularize(string word)
        {
            return this.api.Singularize(word, this.culture);
        }
    }
}
