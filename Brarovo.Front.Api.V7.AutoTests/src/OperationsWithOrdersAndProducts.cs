/*
 * NUnit tests drive the front API through PluginContext.Operations to check how orders and their
 * items react to being added, changed, split, deleted, priced and printed. Most tests first build
 * a fresh one-guest order with CreateOrder on a table from the "Бар" section. They then move it
 * through states such as item printed, cooking started or bill cheque printed. Each ends by
 * asserting either the resulting values or the exception type the API raises in that state. After
 * each changing call the order is usually fetched again with GetOrderById, and that fresh object
 * goes to the next call. Credentials obtained by PIN are shared fields, and test data come from
 * the amount arrays and tax-percent generators, which NUnit finds by their names given as strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Extensions;
using Brarovo.Framework.Testing;

namespace Brarovo.Front.Api.V7.AutoTests.Operations
{
    /// <summary>
    /// Автотесты на работу с заказами и блюдами
    /// </summary>
    [TestFixture]
    public sealed class OperationsWithOrdersAndProducts : TestFixtureBase
    {
        /// <summary>
        /// Amounts that AddOrderProductItem_WrongAmount expects to be rejected with
        /// ConstraintViolationException: zero, a negative value, values with four or five
        /// fractional digits, and 1000. NUnit finds this field through the string
        /// "WrongProductAmounts" in TestCaseSource, so renaming it without updating that string
        /// stops those cases from being generated.
        /// </summary>
        private static readonly decimal[] WrongProductAmounts = { 0, -0.001m, 0.0001m, 123.12345m, 999.9999m, 1000 };
        /// <summary>
        /// Amounts the tests expect to be accepted, from 0.001 up to 999.999, all with at most
        /// three fractional digits. Read alongside the rejected list, the expected accepted range
        /// lies above zero and below 1000. The array feeds AddOrderProductItem,
        /// ChangeOrderCookingItemAmount and ChangeOrderCookingItemAmount_NotTimePayService by name.
        /// </summary>
        private static readonly decimal[] CorrectProductAmounts = { 0.001m, 1, 123.45m, 999.999m };

        /// <summary>
        /// Used for almost all setup work: creating orders, adding items, printing and submitting
        /// edit sessions. It is also the login that CreateOrders_TheSameTable_UserWithPermission
        /// shows may open two orders on one table.
        /// </summary>
        private ICredentials adminCredentials;
        /// <summary>
        /// Expected to succeed when changing an item amount and when printing a bill. Expected to
        /// get PermissionDeniedException when submitting two orders that share a table.
        /// </summary>
        private ICredentials managerCredentials;
        /// <summary>
        /// Second manager login, used where adding, changing and deleting items is expected to
        /// succeed without admin rights.
        /// </summary>
        private ICredentials manager2Credentials;
        /// <summary>
        /// Login that CheckPermissionFotChangePriceCategoryToOrder expects to be refused a
        /// price-category change.
        /// </summary>
        private ICredentials waiter21Credentials;
        /// <summary>
        /// Shared between tests. Each test overwrites it with its own new order, so nothing in it
        /// carries over from one test to the next.
        /// </summary>
        private IOrder order;
        private IUser waiter;

        /// <summary>
        /// Asks for the restaurant sections of the host terminal group. Callers then filter by
        /// section name and flatten to tables, so every table lookup in these tests depends on
        /// section names existing in that group.
        /// </summary>
        private static IReadOnlyList<IRestaurantSection> GetRestaurantSections()
        {
            return PluginContext.Operations.GetTerminalsGroupRestaurantSections(PluginContext.Operations.GetHostTerminalsGroup());
        }

        /// <summary>
        /// Logs in four users by PIN and keeps their credentials in fields for the tests to use.
        /// The tests depend on these logins differing in rights: admin passes every permission
        /// check here, while manager and waiter21 are each expected to be denied something.
        /// </summary>
        protected override void SetUp()
        {
            adminCredentials = PluginContext.Operations.AuthenticateByPin("777");
            managerCredentials = PluginContext.Operations.AuthenticateByPin("444");
            manager2Credentials = PluginContext.Operations.AuthenticateByPin("333");
            waiter21Credentials = PluginContext.Operations.AuthenticateByPin("9529");
        }

        /// <summary>
        /// Проверка на добавления позиции в после заказа.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        [TestCaseSource("WrongProductAmounts")]
        public void AddOrderProductItem_WrongAmount(decimal amount)
        {
            // Client-chosen item id. The test passes it in explicitly, so a rejection can only
            // come from the amount or the product, not from the id.
            var id = Guid.NewGuid();
            // New order with one guest on a table from the "Бар" section, submitted as admin.
            order = CreateOrder();

            // Single throws unless exactly one guest exists, which holds because CreateOrder adds
            // exactly one.
            var guest = order.Guests.Single();
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

            // The whole call sits inside the lambda, so the assertion passes only if
            // AddOrderProductItem itself throws this exception type. Any other exception type
            // fails the case.
            Assert.Throws<ConstraintViolationException>(() =>
                PluginContext.Operations.AddOrderProductItem(id, amount, product, order, guest, null, adminCredentials,
                    OrderItemCourse.Invalid, null));
        }

        /// <summary>
        /// Проверка на добавления позиции в после заказа.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        [TestCaseSource("CorrectProductAmounts")]
        public void AddOrderProductItem(decimal amount)
        {
            // This id is later compared with the id of the returned item, to check that the API
            // keeps the id the caller supplied.
            var id = Guid.NewGuid();
            order = CreateOrder();

            var guest = order.Guests.Single();
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

            // Expected cost is the plain product of price and amount, with no rounding. If the
            // sausage costs 100, amount 0.001 gives 0.1 and amount 123.45 gives 12345.
            var cost = product.Price * amount;

            // Added with manager2 rather than admin. This shows that a non-admin login may add
            // items in every accepted amount case.
            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(id, amount, product, order, guest, null,
                manager2Credentials, OrderItemCourse.Invalid, null);

            // The returned item must carry the caller's id, amount, product, guest and computed
            // cost.
            Assert.AreEqual(id, orderItemProduct.Id);
            Assert.AreEqual(amount, orderItemProduct.Amount);
            Assert.AreEqual(product, orderItemProduct.Product);
            Assert.AreEqual(guest, orderItemProduct.Guest);
            // Decimal equality is exact. A cost rounded to a coarser step than price times amount
            // would fail here.
            Assert.AreEqual(cost, orderItemProduct.Cost);
        }

        /// <summary>
        /// Проверка на добавления позиции не в продаже.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void AddOrderProductItem_ProductIsNotOnSale()
        {
            // The variable is named productId, but it is passed as the new item's id, not as a
            // product id.
            var productId = Guid.NewGuid();
            order = CreateOrder();

            var guest = order.Guests.Single();
            // Product the environment keeps off sale. Adding it is expected to raise
            // ConstraintViolationException.
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.DishIsNotOnSaleId);

            Assert.Throws<ConstraintViolationException>(() =>
                PluginContext.Operations.AddOrderProductItem(productId, decimal.One, product, order, guest, null,
                    adminCredentials, OrderItemCourse.Invalid, null));
        }

        /// <summary>
        /// Проверка на добавления выключенной позиции после заказа.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void AddOrderProductItem_InactiveProduct()
        {
            // Used as the id of the new item, as in the neighbouring tests.
            var productId = Guid.NewGuid();
            order = CreateOrder();

            var guest = order.Guests.Single();
            // Product configured as deleted in the environment. This case expects a dedicated
            // exception type instead of the generic ConstraintViolationException.
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.DeletedDishId);

            // The order is passed as fetched by GetOrderById rather than the object CreateOrder
            // returned. Only the inactive product should cause the failure.
            Assert.Throws<CannotAddInactiveProductException>(() =>
                PluginContext.Operations.AddOrderProductItem(productId, decimal.One, product,
                    PluginContext.Operations.GetOrderById(order.Id), guest, null, adminCredentials, OrderItemCourse.Invalid,
                    null));
        }

        /// <summary>
        /// Проверка на добавления позиции в после заказа счета.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void AddOrderProductItem_BillChequeOrder()
        {
            // Puts the order in bill state, then tries to add a second product. This fixes the
            // rule that a billed order takes no new items.
            order = CreateOrder();

            var guest = order.Guests.Single();
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId);
            var productSecond = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SandwichId);

            // Overload without an item id, so the API picks the id itself. The returned item is
            // kept because PrintOrderItems needs it.
            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(decimal.One, product, order, guest, null,
                adminCredentials, OrderItemCourse.Invalid, null);
            // Printing the item comes before the bill cheque. BillChequeOrder_NotPrintedProducts
            // expects the bill to be refused while any item is still unprinted.
            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id),
                new[] { orderItemProduct });

            // After this the order is in Bill status, as BillChequeOrder asserts.
            PluginContext.Operations.PrintBillCheque(adminCredentials, PluginContext.Operations.GetOrderById(order.Id),
                PrinterSelectionMode.UseDefaultCashPrinter);

            // Adding to a billed order must fail with ConstraintViolationException, even with
            // admin credentials.
            Assert.Throws<ConstraintViolationException>(
                () => PluginContext.Operations.AddOrderProductItem(decimal.One, productSecond,
                    PluginContext.Operations.GetOrderById(order.Id), guest, null, adminCredentials,
                    OrderItemCourse.Invalid, null));
        }

        /// <summary>
        /// Проверка на добавления ставки обслуживания после заказа.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void AddOrderProductItem_ProductIsRate()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();
            // Product set up as a service rate. Adding it as an ordinary product item is expected
            // to be refused.
            var rate = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.RateId);

            Assert.Throws<ConstraintViolationException>(
                () => PluginContext.Operations.AddOrderProductItem(decimal.One, rate, order, guest, null, adminCredentials,
                    OrderItemCourse.Invalid, null));
        }

        /// <summary>
        /// Проверка на печать счета с списаниелм блюда.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void BillChequeOrder()
        {
            // Item id chosen here and checked against the returned item after the bill is printed.
            var productId = Guid.NewGuid();
            order = CreateOrder();

            var guest = order.Guests.Single();
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId);

            // Fractional amount 0.17 of a baguette, added by the manager login, which then also
            // prints and bills.
            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(productId, 0.17m, product, order, guest,
                null, managerCredentials, OrderItemCourse.Invalid, null);

            PluginContext.Operations.PrintOrderItems(managerCredentials, PluginContext.Operations.GetOrderById(order.Id),
                new[] { orderItemProduct });

            // Printing the bill cheque moves the order to Bill status. The assertions below also
            // expect this baguette item to end in Removed status.
            PluginContext.Operations.PrintBillCheque(managerCredentials, PluginContext.Operations.GetOrderById(order.Id),
                PrinterSelectionMode.UseDefaultCashPrinter);

            Assert.AreEqual(productId, orderItemProduct.Id);
            Assert.AreEqual(0.17m, orderItemProduct.Amount);
            // Status is read from a fresh GetOrderById call. The orderItemProduct object returned
            // before printing is only used for its id and amount.
            Assert.AreEqual(OrderStatus.Bill, PluginContext.Operations.GetOrderById(order.Id).Status);
            // Single finds the item by id in the fetched order and throws if it is missing or
            // duplicated, so this also checks that the item is still listed.
            Assert.AreEqual(OrderItemStatus.Removed,
                PluginContext.Operations.GetOrderById(order.Id).Items.Single(p => p.Id == orderItemProduct.Id).Status);
        }

        /// <summary>
        /// Проверка списания блюда в пустой заказ
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void BillChequeOrder_EmptyOrder()
        {
            order = CreateOrder();

            // A bill cheque for an order with no items is expected to be refused.
            Assert.Throws<ConstraintViolationException>(() =>
                PluginContext.Operations.PrintBillCheque(adminCredentials, order, PrinterSelectionMode.UseDefaultCashPrinter));
        }

        /// <summary>
        /// Проверка списания неготового блюда
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void BillChequeOrder_NotPrintedProducts()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId);
            // Second product added but never printed. Its unprinted state is what blocks the bill.
            var firstProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(decimal.One, product, order, guest, null,
                adminCredentials, OrderItemCourse.Invalid, null);
            // The order is fetched again so the API sees the baguette added just before.
            PluginContext.Operations.AddOrderProductItem(decimal.One, firstProduct, PluginContext.Operations.GetOrderById(order.Id), guest, null,
                adminCredentials, OrderItemCourse.Invalid, null);

            // Only the baguette is printed. The sausage stays unprinted when the bill is
            // requested.
            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id),
                new[] { orderItemProduct });

            // Expected to fail because one item is still unprinted, even though another is
            // printed.
            Assert.Throws<ConstraintViolationException>(() =>
                PluginContext.Operations.PrintBillCheque(adminCredentials, PluginContext.Operations.GetOrderById(order.Id),
                    PrinterSelectionMode.UseDefaultCashPrinter));
        }

        /// <summary>
        /// Проверка на  изменения количества позиции.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        [TestCaseSource("CorrectProductAmounts")]
        public void ChangeOrderCookingItemAmount(decimal newAmount)
        {
            var productId = Guid.NewGuid();
            order = CreateOrder();

            var guest = order.Guests.Single();
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

            // Starts the item at amount 1, so each accepted case moves it to a different amount.
            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(productId, 1, product, order, guest,
                null, adminCredentials, OrderItemCourse.Invalid, null);

            // Amount changed with managerCredentials on an item admin added. The order passed is
            // freshly fetched after the add.
            PluginContext.Operations.ChangeOrderCookingItemAmount(newAmount, orderItemProduct,
                PluginContext.Operations.GetOrderById(order.Id), managerCredentials);

            // Items holds a broader item type. The cast to IOrderProductItem is needed to read
            // Product, Guest and Amount, and it throws if the matched item is some other kind.
            var orderItemProductById = (IOrderProductItem)PluginContext.Operations.GetOrderById(order.Id).Items.Single(p => p.Id == orderItemProduct.Id);
            
            Assert.AreEqual(orderItemProduct.Id, orderItemProductById.Id);
            Assert.AreEqual(orderItemProduct.Product, orderItemProductById.Product);
            Assert.AreEqual(orderItemProduct.Guest, orderItemProductById.Guest);
            // Only the amount may change. Id, product and guest must stay as they were when the
            // item was added.
            Assert.AreEqual(newAmount, orderItemProductById.Amount);
        }

        /// <summary>
        /// Проверка на  изменения количества позиции, у которого напечатен счет.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void ChangeOrderCookingItemAmount_BillChequeOrder()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

            // Item is added, printed and billed before the amount change is attempted.
            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(decimal.One, product, order, guest, null,
                adminCredentials, OrderItemCourse.Invalid, null);
            PluginContext.Operations.PrintOrderItems(adminCredentials,
                PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });

            PluginContext.Operations.PrintBillCheque(adminCredentials, PluginContext.Operations.GetOrderById(order.Id),
                PrinterSelectionMode.UseDefaultCashPrinter);

            // Once the bill cheque is printed, changing an item amount must fail with
            // ConstraintViolationException.
            Assert.Throws<ConstraintViolationException>(() =>
                PluginContext.Operations.ChangeOrderCookingItemAmount(2, orderItemProduct,
                    PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        /// <summary>
        /// Проверка на  изменения количества позиции, после того как блюдо начали готовить.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void ChangeOrderCookingItemAmount_CoockingProductsStarted()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(decimal.One, product, order, guest, null,
                adminCredentials, OrderItemCourse.Invalid, null);
            // Moves the item to Course2 before printing. The cooking start below is then requested
            // explicitly for this item.
            PluginContext.Operations.ChangeOrderCookingItemCourse(OrderItemCourse.Course2, orderItemProduct,
                PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });
            
            // Starts cooking for this one item. After this the amount change below is expected to
            // be refused.
            PluginContext.Operations.StartProductsCooking(adminCredentials, PluginContext.Operations.GetOrderById(order.Id),
                new List<IOrderCookingItem> { orderItemProduct });

            // new decimal(2) and the literal 2 give the same value. The expected failure comes
            // from cooking having started.
            Assert.Throws<ConstraintViolationException>(() =>
                PluginContext.Operations.ChangeOrderCookingItemAmount(new decimal(2), orderItemProduct,
                    PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        /// <summary>
        /// Проверка на  изменения количества позиции для услуги времени.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        [TestCaseSource("CorrectProductAmounts")]
        public void ChangeOrderCookingItemAmount_NotTimePayService(decimal newAmount)
        {
            var productId = Guid.NewGuid();
            order = CreateOrder();

            var guest = order.Guests.Single();
            // Time-billed service product added as an ordinary item. Its amount is still expected
            // to be changeable to every accepted amount.
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BilliardsId);

            var orderItemService = PluginContext.Operations.AddOrderProductItem(productId, 1, product, order, guest, null,
                manager2Credentials, OrderItemCourse.Invalid, null);
            // Both add and change use manager2, so this path needs no admin rights.
            PluginContext.Operations.ChangeOrderCookingItemAmount(newAmount, orderItemService,
                PluginContext.Operations.GetOrderById(order.Id), manager2Credentials);

            // Same cast and lookup as in ChangeOrderCookingItemAmount, applied to the service
            // item.
            var orderItemServiceById = (IOrderProductItem)PluginContext.Operations.GetOrderById(order.Id).Items.Single(p => p.Id == orderItemService.Id);

            Assert.AreEqual(orderItemService.Id, orderItemServiceById.Id);
            Assert.AreEqual(orderItemService.Product, orderItemServiceById.Product);
            Assert.AreEqual(orderItemService.Guest, orderItemServiceById.Guest);
            Assert.AreEqual(newAmount, orderItemServiceById.Amount);
        }

        /// <summary>
        /// Проверка на удаление блюда.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void DeleteOrderItemProduct()
        {
            var productId = Guid.NewGuid();
            order = CreateOrder();

            var guest = order.Guests.Single();
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

            // One sausage at amount 1. The sum check below pins the sausage price in this
            // environment to 100.
            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(productId, decimal.One, product, order,
                guest, null, manager2Credentials, OrderItemCourse.Invalid, null);

            // FullSum is read from a fresh fetch, after the item has been added.
            Assert.AreEqual(100, PluginContext.Operations.GetOrderById(order.Id).FullSum);

            // Deletes an unprinted item. The sum is then expected to drop back to zero.
            PluginContext.Operations.DeleteOrderItem(PluginContext.Operations.GetOrderById(order.Id), orderItemProduct,
                manager2Credentials);
            Assert.AreEqual(0, PluginContext.Operations.GetOrderById(order.Id).FullSum);
            Assert.IsEmpty(order.Items);
        }

        /// <summary>
        /// Проверка на удаление напечатанного блюда в счете.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void DeleteOrderItemProduct_BillChequeOrder()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId);

            // Baguette is added, printed and billed, so that deletion is attempted on a billed
            // order.
            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(decimal.One, product, order, guest, null,
                adminCredentials, OrderItemCourse.Invalid, null);
            PluginContext.Operations.PrintOrderItems(adminCredentials,
                PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });

            PluginContext.Operations.PrintBillCheque(adminCredentials, PluginContext.Operations.GetOrderById(order.Id),
                PrinterSelectionMode.UseDefaultCashPrinter);

            // Deleting an item from an order whose bill cheque is printed must be refused.
            Assert.Throws<ConstraintViolationException>(() =>
                PluginContext.Operations.DeleteOrderItem(PluginContext.Operations.GetOrderById(order.Id),
                    orderItemProduct, adminCredentials));
        }

        /// <summary>
        /// Проверка на удаление блюда после того как начали готовить.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void DeleteOrderItemProduct_CookingProductsStarted()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(decimal.One, product, order, guest, null,
                adminCredentials, OrderItemCourse.Invalid, null);
            // Same sequence as ChangeOrderCookingItemAmount_CoockingProductsStarted: move to
            // Course2, print, then start cooking.
            PluginContext.Operations.ChangeOrderCookingItemCourse(OrderItemCourse.Course2, orderItemProduct,
                PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
            PluginContext.Operations.PrintOrderItems(adminCredentials,
                PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });

            PluginContext.Operations.StartProductsCooking(adminCredentials, PluginContext.Operations.GetOrderById(order.Id),
                new List<IOrderCookingItem> { orderItemProduct });

            // After cooking starts, plain DeleteOrderItem is expected to be refused.
            Assert.Throws<ConstraintViolationException>(() =>
                PluginContext.Operations.DeleteOrderItem(PluginContext.Operations.GetOrderById(order.Id),
                    orderItemProduct, adminCredentials));
        }

        /// <summary>
        /// Проверка создания заказа.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void CreateOrders_TheSameTable_UserWithPermission()
        {
            // Выбираем стол из нужной секции в нужном зале
            var restaurantSection = GetRestaurantSections().Where(section => section.Name == "Зал").SelectMany(section => section.Tables).Single(t => t.Number == 20);
            // Создаем редактор изменений
            var editSession = PluginContext.Operations.CreateEditSession();
            // Создаем стаб заказа
            var firstOrderStub = editSession.CreateOrder(restaurantSection);
            // Добавляем нового гостя в заказ
            editSession.AddOrderGuest(null, firstOrderStub);

            // Second order stub on the very same table 20, in the same edit session as the first.
            var secondOrderStub = editSession.CreateOrder(restaurantSection);
            editSession.AddOrderGuest(null, secondOrderStub);

            // Проводим изменения в заказе
            var submittedEntities = PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

            // Удаляем заказ
            PluginContext.Operations.DeleteOrder(adminCredentials, submittedEntities.Get(firstOrderStub));
            // Both orders are deleted with the entities returned by SubmitChanges, which map the
            // stubs to real orders. This leaves no order from this test on table 20.
            PluginContext.Operations.DeleteOrder(adminCredentials, submittedEntities.Get(secondOrderStub));
        }

        /// <summary>
        /// Проверка на генерацию ошибки при создании двух заказов с одного столика.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void CreateOrders_TheSameTable_UserWithoutPermission()
        {
            // Single throws unless the "Зал" section holds exactly one table numbered 20, so the
            // test fails early if the environment differs.
            var restaurantSection = GetRestaurantSections().Where(section => section.Name == "Зал").SelectMany(section => section.Tables).Single(t => t.Number == 20);
            var editSession = PluginContext.Operations.CreateEditSession();
            
            // Two stubs share table 20. Nothing is sent to the server until SubmitChanges.
            var orderFirstStub = editSession.CreateOrder(restaurantSection);
            editSession.AddOrderGuest(null, orderFirstStub);

            var orderSecondStub = editSession.CreateOrder(restaurantSection);
            editSession.AddOrderGuest(null, orderSecondStub);

            // Submitting with the manager login is expected to be denied. The exception comes from
            // SubmitChanges, so the chained Get never runs.
            Assert.Throws<PermissionDeniedException>(() => PluginContext.Operations.SubmitChanges(managerCredentials, editSession).Get(orderFirstStub));
        }

        /// <summary>
        /// Проверка на создания заказа с несколькими столами.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void CreateOrder_MultipleTables()
        {
            // Despite the variable names, both tables come from the same "Веранда" section,
            // numbered 38 and 39.
            var secondSectionTables = GetRestaurantSections().Where(section => section.Name == "Веранда").SelectMany(section => section.Tables);
            var firstSectionTable = secondSectionTables.Single(t => t.Number == 38);
            var secondSectionTable = secondSectionTables.Single(t => t.Number == 39);
            var editSession = PluginContext.Operations.CreateEditSession();

            // One order spanning two tables. The second argument is passed as null.
            var orderStub = editSession.CreateOrder(new List<ITable> { firstSectionTable, secondSectionTable }, null);
            editSession.AddOrderGuest(null, orderStub);

            // Succeeds without asserting anything. The test fails only if SubmitChanges throws.
            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);
        }

        /// <summary>
        /// Проверка на создания заказа с несколькими столами, когда один стол равен null.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void CreateOrder_MultipleTables_OneTableIsNull()
        {
            // Table 40 is also used by the duplicate-table and permission tests below.
            var firstSectionTable = GetRestaurantSections().Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 40);
            var editSession = PluginContext.Operations.CreateEditSession();
        
            // A null entry in the table list is accepted while the stub is built. The error is
            // expected only when the session is submitted.
            var orderStub = editSession.CreateOrder(new List<ITable> { firstSectionTable, null }, null);
            editSession.AddOrderGuest(null, orderStub);

            // Null table in the list must raise ArgumentException at submit time.
            Assert.Throws<ArgumentException>(() => PluginContext.Operations.SubmitChanges(adminCredentials, editSession));
        }

        /// <summary>
        /// Проверка на создания заказа с несколькими столами, когда выбрали два одинаковых стола.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void CreateOrder_MultipleTables_DuplicateTable()
        {
            var firsTable = GetRestaurantSections().Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 40);
            var editSession = PluginContext.Operations.CreateEditSession();

            // The same table object appears twice in the list. The API is expected to reject
            // duplicates with ArgumentException on submit.
            var orderStub = editSession.CreateOrder(new List<ITable> { firsTable, firsTable }, null);
            editSession.AddOrderGuest(null, orderStub);

            Assert.Throws<ArgumentException>(() => PluginContext.Operations.SubmitChanges(adminCredentials, editSession));
        }

        /// <summary>
        /// Проверка на создания заказа с несколькими столами из разных секций.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void CreateOrder_MultipleTables_DifferentSections()
        {
            // One table is taken with GetRandom from the "Веранда" section and one from the "Зал"
            // section, so any pair drawn spans two sections.
            var firsTable = GetRestaurantSections().Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).GetRandom();
            var secondTable = GetRestaurantSections().Where(section => section.Name == "Зал")
                .SelectMany(section => section.Tables).GetRandom();
            var editSession = PluginContext.Operations.CreateEditSession();

            var orderStub = editSession.CreateOrder(new List<ITable> {firsTable, secondTable}, null);
            editSession.AddOrderGuest(null, orderStub);

            // Joining tables from different sections is expected to raise
            // ConstraintViolationException, not ArgumentException as for null or duplicate tables.
            Assert.Throws<ConstraintViolationException>(() => PluginContext.Operations.SubmitChanges(adminCredentials, editSession));
        }

        /// <summary>
        /// Проверка на ошибку создания заказа с несколькими столами, из-за отсутствия прав.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void CreateOrder_MultipleTables_UserWithoutPermission()
        {
            // Tables 40 and 41 of "Веранда". Table 40 ends up in both stubs below.
            var firstSectionTable = GetRestaurantSections().Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 40);
            var secondSectionTable = GetRestaurantSections().Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 41);
            var editSession = PluginContext.Operations.CreateEditSession();

            // First stub occupies table 40 alone.
            var orderFirstStub = editSession.CreateOrder(firstSectionTable);
            editSession.AddOrderGuest(null, orderFirstStub);

            // Second stub spans tables 40 and 41, so it also claims the table of the first stub.
            var orderSecondStab = editSession.CreateOrder(new List<ITable> {firstSectionTable, secondSectionTable}, null);
            editSession.AddOrderGuest(null, orderSecondStab);

            // With manager credentials this shared-table submit is denied, matching
            // CreateOrders_TheSameTable_UserWithoutPermission.
            Assert.Throws<PermissionDeniedException>(() => PluginContext.Operations.SubmitChanges(managerCredentials, editSession).Get(orderFirstStub));
        }

        /// <summary>
        /// Проверка на  изменения типа заказа.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        [TestCaseSource("ProductsWithTaxPercents")]
        public void CheckTaxPercent_Products(Guid productId, decimal? productTaxPercent)
        {
            // Checks the product's configured TaxPercent first, so a wrong environment shows up
            // here rather than in the item checks.
            var product = PluginContext.Operations.GetProductById(productId);
            Assert.AreEqual(productTaxPercent, product.TaxPercent);

            order = CreateOrder();
            var guest = order.Guests.Single();
                
            // Added at amount 0.15 to an order with the default type. The item must inherit the
            // product's TaxPercent unchanged.
            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(0.15m, product, order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);
            Assert.AreEqual(productTaxPercent, orderItemProduct.TaxPercent);

            // Order type whose orders are expected to carry preferential VAT.
            var orderType = PluginContext.Operations.GetOrderTypeById(EnvironmentSpecificValues.PreferentialVatOrderTypeId);

            var anotherOrder = CreateOrder();
            // Type is set on the newly created order before any items. The next add then fetches
            // the order again so the new type is seen.
            PluginContext.Operations.SetOrderType(orderType, anotherOrder, adminCredentials);

            var anotherOrderGuest = anotherOrder.Guests.Single();

            // The product id comes from ProductsWithTaxPercents, so this runs once per pair listed
            // there.
            var anotherOrderItemProduct = PluginContext.Operations.AddOrderProductItem(decimal.One, product,
                PluginContext.Operations.GetOrderById(anotherOrder.Id), anotherOrderGuest, null, adminCredentials,
                OrderItemCourse.Invalid, null);
            // Expected rate in the preferential order: null stays null, any other value becomes
            // 10. A product with TaxPercent 20 expects 10, a product with null expects null.
            Assert.AreEqual(productTaxPercent == null ? null : (decimal?)10, anotherOrderItemProduct.TaxPercent);
        }

        /// <summary>
        /// Проверка на  изменения типа заказа.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        [TestCaseSource("ModifiersWithTaxPercents")]
        public void CheckTaxPercent_Modifiers(Guid modifierId, decimal? modifierTaxPercent)
        {
            // Modifiers are attached to this parent product, whose own tax setting is fixed by
            // Nds10ProductId.
            var parentProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.Nds10ProductId);
            var modifier = PluginContext.Operations.GetProductById(modifierId);
            Assert.AreEqual(modifierTaxPercent, modifier.TaxPercent);

            order = CreateOrder();
            var guest = order.Guests.Single();
                
            // Parent item at amount 1.17. The modifier is then added at amount 1 to that item.
            var itemProduct = PluginContext.Operations.AddOrderProductItem(1.17m, parentProduct, order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);

            // The third argument, the modifier group, is passed as null. The order is fetched
            // again after the parent item was added.
            var orderModifierItem = PluginContext.Operations.AddOrderModifierItem(1, modifier, null,
                PluginContext.Operations.GetOrderById(order.Id), itemProduct, adminCredentials);
            Assert.AreEqual(modifierTaxPercent, orderModifierItem.TaxPercent);

            // Same preferential order-type setup as CheckTaxPercent_Products, applied to a second
            // order.
            var orderType = PluginContext.Operations.GetOrderTypeById(EnvironmentSpecificValues.PreferentialVatOrderTypeId);
            var anotherOrder = CreateOrder();
            PluginContext.Operations.SetOrderType(orderType, anotherOrder, adminCredentials);

            var anotherGuest = anotherOrder.Guests.Single();

            var anotherItemProduct = PluginContext.Operations.AddOrderProductItem(decimal.One, parentProduct, PluginContext.Operations.GetOrderById(anotherOrder.Id), anotherGuest, null,
                adminCredentials, OrderItemCourse.Invalid, null);

            var anotherOrderModifierItem = PluginContext.Operations.AddOrderModifierItem(1, modifier, null,
                PluginContext.Operations.GetOrderById(anotherOrder.Id), anotherItemProduct, adminCredentials);
            // Same null-or-10 rule as for products, applied to the modifier item rather than the
            // parent.
            Assert.AreEqual(modifierTaxPercent == null ? null : (decimal?)10, anotherOrderModifierItem.TaxPercent);
        }

        /// <summary>
        /// Проверка на  изменения типа заказа.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        [TestCaseSource("ServicesWithTaxPercents")]
        public void CheckTaxPercent_Services(Guid serviceId, decimal? serviceTaxPercent)
        {
            // Services come from ServicesWithTaxPercents: one with auto-print and one without.
            var product = PluginContext.Operations.GetProductById(serviceId);
            Assert.AreEqual(serviceTaxPercent, product.TaxPercent);

            order = CreateOrder();
            var guest = order.Guests.Single();

            // Services are added through AddOrderServiceItem, which takes no amount or item id.
            var orderService = PluginContext.Operations.AddOrderServiceItem(product, order, guest, adminCredentials);
            Assert.AreEqual(serviceTaxPercent, orderService.TaxPercent);

            var orderType = PluginContext.Operations.GetOrderTypeById(EnvironmentSpecificValues.PreferentialVatOrderTypeId);
            var anotherOrder = CreateOrder();
            // Order type is set before the service is added, and the order is fetched again for
            // the add.
            PluginContext.Operations.SetOrderType(orderType, anotherOrder, adminCredentials);


            var anotherGuest = anotherOrder.Guests.Single();

            var anotherOrderService = PluginContext.Operations.AddOrderServiceItem(product,
                PluginContext.Operations.GetOrderById(anotherOrder.Id), anotherGuest, adminCredentials);
            // Same null-or-10 rule, applied to service items.
            Assert.AreEqual(serviceTaxPercent == null ? null : (decimal?)10, anotherOrderService.TaxPercent);
        }

        /// <summary>
        /// Проверка на  изменения типа заказа.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        [TestCaseSource("CompoundsWithTaxPercents")]
        public void CheckTaxPercent_Compounds(Guid compoundId, decimal? compoundTaxPercent)
        {
            // Order created first, because its PriceCategory is needed to look up the group
            // modifiers of the template.
            order = CreateOrder();
            var guest = order.Guests.Single();

            var compound = PluginContext.Operations.GetProductById(compoundId);

            // A compound product is assembled from a template. The scale and its sizes are read
            // from that template.
            var template = compound.Template;
            var scale = PluginContext.Operations.GetProductScaleSizes(template.Scale);
            // Size is chosen by name "Большая". Single throws if the scale has no such size or
            // more than one.
            var size = scale.Single(s => s.Name == "Большая");

            // Group modifiers for the order's price category. The "Тесто" group must occur exactly
            // once.
            var firstComponentGroupModifier =
                template.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Тесто");
            // Within that group, the item whose product is named "Тонкое".
            var firstComponentModifier = firstComponentGroupModifier.Items.Single(m => m.Product.Name == "Тонкое");

            // Second required component group, "Сыр", with its item "Стандартный сыр" chosen
            // below.
            var secondComponentGroupModifier =
                template.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Сыр");
            var secondComponentModifier = secondComponentGroupModifier.Items.Single(m => m.Product.Name == "Стандартный сыр");

            // Compound's configured tax is checked before anything is added.
            Assert.AreEqual(compoundTaxPercent, compound.TaxPercent);

            // Compound item, both components and modifiers are staged in one edit session and
            // submitted together.
            var editSession = PluginContext.Operations.CreateEditSession();
            
            // Returns a stub for the compound item in the chosen size. The component and modifier
            // calls below attach to that stub.
            var compoundItem = editSession.AddOrderCompoundItem(compound, order, guest, size);
            var primaryComponent = editSession.AddPrimaryComponent(compound, order, compoundItem);
            // Both primary and secondary components are built from the same compound product.
            var secondaryComponent = editSession.AddSecondaryComponent(compound, order, compoundItem);

            // One unit of each chosen component modifier, each with its product group, attached to
            // the compound stub.
            editSession.AddOrderModifierItem(1, firstComponentModifier.Product, firstComponentGroupModifier.ProductGroup, order, compoundItem);
            editSession.AddOrderModifierItem(1, secondComponentModifier.Product, secondComponentGroupModifier.ProductGroup, order, compoundItem);

            // SubmitChanges returns the saved entities. Get maps each stub to its stored
            // counterpart, whose TaxPercent is then checked.
            var submittedEntities = PluginContext.Operations.SubmitChanges(adminCredentials, editSession);
            // Both components must carry the compound's own TaxPercent in an order of default
            // type.
            Assert.AreEqual(compoundTaxPercent, submittedEntities.Get(primaryComponent).TaxPercent);
            Assert.AreEqual(compoundTaxPercent, submittedEntities.Get(secondaryComponent).TaxPercent);

            // Second order, which gets the preferential VAT type. Modifiers found through the
            // first order's price category are reused for it.
            var anotherOrder = CreateOrder();
            var anotherGuest = anotherOrder.Guests.Single();

            var orderType = PluginContext.Operations.GetOrderTypeById(EnvironmentSpecificValues.PreferentialVatOrderTypeId);

            // Unlike the other tax tests, the order type is set inside the edit session. The type
            // change and the item additions are therefore submitted together.
            var otherEditSession = PluginContext.Operations.CreateEditSession();
            otherEditSession.SetOrderType(orderType, anotherOrder);

            // Same structure as in the first session, now on the order with the preferential type.
            var anotherCompoundItem = otherEditSession.AddOrderCompoundItem(compound, anotherOrder, anotherGuest, size);
            var anotherPrimaryComponent = otherEditSession.AddPrimaryComponent(compound, anotherOrder, anotherCompoundItem);
            var anotherSecondaryComponent = otherEditSession.AddSecondaryComponent(compound, anotherOrder, anotherCompoundItem);

            otherEditSession.AddOrderModifierItem(1, firstComponentModifier.Product, firstComponentGroupModifier.ProductGroup, anotherOrder, anotherCompoundItem);
            otherEditSession.AddOrderModifierItem(1, secondComponentModifier.Product, secondComponentGroupModifier.ProductGroup, anotherOrder, anotherCompoundItem);

            // A single submit applies the type change and all additions.
            var anotherSubmittedEntities = PluginContext.Operations.SubmitChanges(adminCredentials, otherEditSession);
            // Same null-or-10 rule, checked on each component of the compound.
            Assert.AreEqual(compoundTaxPercent == null ? null : (decimal?)10, anotherSubmittedEntities.Get(anotherPrimaryComponent).TaxPercent);
            Assert.AreEqual(compoundTaxPercent == null ? null : (decimal?)10, anotherSubmittedEntities.Get(anotherSecondaryComponent).TaxPercent);
        }

        /// <summary>
        ///     Проверка на  разделение заказа.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        [TestCase(998)]
        [TestCase(2)]
        [TestCase(500)]
        [TestCase(0.001)]
        public void SplitOrder(decimal amountSplit)
        {
            // Case values 998, 2, 500 and 0.001 are all below the item amount of 999, so each
            // leaves a remainder.
            order = CreateOrder();

            var guest = order.Guests.Single();
            // Baguette item at amount 999, near the top of the accepted range. Every split case
            // fits inside it.
            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(Guid.NewGuid(), 999,
                PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId), order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);

            // Splits the unprinted item. The returned item holds the split-off amount: 998 taken
            // from 999 leaves 1 on the original.
            var newItem = PluginContext.Operations.SplitOrderCookingItem(amountSplit,
                PluginContext.Operations.GetOrderById(order.Id), orderItemProduct, adminCredentials);

            // Only the new item's amount is checked, not what remains on the original.
            Assert.AreEqual(amountSplit, newItem.Amount);
        }

        /// <summary>
        ///     Проверка на  разделение пустого заказа.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void SplitEmptyOrder()
        {
            // Order holds no items at all.
            order = CreateOrder();

            // Enumerable.Last throws InvalidOperationException on an empty sequence. The assertion
            // therefore shows that a fresh order offers no cooking item to split.
            Assert.Throws<InvalidOperationException>(
                () => order.Items.OfType<IOrderCookingItem>().Last());
        }

        /// <summary>
        ///     Проверка на  разделение напечатанного заказа.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        [TestCase(998)]
        [TestCase(2)]
        [TestCase(500)]
        [TestCase(0.001)]
        public void SplitPrintedOrder(decimal amountSplit)
        {
            // Same split amounts as SplitOrder, but after printing. The test passes as long as
            // splitting a printed item does not throw.
            order = CreateOrder();

            var guest = order.Guests.Single();
            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(Guid.NewGuid(), 999,
                PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId), order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);

            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id),
                new[] { orderItemProduct });
            // The order is fetched after printing, so the split sees the item as printed.
            PluginContext.Operations.SplitOrderCookingItem(amountSplit,
                PluginContext.Operations.GetOrderById(order.Id), orderItemProduct, adminCredentials);
        }

        /// <summary>
        ///     Проверка на  разделение напечатанного заказа в предчеке.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void SplitPrechequeOrder()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();
            // 0.25 of an item with amount 2, well inside the item.
            var amountSplit = 0.25m;
            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(Guid.NewGuid(), 2,
                PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId), order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);

            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id),
                new[] { orderItemProduct });
            // Once the bill cheque is printed, the item counts as in use by the bill.
            PluginContext.Operations.PrintBillCheque(adminCredentials, PluginContext.Operations.GetOrderById(order.Id),
                PrinterSelectionMode.UseDefaultCashPrinter);

            // Splitting an item on a billed order is expected to raise EntityUsingException rather
            // than ConstraintViolationException.
            Assert.Throws<EntityUsingException>(
                () =>
                    PluginContext.Operations.SplitOrderCookingItem(amountSplit, PluginContext.Operations.GetOrderById(order.Id),
                        orderItemProduct, adminCredentials));
        }

        /// <summary>
        ///     Проверка на  разделение заказа,  где удалено блюдо.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void SpliteOrder_DeletedDish()
        {
            // Removal type used to delete the printed item without writing it off.
            var removalType = PluginContext.Operations.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);
            order = CreateOrder();

            var guest = order.Guests.Single();
            var amountSplit = 0.25m;
            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(Guid.NewGuid(), 2,
                PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId), order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);

            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });

            // Deletes the printed item with the reason text "Test" and no write-off. The item list
            // is passed as a read-only list of root items.
            PluginContext.Operations.DeletePrintedOrderItems("Test",
                WriteoffOptions.WithoutWriteoff(removalType), PluginContext.Operations.GetOrderById(order.Id),
                new List<IOrderRootItem> { orderItemProduct }.AsReadOnly(), adminCredentials);

            // Splitting the deleted item is expected to raise EntityUsingException, as for a
            // billed order.
            Assert.Throws<EntityUsingException>(
                () =>
                    PluginContext.Operations.SplitOrderCookingItem(amountSplit, PluginContext.Operations.GetOrderById(order.Id),
                        orderItemProduct, adminCredentials));
        }

        /// <summary>
        ///     Проверка на  разделение заказа c пустым заказом.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void SpliteOrder_NullOrder()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();
            var amountSplit = 0.25m;
            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(Guid.NewGuid(), 2,
                PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId), order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);

            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });
            // A null order must raise ArgumentNullException.
            Assert.Throws<ArgumentNullException>(
                () =>
                    PluginContext.Operations.SplitOrderCookingItem(amountSplit, null, orderItemProduct, adminCredentials));
        }

        /// <summary>
        ///     Проверка на  разделение заказа c пустым элементом.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void SpliteOrder_NullItem()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();
            var amountSplit = 0.25m;
            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(Guid.NewGuid(), 2,
                PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId), order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);

            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });
            // A null item must raise ArgumentNullException. The order argument is valid here.
            Assert.Throws<ArgumentNullException>(
                () =>
                    PluginContext.Operations.SplitOrderCookingItem(amountSplit,
                        PluginContext.Operations.GetOrderById(order.Id), null, adminCredentials));
        }

        /// <summary>
        ///     Проверка на  разделение заказа c пустым пользователем.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void SpliteOrder_NullCredentials()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();
            var amountSplit = 0.25m;
            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(Guid.NewGuid(), 2,
                PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId), order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);

            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });
            // Null credentials must raise ArgumentNullException, so a split always needs a login.
            Assert.Throws<ArgumentNullException>(
                () =>
                    PluginContext.Operations.SplitOrderCookingItem(amountSplit, PluginContext.Operations.GetOrderById(order.Id),
                        orderItemProduct, null));
        }

        /// <summary>
        ///     Проверка на  разделение заказа c закрытым заказом.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        [Ignore("Не умеем открывать ЛС через api")]
        public void SpliteDeleteOrder()
        {
            // Marked Ignore, so NUnit skips it. The steps open a cafe session, create an order,
            // delete it, then split an item of the deleted order.
            PluginContext.Operations.OpenCafeSession(adminCredentials);

            order = CreateOrder();

            var guest = order.Guests.Single();
            var amountSplit = 0.25m;
            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(Guid.NewGuid(), 2,
                PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId), order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);
            // The order is deleted while its item is still unprinted. The split below is then
            // attempted on that order.
            PluginContext.Operations.DeleteOrder(adminCredentials, order);
            PluginContext.Operations.SplitOrderCookingItem(amountSplit, PluginContext.Operations.GetOrderById(order.Id), orderItemProduct,
                adminCredentials);

            // The expected outcome is EntityNotFoundException when the cafe session is closed.
            Assert.Throws<EntityNotFoundException>(() => PluginContext.Operations.CloseCafeSession(adminCredentials));
            
        }

        /// <summary>
        ///     Проверка на  разделение заказа c нулевым ремейном.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void SpliteOrder_ZeroAmount()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();
            // Zero split amount on an item of amount 2.
            var amountSplit = 0.0m;
            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(Guid.NewGuid(), 2,
                PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId), order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);

            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });
            // Zero is rejected with ConstraintViolationException, not ArgumentOutOfRangeException.
            Assert.Throws<ConstraintViolationException>(
                () =>
                    PluginContext.Operations.SplitOrderCookingItem(amountSplit, PluginContext.Operations.GetOrderById(order.Id),
                        orderItemProduct, adminCredentials));
        }

        /// <summary>
        ///     Проверка на  разделение заказа с ремейном на кол-во выше, чем у данной позиции.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        [TestCase(4)]
        [TestCase(2)]
        public void SpliteOrder_AmountSplitBiggerOrderItemProduct(decimal amountSplit)
        {
            order = CreateOrder();

            var guest = order.Guests.Single();
            // Item amount 2. Case 4 exceeds it and case 2 equals it.
            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(Guid.NewGuid(), 2,
                PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId), order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);

            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });
            // Both cases expect ArgumentOutOfRangeException, so splitting off the whole amount is
            // rejected as well as splitting more.
            Assert.Throws<ArgumentOutOfRangeException>(
                () =>
                    PluginContext.Operations.SplitOrderCookingItem(amountSplit, PluginContext.Operations.GetOrderById(order.Id),
                        orderItemProduct, adminCredentials));
        }

        /// <summary>
        ///     Проверка на  разделение напечатанных заказов с ошибкой по ремейнету.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        [TestCase(1000)]
        [TestCase(0)]
        [TestCase(1E-04)]
        [TestCase(-1)]
        public void SplitPrinted(decimal amountSplit)
        {
            // Cases 1000, 0, 0.0001 and -1 against an item of amount 2. NUnit turns the double
            // 1E-04 into the decimal 0.0001.
            order = CreateOrder();

            var guest = order.Guests.Single();
            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(Guid.NewGuid(), 2,
                PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId), order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);

            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id),
                new[] { orderItemProduct });

            // All four are expected to raise ConstraintViolationException. Unlike
            // SpliteOrder_AmountSplitBiggerOrderItemProduct, this includes 1000, which is larger
            // than the item.
            Assert.Throws<ConstraintViolationException>(() =>
                PluginContext.Operations.SplitOrderCookingItem(amountSplit, PluginContext.Operations.GetOrderById(order.Id), orderItemProduct,
                    adminCredentials));
        }

        /// <summary>
        ///     Проверка на добавление внешних данных во время открытого заказа.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void ChangeExternalDataInOpenOrder()
        {
            // External data is added after an unprinted item. The test passes if
            // AddOrderExternalData does not throw.
            order = CreateOrder();

            var guest = order.Guests.Single();
            var dish = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

            PluginContext.Operations.AddOrderProductItem(decimal.One, dish, order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);

            // Key "Key" and value "Data", with the boolean passed as false, as in every
            // external-data call in these tests.
            PluginContext.Operations.AddOrderExternalData("Key", "Data", false,
                PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
        }

        /// <summary>
        ///     Проверка на добавление внешних данных во время открытого заказа с невалидным ключем.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void ChangeExternalDataInOpenOrderInvalidKey()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();
            var dish = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

            PluginContext.Operations.AddOrderProductItem(decimal.One, dish, order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);

            // An empty key is expected to raise ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(
                () =>
                    PluginContext.Operations.AddOrderExternalData("", "Data", false,
                        PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        /// <summary>
        ///     Проверка на добавление внешних данных во время открытого пустого заказа.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void ChangeExternalDataInEmptyOpenOrder()
        {
            order = CreateOrder();

            // Expected to work on an order with no items.
            PluginContext.Operations.AddOrderExternalData("Key", "Data", false,
                PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
        }

        /// <summary>
        ///     Проверка на добавление внешних данных в напечатанный заказ.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void ChangeExternalDataInPrintedOrder()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();
            var dish = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

            PluginContext.Operations.AddOrderProductItem(decimal.One, dish, order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);

            // Prints every cooking item in the fetched order, found with OfType. Here that is the
            // single sausage.
            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), PluginContext.Operations.GetOrderById(order.Id).Items.OfType<IOrderCookingItem>().ToList());

            PluginContext.Operations.AddOrderExternalData("Key", "Data", false,
                PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
        }

        /// <summary>
        ///     Проверка на добавление внешних данных в счет.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void ChangeExternalDataInBillOrder()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();
            var dish = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

            PluginContext.Operations.AddOrderProductItem(decimal.One, dish, order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);

            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), PluginContext.Operations.GetOrderById(order.Id).Items.OfType<IOrderCookingItem>().ToList());
            // Bills the order through BillOrder, passing 30, instead of PrintBillCheque. External
            // data is expected to be accepted afterwards.
            PluginContext.Operations.BillOrder(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), 30);

            // Passing means adding external data is allowed even in bill state.
            PluginContext.Operations.AddOrderExternalData("Key", "Data", false,
                PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
        }

        /// <summary>
        ///     Проверка на получение внешних данных во время открытого заказа по ключу.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void GetOpenOrderExternalDataByKey()
        {
            order = CreateOrder();

            var externalKeyValue = "Data";
            var externalKey = "Key";

            PluginContext.Operations.AddOrderExternalData(externalKey, externalKeyValue, false,
                PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            // Reads the value back through the order object returned by CreateOrder. The test
            // expects the stored "Data" for "Key".
            var externalData = PluginContext.Operations.TryGetOrderExternalDataByKey(order, externalKey);

            Assert.AreEqual(externalKeyValue, externalData);
        }

        /// <summary>
        ///     Проверка на добавление внешних данных во время закрытого заказа.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        [Ignore("Так как PayOrder не пишется на страф, заказы не попадаютя в закрытые")]
        public void ChangeExternalDataInCloseOrder()
        {
            // NUnit skips this test because of its Ignore attribute. It opens a cafe session
            // before building and paying the order.
            PluginContext.Operations.OpenCafeSession(adminCredentials);

            order = CreateOrder();

            var guest = order.Guests.Single();
            var dish = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);

            PluginContext.Operations.AddOrderProductItem(decimal.One, dish, order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);

            // A payment of 100 matches the FullSum that DeleteOrderItemProduct expects for one
            // sausage, so it covers the whole order.
            PluginContext.Operations.AddExternalPaymentItem(100, true, null, null, paymentType,
                PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            // Paying is meant to close the order, so external data is then added to a closed
            // order.
            PluginContext.Operations.PayOrder(adminCredentials, PluginContext.Operations.GetOrderById(order.Id));

            PluginContext.Operations.AddOrderExternalData("Key", "Data", false,
                PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
        }

        /// <summary>
        ///     Проверка на добавление внешних данных во время закрытого заказа с невалидным ключем.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        [Ignore("Так как PayOrder не пишется на страф, заказы не попадаютя в закрытые")]
        public void ChangeExternalDataInCloseOrderInvalidKey()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();
            var dish = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);

            PluginContext.Operations.AddOrderProductItem(decimal.One, dish, order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);

            PluginContext.Operations.AddExternalPaymentItem(100, true, null, null, paymentType,
                PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            PluginContext.Operations.PayOrder(adminCredentials, PluginContext.Operations.GetOrderById(order.Id));

            // Empty key on the paid order is expected to raise ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(
                () =>
                    PluginContext.Operations.AddOrderExternalData("", "Data", false,
                        PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        /// <summary>
        ///     Проверка на получение внешних данных во время закрытого заказа по ключу.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        [Ignore("Так как PayOrder не пишется на страф, заказы не попадаютя в закрытые")]
        public void GetCloseOrderExternalDataByKey()
        {
            order = CreateOrder();

            var externalKeyValue = "Data";
            var externalKey = "Key";

            var guest = order.Guests.Single();
            var dish = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);

            PluginContext.Operations.AddOrderProductItem(decimal.One, dish, order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);

            PluginContext.Operations.AddExternalPaymentItem(100, true, null, null, paymentType,
                PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            PluginContext.Operations.PayOrder(adminCredentials, PluginContext.Operations.GetOrderById(order.Id));

            PluginContext.Operations.AddOrderExternalData(externalKey, externalKeyValue, false,
                PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            // Reads back through the original order object after the order was paid. Skipped with
            // the rest of this test.
            var externalData = PluginContext.Operations.TryGetOrderExternalDataByKey(order, externalKey);

            Assert.AreEqual(externalKeyValue, externalData);
        }

        /// <summary>
        ///     Проверка на добавление внешних данных во время открытого заказа с невалидным данными.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        [TestCase(257, 100)]
        [TestCase(255, 32001)]
        public void ChangeExternalDataInOpenOrderInvalidLengthFields(int lengthKey, int lengthData)
        {
            order = CreateOrder();

            // Only the lengths matter. The content is random and never inspected.
            string randomStringKey = RandomString(lengthKey);
            string randomStringData = RandomString(lengthData);

            var guest = order.Guests.Single();
            var dish = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

            PluginContext.Operations.AddOrderProductItem(decimal.One, dish, order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);

            // The pairs change one length at a time: a 257-character key with 100 characters of
            // data, then a 255-character key with 32001 characters of data. Each is expected to
            // raise ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(
                () =>
                    PluginContext.Operations.AddOrderExternalData(randomStringKey, randomStringData, false,
                        PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        /// <summary>
        ///     Проверка на добавление внешних данных во время закрытого заказа с невалидным данными.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        [Ignore("")]
        [TestCase(257, 100)]
        [TestCase(255, 32001)]
        public void ChangeExternalDataInCloseOrderInvalidLengthFields(int lengthKey, int lengthData)
        {
            // Ignored with an empty reason. It repeats the length checks on a paid order.
            string randomStringKey = RandomString(lengthKey);
            string randomStringData = RandomString(lengthData);

            order = CreateOrder();

            var guest = order.Guests.Single();
            var dish = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);

            PluginContext.Operations.AddOrderProductItem(decimal.One, dish, order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);

            PluginContext.Operations.AddExternalPaymentItem(100, true, null, null, paymentType,
                PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            PluginContext.Operations.PayOrder(adminCredentials, PluginContext.Operations.GetOrderById(order.Id));

            Assert.Throws<ArgumentOutOfRangeException>(
                () =>
                    PluginContext.Operations.AddOrderExternalData(randomStringKey, randomStringData, false,
                        PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        /// <summary>
        /// Для него должно быть открыто ЛС
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void EditOpenPriceDishToNewOrder()
        {
            order = CreateOrder();

            // Open-price dish set to 0.1. With amount 1 the order sum must equal that price.
            var priceDish = 0.1m;

            var guest = order.Guests.Single();
            var dish = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.OpenPriceDishId);

            // Open-price dish at amount 1. The open price then drives the item's cost.
            var orderItemDish = PluginContext.Operations.AddOrderProductItem(1, dish, order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);

            // The price is set on an unprinted item through the freshly fetched order.
            PluginContext.Operations.SetOpenPrice(priceDish, orderItemDish,
                PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            // FullSum equals the price because the order holds only this item with amount 1.
            Assert.AreEqual(priceDish, PluginContext.Operations.GetOrderById(order.Id).FullSum);
        }

        /// <summary>
        /// Для него должно быть открыто ЛС
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void EditOpenPriceDishPrintOrder()
        {
            order = CreateOrder();

            var priceDish = 100m;

            var guest = order.Guests.Single();
            var dish = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.OpenPriceDishId);

            var orderItemDish = PluginContext.Operations.AddOrderProductItem(1, dish, order, guest, null, adminCredentials,
                    OrderItemCourse.Invalid, null);

            // The item is printed first, so the price change is checked on a printed item.
            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new List<IOrderCookingItem>()
            {
                orderItemDish
            });

            // Setting the open price is still expected to work after printing.
            PluginContext.Operations.SetOpenPrice(priceDish, orderItemDish,
                PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            // Sum 100 with amount 1 shows the new price took effect on the printed item.
            Assert.AreEqual(priceDish, PluginContext.Operations.GetOrderById(order.Id).FullSum);
        }

        /// <summary>
        /// Для него должно быть открыто ЛС
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void EditOpenPriceDishBillOrder()
        {
            order = CreateOrder();

            var priceDish = 100m;

            var guest = order.Guests.Single();
            var dish = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.OpenPriceDishId);

            var orderItemDish = PluginContext.Operations.AddOrderProductItem(1, dish, order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);

            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new List<IOrderCookingItem>()
            {
                orderItemDish
            });

            // The bill cheque is printed before the price change.
            PluginContext.Operations.PrintBillCheque(adminCredentials, PluginContext.Operations.GetOrderById(order.Id),
                PrinterSelectionMode.UseDefaultCashPrinter);

            // After the bill cheque the open price can no longer be set.
            Assert.Throws<ConstraintViolationException>(
                () =>
                    PluginContext.Operations.SetOpenPrice(priceDish, orderItemDish,
                        PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        /// <summary>
        /// Для него должно быть открыто ЛС
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        [TestCase(0)]
        [TestCase(100)]
        [TestCase(9999999999)]
        public void SetDifferentPriceForOpenPriceDish(long priceDish)
        {
            order = CreateOrder();

            // The parameter is long because the literal 9999999999 does not fit in int. It is cast
            // to decimal for the API and the comparison.
            var priceDishTest = (decimal) priceDish;

            var guest = order.Guests.Single();
            var dish = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.OpenPriceDishId);

            var orderItemDish = PluginContext.Operations.AddOrderProductItem(1, dish, order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);

            PluginContext.Operations.SetOpenPrice(priceDishTest, orderItemDish,
                PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            // Zero, 100 and 9999999999 all expect FullSum to equal the price exactly.
            Assert.AreEqual(priceDishTest, PluginContext.Operations.GetOrderById(order.Id).FullSum);
        }

        /// <summary>
        /// Для него должно быть открыто ЛС
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void SetNegativePriceForOpenPriceDishForSale()
        {
            order = CreateOrder();

            // -1 on an open-price dish that is sold.
            var negativePriceDish = -1m;

            var guest = order.Guests.Single();
            var dish = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.OpenPriceDishId);

            var orderItemDish = PluginContext.Operations.AddOrderProductItem(1, dish, order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);

            // A negative price on a sale item is expected to raise ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(
                () =>
                    PluginContext.Operations.SetOpenPrice(negativePriceDish, orderItemDish,
                        PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        /// <summary>
        /// Для него должно быть открыто ЛС
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void SetPriceForDeletedOpenPriceDish()
        {
            order = CreateOrder();

            var removalType = PluginContext.Operations.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);

            var guest = order.Guests.Single();
            var dish = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.OpenPriceDishId);

            var orderItemDish = PluginContext.Operations.AddOrderProductItem(1, dish, order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);

            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new List<IOrderCookingItem>()
            {
                orderItemDish
            });

            // The printed open-price item is deleted without write-off, as in
            // SpliteOrder_DeletedDish.
            PluginContext.Operations.DeletePrintedOrderItems("Test",
                WriteoffOptions.WithoutWriteoff(removalType), PluginContext.Operations.GetOrderById(order.Id),
                new List<IOrderRootItem> { orderItemDish }.AsReadOnly(), adminCredentials);

            // Setting a price on the deleted item is expected to raise
            // ConstraintViolationException.
            Assert.Throws<ConstraintViolationException>(
                () =>
                    PluginContext.Operations.SetOpenPrice(100, orderItemDish,
                        PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        /// <summary>
        /// Для него должно быть открыто ЛС и в его стоп-листе должно быть рискованное блюдо Chivas Regal
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void SetNegativePriceForOpenPriceDishForPurchase()
        {
            order = CreateOrder();

            var negativePriceDish = -1m;

            var guest = order.Guests.Single();
            // Open-price item marked for purchase. Unlike the sale dish, it may take a negative
            // price.
            var dish = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.OpenPriceBottleForPuschaseId);

            var orderItemDish = PluginContext.Operations.AddOrderProductItem(1, dish, order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);

            // -1 is accepted here, while the same call on the sale dish throws.
            PluginContext.Operations.SetOpenPrice(negativePriceDish, orderItemDish,
                PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            // Order sum becomes -1, which shows the negative price is applied as given.
            Assert.AreEqual(negativePriceDish, PluginContext.Operations.GetOrderById(order.Id).FullSum);
        }
        

        /// <summary>
        /// Для него должно быть открыто ЛС
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void SetPriceForNotOpenPriceDish()
        {
            order = CreateOrder();

            var priceDish = 50m;

            var guest = order.Guests.Single();
            // Sausage has a fixed price, so setting an open price on it must fail.
            var dish = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

            var orderItemDish = PluginContext.Operations.AddOrderProductItem(1, dish, order, guest, null, adminCredentials,
                OrderItemCourse.Invalid, null);

            // Refused with ConstraintViolationException rather than ignored.
            Assert.Throws<ConstraintViolationException>(
                () =>
                    PluginContext.Operations.SetOpenPrice(priceDish, orderItemDish,
                        PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        /// <summary>
        /// Для него должно быть открыто ЛС, у первого зала должны быть стоп-листы
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void ChangePriceCategoryToOrder()
        {
            order = CreateOrder();

            var priceCategories = PluginContext.Operations.GetPriceCategories();
            // Price categories are found by name. Last picks the final match if several share a
            // name and throws InvalidOperationException if none does.
            var priceCategoryHall = "ЦК_Зал";

            // Passes the order object from CreateOrder directly, since nothing has changed it yet.
            PluginContext.Operations.ChangePriceCategory(
                priceCategories.Last(c => c.Name == priceCategoryHall), order, adminCredentials);

            // The fetched order must report the new category by name.
            Assert.AreEqual(priceCategoryHall, PluginContext.Operations.GetOrderById(order.Id).PriceCategory.Name);
        }

        /// <summary>
        /// Для него должно быть открыто ЛС
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void ChangePriceCategoryNotManuallToOrder()
        {
            order = CreateOrder();

            var priceCategories = PluginContext.Operations.GetPriceCategories();
            // A category the tests expect cannot be chosen by hand.
            var priceCategoryWaiter = "ЦК_Официант";

            // Choosing it is expected to raise ConstraintViolationException.
            Assert.Throws<ConstraintViolationException>(
                () =>
                    PluginContext.Operations.ChangePriceCategory(
                        priceCategories.Last(c => c.Name == priceCategoryWaiter), order, adminCredentials));
        }

        /// <summary>
        /// Для него должно быть открыто ЛС
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void ResetPriceCategoryToOrderWithoutPriceCategory()
        {
            order = CreateOrder();

            // Resetting is expected to raise InvalidOperationException on an order whose category
            // was never changed.
            Assert.Throws<InvalidOperationException>(() =>
                PluginContext.Operations.ResetPriceCategory(
                    PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        /// <summary>
        /// Для него должно быть открыто ЛС, у официанта должны быть стоп-листы.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void ResetPriceCategoryToOrder()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();
            var priceCategories = PluginContext.Operations.GetPriceCategories();
            var priceCategoryHall = "ЦК_Зал";
            var priceCategoryBar = "ЦК_Бар";
            var dish = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.PriceCategoryDishId);

            // Overload without the final argument. The item id is chosen by the API.
            PluginContext.Operations.AddOrderProductItem(decimal.One, dish, order, guest, null, adminCredentials,
                OrderItemCourse.Invalid);

            PluginContext.Operations.ChangePriceCategory(
                priceCategories.Last(c => c.Name == priceCategoryHall),
                PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            // Under the "ЦК_Зал" category this dish costs 100.
            Assert.AreEqual(100, PluginContext.Operations.GetOrderById(order.Id).ResultSum);

            // Reset undoes the manual category choice.
            PluginContext.Operations.ResetPriceCategory(
                PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            // After reset the order reports "ЦК_Бар". Its sum of 3 matches the sum
            // ChangePriceCategoryToNotEmptyOrder sees before any change, so reset returns the
            // order to its starting prices.
            Assert.AreEqual(priceCategoryBar, PluginContext.Operations.GetOrderById(order.Id).PriceCategory.Name);
            Assert.AreEqual(3, PluginContext.Operations.GetOrderById(order.Id).ResultSum);
        }

        /// <summary>
        /// Для него должно быть открыто ЛС
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void ChangePriceCategoryToBillOrder()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();
            var priceCategories = PluginContext.Operations.GetPriceCategories();
            var priceCategoryHall = "ЦК_Зал";
            var dish = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SandwichId);

            // Sandwich item at amount 1, printed and billed before the category change.
            var orderItemDish = PluginContext.Operations.AddOrderProductItem(1, dish, order, guest, null, adminCredentials,
                OrderItemCourse.Invalid);

            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id),
                new List<IOrderCookingItem>()
                {
                    orderItemDish
                });

            // The order is fetched again here, so the bill sees the printed item. The printed
            // bill then blocks the category change.
            PluginContext.Operations.PrintBillCheque(adminCredentials, PluginContext.Operations.GetOrderById(order.Id),
                PrinterSelectionMode.UseDefaultCashPrinter);

            // After the bill cheque, changing the category must raise
            // ConstraintViolationException.
            Assert.Throws<ConstraintViolationException>(
                () =>
                    PluginContext.Operations.ChangePriceCategory(
                        priceCategories.Last(c => c.Name == priceCategoryHall), PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        /// <summary>
        /// Для него должно быть открыто ЛС
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void ChangePriceCategoryToNotEmptyOrder()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();
            var priceCategories = PluginContext.Operations.GetPriceCategories();
            var priceCategoryHall = "ЦК_Зал";
            var dish = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.PriceCategoryDishId);

            PluginContext.Operations.AddOrderProductItem(decimal.One, dish, order, guest, null, adminCredentials,
                OrderItemCourse.Invalid);

            // Starting sum of 3 for this dish under the order's own category, before any change.
            Assert.AreEqual(3, PluginContext.Operations.GetOrderById(order.Id).ResultSum);

            PluginContext.Operations.ChangePriceCategory(
                priceCategories.Last(c => c.Name == priceCategoryHall),
                PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            Assert.AreEqual(priceCategoryHall, PluginContext.Operations.GetOrderById(order.Id).PriceCategory.Name);
            // Changing to "ЦК_Зал" reprices the existing item: 3 becomes 100 with amount 1.
            Assert.AreEqual(100, PluginContext.Operations.GetOrderById(order.Id).ResultSum);
        }

        /// <summary>
        /// Для него должно быть открыто ЛС
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void CheckPermissionFotChangePriceCategoryToOrder()
        {
            order = CreateOrder();

            var priceCategories = PluginContext.Operations.GetPriceCategories();
            var priceCategoryHall = "ЦК_Зал";

            // Same change as ChangePriceCategoryToOrder, but with the waiter login. It is expected
            // to raise PermissionDeniedException.
            Assert.Throws<PermissionDeniedException>(() =>
                PluginContext.Operations.ChangePriceCategory(
                    priceCategories.Last(c => c.Name == priceCategoryHall), PluginContext.Operations.GetOrderById(order.Id), waiter21Credentials));
        }

        /// <summary>
        /// Для него должно быть открыто ЛС
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void AddOrderProductItemWithEmptyGuid()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

            // Guid.Empty as the item id is rejected with ArgumentOutOfRangeException, before the
            // amount 1.17 plays any part.
            Assert.Throws<ArgumentOutOfRangeException>(() =>
                PluginContext.Operations.AddOrderProductItem(Guid.Empty, 1.17m, product, order, guest, null, adminCredentials,
                    OrderItemCourse.Invalid, null));
        }
        

        /// <summary>
        /// Picks one table with GetRandom from the "Бар" sections and stages an order with one
        /// guest on it. It then submits as admin and returns the stored order that the stub maps
        /// to. A call may land on a table that is already occupied, and admin is the login
        /// CreateOrders_TheSameTable_UserWithPermission shows can open a second order there. Every
        /// test that calls Guests.Single relies on exactly one guest being added here.
        /// </summary>
        private IOrder CreateOrder()
        {
            // Выбираем случайный стол из нужной секции в нужном зале
            var restaurantSection = GetRestaurantSections().Where(section => section.Name == "Бар").SelectMany(section => section.Tables).GetRandom();
            // Создаем редактор изменений
            var editSession = PluginContext.Operations.CreateEditSession();
            // Создаем стаб заказа
            var newOrderStab = editSession.CreateOrder(restaurantSection);
            // Добавляем нового гостя в заказ
            editSession.AddOrderGuest(null, newOrderStab);
            // Проводим изменения в заказе
            return PluginContext.Operations.SubmitChanges(adminCredentials, editSession).Get(newOrderStab);
        }

        /// <summary>
        /// Builds a string of exactly n characters for the length checks. A new Random is created
        /// on each call.
        /// </summary>
        private static string RandomString(int n)
        {
            var random = new Random();
            // Random.Next(0, 9) excludes its upper bound, so each character has a code from 0 to
            // 8. The length equals n, because Range yields n elements.
            return new string(Enumerable.Range(0, n).Select(_ => (char)random.Next(0, 9)).ToArray());
        }

        /// <summary>
        /// Generator for CheckTaxPercent_Products. Each TestCaseData holds a product id and its
        /// expected TaxPercent, in the same order as the test's parameters (Guid, decimal?).
        /// </summary>
        private static IEnumerable ProductsWithTaxPercents()
        {
            // Each yield becomes one test case. The expected percent comes from environment
            // values, so it may be null, which the tests then expect to stay null in the
            // preferential order.
            yield return new TestCaseData(EnvironmentSpecificValues.SausageId, EnvironmentSpecificValues.SausageTaxPercent);
            yield return new TestCaseData(EnvironmentSpecificValues.Nds10ProductId, EnvironmentSpecificValues.Nds10ProductTaxPercent);
            yield return new TestCaseData(EnvironmentSpecificValues.Nds20ProductId, EnvironmentSpecificValues.Nds20ProductTaxPercent);
        }

        /// <summary>
        /// Pairs of modifier id and expected tax percent for CheckTaxPercent_Modifiers, found by
        /// NUnit through the method name.
        /// </summary>
        private static IEnumerable ModifiersWithTaxPercents()
        {
            yield return new TestCaseData(EnvironmentSpecificValues.ModifierFromBarSectionId, EnvironmentSpecificValues.ModifierFromBarSectionTaxPercent);
            yield return new TestCaseData(EnvironmentSpecificValues.ModifierWithNdsId, EnvironmentSpecificValues.ModifierWithNdsTaxPercent);
        }

        /// <summary>
        /// Pairs of service id and expected tax percent for CheckTaxPercent_Services: one service
        /// with auto-print, one without.
        /// </summary>
        private static IEnumerable ServicesWithTaxPercents()
        {
            yield return new TestCaseData(EnvironmentSpecificValues.TimePayServiceWithAutoprintId, EnvironmentSpecificValues.TimePayServiceWithAutoprintTaxPercent);
            yield return new TestCaseData(EnvironmentSpecificValues.TimePayServiceId, EnvironmentSpecificValues.TimePayServiceTaxPercent);
        }

        /// <summary>
        /// Pairs of compound id and expected tax percent for CheckTaxPercent_Compounds. Both
        /// compounds must offer the size and component modifiers that test looks up by name.
        /// </summary>
        private static IEnumerable CompoundsWithTaxPercents()
        {
            yield return new TestCaseData(EnvironmentSpecificValues.VegetarianPizzaId, EnvironmentSpecificValues.VegetarianPizzaTaxPercent);
            yield return new TestCaseData(EnvironmentSpecificValues.MeatPizzaId, EnvironmentSpecificValues.MeatPizzaTaxPercent);
        }
    }
}
