/*
 * Drives the front API's delivery-order operations end to end and checks what the server accepts,
 * rejects and stores. Nearly every test builds a fresh order through CreateDeliveryOrder, which
 * fills an edit session with the order, its guests and one product item, submits it with the given
 * credentials and returns the saved order. Edits follow one pattern: open a new edit session,
 * record the change, submit it, read the order back by id, then assert on the stored values. A few
 * operations are called directly with credentials instead. The credentials set in SetUp and the
 * static deliveryNumber counter are shared by all tests, and some tests open or close cafe
 * sessions on the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Api.Exceptions;

using Brarovo.Framework.Testing;

using NUnit.Framework;

using Brarovo.Front.Api.Extensions;

namespace Brarovo.Front.Api.V7.AutoTests.Operations
{
    /// <summary>
    /// Every test is in the EnvironmentSpecific category. The tests look up client, street,
    /// product, payment, removal and discount ids from EnvironmentSpecificValues, and other
    /// entities by exact name. Those entities must exist on the server under test, and a name
    /// lookup done with Single needs exactly one match.
    /// </summary>
    [TestFixture]
    public sealed class OperationsWithDeliveries : TestFixtureBase
    {
        /// <summary>
        /// The name the server is expected to give a guest added with a null name. In
        /// CreateDelivery the unnamed guest is first, and in
        /// ChangeDeliverySplitBetweenPersons_SeveralGuests it is second. Both get this value, so it
        /// does not follow the guest's position in the list.
        /// </summary>
        private const string FirstGuestName = "Гость 1";

        /// <summary>
        /// Performs the two PIN logins whose credentials the tests reuse. adminCredentials signs
        /// every order creation, submit and direct operation in this fixture.
        /// userForCentralizedDeliveryCredentials is used only to open or close cafe sessions.
        /// </summary>
        protected override void SetUp()
        {
            adminCredentials = PluginContext.Operations.AuthenticateByPin("777");
            userForCentralizedDeliveryCredentials = PluginContext.Operations.AuthenticateByPin("12344321");
        }

        #region CreateDelivery

        /// <summary>
        /// Happy path with two guests, the first unnamed. Checks guest names and counts, that
        /// exactly one product item exists (the helper adds it to the last guest), that no origin
        /// name is set yet, and the initial New order and delivery statuses. ResultSum 100 is the
        /// stored total for that single item of quantity 1 in this environment.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateDelivery()
        {
            // Post-increment: the test gets the counter's current value and the static counter
            // moves on, so the next test in the process gets the next number. The variable holds
            // an int, which the helper passes as the order number.
            var deliveryNumberString = deliveryNumber++;

            // Loads the environment's configured client by id; the helper attaches it to the order
            // as its client.
            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            // Helper argument order: delivery id wanted, number, phone wanted, address wanted,
            // client, guest count, guest names (one per guest), service type, delivery operator
            // wanted, credentials.
            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                2,
                new List<string> { null, "Иван Ильич" },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            // Both counts are 2 here. Guests counts the guests actually added, and
            // EstimatedGuestsCount starts at the same value; ChangeEstimatedOrderGuestsCount later
            // shows the two can differ.
            Assert.AreEqual(2, deliveryOrder.Guests.Count);
            Assert.AreEqual(2, deliveryOrder.EstimatedGuestsCount);
            Assert.AreEqual(FirstGuestName, deliveryOrder.Guests[0].Name);
            Assert.AreEqual("Иван Ильич", deliveryOrder.Guests[1].Name);
            Assert.AreEqual(1, deliveryOrder.Items.Count);
            // A new order has no origin name until ChangeOrderOriginName sets one.
            Assert.IsNull(deliveryOrder.OriginName);
            Assert.AreEqual(OrderServiceTypes.PersonalDelivery, deliveryOrder.OrderType.OrderServiceType);
            Assert.AreEqual(OrderStatus.New, deliveryOrder.Status);
            Assert.AreEqual(DeliveryStatus.New, deliveryOrder.DeliveryStatus);
            Assert.AreEqual(100, deliveryOrder.ResultSum);
        }

        /// <summary>
        /// With zero guests the helper adds neither a guest nor a product item, and the submit is
        /// rejected with ConstraintViolationException. The null name list is never read because the
        /// guest loop does not run.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateDelivery_OrderWithoutGuests()
        {
            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            Assert.Throws<ConstraintViolationException>(() => CreateDeliveryOrder(
                                                                true,
                                                                deliveryNumberString,
                                                                true,
                                                                true,
                                                                client,
                                                                0,
                                                                null,
                                                                OrderServiceTypes.PersonalDelivery,
                                                                true,
                                                                adminCredentials));
        }

        /// <summary>
        /// hasDeliveryId false makes the helper pass Guid.Empty as the delivery id, which is
        /// rejected with ArgumentOutOfRangeException. Assert.Throws wraps the whole helper, so the
        /// exception may come from recording or from the submit.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateDelivery_DeliveryIdIsNull()
        {
            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            Assert.Throws<ArgumentOutOfRangeException>(
                () =>
                CreateDeliveryOrder(
                    false,
                    deliveryNumberString,
                    true,
                    true,
                    client,
                    1,
                    new List<string> { null },
                    OrderServiceTypes.PersonalDelivery,
                    true,
                    adminCredentials));
        }

        /// <summary>
        /// Passing null for the int? number is accepted. The order is stored with the usual one
        /// guest, one item and total of 100, so the number is optional.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateDelivery_DeliveryNumberIsNull()
        {
            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                null,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            // Same defaults as CreateDelivery with one guest: the only guest is unnamed and so
            // takes the default name.
            Assert.AreEqual(1, deliveryOrder.Guests.Count);
            Assert.AreEqual(1, deliveryOrder.EstimatedGuestsCount);
            Assert.AreEqual(FirstGuestName, deliveryOrder.Guests[0].Name);
            Assert.AreEqual(1, deliveryOrder.Items.Count);
            Assert.IsNull(deliveryOrder.OriginName);
            Assert.AreEqual(OrderServiceTypes.PersonalDelivery, deliveryOrder.OrderType.OrderServiceType);
            Assert.AreEqual(OrderStatus.New, deliveryOrder.Status);
            Assert.AreEqual(100, deliveryOrder.ResultSum);
        }

        /// <summary>
        /// hasPhone false still builds a PhoneDto, but with PhoneValue null, and only that null
        /// string reaches CreateDeliveryOrder. The expected result is ArgumentNullException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateDelivery_PhoneIsNull()
        {
            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            Assert.Throws<ArgumentNullException>(() => CreateDeliveryOrder(
                                                       true,
                                                       deliveryNumberString,
                                                       false,
                                                       true,
                                                       client,
                                                       1,
                                                       new List<string> { null },
                                                       OrderServiceTypes.PersonalDelivery,
                                                       true,
                                                       adminCredentials));
        }

        /// <summary>
        /// A PersonalDelivery order with no address is rejected with ConstraintViolationException.
        /// The next test shows the Bring type accepts a null address, so the address rule depends
        /// on the service type.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateDelivery_AddressIsNull_CourierDelivery()
        {
            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            Assert.Throws<ConstraintViolationException>(() => CreateDeliveryOrder(
                                                                true,
                                                                deliveryNumberString,
                                                                true,
                                                                false,
                                                                client,
                                                                1,
                                                                new List<string> { null },
                                                                OrderServiceTypes.PersonalDelivery,
                                                                true,
                                                                adminCredentials));
        }

        /// <summary>
        /// A Bring order without an address succeeds with the same defaults as a PersonalDelivery
        /// order, including DeliveryStatus.New and a total of 100.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateDelivery_AddressIsNull_ClientDelivery()
        {
            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                false,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.Bring,
                true,
                adminCredentials);

            // The order keeps the Bring service type it was created with.
            Assert.AreEqual(1, deliveryOrder.Guests.Count);
            Assert.AreEqual(1, deliveryOrder.EstimatedGuestsCount);
            Assert.AreEqual(FirstGuestName, deliveryOrder.Guests[0].Name);
            Assert.AreEqual(1, deliveryOrder.Items.Count);
            Assert.IsNull(deliveryOrder.OriginName);
            Assert.AreEqual(OrderServiceTypes.Bring, deliveryOrder.OrderType.OrderServiceType);
            Assert.AreEqual(OrderStatus.New, deliveryOrder.Status);
            Assert.AreEqual(DeliveryStatus.New, deliveryOrder.DeliveryStatus);
            Assert.AreEqual(100, deliveryOrder.ResultSum);
        }

        /// <summary>
        /// Mirror of the previous case: a Bring order that carries an address is rejected. Each of
        /// the two service types requires its own address state.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateDelivery_ClientDeliveryWithAddress()
        {
            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            Assert.Throws<ConstraintViolationException>(() => CreateDeliveryOrder(
                                                                true,
                                                                deliveryNumberString,
                                                                true,
                                                                true,
                                                                client,
                                                                1,
                                                                new List<string> { null },
                                                                OrderServiceTypes.Bring,
                                                                true,
                                                                adminCredentials));
        }

        /// <summary>
        /// A null service type makes the helper pass a null order type to CreateDeliveryOrder,
        /// which is rejected with ArgumentNullException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateDelivery_OrderTypeIsNull()
        {
            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            Assert.Throws<ArgumentNullException>(() => CreateDeliveryOrder(
                                                       true,
                                                       deliveryNumberString,
                                                       true,
                                                       true,
                                                       client,
                                                       1,
                                                       new List<string> { null },
                                                       null,
                                                       true,
                                                       adminCredentials));
        }

        /// <summary>
        /// DiningRoom is a real order type but not a delivery one, so the submit is rejected with
        /// ConstraintViolationException. The helper picks the last order type with that service
        /// type; if the environment has none, Last throws InvalidOperationException before any
        /// submit.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateDelivery_WrongOrderType()
        {
            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            Assert.Throws<ConstraintViolationException>(() => CreateDeliveryOrder(
                                                                true,
                                                                deliveryNumberString,
                                                                true,
                                                                true,
                                                                client,
                                                                1,
                                                                new List<string> { null },
                                                                OrderServiceTypes.DiningRoom,
                                                                true,
                                                                adminCredentials));
        }

        /// <summary>
        /// A delivery without a client is accepted and stored with the same guests, item, statuses
        /// and total as one with a client.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateDelivery_ClientIsNull()
        {
            var deliveryNumberString = deliveryNumber++;

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                null,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            // Nothing in the stored order's guests, items, status or total depends on having a
            // client.
            Assert.AreEqual(1, deliveryOrder.Guests.Count);
            Assert.AreEqual(1, deliveryOrder.EstimatedGuestsCount);
            Assert.AreEqual(FirstGuestName, deliveryOrder.Guests[0].Name);
            Assert.AreEqual(1, deliveryOrder.Items.Count);
            Assert.IsNull(deliveryOrder.OriginName);
            Assert.AreEqual(OrderServiceTypes.PersonalDelivery, deliveryOrder.OrderType.OrderServiceType);
            Assert.AreEqual(OrderStatus.New, deliveryOrder.Status);
            Assert.AreEqual(DeliveryStatus.New, deliveryOrder.DeliveryStatus);
            Assert.AreEqual(100, deliveryOrder.ResultSum);
        }

        /// <summary>
        /// hasDeliveryOperator false passes a null operator, and the order is still accepted with
        /// the usual defaults.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateDelivery_DeliveryOperatorIsNull()
        {
            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                false,
                adminCredentials);

            Assert.AreEqual(1, deliveryOrder.Guests.Count);
            Assert.AreEqual(1, deliveryOrder.EstimatedGuestsCount);
            Assert.AreEqual(FirstGuestName, deliveryOrder.Guests[0].Name);
            Assert.AreEqual(1, deliveryOrder.Items.Count);
            Assert.IsNull(deliveryOrder.OriginName);
            Assert.AreEqual(OrderServiceTypes.PersonalDelivery, deliveryOrder.OrderType.OrderServiceType);
            Assert.AreEqual(OrderStatus.New, deliveryOrder.Status);
            Assert.AreEqual(DeliveryStatus.New, deliveryOrder.DeliveryStatus);
            Assert.AreEqual(100, deliveryOrder.ResultSum);
        }

        #endregion

        #region ChangeDeliveryPhone

        /// <summary>
        /// Runs once per entry of CorrectPhoneNumbers, bound by name through TestCaseSource, so
        /// renaming that field breaks the binding. Passing means SubmitChanges did not throw; the
        /// stored phone is not read back.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource("CorrectPhoneNumbers")]
        public void ChangeDeliveryPhone(string phoneNumber)
        {
            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            // Edits are recorded on a fresh edit session against the already saved order. They
            // take effect only when SubmitChanges runs with credentials.
            var editSession = PluginContext.Operations.CreateEditSession();
            editSession.ChangeDeliveryPhone(phoneNumber, deliveryOrder);

            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);
        }

        /// <summary>
        /// Uses IncorrectPhoneNumbers and expects the invalid phone to be rejected at submit, not
        /// when ChangeDeliveryPhone records it.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource("IncorrectPhoneNumbers")]
        [Ignore("")]
        [Description("RMS-44627")]
        public void ChangeDeliveryPhone_IncorrectPhoneNumber(string phoneNumber)
        {
            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            var editSession = PluginContext.Operations.CreateEditSession();
            editSession.ChangeDeliveryPhone(phoneNumber, deliveryOrder);

            Assert.Throws<ConstraintViolationException>(
                () => PluginContext.Operations.SubmitChanges(adminCredentials, editSession));
        }

        /// <summary>
        /// ChangeDeliveryPhone itself must accept null, since it sits outside Assert.Throws; the
        /// ArgumentNullException is expected only from SubmitChanges.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeDeliveryPhone_PhoneNumberIsNull()
        {
            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            var editSession = PluginContext.Operations.CreateEditSession();
            editSession.ChangeDeliveryPhone(null, deliveryOrder);

            Assert.Throws<ArgumentNullException>(
                () => PluginContext.Operations.SubmitChanges(adminCredentials, editSession));
        }

        #endregion

        #region ChangeDeliveryAddress

        /// <summary>
        /// Replaces the address with a different house and flat on the same configured street, with
        /// no region. Then reads the order back and compares street id, house and flat.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeDeliveryAddress()
        {
            var addressToChange = new AddressDto
                          {
                              StreetId = EnvironmentSpecificValues.BolshayaKrasnayaStreetId, // @"Большая Красная"
                              RegionId = Guid.Empty,
                              House = "80",
                              Flat = "14"
                          };

            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            var editSession = PluginContext.Operations.CreateEditSession();

            editSession.ChangeDeliveryAddress(addressToChange, deliveryOrder);

            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

            // The local order is a snapshot from creation. It is re-read by id so the assertions
            // see the stored values after the submit.
            deliveryOrder = PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id);

            // The street is compared by id, while house and flat are compared as the strings that
            // were sent.
            Assert.AreEqual(addressToChange.StreetId, deliveryOrder.Address.Street.Id);
            Assert.AreEqual(addressToChange.House, deliveryOrder.Address.House);
            Assert.AreEqual(addressToChange.Flat, deliveryOrder.Address.Flat);
        }

        /// <summary>
        /// Guid.Empty as street id is recorded without error but rejected at submit with
        /// ArgumentOutOfRangeException, as an empty delivery id is at creation.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeDeliveryAddress_StreetIsEmpty()
        {
            var addressToChange = new AddressDto
            {
                StreetId = Guid.Empty,
                RegionId = Guid.Empty,
                House = "80",
                Flat = "14"
            };

            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            var editSession = PluginContext.Operations.CreateEditSession();

            editSession.ChangeDeliveryAddress(addressToChange, deliveryOrder);

            Assert.Throws<ArgumentOutOfRangeException>(
                () => PluginContext.Operations.SubmitChanges(adminCredentials, editSession));
        }

        /// <summary>
        /// Three cases (null, empty and a single space) all fail at submit with
        /// ArgumentOutOfRangeException, so a house made only of whitespace counts as missing.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCase(null)]
        [TestCase("")]
        [TestCase(" ")]
        public void ChangeDeliveryAddress_HouseIsEmpty(string houseNumber)
        {
            var addressToChange = new AddressDto
                          {
                              StreetId = EnvironmentSpecificValues.BolshayaKrasnayaStreetId, // @"Большая Красная"
                              RegionId = Guid.Empty,
                              House = houseNumber,
                              Flat = "14"
                          };

            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            var editSession = PluginContext.Operations.CreateEditSession();

            editSession.ChangeDeliveryAddress(addressToChange, deliveryOrder);

            Assert.Throws<ArgumentOutOfRangeException>(
                () => PluginContext.Operations.SubmitChanges(adminCredentials, editSession));
        }

        #endregion

        #region ChangeDeliveryCourier

        /// <summary>
        /// Assigns a courier found by exact user name; Single throws if the environment has no such
        /// user or more than one. The new order starts with no courier. After submit, the re-read
        /// order's courier must equal the looked-up user.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeDeliveryCourier()
        {
            var courier = PluginContext.Operations.GetUsers().Single(o => o.Name == "7 Админ");

            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            // Order creation sets no courier, even though the helper gives the order a delivery
            // operator.
            Assert.IsNull(deliveryOrder.Courier);

            var editSession = PluginContext.Operations.CreateEditSession();
            editSession.ChangeDeliveryCourier(true, deliveryOrder, courier);
            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

            deliveryOrder = PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id);

            Assert.AreEqual(courier, deliveryOrder.Courier);
        }

        /// <summary>
        /// Runs over names of users expected not to qualify as couriers. Each name must resolve to
        /// exactly one user, and SubmitChanges, not ChangeDeliveryCourier, is expected to throw
        /// ConstraintViolationException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCase("Vip гость")]
        [TestCase("Поставщик1")]
        [TestCase("1 Официант")]
        [Ignore("")]
        [Description("RMS-44733")]
        public void ChangeDeliveryCourier_IncorrectUser(string name)
        {
            var courier = PluginContext.Operations.GetUsers().Single(o => o.Name == name);

            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            var editSession = PluginContext.Operations.CreateEditSession();
            editSession.ChangeDeliveryCourier(true, deliveryOrder, courier);

            Assert.Throws<ConstraintViolationException>(() => PluginContext.Operations.SubmitChanges(adminCredentials, editSession));
        }

        #endregion

        #region ChangeDeliveryProblemStatus

        /// <summary>
        /// New orders start without the problem flag. Setting it through an edit session and
        /// submitting must persist it.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeDeliveryProblemStatus()
        {
            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            // The flag is false for a new order, so a true value after the re-read can only come
            // from the edit.
            Assert.IsFalse(deliveryOrder.HasProblem);

            var editSession = PluginContext.Operations.CreateEditSession();
            editSession.ChangeDeliveryProblemStatus(true, deliveryOrder);
            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

            deliveryOrder = PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id);

            Assert.IsTrue(deliveryOrder.HasProblem);
        }

        #endregion

        #region ChangeDeliveryProblemComment

        /// <summary>
        /// Uses a random 15-character Latin-1 comment. The new order's problem comment is null or
        /// empty before the change, and the stored comment must match exactly after submit.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeDeliveryProblemComment()
        {
            var problemComment = Rand.GetRandomStringLatin1(15);

            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            Assert.That(string.IsNullOrEmpty(deliveryOrder.ProblemComment));

            var editSession = PluginContext.Operations.CreateEditSession();
            editSession.ChangeDeliveryProblemComment(problemComment, deliveryOrder);
            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

            deliveryOrder = PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id);

            Assert.AreEqual(problemComment, deliveryOrder.ProblemComment);
        }

        #endregion

        #region ChangeDeliveryComment

        /// <summary>
        /// Same flow as the problem comment, applied to the general order comment with its own
        /// random 15-character value.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeDeliveryComment()
        {
            var deliveryComment = Rand.GetRandomStringLatin1(15);

            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            Assert.That(string.IsNullOrEmpty(deliveryOrder.Comment));

            var editSession = PluginContext.Operations.CreateEditSession();
            editSession.ChangeDeliveryComment(deliveryComment, deliveryOrder);
            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

            deliveryOrder = PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id);

            Assert.AreEqual(deliveryComment, deliveryOrder.Comment);
        }

        #endregion

        #region ChangeDeliveryExpectedDeliverTime

        /// <summary>
        /// Moves the expected delivery time earlier but keeps it after creation, then checks that
        /// the exact new time is stored.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeDeliveryExpectedDeliverTime()
        {
            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            // The helper sends the same timestamp as the order time and that time plus one hour as
            // the expected time. This assertion holds when the server stores that timestamp as
            // CreateTime.
            Assert.AreEqual(
                deliveryOrder.CreateTime.AddHours(1),
                deliveryOrder.ExpectedDeliverTime);

            // CreateTime plus one minute is earlier than the original expected time but still
            // after creation, so it should be accepted. The next test uses minus one minute.
            var newExpectedDeliverTime = deliveryOrder.CreateTime.AddMinutes(1);

            var editSession = PluginContext.Operations.CreateEditSession();
            editSession.ChangeDeliveryExpectedDeliverTime(newExpectedDeliverTime, deliveryOrder);
            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

            deliveryOrder = PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id);

            Assert.AreEqual(newExpectedDeliverTime, deliveryOrder.ExpectedDeliverTime);
        }

        /// <summary>
        /// Moves the expected time to one minute before creation and expects the submit to fail
        /// with ConstraintViolationException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [Ignore("")]
        [Description("RMS-44740")]
        public void ChangeDeliveryExpectedDeliverTime_TimeIsEarlierThanCreateTime()
        {
            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            var newExpectedDeliverTime = deliveryOrder.CreateTime.AddMinutes(-1);

            var editSession = PluginContext.Operations.CreateEditSession();

            editSession.ChangeDeliveryExpectedDeliverTime(newExpectedDeliverTime, deliveryOrder);

            Assert.Throws<ConstraintViolationException>(
                () => PluginContext.Operations.SubmitChanges(adminCredentials, editSession));
        }

        #endregion

        #region ChangeDeliverySplitBetweenPersons

        /// <summary>
        /// Turning on SplitBetweenPersons for a one-guest order must leave the guest list, the
        /// estimated count and the default guest name untouched.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeDeliverySplitBetweenPersons_SingleGuest()
        {
            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            // New orders are not split between persons.
            Assert.IsFalse(deliveryOrder.SplitBetweenPersons);

            Assert.AreEqual(1, deliveryOrder.Guests.Count);
            Assert.AreEqual(1, deliveryOrder.EstimatedGuestsCount);
            Assert.AreEqual(FirstGuestName, deliveryOrder.Guests.Single().Name);

            var editSession = PluginContext.Operations.CreateEditSession();
            editSession.ChangeDeliverySplitBetweenPersons(true, deliveryOrder);
            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

            deliveryOrder = PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id);

            Assert.IsTrue(deliveryOrder.SplitBetweenPersons);
            Assert.AreEqual(1, deliveryOrder.Guests.Count);
            Assert.AreEqual(1, deliveryOrder.EstimatedGuestsCount);
            Assert.AreEqual(FirstGuestName, deliveryOrder.Guests.Single().Name);
        }

        /// <summary>
        /// Three guests, with the unnamed one in the middle. The flag is toggled on and then off,
        /// each in its own edit session, and neither change may reorder, rename or add guests.
        /// Guests come back in the order they were added.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeDeliverySplitBetweenPersons_SeveralGuests()
        {
            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                3,
                new List<string> { "Иван Ильич", null, "Vip гость" },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            Assert.IsFalse(deliveryOrder.SplitBetweenPersons);
            Assert.AreEqual(3, deliveryOrder.Guests.Count);
            Assert.AreEqual(3, deliveryOrder.EstimatedGuestsCount);
            Assert.AreEqual("Иван Ильич", deliveryOrder.Guests[0].Name);
            Assert.AreEqual(FirstGuestName, deliveryOrder.Guests[1].Name);
            Assert.AreEqual("Vip гость", deliveryOrder.Guests[2].Name);

            var editSession = PluginContext.Operations.CreateEditSession();
            editSession.ChangeDeliverySplitBetweenPersons(true, deliveryOrder);
            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

            deliveryOrder = PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id);

            Assert.IsTrue(deliveryOrder.SplitBetweenPersons);
            Assert.AreEqual(3, deliveryOrder.Guests.Count);
            Assert.AreEqual(3, deliveryOrder.EstimatedGuestsCount);
            Assert.AreEqual("Иван Ильич", deliveryOrder.Guests[0].Name);
            Assert.AreEqual(FirstGuestName, deliveryOrder.Guests[1].Name);
            Assert.AreEqual("Vip гость", deliveryOrder.Guests[2].Name);

            // The second change uses a new edit session and the order as re-read after the first
            // submit.
            editSession = PluginContext.Operations.CreateEditSession();
            editSession.ChangeDeliverySplitBetweenPersons(false, deliveryOrder);
            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

            deliveryOrder = PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id);

            Assert.IsFalse(deliveryOrder.SplitBetweenPersons);
            Assert.AreEqual(3, deliveryOrder.Guests.Count);
            Assert.AreEqual(3, deliveryOrder.EstimatedGuestsCount);
            Assert.AreEqual("Иван Ильич", deliveryOrder.Guests[0].Name);
            Assert.AreEqual(FirstGuestName, deliveryOrder.Guests[1].Name);
            Assert.AreEqual("Vip гость", deliveryOrder.Guests[2].Name);
        }

        #endregion

        #region ChangeDeliveryMarketingSource

        /// <summary>
        /// Looks up the marketing source by exact name with Single. A new order has none; after
        /// submit, the stored source must equal the looked-up one.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeDeliveryMarketingSource()
        {
            var marketingSource = PluginContext.Operations.GetMarketingSources().Single(m => m.Name == "Internet");

            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            Assert.IsNull(deliveryOrder.MarketingSource);

            var editSession = PluginContext.Operations.CreateEditSession();
            editSession.ChangeDeliveryMarketingSource(deliveryOrder, marketingSource);
            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

            deliveryOrder = PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id);

            Assert.AreEqual(marketingSource, deliveryOrder.MarketingSource);
        }

        #endregion

        #region ChangeOrderOriginName

        /// <summary>
        /// 20 Latin-1 characters is accepted; the 21-character case below is rejected with
        /// ArgumentException, so 20 is the longest origin name shown to pass.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeOrderOriginName()
        {
            var originName = Rand.GetRandomStringLatin1(20);

            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            // The origin name starts null, so the assertion after submit sees only the edited
            // value.
            Assert.IsNull(deliveryOrder.OriginName);

            var editSession = PluginContext.Operations.CreateEditSession();
            editSession.ChangeOrderOriginName(originName, deliveryOrder);
            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

            deliveryOrder = PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id);

            Assert.AreEqual(originName, deliveryOrder.OriginName);
        }

        /// <summary>
        /// The origin name can be set once. After "deliveryClub" is stored through an edit session,
        /// a second change through the direct ChangeOrderOriginName call throws
        /// InvalidOperationException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeOrderOriginNameTwice()
        {
            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            Assert.IsNull(deliveryOrder.OriginName);

            var editSession = PluginContext.Operations.CreateEditSession();
            editSession.ChangeOrderOriginName("deliveryClub", deliveryOrder);
            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

            deliveryOrder = PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id);

            Assert.AreEqual("deliveryClub", deliveryOrder.OriginName);

            // This overload takes the name, the order and credentials, and uses no edit session or
            // SubmitChanges.
            Assert.Throws<InvalidOperationException>(() =>
                PluginContext.Operations.ChangeOrderOriginName(
                Rand.GetRandomStringLatin1(10),
                deliveryOrder,
                adminCredentials));
        }

        /// <summary>
        /// 21 characters, one past the 20 accepted above, make the direct call throw
        /// ArgumentException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeOrderOriginName_OriginNameLenghtIsMoreThanMax()
        {
            var originName = Rand.GetRandomStringLatin1(21);

            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            Assert.IsNull(deliveryOrder.OriginName);

            Assert.Throws<ArgumentException>(() => PluginContext.Operations.ChangeOrderOriginName(originName, deliveryOrder, adminCredentials));
        }

        /// <summary>
        /// A null origin name passed to the direct call throws ArgumentNullException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeOrderOriginName_OriginNameLenghtIsNull()
        {
            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            Assert.IsNull(deliveryOrder.OriginName);

            Assert.Throws<ArgumentNullException>(() => PluginContext.Operations.ChangeOrderOriginName(null, deliveryOrder, adminCredentials));
        }

        #endregion

        #region ChangeEstimatedOrderGuestsCount

        /// <summary>
        /// Raising the estimated guest count from 2 to 5 changes only EstimatedGuestsCount; the
        /// real guest list stays at 2. The direct call takes effect without an edit session, as the
        /// re-read order shows.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeEstimatedOrderGuestsCount()
        {
            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                2,
                new List<string>{ null, null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            // Starting point for the change: two unnamed guests and an estimate of two.
            Assert.AreEqual(2, deliveryOrder.Guests.Count);
            Assert.AreEqual(2, deliveryOrder.EstimatedGuestsCount);

            PluginContext.Operations.ChangeEstimatedOrderGuestsCount(5, deliveryOrder, adminCredentials);

            deliveryOrder = PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id);

            Assert.AreEqual(2, deliveryOrder.Guests.Count);
            Assert.AreEqual(5, deliveryOrder.EstimatedGuestsCount);
        }

        /// <summary>
        /// Lowering the estimate to 1, below the 2 guests already on the order, is rejected with
        /// ConstraintViolationException. The estimate may not drop below the actual guest count in
        /// this case.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeEstimatedOrderGuestsCount_ReduceGuestsCount()
        {
            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                2,
                new List<string> { null, null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            Assert.AreEqual(2, deliveryOrder.Guests.Count);
            Assert.AreEqual(2, deliveryOrder.EstimatedGuestsCount);

            Assert.Throws<ConstraintViolationException>(() => PluginContext.Operations.ChangeEstimatedOrderGuestsCount(1, deliveryOrder, adminCredentials));
        }

        #endregion

        #region Cancel Delivery

        /// <summary>
        /// Closes the cafe session when all sessions are open, then expects the cancel attempt to
        /// fail with ConstraintViolationException. The closed state stays on the server for later
        /// tests; the tests that process prepayments open sessions again themselves.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CancelDelivery()
        {
            if (PluginContext.Operations.IsAllCafeSessionsOpen())
            {
                PluginContext.Operations.CloseCafeSession(userForCentralizedDeliveryCredentials);
            }

            // Single by exact cause name: the environment must have exactly one such cancel cause.
            var cancelCause =
                PluginContext.Operations.GetDeliveryCancelCauses().Single(c => c.Name == "Отказ клиента");

            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                3,
                new List<string> { null, null, null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            // The order starts as New, with an estimate of three matching its three unnamed
            // guests.
            Assert.AreEqual(DeliveryStatus.New, deliveryOrder.DeliveryStatus);
            Assert.AreEqual(3, deliveryOrder.EstimatedGuestsCount);

            Assert.Throws<ConstraintViolationException>(
                () => PluginContext.Operations.CancelNewDelivery(adminCredentials, deliveryOrder, cancelCause, null));
                                    
        }


        /// <summary>
        /// Prints the new order's cooking items and re-reads the order so the printed state is
        /// current. Then expects CancelNewDelivery to be refused with ConstraintViolationException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CancelDelivery_PrintedItems()
        {
            var cancelCause =
                PluginContext.Operations.GetDeliveryCancelCauses().Single(c => c.Name == "Отказ клиента");

            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            Assert.AreEqual(DeliveryStatus.New, deliveryOrder.DeliveryStatus);

            // OfType keeps only items that implement IOrderCookingItem, and that filtered list is
            // what gets printed.
            PluginContext.Operations.PrintOrderItems(
                adminCredentials,
                deliveryOrder,
                deliveryOrder.Items.OfType<IOrderCookingItem>().ToList());

            // Re-read so the order passed to CancelNewDelivery reflects the printed items.
            deliveryOrder = PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id);

            Assert.Throws<ConstraintViolationException>(
                () => PluginContext.Operations.CancelNewDelivery(adminCredentials, deliveryOrder, cancelCause, null));
        }

        /// <summary>
        /// After the printed item is deleted without write-off, cancellation is still refused, so
        /// removing it does not make the order cancellable in this flow.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CancelDelivery_DeletedPrintedItems()
        {
            var comment = Rand.GetRandomStringLatin1(10);

            // Removal type loaded by id, used to delete the printed item without a write-off.
            var removalType = PluginContext.Operations.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);

            var cancelCause =
                PluginContext.Operations.GetDeliveryCancelCauses().Single(c => c.Name == "Отказ клиента");

            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            Assert.AreEqual(DeliveryStatus.New, deliveryOrder.DeliveryStatus);

            PluginContext.Operations.PrintOrderItems(
                adminCredentials,
                deliveryOrder,
                deliveryOrder.Items.OfType<IOrderCookingItem>().ToList());
            // The order is re-read after printing so DeletePrintedOrderItems works on the printed
            // item.
            deliveryOrder = PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id);

            var editSession = PluginContext.Operations.CreateEditSession();
            // Deletes only the first item, with a random 10-character comment and the removal type
            // wrapped as WithoutWriteoff. The item list is passed read-only.
            editSession.DeletePrintedOrderItems(comment, WriteoffOptions.WithoutWriteoff(removalType), deliveryOrder, new List<IOrderRootItem>{deliveryOrder.Items.First()}.AsReadOnly());

            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

            // The order is read again inside the lambda, so the cancel call sees the state after
            // the deletion submit.
            Assert.Throws<ConstraintViolationException>(
                () =>
                PluginContext.Operations.CancelNewDelivery(
                    adminCredentials,
                    PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id),
                    cancelCause,
                    null));
        }

        /// <summary>
        /// Adds an external payment of 100 in the cash type and checks that it is stored once, with
        /// that type, and as external. Then expects cancellation to be refused.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CancelDelivery_DeliveryWithPayment()
        {
            var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

            var cancelCause =
                PluginContext.Operations.GetDeliveryCancelCauses().Single(c => c.Name == "Отказ клиента");

            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            Assert.AreEqual(DeliveryStatus.New, deliveryOrder.DeliveryStatus);

            // Applied directly with credentials; the order is not re-read before the call because
            // no edit happened since creation.
            PluginContext.Operations.AddExternalPaymentItem(
                100,
                true,
                null,
                null,
                paymentType,
                deliveryOrder,
                adminCredentials);

            Assert.AreEqual(
                1,
                PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id).Payments.Count);

            // FirstOrDefault would return null on an empty list, but the count check just above
            // already requires exactly one payment.
            var paymentItem =
                PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id).
                    Payments.FirstOrDefault();
            // The cash type loaded by id is expected to carry this name in the environment.
            Assert.AreEqual("Наличные", paymentItem.Type.Name);
            Assert.IsTrue(paymentItem.IsExternal);

            Assert.Throws<ConstraintViolationException>(
                () =>
                PluginContext.Operations.CancelNewDelivery(
                    adminCredentials,
                    PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id),
                    cancelCause,
                    null));
        }

        #endregion

        #region DeleteDeleveryOrder

        /// <summary>
        /// Deleting a delivery order through DeleteOrder is refused with EntityUsingException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void DeleteDeleveryOrder()
        {
            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            Assert.Throws<EntityUsingException>(() => PluginContext.Operations.DeleteOrder(adminCredentials, deliveryOrder));
        }

        #endregion

        #region CreateDelivery_FillAllFields

        /// <summary>
        /// Fills every address, client and order text field from one ValidStrings case, in a single
        /// edit session that also creates a new client. Then checks that each value round-trips
        /// unchanged. The helper is not used here because it creates no client and sets none of
        /// these fields.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource("ValidStrings")]
        public void CreateDelivery_FillAllFields(string strHouse, string strBuilding, string strFlat,
                                                 string strEntrance, string strFloor, string strDoorphone,
                                                 string strAdditionalInfo, string strIndex, string strName,
                                                 string strSurname,
                                                 string strClientComment, string strEmail, string strComment, string strProblem)
        {
            // Same type choice as the helper: the last order type whose service type is
            // PersonalDelivery.
            var deliveryOrderType = PluginContext.Operations.GetOrderTypes().Last(t => t.OrderServiceType == OrderServiceTypes.PersonalDelivery);
            var guestsList = new List<IOrderGuestItemStub>();
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            // The last user returned by GetUsers acts as delivery operator, as in the helper.
            var deliveryOperator = PluginContext.Operations.GetUsers().Last();
            // The birth date keeps the full time of day, and the assertion below compares it
            // exactly with the stored value.
            var date = DateTime.Now.AddYears(-18);

            var clientToCreatePhoneDto = new PhoneDto()
            {
                PhoneValue = @"+71112227980",
                IsMain = true
            };

            var deliveryAddress = new AddressDto
            {
                StreetId = EnvironmentSpecificValues.BolshayaKrasnayaStreetId,
                House = strHouse,
                Building = strBuilding,
                Flat = strFlat,
                Entrance = strEntrance,
                Floor = strFloor,
                Doorphone = strDoorphone,
                AdditionalInfo = strAdditionalInfo,
                Index = strIndex
            };

            var editSession = PluginContext.Operations.CreateEditSession();

            // The new client gets a fresh id, the case's name and the same phone used for the
            // order. The order references it in the same session before anything is submitted.
            var clientStub = editSession.CreateClient(
                Guid.NewGuid(),
                strName,
                new List<PhoneDto> { clientToCreatePhoneDto },
                null,
                DateTime.Now);
            // Eight-argument overload, without the two Guids, the TimeSpan and the trailing bool
            // that the helper passes. It receives deliveryNumber as it stands; this test does not
            // advance the counter.
            var deliveryOrderStub = editSession.CreateDeliveryOrder(
                deliveryNumber,
                DateTime.Now,
                clientToCreatePhoneDto.PhoneValue,
                deliveryAddress,
                DateTime.Now.AddHours(1),
                deliveryOrderType,
                clientStub,
                deliveryOperator);

            // Client fields are changed on the client created above before the submit, so they are
            // saved together with it.
            editSession.ChangeClientSurname(strSurname, clientStub);
            editSession.ChangeClientComment(strClientComment, clientStub);
            editSession.ChangeClientEmails(
                new List<EmailDto>
                {
                    new EmailDto
                    {
                        EmailValue = strEmail,
                    }
                },
                clientStub);
            editSession.ChangeClientBirthDate(date, clientStub);

            // Order comment, problem flag and problem comment are all set before submit, so one
            // submit stores them together.
            editSession.ChangeDeliveryComment(strComment, deliveryOrderStub);
            editSession.ChangeDeliveryProblemStatus(true, deliveryOrderStub);
            editSession.ChangeDeliveryProblemComment(strProblem, deliveryOrderStub);

            // One unnamed guest with one product item of quantity 1 attached. An order with no
            // guests is rejected, as CreateDelivery_OrderWithoutGuests shows.
            guestsList.Add(editSession.AddOrderGuest(null, deliveryOrderStub));
            editSession.AddOrderProductItem(1, product, deliveryOrderStub, guestsList.Last(), null);

            // Get maps the order recorded in the session to the saved order returned by
            // SubmitChanges, including the client created with it.
            var deliveryOrder = PluginContext.Operations.SubmitChanges(adminCredentials, editSession).Get(deliveryOrderStub);

            Assert.AreEqual(strName, deliveryOrder.Client.Name);
            Assert.AreEqual(strSurname, deliveryOrder.Client.Surname);
            Assert.AreEqual(strClientComment, deliveryOrder.Client.Comment);
            Assert.AreEqual(strEmail, deliveryOrder.Client.Emails.Single().Value);
            Assert.AreEqual(date, deliveryOrder.Client.BirthDate);

            // The street is checked by name, which must match the street behind
            // BolshayaKrasnayaStreetId in the environment.
            Assert.AreEqual("Большая Красная", deliveryOrder.Address.Street.Name);
            Assert.AreEqual(strHouse, deliveryOrder.Address.House);
            Assert.AreEqual(strBuilding, deliveryOrder.Address.Building);
            Assert.AreEqual(strFlat, deliveryOrder.Address.Flat);
            Assert.AreEqual(strEntrance, deliveryOrder.Address.Entrance);
            Assert.AreEqual(strFloor, deliveryOrder.Address.Floor);
            Assert.AreEqual(strDoorphone, deliveryOrder.Address.Doorphone);
            Assert.AreEqual(strAdditionalInfo, deliveryOrder.Address.AdditionalInfo);
            Assert.AreEqual(strIndex, deliveryOrder.Address.Index);

            Assert.AreEqual(strComment, deliveryOrder.Comment);

            Assert.IsTrue(deliveryOrder.HasProblem);
            Assert.AreEqual(strProblem, deliveryOrder.ProblemComment);
        }

        #endregion

        #region Delivery with Payment

        /// <summary>
        /// Adds a preliminary payment of 150 in the cash type and checks that it is stored once, of
        /// that type and marked preliminary. The amount is accepted although it differs from the
        /// order total of 100.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void AddPreliminaryPaymentItemToDeliveryOrder()
        {
            var paymentTypeStub = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            Assert.AreEqual(DeliveryStatus.New, deliveryOrder.DeliveryStatus);

            // The direct call takes credentials and needs no edit session, as the re-read below
            // shows.
            PluginContext.Operations.AddPreliminaryPaymentItem(150, null, paymentTypeStub, deliveryOrder, adminCredentials);
            
            Assert.AreEqual(1, PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id).Payments.Count);
            
            var paymentItem = PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id).Payments.FirstOrDefault();
            Assert.AreEqual("Наличные", paymentItem.Type.Name);
            Assert.IsTrue(paymentItem.IsPreliminary);
        }

        /// <summary>
        /// Same setup as the previous test, then DeletePreliminaryPaymentItem with a freshly read
        /// order removes the payment, leaving none.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void DeletePreliminaryPaymentItemFromDeliveryOrder()
        {
            var paymentTypeStub = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            Assert.AreEqual(DeliveryStatus.New, deliveryOrder.DeliveryStatus);

            PluginContext.Operations.AddPreliminaryPaymentItem(150, null, paymentTypeStub, deliveryOrder, adminCredentials);

            Assert.AreEqual(1, PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id).Payments.Count);

            var paymentItem = PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id).Payments.FirstOrDefault();
            Assert.AreEqual("Наличные", paymentItem.Type.Name);
            Assert.IsTrue(paymentItem.IsPreliminary);

            // The order is read fresh because the local copy predates the payment.
            PluginContext.Operations.DeletePreliminaryPaymentItem(
                paymentItem,
                PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id),
                adminCredentials);

            Assert.AreEqual(0, PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id).Payments.Count);
        }

        #region Payments prepayments

        /// <summary>
        /// Opens the cafe session unless all sessions are already open, since CancelDelivery closes
        /// them. Then adds a cash preliminary payment for the full sum and processes it as a
        /// prepayment; passing means ProcessPrepay did not throw.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ZAddCashPreliminaryPaymentItemToDeliveryOrderAndProcess()
        {
            if (!PluginContext.Operations.IsAllCafeSessionsOpen())
            {
                PluginContext.Operations.OpenCafeSession(userForCentralizedDeliveryCredentials);
            }

            var paymentTypeStub = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            Assert.AreEqual(DeliveryStatus.New, deliveryOrder.DeliveryStatus);

            // FullSum comes from the order as created, so the prepayment covers the whole order.
            PluginContext.Operations.AddPreliminaryPaymentItem(deliveryOrder.FullSum, null, paymentTypeStub, deliveryOrder, adminCredentials);

            Assert.AreEqual(1, PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id).Payments.Count);

            var paymentItem = PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id).Payments.FirstOrDefault();
            
            // Processed against a freshly read order, with the payment item read after it was
            // added.
            PluginContext.Operations.ProcessPrepay(
                adminCredentials,
                PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id),
                paymentItem,
                null,
                null);
        }

        /// <summary>
        /// Same flow as the cash case, using the payment type loaded by DinersPaymentTypeId.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ZAddCardPreliminaryPaymentItemToDeliveryOrderAndProcess()
        {
            if (!PluginContext.Operations.IsAllCafeSessionsOpen())
            {
                PluginContext.Operations.OpenCafeSession(userForCentralizedDeliveryCredentials);
            }

            var paymentTypeStub = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);

            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            Assert.AreEqual(DeliveryStatus.New, deliveryOrder.DeliveryStatus);

            PluginContext.Operations.AddPreliminaryPaymentItem(deliveryOrder.FullSum, null, paymentTypeStub, deliveryOrder, adminCredentials);

            Assert.AreEqual(1, PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id).Payments.Count);

            var paymentItem = PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id).Payments.FirstOrDefault();

            PluginContext.Operations.ProcessPrepay(
                adminCredentials,
                PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id),
                paymentItem,
                null,
                null);
        }

        /// <summary>
        /// Adds a prepayment of 200 with the DinersPaymentTypeId type, changes its sum to the
        /// order's FullSum on a freshly read order, then processes it.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ZAddCardPreliminaryPaymentItemToDeliveryOrderChangeSumAndProcess()
        {
            if (!PluginContext.Operations.IsAllCafeSessionsOpen())
            {
                PluginContext.Operations.OpenCafeSession(userForCentralizedDeliveryCredentials);
            }

            var paymentTypeStub = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);

            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            Assert.AreEqual(DeliveryStatus.New, deliveryOrder.DeliveryStatus);

            PluginContext.Operations.AddPreliminaryPaymentItem(200, null, paymentTypeStub, deliveryOrder, adminCredentials);

            Assert.AreEqual(1, PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id).Payments.Count);

            var paymentItem = PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id).Payments.FirstOrDefault();

            PluginContext.Operations.ChangePaymentItemSum(
                deliveryOrder.FullSum,
                null,
                null,
                paymentItem,
                PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id),
                adminCredentials);

            PluginContext.Operations.ProcessPrepay(
                adminCredentials,
                PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id),
                paymentItem,
                null,
                null);
        }

        /// <summary>
        /// A regular payment, added with AddPaymentItem rather than as preliminary, cannot be
        /// processed as a prepayment: ProcessPrepay throws ConstraintViolationException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ZAddPaymentItemToDeliveryOrderAndProcess()
        {
            if (!PluginContext.Operations.IsAllCafeSessionsOpen())
            {
                PluginContext.Operations.OpenCafeSession(userForCentralizedDeliveryCredentials);
            }

            var paymentTypeStub = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);

            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            Assert.AreEqual(DeliveryStatus.New, deliveryOrder.DeliveryStatus);

            PluginContext.Operations.AddPaymentItem(deliveryOrder.FullSum, null, paymentTypeStub, deliveryOrder, adminCredentials);

            Assert.AreEqual(1, PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id).Payments.Count);

            var paymentItem = PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id).Payments.FirstOrDefault();

            // Only ProcessPrepay is inside Assert.Throws; adding the regular payment and reading
            // it back must succeed.
            Assert.Throws<ConstraintViolationException>(
                () => PluginContext.Operations.ProcessPrepay(
                    adminCredentials,
                    PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id),
                    paymentItem,
                    null,
                    null));
        }

        /// <summary>
        /// An external payment, unlike a regular one, is accepted by ProcessPrepay.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ZAddExternalPaymentItemToDeliveryOrderAndProcess()
        {
            if (!PluginContext.Operations.IsAllCafeSessionsOpen())
            {
                PluginContext.Operations.OpenCafeSession(userForCentralizedDeliveryCredentials);
            }

            var paymentTypeStub = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);

            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                1,
                new List<string> { null },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            Assert.AreEqual(DeliveryStatus.New, deliveryOrder.DeliveryStatus);

            PluginContext.Operations.AddExternalPaymentItem(deliveryOrder.FullSum, true, null, null, paymentTypeStub, deliveryOrder, adminCredentials);

            Assert.AreEqual(1, PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id).Payments.Count);

            var paymentItem = PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id).Payments.FirstOrDefault();

            PluginContext.Operations.ProcessPrepay(
                adminCredentials,
                PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id),
                paymentItem,
                null,
                null);
        }

        #endregion

        #endregion

        #region Discounts

        /// <summary>
        /// The discount type loaded by OnlyDeliveryDiscountId lowers the two-guest order's total
        /// from 100 to 95.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDeliveryDiscountToDelivery()
        {
            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                2,
                new List<string> { null, "Иван Ильич" },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            var deliveryDiscount = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.OnlyDeliveryDiscountId);
            
            // Applied directly with credentials, so the local order is stale afterwards and is
            // re-read before the total is checked.
            PluginContext.Operations.AddDiscount(deliveryDiscount, deliveryOrder, adminCredentials);

            deliveryOrder = PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id);
            Assert.AreEqual(deliveryOrder.ResultSum, 95);
        }

        /// <summary>
        /// A discount type loaded by RestaurantDiscountId is refused on a delivery order with
        /// EntityUsingException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void AddRestaurantDiscountToDelivery()
        {
            var deliveryNumberString = deliveryNumber++;

            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);

            var deliveryOrder = CreateDeliveryOrder(
                true,
                deliveryNumberString,
                true,
                true,
                client,
                2,
                new List<string> { null, "Иван Ильич" },
                OrderServiceTypes.PersonalDelivery,
                true,
                adminCredentials);

            var deliveryDiscount = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.RestaurantDiscountId);

            Assert.Throws<EntityUsingException>(()=>PluginContext.Operations.AddDiscount(deliveryDiscount, deliveryOrder, adminCredentials));
        }

        #endregion

        #region Errors

        /// <summary>
        /// Both Guid arguments of the full CreateDeliveryOrder overload must be non-empty. An empty
        /// first id or an empty second id each yields ArgumentOutOfRangeException, from either the
        /// record call or the submit, since both are inside each lambda. The helper passes
        /// Guid.NewGuid() first and its delivery id second.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateDeliveryWithEmptyGuid()
        {
            var editSession = PluginContext.Operations.CreateEditSession();

            // Uses the last active street; the region is optional, with Guid.Empty used when the
            // environment has none.
            var myStreet = PluginContext.Operations.GetActiveStreets().Last();
            var myRegion = PluginContext.Operations.GetRegions().LastOrDefault();
            var deliveryOperator = PluginContext.Operations.GetUsers().Last();
            var phone = new PhoneDto { PhoneValue = @"+79874563210", IsMain = true };
            var address = new AddressDto
                          {
                              StreetId = myStreet.Id,
                              RegionId = myRegion == null ? Guid.Empty : myRegion.Id,
                              House = "125A",
                              Building = "1/2",
                              Flat = "149"
                          };
            // Last order type with service type PersonalDelivery, as in the helper.
            var orderType = PluginContext.Operations.GetOrderTypes().Last(type => type.OrderServiceType == OrderServiceTypes.PersonalDelivery);
            var now = DateTime.Now;
            var client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);
            var expectedDeliverTime = now.AddHours(1);
            // Advances the shared counter, although this test passes its own number literal to
            // CreateDeliveryOrder.
            deliveryNumber++;

            Assert.Throws<ArgumentOutOfRangeException>(
                () =>
                {
                    editSession.CreateDeliveryOrder(
                        Guid.Empty,
                        Guid.NewGuid(),
                        1149,
                        now,
                        phone.PhoneValue,
                        address,
                        expectedDeliverTime,
                        orderType,
                        client,
                        deliveryOperator,
                        TimeSpan.FromMinutes(60), false);
                    PluginContext.Operations.SubmitChanges(adminCredentials, editSession);
                });
            
            // The same edit session and inputs are reused for the second attempt; only the Guid
            // pair differs.
            Assert.Throws<ArgumentOutOfRangeException>(
                () =>
                {
                    editSession.CreateDeliveryOrder(
                        Guid.NewGuid(),
                        Guid.Empty,
                        1149,
                        now,
                        phone.PhoneValue,
                        address,
                        expectedDeliverTime,
                        orderType,
                        client,
                        deliveryOperator,
                        TimeSpan.FromMinutes(60), false);
                    PluginContext.Operations.SubmitChanges(adminCredentials, editSession);
                });
        }

        #endregion
        #region Help methods

        /// <summary>
        /// Builds, submits and returns one delivery order. Each flag chooses between a valid value
        /// and an empty or null one, so tests can vary one input at a time. hasDeliveryId picks
        /// Guid.NewGuid() or Guid.Empty, hasPhone a fixed number or null, hasAddress a fixed
        /// address or null, orderType the last order type of that service type or null, and
        /// hasDeliveryOperator the last user or null. Exceptions from recording or submitting reach
        /// the caller.
        /// </summary>
        private IDeliveryOrder CreateDeliveryOrder(
            bool hasDeliveryId,
            int? number,
            bool hasPhone,
            bool hasAddress,
            IClientStub client,
            int guestsCount,
            IList<string> guestsNames,
            OrderServiceTypes? orderType,
            bool hasDeliveryOperator,
            ICredentials credentials)
        {
            // One timestamp serves as the order time and the base of the expected time, so
            // ExpectedDeliverTime is exactly one hour after it.
            var now = DateTime.Now;
            var deliveryId = hasDeliveryId ? Guid.NewGuid() : Guid.Empty;

            // A PhoneDto is built in both cases, but only its PhoneValue reaches the order.
            var phone = !hasPhone
                            ? new PhoneDto { PhoneValue = null, IsMain = true }
                            : new PhoneDto { PhoneValue = "+71112227979", IsMain = true };

            // A fixed house and flat on the configured street with no region, or null when no
            // address is wanted.
            var address = !hasAddress
                              ? null
                              : new AddressDto
                                {
                                    StreetId = EnvironmentSpecificValues.BolshayaKrasnayaStreetId, // @"Большая Красная"
                                    RegionId = Guid.Empty,
                                    House = "79",
                                    Flat = "13"
                                };

            var expectedDeliverTime = now.AddHours(1);

            // Last throws InvalidOperationException if no order type has the requested service
            // type.
            var type = orderType.HasValue ? PluginContext.Operations.GetOrderTypes().Last(t => t.OrderServiceType == orderType.Value) : null;
            
            const int serviceChargeValue = 60;
            var serviceCharge = TimeSpan.FromMinutes(serviceChargeValue);

            // When an operator is wanted, the last user returned by GetUsers becomes the delivery
            // operator.
            var deliveryOperator =
                hasDeliveryOperator ? PluginContext.Operations.GetUsers().Last() : null;

            var guestsList = new List<IOrderGuestItemStub>();
            // Orders with guests get one unit of this product, and the totals of 100 asserted by
            // the tests come from it.
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

            var editSession = PluginContext.Operations.CreateEditSession();

            // The first Guid is always new; only the second, the delivery id, is controlled by
            // hasDeliveryId. The trailing false is passed as is.
            var deliveryOrder =
                editSession.CreateDeliveryOrder(
                    Guid.NewGuid(),
                    deliveryId,
                    number,
                    now,
                    phone.PhoneValue,
                    address,
                    expectedDeliverTime,
                    type,
                    client,
                    deliveryOperator,
                    serviceCharge, false);
            
            // guestsNames is read by index, so it must hold at least guestsCount entries. A null
            // entry adds an unnamed guest, which the server names.
            for (var i = 0; i < guestsCount; i++)
            {
                guestsList.Add(editSession.AddOrderGuest(guestsNames[i], deliveryOrder));
            }

            // The single product item, quantity 1, goes to the last guest. With no guests no item
            // is added, and the server rejects the empty order.
            if (guestsCount != 0)
            {
                editSession.AddOrderProductItem(1, product, deliveryOrder, guestsList.Last(), null);
            }


            var operationService = PluginContext.Operations;
            // Submits everything recorded in the session at once, under the given credentials.
            var operationResult = operationService.SubmitChanges(credentials, editSession);

            // Get maps the session's order to the saved one, so the caller sees server-set values
            // such as status, totals and CreateTime.
            return operationResult.Get(deliveryOrder);

        }

        /// <summary>
        /// Source for CreateDelivery_FillAllFields, bound by name through TestCaseSource. Each case
        /// supplies fourteen strings in the test's parameter order. In the three random cases,
        /// house, building, flat, entrance, floor, doorphone and index are 10 long; additional
        /// info, client comment and order comment 500; name, surname and email 60; and the problem
        /// comment 1000. The last four cases put one set of punctuation and symbol characters into
        /// every field.
        /// </summary>
        private static IEnumerable ValidStrings()
        {
            // Random Latin-1 strings at the lengths listed above.
            yield return
                new TestCaseData(
                    Rand.GetRandomStringLatin1(10),
                    Rand.GetRandomStringLatin1(10),
                    Rand.GetRandomStringLatin1(10),
                    Rand.GetRandomStringLatin1(10),
                    Rand.GetRandomStringLatin1(10),
                    Rand.GetRandomStringLatin1(10),
                    Rand.GetRandomStringLatin1(500),
                    Rand.GetRandomStringLatin1(10),
                    Rand.GetRandomStringLatin1(60),
                    Rand.GetRandomStringLatin1(60),
                    Rand.GetRandomStringLatin1(500),
                    Rand.GetRandomStringLatin1(60),
                    Rand.GetRandomStringLatin1(500),
                    Rand.GetRandomStringLatin1(1000));
            // Strings from the numeric generator, at the same fourteen lengths as the Latin-1
            // case.
            yield return
                new TestCaseData(
                    Rand.GetRandomStringNumber(10),
                    Rand.GetRandomStringNumber(10),
                    Rand.GetRandomStringNumber(10),
                    Rand.GetRandomStringNumber(10),
                    Rand.GetRandomStringNumber(10),
                    Rand.GetRandomStringNumber(10),
                    Rand.GetRandomStringNumber(500),
                    Rand.GetRandomStringNumber(10),
                    Rand.GetRandomStringNumber(60),
                    Rand.GetRandomStringNumber(60),
                    Rand.GetRandomStringNumber(500),
                    Rand.GetRandomStringNumber(60),
                    Rand.GetRandomStringNumber(500),
                    Rand.GetRandomStringNumber(1000));
            // Strings from the surrogate-symbol generator at the same lengths, checking that
            // characters outside the basic plane round-trip through every field.
            yield return
                new TestCaseData(
                    Rand.GetRandomStringSurrogateSymbols(10),
                    Rand.GetRandomStringSurrogateSymbols(10),
                    Rand.GetRandomStringSurrogateSymbols(10),
                    Rand.GetRandomStringSurrogateSymbols(10),
                    Rand.GetRandomStringSurrogateSymbols(10),
                    Rand.GetRandomStringSurrogateSymbols(10),
                    Rand.GetRandomStringSurrogateSymbols(500),
                    Rand.GetRandomStringSurrogateSymbols(10),
                    Rand.GetRandomStringSurrogateSymbols(60),
                    Rand.GetRandomStringSurrogateSymbols(60),
                    Rand.GetRandomStringSurrogateSymbols(500),
                    Rand.GetRandomStringSurrogateSymbols(60),
                    Rand.GetRandomStringSurrogateSymbols(500),
                    Rand.GetRandomStringSurrogateSymbols(1000));
            // Quote, space and common punctuation in every field; the quote is escaped for the C#
            // literal.
            yield return
                new TestCaseData(
                    "\" .'!?-,*@",
                    "\" .'!?-,*@",
                    "\" .'!?-,*@",
                    "\" .'!?-,*@",
                    "\" .'!?-,*@",
                    "\" .'!?-,*@",
                    "\" .'!?-,*@",
                    "\" .'!?-,*@",
                    "\" .'!?-,*@",
                    "\" .'!?-,*@",
                    "\" .'!?-,*@",
                    "\" .'!?-,*@",
                    "\" .'!?-,*@",
                    "\" .'!?-,*@");
            yield return
                new TestCaseData(
                    "(){}[]<>;~",
                    "(){}[]<>;~",
                    "(){}[]<>;~",
                    "(){}[]<>;~",
                    "(){}[]<>;~",
                    "(){}[]<>;~",
                    "(){}[]<>;~",
                    "(){}[]<>;~",
                    "(){}[]<>;~",
                    "(){}[]<>;~",
                    "(){}[]<>;~",
                    "(){}[]<>;~",
                    "(){}[]<>;~",
                    "(){}[]<>;~");
            yield return
                new TestCaseData(
                    "\\/`#№$%^:&",
                    "\\/`#№$%^:&",
                    "\\/`#№$%^:&",
                    "\\/`#№$%^:&",
                    "\\/`#№$%^:&",
                    "\\/`#№$%^:&",
                    "\\/`#№$%^:&",
                    "\\/`#№$%^:&",
                    "\\/`#№$%^:&",
                    "\\/`#№$%^:&",
                    "\\/`#№$%^:&",
                    "\\/`#№$%^:&",
                    "\\/`#№$%^:&",
                    "\\/`#№$%^:&");
            yield return
                new TestCaseData(
                    "_+=|",
                    "_+=|",
                    "_+=|",
                    "_+=|",
                    "_+=|",
                    "_+=|",
                    "_+=|",
                    "_+=|",
                    "_+=|",
                    "_+=|",
                    "_+=|",
                    "_+=|",
                    "_+=|",
                    "_+=|");
        }

        #endregion

        /// <summary>
        /// Set in SetUp and passed to every order creation, submit and direct operation.
        /// </summary>
        private ICredentials adminCredentials;

        /// <summary>
        /// Set in SetUp and used only for OpenCafeSession and CloseCafeSession.
        /// </summary>
        private ICredentials userForCentralizedDeliveryCredentials;

        /// <summary>
        /// Static, so it is shared by all tests of the fixture in the process and starts at 1 when
        /// the type loads. Tests read it with post-increment, so each gets the value before its own
        /// increment.
        /// </summary>
        private static int deliveryNumber = 1;

        /// <summary>
        /// Phone formats expected to be accepted: with and without a leading plus, a leading 8, 12
        /// and 13 digit forms, and one with spaces and brackets.
        /// </summary>
        private static readonly string[] CorrectPhoneNumbers = { "+70000000000", "80000000000", "711111111111", "7222222222222", "+7 (111) 222 33 44" };

        /// <summary>
        /// Phone values expected to be rejected: 14 digits after the plus, a single digit, a short
        /// value with a space, letters mixed with a digit, and the empty string.
        /// </summary>
        private static readonly string[] IncorrectPhoneNumbers = { "+71234567890123", "8", "123 45", "1qwertyuiop", string.Empty };
    }
}
