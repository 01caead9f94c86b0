/*
 * Runs NUnit tests against the V6 front API's client operations: creating clients and changing
 * their discount card numbers. Each test asks the operation service for a fresh edit session,
 * queues one or more client changes on it, and submits the session with the admin credentials
 * obtained in SetUp, so SetUp must run before any test body. Negative cases expect the submit to
 * throw a specific exception type. Positive cases pass when submit returns without throwing, or
 * when the returned client carries the requested card number. Card numbers come from distinct
 * fixed prefixes plus the API version digits, or from random Latin-1 strings.
 */
using NUnit.Framework;
using Brarovo.Framework.Common;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Framework.Testing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Api.V6.AutoTests.Operations
{
    [TestFixture]
    public sealed class OperationsWithClients : TestFixtureBase
    {
        /// <summary>
        /// Resolved in SetUp from the shared service provider; every edit session, lookup and
        /// submit in the tests goes through it.
        /// </summary>
        private IOperationService operationService;
        /// <summary>
        /// Obtained by PIN authentication in SetUp and passed to every SubmitChanges call.
        /// </summary>
        private Data.Security.ICredentials adminCredentials;
        /// <summary>
        /// Keeps only the digit characters of the version label, so "V6" becomes "6"; appended to
        /// card number prefixes, for example "010101" plus "6" gives "0101016".
        /// </summary>
        internal static readonly string ApiVersion = new String("V6".Where(Char.IsDigit).ToArray());
        /// <summary>
        /// Shared main phone for tests that need a well-formed phone, so several tests submit
        /// clients with this same number.
        /// </summary>
        private const string Phone = "+79998887979";

        /// <summary>
        /// Runs before each test, so each test gets the service and a fresh authentication rather
        /// than sharing state from an earlier test.
        /// </summary>
        protected override void SetUp()
        {
            operationService = ServiceProvider.Instance.GetService<IOperationService>();
            adminCredentials = operationService.AuthenticateByPin("777");
        }

        [Test]
        [Category("Universal")]
        public void CreateClientWithoutName()
        {
            var phone = new PhoneDto
            {
                PhoneValue = Phone,
                IsMain = true
            };

            // Changes are only queued on the edit session; nothing is sent until SubmitChanges is
            // called with it.
            var editSession = operationService.CreateEditSession();

            // The name is null while a main phone is supplied, so the name is the only required
            // value left out.
            editSession.CreateClient(Guid.NewGuid(), null, new List<PhoneDto> { phone }, null, DateTime.Now);

            // The rejection is expected at submit time, not when CreateClient queues the change.
            Assert.Throws<ArgumentNullException>(() => operationService.SubmitChanges(adminCredentials, editSession));
        }

        [Test]
        [Category("Universal")]
        public void CreateClientWithoutPhoneAndCardNumber()
        {
            var editSession = operationService.CreateEditSession();

            // Both the phone list and the card number are null, so the client has a name but
            // neither a phone nor a card number.
            editSession.CreateClient(Guid.NewGuid(), "James", null, null, DateTime.Now);

            Assert.Throws<InvalidOperationException>(() => operationService.SubmitChanges(adminCredentials, editSession));
        }

#pragma warning disable S2699 // Tests should include assertions
        [Ignore("")]
        [Description("RMS-43956")]
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource(nameof(InvalidPhones))]
        public void CreateClientWithInvalidPhoneAndWithoutCardNumber(string invalidPhoneNumber)
        {
            var phone = new PhoneDto
            {
                PhoneValue = invalidPhoneNumber,
                IsMain = true
            };

            var editSession = operationService.CreateEditSession();

            // Each run uses one value from InvalidPhones as the client's only, main phone.
            editSession.CreateClient(Guid.NewGuid(), "James", new List<PhoneDto> { phone }, null, DateTime.Now);

            Assert.Throws<ArgumentOutOfRangeException>(() => operationService.SubmitChanges(adminCredentials, editSession));
        }
#pragma warning restore S2699 // Tests should include assertions

        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateClientWithPhone()
        {
            var phone = new PhoneDto
            {
                PhoneValue = Phone,
                IsMain = true
            };

            var editSession = operationService.CreateEditSession();

            editSession.CreateClient(Guid.NewGuid(), "James", new List<PhoneDto> { phone }, null, DateTime.Now);
            // There is no assertion here; the test passes if submit completes without throwing.
            operationService.SubmitChanges(adminCredentials, editSession);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateClientWithPhoneAndCardNumber()
        {
            var phone = new PhoneDto
            {
                PhoneValue = Phone,
                IsMain = true
            };

            // With the version digit this gives "0101016"; the prefix differs from the other
            // tests' prefixes so their card numbers do not coincide.
            var cardNumber = $"010101{ApiVersion}";

            var editSession = operationService.CreateEditSession();

            editSession.CreateClient(Guid.NewGuid(), "John", new List<PhoneDto> { phone }, cardNumber, DateTime.Now);
            operationService.SubmitChanges(adminCredentials, editSession);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateClient_DiscountCardWithDiscountType()
        {
            var cardNumber = $"010102{ApiVersion}";

            // Takes the first discount type that is not deleted, is active and can be applied by
            // card number; FirstOrDefault yields null when none matches, and that value goes
            // straight to CreateDiscountCard.
            var discountType = operationService.GetDiscountTypes()
                .FirstOrDefault(x => x.Deleted == false &&
                                     x.IsActive == true &&
                                     x.CanApplyByCardNumber == true);

            var editSession = operationService.CreateEditSession();

            // The returned handle is kept because it is the key for finding this client among the
            // submitted entities.
            var createClient = editSession.CreateClient(Guid.NewGuid(), "Benjamin", null, cardNumber,
                DateTime.Now);

            // The client is submitted with the card number before any discount card with that
            // number is created.
            var submittedEntities = operationService.SubmitChanges(adminCredentials, editSession);

            operationService.CreateDiscountCard(cardNumber, "Benjamin", null, discountType);

            // Resolves the handle from CreateClient to the client as returned by the submit, whose
            // card number is then compared.
            var submittedClient = submittedEntities.Get<IClient>(createClient);

            Assert.AreEqual(cardNumber, submittedClient.CardNumber);
        }

        [Ignore("")]
        [Description("RMS-44055")]
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateClient_DiscountCardWithNonUniqueCardNumber()
        {
            var cardNumber = $"010103{ApiVersion}";

            var editSession = operationService.CreateEditSession();

            editSession.CreateClient(Guid.NewGuid(), "Bartholomew", null, cardNumber, DateTime.Now);

            // The first submit stores the card number; the second session below reuses it for
            // another client and expects the submit to fail.
            operationService.SubmitChanges(adminCredentials, editSession);

            var editSessionSecond = operationService.CreateEditSession();
            editSessionSecond.CreateClient(Guid.NewGuid(), "Chuck", null, cardNumber, DateTime.Now);

            Assert.Throws<InvalidOperationException>(() => operationService.SubmitChanges(adminCredentials, editSessionSecond));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        [TestCase(" ")]
        public void CreateClient_DiscountCardWithInvalidCardNumbers(string invalidCardNumber)
        {
            var editSession = operationService.CreateEditSession();

            // A whitespace-only card number is expected to be rejected at submit with
            // InvalidOperationException.
            editSession.CreateClient(Guid.NewGuid(), "Jenny", null, invalidCardNumber, DateTime.Now);

            Assert.Throws<InvalidOperationException>(() => operationService.SubmitChanges(adminCredentials, editSession));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeClientCardNumber_ClientNameIsNull()
        {
            var discountCardNumber = $"010104{ApiVersion}";

            var editSession = operationService.CreateEditSession();

            // The client argument is null and no client is created in this session, so submit is
            // expected to throw ArgumentNullException.
            editSession.ChangeClientCardNumber(discountCardNumber, null);

            Assert.Throws<ArgumentNullException>(() => operationService.SubmitChanges(adminCredentials, editSession));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeClientCardNumber_DiscountCardNumberIsNull()
        {
            var phone = new PhoneDto
            {
                PhoneValue = Phone,
                IsMain = true
            };

            var editSession = operationService.CreateEditSession();

            // The client is created and its card number changed in the same session, so both
            // changes go out in one submit.
            var createdClient = editSession.CreateClient(Guid.NewGuid(), "John", new List<PhoneDto> { phone }, null, DateTime.Now);

            // A null card number is expected to be accepted; the test passes if submit does not
            // throw.
            editSession.ChangeClientCardNumber(null, createdClient);

            operationService.SubmitChanges(adminCredentials, editSession);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeClientCardNumber_DiscountCardNumberIsEmpty()
        {
            var phone = new PhoneDto
            {
                PhoneValue = Phone,
                IsMain = true
            };

            var editSession = operationService.CreateEditSession();

            var createdClient = editSession.CreateClient(Guid.NewGuid(), "John", new List<PhoneDto> { phone }, null, DateTime.Now);

            // Same as the null case, but with an empty string as the card number.
            editSession.ChangeClientCardNumber(String.Empty, createdClient);

            operationService.SubmitChanges(adminCredentials, editSession);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeClientCardNumber_DiscountCardWithoutDiscountAndPriceCategory()
        {
            var phone = new PhoneDto
            {
                PhoneValue = Phone,
                IsMain = true
            };

            var cardNumber = $"010105{ApiVersion}";

            var editSession = operationService.CreateEditSession();

            var createdClient = editSession.CreateClient(Guid.NewGuid(), "John", new List<PhoneDto> { phone }, null, DateTime.Now);

            // The card number is set with no discount card created for it, so it has no discount
            // type or price category behind it.
            editSession.ChangeClientCardNumber(cardNumber, createdClient);

            operationService.SubmitChanges(adminCredentials, editSession);
        }

        [Ignore("")]
        [Description("RMS-44055")]
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeClientCardNumber_DiscountCardWithNonUniqueCardNumber()
        {
            var phone = new PhoneDto
            {
                PhoneValue = Phone,
                IsMain = true
            };

            var cardNumber = $"010107{ApiVersion}";

            var editSession = operationService.CreateEditSession();

            var createdClient = editSession.CreateClient(Guid.NewGuid(), "John", new List<PhoneDto> { phone }, null, DateTime.Now);

            editSession.ChangeClientCardNumber(cardNumber, createdClient);

            operationService.SubmitChanges(adminCredentials, editSession);

            var editSessionSecond = operationService.CreateEditSession();

            // The same phone object is reused for the second client; only the shared card number
            // is expected to make the submit fail.
            var createdClientSecond = editSessionSecond.CreateClient(Guid.NewGuid(), "John", new List<PhoneDto> { phone }, null, DateTime.Now);

            editSessionSecond.ChangeClientCardNumber(cardNumber, createdClientSecond);

            Assert.Throws<InvalidOperationException>(() => operationService.SubmitChanges(adminCredentials, editSessionSecond));
        }

        [Test]
        [TestCase("(.,^${}[](|)*+-?\\=)")]
        [TestCaseSource(nameof(ValidCardNumbers))]
        public void CreateClient_DiscountCardValidCardNumbers(string cardNumber)
        {
            // Three random Latin-1 characters are appended, so the stored value differs between
            // runs; the assertion compares against this suffixed value exactly.
            cardNumber += Rand.GetRandomStringLatin1(3);

            var editSession = operationService.CreateEditSession();

            // The explicit case consists of regular-expression metacharacters, checking that they
            // are stored literally as a card number.
            var createClient = editSession.CreateClient(Guid.NewGuid(), "Jenny", null, cardNumber, DateTime.Now);

            var submittedEntities = operationService.SubmitChanges(adminCredentials, editSession);

            var submittedClient = submittedEntities.Get<IClient>(createClient);

            Assert.AreEqual(cardNumber, submittedClient.CardNumber);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        [TestCase("(.,^$[]{}(|)*+-?\\=)")]
        [TestCaseSource(nameof(ValidCardNumbers))]
        public void ChangeClientCardNumber_DiscountCardWithValidCardNumbers(string validCardNumber)
        {
            // Suffixed the same way as in the create test, so each run assigns a card number that
            // differs from earlier runs.
            validCardNumber += Rand.GetRandomStringLatin1(3);

            var phone = new PhoneDto
            {
                PhoneValue = Phone,
                IsMain = true
            };

            var editSession = operationService.CreateEditSession();

            var createdClient = editSession.CreateClient(Guid.NewGuid(), "John", new List<PhoneDto> { phone }, null, DateTime.Now);

            editSession.ChangeClientCardNumber(validCardNumber, createdClient);

            operationService.SubmitChanges(adminCredentials, editSession);
        }

        [Test]
        [Category("Universal")]
        public void CreateClientWithEmptyGuid()
        {
            // Uses its own phone value rather than the shared constant.
            var phone = new PhoneDto
            {
                PhoneValue = "+78945612365",
                IsMain = true
            };

            var editSession = operationService.CreateEditSession();

            // Both queuing and submitting are inside the lambda, so the expected exception may
            // come from either CreateClient or SubmitChanges.
            Assert.Throws<ArgumentOutOfRangeException>(() =>
            {
                editSession.CreateClient(Guid.Empty, "Test", new List<PhoneDto> { phone }, null, DateTime.Now);

                operationService.SubmitChanges(adminCredentials, editSession);
            });
        }

        /// <summary>
        /// Each yielded value becomes one case of the invalid-phone test: empty, blank, a country
        /// prefix alone, and random digit strings of 10 and 14 characters regenerated whenever the
        /// source is enumerated.
        /// </summary>
        private static IEnumerable<string> InvalidPhones()
        {
            yield return "";
            yield return " ";
            yield return "+7";
            yield return Rand.GetRandomStringNumber(10);
            yield return Rand.GetRandomStringNumber(14);
        }

        /// <summary>
        /// Yields one random seven-character Latin-1 string; the tests add three more characters,
        /// giving ten in total.
        /// </summary>
        private static IEnumerable<string> ValidCardNumbers()
        {
            yield return Rand.GetRandomStringLatin1(7);
        }
    }
}
