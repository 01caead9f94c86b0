/*
 * Exercises street search and street creation through the operation service against a prepared
 * environment that must contain the searched street and, for the city test, a city with the given
 * name. SetUp resolves the service from the shared provider and authenticates with a fixed PIN
 * before each test. The search tests vary the query text, the match mode, the set of fields
 * matched and an optional city filter. Their asserts check the number of hits and, where one hit
 * is expected, its Id against the environment-specific constant.
 */
namespace Brarovo.Front.Api.V6.AutoTests.Operations
{
    using System;
    using System.Linq;

    using NUnit.Framework;

    using Brarovo.Framework.Common;
    using Brarovo.Framework.Testing;
    using Brarovo.Front.Api.Data.Search;
    using Brarovo.Front.Api.Data.Security;
    using Brarovo.Front.Api.Extensions;


    /// <summary> Серверные тесты для операций с улицами. </summary>
    [TestFixture]
    public sealed class OperationsWithStreets : TestFixtureBase
    {
        /// <summary> Сервис для выполнения операций. </summary>
        private IOperationService operationService;

        /// <summary> Креды администратора. </summary>
        private ICredentials adminCredentials;

        /// <summary>
        /// Выполнить предварительную инициализацию перед каждым тестом.
        /// Здесь можно подписаться на события.
        /// </summary>
        protected override void SetUp()
        {
            this.operationService = ServiceProvider.Instance.GetService<IOperationService>();
            // Only the creation test uses these credentials, and every search call is made without
            // them.
            this.adminCredentials = this.operationService.AuthenticateByPin("777");
        }

        /// <summary>
        /// Найти существующую улицу.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void SearchExistingStreetForAllFields()
        {
            var query = "Большая Красная";
            var streets = this.operationService.SearchStreets(
                query,
                SearchType.StartsWith,
                StreetFields.ExternalId | StreetFields.Name,
                null);

            // Matching both ExternalId and Name with StartsWith must still yield exactly one
            // street, the one whose Id is the environment constant.
            Assert.AreEqual(EnvironmentSpecificValues.BolshayaKrasnayaStreetId, streets[0].Id);
            Assert.AreEqual(1, streets.Count);
        }

        /// <summary>
        /// Найти существующую улицу.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        [TestCase("Большая Красная")]
        [TestCase(" Большая Красная")]
        public void SearchExistingStreetForNameField(string streetName)
        {
            // The plain name and the name with a leading space must both find the same single
            // street, so the search has to tolerate a leading space in the query.
            var streets = this.operationService.SearchStreets(streetName, SearchType.StartsWith, StreetFields.Name, null);

            Assert.AreEqual(EnvironmentSpecificValues.BolshayaKrasnayaStreetId, streets[0].Id);
            Assert.AreEqual(1, streets.Count);
        }

        /// <summary>
        /// Попытка найти несуществуюющую улицу.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        [TestCase("\"Test\"")]
        [TestCase("12345678901")]
        [TestCase("Тестовая улица")]
        public void SearchNonExistentStreet(string streetName)
        {
            // Quoted text, an eleven-digit number and a name absent from the environment must each
            // give an empty result instead of failing.
            var streets = this.operationService.SearchStreets(streetName, SearchType.StartsWith, StreetFields.Name, null);
            Assert.AreEqual(0, streets.Count);
        }

        /// <summary>
        /// Поиск улицы с различными символами по условию "Содержит" по условию.
        /// Все случаи должны вернуть все улицы.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        [TestCase("!№;%:?**()")]
        [TestCase("!")]
        [TestCase("")]
        [TestCase(" ")]
        public void SearchStreetForSpecialCharacters(string streetName)
        {
            // With Contains, a string of symbols, a single symbol, the empty string and a space
            // are all expected to match every street, so the hit count must equal the size of the
            // GetActiveStreets list.
            var streets = this.operationService.SearchStreets(streetName, SearchType.Contains, StreetFields.Name, null);
            Assert.AreEqual(this.operationService.GetActiveStreets().Count, streets.Count);
        }

        /// <summary>
        /// Поиск существующюей улицы.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void SearchExistentStreet()
        {
            var query = "Большая Красная";
            // Contains on the full name gives exactly one hit, the same count as the StartsWith
            // case.
            var streets = this.operationService.SearchStreets(query, SearchType.Contains, StreetFields.Name, null);

            Assert.AreEqual(1, streets.Count);
        }

        /// <summary>
        /// Поиск улицы с указанием города.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void SearchStreetInParticularCity()
        {
            var query = "Большая Красная";
            // The city filter is an array holding just the city found by exact name, so the search
            // is limited to that one city.
            var city = this.operationService.GetCities().FirstOrDefault(p => p.Name == "Казань");

            var streets = this.operationService.SearchStreets(
                query,
                SearchType.StartsWith,
                StreetFields.ExternalId | StreetFields.Name,
                new[] { city});

            Assert.AreEqual(1, streets.Count);
        }

        /// <summary>
        /// Попытка найти существующую улицу по внешнему Id.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void SearchStreetForExternalId()
        {
            var query = "Большая Красная";
            // Matching on ExternalId alone with a street name must find nothing, because the name
            // text is not compared with street names when Name is left out of the flags.
            var streets = this.operationService.SearchStreets(query, SearchType.StartsWith, StreetFields.ExternalId, null);
            Assert.AreEqual(0, streets.Count);
        }

        /// <summary> Попытка создания улицы с нулевым Guidом. </summary>
        [Test, Category("EnvironmentSpecific")]
        public void CreateStreetWithEmptyGuid()
        {
            // Guid.Empty as the new street's id must be rejected with ArgumentOutOfRangeException.
            // The city is taken from the first street of GetAllStreets, so the environment needs
            // at least one street for First to succeed.
            Assert.Throws<ArgumentOutOfRangeException>(() => this.operationService.CreateStreet(Guid.Empty, "name", this.operationService.GetAllStreets().First().City, adminCredentials));
        }
    }
}
