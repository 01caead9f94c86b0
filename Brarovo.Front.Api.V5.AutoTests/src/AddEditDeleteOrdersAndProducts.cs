/*
 * NUnit tests marked EnvironmentSpecific that cover several operations: adding, changing and
 * deleting order items, creating orders on one or several tables, tax percents on order items, and
 * external key-value data attached to orders. Every test goes through the one IOperationService
 * and the credentials that SetUp obtains. Most tests start from a fresh order that CreateOrder
 * builds on a random table of the "Бар" section, with one guest. Changes are made either directly
 * through operationService, or collected as stubs in an IEditSession and applied by one
 * SubmitChanges call, whose result maps each stub to its created entity. Later steps are passed
 * the order as re-read with GetOrderById, and a bill cheque is only printed after the order's
 * items were printed. Products, order types and payment types come from ids in
 * EnvironmentSpecificValues, so expected outcomes depend on that environment's data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.V5.Data;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Organization;
using Brarovo.Front.Api.V5.Data.Organization.Sections;
using Brarovo.Front.Api.V5.Data.Payments;
using Brarovo.Front.Api.V5.Editors;
using Brarovo.Front.Api.V5.Editors.Stubs;
using Brarovo.Front.Api.V5.Exceptions;
using Brarovo.Front.Api.V5.Extensions;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;
using NUnit.Framework;
using Brarovo.Front.Api.V5.Data.Security;

namespace Brarovo.Front.Api.V5.AutoTests.Operations
{
    /// <summary>
    /// All tests in this fixture share the fields below. Each test that needs an order overwrites
    /// the order field with one it creates itself, so no test reads an order left behind by another
    /// test.
    /// </summary>
    [TestFixture]
    public sealed class AddEditDeleteOrdersAndProducts: TestFixtureBase
    {
        #region Private members

        /// <summary>
        /// Each value becomes one case of AddOrderProductItem_WrongAmount. Worked values: -1/1000
        /// is -0.001, 1/10000 is 0.0001, 12312345/100000 is 123.12345, and 9999999/10000 is
        /// 999.9999. Together with zero and 1000, the set covers zero, a negative, a step below
        /// 0.001, five and four decimal places, and a value at 1000.
        /// </summary>
        private static readonly decimal[] WrongProductAmounts = { // Values which can't be accepted as an Amount on adding to a cheque 
            decimal.Zero, // Zero amount is wrong
            new decimal(-1)/new decimal(1000), // negative amount is wrong
            new decimal(1)/new decimal(10000), // less then std step (0,001 for fractional)
            new decimal(12312345)/new decimal(100000), // precision more then for Amount field
            new decimal(9999999)/new decimal(10000), // precision more then for Amount field
            new decimal(1000) //Amount cannot be more then 999
        }; 

        /// <summary>
        /// Used both as added amounts and as changed amounts in three tests. The values work out to
        /// 0.001, 1, 123.45 and 999.999: the lower bound, a whole unit, a two-decimal value and the
        /// upper bound, each with at most three decimals. These sit just inside the limits that the
        /// wrong-amount set steps outside of.
        /// </summary>
        private static readonly decimal[] CorrectProductAmounts = { //values which can be accepted as an Amount on adding to a cheque
            new decimal(1)/new decimal(1000), //min value is 0.001 for fractional dish
            decimal.One,
            new decimal(12345)/new decimal(100),
            new decimal(999999)/new decimal(1000) //max value is 999.999
        };

        /// <summary>
        /// Resolved in SetUp from ServiceProvider.Instance. Every lookup, change, print and submit
        /// in the tests goes through this instance.
        /// </summary>
        private IOperationService operationService;
        /// <summary>
        /// Used for most operations. It is also used to submit two orders on one table, which the
        /// test expects to be allowed.
        /// </summary>
        private ICredentials adminCredentials;
        /// <summary>
        /// The test expects these credentials to be refused when two new orders share a table or
        /// overlap on tables. The same credentials change an item amount successfully in
        /// ChangeOrderCookingItemAmount.
        /// </summary>
        private ICredentials managerCredentials;
        /// <summary>
        /// A third user, used for adding, changing and deleting product items in the amount and
        /// delete tests.
        /// </summary>
        private ICredentials manager2Credentials;
        /// <summary>
        /// Holds the order created by the current test. It is reassigned at the start of every test
        /// that uses it, so its value carries no meaning from one test to the next.
        /// </summary>
        private IOrder order;

        #endregion

        /// <summary>
        /// Resolves the service and authenticates three users by PIN. These PINs must exist in the
        /// target environment, and every test relies on these fields being set before it runs.
        /// </summary>
        protected override void SetUp()
        {
            operationService = ServiceProvider.Instance.GetService<IOperationService>();
            adminCredentials = operationService.AuthenticateByPin("777");
            managerCredentials = operationService.AuthenticateByPin("444");
            manager2Credentials = operationService.AuthenticateByPin("333");
        }

        /// <summary>
        /// Runs once per WrongProductAmounts value. The product, order and guest are all valid, so
        /// the amount is the only input that can make the call throw ConstraintViolationException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource(nameof(WrongProductAmounts))]
        public void AddOrderProductItem_WrongAmount(decimal amount)
        {
            // A fresh non-empty id keeps the empty-id check out of this test.
            // AddOrderProductItemWithEmptyGuid covers that case separately.
            var id = Guid.NewGuid();
            order = CreateOrder();
            var guest = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            Assert.Throws<ConstraintViolationException>(() => operationService.AddOrderProductItem(id, amount, product,
                order, guest, null, adminCredentials));
        }

        /// <summary>
        /// Checks that the returned item carries the given id, amount, product and guest. It also
        /// checks that Cost equals Price times amount: for example, amount 123.45 expects Price ×
        /// 123.45, with no rounding applied by the test.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource(nameof(CorrectProductAmounts))]
        public void AddOrderProductItem(decimal amount)
        {
            Guid productId = Guid.NewGuid();
            order = CreateOrder();
            IOrderGuestItem guest = order.Guests.Single();
            IProduct product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            // Computed from the catalogue price before the call, so the assertion below fails if
            // the service rounds or otherwise adjusts the cost.
            decimal cost = product.Price * amount;
            var orderItemProduct = operationService.AddOrderProductItem(productId, amount, product, order, guest, null, manager2Credentials);
            Assert.AreEqual(productId, orderItemProduct.Id);
            Assert.AreEqual(amount, orderItemProduct.Amount);
            Assert.AreEqual(product, orderItemProduct.Product);
            Assert.AreEqual(guest, orderItemProduct.Guest);
            Assert.AreEqual(cost,orderItemProduct.Cost);
        }

        /// <summary>
        /// Uses a product set up in the environment as not on sale. Adding one unit must throw
        /// ConstraintViolationException even though the amount, order and guest are valid.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void AddOrderProductItem_ProductIsNotOnSale()
        {
            var productId = Guid.NewGuid();
            order = CreateOrder();
            IOrderGuestItem guest = order.Guests.Single();
            IProduct product = operationService.GetProductById(EnvironmentSpecificValues.DishIsNotOnSaleId);
            Assert.Throws<ConstraintViolationException>(() => operationService.AddOrderProductItem(productId, decimal.One,
                product, order, guest, null, adminCredentials));
        }

        /// <summary>
        /// Uses the id of a deleted dish. The test expects the dedicated
        /// CannotAddInactiveProductException rather than the general constraint error.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void AddOrderProductItem_InactiveProduct()
        {
            var productId = Guid.NewGuid();
            order = CreateOrder();
            IOrderGuestItem guest = order.Guests.Single();
            IProduct product = operationService.GetProductById(EnvironmentSpecificValues.DeletedDishId);
            // The add call receives the order re-read by id, not the object returned by
            // CreateOrder.
            Assert.Throws<CannotAddInactiveProductException>(
                () =>
                    operationService.AddOrderProductItem(productId, decimal.One, product,
                        operationService.GetOrderById(order.Id), guest, null, adminCredentials));
        }

        /// <summary>
        /// Once the bill cheque has been printed, adding another product to the order is expected
        /// to throw ConstraintViolationException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void AddOrderProductItem_BillChequeOrder()
        {
            order = CreateOrder();
            IOrderGuestItem guest = order.Guests.Single();
            IProduct product = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
            IProduct productSecond = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
            // Uses the AddOrderProductItem overload that takes no explicit item id.
            IOrderProductItem orderItemProduct = operationService.AddOrderProductItem(decimal.One, product, order, guest, null, adminCredentials);
            // Items must be printed before the bill cheque. BillChequeOrder_NotPrintedProducts
            // shows that PrintBillCheque throws while any item is still unprinted.
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderRootItem>{orderItemProduct});
            operationService.PrintBillCheque(adminCredentials, operationService.GetOrderById(order.Id));
            Assert.Throws<ConstraintViolationException>(() => operationService.AddOrderProductItem(decimal.One,
                productSecond, operationService.GetOrderById(order.Id), guest, null, adminCredentials));
        }

        /// <summary>
        /// A product configured as a rate must not be accepted as a plain product item.
        /// ConstraintViolationException is expected on the first add.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void AddOrderProductItem_ProductIsRate()
        {
            order = CreateOrder();
            IOrderGuestItem guest = order.Guests.Single();
            IProduct rate = operationService.GetProductById(EnvironmentSpecificValues.RateId);
            Assert.Throws<ConstraintViolationException>(
                () =>
                    operationService.AddOrderProductItem(decimal.One, rate, order, guest, null, adminCredentials));
        }
        /// <summary>
        /// Covers the normal bill cheque path. It adds 1.7 units, prints that item, prints the
        /// bill, then expects order status BILL_CHEQUE_PRINTED and item status BILL_CHECK_PRINTED.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void BillChequeOrder()
        {
            Guid orderItemId = Guid.NewGuid();
            order = CreateOrder();
            IOrderGuestItem guest = order.Guests.Single();
            IProduct product = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
            // 17/10 gives the fractional amount 1.7, which is then asserted unchanged on the
            // returned item.
            IOrderProductItem orderItemProduct = operationService.AddOrderProductItem(orderItemId, new decimal(17)/new decimal(10), product, order, guest, null, managerCredentials);
            operationService.PrintOrderItems(managerCredentials, operationService.GetOrderById(order.Id), new List<IOrderRootItem>{orderItemProduct});
            operationService.PrintBillCheque(managerCredentials, operationService.GetOrderById(order.Id));
            Assert.AreEqual(orderItemId, orderItemProduct.Id);
            Assert.AreEqual(new decimal(17) / new decimal(10), orderItemProduct.Amount);
            // Both statuses are read from the order re-fetched after printing, not from the item
            // object that the add call returned before printing.
            Assert.AreEqual(OrderStatus.BILL_CHEQUE_PRINTED, operationService.GetOrderById(order.Id).Status);
            Assert.AreEqual(OrderItemStatus.BILL_CHECK_PRINTED,
                operationService.GetOrderById(order.Id).Items.Single(p => p.Id == orderItemProduct.Id).Status);
        }

        /// <summary>
        /// An order with one guest but no items must not get a bill cheque;
        /// ConstraintViolationException is expected.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void BillChequeOrder_EmptyOrder()
        {
            order = CreateOrder();
            Assert.Throws<ConstraintViolationException>(() => operationService.PrintBillCheque(adminCredentials, order));
        }
        /// <summary>
        /// Adds two products but prints only the first. With one item still unprinted,
        /// PrintBillCheque must throw ConstraintViolationException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void BillChequeOrder_NotPrintedProducts()
        {
            order = CreateOrder();
            IOrderGuestItem guest = order.Guests.Single();
            IProduct product = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
            IProduct productSecond = operationService.GetProductById((EnvironmentSpecificValues.SausageId));
            IOrderProductItem orderItemProduct = operationService.AddOrderProductItem(decimal.One, product, order, guest, null, adminCredentials);
            // The second add receives the order re-read after the first item was added.
            operationService.AddOrderProductItem(decimal.One, productSecond, operationService.GetOrderById(order.Id),
                guest, null, adminCredentials);
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderRootItem>{orderItemProduct});
            Assert.Throws<ConstraintViolationException>(() => operationService.PrintBillCheque(adminCredentials, operationService.GetOrderById(order.Id)));
        }

        /// <summary>
        /// Adds one unit, changes the amount to each CorrectProductAmounts value, then reloads the
        /// item by id. It checks that the id, product and guest are unchanged and only the amount
        /// differs.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource(nameof(CorrectProductAmounts))]
        public void ChangeOrderCookingItemAmount(decimal newAmount)
        {
            Guid id = Guid.NewGuid();
            order = CreateOrder();
            IOrderGuestItem guest = order.Guests.Single();
            IProduct product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            IOrderProductItem orderItemProduct = operationService.AddOrderProductItem(id, decimal.One, product, order, guest, null, adminCredentials);
            operationService.ChangeOrderCookingItemAmount(newAmount, orderItemProduct,operationService.GetOrderById(order.Id), managerCredentials);
            // Single throws if the id is missing or appears twice, so this line also asserts the
            // item is still present exactly once. The cast requires the reloaded item to be a
            // product item.
            IOrderProductItem orderProductItemAfterChange = (IOrderProductItem) operationService.GetOrderById(order.Id).Items.Single(p => p.Id == orderItemProduct.Id);
            Assert.AreEqual(orderItemProduct.Id, orderProductItemAfterChange.Id);
            Assert.AreEqual(orderItemProduct.Product, orderProductItemAfterChange.Product);
            Assert.AreEqual(orderItemProduct.Guest, orderProductItemAfterChange.Guest);
            Assert.AreEqual(newAmount, orderProductItemAfterChange.Amount);
        }

        /// <summary>
        /// After the bill cheque is printed, changing the amount to 2 must throw
        /// ConstraintViolationException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeOrderCookingItemAmount_BillChequeOrder()
        {
            order = CreateOrder();
            IOrderGuestItem guest = order.Guests.Single();
            IProduct product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            IOrderProductItem orderItemProduct = operationService.AddOrderProductItem(decimal.One, product, order, guest, null, adminCredentials);
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderRootItem>{orderItemProduct});
            operationService.PrintBillCheque(adminCredentials, operationService.GetOrderById(order.Id));
            Assert.Throws<ConstraintViolationException>(() => operationService.ChangeOrderCookingItemAmount(new decimal(2), orderItemProduct,
                operationService.GetOrderById(order.Id), adminCredentials));
        }

        /// <summary>
        /// Changing the amount must fail once cooking has started. This test reaches that state by
        /// moving the item to course 2, printing it and then starting its cooking.
        /// DeleteOrderItemProduct_CookingProductsStarted uses the same sequence.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeOrderCookingItemAmount_CoockingProductsStarted()
        {
            order = CreateOrder();
            IOrderGuestItem guest = order.Guests.Single();
            IProduct product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            IOrderProductItem orderItemProduct = operationService.AddOrderProductItem(decimal.One, product, order, guest, null, adminCredentials);
            operationService.ChangeOrderCookingItemCourse(OrderItemCourse.ORDER_COURSE_2,orderItemProduct, operationService.GetOrderById(order.Id), adminCredentials);
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderRootItem>{orderItemProduct});
            // StartProductsCooking receives the order re-read after printing, plus the item that
            // was printed.
            operationService.StartProductsCooking(adminCredentials, operationService.GetOrderById(order.Id),new List<IOrderCookingItem>{orderItemProduct});
            Assert.Throws<ConstraintViolationException>(
                () =>
                    operationService.ChangeOrderCookingItemAmount(new decimal(2), orderItemProduct, operationService.GetOrderById(order.Id),
                        adminCredentials));
        }

        /// <summary>
        /// Same flow as ChangeOrderCookingItemAmount, but with the billiards product and
        /// manager2Credentials. The test expects every amount from 0.001 up to 999.999 to be
        /// accepted for it.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource(nameof(CorrectProductAmounts))]
        public void ChangeOrderCookingItemAmount_NotTimePayService(decimal newAmount)
        {
            Guid id = Guid.NewGuid();
            order = CreateOrder();
            IOrderGuestItem guest = order.Guests.Single();
            IProduct productService = operationService.GetProductById(EnvironmentSpecificValues.BilliardsId);
            IOrderProductItem orderItemService = operationService.AddOrderProductItem(id, decimal.One, productService, order, guest, null, manager2Credentials);
            operationService.ChangeOrderCookingItemAmount(newAmount, orderItemService, operationService.GetOrderById(order.Id), manager2Credentials);
            IOrderProductItem orderProductItemAfterChange = (IOrderProductItem) operationService.GetOrderById(order.Id).Items.Single(p => p.Id == orderItemService.Id);
            Assert.AreEqual(orderItemService.Id, orderProductItemAfterChange.Id);
            Assert.AreEqual(orderItemService.Product, orderProductItemAfterChange.Product);
            Assert.AreEqual(orderItemService.Guest, orderProductItemAfterChange.Guest);
            Assert.AreEqual(newAmount, orderProductItemAfterChange.Amount);
        }

        /// <summary>
        /// Adds one unit, expects FullSum to be 100, deletes the item, then expects FullSum to be
        /// 0. The value 100 depends on the environment's price data for this product.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void DeleteOrderItemProduct()
        {
            Guid id= Guid.NewGuid();
            order = CreateOrder();
            IOrderGuestItem guest = order.Guests.Single();
            IProduct product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            IOrderProductItem orderItemProduct = operationService.AddOrderProductItem(id, decimal.One, product, order, guest, null, manager2Credentials);
            Assert.AreEqual(new decimal(100), operationService.GetOrderById(order.Id).FullSum);
            operationService.DeleteOrderItem(operationService.GetOrderById(order.Id), orderItemProduct, manager2Credentials);
            Assert.AreEqual(0, operationService.GetOrderById(order.Id).FullSum);
            // This assertion reads Items from the order object that CreateOrder returned, not from
            // a re-read copy.
            Assert.IsEmpty(order.Items);
        }

        /// <summary>
        /// Deleting an item must throw ConstraintViolationException once the order's bill cheque
        /// has been printed.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void DeleteOrderItemProduct_BillChequeOrder()
        {
            order = CreateOrder();
            IOrderGuestItem guest = order.Guests.Single();
            IProduct product = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
            IOrderProductItem orderItemProduct = operationService.AddOrderProductItem(decimal.One, product, order, guest, null, adminCredentials);
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderRootItem>{orderItemProduct});
            operationService.PrintBillCheque(adminCredentials, operationService.GetOrderById(order.Id));
            Assert.Throws<ConstraintViolationException>(() => operationService.DeleteOrderItem(operationService.GetOrderById(order.Id),orderItemProduct, adminCredentials));
        }
        /// <summary>
        /// Deleting an item whose cooking has started must throw ConstraintViolationException. The
        /// setup repeats the course change, print and start steps used by the amount test.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void DeleteOrderItemProduct_CookingProductsStarted()
        {
            order = CreateOrder();
            IOrderGuestItem guest = order.Guests.Single();
            IProduct product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            IOrderProductItem orderItemProduct = operationService.AddOrderProductItem(decimal.One, product, order, guest, null, adminCredentials);
            operationService.ChangeOrderCookingItemCourse(OrderItemCourse.ORDER_COURSE_2, orderItemProduct,operationService.GetOrderById(order.Id), adminCredentials);
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderRootItem>{orderItemProduct});
            operationService.StartProductsCooking(adminCredentials, operationService.GetOrderById(order.Id),new List<IOrderCookingItem>{orderItemProduct});
            Assert.Throws<ConstraintViolationException>(
                () => operationService.DeleteOrderItem(operationService.GetOrderById(order.Id), orderItemProduct, adminCredentials));
        }

        /// <summary>
        /// Builds two orders on table 20 of section "Зал" in one edit session, each with one guest,
        /// and submits them together as admin. Submit must succeed, and both orders are deleted
        /// afterwards.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateOrders_TheSameTable_UserWithPermission()
        {
            // Single throws unless exactly one table numbered 20 exists across sections named
            // "Зал", so this test depends on that seating layout.
            ITable table = operationService.GetRestaurantSections().
                                Where(section => section.Name == "Зал").
                                SelectMany(section => section.Tables).
                                Single(t => t.Number == 20);
            IEditSession editSession = operationService.CreateEditSession();
            INewOrderStub orderFirstStub = editSession.CreateOrder(table);
            editSession.AddOrderGuest(null, orderFirstStub);
            INewOrderStub orderSecondStub = editSession.CreateOrder(table);
            editSession.AddOrderGuest(null, orderSecondStub);
            // One call applies both stubs. Get then maps each stub to the order it produced.
            ISubmittedEntities submittedEntities = operationService.SubmitChanges(adminCredentials, editSession);
            // Both created orders are removed, so the test leaves no open orders on table 20.
            operationService.DeleteOrder(adminCredentials, submittedEntities.Get(orderFirstStub));
            operationService.DeleteOrder(adminCredentials, submittedEntities.Get(orderSecondStub)); // delete both orders
        }

        /// <summary>
        /// Same session as the previous test, but submitted with managerCredentials, so
        /// PermissionDeniedException is expected.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateOrders_TheSameTable_UserWithoutPermission()
        {
            ITable table = operationService.GetRestaurantSections().
                                Where(section => section.Name == "Зал").
                                SelectMany(section => section.Tables).
                                Single(t => t.Number == 20);
            IEditSession editSession = operationService.CreateEditSession();
            var orderFirstStub = editSession.CreateOrder(table);
            editSession.AddOrderGuest(null, orderFirstStub);
            var orderSecondStub = editSession.CreateOrder(table);
            editSession.AddOrderGuest(null, orderSecondStub);
            // The lambda wraps both SubmitChanges and Get, so the assertion holds whichever of the
            // two throws.
            Assert.Throws<PermissionDeniedException>(() => operationService.SubmitChanges(managerCredentials, editSession).Get(orderFirstStub));
        }

        /// <summary>
        /// Creates one order spanning tables 38 and 39 of "Веранда" and submits it as admin. With
        /// no assertion, the test passes if nothing throws.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateOrder_MultipleTables()
        {
            // The same section query runs once per table number. Single requires each number to be
            // unique within that section.
            ITable firstTable = operationService.GetRestaurantSections().
                                    Where(section => section.Name == "Веранда").
                                    SelectMany(section => section.Tables).
                                    Single(t => t.Number == 38);
            ITable secondTable = operationService.GetRestaurantSections().
                                    Where(section => section.Name == "Веранда").
                                    SelectMany(section => section.Tables).
                                    Single(t => t.Number == 39);
            IEditSession editSession = operationService.CreateEditSession();
            var orderStub = editSession.CreateOrder(new List<ITable> { firstTable, secondTable });
            editSession.AddOrderGuest(null, orderStub);
            operationService.SubmitChanges(adminCredentials, editSession);
        }

        /// <summary>
        /// A null entry in the table list is accepted by CreateOrder on the stub, since that call
        /// sits outside the assertion. The test expects SubmitChanges to throw ArgumentException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateOrder_MultipleTables_OneTableIsNull()
        {
            ITable firstTable = operationService.GetRestaurantSections().
                                    Where(section => section.Name == "Веранда").
                                    SelectMany(section => section.Tables).
                                    Single(t => t.Number == 40);
            IEditSession editSession = operationService.CreateEditSession();
            var orderStub = editSession.CreateOrder(new List<ITable> { firstTable, null });
            editSession.AddOrderGuest(null, orderStub);
            Assert.Throws<ArgumentException>(() => operationService.SubmitChanges(adminCredentials, editSession));
        }

        /// <summary>
        /// Listing table 40 twice must also be rejected at submit with ArgumentException, as in the
        /// null case.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateOrder_MultipleTables_DuplicateTable()
        {
            ITable firstTable = operationService.GetRestaurantSections().
                                    Where(section => section.Name == "Веранда").
                                    SelectMany(section => section.Tables).
                                    Single(t => t.Number == 40);
            IEditSession editSession = operationService.CreateEditSession();
            var orderStub = editSession.CreateOrder(new List<ITable> { firstTable, firstTable });
            editSession.AddOrderGuest(null, orderStub);
            Assert.Throws<ArgumentException>(() => operationService.SubmitChanges(adminCredentials, editSession));
        }

        /// <summary>
        /// Tables from two different sections in one order must throw ConstraintViolationException
        /// at submit. GetRandom picks the pair anew on each run, so any table of "Веранда" combined
        /// with any table of "Зал" must fail.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateOrder_MultipleTables_DifferentSections()
        {
            ITable firstTable = operationService.GetRestaurantSections().
                                    Where(section => section.Name == "Веранда").
                                    SelectMany(section => section.Tables).GetRandom();
            ITable secondTable = operationService.GetRestaurantSections().
                                    Where(section => section.Name == "Зал").
                                    SelectMany(section => section.Tables).GetRandom();
            IEditSession editSession = operationService.CreateEditSession();
            var orderStub = editSession.CreateOrder(new List<ITable> { firstTable, secondTable });
            editSession.AddOrderGuest(null, orderStub);
            Assert.Throws<ConstraintViolationException>(() => operationService.SubmitChanges(adminCredentials, editSession));
        }

        /// <summary>
        /// The first stub takes table 40 alone and the second takes tables 40 and 41, so the two
        /// orders overlap on table 40. Submitted with managerCredentials, this is expected to throw
        /// PermissionDeniedException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateOrder_MultipleTables_UserWithoutPermission()
        {
            ITable firstTable = operationService.GetRestaurantSections().
                                    Where(section => section.Name == "Веранда").
                                    SelectMany(section => section.Tables).
                                    Single(t => t.Number == 40);
            ITable secondTable = operationService.GetRestaurantSections().
                                    Where(section => section.Name == "Веранда").
                                    SelectMany(section => section.Tables).
                                    Single(t => t.Number == 41);
            IEditSession editSession = operationService.CreateEditSession();
            INewOrderStub orderFirstStub = editSession.CreateOrder(firstTable); // New order on one table 
            editSession.AddOrderGuest(null, orderFirstStub);
            INewOrderStub orderSecondStub = editSession.CreateOrder(new List<ITable> { firstTable, secondTable }); // New order on two tables
            editSession.AddOrderGuest(null, orderSecondStub);
            Assert.Throws<PermissionDeniedException>(() => operationService.SubmitChanges(managerCredentials, editSession).Get(orderFirstStub));//Catch exception on creation orders on both tables by user without permission
        }

        /// <summary>
        /// For each product case, checks three things: the catalogue TaxPercent, that an item on a
        /// plain order copies it, and what happens on an order of the preferential VAT type. There
        /// the item must get 10 when the product has a percent, and null when it has none.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource(nameof(ProductsWithTaxPercents))]
        public void CheckTaxPercent_Products(Guid productId, decimal? productTaxPercent)
        {
            IProduct product = operationService.GetProductById(productId);
            Assert.AreEqual(productTaxPercent, product.TaxPercent);
            order = CreateOrder();
            IOrderGuestItem guest = order.Guests.Single();
            // 15/10 is 1.5 units. Only the item's TaxPercent is asserted, not its amount.
            IOrderProductItem orderItemProduct = operationService.AddOrderProductItem(new decimal(15) / 10, product, order, guest, null, adminCredentials);
            Assert.AreEqual(productTaxPercent, orderItemProduct.TaxPercent);
            IOrderType orderType = operationService.GetOrderTypeById(EnvironmentSpecificValues.PreferentialVatOrderTypeId);
            // A second order receives the preferential order type before any item is added to it,
            // leaving the first order's item untouched.
            IOrder orderWithOrderType = CreateOrder();
            operationService.SetOrderType(orderType, orderWithOrderType, adminCredentials);
            IOrderGuestItem guestWithOrderType = orderWithOrderType.Guests.Single();
            IOrderProductItem orderItemProductWithOrderType =
                operationService.AddOrderProductItem(decimal.One, product, operationService.GetOrderById(orderWithOrderType.Id),
                    guestWithOrderType, null, adminCredentials);
            // Example: a product with any percent, such as 20, is expected at 10 on the
            // preferential order, while a product whose percent is null stays null.
            Assert.AreEqual(productTaxPercent.HasValue ? new decimal(10) : (decimal?)null, orderItemProductWithOrderType.TaxPercent);
        }

        /// <summary>
        /// Same check for modifiers. The modifier is attached with amount 1 to a 1.17-unit item of
        /// the 10 percent product. It must carry the modifier's own TaxPercent, and become 10, or
        /// stay null, on the preferential order.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource(nameof(ModifiersWithTaxPercents))]
        public void CheckTaxPercent_Modifiers(Guid modifierId, decimal? modifierTaxPercent)
        {
            IProduct product = operationService.GetProductById(EnvironmentSpecificValues.Nds10ProductId);
            IProduct modifier = operationService.GetProductById(modifierId);
            Assert.AreEqual(modifierTaxPercent, modifier.TaxPercent);
            order = CreateOrder();
            IOrderGuestItem guest = order.Guests.Single();
            IOrderProductItem orderWitProduct = operationService.AddOrderProductItem(new decimal(117) / 100, product, order, guest, null, adminCredentials);
            // The group argument is null, the parent is the item just returned, and the order
            // passed is re-read after that parent was added.
            IOrderModifierItem orderModifierItem = operationService.AddOrderModifierItem(1, modifier, null,
                operationService.GetOrderById(order.Id), orderWitProduct, adminCredentials);
            Assert.AreEqual(modifierTaxPercent, orderModifierItem.TaxPercent);
            IOrderType orderType = operationService.GetOrderTypeById(EnvironmentSpecificValues.PreferentialVatOrderTypeId);
            IOrder orderWithOrderType = CreateOrder();
            operationService.SetOrderType(orderType, orderWithOrderType, adminCredentials);
            IOrderGuestItem guestWithOrderType = orderWithOrderType.Guests.Single();
            IOrderProductItem orderWithProductWithOrderType = operationService.
                                                                AddOrderProductItem(decimal.One, product, 
                                                                    operationService.GetOrderById(orderWithOrderType.Id),
                                                                    guestWithOrderType, null, adminCredentials);
            IOrderModifierItem orderItemModifierWithOrderType =
                operationService.AddOrderModifierItem(1, modifier, null, operationService.GetOrderById(orderWithOrderType.Id),
                    orderWithProductWithOrderType, adminCredentials);
            Assert.AreEqual(modifierTaxPercent.HasValue ? new decimal(10) : (decimal?)null, orderItemModifierWithOrderType.TaxPercent);
        }

        /// <summary>
        /// Same pattern for time-pay services. These are added through AddOrderServiceItem, which
        /// takes no amount, and must keep their percent, or get 10 or null on the preferential
        /// order.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource(nameof(ServicesWithTaxPercents))]
        public void CheckTaxPercent_Services(Guid serviceId, decimal? serviceTaxPercent)
        {
            IProduct service = operationService.GetProductById(serviceId);
            Assert.AreEqual(serviceTaxPercent, service.TaxPercent);
            order = CreateOrder();
            IOrderGuestItem guest = order.Guests.Single();
            IOrderServiceItem orderItemService = operationService.AddOrderServiceItem(service, order, guest, adminCredentials);
            Assert.AreEqual(serviceTaxPercent, orderItemService.TaxPercent);
            IOrderType orderType = operationService.GetOrderTypeById(EnvironmentSpecificValues.PreferentialVatOrderTypeId);
            IOrder orderWithOrderType = CreateOrder();
            operationService.SetOrderType(orderType, orderWithOrderType, adminCredentials);
            IOrderGuestItem guestWithOrderType = orderWithOrderType.Guests.Single();
            IOrderServiceItem orderItemServiceWithOrderType =
                operationService.AddOrderServiceItem(service, operationService.GetOrderById(orderWithOrderType.Id), guestWithOrderType,
                    adminCredentials);
            Assert.AreEqual(serviceTaxPercent.HasValue ? new decimal(10) : (decimal?)null, orderItemServiceWithOrderType.TaxPercent);
        }

        /// <summary>
        /// Builds a compound item in an edit session. It uses size "Большая" from the template's
        /// scale, plus child modifiers "Тонкое" from common group "Тесто" and "Стандартный сыр"
        /// from group "Сыр". Both components use the compound product itself. After submit, each
        /// component must carry the product's TaxPercent. A second session repeats the build with
        /// the preferential order type and expects 10 or null.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource(nameof(CompoundsWithTaxPercents))]
        public void CheckTaxPercent_Compounds(Guid compoundId, decimal? compoundTaxPercent)
        {
            order = CreateOrder();
            IOrderGuestItem guest = order.Guests.Single();
            IProduct compoundProduct = operationService.GetProductById(compoundId);
            ICompoundItemTemplate compoundTemplate = compoundProduct.Template;
            // Single requires exactly one size with this name in the template's scale. The same
            // holds for each group and child modifier lookup below.
            IProductSize size =
                operationService.GetProductScaleSizes(compoundTemplate.Scale).Single(s => s.Name == "Большая");
            IGroupModifier commonModifierTestoGroup =
                operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundTemplate)
                    .Single(m => m.ProductGroup.Name == "Тесто");
            IChildModifier childModifierTestoGroup =
                commonModifierTestoGroup.Items.Single(m => m.Product.Name == "Тонкое");
            IGroupModifier commonModifierSyrGroup =
                operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundTemplate)
                    .Single(m => m.ProductGroup.Name == "Сыр");
            IChildModifier childModifierSyrGroup =
                commonModifierSyrGroup.Items.Single(
                    m => m.Product.Name == "Стандартный сыр");
            Assert.AreEqual(compoundTaxPercent, compoundProduct.TaxPercent);
            IEditSession editSession = operationService.CreateEditSession();
            INewOrderCompoundItemStub compoundOrderItem =
                    editSession.AddOrderCompoundItem(compoundProduct, order, guest,size);
            INewOrderCompoundItemComponentStub primaryComponentStub =
                editSession.AddPrimaryComponent(compoundProduct, order, compoundOrderItem);
            INewOrderCompoundItemComponentStub secondaryComponentStub =
                editSession.AddSecondaryComponent(compoundProduct, order, compoundOrderItem);
            // Modifiers attach to the compound item, not to a component, and each names the
            // product group it was chosen from.
            editSession.AddOrderModifierItem(1, childModifierTestoGroup.Product, commonModifierTestoGroup.ProductGroup, order, compoundOrderItem);
            editSession.AddOrderModifierItem(1, childModifierSyrGroup.Product, 
                 commonModifierSyrGroup.ProductGroup, order,compoundOrderItem);
            // This one call applies every stub of the session. Get then resolves the component
            // stubs to their submitted entities.
            ISubmittedEntities submittedEntities = operationService.SubmitChanges(adminCredentials, editSession);
            Assert.AreEqual(compoundTaxPercent, submittedEntities.Get(primaryComponentStub).TaxPercent);
            Assert.AreEqual(compoundTaxPercent, submittedEntities.Get(secondaryComponentStub).TaxPercent);

            IOrder orderWithOrderType = CreateOrder();
            IOrderGuestItem guestWithOrderType = orderWithOrderType.Guests.Single();
            IOrderType orderType = operationService.GetOrderTypeById(EnvironmentSpecificValues.PreferentialVatOrderTypeId);
            IEditSession editSessionWithOrderType = operationService.CreateEditSession();
            // Here the order type is set inside the same session, before the items, instead of
            // through the separate SetOrderType call used by the other tax tests.
            editSessionWithOrderType.SetOrderType(orderType, orderWithOrderType);
            INewOrderCompoundItemStub compoundOrderItemWithOrderType =
                    editSessionWithOrderType.AddOrderCompoundItem(compoundProduct, orderWithOrderType, guestWithOrderType, size);
            INewOrderCompoundItemComponentStub primaryComponentStubWithOrderType =
                editSessionWithOrderType.AddPrimaryComponent(compoundProduct, orderWithOrderType, compoundOrderItemWithOrderType);
            INewOrderCompoundItemComponentStub secondaryComponentStubWithOrderType =
                editSessionWithOrderType.AddSecondaryComponent(compoundProduct, orderWithOrderType, compoundOrderItemWithOrderType);
            editSessionWithOrderType.AddOrderModifierItem(1, childModifierTestoGroup.Product, commonModifierTestoGroup.ProductGroup, orderWithOrderType, compoundOrderItemWithOrderType);
            editSessionWithOrderType.AddOrderModifierItem(1, childModifierSyrGroup.Product,
                 commonModifierSyrGroup.ProductGroup, orderWithOrderType, compoundOrderItemWithOrderType);
            ISubmittedEntities submittedEntitiesWithOrderType = operationService.SubmitChanges(adminCredentials, editSessionWithOrderType);
            Assert.AreEqual(compoundTaxPercent.HasValue ? new decimal(10) : (decimal?)null, submittedEntitiesWithOrderType.Get(primaryComponentStubWithOrderType).TaxPercent);
            Assert.AreEqual(compoundTaxPercent.HasValue ? new decimal(10) : (decimal?)null, submittedEntitiesWithOrderType.Get(secondaryComponentStubWithOrderType).TaxPercent);
        }

        /// <summary>
        /// Attaching external data to an open order that holds an item must succeed. There is no
        /// assertion, so any exception fails the test.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeExternalDataInOpenOrder()
        {
            order = CreateOrder();
            IOrderGuestItem guest = order.Guests.Single();
            IProduct product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            operationService.AddOrderProductItem(decimal.One, product, order, guest, null, adminCredentials);
            operationService.AddOrderExternalData("Key", "Data", operationService.GetOrderById(order.Id),
                adminCredentials);
        }

        /// <summary>
        /// An empty key must be rejected with ArgumentOutOfRangeException, even though the data and
        /// order are valid.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeExternalDataInOpenOrderInvalidKey()
        {
            order = CreateOrder();
            IOrderGuestItem guest = order.Guests.Single();
            IProduct product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            operationService.AddOrderProductItem(decimal.One, product, order, guest, null, adminCredentials);
            Assert.Throws<ArgumentOutOfRangeException>(
                () =>
                    operationService.AddOrderExternalData("", "Data", operationService.GetOrderById(order.Id),
                        adminCredentials));
        }

        /// <summary>
        /// External data may be attached even while the order has no items.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeExternalDataInEmptyOpenOrder()
        {
            order = CreateOrder();
            operationService.AddOrderExternalData("Key", "Data", operationService.GetOrderById(order.Id),
                adminCredentials);
        }

        /// <summary>
        /// External data can still be added after the order's item has been printed.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeExternalDataInPrintedOrder()
        {
            order = CreateOrder();
            IOrderGuestItem guest = order.Guests.Single();
            IProduct product = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
            IOrderProductItem orderItemProduct = operationService.AddOrderProductItem(decimal.One, product, order,
                guest, null, adminCredentials);
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id),
                new List<IOrderRootItem> { orderItemProduct });
            operationService.AddOrderExternalData("Key", "Data", operationService.GetOrderById(order.Id),
                adminCredentials);
        }
        /// <summary>
        /// Adding external data is expected to succeed even after the bill cheque is printed,
        /// unlike adding, changing or deleting items.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeExternalDataInBillOrder()
        {
            order = CreateOrder();
            IOrderGuestItem guest = order.Guests.Single();
            IProduct product = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
            IOrderProductItem orderItemProduct = operationService.AddOrderProductItem(decimal.One, product, order,
                guest, null, adminCredentials);
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id),
                new List<IOrderRootItem> { orderItemProduct });
            operationService.PrintBillCheque(adminCredentials, operationService.GetOrderById(order.Id));
            operationService.AddOrderExternalData("Key", "Data", operationService.GetOrderById(order.Id),
                adminCredentials);
        }

        /// <summary>
        /// Round trip: data stored under a key must be read back unchanged by
        /// TryGetOrderExternalDataByKey, given the order id and the same key.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void GetOpenOrderExternalDataByKey()
        {
            order = CreateOrder();
            var expectedData = "Data";
            var key = "Key";
            operationService.AddOrderExternalData(key, expectedData, operationService.GetOrderById(order.Id),
                adminCredentials);
            var actualData = operationService.TryGetOrderExternalDataByKey(order.Id, key);
            Assert.AreEqual(expectedData, actualData);
        }

        /// <summary>
        /// Marked Ignore, so NUnit skips it. It pays the order with an external payment of 100,
        /// closes it with PayOrder, and then adds external data to the closed order.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [Ignore("")]
        public void ChangeExternalDataInCloseOrder()
        {
            order = CreateOrder();
            IOrderGuestItem guest = order.Guests.Single();
            IProduct product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            IPaymentType paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);
            operationService.AddOrderProductItem(decimal.One, product, order, guest, null, adminCredentials);
            // The 100 matches the FullSum that DeleteOrderItemProduct expects after one unit of
            // the same product.
            operationService.AddExternalPaymentItem(100, true, null, paymentType,
                operationService.GetOrderById(order.Id), adminCredentials);
            operationService.PayOrder(adminCredentials, operationService.GetOrderById(order.Id));
            operationService.AddOrderExternalData("Key", "Data", operationService.GetOrderById(order.Id),
                adminCredentials);
        }

        /// <summary>
        /// Skipped like the test above. It expects an empty key to be rejected with
        /// ArgumentOutOfRangeException on a paid order.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [Ignore("")]
        public void ChangeExternalDataInCloseOrderInvalidKey()
        {
            order = CreateOrder();
            IOrderGuestItem guest = order.Guests.Single();
            IProduct product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            IPaymentType paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);
            operationService.AddOrderProductItem(decimal.One, product, order, guest, null, adminCredentials);
            operationService.AddExternalPaymentItem(100, true, null, paymentType,
                operationService.GetOrderById(order.Id), adminCredentials);
            operationService.PayOrder(adminCredentials, operationService.GetOrderById(order.Id));
            Assert.Throws<ArgumentOutOfRangeException>(
                () =>
                    operationService.AddOrderExternalData("", "Data", operationService.GetOrderById(order.Id),
                        adminCredentials));
        }

        /// <summary>
        /// Skipped. It is the round trip of external data stored on a paid order and read back by
        /// key.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [Ignore("")]
        public void GetCloseOrderExternalDataByKey()
        {
            order = CreateOrder();
            var expectedData = "Data";
            var key = "Key";
            IOrderGuestItem guest = order.Guests.Single();
            IProduct product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            IPaymentType paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);
            operationService.AddOrderProductItem(decimal.One, product, order, guest, null, adminCredentials);
            operationService.AddExternalPaymentItem(100, true, null, paymentType,
                operationService.GetOrderById(order.Id), adminCredentials);
            operationService.PayOrder(adminCredentials, operationService.GetOrderById(order.Id));
            operationService.AddOrderExternalData(key, expectedData, operationService.GetOrderById(order.Id),
                adminCredentials);
            var actualData = operationService.TryGetOrderExternalDataByKey(order.Id, key);
            Assert.AreEqual(expectedData, actualData);
        }

        /// <summary>
        /// Two cases: a 257-character key with 100 characters of data, and a 255-character key with
        /// 32001 characters of data. In each case only one field is long, and both must throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCase(257, 100)]
        [TestCase(255, 32001)]
        public void ChangeExternalDataInOpenOrderInvalidLengthFields(int lengthKey, int lengthData)
        {
            order = CreateOrder();
            var guest = order.Guests.Single();
            string randomStringKey = RandomString(lengthKey);
            string randomStringData = RandomString(lengthData);
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            operationService.AddOrderProductItem(decimal.One, product, order, guest, null, adminCredentials);
            Assert.Throws<ArgumentOutOfRangeException>(
                () =>
                    operationService.AddOrderExternalData(randomStringKey, randomStringData,
                        operationService.GetOrderById(order.Id), adminCredentials));
        }

        /// <summary>
        /// Skipped counterpart of the test above, run on a paid order. Here the strings are built
        /// before the order is created.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [Ignore("")]
        [TestCase(257, 100)]
        [TestCase(255, 32001)]
        public void ChangeExternalDataInCloseOrderInvalidLengthFields(int lengthKey, int lengthData)
        {
            string randomStringKey = RandomString(lengthKey);
            string randomStringData = RandomString(lengthData);
            order = CreateOrder();
            IOrderGuestItem guest = order.Guests.Single();
            IProduct product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            IPaymentType paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);
            operationService.AddOrderProductItem(decimal.One, product, order, guest, null, adminCredentials);
            operationService.AddExternalPaymentItem(100, true, null, paymentType,
                operationService.GetOrderById(order.Id), adminCredentials);
            operationService.PayOrder(adminCredentials, operationService.GetOrderById(order.Id));
            Assert.Throws<ArgumentOutOfRangeException>(
                () =>
                    operationService.AddOrderExternalData(randomStringKey, randomStringData,
                        operationService.GetOrderById(order.Id), adminCredentials));
        }

        /// <summary>
        /// An item id of Guid.Empty must be refused with ArgumentOutOfRangeException. The amount
        /// 117/100 is 1.17, which is valid on its own.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void AddOrderProductItemWithEmptyGuid()
        {
            order = CreateOrder();
            IOrderGuestItem guest = order.Guests.Single();
            IProduct product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            Assert.Throws<ArgumentOutOfRangeException>(
                () =>
                    operationService.AddOrderProductItem(Guid.Empty, new decimal(117) / 100, product, order, guest, null,
                        adminCredentials));
        }
        #region Help methods

        /// <summary>
        /// Creates an order with one guest on a random table of section "Бар", submits it as admin,
        /// and returns the submitted order. Callers use order.Guests.Single(), which depends on
        /// there being exactly that one guest.
        /// </summary>
        private IOrder CreateOrder()
        {
            // GetRandom may pick any table of the section, so different runs can land on different
            // tables.
            var table =
                operationService.GetRestaurantSections()
                    .Where(section => section.Name == "Бар")
                    .SelectMany(section => section.Tables).GetRandom();
            var editSession = operationService.CreateEditSession();
            var orderStub = editSession.CreateOrder(table);
            // Null is passed as the first argument. The added guest is the one that later tests
            // attach items to.
            editSession.AddOrderGuest(null, orderStub);
            var submittedEntities = operationService.SubmitChanges(adminCredentials, editSession);
            return submittedEntities.Get(orderStub);
        }

        /// <summary>
        /// Builds n characters whose codes come from random.Next(0, 9), so each character has a
        /// code from 0 to 8, since the upper bound is exclusive. The callers use the result only
        /// for its length.
        /// </summary>
        private static string RandomString(int n)
        {
            var random = new Random();
            return new string(Enumerable.Range(0, n).Select(_ => (char)random.Next(0, 9)).ToArray());
        }

        /// <summary>
        /// Case source for CheckTaxPercent_Products. It yields three product ids, each paired with
        /// the percent the environment is expected to hold. The pair order must match the test's
        /// parameters, and a null percent leads to a null expectation.
        /// </summary>
        private static IEnumerable ProductsWithTaxPercents()
        {
            yield return new TestCaseData(EnvironmentSpecificValues.SausageId, EnvironmentSpecificValues.SausageTaxPercent);
            yield return new TestCaseData(EnvironmentSpecificValues.Nds10ProductId,
                EnvironmentSpecificValues.Nds10ProductTaxPercent);
            yield return new TestCaseData(EnvironmentSpecificValues.Nds20ProductId,
                EnvironmentSpecificValues.Nds20ProductTaxPercent);
        }

        /// <summary>
        /// Case source for CheckTaxPercent_Modifiers. It yields two modifier ids, each with its
        /// expected percent, in the order the test's parameters take them.
        /// </summary>
        private static IEnumerable ModifiersWithTaxPercents()
        {
            yield return new TestCaseData(EnvironmentSpecificValues.ModifierFromBarSectionId,
                EnvironmentSpecificValues.ModifierFromBarSectionTaxPercent);
            yield return new TestCaseData(EnvironmentSpecificValues.ModifierWithNdsId,
                EnvironmentSpecificValues.ModifierWithNdsTaxPercent);
        }

        /// <summary>
        /// Case source for CheckTaxPercent_Services. It yields two time-pay services, one with
        /// autoprint and one without, each with its expected percent.
        /// </summary>
        private static IEnumerable ServicesWithTaxPercents()
        {
            yield return new TestCaseData(EnvironmentSpecificValues.TimePayServiceWithAutoprintId,
                EnvironmentSpecificValues.TimePayServiceWithAutoprintTaxPercent);
            yield return new TestCaseData(EnvironmentSpecificValues.TimePayServiceId,
                EnvironmentSpecificValues.TimePayServiceTaxPercent);
        }

        /// <summary>
        /// Case source for CheckTaxPercent_Compounds. It yields two pizza products, each paired
        /// with the percent that both of its components are expected to carry.
        /// </summary>
        private static IEnumerable CompoundsWithTaxPercents()
        {
            yield return new TestCaseData(EnvironmentSpecificValues.VegetarianPizzaId,
                EnvironmentSpecificValues.VegetarianPizzaTaxPercent);
            yield return new TestCaseData(EnvironmentSpecificValues.MeatPizzaId,
                EnvironmentSpecificValues.MeatPizzaTaxPercent);
        }
        #endregion
    }
}
