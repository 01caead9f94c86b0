/*
 * NUnit tests for creating clients and for setting a client's discount card number through an
 * operation service. Each test gets a fresh edit session from the service and records one or more
 * client changes into it. It then submits the session with the administrator credentials obtained
 * in SetUp. A test either expects the submit to succeed, expects a specific exception, or reads
 * the submitted client back through Get and compares its card number. The service and credentials
 * are fields shared by all tests, and the InvalidPhones and ValidCardNumbers iterators supply the
 * parameterized cases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Brarovo.Front.Api.V5.Data.DataTransferObjects;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Api.V5.Editors;
using Brarovo.Front.Api.V5.Editors.Stubs;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;

namespace Brarovo.Front.Api.V5.AutoTests.Operations
{
    /// <summary>
    /// Работа с гостями
    /// </summary>
    [TestFixture]
    public sealed class OperationsWithClients : TestFixtureBase
    {
        /// <summary>
        /// Main phone number used by most tests, so clients from different tests, and both clients
        /// in the duplicate-card test, are submitted with the same phone.
        /// </summary>
        private const string Phone = "+79998887979";
        /// <summary>
        /// Resolved in SetUp; every test creates edit sessions and submits through this instance.
        /// </summary>
        private IOperationService operationService;
        /// <summary>
        /// Credentials passed to every SubmitChanges call; obtained once in SetUp rather than per
        /// submit.
        /// </summary>
        private ICredentials adminCredentials;
        private const string ApiVersion = "5";

        /// <summary>
        /// Fills the two shared fields that every test body dereferences, so they must be set
        /// before any test runs.
        /// </summary>
        protected override void SetUp()
        {
            // Taken from the global service provider singleton rather than constructed here.
            operationService = ServiceProvider.Instance.GetService<IOperationService>();
            // Authenticates with a fixed PIN; the returned credentials authorize all submits in
            // the fixture.
            adminCredentials = operationService.AuthenticateByPin("777");
        }
        /// <summary>
        /// Создание клиента без имени
        /// </summary>
        [Test, Category("Universal")]
        public void CreateClientWithoutName()
        {
            // Marked as the main phone so the client has a valid contact and the missing name is
            // the only defect.
            var phone = new PhoneDto { PhoneValue = Phone, IsMain = true };
            var editSession = operationService.CreateEditSession();
            // Arguments are id, name, phones, card number, a timestamp, price category and
            // discount type, matching how the other tests fill them. CreateClient sits outside the
            // Assert, so recording a null name must not throw; the ArgumentNullException is
            // expected only when the session is submitted.
            editSession.CreateClient(Guid.NewGuid(), null, new List<PhoneDto> { phone }, null, DateTime.Now, null, null);
            Assert.Throws<ArgumentNullException>(() =>
            {
                operationService.SubmitChanges(adminCredentials, editSession);
            });
        }
        /// <summary>
        /// Создание клиента без номера телефона и карты
        /// </summary>
        [Test, Category("Universal")]
        public void CreateClientWithoutPhoneAndCardNumber()
        {
            var editSession = operationService.CreateEditSession();
            // Neither a phone list nor a card number is given; the test expects submit to reject a
            // client with no identifier of either kind with InvalidOperationException.
            editSession.CreateClient(Guid.NewGuid(), "James", null, null, DateTime.Now, null, null);
            Assert.Throws<InvalidOperationException>(() =>
            {
                operationService.SubmitChanges(adminCredentials, editSession);
            });
        }
        /// <summary>
        /// Создание клиента с невалидным номером телефона и без номера карты
        /// </summary>
        [Ignore(""), Description("RMS-43956"), Test, Category("EnvironmentSpecific"), TestCaseSource(nameof(InvalidPhones))]
        public void CreateClientWithInvalidPhoneAndWithoutCardNumber(string invalidPhoneNumber)
        {
            // Runs once per value from InvalidPhones; each must fail at submit with
            // ArgumentOutOfRangeException, not at the CreateClient call.
            var phone = new PhoneDto { PhoneValue = invalidPhoneNumber, IsMain = true };
            var editSession = operationService.CreateEditSession();
            editSession.CreateClient(Guid.NewGuid(), "James", new List<PhoneDto> { phone }, null, DateTime.Now, null, null);
            Assert.Throws<ArgumentOutOfRangeException>(() =>
            {
                operationService.SubmitChanges(adminCredentials, editSession);
            });
        }
        /// <summary>
        /// Создание клиента с номером телефона
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void CreateClientWithPhone()
        {
            var phone = new PhoneDto { PhoneValue = Phone, IsMain = true };
            var editSession = operationService.CreateEditSession();
            editSession.CreateClient(Guid.NewGuid(), "James", new List<PhoneDto> { phone }, null, DateTime.Now, null, null);
            // Has no assertion; the test passes as long as SubmitChanges does not throw.
            operationService.SubmitChanges(adminCredentials, editSession);
        }
        /// <summary>
        /// Создание клиента с номером телефона и карты
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void CreateClientWithPhoneAndCardNumber()
        {
            var phone = new PhoneDto { PhoneValue = Phone, IsMain = true };
            var editSession = operationService.CreateEditSession();
            // Phone and card number together, with no price category or discount type, is expected
            // to submit without error.
            editSession.CreateClient(Guid.NewGuid(), "John", new List<PhoneDto> { phone }, "0101015", DateTime.Now, null, null);
            operationService.SubmitChanges(adminCredentials, editSession);
        }
        /// <summary>
        /// Создание клиента с картой с уже указанными типом скидки и категорией цены (Error)
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void CreateClient_DiscountCardWithDiscountTypeAndPriceCategory()
        {
            // Takes the first discount type that is not deleted, is active and can be applied by
            // discount card; FirstOrDefault yields null if none matches, and that null then
            // reaches CreateClient.
            var discountType =
                operationService.GetDiscountTypes().FirstOrDefault(
                    x => x.Deleted == false && x.IsActive && x.CanApplyByDiscountCard == true);

            // Any price category will do; only the fact that one is supplied matters here.
            var priceCategory = operationService.GetPriceCategories().FirstOrDefault();

            var editSession = operationService.CreateEditSession();
            // Supplying both a price category and a discount type for the card is the condition
            // this test expects SubmitChanges to reject.
            editSession.CreateClient(Guid.NewGuid(), "Benjamin", null, "0101025", DateTime.Now, priceCategory,
                discountType);
            Assert.Throws<InvalidOperationException>(() =>
            {
                operationService.SubmitChanges(adminCredentials, editSession);
            });
        }
        /// <summary>
        /// Создание клиента с картой с уже указанным типом скидки
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void CreateClient_DiscountCardWithDiscountType()
        {
            // This filter uses CanApplyByCardNumber, unlike the CanApplyByDiscountCard filter in
            // most other tests.
            var discountType =
                operationService.GetDiscountTypes().FirstOrDefault(
                    x => x.Deleted == false && x.IsActive && x.CanApplyByCardNumber == true);

            var editSession = operationService.CreateEditSession();
            var client = editSession.CreateClient(Guid.NewGuid(), "Benjamin", null, "0101025", DateTime.Now, null, discountType);
            // SubmitChanges returns the submitted entities, and Get maps the stub returned by
            // CreateClient to the stored client.
            var submittedClient = operationService.SubmitChanges(adminCredentials, editSession).Get(client);
            // Checks the card number survives the round trip unchanged.
            Assert.AreEqual("0101025", submittedClient.CardNumber);
        }
        /// <summary>
        /// Создание клиента с картой с одинаковым номером
        /// </summary>
        [Ignore(""), Description("RMS-44055"), Test, Category("EnvironmentSpecific")]
        public void CreateClient_DiscountCardWithNonUniqueCardNumber()
        {
            var discountType =
                operationService.GetDiscountTypes().FirstOrDefault(
                    x => x.Deleted == false && x.IsActive && x.CanApplyByCardNumber == true);

            var editSession = operationService.CreateEditSession();
            editSession.CreateClient(Guid.NewGuid(), "Bartholomew", null, "0101035", DateTime.Now, null, discountType);

            // The first submit must succeed and store card 0101035 before the second session tries
            // to reuse it; swapping the order would change what is tested.
            operationService.SubmitChanges(adminCredentials, editSession);

            var editSessionSecond = operationService.CreateEditSession();
            editSessionSecond.CreateClient(Guid.NewGuid(), "Chuck", null, "0101035", DateTime.Now, null, discountType);
            Assert.Throws<InvalidOperationException>(() =>
            {
                // Only this second submit, which reuses the same card number under another name,
                // is expected to throw.
                operationService.SubmitChanges(adminCredentials, editSessionSecond);
            });
        }

        /// <summary>
        /// Создание клиента с картой с невалидным номером карты
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        [TestCase(" ")]
        public void CreateClient_DiscountCardWithInvalidCardNumbers(string invalidCardNumber)
        {
            // The only case is a single space, so a whitespace-only card number is expected to
            // fail at submit.
            var discountType =
                operationService.GetDiscountTypes().FirstOrDefault(
                    x => x.Deleted == false && x.IsActive && x.CanApplyByDiscountCard == true);

            var editSession = operationService.CreateEditSession();
            editSession.CreateClient(Guid.NewGuid(), "Jenny", null, invalidCardNumber, DateTime.Now, null, discountType);
            Assert.Throws<InvalidOperationException>(() =>
            {
                operationService.SubmitChanges(adminCredentials, editSession);
            });
        }

        /// <summary>
        /// Простановка/обновление номера дисконтной карты для существующего клиента
        /// (отсутствует имя клиента)
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void ChangeClientCardNumber_ClientNameIsNull()
        {
            var discountType =
                operationService.GetDiscountTypes().FirstOrDefault(
                    x => x.Deleted == false && x.IsActive && x.CanApplyByDiscountCard == true);

            var editSession = operationService.CreateEditSession();
            // The cast gives the null literal the IClientStub type, which fixes which method the
            // call binds to. A null client is expected to surface as ArgumentNullException at
            // submit, not when the change is recorded.
            editSession.ChangeClientCardNumber("0101045", (IClientStub)null, null, discountType);
            Assert.Throws<ArgumentNullException>(() =>
            {
                operationService.SubmitChanges(adminCredentials, editSession);
            });
        }

        /// <summary>
        /// Простановка/обновление (null) номера дисконтной карты для существующего клиента
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void ChangeClientCardNumber_DiscountCardNumberIsNull()
        {
            var phone = new PhoneDto { PhoneValue = Phone, IsMain = true };

            var discountType =
                operationService.GetDiscountTypes().FirstOrDefault(
                    x => x.Deleted == false && x.IsActive && x.CanApplyByDiscountCard == true);

            var editSession = operationService.CreateEditSession();
            // The client is only recorded in this session, so the card change below targets an
            // unsubmitted stub and both changes go in a single submit.
            var client = editSession.CreateClient(Guid.NewGuid(), "John", new List<PhoneDto> { phone }, null, DateTime.Now, null, null);

            // A null card number with a discount type is expected to be accepted.
            editSession.ChangeClientCardNumber(null, client, null, discountType);
            operationService.SubmitChanges(adminCredentials, editSession);
        }

        /// <summary>
        /// Простановка/обновление пустого номера дисконтной карты для существующего клиента
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void ChangeClientCardNumber_DiscountCardNumberIsEmpty()
        {
            var phone = new PhoneDto { PhoneValue = Phone, IsMain = true };

            var discountType =
                operationService.GetDiscountTypes().FirstOrDefault(
                    x => x.Deleted == false && x.IsActive && x.CanApplyByDiscountCard == true);

            var editSession = operationService.CreateEditSession();
            var client = editSession.CreateClient(Guid.NewGuid(), "John", new List<PhoneDto> { phone }, null, DateTime.Now, null, null);

            // An empty string is expected to be accepted here, while a single space at client
            // creation is expected to fail.
            editSession.ChangeClientCardNumber(string.Empty, client, null, discountType);
            operationService.SubmitChanges(adminCredentials, editSession);
        }

        /// <summary>
        /// Простановка/обновление номера дисконтной карты для существующего клиента с уже указанными 
        /// типом скидки и категорией цены (Error)
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void ChangeClientCardNumber_DiscountCardWithDiscountAndPriceCategory()
        {
            var phone = new PhoneDto { PhoneValue = Phone, IsMain = true };

            var discountType =
                operationService.GetDiscountTypes().FirstOrDefault(
                    x => x.Deleted == false && x.IsActive && x.CanApplyByDiscountCard == true);

            var priceCategory = operationService.GetPriceCategories().FirstOrDefault();

            var editSession = operationService.CreateEditSession();
            var client = editSession.CreateClient(Guid.NewGuid(), "John", new List<PhoneDto> { phone }, null, DateTime.Now, null, null);

            // As with creation, giving both a price category and a discount type with the card is
            // expected to be rejected at submit.
            editSession.ChangeClientCardNumber("0101045", client, priceCategory, discountType);
            Assert.Throws<InvalidOperationException>(() =>
            {
                operationService.SubmitChanges(adminCredentials, editSession);
            });
        }

        /// <summary>
        /// Простановка/обновление номера дисконтной карты для существующего клиента без указанных 
        /// типа скидки и категории цены
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void ChangeClientCardNumber_DiscountCardWithoutDiscountAndPriceCategory()
        {
            var phone = new PhoneDto { PhoneValue = Phone, IsMain = true };

            var editSession = operationService.CreateEditSession();
            var client = editSession.CreateClient(Guid.NewGuid(), "John", new List<PhoneDto> { phone }, null, DateTime.Now, null, null);

            // A card number with neither price category nor discount type is expected to be
            // accepted.
            editSession.ChangeClientCardNumber("0101055", client, null, null);
            operationService.SubmitChanges(adminCredentials, editSession);
        }

        /// <summary>
        /// Простановка/обновление номера дисконтной карты для существующего клиента с указанным 
        /// типом скидки
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void ChangeClientCardNumber_DiscountCardWithDiscount()
        {
            var phone = new PhoneDto { PhoneValue = Phone, IsMain = true };

            var discountType =
                operationService.GetDiscountTypes().FirstOrDefault(
                    x => x.Deleted == false && x.IsActive && x.CanApplyByDiscountCard == true);

            var editSession = operationService.CreateEditSession();
            var client = editSession.CreateClient(Guid.NewGuid(), "John", new List<PhoneDto> { phone }, null, DateTime.Now, null, null);

            editSession.ChangeClientCardNumber("0101065", client, null, discountType);
            var submittedEntities = operationService.SubmitChanges(adminCredentials, editSession);
            // Reads the client back from the submit result to confirm the new card number was
            // applied.
            Assert.AreEqual("0101065", submittedEntities.Get(client).CardNumber);
        }

        /// <summary>
        /// Простановка/обновление номера дисконтной карты для существующего клиента с одинаковым номером
        /// </summary>
        [Ignore(""), Description("RMS-44055"), Test, Category("EnvironmentSpecific")]
        public void ChangeClientCardNumber_DiscountCardWithNonUniqueCardNumber()
        {
            var phone = new PhoneDto { PhoneValue = Phone, IsMain = true };
            
            var discountType =
                operationService.GetDiscountTypes().FirstOrDefault(
                    x => x.Deleted == false && x.IsActive && x.CanApplyByDiscountCard == true);

            var editSession = operationService.CreateEditSession();
            var client = editSession.CreateClient(Guid.NewGuid(), "John", new List<PhoneDto> { phone }, null, DateTime.Now, null, null);

            editSession.ChangeClientCardNumber("0101075", client, null, discountType);
            // The first session must commit card 0101075 before the second session claims it.
            operationService.SubmitChanges(adminCredentials, editSession);

            var editSessionSecond = operationService.CreateEditSession();
            // The second client reuses the same name and phone, so the card number is the clash
            // the test targets.
            var client2 = editSessionSecond.CreateClient(Guid.NewGuid(), "John", new List<PhoneDto> { phone }, null, DateTime.Now, null, null);

            editSessionSecond.ChangeClientCardNumber("0101075", client2, null, discountType);
            Assert.Throws<InvalidOperationException>(() =>
            {
                operationService.SubmitChanges(adminCredentials, editSessionSecond);
            });
        }
        
        /// <summary>
        /// Простановка/обновление валидного номера дисконтной карты для существующего клиента
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        [TestCaseSource(nameof(ValidCardNumbers)), TestCase("(.,^$[]{}(|)*+-?\\=)")]
        public void ChangeClientCardNumber_DiscountCardWithValidCardNumbers(string validCardNumber)
        {
            // Appends three random Latin characters, so the value from ValidCardNumbers grows from
            // 7 to 10 characters, and the fixed case of regular-expression metacharacters gets a
            // random tail as well.
            validCardNumber += Rand.GetRandomStringLatin1(3);

            var phone = new PhoneDto { PhoneValue = Phone, IsMain = true };

            var discountType =
                operationService.GetDiscountTypes().FirstOrDefault(
                    x => x.Deleted == false && x.IsActive && x.CanApplyByDiscountCard == true);

            var editSession = operationService.CreateEditSession();
            var client = editSession.CreateClient(Guid.NewGuid(), "John", new List<PhoneDto> { phone }, null, DateTime.Now, null, null);

            // The card is set on the client recorded just above, in the same session, before
            // anything is submitted.
            editSession.ChangeClientCardNumber(validCardNumber, client, null, discountType);
            operationService.SubmitChanges(adminCredentials, editSession);
        }
        /// <summary>
        /// СОздание клиента с валидным номером карты
        /// </summary>
        [Test]
        [TestCase("(.,^${}[](|)*+-?\\=)")]
        [TestCaseSource(nameof(ValidCardNumbers))]
        public void CreateClient_DiscountCardValidCardNumbers(string cardNumber)
        {
            // The suffix is added before CreateClient, so the assertion below compares against the
            // same extended value that was sent.
            cardNumber += Rand.GetRandomStringLatin1(3);
            var discountType =
                operationService.GetDiscountTypes().FirstOrDefault(
                    x => x.Deleted == false && x.IsActive && x.CanApplyByDiscountCard == true);

            var editSession = operationService.CreateEditSession();
            // No phones are given, so the card number is the client's only identifier.
            var client = editSession.CreateClient(Guid.NewGuid(), "Jenny", null, cardNumber, DateTime.Now, null, discountType);
            var submittedClient = operationService.SubmitChanges(adminCredentials, editSession).Get(client);
            // The submitted client must carry the exact suffixed string, metacharacters included.
            Assert.AreEqual(cardNumber, submittedClient.CardNumber);
        }

        /// <summary>
        /// Создание клиента с верификацией id клиента равного пустому guid
        /// </summary>
        [Test, Category("Universal")]
        public void CreateClientWithEmptyGuid()
        {
            // Uses its own phone rather than the shared constant.
            var phone = new PhoneDto { PhoneValue = "+78945612365", IsMain = true };

            var editSession = operationService.CreateEditSession();

            // Both CreateClient and SubmitChanges run inside the lambda, so the
            // ArgumentOutOfRangeException for Guid.Empty may come from either call.
            Assert.Throws<ArgumentOutOfRangeException>(() =>
            {
                editSession.CreateClient(Guid.Empty, "Test", new List<PhoneDto> { phone }, null, DateTime.Now, null, null);
                operationService.SubmitChanges(adminCredentials, editSession);
            });
        }

        /// <summary>
        /// Five phone values the creation test expects to be rejected: empty, a space, a country
        /// prefix alone, and random digit strings of 10 and 14 digits without a plus.
        /// </summary>
        private static IEnumerable<string> InvalidPhones()
        {
            yield return "";
            yield return " ";
            yield return "+7";
            // The random strings are generated when NUnit enumerates the source, so these two
            // cases differ from run to run.
            yield return Rand.GetRandomStringNumber(10);
            yield return Rand.GetRandomStringNumber(14);
        }

        private static IEnumerable<string> ValidCardNumbers()
        {
            // Yields one case of seven random Latin characters; both consuming tests append three
            // more.
            yield return Rand.GetRandomStringLatin1(7);
        }
    }
}
