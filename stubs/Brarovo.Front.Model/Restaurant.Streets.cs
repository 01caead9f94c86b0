// Front stand-in: cities and streets, and the street search.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Model
{
    /// <summary>
    /// Keeps cities and streets in memory for the stub. SearchStreets reduces the query to letters,
    /// digits and spaces, then keeps the streets that are not deleted, lie in one of cityIds (any
    /// city when it is null), and whose name or external id passes Matches, where Fuzzy, like
    /// Exact, compares whole values ignoring case.
    /// </summary>
    [Serializable]
    public sealed class City
    {
        public Guid Id;
        public string Name;
    }

    [Serializable]
    public sealed class Street
    {
        public Guid Id;
        public string Name;
        public string ExternalId;
        public Guid CityId;
        public bool IsDeleted;
    }

    public enum SearchKind
    {
        Exact,
        Fuzzy,
        StartsWith,
        Contains,
    }

    public sealed partial class State
    {
        public List<Street> Streets = new List<Street>();
    }

    public sealed partial class Restaurant
    {
        public List<City> Cities { get; } = new List<City>();

        public City City(Guid cityId)
        {
            return Cities.FirstOrDefault(city => city.Id == cityId) ?? throw new Fault(FaultKind.EntityNotFound, "No such city.");
        }

        public Street CreateStreet(User user, Guid id, string name, Guid cityId)
        {
            CheckId(id, nameof(id));
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("A street has a name.", nameof(name));
            Fault.Check(State.Streets.All(street => street.Id != id), "A street with this id exists.");
            var created = new Street { Id = id, Name = name, CityId = City(cityId).Id };
            State.Streets.Add(created);
            return created;
        }

        /// <summary>
        /// Active streets whose chosen fields match the query. The query is taken without its punctuation and outer
        /// spaces, so a query of punctuation alone matches every street by Contains.
        /// </summary>
        public List<Street> SearchStreets(string query, SearchKind kind, bool byName, bool byExternalId, ICollection<Guid?> cityIds)
        {
            if (query == null)
                throw new ArgumentNullException(nameof(query));
            var text = new string(query.Where(c => char.IsLetterOrDigit(c) || c == ' ').ToArray()).Trim();
            return State.Streets
                .Where(street => !street.IsDeleted)
                .Where(street => cityIds == null || cityIds.Contains(street.CityId))
                .Where(street => (byName && Matches(street.Name, text, kind)) || (byExternalId && Matches(street.ExternalId, text, kind)))
                .ToList();
        }

        public static bool Matches(string value, string text, SearchKind kind)
        {
            if (value == null)
                return false;
            switch (kind)
            {
                case SearchKind.StartsWith:
                    return value.StartsWith(text, StringComparison.OrdinalIgnoreCase);
                case SearchKind.Contains:
                    return value.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
                default:
                    return string.Equals(value, text, StringComparison.OrdinalIgnoreCase);
            }
        }

        private void SeedStreets()
        {
            var kazan = new City { Id = Guid.NewGuid(), Name = "Казань" };
            var moscow = new City { Id = Guid.NewGuid(), Name = "Москва" };
            Cities.Add(kazan);
            Cities.Add(moscow);
            State.Streets.Add(new Street { Id = new Guid("83C8AB82-47A7-48A0-9AD9-E2BA111247CE"), Name = "Большая Красная", ExternalId = "kzn-001", CityId = kazan.Id });
            State.Streets.Add(new Street { Id = Guid.NewGuid(), Name = "Баумана", ExternalId = "kzn-002", CityId = kazan.Id });
            State.Streets.Add(new Street { Id = Guid.NewGuid(), Name = "Тверская", ExternalId = "msk-001", CityId = moscow.Id });
            State.Streets.Add(new Street { Id = Guid.NewGuid(), Name = "Тестовая улица", CityId = moscow.Id, IsDeleted = true });
        }
    }
}
