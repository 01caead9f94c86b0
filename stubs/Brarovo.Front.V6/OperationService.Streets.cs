// Front stand-in: streets and cities of API version 6 (or 7), mapped onto the restaurant.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Search;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Model;
using static Brarovo.Front.Service.EditSession;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public IReadOnlyList<ICity> GetCities()
        {
            return Read(() => restaurant.Cities.Select(city => new CityEntity(city)).ToList<ICity>());
        }

        public IReadOnlyList<IStreet> GetAllStreets()
        {
            return Streets(restaurant.State.Streets);
        }

        public IReadOnlyList<IStreet> GetActiveStreets()
        {
            return Streets(restaurant.State.Streets.Where(street => !street.IsDeleted));
        }

        private IReadOnlyList<IStreet> Streets(IEnumerable<Street> streets)
        {
            return Read(() => streets.Select(street => new StreetEntity(restaurant, street)).ToList<IStreet>());
        }

        public IStreet CreateStreet(Guid id, string name, ICity city, ICredentials credentials)
        {
            var user = User(credentials);
            var cityId = Id(city, nameof(city));
            return restaurant.Submit(() => new StreetEntity(restaurant, restaurant.CreateStreet(user, id, name, cityId)));
        }

#if V7
        public IReadOnlyList<IStreet> SearchStreets(string query, SearchType searchType, StreetFields fields)
        {
            var kind = searchType == SearchType.Start ? SearchKind.StartsWith : SearchKind.Exact;
            return Streets(restaurant.SearchStreets(query, kind, fields.HasFlag(StreetFields.Name), fields.HasFlag(StreetFields.ExternalId), null));
        }
#else
        public IReadOnlyList<IStreet> SearchStreets(string query, SearchType searchType, StreetFields fields, IReadOnlyList<ICity> cities)
        {
            var kind = (SearchKind)Enum.Parse(typeof(SearchKind), searchType.ToString());
            var cityIds = cities?.Select(city => city == null ? (Guid?)null : Id(city, nameof(cities))).ToList();
            return Streets(restaurant.SearchStreets(query, kind, fields.HasFlag(StreetFields.Name), fields.HasFlag(StreetFields.ExternalId), cityIds));
        }
#endif
    }

    internal sealed class StreetEntity : Snapshot, IStreet
    {
        public StreetEntity(Restaurant restaurant, Street street) : base(street.Id)
        {
            Name = street.Name;
            City = new CityEntity(restaurant.City(street.CityId));
        }

        public string Name { get; }
        public ICity City { get; }
    }

    internal sealed class CityEntity : Snapshot, ICity
    {
        public CityEntity(City city) : base(city.Id)
        {
            Name = city.Name;
        }

        public string Name { get; }
    }
}
