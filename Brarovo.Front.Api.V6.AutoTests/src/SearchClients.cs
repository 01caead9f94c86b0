/*
 * NUnit tests for client search and lookup through IOperationService. Most tests expect the
 * environment to already hold one client with surname Трофимов. They query it by a single field or
 * by all fields, in Fuzzy and Exact modes, then check name, surname, main phone and card number
 * with AssertClientData. The index tests first add a fresh client through an edit session in
 * CreateClient, then poll the search until that client shows up. SetUp must run first, because it
 * supplies both the service and the admin credentials that CreateClient needs to submit changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NUnit.Framework;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Search;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;

namespace Brarovo.Front.Api.V6.AutoTests.Operations
{
    [TestFixture]
    public sealed class SearchClients : TestFixtureBase
    {
        /// <summary>
        /// Postal indices written into the address of each client that CreateClient makes; the
        /// index test cases search for whole values or fragments of them.
        /// </summary>
        private const string RusIndex = "420097";
        private const string UkIndex = "AL3 6AE";
        /// <summary>
        /// The name and phone pairs are the only way the polling loops tell the newly created
        /// client apart from others, because the test keeps no id for it.
        /// </summary>
        private const string NameRus = "Иван";
        private const string NameUk = "Tom";
        private const string PhoneRus = "+79000162913";
        private const string PhoneUk = "+7999111778899";

        private IOperationService operationService;
        /// <summary>
        /// Filled in SetUp and used only when CreateClient submits its edit session.
        /// </summary>
        private Api.Data.Security.ICredentials adminCredentials;

        protected override void SetUp()
        {
            operationService = ServiceProvider.Instance.GetService<IOperationService>();
            // Authenticates by PIN against the live service, so every test in this fixture depends
            // on that PIN being accepted in the target environment.
            adminCredentials = operationService.AuthenticateByPin("777");
        }

        [Test]
        [Category(TestCategories.Universal)]
        public void SearchClientWithNullQuery()
        {
            // This is the only Universal test; it needs no seeded data because the null query is
            // expected to be rejected before any search happens.
            Assert.Throws<ArgumentNullException>(() =>
            {
                operationService.SearchClients(null, SearchType.Fuzzy, ClientFields.Name);
            });
        }

        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        [TestCase("пе сер троф", SearchType.Fuzzy)]
        [TestCase("ПЕ ТРОФ", SearchType.Fuzzy)]
        [TestCase("сер троф", SearchType.Fuzzy)]
        [TestCase("петр", SearchType.Fuzzy)]
        [TestCase("ТрОфИмОв", SearchType.Fuzzy)]
        [TestCase("петр", SearchType.Exact)]
        [TestCase("СЕРГЕЕВИЧ", SearchType.Exact)]
        [TestCase("ТрОфИмОв", SearchType.Exact)]
        [TestCase("петр трофимов", SearchType.Exact)]
        public void SearchClientByName(string searchString, SearchType searchType)
        {
            var clients = operationService.SearchClients(searchString, searchType, ClientFields.Name);
            Thread.Sleep(100);

            // Single fails the test both when the Трофимов record is missing and when the search
            // returns it more than once.
            var client = clients.Single(c => c.Surname == "Трофимов");
            AssertClientData(client, "Петр Сергеевич", "Трофимов", EnvironmentSpecificValues.TrofimovPhones.Single(p => p.IsMain).PhoneValue, "1357");
        }

        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        [TestCase("13", SearchType.Fuzzy)]
        [TestCase("1357", SearchType.Exact)]
        public void SearchClientByCardNumber(string searchString, SearchType searchType)
        {
            // The Fuzzy case uses a two-character prefix of the card number, while the Exact case
            // must give the full value that AssertClientData checks.
            var clients = operationService.SearchClients(searchString, searchType, ClientFields.CardNumber);
            Thread.Sleep(100);

            var client = clients.Single(c => c.Surname == "Трофимов");
            AssertClientData(client, "Петр Сергеевич", "Трофимов", EnvironmentSpecificValues.TrofimovPhones.Single(p => p.IsMain).PhoneValue, "1357");
        }

        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        [TestCase("б кр 125 80", SearchType.Fuzzy)]
        [TestCase("красн 80", SearchType.Fuzzy)]
        [TestCase("большая", SearchType.Fuzzy)]
        [TestCase("красн", SearchType.Fuzzy)]
        [TestCase("125", SearchType.Fuzzy)]
        [TestCase("80", SearchType.Fuzzy)]
        [TestCase("большая красная 125 80", SearchType.Exact)]
        [TestCase("большая красная, 125, 80", SearchType.Exact)]
        public void SearchClientByAddress(string searchString, SearchType searchType)
        {
            var clients = operationService.SearchClients(searchString, searchType, ClientFields.Address);
            Thread.Sleep(100);

            var client = clients.Single(c => c.Surname == "Трофимов");
            AssertClientData(client, "Петр Сергеевич", "Трофимов", EnvironmentSpecificValues.TrofimovPhones.Single(p => p.IsMain).PhoneValue, "1357");
        }

        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        [TestCase("42", SearchType.Fuzzy, ClientFields.Address, NameRus, PhoneRus)]
        [TestCase("420 Иван", SearchType.Fuzzy, ClientFields.All, NameRus, PhoneRus)]
        [TestCase("420 +79000", SearchType.Fuzzy, ClientFields.All, NameRus, PhoneRus)]
        [TestCase("б красн 420097", SearchType.Fuzzy, ClientFields.Address, NameRus, PhoneRus)]
        [TestCase("420097 179", SearchType.Exact, ClientFields.Address, NameRus, PhoneRus)]
        [TestCase("420097", SearchType.Exact, ClientFields.Address, NameRus, PhoneRus)]
        public void SearchClientByIndexRus(string searchString, SearchType searchType, ClientFields clientFields, string clientName, string clientPhone)
        {
            // Each run adds another client with the same name, phone and index; FirstOrDefault
            // accepts any of them, so leftovers from earlier runs do not break the check.
            CreateClient(RusIndex, clientName, clientPhone);

            IClient client = null;
            // Polls 60 times with 500 ms pauses, giving the new client up to about 30 seconds to
            // become searchable before the assertion fails.
            for (var i = 0; i < 60; i++)
            {
                Thread.Sleep(500);
                client = operationService.SearchClients(searchString, searchType, clientFields)
                    .FirstOrDefault(c => c.Name == clientName && c.Phones.Single(p => p.IsMain).Value == clientPhone);
                if (client != null)
                    break;
            }

            Assert.IsNotNull(client);
        }

        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        [TestCase("AL", SearchType.Fuzzy, ClientFields.Address, NameUk, PhoneUk)]
        [TestCase("AL3 6AE Tom", SearchType.Exact, ClientFields.All, NameUk, PhoneUk)]
        [TestCase("AL3 6 +79991", SearchType.Fuzzy, ClientFields.All, NameUk, PhoneUk)]
        [TestCase("б красн AL3 6A", SearchType.Fuzzy, ClientFields.Address, NameUk, PhoneUk)]
        [TestCase("AL3", SearchType.Exact, ClientFields.Address, NameUk, PhoneUk)]
        [TestCase("6AE", SearchType.Exact, ClientFields.Address, NameUk, PhoneUk)]
        [TestCase("AL 6A", SearchType.Fuzzy, ClientFields.Address, NameUk, PhoneUk)]
        [TestCase("AL3 6AE", SearchType.Exact, ClientFields.Address, NameUk, PhoneUk)]
        public void SearchClientByIndexUk(string searchString, SearchType searchType, ClientFields clientFields, string clientName, string clientPhone)
        {
            // Same create-then-poll flow as the Russian index test, here with an index that has a
            // space in it and letters as well as digits.
            CreateClient(UkIndex, clientName, clientPhone);

            IClient client = null;
            // Same 60 × 500 ms retry budget, about 30 seconds in total.
            for (var i = 0; i < 60; i++)
            {
                Thread.Sleep(500);
                client = operationService.SearchClients(searchString, searchType, clientFields)
                    .FirstOrDefault(c => c.Name == clientName && c.Phones.Single(p => p.IsMain).Value == clientPhone);
                if (client != null)
                    break;
            }

            Assert.IsNotNull(client);
        }

        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        [TestCase("+7123", SearchType.Fuzzy)]
        [TestCase("7123", SearchType.Fuzzy)]
        [TestCase("8123", SearchType.Fuzzy)]
        [TestCase("+71231237979", SearchType.Exact)]
        [TestCase("712312390987", SearchType.Exact)]
        [TestCase("81231237979", SearchType.Exact)]
        [TestCase("+712312390987", SearchType.Exact)]
        public void SearchClientByPhone(string searchString, SearchType searchType)
        {
            var clients = operationService.SearchClients(searchString, searchType, ClientFields.Phone);
            Thread.Sleep(100);

            var client = clients.Single(c => c.Surname == "Трофимов");
            AssertClientData(client, "Петр Сергеевич", "Трофимов", EnvironmentSpecificValues.TrofimovPhones.Single(p => p.IsMain).PhoneValue, "1357");
        }

        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        [TestCase("в студ пост кл", SearchType.Fuzzy)]
        [TestCase("пост клиент", SearchType.Fuzzy)]
        [TestCase("студент", SearchType.Fuzzy)]
        [TestCase("вечный студент, постоянный клиент", SearchType.Exact)]
        public void SearchClientByComment(string searchString, SearchType searchType)
        {
            var clients = operationService.SearchClients(searchString, searchType, ClientFields.Comment);
            Thread.Sleep(100);

            var client = clients.Single(c => c.Surname == "Трофимов");
            AssertClientData(client, "Петр Сергеевич", "Трофимов", EnvironmentSpecificValues.TrofimovPhones.Single(p => p.IsMain).PhoneValue, "1357");
        }

        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        [TestCase("петр 13", SearchType.Fuzzy)]
        [TestCase("петр красная", SearchType.Fuzzy)]
        [TestCase("петр +7123", SearchType.Fuzzy)]
        [TestCase("трофимов 712312390987", SearchType.Exact)]
        [TestCase("студент петр", SearchType.Fuzzy)]
        [TestCase("б красн 1357", SearchType.Fuzzy)]
        [TestCase("80 712312390987", SearchType.Exact)]
        [TestCase("б красн студент", SearchType.Fuzzy)]
        [TestCase("1357 71231237979", SearchType.Exact)]
        [TestCase("1357 клиент", SearchType.Fuzzy)]
        [TestCase("71231237979 студент", SearchType.Fuzzy)]
        [TestCase("71231237 71231239", SearchType.Fuzzy)]
        public void SearchClientByAllFields(string searchString, SearchType searchType)
        {
            var clients = operationService.SearchClients(searchString, searchType, ClientFields.All);
            Thread.Sleep(100);

            var client = clients.Single(c => c.Surname == "Трофимов");
            AssertClientData(client, "Петр Сергеевич", "Трофимов", EnvironmentSpecificValues.TrofimovPhones.Single(p => p.IsMain).PhoneValue, "1357");
        }

        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        [TestCase("иван +7999111", SearchType.Fuzzy, ClientFields.All)]
        [TestCase("петр трфимов", SearchType.Exact, ClientFields.Name)]
        [TestCase("+712312379799", SearchType.Exact, ClientFields.Phone)]
        public void SearchClient_ClientIsNotFound(string searchString, SearchType searchType, ClientFields clientFields)
        {
            Assert.IsEmpty(operationService.SearchClients(searchString, searchType, clientFields));
        }

        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        [TestCase("+71231237979")]
        [TestCase("+7(123)123-79-79")]
        [TestCase("8 (123) 123 79 79")]
        [TestCase("81231237979")]
        [TestCase("+712312390987")]
        [TestCase("712312390987")]
        public void GetClientByPhone(string phone)
        {
            var client = operationService.TryGetClientByPhone(phone);
            Thread.Sleep(100);
            AssertClientData(client, "Петр Сергеевич", "Трофимов", EnvironmentSpecificValues.TrofimovPhones.Single(p => p.IsMain).PhoneValue, "1357");
        }

        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        [TestCaseSource(nameof(IncorrectPhoneNumbers))]
        public void GetClientByPhone_InvalidPhoneValue(string phone)
        {
            // Bad input is expected to give null rather than an exception.
            Assert.IsNull(operationService.TryGetClientByPhone(phone));
        }

        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void GetClientById()
        {
            // The id comes from the environment settings, so this test passes only where that
            // record exists.
            var client = operationService.TryGetClientById(EnvironmentSpecificValues.TrofimovId);
            Thread.Sleep(100);
            AssertClientData(client, "Петр Сергеевич", "Трофимов", EnvironmentSpecificValues.TrofimovPhones.Single(p => p.IsMain).PhoneValue, "1357");
        }

        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void GetClientById_EmptyGuid()
        {
            // Guid.Empty must act as an unknown id and give null.
            Assert.IsNull(operationService.TryGetClientById(Guid.Empty));
        }

        /// <summary>
        /// Counts main phones before calling Single, so a missing or duplicated main phone shows up
        /// as an assertion failure with both counts rather than an InvalidOperationException.
        /// </summary>
        private static void AssertClientData(IClient client, string expectedName, string expectedSurname, string expectedMainPhone, string expectedCard)
        {
            Assert.AreEqual(expectedName, client.Name);
            Assert.AreEqual(expectedSurname, client.Surname);
            Assert.AreEqual(1, client.Phones.Count(p => p.IsMain));
            Assert.AreEqual(expectedMainPhone, client.Phones.Single(p => p.IsMain).Value);
            Assert.AreEqual(expectedCard, client.CardNumber);
        }

        private void CreateClient(string index, string name, string phoneValue)
        {
            // The street is looked up by exact name, and Single requires exactly one match in the
            // environment; otherwise client creation throws before any test step.
            var street = operationService.SearchStreets("Большая Красная", SearchType.Exact, StreetFields.Name, null).Single();
            // If there are no regions, Guid.Empty is sent as RegionId instead of failing here.
            var region = operationService.GetRegions().LastOrDefault();
            var address = new AddressDto
            {
                StreetId = street.Id,
                RegionId = region?.Id ?? Guid.Empty,
                House = "179",
                Index = index
            };
            var phone = new PhoneDto
            {
                PhoneValue = phoneValue,
                IsMain = true
            };
            // The client stub and its address change both belong to this session and are sent
            // together by SubmitChanges; ChangeClientAddresses must follow CreateClient because it
            // takes the stub as an argument.
            var editSession = operationService.CreateEditSession();
            INewClientStub clientStub = editSession.CreateClient(Guid.NewGuid(), name, new List<PhoneDto> { phone }, null, DateTime.Now);
            editSession.ChangeClientAddresses(new List<AddressDto> { address }, 0, clientStub);
            // Submits with the admin credentials from SetUp and passes the stub to Get on the
            // result; the returned value is not kept, since the caller finds the client through
            // search.
            operationService.SubmitChanges(adminCredentials, editSession).Get(clientStub);
        }

        /// <summary>
        /// Supplies the GetClientByPhone_InvalidPhoneValue cases: the result of
        /// Rand.GetRandomStringNumber(41), the empty string, a single space and a string made only
        /// of punctuation.
        /// </summary>
        private static IEnumerable<string> IncorrectPhoneNumbers()
        {
            yield return Rand.GetRandomStringNumber(41);
            yield return string.Empty;
            yield return " ";
            yield return "\"`.'!?-,*@#";
        }
    }
}
