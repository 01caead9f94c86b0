/*
 * NUnit tests for IOperationService.ChangeOrderWaiter, which reassigns an existing order to
 * another user. SetUp authenticates users by PIN, loads the target waiter and creates a first
 * order with two product items on a random table of the "Бар" section. Each test builds a fresh
 * order through the private helpers, moves it into a particular state (empty, with items, printed,
 * bill cheque printed, banquet, started banquet, delivery), then calls ChangeOrderWaiter. Each
 * test then either compares the stored waiter's name or expects a specific exception type.
 * Entities are created through an edit session: stubs are added to the session, SubmitChanges
 * stores them, and submittedEntities.Get maps each stub to its stored entity. Between steps, most
 * tests re-read the order by Id so that each call receives its current state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Api.Extensions;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Data.Security;
using NUnit.Framework;

namespace Brarovo.Front.Api.V6.AutoTests.Operations
{
    /// <summary>
    /// На нужные столики и смены посадить:
    /// официанта 777 - столик №5 (Бар)
    /// официанта 111 - столик №5 (Бар)
    /// Отключить счетчики для всех MenuItem в assortment.
    /// </summary>
    [TestFixture]
    public sealed class MoveOrders : TestFixtureBase
    {
        /// <summary>
        /// Resolved from ServiceProvider in SetUp; every test and helper goes through it.
        /// </summary>
        private IOperationService operationService;
        /// <summary>
        /// Credentials for PIN "777". All order creation, printing, banquet and waiter-change calls
        /// use them, except the PIN-parametrised permission test.
        /// </summary>
        private ICredentials adminCredentials;
        private ICredentials waiterCredentials;
        private ICredentials manager4Credentials;
        private ICredentials waiter20Credentials;
        private ICredentials waiter21Credentials;
        /// <summary>
        /// Created in SetUp; the permission test reuses only its table.
        /// </summary>
        private IOrder orderFirst;
        private IOrderProductItem orderItemProductFirst;
        /// <summary>
        /// Target user of every ChangeOrderWaiter call. Assertions compare its Name with the name
        /// of the re-read order's waiter, not the object references.
        /// </summary>
        private IUser waiter;
        private IUser admin;

        /// <summary>
        /// Builds the shared state in a fixed order: credentials and users first, then products and
        /// a table, then one submitted order. The order is submitted with adminCredentials, so that
        /// PIN must authenticate before the session is submitted.
        /// </summary>
        protected override void SetUp()
        {
            operationService = ServiceProvider.Instance.GetService<IOperationService>();
            adminCredentials = operationService.AuthenticateByPin("777");
            waiterCredentials = operationService.AuthenticateByPin("111");
            waiter = operationService.GetUserById(EnvironmentSpecificValues.WaiterId);
            admin = operationService.GetUserById(EnvironmentSpecificValues.AdminId);
            manager4Credentials = operationService.AuthenticateByPin("444");
            waiter20Credentials = operationService.AuthenticateByPin("7979");
            waiter21Credentials = operationService.AuthenticateByPin("9529");

            var sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var mashedPotatoes = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
            // Collects the tables of every section named "Бар" and picks one through GetRandom, so
            // the table can differ from run to run.
            var table = operationService.GetRestaurantSections().Where(section => section.Name == "Бар").SelectMany(section => section.Tables).GetRandom();

            // The order, guest and items below are session stubs. They become real entities only
            // after SubmitChanges.
            var session = operationService.CreateEditSession();
            var order = session.CreateOrder(table);
            var orderGuest = session.AddOrderGuest(null, order);
            // Quantity is a decimal, so a fractional amount such as 1.5 portions is accepted here.
            // The stub is kept so the stored item can be looked up after submission.
            var orderItemProductStub = session.AddOrderProductItem(1.5m, sausage, order, orderGuest);
            session.AddOrderProductItem(1, mashedPotatoes, order, orderGuest);
            var submittedEntities = operationService.SubmitChanges(adminCredentials, session);
            // Get maps the session stub to the entity returned by SubmitChanges; the stub itself
            // is not used afterwards.
            orderFirst = submittedEntities.Get(order);
            orderItemProductFirst = submittedEntities.Get(orderItemProductStub);
        }

        [Test, Category("EnvironmentSpecific")]
        public void MoveOrderToAnotherWaither_EmptyOrder()
        {
            // An order with one guest and no items, moved straight after creation.
            var order = CreateOrder(adminCredentials);

            operationService.ChangeOrderWaiter(order, waiter, adminCredentials);
            var orderNew = operationService.GetOrderById(order.Id);

            // The order is re-read by Id, so this checks the stored waiter, not the local object.
            Assert.AreEqual(orderNew.Waiter.Name, waiter.Name);
            Assert.AreEqual(order.Id, orderNew.Id);
        }

        [Test, Category("EnvironmentSpecific")]
        public void MoveOrderToAnotherWaither_NullOrder()
        {
            // The created order is not used. The test only expects a null order argument to be
            // rejected with ArgumentNullException.
            CreateOrder(adminCredentials);

            Assert.Throws<ArgumentNullException>(() => { operationService.ChangeOrderWaiter(null, waiter, adminCredentials); });
        }

        [Test, Category("EnvironmentSpecific")]
        public void MoveOrderToAnotherWaither_NullWaiter()
        {
            var order = CreateOrder(adminCredentials);

            Assert.Throws<ArgumentNullException>(() => { operationService.ChangeOrderWaiter(order, null, adminCredentials); });
        }

        [Test, Category("EnvironmentSpecific")]
        public void MoveOrderToAnotherWaither_NullCredentials()
        {
            var order = CreateOrder(adminCredentials);

            Assert.Throws<ArgumentNullException>(() => { operationService.ChangeOrderWaiter(order, waiter, null); });
        }

        [Test, Category("EnvironmentSpecific")]
        public void MoveOrderToAnotherWaither_NotEmptyOrder()
        {
            var order = CreateOrder(adminCredentials);
            var guest = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);

            // Adds two units of the product to the order's only guest. The returned item is kept
            // for the final assertion.
            var item = operationService.AddOrderProductItem(Guid.NewGuid(), 2, product, order, guest, null, adminCredentials);

            // Re-read by Id so the call receives the order with the new item, not the empty
            // snapshot from CreateOrder.
            operationService.ChangeOrderWaiter(operationService.GetOrderById(order.Id), waiter, adminCredentials);
            var newOrder = operationService.GetOrderById(order.Id);

            Assert.AreEqual(newOrder.Waiter.Name, waiter.Name);
            Assert.AreEqual(order.Id, newOrder.Id);
            // Checks the item returned before the move, not an item read back from newOrder.
            Assert.AreEqual(product, item.Product);
        }

        [Test, Category("EnvironmentSpecific")]
        [TestCase("111")]
        [TestCase("444")]
        [TestCase("7979")]
        [TestCase("9529")]
        public void MoveOrderToAnotherWaither_WithoutF_AOT(string pin)
        {
            // Creating an order on the table that already holds orderFirst with the credentials
            // for the given pin must be refused with PermissionDeniedException. Single() requires
            // orderFirst to sit on exactly one table.
            var pinCredentials = operationService.AuthenticateByPin(pin);
            // CreateOrder runs inside the lambda, so the exception must come from submitting the
            // new order with these credentials.
            Assert.Throws<PermissionDeniedException>(() => { CreateOrder(pinCredentials, orderFirst.Tables.Single()); });
        }

        [Test, Category("EnvironmentSpecific")]
        public void MovePrintOrderToAnotherWaiter()
        {
            var order = CreateOrder(adminCredentials);
            var guest = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);

            var item = operationService.AddOrderProductItem(Guid.NewGuid(), 2, product, order, guest, null, adminCredentials);
            // Sends the item to print before the move; the order is re-read first so it includes
            // the item.
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new IOrderProductItem[] { item });
            operationService.ChangeOrderWaiter(operationService.GetOrderById(order.Id), waiter, adminCredentials);
            var newOrder = operationService.GetOrderById(order.Id);

            Assert.AreEqual(newOrder.Waiter.Name, waiter.Name);
            Assert.AreEqual(order.Id, newOrder.Id);
            Assert.AreEqual(product, item.Product);
        }

        [Test, Category("EnvironmentSpecific")]
        public void MovePrechequeOrderToAnotherWaiter()
        {
            var order = CreateOrder(adminCredentials);
            var guest = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);

            var item = operationService.AddOrderProductItem(Guid.NewGuid(), 2, product, order, guest, null, adminCredentials);
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new IOrderProductItem[] { item });
            // Bill cheque printed after the items, so the move runs on an order that already has a
            // pre-cheque.
            operationService.PrintBillCheque(adminCredentials, operationService.GetOrderById(order.Id), PrinterSelectionMode.PrintOnClientOrDisplayDialog);
            operationService.ChangeOrderWaiter(operationService.GetOrderById(order.Id), waiter, adminCredentials);
            var newOrder = operationService.GetOrderById(order.Id);

            Assert.AreEqual(newOrder.Waiter.Name, waiter.Name);
            Assert.AreEqual(order.Id, newOrder.Id);
            Assert.AreEqual(product, item.Product);
        }

        [Test, Category("EnvironmentSpecific")]
        [Ignore("В V6 не умеем открывать ЛС через API - для открытия КС и последующей оплаты заказа")]
        public void MoveCloseOrderToAnotherWaiter()
        {
            // Ignored test. It pays the order and expects ConstraintViolationException when a paid
            // order is moved.
            var order = CreateOrder(adminCredentials);
            var guest = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);

            operationService.AddOrderProductItem(Guid.NewGuid(), 2, product, operationService.GetOrderById(order.Id), guest, null, adminCredentials);
            var cash = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
            // The amount covers both units. For example, a price of 150 gives a payment of 300.
            operationService.AddPaymentItem(product.Price * 2, null, cash, operationService.GetOrderById(order.Id), adminCredentials);
            // PayOrder is called inside an open cafe session, which is closed again after the
            // assertion.
            operationService.OpenCafeSession(adminCredentials);
            operationService.PayOrder(adminCredentials, operationService.GetOrderById(order.Id));
            Assert.Throws<ConstraintViolationException>(
                                                     () =>
                                                     {
                                                         operationService.ChangeOrderWaiter(operationService.GetOrderById(order.Id), waiter, adminCredentials);
                                                     });
            operationService.CloseCafeSession(adminCredentials);
        }

        [Test, Category("EnvironmentSpecific")]
        public void MoveBanquetToAnotherWaither()
        {
            var order = CreateOrder(adminCredentials);
            // The estimated guest count is set to 2 before the order becomes a banquet.
            operationService.ChangeEstimatedOrderGuestsCount(2, order, adminCredentials);
            var client = CreateClient(adminCredentials);
            // A banquet three hours ahead that is never started. Moving it must throw
            // InvalidOperationException.
            operationService.CreateBanquet(DateTime.Now + TimeSpan.FromHours(3), client, operationService.GetOrderById(order.Id), adminCredentials);

            Assert.Throws<InvalidOperationException>(() => { operationService.ChangeOrderWaiter(operationService.GetOrderById(order.Id), waiter, adminCredentials); });
        }

        [Test, Category("EnvironmentSpecific")]
        public void MoveStartedBanquetToAnotherWaither()
        {
            var order = CreateOrder(adminCredentials);
            operationService.ChangeEstimatedOrderGuestsCount(2, order, adminCredentials);
            var client = CreateClient(adminCredentials);
            // Unlike the previous test, the banquet is started by the admin user, after which the
            // move is expected to succeed.
            var reserve = operationService.CreateBanquet(DateTime.Now + TimeSpan.FromHours(3), client, operationService.GetOrderById(order.Id), adminCredentials);
            operationService.StartBanquet(reserve, operationService.GetUser(adminCredentials), adminCredentials);

            operationService.ChangeOrderWaiter(operationService.GetOrderById(order.Id), waiter, adminCredentials);
            var orderNew = operationService.GetOrderById(order.Id);

            Assert.AreEqual(orderNew.Waiter.Name, waiter.Name);
            Assert.AreEqual(order.Id, orderNew.Id);
        }

        [Test, Category("EnvironmentSpecific")]
        public void MoveBanquetToAnotherWaiter_TimeIsRight()
        {
            var order = CreateOrder(adminCredentials);
            operationService.ChangeEstimatedOrderGuestsCount(2, order, adminCredentials);
            var client = CreateClient(adminCredentials);
            // Same flow as the started-banquet test, but with the banquet only ten minutes ahead.
            var reserve = operationService.CreateBanquet(DateTime.Now + TimeSpan.FromMinutes(10), client, operationService.GetOrderById(order.Id), adminCredentials);
            operationService.StartBanquet(reserve, operationService.GetUser(adminCredentials), adminCredentials);

            // The order is taken from GetOrders().Last() while the assertion reads order.Id. The
            // test therefore passes only when the last listed order is the one created here.
            operationService.ChangeOrderWaiter(operationService.GetOrders().Last(), waiter, adminCredentials);
            var orderNew = operationService.GetOrderById(order.Id);

            Assert.AreEqual(orderNew.Waiter.Name, waiter.Name);
            Assert.AreEqual(order.Id, orderNew.Id);
        }

        [Test, Category("EnvironmentSpecific")]
        public void MoveDeliveryToAnotherWaiter()
        {
            // Delivery orders are expected to reject a waiter change with NotSupportedException.
            var order = CreateDelivery();

            Assert.Throws<NotSupportedException>(() => { operationService.ChangeOrderWaiter(order, waiter, adminCredentials); });
        }

        [Test, Category("EnvironmentSpecific")]
        public void MovePrintedDeliveryToAnotherWaiter()
        {
            var order = CreateDelivery();
            // Only the cooking items of the delivery are printed, and the order is then re-read as
            // a delivery.
            operationService.PrintOrderItems(adminCredentials, order, order.Items.OfType<IOrderCookingItem>().ToList());
            order = operationService.GetDeliveryOrderById(order.Id);

            Assert.Throws<NotSupportedException>(() => { operationService.ChangeOrderWaiter(order, waiter, adminCredentials); });
        }

        [Test, Category("EnvironmentSpecific")]
        [Ignore("В V6 не умеем открывать ЛС через API - для открытия КС и последующей отмены доставки")]
        public void MoveCancelDeliveryToAnotherWaiter()
        {
            // Single throws unless exactly one cancel cause has this name.
            var cancelCause = operationService.GetDeliveryCancelCauses().Single(c => c.Name == "Отказ клиента");
            var order = CreateDelivery();

            operationService.OpenCafeSession(adminCredentials);
            // Cancelling happens inside an open cafe session. The move is then expected to fail
            // for the cancelled delivery as well.
            operationService.CancelNewDelivery(adminCredentials, order, cancelCause);
            order = operationService.GetDeliveryOrderById(order.Id);

            Assert.Throws<NotSupportedException>(() => { operationService.ChangeOrderWaiter(order, waiter, adminCredentials); });
            operationService.CloseCafeSession(adminCredentials);
        }

        /// <summary>
        /// Создать заказ или принести заказ
        /// Для дальнейшего редактирования
        /// </summary>
        /// <param name="credentials">Учетные данные</param>
        /// <param name="tableWithOrder">Стоилик на котором приносится заказ</param>
        /// <returns>Данные созданного заказа</returns>
        private IOrder CreateOrder(ICredentials credentials, ITable tableWithOrder = null)
        {
            // Uses the given table if there is one, otherwise a random "Бар" table as in SetUp.
            // The order is created through an edit session and submitted with the supplied
            // credentials.
            var table = tableWithOrder ?? operationService.GetRestaurantSections().Where(section => section.Name == "Бар").SelectMany(section => section.Tables).GetRandom();

            var session = operationService.CreateEditSession();
            var order = session.CreateOrder(table);
            // Adds exactly one unnamed guest. Callers rely on this when they call
            // order.Guests.Single().
            session.AddOrderGuest(null, order);

            var submittedEntities = operationService.SubmitChanges(credentials, session);
            return submittedEntities.Get(order);
        }

        private IClient CreateClient(ICredentials credentials)
        {
            // Two phones, only the first marked as main. The client is created with a fresh Guid
            // and submitted with the given credentials.
            var phone1 = new PhoneDto { PhoneValue = "+70000000001", IsMain = true };
            var phone2 = new PhoneDto { PhoneValue = "+70000000002", IsMain = false };
            var session = operationService.CreateEditSession();
            var clientStub = session.CreateClient(Guid.NewGuid(), "Jonathan", new List<PhoneDto> { phone1, phone2 }, null, DateTime.Now);
            var submittedEntities = operationService.SubmitChanges(credentials, session);
            return submittedEntities.Get(clientStub);
        }

        private IDeliveryOrder CreateDelivery()
        {
            // Captured once so the delivery's creation time and its best-before time (one hour
            // later) share the same base.
            var currentDateTime = DateTime.Now;
            var phone = new PhoneDto { PhoneValue = "+70000000003", IsMain = true };
            var address = new AddressDto { StreetId = EnvironmentSpecificValues.BolshayaKrasnayaStreetId, RegionId = Guid.Empty, House = "79", Flat = "13" };
            var client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
            var bestBeforeTime = currentDateTime.AddHours(1);
            // Takes the last order type whose service type is DeliveryService. Last throws if
            // there is none.
            var orderType = operationService.GetOrderTypes().Last(t => t.OrderServiceType == OrderServiceTypes.DeliveryService);
            var forTime = TimeSpan.FromMinutes(60);
            // The last user in the list becomes the delivery's assigned user, whoever that is in
            // the environment.
            var forUser = operationService.GetUsers().Last();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

            var session = operationService.CreateEditSession();
            // The third argument is a random integer between 10000 and 99999; both Guids are fresh
            // on each call.
            var deliveryStub = session.CreateDeliveryOrder(Guid.NewGuid(), Guid.NewGuid(), Rand.GetRandomInt32(10000, 99999), currentDateTime, phone.PhoneValue, address, bestBeforeTime, orderType, client, forUser, forTime);
            // Adds one guest with a random seven-character Latin-1 name. The item added later goes
            // to the first guest.
            session.AddOrderGuest(Rand.GetRandomStringLatin1(7), deliveryStub);

            // Always submitted with adminCredentials, whatever credentials the calling test uses
            // elsewhere.
            var submittedEntities = operationService.SubmitChanges(adminCredentials, session);
            var order = submittedEntities.Get(deliveryStub);

            // The item is added through the service after submission, without an explicit item
            // Guid, and is assigned to the first guest.
            operationService.AddOrderProductItem(1, product, order, order.Guests.First(), null, adminCredentials);

            // Re-read as IDeliveryOrder so the returned order includes the added item.
            // MovePrintedDeliveryToAnotherWaiter prints the cooking items from this order.
            return operationService.GetDeliveryOrderById(order.Id);
        }
    }
}
