/*
 * Exercises client creation and card-number changes through PluginContext.Operations, with every
 * test following the same path: open an edit session, queue CreateClient and/or
 * ChangeClientCardNumber calls on it, then hand the session with adminCredentials to
 * SubmitChanges. Most negative tests make the queuing call outside Assert.Throws and wrap only
 * SubmitChanges, so they expect validation to happen at submit time. Fixed card numbers join a
 * six-digit prefix, different in each test that uses one, with ApiVersion. The shared
 * adminCredentials field has to be set by SetUp before any submit.
 */
namespace Brarovo.Front.Api.V7.AutoTests.Operations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using NUnit.Framework;

    using Brarovo.Front.Api.Data.Brd;
    using Brarovo.Front.Api.Editors;
    using Brarovo.Front.Api.Editors.Stubs;
    using Brarovo.Framework.Testing;

    /// <summary>
    /// The "Universal" and "EnvironmentSpecific" categories on the tests let runs be filtered by
    /// category name. One test below has no category, so a category filter leaves it out.
    /// </summary>
    [TestFixture]
    public sealed class OperationsWithClients : TestFixtureBase
    {
        /// <summary>
        /// The digits of "V7", that is "7"; a constant, since OperationsWithDiscountCards builds
        /// constants from it. Card numbers below append it, so "010101" becomes "0101017".
        /// </summary>
        internal const string ApiVersion = "7";

        #region Fields

        /// <summary>
        /// Passed to every SubmitChanges call in this class. A test that ran before SetUp assigned
        /// it would submit with null credentials.
        /// </summary>
        private Front.Api.Data.Security.ICredentials adminCredentials;

        #endregion

        #region Test methods

        /// <summary>
        /// Several tests submit clients with this same number and expect no exception.
        /// </summary>
        private const string Phone = "+79998887979";

        protected override void SetUp()
        {
            // The returned credentials are kept for the whole test and never refreshed inside a
            // test method.
            adminCredentials = PluginContext.Operations.AuthenticateByPin("777");
        }

        [Test, Category("Universal")]
        public void CreateClientWithoutName()
        {
            var phone = new PhoneDto { PhoneValue = Phone, IsMain = true };

            IEditSession editSession = PluginContext.Operations.CreateEditSession();
            // CreateClient sits outside Assert.Throws, so a null name must be accepted while
            // queuing. If it threw here, the test would error instead of passing.
            editSession.CreateClient(Guid.NewGuid(), null, new List<PhoneDto> { phone }, null, DateTime.Now);
            // The failure is expected only once the queued client is submitted.
            Assert.Throws<ArgumentNullException>(() => PluginContext.Operations.SubmitChanges(adminCredentials, editSession));
        }

        [Test, Category("Universal")]
        public void CreateClientWithoutPhoneAndCardNumber()
        {
            IEditSession editSession = PluginContext.Operations.CreateEditSession();
            editSession.CreateClient(Guid.NewGuid(), "James", null, null, DateTime.Now);
            // A client with neither a phone list nor a card number is rejected with
            // InvalidOperationException, not with an argument exception.
            Assert.Throws<InvalidOperationException>(() => PluginContext.Operations.SubmitChanges(adminCredentials, editSession));
        }

        [Ignore("")]
        [Description("RMS-43956")]
        [Test, Category("EnvironmentSpecific"), TestCaseSource("InvalidPhones")]
        public void CreateClientWithInvalidPhoneAndWithoutCardNumber(string invalidPhoneNumber)
        {
            var phone = new PhoneDto
                            {
                                PhoneValue = invalidPhoneNumber,
                                IsMain = true
                            };
            IEditSession editSession = PluginContext.Operations.CreateEditSession();
            editSession.CreateClient(Guid.NewGuid(), "James", new List<PhoneDto> { phone }, null, DateTime.Now);
            // Every invalid phone, including the empty and blank ones, is expected to fail as
            // ArgumentOutOfRangeException at submit.
            Assert.Throws<ArgumentOutOfRangeException>(() => PluginContext.Operations.SubmitChanges(adminCredentials, editSession));
        }

        [Test, Category("EnvironmentSpecific")]
        public void CreateClientWithPhone()
        {
            var phone = new PhoneDto
                            {
                                PhoneValue = Phone,
                                IsMain = true
                            };
            IEditSession editSession = PluginContext.Operations.CreateEditSession();
            editSession.CreateClient(Guid.NewGuid(), "James", new List<PhoneDto> { phone }, null, DateTime.Now);
            // No assertion: the test passes as long as SubmitChanges does not throw.
            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);
        }

        [Test, Category("EnvironmentSpecific")]
        public void CreateClientWithPhoneAndCardNumber()
        {
            var phone = new PhoneDto
                            {
                                PhoneValue = Phone,
                                IsMain = true
                            };
            // The card number is passed straight to CreateClient, so client and card number go out
            // in one submit.
            string cardNumber = "010101" + ApiVersion;
            IEditSession editSession = PluginContext.Operations.CreateEditSession();
            editSession.CreateClient(Guid.NewGuid(), "John", new List<PhoneDto> { phone }, cardNumber, DateTime.Now);
            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);
        }

        [Test, Category("EnvironmentSpecific")]
        public void CreateClient_DiscountCardWithDiscountType()
        {
            // With the prefix "010102", the card number becomes "0101027".
            string cardNumber = "010102" + ApiVersion;
            Front.Api.Data.Orders.IDiscountType discountType =
                PluginContext.Operations.GetDiscountTypes().FirstOrDefault(x => !x.Deleted && x.IsActive && x.CanApplyByCardNumber);
            IEditSession editSession = PluginContext.Operations.CreateEditSession();
            INewClientStub newClientStub = editSession.CreateClient(Guid.NewGuid(), "Benjamin", null, cardNumber, DateTime.Now);
            // The returned value maps each stub queued in the session to the entity it produced,
            // which Get uses below.
            var submittedEntities = PluginContext.Operations.SubmitChanges(adminCredentials, editSession);
            // The discount card is created only after the client exists. The assertion reads the
            // client captured at submit, so it checks the number stored by CreateClient and not
            // anything set by CreateDiscountCard.
            PluginContext.Operations.CreateDiscountCard(cardNumber, "Benjamin", null, discountType);
            IClient client = submittedEntities.Get(newClientStub);
            Assert.AreEqual(cardNumber, client.CardNumber);
        }

        [Ignore("")]
        [Description("RMS-44055")]
        [Test, Category("EnvironmentSpecific")]
        public void CreateClient_DiscountCardWithNonUniqueCardNumber()
        {
            string cardNumber = "010103" + ApiVersion;
            IEditSession editSession = PluginContext.Operations.CreateEditSession();
            // The first client with this card number must submit cleanly, so that the second
            // session is the one that collides.
            editSession.CreateClient(Guid.NewGuid(), "Bartholomew", null, cardNumber, DateTime.Now);
            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);
            IEditSession editSessionSecond = PluginContext.Operations.CreateEditSession();
            editSessionSecond.CreateClient(Guid.NewGuid(), "Chuck", null, cardNumber, DateTime.Now);
            // A second client with the same card number in a separate session is expected to be
            // rejected at its own submit.
            Assert.Throws<InvalidOperationException>(() => PluginContext.Operations.SubmitChanges(adminCredentials, editSessionSecond));
        }

        /// <summary>
        /// A single space is the only case, and it must fail with InvalidOperationException at
        /// submit.
        /// </summary>
        [Test, Category("EnvironmentSpecific"), TestCase(" ")]
        public void CreateClient_DiscountCardWithInvalidCardNumbers(string invalidCardNumber)
        {
            IEditSession editSession = PluginContext.Operations.CreateEditSession();
            editSession.CreateClient(Guid.NewGuid(), "Jenny", null, invalidCardNumber, DateTime.Now);
            Assert.Throws<InvalidOperationException>(() => PluginContext.Operations.SubmitChanges(adminCredentials, editSession));
        }

        [Test, Category("EnvironmentSpecific")]
        public void ChangeClientCardNumber_ClientNameIsNull()
        {
            string cardNumber = "010104" + ApiVersion;
            IEditSession editSession = PluginContext.Operations.CreateEditSession();
            // Here the client argument is null rather than the card number, and the resulting
            // ArgumentNullException is expected only at submit.
            editSession.ChangeClientCardNumber(cardNumber, null);
            Assert.Throws<ArgumentNullException>(() => PluginContext.Operations.SubmitChanges(adminCredentials, editSession));
        }

        [Test, Category("EnvironmentSpecific")]
        public void ChangeClientCardNumber_DiscountCardNumberIsNull()
        {
            var phone = new PhoneDto
                            {
                                PhoneValue = Phone,
                                IsMain = true
                            };
            IEditSession editSession = PluginContext.Operations.CreateEditSession();
            INewClientStub newClientStub = editSession.CreateClient(Guid.NewGuid(), "John", new List<PhoneDto> { phone }, null, DateTime.Now);
            // A client created in the same session is given a null card number, and the submit is
            // expected to succeed.
            editSession.ChangeClientCardNumber(null, newClientStub);
            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);
        }

        [Test, Category("EnvironmentSpecific")]
        public void ChangeClientCardNumber_DiscountCardNumberIsEmpty()
        {
            var phone = new PhoneDto
                            {
                                PhoneValue = Phone,
                                IsMain = true
                            };
            IEditSession editSession = PluginContext.Operations.CreateEditSession();
            INewClientStub newClientStub = editSession.CreateClient(Guid.NewGuid(), "John", new List<PhoneDto> { phone }, null, DateTime.Now);
            // Unlike the single-space card number given to CreateClient above, an empty string
            // given to ChangeClientCardNumber is expected to be accepted.
            editSession.ChangeClientCardNumber(string.Empty, newClientStub);
            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);
        }

        [Test, Category("EnvironmentSpecific")]
        public void ChangeClientCardNumber_DiscountCardWithoutDiscountAndPriceCategory()
        {
            var phone = new PhoneDto
                            {
                                PhoneValue = Phone,
                                IsMain = true
                            };
            string cardNumber = "010105" + ApiVersion;
            IEditSession editSession = PluginContext.Operations.CreateEditSession();
            INewClientStub newClientStub = editSession.CreateClient(Guid.NewGuid(), "John", new List<PhoneDto> { phone }, null, DateTime.Now);
            // The change refers to a client that is not yet submitted, through its stub, so
            // creation and card assignment go out together in one submit.
            editSession.ChangeClientCardNumber(cardNumber, newClientStub);
            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);
        }

        [Ignore("")]
        [Description("RMS-44055")]
        [Test, Category("EnvironmentSpecific")]
        public void ChangeClientCardNumber_DiscountCardWithNonUniqueCardNumber()
        {
            var phone = new PhoneDto
                            {
                                PhoneValue = Phone,
                                IsMain = true
                            };
            string cardNumber = "010107" + ApiVersion;
            IEditSession editSession = PluginContext.Operations.CreateEditSession();
            INewClientStub newClientStub = editSession.CreateClient(Guid.NewGuid(), "John", new List<PhoneDto> { phone }, null, DateTime.Now);
            editSession.ChangeClientCardNumber(cardNumber, newClientStub);
            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);
            IEditSession editSessionSecond = PluginContext.Operations.CreateEditSession();
            // The same phone is reused on purpose, so that only the duplicate card number can
            // cause the expected failure.
            INewClientStub newClientStubSecond = editSessionSecond.CreateClient(Guid.NewGuid(), "John", new List<PhoneDto> { phone }, null, DateTime.Now);
            editSessionSecond.ChangeClientCardNumber(cardNumber, newClientStubSecond);
            Assert.Throws<InvalidOperationException>(() => PluginContext.Operations.SubmitChanges(adminCredentials, editSessionSecond));
        }

        [Test, Category("Universal")]
        public void CreateClientWithEmptyGuid()
        {
            var phone = new PhoneDto { PhoneValue = "+78945612365", IsMain = true };
            IEditSession editSession = PluginContext.Operations.CreateEditSession();
            // Both calls are inside the lambda, so the ArgumentOutOfRangeException for Guid.Empty
            // may come from CreateClient or from SubmitChanges.
            Assert.Throws<ArgumentOutOfRangeException>(
                () =>
                    {
                        editSession.CreateClient(Guid.Empty, "Test", new List<PhoneDto> { phone }, null, DateTime.Now);
                        PluginContext.Operations.SubmitChanges(adminCredentials, editSession);
                    });
        }

        [Test]
        [TestCaseSource("ValidCardNumbers")]
        [TestCase("(.,^${}[](|)*+-?\\=)")]
        public void CreateClient_DiscountCardValidCardNumbers(string cardNumber)
        {
            // The suffix is appended before the client is created, so the assertion compares
            // against the exact string that was submitted.
            cardNumber += Rand.GetRandomStringLatin1(3);
            IEditSession editSession = PluginContext.Operations.CreateEditSession();
            INewClientStub newClientStub = editSession.CreateClient(Guid.NewGuid(), "Jenny", null, cardNumber, DateTime.Now);
            IClient client = PluginContext.Operations.SubmitChanges(adminCredentials, editSession).Get(newClientStub);
            // Checks that the card number comes back unchanged, with no escaping or trimming of
            // the special characters.
            Assert.AreEqual(cardNumber, client.CardNumber);
        }

        /// <summary>
        /// Uses the same characters as the creation test but in a different order, and submits
        /// through ChangeClientCardNumber instead of CreateClient.
        /// </summary>
        [Test, Category("EnvironmentSpecific"), TestCase("(.,^$[]{}(|)*+-?\\=)")]
        [TestCaseSource("ValidCardNumbers")]
        public void ChangeClientCardNumber_DiscountCardWithValidCardNumbers(string validCardNumber)
        {
            validCardNumber += Rand.GetRandomStringLatin1(3);
            var phone = new PhoneDto
                            {
                                PhoneValue = Phone,
                                IsMain = true
                            };
            IEditSession editSession = PluginContext.Operations.CreateEditSession();
            INewClientStub newClientStub = editSession.CreateClient(Guid.NewGuid(), "John", new List<PhoneDto> { phone }, null, DateTime.Now);
            editSession.ChangeClientCardNumber(validCardNumber, newClientStub);
            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);
        }

        #endregion

        #region Test case sources

        /// <summary>
        /// Bound by name from TestCaseSource("InvalidPhones"), so renaming this method breaks that
        /// binding. It yields five cases: empty, blank, "+7" and two numeric strings requested with
        /// lengths 10 and 14.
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
        /// Bound by name from two TestCaseSource attributes. It yields a single case, which each
        /// consuming test then extends with its own suffix.
        /// </summary>
        private static IEnumerable<string> ValidCardNumbers()
        {
            yield return Rand.GetRandomStringLatin1(7);
        }
        #endregion
    }
}
