/*
 * Tests client search through the operation service by name, card, address, postal code, phone,
 * comment and all fields together, in exact and inexact modes. Most tests search for a client
 * already in the environment's database and verify its data with AssertClientData. The postal-code
 * tests first create a client with CreateClient, then poll the search until that client shows up.
 * SetUp authenticates once per test by PIN, and those credentials are used to submit the new
 * clients.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Assert = NUnit.Framework.Assert;

using NUnit.Framework;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.V5.Data.Brd;
using Brarovo.Front.Api.V5.Data.Search;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Api.V5.Editors;


namespace Brarovo.Front.Api.V5.AutoTests.Operations
{
    [TestFixture]
    public sealed class SearchClients: TestFixtureBase
    {
        private IOperationService _operationService;
        private ICredentials _adminCredentials;

        /// <summary>
        /// Postal index, name and main phone for the clients created by the two postal-code tests,
        /// one set per address format.
        /// </summary>
        private const string RusIndex = "420097";
        private const string UkIndex = "AL3 6AE";
        private const string NameRus = "Иван";
        private const string NameUk = "Tom";
        private const string PhoneRus = "+79000162913";
        private const string PhoneUk = "+7999111778899";

        protected override void SetUp()
        {
            _operationService = ServiceProvider.Instance.GetService<IOperationService>();
            _adminCredentials = _operationService.AuthenticateByPin("777");
        }

        [Test]
        [Category("Universal")]
        public void SearchClientWithNullQuery()
        {
            // A null query must be rejected with ArgumentNullException rather than treated as an
            // empty search.
            Assert.Throws<ArgumentNullException>(() => _operationService.SearchClients(null, SearchType.Exact, ClientFields.Name));
        }

        /// <summary>
        /// Mixed-case cases check that matching ignores letter case. Several Exact cases use
        /// shortened prefixes of each word, and every case must return exactly one client with the
        /// expected surname.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCase("пе сер троф", SearchType.Exact)]
        [TestCase("ПЕ ТРОФ", SearchType.Exact)]
        [TestCase("сер троф", SearchType.Exact)]
        [TestCase("петр", SearchType.Exact)]
        [TestCase("ТрОфИмОв", SearchType.Exact)]
        [TestCase("петр", SearchType.Inexact)]
        [TestCase("СЕРГЕЕВИЧ", SearchType.Inexact)]
        [TestCase("ТрОфИмОв", SearchType.Inexact)]
        [TestCase("петр трофимов", SearchType.Inexact)]
        public void SearchClientByName(String searchString, SearchType searchType)
        {
            // Создавать клиента с таким именем не надо, так как он уже есть в базе

            // Проверка, что нашли нужного клиента.
            var clients = _operationService.SearchClients(searchString, searchType, ClientFields.Name);

            // Может потребоваться подождать "индексации".
            Thread.Sleep(100);

            // Single fails on zero or several clients with that surname. The expected main phone
            // comes from EnvironmentSpecificValues, so it matches whatever the target database
            // holds.
            AssertClientData(clients.Single(c => c.Surname == "Трофимов"), "Петр Сергеевич", "Трофимов", EnvironmentSpecificValues.TrofimovPhones.Single(p => p.IsMain).PhoneValue, "1357");
        }

        /// <summary>
        /// The Exact case uses only the leading digits of the card number, and the Inexact case
        /// uses the full number that AssertClientData expects.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCase("13", SearchType.Exact)]
        [TestCase("1357", SearchType.Inexact)]
        public void SearchClientByCardNumber(String searchString, SearchType searchType)
        {
            // Создавать клиента с такой карточкой не надо, так как он уже есть в базе

            // Проверка, что нашли нужного клиента.
            var clients = _operationService.SearchClients(searchString, searchType, ClientFields.Card);

            // Может потребоваться подождать "индексации".
            Thread.Sleep(100);

            AssertClientData(clients.Single(c => c.Surname == "Трофимов"), "Петр Сергеевич", "Трофимов", EnvironmentSpecificValues.TrofimovPhones.Single(p => p.IsMain).PhoneValue, "1357");
        }

        [Test]
        [Category("EnvironmentSpecific")]
        [TestCase("б кр 125 80", SearchType.Exact)]
        [TestCase("красн 80", SearchType.Exact)]
        [TestCase("большая", SearchType.Exact)]
        [TestCase("красн", SearchType.Exact)]
        [TestCase("125", SearchType.Exact)]
        [TestCase("80", SearchType.Exact)]
        [TestCase("большая красная 125 80", SearchType.Inexact)]
        [TestCase("большая красная, 125, 80", SearchType.Inexact)]
        public void SearchClientByAddress(String searchString, SearchType searchType)
        {
            // Создавать клиента с такой улицей, домом и квартирой не надо, так как он уже есть в базе

            // Проверка, что нашли нужного клиента.
            var clients = _operationService.SearchClients(searchString, searchType, ClientFields.Address);

            // Может потребоваться подождать "индексации".
            Thread.Sleep(100);

            AssertClientData(clients.Single(c => c.Surname == "Трофимов"), "Петр Сергеевич", "Трофимов", EnvironmentSpecificValues.TrofimovPhones.Single(p => p.IsMain).PhoneValue, "1357");
        }

        [Test]
        [Category("EnvironmentSpecific")]
        [TestCase("42", SearchType.Exact, ClientFields.Address, NameRus, PhoneRus)]
        [TestCase("420 Иван", SearchType.Exact, ClientFields.All, NameRus, PhoneRus)]
        [TestCase("420 +79000", SearchType.Exact, ClientFields.All, NameRus, PhoneRus)]
        [TestCase("б красн 420097", SearchType.Exact, ClientFields.Address, NameRus, PhoneRus)]
        [TestCase("420097 179", SearchType.Inexact, ClientFields.Address, NameRus, PhoneRus)]
        [TestCase("420097", SearchType.Inexact, ClientFields.Address, NameRus, PhoneRus)]
        public void SearchClientByIndexRus(String searchString, SearchType searchType, ClientFields clientFields, string clientName, string clientPhone)
        {
            // Клиент создается адрес, для которого есть указанный в запросе почтовый индекс
            CreateClient(RusIndex, clientName, clientPhone);

            // Проверка, что нашли нужного клиента
            IClient client = null;
            // Polls up to 60 times, pausing 500 ms before each try, so it waits about 30 seconds
            // at most. For example, a match on the third try ends the loop after about 1.5
            // seconds.
            for (var i = 0; i < 60; i++)
            {
                Thread.Sleep(500);

                // Because of the &&, the main-phone Single is evaluated only for clients whose
                // name matches, and it throws if such a client has no main phone or several.
                client = _operationService.SearchClients(searchString, searchType, clientFields)
                                          .FirstOrDefault(c => c.Name == clientName && c.Phones.Single(p => p.IsMain).Value == clientPhone);
                if (client != null)
                {
                    break;
                }
            }
            // Still null only when none of the 60 searches returned a matching client.
            Assert.IsNotNull(client);

            // Не проверяем все поля, так как это может быть зависимо от конфигурации машины, на котором запущен тест
        }

        [Test]
        [Category("EnvironmentSpecific")]
        [TestCase("AL", SearchType.Exact, ClientFields.Address, NameUk, PhoneUk)]
        [TestCase("AL3 6AE Tom", SearchType.Inexact, ClientFields.All, NameUk, PhoneUk)]
        [TestCase("AL3 6 +79991", SearchType.Exact, ClientFields.All, NameUk, PhoneUk)]
        [TestCase("б красн AL3 6A", SearchType.Exact, ClientFields.Address, NameUk, PhoneUk)]
        [TestCase("AL3", SearchType.Inexact, ClientFields.Address, NameUk, PhoneUk)]
        [TestCase("6AE", SearchType.Inexact, ClientFields.Address, NameUk, PhoneUk)]
        [TestCase("AL 6A", SearchType.Exact, ClientFields.Address, NameUk, PhoneUk)]
        [TestCase("AL3 6AE", SearchType.Inexact, ClientFields.Address, NameUk, PhoneUk)]
        public void SearchClientByIndexUk(String searchString, SearchType searchType, ClientFields clientFields, string clientName, string clientPhone)
        {
            // Клиент создается с адресом, для которого есть указанный в запросе почтовый индекс
            CreateClient(UkIndex, clientName, clientPhone);
            
            // Проверка, что нашли нужного клиента:
            // встречаются падения из-за пололжения 179 дома (почтовые индексы там CV32 8BF) или 177 (тут индексы верные),
            // поэтому используем FirstOrDefault, а не Single
            IClient client = null;
            // Same polling as in the Russian-index test: at most 60 searches, 500 ms apart,
            // stopping at the first match.
            for (var i = 0; i < 60; i++)
            {
                Thread.Sleep(500);

                // FirstOrDefault accepts any of several matching clients. Repeated CreateClient
                // calls with the same name and phone, plus the house-number issue noted above, can
                // yield more than one.
                client = _operationService.SearchClients(searchString, searchType, clientFields)
                                          .FirstOrDefault(c => c.Name == clientName && c.Phones.Single(p => p.IsMain).Value == clientPhone);

                if (client != null)
                {
                    break;
                }
            }
            Assert.IsNotNull(client);

            // Не проверяем все поля, так как это может быть зависимо от конфигурации машины, на котором запущен тест
        }

        /// <summary>
        /// The cases expect the +7, 7 and 8 prefixed forms of the same number to find the same
        /// client, with partial numbers in Exact mode and full numbers in Inexact mode.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCase("+7123", SearchType.Exact)]
        [TestCase("7123", SearchType.Exact)]
        [TestCase("8123", SearchType.Exact)]
        [TestCase("+71231237979", SearchType.Inexact)]
        [TestCase("712312390987", SearchType.Inexact)]
        [TestCase("81231237979", SearchType.Inexact)]
        [TestCase("+712312390987", SearchType.Inexact)]
        public void SearchClientByPhone(String searchString, SearchType searchType)
        {
            // Создавать клиента с таким телефоном не надо, так как он уже есть в базе

            // Проверка, что нашли нужного клиента.
            var clients = _operationService.SearchClients(searchString, searchType, ClientFields.Phone);

            // Может потребоваться подождать "индексации".
            Thread.Sleep(100);

            AssertClientData(clients.Single(c => c.Surname == "Трофимов"), "Петр Сергеевич", "Трофимов", EnvironmentSpecificValues.TrofimovPhones.Single(p => p.IsMain).PhoneValue, "1357");
        }

        [Test]
        [Category("EnvironmentSpecific")]
        [TestCase("в студ пост кл", SearchType.Exact)]
        [TestCase("пост клиент", SearchType.Exact)]
        [TestCase("студент", SearchType.Exact)]
        [TestCase("вечный студент, постоянный клиент", SearchType.Inexact)]
        public void SearchClientByComment(String searchString, SearchType searchType)
        {
            // Создавать клиента с подобным комментарием не надо, так как он уже есть в базе

            // Проверка, что нашли нужного клиента.
            var clients = _operationService.SearchClients(searchString, searchType, ClientFields.Comment);

            // Может потребоваться подождать "индексации".
            Thread.Sleep(100);

            AssertClientData(clients.Single(c => c.Surname == "Трофимов"), "Петр Сергеевич", "Трофимов", EnvironmentSpecificValues.TrofimovPhones.Single(p => p.IsMain).PhoneValue, "1357");
        }

        /// <summary>
        /// Each case combines two different fields, such as name with card, address with phone, or
        /// two phone fragments, and expects the same single client.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCase("петр 13", SearchType.Exact)]
        [TestCase("петр красная", SearchType.Exact)]
        [TestCase("петр +7123", SearchType.Exact)]
        [TestCase("трофимов 712312390987", SearchType.Inexact)]
        [TestCase("студент петр", SearchType.Exact)]
        [TestCase("б красн 1357", SearchType.Exact)]
        [TestCase("80 712312390987", SearchType.Inexact)]
        [TestCase("б красн студент", SearchType.Exact)]
        [TestCase("1357 71231237979", SearchType.Inexact)]
        [TestCase("1357 клиент", SearchType.Exact)]
        [TestCase("71231237979 студент", SearchType.Exact)]
        [TestCase("71231237 71231239", SearchType.Exact)]
        public void SearchClientByAllFields(String searchString, SearchType searchType)
        {
            // Создавать клиента с такими полями не надо, так как он уже есть в базе

            // Проверка, что нашли нужного клиента.
            var clients = _operationService.SearchClients(searchString, searchType, ClientFields.All);

            // Может потребоваться подождать "индексации".
            Thread.Sleep(100);

            // Проверка, что нашли нужного клиента.
            AssertClientData(clients.Single(c => c.Surname == "Трофимов"), "Петр Сергеевич", "Трофимов", EnvironmentSpecificValues.TrofimovPhones.Single(p => p.IsMain).PhoneValue, "1357");
        }

        /// <summary>
        /// Each case is a near miss of existing data, such as a misspelled surname or a phone with
        /// an extra digit, so the result must be empty.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCase("иван +7999111", SearchType.Exact, ClientFields.All)]
        [TestCase("петр трфимов", SearchType.Inexact, ClientFields.Name)]
        [TestCase("+712312379799", SearchType.Inexact, ClientFields.Phone)]
        public void SearchClient_ClientIsNotFound(String searchString, SearchType searchType, ClientFields clientFields)
        {
            Assert.IsEmpty(_operationService.SearchClients(searchString, searchType, clientFields));
        }

        /// <summary>
        /// Verifies name, surname, the single main phone and the card number of a found client. It
        /// is shared by every test that expects the pre-existing client.
        /// </summary>
        private static void AssertClientData(IClient client, String expectedName, String expectedSurname, string expectedMainPhone, String expectedCard)
        {
            Assert.AreEqual(expectedName, client.Name);
            Assert.AreEqual(expectedSurname, client.Surname);
            // The count is checked before Single so that zero or several main phones fail as an
            // assertion with the count, not as an exception.
            Assert.AreEqual(1, client.Phones.Count(p => p.IsMain));
            Assert.AreEqual(expectedMainPhone, client.Phones.Single(p => p.IsMain).Value);
            Assert.AreEqual(expectedCard, client.CardNumber);
        }

        /// <summary>
        /// Builds a client with one main phone and one address on a named street, house 179,
        /// carrying the given postal index. It creates the client in an edit session, attaches the
        /// address and submits with the admin credentials.
        /// </summary>
        private IClient CreateClient(String index, string name, string phoneValue)
        {
            // Single throws if the street is missing from the active streets or appears more than
            // once.
            var street = _operationService.GetActiveStreets().Single(s => s.Name == "Большая Красная");
            // LastOrDefault gives null on an empty region list, and the ?. with ?? below then
            // turns that into Guid.Empty.
            var region = _operationService.GetRegions().LastOrDefault();
            var address = new Data.DataTransferObjects.AddressDto { StreetId = street.Id, RegionId = region?.Id ?? Guid.Empty, House = "179", Index = index };
            var phones = new List<Data.DataTransferObjects.PhoneDto> { new Data.DataTransferObjects.PhoneDto { PhoneValue = phoneValue, IsMain = true } };

            var editSession = _operationService.CreateEditSession();
            // Each call passes a new Guid, so repeated calls with the same name and phone create
            // separate clients rather than updating one.
            var client = editSession.CreateClient(Guid.NewGuid(), name, phones, null, DateTime.Now);
            editSession.ChangeClientAddresses(new List<Data.DataTransferObjects.AddressDto> { address }, 0, client);

            // Get(client) returns the submitted client that matches the session's client.
            return _operationService.SubmitChanges(_adminCredentials, editSession).Get(client);
        }
    }
}
