/*
 * Tests client search and lookup through PluginContext.Operations against an environment that
 * already holds a known client. That client has the card 1357 and main phone from
 * EnvironmentSpecificValues, and most tests find it by surname in the results and check it through
 * AssertClientData. The two index tests instead create a fresh client with CreateClient, then poll
 * search until that client appears. Negative tests expect an exception, an empty list or null.
 * Credentials from SetUp are shared by every search and phone lookup in the fixture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Search;
using Brarovo.Framework.Testing;
using NUnit.Framework;

namespace Brarovo.Front.Api.V7.AutoTests.Operations
{
    [TestFixture]
    public sealed class SearchClients : TestFixtureBase
    {
        /// <summary>
        /// Set in SetUp from a PIN login and passed to SearchClients, TryGetClientByPhone and
        /// SubmitChanges; TryGetClientById is called without it.
        /// </summary>
        private Brarovo.Front.Api.Data.Security.ICredentials adminCredentials;
        /// <summary>
        /// The two indexes, names and phones below feed the index tests: each case writes one index
        /// into a new client's address, then recognises that client in results by its name and main
        /// phone.
        /// </summary>
        private const string RusIndex = "420097";
        private const string UkIndex = "AL3 6AE";
        private const string NameRus = "Иван";
        private const string NameUk = "Tom";
        private const string PhoneRus = "+79000162913";
        private const string PhoneUk = "+7999111778899";

        protected override void SetUp()
        {
            // Each search, phone lookup and submit in this fixture uses these credentials.
            adminCredentials = PluginContext.Operations.AuthenticateByPin("777");
        }

        [Test]
        [Category("Universal")]
        public void SearchClientWithNullQuery()
        {
            // A null query must be rejected with ArgumentNullException rather than treated as an
            // empty search.
            Assert.Throws<ArgumentNullException>(() => PluginContext.Operations.SearchClients(adminCredentials, null, SearchType.Start, ClientFields.Name));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        [TestCase("пе сер троф", SearchType.Start)]
        [TestCase("ПЕ ТРОФ", SearchType.Start)]
        [TestCase("сер троф", SearchType.Start)]
        [TestCase("петр", SearchType.Start)]
        [TestCase("ТрОфИмОв", SearchType.Start)]
        [TestCase("петр", SearchType.Match)]
        [TestCase("СЕРГЕЕВИЧ", SearchType.Match)]
        [TestCase("ТрОфИмОв", SearchType.Match)]
        [TestCase("петр трофимов", SearchType.Match)]
        public void SearchClientByName(string searchString, SearchType searchType)
        {
            // Start cases use word prefixes in any order and case, such as "пе сер троф"; Match
            // cases need whole words, and a misspelled surname under Match returns nothing, as
            // checked in SearchClient_ClientIsNotFound.
            var searchResult = PluginContext.Operations.SearchClients(adminCredentials, searchString, searchType, ClientFields.Name);
            Thread.Sleep(100);
            // Single fails the test when the results hold no client with this surname or more than
            // one.
            var client = searchResult.Single(c => c.Surname == "Трофимов");
            AssertClientData(client, "Петр Сергеевич", "Трофимов", EnvironmentSpecificValues.TrofimovPhones.Single(p => p.IsMain).PhoneValue, "1357");
        }

        [Test]
        [Category("EnvironmentSpecific")]
        [TestCase("13", SearchType.Start)]
        [TestCase("1357", SearchType.Match)]
        public void SearchClientByCardNumber(string searchString, SearchType searchType)
        {
            // Under Start the prefix "13" is enough to reach card 1357; under Match the full
            // number is needed.
            var searchResult = PluginContext.Operations.SearchClients(adminCredentials, searchString, searchType, ClientFields.Card);
            Thread.Sleep(100);

            var client = searchResult.Single(c => c.Surname == "Трофимов");
            AssertClientData(client, "Петр Сергеевич", "Трофимов", EnvironmentSpecificValues.TrofimovPhones.Single(p => p.IsMain).PhoneValue, "1357");
        }

        [Test]
        [Category("EnvironmentSpecific")]
        [TestCase("б кр 125 80", SearchType.Start)]
        [TestCase("красн 80", SearchType.Start)]
        [TestCase("большая", SearchType.Start)]
        [TestCase("красн", SearchType.Start)]
        [TestCase("125", SearchType.Start)]
        [TestCase("80", SearchType.Start)]
        [TestCase("большая красная 125 80", SearchType.Match)]
        [TestCase("большая красная, 125, 80", SearchType.Match)]
        public void SearchClientByAddress(string searchString, SearchType searchType)
        {
            // Address cases mix abbreviated words, house and flat numbers; the last Match case
            // shows that commas between parts do not stop a match.
            var searchResult = PluginContext.Operations.SearchClients(adminCredentials, searchString, searchType, ClientFields.Address);
            Thread.Sleep(100);

            var client = searchResult.Single(c => c.Surname == "Трофимов");
            AssertClientData(client, "Петр Сергеевич", "Трофимов", EnvironmentSpecificValues.TrofimovPhones.Single(p => p.IsMain).PhoneValue, "1357");
        }

        [Test]
        [Category("EnvironmentSpecific")]
        [TestCase("42", SearchType.Start, ClientFields.Address, NameRus, PhoneRus)]
        [TestCase("420 Иван", SearchType.Start, ClientFields.All, NameRus, PhoneRus)]
        [TestCase("420 +79000", SearchType.Start, ClientFields.All, NameRus, PhoneRus)]
        [TestCase("б красн 420097", SearchType.Start, ClientFields.Address, NameRus, PhoneRus)]
        [TestCase("420097 179", SearchType.Match, ClientFields.Address, NameRus, PhoneRus)]
        [TestCase("420097", SearchType.Match, ClientFields.Address, NameRus, PhoneRus)]
        public void SearchClientByIndexRus(string searchString, SearchType searchType, ClientFields clientFields, string clientName, string clientPhone)
        {
            // A new client is added on every run, so repeated runs leave several clients with the
            // same name and phone; FirstOrDefault below tolerates that where Single would fail.
            CreateClient(RusIndex, clientName, clientPhone);

            IClient resultClient = null;
            // Gives search up to about 30 seconds (60 × 500 ms) to return the new client; the
            // sleep comes before each query, so even the first query is delayed.
            for (int n = 0; n < 60; n++)
            {
                Thread.Sleep(500);

                resultClient = PluginContext.Operations.SearchClients(adminCredentials, searchString, searchType, clientFields)
                    .FirstOrDefault(c => c.Name == clientName && c.Phones.Single(p => p.IsMain).Value == clientPhone);

                if (resultClient != null)
                {
                    break;
                }
            }

            // Fails only when all 60 attempts returned no matching client.
            Assert.IsNotNull(resultClient);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        [TestCase("AL", SearchType.Start, ClientFields.Address, NameUk, PhoneUk)]
        [TestCase("AL3 6AE Tom", SearchType.Match, ClientFields.All, NameUk, PhoneUk)]
        [TestCase("AL3 6 +79991", SearchType.Start, ClientFields.All, NameUk, PhoneUk)]
        [TestCase("б красн AL3 6A", SearchType.Start, ClientFields.Address, NameUk, PhoneUk)]
        [TestCase("AL3", SearchType.Match, ClientFields.Address, NameUk, PhoneUk)]
        [TestCase("6AE", SearchType.Match, ClientFields.Address, NameUk, PhoneUk)]
        [TestCase("AL 6A", SearchType.Start, ClientFields.Address, NameUk, PhoneUk)]
        [TestCase("AL3 6AE", SearchType.Match, ClientFields.Address, NameUk, PhoneUk)]
        public void SearchClientByIndexUk(string searchString, SearchType searchType, ClientFields clientFields, string clientName, string clientPhone)
        {
            // Same polling scheme as the Russian index test; cases cover partial parts of a
            // two-part index, such as "AL 6A" under Start, and a Cyrillic street prefix combined
            // with an index.
            CreateClient(UkIndex, clientName, clientPhone);

            IClient resultClient = null;
            for (int n = 0; n < 60; n++)
            {
                Thread.Sleep(500);

                resultClient = PluginContext.Operations.SearchClients(adminCredentials, searchString, searchType, clientFields)
                    .FirstOrDefault(c => c.Name == clientName && c.Phones.Single(p => p.IsMain).Value == clientPhone);

                if (resultClient != null)
                {
                    break;
                }
            }

            Assert.IsNotNull(resultClient);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        [TestCase("+7123", SearchType.Start)]
        [TestCase("7123", SearchType.Start)]
        [TestCase("8123", SearchType.Start)]
        [TestCase("+71231237979", SearchType.Match)]
        [TestCase("712312390987", SearchType.Match)]
        [TestCase("81231237979", SearchType.Match)]
        [TestCase("+712312390987", SearchType.Match)]
        public void SearchClientByPhone(string searchString, SearchType searchType)
        {
            // The same number is reached as "+7123", "7123" or "8123" under Start, and two
            // different full numbers match under Match.
            var searchResult = PluginContext.Operations.SearchClients(adminCredentials, searchString, searchType, ClientFields.Phones);
            Thread.Sleep(100);

            var client = searchResult.Single(c => c.Surname == "Трофимов");
            AssertClientData(client, "Петр Сергеевич", "Трофимов", EnvironmentSpecificValues.TrofimovPhones.Single(p => p.IsMain).PhoneValue, "1357");
        }

        [Test]
        [Category("EnvironmentSpecific")]
        [TestCase("в студ пост кл", SearchType.Start)]
        [TestCase("пост клиент", SearchType.Start)]
        [TestCase("студент", SearchType.Start)]
        [TestCase("вечный студент, постоянный клиент", SearchType.Match)]
        public void SearchClientByComment(string searchString, SearchType searchType)
        {
            var searchResult = PluginContext.Operations.SearchClients(adminCredentials, searchString, searchType, ClientFields.Comment);
            Thread.Sleep(100);

            var client = searchResult.Single(c => c.Surname == "Трофимов");
            AssertClientData(client, "Петр Сергеевич", "Трофимов", EnvironmentSpecificValues.TrofimovPhones.Single(p => p.IsMain).PhoneValue, "1357");
        }

        [Test]
        [Category("EnvironmentSpecific")]
        [TestCase("петр 13", SearchType.Start)]
        [TestCase("петр красная", SearchType.Start)]
        [TestCase("петр +7123", SearchType.Start)]
        [TestCase("трофимов 712312390987", SearchType.Match)]
        [TestCase("студент петр", SearchType.Start)]
        [TestCase("б красн 1357", SearchType.Start)]
        [TestCase("80 712312390987", SearchType.Match)]
        [TestCase("б красн студент", SearchType.Start)]
        [TestCase("1357 71231237979", SearchType.Match)]
        [TestCase("1357 клиент", SearchType.Start)]
        [TestCase("71231237979 студент", SearchType.Start)]
        [TestCase("71231237 71231239", SearchType.Start)]
        public void SearchClientByAllFields(string searchString, SearchType searchType)
        {
            // Each word may match a different field: "б красн 1357" combines an address prefix
            // with the card, and "71231237 71231239" combines prefixes of two phones of the same
            // client.
            var searchResult = PluginContext.Operations.SearchClients(adminCredentials, searchString, searchType, ClientFields.All);
            Thread.Sleep(100);

            var client = searchResult.Single(c => c.Surname == "Трофимов");
            AssertClientData(client, "Петр Сергеевич", "Трофимов", EnvironmentSpecificValues.TrofimovPhones.Single(p => p.IsMain).PhoneValue, "1357");
        }

        [Test]
        [Category("EnvironmentSpecific")]
        [TestCase("иван +7999111", SearchType.Start, ClientFields.All)]
        [TestCase("петр трфимов", SearchType.Match, ClientFields.Name)]
        [TestCase("+712312379799", SearchType.Match, ClientFields.Phones)]
        public void SearchClient_ClientIsNotFound(string searchString, SearchType searchType, ClientFields clientFields)
        {
            // "иван +7999111" pairs the Russian-index client's name with a prefix of the UK-index
            // client's phone; nothing is returned because every word has to match within one
            // client.
            Assert.IsEmpty(PluginContext.Operations.SearchClients(adminCredentials, searchString, searchType, clientFields));
        }

        [TestCase("+71231237979")]
        [TestCase("+7(123)123-79-79")]
        [TestCase("8 (123) 123 79 79")]
        [TestCase("81231237979")]
        [TestCase("+712312390987")]
        [TestCase("712312390987")]
        [Test]
        [Category("EnvironmentSpecific")]
        public void GetClientByPhone(string phone)
        {
            // Written forms with brackets, spaces, dashes, a leading 8 or no plus sign must all
            // resolve to the same client.
            var client = PluginContext.Operations.TryGetClientByPhone(adminCredentials, phone);
            Thread.Sleep(100);

            AssertClientData(client, "Петр Сергеевич", "Трофимов", EnvironmentSpecificValues.TrofimovPhones.Single(p => p.IsMain).PhoneValue, "1357");
        }

        [TestCaseSource(nameof(IncorrectPhoneNumbers))]
        [Test]
        [Category("EnvironmentSpecific")]
        public void GetClientByPhone_InvalidPhoneValue(string phone)
        {
            // Each value from IncorrectPhoneNumbers must produce null rather than an exception.
            Assert.IsNull(PluginContext.Operations.TryGetClientByPhone(adminCredentials, phone));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void GetClientById()
        {
            // Looks up by the environment's known id; this call takes no credentials.
            var client = PluginContext.Operations.TryGetClientById(EnvironmentSpecificValues.TrofimovId);
            Thread.Sleep(100);

            AssertClientData(client, "Петр Сергеевич", "Трофимов", EnvironmentSpecificValues.TrofimovPhones.Single(p => p.IsMain).PhoneValue, "1357");
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void GetClientById_EmptyGuid()
        {
            // An empty Guid is expected to give null rather than an error.
            Assert.IsNull(PluginContext.Operations.TryGetClientById(Guid.Empty));
        }

        /// <summary>
        /// Shared check for the known client: name, surname, card, and a main phone that equals the
        /// expected value.
        /// </summary>
        private static void AssertClientData(IClient client, string expectedName, string expectedSurname, string expectedMainPhone, string expectedCard)
        {
            Assert.AreEqual(expectedName, client.Name);
            Assert.AreEqual(expectedSurname, client.Surname);
            // Counting main phones first gives a plain count mismatch when there are none or
            // several, instead of the exception Single would throw on the next line.
            Assert.AreEqual(1, client.Phones.Count(p => p.IsMain));
            Assert.AreEqual(expectedMainPhone, client.Phones.Single(p => p.IsMain).Value);
            Assert.AreEqual(expectedCard, client.CardNumber);
        }

        private void CreateClient(string index, string name, string phoneValue)
        {
            // Single throws if the street name matches no street or more than one, so the
            // environment must hold exactly one such street.
            var brdStreet = PluginContext.Operations.SearchStreets("Большая Красная", SearchType.Match, StreetFields.Name).Single();
            // Takes the last region returned; with none, the address gets Guid.Empty as its
            // region.
            IRegion brdRegion = PluginContext.Operations.GetRegions().LastOrDefault();
            AddressDto addressDto = new AddressDto()
            {
                StreetId = brdStreet.Id,
                RegionId = brdRegion?.Id ?? Guid.Empty,
                House = "179",
                Index = index
            };

            var phoneDto = new PhoneDto()
            {
                PhoneValue = phoneValue,
                IsMain = true
            };

            var editSessionClient = PluginContext.Operations.CreateEditSession();
            // A single phone marked as main, so the polling predicate's Single on the main phone
            // finds exactly one.
            var newClientStub = editSessionClient.CreateClient(Guid.NewGuid(), name, new List<PhoneDto>() { phoneDto }, null, DateTime.Now);
            // Attaches the address to the stub from the same edit session, so both changes are
            // sent together in one submit.
            editSessionClient.ChangeClientAddresses(new List<AddressDto>() { addressDto }, 0, newClientStub);
            // Submits under the admin credentials and reads the created client back through its
            // stub.
            PluginContext.Operations.SubmitChanges(adminCredentials, editSessionClient).Get(newClientStub);
        }

        /// <summary>
        /// Feeds GetClientByPhone_InvalidPhoneValue: a value from Rand.GetRandomStringNumber(41),
        /// an empty string, a single space, and punctuation with no digits.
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
