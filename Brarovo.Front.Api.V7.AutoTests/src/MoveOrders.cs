/*
 * NUnit tests that exercise ChangeOrderWaiter, which moves an order to another waiter, across
 * several order states: empty, with an added item, after printing items, after printing the bill
 * cheque, deleted, banquet before and after start, and delivery. There are also null-argument
 * checks and a check that opening a second order on an occupied table is refused. SetUp
 * authenticates credentials from several PINs, loads users by environment-specific ids and submits
 * one order with two product items on a random table of the section named "Бар". Each test builds
 * its own order through CreateOrder, CreateClient or CreateDelivery. Each helper opens an edit
 * session, adds entities, submits them with credentials and reads the created entity back from the
 * submitted result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NUnit.Framework;

using Brarovo.Framework.Testing;

using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Extensions;


namespace Brarovo.Front.Api.V7.AutoTests.Operations
{
    /// <summary>
    /// Every test is in the EnvironmentSpecific category because it depends on ids from
    /// EnvironmentSpecificValues, on fixed PINs and on a restaurant section named "Бар" existing on
    /// the host terminals group.
    /// </summary>
    [TestFixture]
    public sealed class MoveOrders : TestFixtureBase
    {
        /// <summary>
        /// Set in SetUp from a PIN; most edits, submits, prints and moves in this fixture run under
        /// these credentials.
        /// </summary>
        private ICredentials adminCredentials;
        private ICredentials waiterCredentials;

        // код Флага "Отркывать несколько заказов на один стол"
        private const string FOmoCode = "F_OMO";

        // название Флага "Отркывать несколько заказов на один стол"
        private const string FOmoName = "Открывать несколько заказов на один стол";

        /// <summary>
        /// Authenticated in SetUp with PINs 444, 7979 and 9529, which also appear among the test
        /// cases of MoveOrderToAnotherWaither_WithoutF_AOT.
        /// </summary>
        private ICredentials manager4Credentials;
        private ICredentials waiter20Credentials;
        private ICredentials waiter21Credentials;

        // Заказ без доставки и банкета (Бар)
        private IOrder orderFirst;

        // Блюдо, которое есть в заказе "Бар"
        private IOrderProductItem orderItemProductFirst;

        // пользователь, на которого переносим заказ
        private IUser waiter, admin;

        /// <summary>
        /// Prepares shared state before the tests, and creates orderFirst, whose table the
        /// WithoutF_AOT cases try to open a second order on.
        /// </summary>
        protected override void SetUp()
        {
            adminCredentials = PluginContext.Operations.AuthenticateByPin("777");
            waiterCredentials = PluginContext.Operations.AuthenticateByPin("111");

            // waiter is the user passed as the new waiter in the move tests; after a move the
            // tests compare its Name with the waiter of the reloaded order.
            waiter = PluginContext.Operations.GetUserById(EnvironmentSpecificValues.WaiterId);

            admin = PluginContext.Operations.GetUserById(EnvironmentSpecificValues.AdminId);

            manager4Credentials = PluginContext.Operations.AuthenticateByPin("444");
            waiter20Credentials = PluginContext.Operations.AuthenticateByPin("7979");
            waiter21Credentials = PluginContext.Operations.AuthenticateByPin("9529");

            #region Создание 1 заказа

            var product1 = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var product2 = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
            // Sections named "Бар" are filtered by name, their tables are pooled with SelectMany,
            // and one table is picked at random, so repeated runs may use different tables.
            var table = PluginContext.Operations.GetTerminalsGroupRestaurantSections(PluginContext.Operations.GetHostTerminalsGroup())
                .Where(section => section.Name == "Бар")
                .SelectMany(section => section.Tables)
                .GetRandom();

            // All entities for orderFirst are collected in one edit session and only become real
            // orders on SubmitChanges below.
            var editSession = PluginContext.Operations.CreateEditSession();
            var newOrder = editSession.CreateOrder(table);

            // The guest is added with a null first argument; both product items below are attached
            // to this guest.
            var newGuest = editSession.AddOrderGuest(null, newOrder);

            // The first item takes amount 1.5 of the first product and is kept as
            // orderItemProductFirst; the second item takes amount 1 of the second product.
            var newProductItem = editSession.AddOrderProductItem(1.5M,
                product1,
                newOrder,
                newGuest,
                null,
                OrderItemCourse.Unspecified,
                null);

            editSession.AddOrderProductItem(1, product2, newOrder, newGuest, null, OrderItemCourse.Unspecified, null);

            // SubmitChanges commits every edit of the session under adminCredentials; the returned
            // set maps each session entity to its submitted form, which Get reads back.
            var submittedEntities = PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

            // orderFirst keeps its table occupied for the rest of the fixture; the WithoutF_AOT
            // test reads that table through orderFirst.Tables.Single().
            orderFirst = submittedEntities.Get(newOrder);
            orderItemProductFirst = submittedEntities.Get(newProductItem);

            #endregion
        }

        #region AOT

        [Test]
        [Category("EnvironmentSpecific")]
        public void MoveOrderToAnotherWaither_EmptyOrder()
        {
            // The order has one guest and no items.
            var order = CreateOrder(adminCredentials);

            PluginContext.Operations.ChangeOrderWaiter(order, waiter, adminCredentials);

            // The order is reloaded by id, because the waiter check needs the state after the
            // move, not the object captured before it.
            var order2 = PluginContext.Operations.GetOrderById(order.Id);
            Assert.AreEqual(order2.Waiter.Name, waiter.Name);
            Assert.AreEqual(order.Id, order2.Id);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void MoveOrderToAnotherWaither_NullOrder()
        {
            CreateOrder(adminCredentials);

            // Only the order argument is null here and the other two are valid, so the expected
            // ArgumentNullException comes from that single argument; the next two tests do the
            // same for the waiter and the credentials.
            Assert.Throws<ArgumentNullException>(
                () =>
                {
                    PluginContext.Operations.ChangeOrderWaiter(null, waiter, adminCredentials);
                }
            );
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void MoveOrderToAnotherWaither_NullWaiter()
        {
            var order = CreateOrder(adminCredentials);

            Assert.Throws<ArgumentNullException>(
                () =>
                {
                    PluginContext.Operations.ChangeOrderWaiter(order, null, adminCredentials);
                }
            );
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void MoveOrderToAnotherWaither_NullCredentials()
        {
            var order = CreateOrder(adminCredentials);

            Assert.Throws<ArgumentNullException>(
                () =>
                {
                    PluginContext.Operations.ChangeOrderWaiter(order, waiter, null);
                }
            );
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void MoveOrderToAnotherWaither_NotEmptyOrder()
        {
            var order = CreateOrder(adminCredentials);

            // CreateOrder adds exactly one guest, so Single returns it; Single would throw if the
            // order had no guest or more than one.
            var guest = order.Guests.Single();

            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId);
            // Adds two units of the product through Operations directly, not through an edit
            // session, with a new Guid as the first argument.
            var orderProduct = PluginContext.Operations.AddOrderProductItem(
                Guid.NewGuid(),
                2m,
                product,
                order,
                guest,
                null,
                adminCredentials);

            // The order is reloaded by id before the move so the call acts on the state that
            // includes the new item, not on the object returned by CreateOrder.
            PluginContext.Operations.ChangeOrderWaiter(
                PluginContext.Operations.GetOrderById(order.Id),
                waiter,
                adminCredentials);

            var order2 = PluginContext.Operations.GetOrderById(order.Id);

            Assert.AreEqual(order2.Waiter.Name, waiter.Name);
            Assert.AreEqual(order.Id, order2.Id);
            // The product is compared with the item object returned by AddOrderProductItem, not
            // with an item read from order2.
            Assert.AreEqual(product, orderProduct.Product);
        }

        /// <summary>
        /// The test runs once per PIN listed below, and each case authenticates its own credentials
        /// inside the lambda.
        /// </summary>
        [Test] // F_AOT
        [Category("EnvironmentSpecific")]
        [TestCase("111")]
        [TestCase("444")]
        [TestCase("7979")]
        [TestCase("9529")]
        public void MoveOrderToAnotherWaither_WithoutF_AOT(string pin)
        {
            var result =
                Assert.Throws<PermissionDeniedException>(
                    () =>
                    {
                        // The table already holds orderFirst, so opening another order on it with the
                        // credentials for the given pin must be refused with PermissionDeniedException. The
                        // exception carries the code and localized name of the "several orders per
                        // table" flag, which are checked below.
                        this.CreateOrder(PluginContext.Operations.AuthenticateByPin(pin), orderFirst.Tables.Single());
                    }
                );

            // FirstOrDefault returns null when Codes is empty, so an exception without codes fails
            // this equality check instead of throwing here.
            Assert.That(result.Codes.FirstOrDefault(), Is.EqualTo(FOmoCode));
            Assert.That(result.LocalNames.FirstOrDefault(), Is.EqualTo(FOmoName));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void MovePrintOrderToAnotherWaiter()
        {
            var order = CreateOrder(adminCredentials);
            var guest = order.Guests.Single();

            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId);

            var orderProduct = PluginContext.Operations.AddOrderProductItem(
                Guid.NewGuid(),
                2m,
                product,
                order,
                guest,
                null,
                adminCredentials);

            // Prints the one added item; orderProduct goes into a list typed as IOrderCookingItem
            // because PrintOrderItems takes such a list.
            PluginContext.Operations.PrintOrderItems(
               adminCredentials,
               PluginContext.Operations.GetOrderById(order.Id),
               new List<IOrderCookingItem> { orderProduct });

            // The order is reloaded after printing so that the move is tried on the printed state.
            PluginContext.Operations.ChangeOrderWaiter(
                PluginContext.Operations.GetOrderById(order.Id),
                waiter,
                adminCredentials);

            var order2 = PluginContext.Operations.GetOrderById(order.Id);

            Assert.AreEqual(order2.Waiter.Name, waiter.Name);
            Assert.AreEqual(order.Id, order2.Id);
            Assert.AreEqual(product, orderProduct.Product);
        }

        /// <summary>
        /// переносим неактуальный заказ (те, что не видны в кассе)
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void MovePrechequeOrderToAnotherWaiter()
        {
            var order = CreateOrder(adminCredentials);
            var guest = order.Guests.Single();

            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId);

            var orderProduct = PluginContext.Operations.AddOrderProductItem(
                Guid.NewGuid(),
                2m,
                product,
                order,
                guest,
                null,
                adminCredentials);

            PluginContext.Operations.PrintOrderItems(
               adminCredentials,
               PluginContext.Operations.GetOrderById(order.Id),
               new List<IOrderCookingItem> { orderProduct });

            // The bill cheque is printed after the items, so the move is tried on an order that
            // already has a bill cheque; like the unprinted cases, it is expected to succeed.
            PluginContext.Operations.PrintBillCheque(adminCredentials, PluginContext.Operations.GetOrderById(order.Id));

            PluginContext.Operations.ChangeOrderWaiter(
                PluginContext.Operations.GetOrderById(order.Id),
                waiter,
                adminCredentials);

            var order2 = PluginContext.Operations.GetOrderById(order.Id);

            Assert.AreEqual(order2.Waiter.Name, waiter.Name);
            Assert.AreEqual(order.Id, order2.Id);
            Assert.AreEqual(product, orderProduct.Product);
        }

        /// <summary>
        /// переносим удаленный заказ (те, что не видны в кассе)
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void MoveDeleteOrderToAnotherWaiter()
        {
            var order = CreateOrder(adminCredentials);

            // Deletes the freshly created order through Operations with adminCredentials.
            PluginContext.Operations.DeleteOrder(adminCredentials, order);

            // The order to move is the last element of GetOrders(true, false), not the local order
            // object; Last throws if that sequence is empty.
            var lastOrder = PluginContext.Operations.GetOrders(true, false).Last();

            // Moving that order must fail with ConstraintViolationException, not with a
            // null-argument or permission exception.
            Assert.Throws<ConstraintViolationException>(
                () =>
                {
                    PluginContext.Operations.ChangeOrderWaiter(lastOrder, waiter, adminCredentials);
                }
            );
        }

        /// <summary>
        /// Перенос неначатого банкета Создается ордер=> банкет <= вручную меняем время банкета на 3 часа вперед от
        /// текущего фактического времени банкета => переносим заказ => отрабатывает предупреждение и запрет
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void MoveBanquetToAnotherWaither()
        {
            //Создание ордера
            var order = CreateOrder(adminCredentials);
            // The estimated guest count is set to 2 before the banquet is created on this order.
            PluginContext.Operations.ChangeEstimatedOrderGuestsCount(2, order, adminCredentials);

            // The client from CreateClient becomes the banquet's client.
            var client = CreateClient(adminCredentials);

            //Создание банкета
            PluginContext.Operations.CreateBanquet(
            DateTime.Now + TimeSpan.FromHours(3),
            client,
            PluginContext.Operations.GetOrderById(order.Id),
            adminCredentials);

            // The banquet is three hours ahead and has not been started, so the move must throw
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(
                () =>
                {
                    PluginContext.Operations.ChangeOrderWaiter(
                        PluginContext.Operations.GetOrderById(order.Id),
                        waiter,
                        adminCredentials);
                }
            );
        }

        /// <summary>
        /// Перенос начатого банкета, будет отображено предупреждение, что перенос не рекомендуются и OK<br />
        /// Создается ордер=> банкет <= вручную меняем время банкета на 3 часа от текущего фактического времени банкета =>
        /// начинаем банкет => переносим заказ => отрабатывает предупреждение (OK)
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void MoveStartedBanquetToAnotherWaither()
        {
            //Создание ордера
            var order = CreateOrder(adminCredentials);
            PluginContext.Operations.ChangeEstimatedOrderGuestsCount(2, order, adminCredentials);

            var client = CreateClient(adminCredentials);
            //Создание банкета
            var reserve = PluginContext.Operations.CreateBanquet(
                DateTime.Now + TimeSpan.FromHours(3),
                client,
                PluginContext.Operations.GetOrderById(order.Id),
                adminCredentials);

            // Starting the banquet is the only step that differs from MoveBanquetToAnotherWaither;
            // with it, the same move is expected to succeed.
            PluginContext.Operations.StartBanquet(reserve, PluginContext.Operations.GetUser(adminCredentials), adminCredentials);

            PluginContext.Operations.ChangeOrderWaiter(
                PluginContext.Operations.GetOrderById(order.Id),
                waiter,
                adminCredentials);

            var order2 = PluginContext.Operations.GetOrderById(order.Id);
            Assert.AreEqual(order2.Waiter.Name, waiter.Name);
            Assert.AreEqual(order.Id, order2.Id);
        }

        /// <summary>
        /// Перенос банкета, время которого меньше, чем через час - официант заказа сменится
        /// Создается ордер=> банкет на 10 минут вперед от текущего времени =>
        /// начинаем банкет => переносим заказ
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void MoveBanquetToAnotherWaiter_TimeIsRight()
        {
            //Создание ордера
            var order = CreateOrder(adminCredentials);
            PluginContext.Operations.ChangeEstimatedOrderGuestsCount(2, order, adminCredentials);

            var client = CreateClient(adminCredentials);

            //Создание банкета
            var reserve = PluginContext.Operations.CreateBanquet(
                DateTime.Now + TimeSpan.FromMinutes(10),
                client,
                PluginContext.Operations.GetOrderById(order.Id),
                adminCredentials);

            // The banquet here is set 10 minutes ahead instead of three hours, and it is started
            // before the move.
            PluginContext.Operations.StartBanquet(reserve, PluginContext.Operations.GetUser(adminCredentials), adminCredentials);

            //Перенос заказа
            PluginContext.Operations.ChangeOrderWaiter(
                PluginContext.Operations.GetOrders(false, true).Last(),
                waiter,
                adminCredentials);

            // The move was made on the last element of GetOrders(false, true), but this check
            // reloads by order.Id, so it expects that last element to be this order.
            var order2 = PluginContext.Operations.GetOrderById(order.Id);
            Assert.AreEqual(order2.Waiter.Name, waiter.Name);
            Assert.AreEqual(order.Id, order2.Id);
        }

        /// <summary>
        /// перенос заказа доставки
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void MoveDeliveryToAnotherWaiter()
        {
            // The delivery from CreateDelivery has not been printed; moving it must throw
            // NotSupportedException.
            var order = CreateDelivery();

            Assert.Throws<NotSupportedException>(() => PluginContext.Operations.ChangeOrderWaiter(order, waiter, adminCredentials));
        }

        /// <summary>
        /// перенос напечатанного заказа доставки
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void MovePrintedDeliveryToAnotherWaiter()
        {
            var order = CreateDelivery();

            // OfType keeps only the items that are IOrderCookingItem, and all of them are printed
            // in one call.
            PluginContext.Operations.PrintOrderItems(
               adminCredentials,
               order,
               order.Items.OfType<IOrderCookingItem>().ToList());
            // The delivery is reloaded by id after printing, so the move is tried on its printed
            // state; it must still throw NotSupportedException.
            order = PluginContext.Operations.GetDeliveryOrderById(order.Id);

            Assert.Throws<NotSupportedException>(() => PluginContext.Operations.ChangeOrderWaiter(order, waiter, adminCredentials));
        }
        #endregion

        /// <summary>Создать обычный заказ</summary>
        /// <returns>Созданный заказ</returns>
        private IOrder CreateOrder(ICredentials credentials, ITable tableWithOrder = null)
        {
            // When tableWithOrder is null, a random table from the sections named "Бар" is used;
            // passing a table lets the WithoutF_AOT cases target the table of orderFirst.
            var table = tableWithOrder ?? PluginContext.Operations.GetTerminalsGroupRestaurantSections(
                            PluginContext.Operations.GetHostTerminalsGroup()).Where(
                                section =>
                                section.Name == "Бар").SelectMany(section => section.Tables).GetRandom();

            var editSession = PluginContext.Operations.CreateEditSession();
            var newOrder = editSession.CreateOrder(table);

            // Exactly one guest is added with a null first argument; callers rely on this when
            // they call Guests.Single().
            editSession.AddOrderGuest(null, newOrder);

            // Submitted under the caller's credentials rather than adminCredentials, so each
            // WithoutF_AOT case creates its order as the user behind its PIN.
            var submittedEntities = PluginContext.Operations.SubmitChanges(credentials, editSession);

            var order = submittedEntities.Get(newOrder);
            return order;
        }

        /// <summary>
        /// Создать клиента
        /// </summary>
        /// <returns>Созданный клиент</returns>
        private IClient CreateClient(ICredentials credentials)
        {
            // Two phones are built, one marked as main and one not; both go into the new client.
            var сlientPhone = new PhoneDto
            {
                PhoneValue = "+79991112233",
                IsMain = true
            };

            var сlientPhone2 = new PhoneDto
            {
                PhoneValue = "+79991114455",
                IsMain = false
            };

            var editSession = PluginContext.Operations.CreateEditSession();
            // The client gets a new Guid, the given name, both phones, a null argument and the
            // current time.
            var newClient = editSession.CreateClient(
                Guid.NewGuid(),
                "Jonathan",
                new List<PhoneDto> { сlientPhone, сlientPhone2 },
                null,
                DateTime.Now);

            var submittedEntities = PluginContext.Operations.SubmitChanges(credentials, editSession);

            return submittedEntities.Get(newClient);
        }

        /// <summary>
        /// Создать заказ доставки
        /// </summary>
        /// <returns>Созданный заказ доставки</returns>
        private IDeliveryOrder CreateDelivery()
        {
            // Later times are derived from this one; for example, creation at 12:00 gives a
            // delivery date of 13:00, with a 60-minute duration.
            var orderCreationTime = DateTime.Now;
            var CustomerPhone = new PhoneDto()
            {
                PhoneValue = "+71112227979",
                IsMain = true
            };

            var CustomerAddress = new AddressDto()
            {
                StreetId = EnvironmentSpecificValues.BolshayaKrasnayaStreetId,
                RegionId = Guid.Empty,
                House = "79",
                Flat = "13"
            };

            var Customer = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);
            var deliveryDate = orderCreationTime.AddHours(1);
            // Takes the last order type whose service type is Delivery; Last throws if no such
            // type exists.
            var OrderType = PluginContext.Operations.GetOrderTypes().Last(t => t.OrderServiceType == OrderServiceTypes.Delivery);
            var DeliveryDuration = TimeSpan.FromMinutes(60);
            // The last user returned by GetUsers becomes the delivery's waiter, which is not the
            // same field as the waiter used in the tests.
            var Waiter = PluginContext.Operations.GetUsers().Last();

            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

            var editSession = PluginContext.Operations.CreateEditSession();
            // Two new Guids are passed first, then a random integer drawn with bounds 10000 and
            // 99999, then the phone value, the address, the date, the type, the customer, the
            // waiter, the duration and false.
            var deliveryOrder = editSession.CreateDeliveryOrder(
                Guid.NewGuid(),
                Guid.NewGuid(),
                    Rand.GetRandomInt32(10000, 99999),
                    orderCreationTime,
                    CustomerPhone.PhoneValue,
                    CustomerAddress,
                    deliveryDate,
                    OrderType,
                    Customer,
                    Waiter,
                    DeliveryDuration,
                    false);

            // The delivery guest is named with a random 7-character Latin-1 string.
            var deliveryOrderGuest = editSession.AddOrderGuest(Rand.GetRandomStringLatin1(7), deliveryOrder);

            // One unit of the product is added, so the delivery has one cooking item for
            // MovePrintedDeliveryToAnotherWaiter to print.
            editSession.AddOrderProductItem(
                1, product, deliveryOrder, deliveryOrderGuest, null, OrderItemCourse.Unspecified, null);

            // Always submitted with adminCredentials, since this helper takes no credentials
            // parameter.
            var submittedEntities = PluginContext.Operations.SubmitChanges(this.adminCredentials, editSession);

            return submittedEntities.Get(deliveryOrder);
        }
    }
}
