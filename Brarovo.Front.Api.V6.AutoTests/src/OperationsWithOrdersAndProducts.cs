/*
 * Runs environment-specific NUnit tests against the operation service for adding, changing,
 * splitting and deleting order items, bill cheques, multi-table orders, tax percents, external
 * order data, open prices and price categories. SetUp authenticates four users by PIN and keeps
 * their credentials in fields, and most tests then build a fresh order through CreateOrder, which
 * submits an edit session under admin credentials and returns an order holding one guest. Before
 * each further operation a test usually re-reads the order with GetOrderById, so the service
 * receives the order as it stands after the previous step. Parameterised tests take their cases
 * from the static arrays and iterator methods below, which NUnit finds by name through
 * TestCaseSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.Extensions;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Api.Exceptions;
using NUnit.Framework;

namespace Brarovo.Front.Api.V6.AutoTests.Operations
{
	/// <summary>
	/// Every test carries the EnvironmentSpecific category and relies on data that exists only in
	/// the target environment: product ids from EnvironmentSpecificValues, restaurant sections and
	/// table numbers, price categories, order and removal types. Tests create orders, and only
	/// CreateOrders_TheSameTable_UserWithPermission deletes what it created.
	/// </summary>
	[TestFixture]
	public sealed class OperationsWithOrdersAndProducts : TestFixtureBase
	{
		/// <summary>
		/// Amounts that AddOrderProductItem_WrongAmount expects AddOrderProductItem to reject with
		/// ConstraintViolationException. Read together with CorrectProductAmounts, the two arrays
		/// describe the rule the service is expected to enforce: an amount is valid only if it is
		/// greater than zero, has at most three digits after the point and is below 1000. For
		/// example, 999.999 passes, while 999.9999 (four decimals) and 1000 (not below 1000) fail.
		/// </summary>
		private static readonly decimal[] WrongProductAmounts = new[]
		{
			0m,       // (0.000) wrong, because zero value
			-0.001m,  // wrong, because negative value
			0.0001m,  // wrong, because amount of digits after the point equals to 4
			123.12345m, // wrong, because amount of digits after the point equals to 5
			999.9999m, // wrong, because amount  of digits after the point equals to 4
			1000m      // wrong, because most significant digit is 1000
		};

		/// <summary>
		/// Amounts the service is expected to accept. The array is shared by AddOrderProductItem,
		/// ChangeOrderCookingItemAmount and ChangeOrderCookingItemAmount_NotTimePayService, so any
		/// value added here has to pass all three operations. 0.001 is the smallest accepted step,
		/// and 999.999 is the largest value that still has three decimals.
		/// </summary>
		private static readonly decimal[] CorrectProductAmounts = new[]
		{
			0.001m, // correct,early wrong, because zero value before the point and non zero digits after the point
			1m,       // correct, because correct value
			123.45m,  // correct, because correct value
			999.999m // correct, because correct value
		};

		/// <summary>
		/// Resolved once per test in SetUp from ServiceProvider.Instance. Every service call in the
		/// fixture goes through it.
		/// </summary>
		private IOperationService operationService;
		/// <summary>
		/// Admin credentials are used for most operations, and CreateOrder always submits with
		/// them. The tests therefore depend on this user holding every permission they exercise,
		/// including placing a second order on an occupied table.
		/// </summary>
		private ICredentials adminCredentials;
		/// <summary>
		/// Manager credentials serve two purposes: they are expected to succeed in BillChequeOrder
		/// and when changing an item amount, and they are expected to fail with
		/// PermissionDeniedException when creating several orders on the same table.
		/// </summary>
		private ICredentials managerCredentials;
		/// <summary>
		/// A second manager, used only to add items, change amounts and delete an item. This shows
		/// that those operations do not require admin rights.
		/// </summary>
		private ICredentials manager2Credentials;
	    /// <summary>
	    /// Used only by CheckPermissionFotChangePriceCategoryToOrder, which expects this user to
	    /// lack the permission to change a price category.
	    /// </summary>
	    private ICredentials waiter21Credentials;
        /// <summary>
        /// Holds the order created by the current test. Each test assigns a new value, so nothing
        /// stored here carries over between tests.
        /// </summary>
        private IOrder order;
        private IUser waiter;

		/// <summary>
		/// Runs before each test, so every test starts with fresh credentials. If any PIN fails to
		/// authenticate, the whole fixture fails before reaching its assertions.
		/// </summary>
		protected override void SetUp()
		{
			operationService = ServiceProvider.Instance.GetService<IOperationService>();
			adminCredentials = operationService.AuthenticateByPin("777");
			managerCredentials = operationService.AuthenticateByPin("444");
			manager2Credentials = operationService.AuthenticateByPin("333");
            waiter21Credentials = operationService.AuthenticateByPin("9529");
		}

	    [Test]
		[Category(TestCategories.EnvironmentSpecific)]
		[TestCaseSource("WrongProductAmounts")]
		public void AddOrderProductItem_WrongAmount(decimal amount)
		{
		    // A new Guid is passed as the item id so that id validation cannot be the reason for
		    // the failure. The expected exception then comes only from the amount under test.
		    var itemIdCoffee = Guid.NewGuid();
			order = CreateOrder();
		    var guest1 = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			// The same overload is used as in the positive test, so the only difference between
			// the wrong and the correct cases is the amount value.
			Assert.Throws<ConstraintViolationException>(() => operationService.AddOrderProductItem(itemIdCoffee, amount, product, order, guest1, null, adminCredentials, OrderItemCourse.MainCourse));
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		[TestCaseSource("CorrectProductAmounts")]
		public void AddOrderProductItem(decimal amount)
		{
			// The caller chooses the item id, and the test asserts that the created item keeps it.
			// This overload therefore lets the client decide the identity of the item.
			var itemId = Guid.NewGuid();
			order = CreateOrder();
		    var guest1 = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			// The expected cost is computed as the unit price times the amount, with no rounding.
			// For example, a price of 250 and an amount of 123.45 give 30862.5. If the service
			// rounded the cost to fewer decimals, the 0.001 and 123.45 cases would fail.
			var sausagePrice = product.Price*amount;
			// manager2Credentials are used here, unlike the wrong-amount test. A pass therefore
			// also shows that this user may add items.
			var orderProductItem = operationService.AddOrderProductItem(itemId, amount, product, order, guest1, null, manager2Credentials, OrderItemCourse.MainCourse);
			Assert.AreEqual(itemId, orderProductItem.Id);
			Assert.AreEqual(amount, orderProductItem.Amount);
			Assert.AreEqual(product, orderProductItem.Product);
			Assert.AreEqual(guest1, orderProductItem.Guest);
			Assert.AreEqual(sausagePrice, orderProductItem.Cost);
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddOrderProductItem_ProductIsNotOnSale()
		{
			// The value is passed as the item id despite its name. The product actually comes from
			// DishIsNotOnSaleId.
			var productId = Guid.NewGuid();
			order = CreateOrder();
		    var guest1 = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.DishIsNotOnSaleId);
			// A product that is configured as not on sale is expected to be rejected with
			// ConstraintViolationException, not with a more specific exception type.
			Assert.Throws<ConstraintViolationException>(() => operationService.AddOrderProductItem(productId, Decimal.One, product, order, guest1, null, adminCredentials, OrderItemCourse.MainCourse));
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddOrderProductItem_InactiveProduct()
		{
			var productId = Guid.NewGuid();
			order = CreateOrder();
		    var guest1 = order.Guests.Single();
			// DeletedDishId points to a product that is expected to be inactive. The service must
			// still return it from GetProductById, but it must refuse to add it to an order.
			var product = operationService.GetProductById(EnvironmentSpecificValues.DeletedDishId);
			// The order is re-read here instead of passing the field directly. The expected
			// failure is CannotAddInactiveProductException, a narrower type than the
			// ConstraintViolationException used for products that are not on sale.
			Assert.Throws<CannotAddInactiveProductException>(() => operationService.AddOrderProductItem(productId, Decimal.One, product, operationService.GetOrderById(order.Id), guest1, null, adminCredentials, OrderItemCourse.MainCourse));
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddOrderProductItem_BillChequeOrder()
		{
			order = CreateOrder();
			var guest1 = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
            var productSecond = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
            // The overload without an id lets the service generate the item id.
            var orderItemProduct = operationService.AddOrderProductItem(Decimal.One, product, order, guest1, null, adminCredentials, OrderItemCourse.MainCourse);
            // Items have to be printed before a bill cheque can be printed:
            // BillChequeOrder_NotPrintedProducts shows that PrintBillCheque fails while any item
            // is unprinted. This step therefore has to come before the next line.
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new[] { orderItemProduct });
			operationService.PrintBillCheque(adminCredentials, operationService.GetOrderById(order.Id), PrinterSelectionMode.Cheque);
            // Once the bill cheque is printed, the order is expected to refuse new items. The
            // second product, the sandwich, is used only for this rejected add.
            Assert.Throws<ConstraintViolationException>(() => operationService.AddOrderProductItem(Decimal.One, productSecond, operationService.GetOrderById(order.Id), guest1, null, adminCredentials, OrderItemCourse.MainCourse));
        }

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddOrderProductItem_ProductIsRate()
		{
			order = CreateOrder();
		    var guest1 = order.Guests.Single();
			// A product of the rate kind cannot be added through AddOrderProductItem, and the
			// service reports this as ConstraintViolationException.
			var rate = operationService.GetProductById(EnvironmentSpecificValues.RateId);
			Assert.Throws<ConstraintViolationException>(() => operationService.AddOrderProductItem(Decimal.One, rate, order, guest1, null, adminCredentials, OrderItemCourse.MainCourse));
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void BillChequeOrder()
		{
			var itemId = Guid.NewGuid();
			order = CreateOrder();
		    var guest1 = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
			var orderItemProduct = operationService.AddOrderProductItem(itemId, 1.7m, product, order, guest1, null, managerCredentials, OrderItemCourse.MainCourse);
            operationService.PrintOrderItems(managerCredentials, operationService.GetOrderById(order.Id), new[] { orderItemProduct });
			operationService.PrintBillCheque(managerCredentials, operationService.GetOrderById(order.Id), PrinterSelectionMode.Cheque);
			Assert.AreEqual(itemId, orderItemProduct.Id);
			Assert.AreEqual(1.7m, orderItemProduct.Amount);
			// Printing the bill cheque moves the order to OrderStatus.Bill. Each assertion
			// re-reads the order, so the check is against the service's state, not against the
			// objects returned earlier.
			Assert.AreEqual(OrderStatus.Bill, operationService.GetOrderById(order.Id).Status);
			// The item is looked up by id in the re-read order. Single throws if the item is
			// missing or appears twice, which also checks that the bill cheque did not duplicate
			// or drop items.
			Assert.AreEqual(OrderItemStatus.Printed, operationService.GetOrderById(order.Id).Items.Single(p => p.Id == orderItemProduct.Id).Status);
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void BillChequeOrder_EmptyOrder()
		{
			order = CreateOrder();
			// An order with no items cannot receive a bill cheque, so the service refuses to print
			// one.
			Assert.Throws<ConstraintViolationException>(() => operationService.PrintBillCheque(adminCredentials, order, PrinterSelectionMode.Cheque));
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void BillChequeOrder_NotPrintedProducts()
		{
			order = CreateOrder();
			var guest1 = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
			var product1 = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderItemProduct = operationService.AddOrderProductItem(Decimal.One, product, order, guest1, null, adminCredentials, OrderItemCourse.MainCourse);
			// The second item is added but deliberately not printed. Only orderItemProduct is
			// passed to PrintOrderItems on the next line.
			operationService.AddOrderProductItem(Decimal.One, product1, operationService.GetOrderById(order.Id), guest1, null, adminCredentials, OrderItemCourse.MainCourse);
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new[] { orderItemProduct });
			// One unprinted item is enough to block the bill cheque, even though another item in
			// the order is printed.
			Assert.Throws<ConstraintViolationException>(() => operationService.PrintBillCheque(adminCredentials, operationService.GetOrderById(order.Id), PrinterSelectionMode.Cheque));
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		[TestCaseSource("CorrectProductAmounts")]
		public void ChangeOrderCookingItemAmount(decimal newAmount)
		{
			var productId1 = Guid.NewGuid();
			order = CreateOrder();
		    var guest1 = order.Guests.Single();
			var sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			// The item starts at amount 1, and each case changes it to a value from
			// CorrectProductAmounts. When the case is 1 the amount stays the same, and the service
			// is expected to accept that as well.
			var orderItemProduct = operationService.AddOrderProductItem(productId1, 1m, sausage, order, guest1, null, adminCredentials, OrderItemCourse.MainCourse);
            // The item is added with admin credentials but changed with managerCredentials. This
            // checks that a manager may change the amount of an item someone else added.
            operationService.ChangeOrderCookingItemAmount(newAmount, orderItemProduct, operationService.GetOrderById(order.Id), managerCredentials);
		    var orderItemProduct1 =
		        (IOrderProductItem) operationService.GetOrderById(order.Id).Items.Single(p => p.Id == orderItemProduct.Id);
            // Id, product and guest are compared with the values from before the change. Changing
            // the amount must update that one field in place and must not replace the item with a
            // new one.
            Assert.AreEqual(orderItemProduct.Id, orderItemProduct1.Id);
			Assert.AreEqual(orderItemProduct.Product, orderItemProduct1.Product);
			Assert.AreEqual(orderItemProduct.Guest, orderItemProduct1.Guest);
			Assert.AreEqual(newAmount, orderItemProduct1.Amount);
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void ChangeOrderCookingItemAmount_BillChequeOrder()
		{
			order = CreateOrder();
			var guest1 = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderItemProduct = operationService.AddOrderProductItem(1m, product, order, guest1, null, adminCredentials, OrderItemCourse.MainCourse);
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderProductItem> { orderItemProduct });
            operationService.PrintBillCheque(adminCredentials, operationService.GetOrderById(order.Id), PrinterSelectionMode.Cheque);
			Assert.Throws<ConstraintViolationException>(() => operationService.ChangeOrderCookingItemAmount(2m, orderItemProduct, operationService.GetOrderById(order.Id), adminCredentials));
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void ChangeOrderCookingItemAmount_CoockingProductsStarted()
		{
			order = CreateOrder();
			var guest1 = order.Guests.Single();
			var sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderItemProduct = operationService.AddOrderProductItem(1m, sausage, order, guest1, null, adminCredentials, OrderItemCourse.MainCourse);
			operationService.ChangeOrderCookingItemCourse(OrderItemCourse.SecondCourse, orderItemProduct, operationService.GetOrderById(order.Id), adminCredentials);
			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderProductItem> { orderItemProduct });
			// Starting cooking takes the same object typed as IOrderCookingItem. Once cooking has
			// started, the amount is expected to be frozen, so the change on the next line must
			// throw.
			operationService.StartProductsCooking(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderCookingItem> { orderItemProduct });
			Assert.Throws<ConstraintViolationException>(() => operationService.ChangeOrderCookingItemAmount(2m, orderItemProduct, operationService.GetOrderById(order.Id), adminCredentials));
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		[TestCaseSource("CorrectProductAmounts")]
		public void ChangeOrderCookingItemAmount_NotTimePayService(decimal newAmount)
		{
			var productServiceId1 = Guid.NewGuid();
			order = CreateOrder();
		    var guest1 = order.Guests.Single();
            // Billiards is used as a service product that is not billed by time. The test shows
            // that its amount can be changed like a dish's amount, with the same
            // CorrectProductAmounts cases.
            var billiards = operationService.GetProductById(EnvironmentSpecificValues.BilliardsId);
            // The service product is added through AddOrderProductItem, not through
            // AddOrderServiceItem, which CheckTaxPercent_Services uses for time-paid services.
            var orderItemService = operationService.AddOrderProductItem(productServiceId1, Decimal.One, billiards, order, guest1, null, manager2Credentials, OrderItemCourse.MainCourse);
            operationService.ChangeOrderCookingItemAmount(newAmount, orderItemService, operationService.GetOrderById(order.Id), manager2Credentials);
		    var orderItemProduct1 =
		        (IOrderProductItem) operationService.GetOrderById(order.Id).Items.Single(p => p.Id == orderItemService.Id);
            Assert.AreEqual(orderItemService.Id, orderItemProduct1.Id);
			Assert.AreEqual(orderItemService.Product, orderItemProduct1.Product);
			Assert.AreEqual(orderItemService.Guest, orderItemProduct1.Guest);
			Assert.AreEqual(newAmount, orderItemProduct1.Amount);
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void DeleteOrderItemProduct()
		{
			var productId1 = Guid.NewGuid();
			order = CreateOrder();
		    var guest1 = order.Guests.Single();
			var sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var orderItemProduct = operationService.AddOrderProductItem(productId1, Decimal.One, sausage, order, guest1, null, manager2Credentials, OrderItemCourse.MainCourse);
			// The expected sum is a fixed number, so it holds only while the sausage price in the
			// environment matches it.
			Assert.AreEqual(100, operationService.GetOrderById(order.Id).FullSum);
            // Deleting an item that has not been printed needs no reason or write-off options.
            // Compare DeletePrintedOrderItem, used later for printed items.
            operationService.DeleteOrderItem(operationService.GetOrderById(order.Id), orderItemProduct, manager2Credentials);
			// After the only item is deleted, FullSum of the re-read order must fall back to 0.
			Assert.AreEqual(0, operationService.GetOrderById(order.Id).FullSum);
			Assert.IsEmpty(order.Items);
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void DeleteOrderItemProduct_BillChequeOrder()
		{
			order = CreateOrder();
			var guest1 = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
			var orderItemProduct = operationService.AddOrderProductItem(Decimal.One, product, order, guest1, null, adminCredentials, OrderItemCourse.MainCourse);
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new[] { orderItemProduct });
			operationService.PrintBillCheque(adminCredentials, operationService.GetOrderById(order.Id), PrinterSelectionMode.Cheque);
			// Once the bill cheque is printed, items can no longer be deleted through
			// DeleteOrderItem.
			Assert.Throws<ConstraintViolationException>(() => operationService.DeleteOrderItem(operationService.GetOrderById(order.Id), orderItemProduct, adminCredentials));
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void DeleteOrderItemProduct_CookingProductsStarted()
		{
			order = CreateOrder();
			var guest1 = order.Guests.Single();
			var sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderItemProduct = operationService.AddOrderProductItem(Decimal.One, sausage, order, guest1, null, adminCredentials, OrderItemCourse.MainCourse);
			// The same setup is used as in ChangeOrderCookingItemAmount_CoockingProductsStarted:
			// change the course, print, then start cooking. Only the final operation differs
			// between the two tests.
			operationService.ChangeOrderCookingItemCourse(OrderItemCourse.SecondCourse, orderItemProduct, operationService.GetOrderById(order.Id), adminCredentials);
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderProductItem> { orderItemProduct });
			operationService.StartProductsCooking(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderCookingItem> { orderItemProduct });
			// An item whose cooking has started cannot be deleted through DeleteOrderItem.
			Assert.Throws<ConstraintViolationException>(() => operationService.DeleteOrderItem(operationService.GetOrderById(order.Id) , orderItemProduct, adminCredentials));
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void CreateOrders_TheSameTable_UserWithPermission()
		{
			// Single makes the test fail if the section named "Зал" does not have exactly one
			// table numbered 20. The table is looked up by section name and number, not by id.
			var table20 = operationService.GetRestaurantSections()
				.Where(section => section.Name == "Зал")
				.SelectMany(section => section.Tables)
				.Single(t => t.Number == 20);
			// Both orders are built in one edit session and sent in one SubmitChanges. The stubs
			// returned by CreateOrder are resolved to real orders only through the submitted
			// entities.
			var editSession = operationService.CreateEditSession();
			var orderFSir1 = editSession.CreateOrder(table20);
		    // Each order gets a guest before submission. With a null first argument, the guest
		    // carries no extra data.
		    editSession.AddOrderGuest(null, orderFSir1);
			var orderFSir2 = editSession.CreateOrder(table20);
		    editSession.AddOrderGuest(null, orderFSir2);
			// Admin may place two orders on the same table in one submission.
			var submittedEntities = operationService.SubmitChanges(adminCredentials, editSession);
			// These orders land on a fixed table and not a random one, so they are deleted to
			// leave table 20 as it was. Both are resolved through the submission result.
			operationService.DeleteOrder(adminCredentials, submittedEntities.Get(orderFSir1));
			operationService.DeleteOrder(adminCredentials, submittedEntities.Get(orderFSir2));
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void CreateOrders_TheSameTable_UserWithoutPermission()
		{
			var table20 = operationService.GetRestaurantSections()
				.Where(section => section.Name == "Зал")
				.SelectMany(section => section.Tables)
				.Single(t => t.Number == 20);
			var editSession = operationService.CreateEditSession();
			var orderFSir1 = editSession.CreateOrder(table20);
            editSession.AddOrderGuest(null, orderFSir1);
			var orderFSir2 = editSession.CreateOrder(table20);
			editSession.AddOrderGuest(null, orderFSir2);
			// The same two-order submission under managerCredentials is expected to fail inside
			// SubmitChanges with PermissionDeniedException, before Get is ever reached. Nothing is
			// created, so nothing is deleted.
			Assert.Throws<PermissionDeniedException>(() => operationService.SubmitChanges(managerCredentials, editSession).Get(orderFSir1));
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void CreateOrder_MultipleTables()
		{
			// Tables 38 and 39 of the section named "Веранда" are looked up one at a time, and
			// each lookup re-reads the section list.
			var table38 = operationService.GetRestaurantSections()
				.Where(section => section.Name == "Веранда")
				.SelectMany(section => section.Tables)
				.Single(t => t.Number == 38);
			var table39 = operationService.GetRestaurantSections()
				.Where(section => section.Name == "Веранда")
				.SelectMany(section => section.Tables)
				.Single(t => t.Number == 39);
			var editSession = operationService.CreateEditSession();
		    // The list overload creates one order spanning several tables. Its second argument is
		    // null.
		    var orderStub = editSession.CreateOrder(new List<ITable> { table38, table39}, null);
		    editSession.AddOrderGuest(null, orderStub);
			// The submission result is not resolved, so the test only checks that a multi-table
			// order from one section is accepted. The created order is left in place.
			operationService.SubmitChanges(adminCredentials, editSession);
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void CreateOrder_MultipleTables_OneTableIsNull()
		{
			// The variable name is reused, but this lookup takes the table numbered 40.
			var table38 = operationService.GetRestaurantSections()
				.Where(section => section.Name == "Веранда")
				.SelectMany(section => section.Tables)
				.Single(t => t.Number == 40);
			var editSession = operationService.CreateEditSession();
			// A null entry in the table list is accepted by the edit session, and the failure is
			// expected only at SubmitChanges.
			var orderStub = editSession.CreateOrder(new List<ITable> { table38, null }, null);
            editSession.AddOrderGuest(null, orderStub);
			// A null table is reported as ArgumentException at submission time, not when the stub
			// is built.
			Assert.Throws<ArgumentException>(() => operationService.SubmitChanges(adminCredentials, editSession));
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void CreateOrder_MultipleTables_DuplicateTable()
		{
			var table38 = operationService.GetRestaurantSections()
				.Where(section => section.Name == "Веранда")
				.SelectMany(section => section.Tables)
				.Single(t => t.Number == 40);
			var editSession = operationService.CreateEditSession();
			// The same table is listed twice. As with the null entry, the duplicate is detected
			// only at submission and reported as ArgumentException.
			var orderStub = editSession.CreateOrder(new List<ITable> { table38, table38 }, null);
            editSession.AddOrderGuest(null, orderStub);
			Assert.Throws<ArgumentException>(() => operationService.SubmitChanges(adminCredentials, editSession));
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void CreateOrder_MultipleTables_DifferentSections()
		{
			// One random table is picked from each of two sections. Whichever tables are drawn,
			// the tables of the order span two sections.
			var table1 = operationService.GetRestaurantSections()
				.Where(section => section.Name == "Веранда")
				.SelectMany(section => section.Tables)
				.GetRandom();
			var table2 = operationService.GetRestaurantSections()
				.Where(section => section.Name == "Зал")
				.SelectMany(section => section.Tables)
				.GetRandom();
			var editSession = operationService.CreateEditSession();
            var orderStub = editSession.CreateOrder(new List<ITable> { table1, table2 }, null);
            editSession.AddOrderGuest(null, orderStub);
			// Tables from different sections break a business rule, so the failure is
			// ConstraintViolationException and not ArgumentException.
			Assert.Throws<ConstraintViolationException>(() => operationService.SubmitChanges(adminCredentials, editSession));
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void CreateOrder_MultipleTables_UserWithoutPermission()
		{
			var table38 = operationService.GetRestaurantSections()
				.Where(section => section.Name == "Веранда")
				.SelectMany(section => section.Tables)
				.Single(t => t.Number == 40);
			var table39 = operationService.GetRestaurantSections()
				.Where(section => section.Name == "Веранда")
				.SelectMany(section => section.Tables)
				.Single(t => t.Number == 41);
			var editSession = operationService.CreateEditSession();
			var orderFirstStub = editSession.CreateOrder(table38);
            editSession.AddOrderGuest(null, orderFirstStub);
			var orderSecondStub = editSession.CreateOrder(new List<ITable> { table38, table39 }, null);
            editSession.AddOrderGuest(null, orderSecondStub);
			// A manager is denied this combination, matching
			// CreateOrders_TheSameTable_UserWithoutPermission.
			Assert.Throws<PermissionDeniedException>(() => operationService.SubmitChanges(managerCredentials, editSession).Get(orderFirstStub));
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		[TestCaseSource("ProductsWithTaxPercents")]
		public void CheckTaxPercent_Products(Guid productId, decimal? productTaxPercent)
		{
            // Each case first checks that the catalogue product carries the expected TaxPercent.
            // An error in the environment data then shows up here, before any order is involved.
            var product = operationService.GetProductById(productId);
            Assert.AreEqual(productTaxPercent, product.TaxPercent);
			//Check order
            order = CreateOrder();
		    var guest1 = order.Guests.Single();
            // This constructor takes the low, middle and high 32-bit parts, a sign flag and a
            // scale. 15 with scale 1 gives 15 / 10^1 = 1.5. The amount is fractional but has at
            // most three decimals.
            var orderProduct = operationService.AddOrderProductItem(new decimal(15, 0, 0, false, 1), product, order, guest1, null, adminCredentials, OrderItemCourse.MainCourse);
            // On an order with the default type, the item inherits the product's tax percent
            // unchanged, including null.
            Assert.AreEqual(productTaxPercent, orderProduct.TaxPercent);
			//Check preferential VAT order
			var orderTypePreferentialVat = operationService.GetOrderTypeById(EnvironmentSpecificValues.PreferentialVatOrderTypeId);
            var orderPreferentialVat = CreateOrder();
			operationService.SetOrderType(orderTypePreferentialVat, orderPreferentialVat, adminCredentials);
		    var preferentialVatGuest = orderPreferentialVat.Guests.Single();
	        var orderPreferentialVatItem = operationService.AddOrderProductItem(Decimal.One, product, operationService.GetOrderById(orderPreferentialVat.Id), preferentialVatGuest, null, adminCredentials, OrderItemCourse.MainCourse);
            // On an order of the preferential VAT type, every non-null tax percent is expected to
            // become 10, whatever the product's own rate. A product with no tax percent keeps
            // null. For example, a product at any rate other than 10 still shows 10 here, while a
            // null-rated product stays null.
            Assert.AreEqual(productTaxPercent == null ? null : new decimal?(10m), orderPreferentialVatItem.TaxPercent);
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		[TestCaseSource("ModifiersWithTaxPercents")]
		public void CheckTaxPercent_Modifiers(Guid modifierId, decimal? modifierTaxPercent)
		{
			// The modifier is attached to a fixed parent product from Nds10ProductId, so only the
			// modifier's own rate changes between cases.
			var product = operationService.GetProductById(EnvironmentSpecificValues.Nds10ProductId);
			var modifier = operationService.GetProductById(modifierId);
            Assert.AreEqual(modifierTaxPercent, modifier.TaxPercent);
			//Check order
            order = CreateOrder();
		    var guest1 = order.Guests.Single();
            // 117 with scale 2 gives 117 / 10^2 = 1.17, the amount of the parent product.
            var orderProduct = operationService.AddOrderProductItem(new decimal(117, 0, 0, false, 2), product, order, guest1, null, adminCredentials, OrderItemCourse.MainCourse);
			// The modifier amount is 1, and the third argument is null. The order is re-read after
			// the product was added, and the modifier is attached to that product item.
			var orderModifier = operationService.AddOrderModifierItem(1, modifier, null, operationService.GetOrderById(order.Id), orderProduct, adminCredentials);
            Assert.AreEqual(modifierTaxPercent, orderModifier.TaxPercent);
			//Check preferential VAT order
			var orderTypePreferentialVat = operationService.GetOrderTypeById(EnvironmentSpecificValues.PreferentialVatOrderTypeId);
            var orderPreferentialVat = CreateOrder();
			operationService.SetOrderType(orderTypePreferentialVat, orderPreferentialVat, adminCredentials);
		    var preferentialVatGuest = orderPreferentialVat.Guests.Single();
	        var orderPreferentialVatProduct = operationService.AddOrderProductItem(Decimal.One, product, operationService.GetOrderById(orderPreferentialVat.Id), preferentialVatGuest, null, adminCredentials, OrderItemCourse.MainCourse);
			var orderPreferentialVatModifier = operationService.AddOrderModifierItem(1, modifier, null, operationService.GetOrderById(orderPreferentialVat.Id), orderPreferentialVatProduct, adminCredentials);
			// Modifiers follow the same rule as products: on a preferential VAT order a non-null
			// rate becomes 10, and null stays null.
			Assert.AreEqual(modifierTaxPercent == null ? null : new decimal?(10m), orderPreferentialVatModifier.TaxPercent);
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		[TestCaseSource("ServicesWithTaxPercents")]
		public void CheckTaxPercent_Services(Guid serviceId, decimal? serviceTaxPercent)
		{
		    var service1 = operationService.GetProductById(serviceId);
            Assert.AreEqual(serviceTaxPercent, service1.TaxPercent);
			//Check order
            order = CreateOrder();
		    var guest1 = order.Guests.Single();
            // Services are added through AddOrderServiceItem, which takes no amount and no course,
            // unlike AddOrderProductItem.
            var orderService = operationService.AddOrderServiceItem(service1, order, guest1, adminCredentials);
            Assert.AreEqual(serviceTaxPercent, orderService.TaxPercent);
			//Check preferential VAT order
			var orderTypePreferentialVat = operationService.GetOrderTypeById(EnvironmentSpecificValues.PreferentialVatOrderTypeId);
            var orderPreferentialVat = CreateOrder();
			operationService.SetOrderType(orderTypePreferentialVat, orderPreferentialVat, adminCredentials);
		    var preferentialVatGuest = orderPreferentialVat.Guests.Single();
	        var orderPreferentialVatService = operationService.AddOrderServiceItem(service1, operationService.GetOrderById(orderPreferentialVat.Id), preferentialVatGuest, adminCredentials);
			// The preferential VAT rule applies to services in the same way, including the
			// time-paid services with and without autoprint listed in ServicesWithTaxPercents.
			Assert.AreEqual(serviceTaxPercent == null ? null : new decimal?(10m), orderPreferentialVatService.TaxPercent);
		}
	    
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		[TestCaseSource("CompoundsWithTaxPercents")]
		public void CheckTaxPercent_Compounds(Guid compoundId, decimal? compoundTaxPercent)
		{
			order = CreateOrder();
            var guest1 = order.Guests.Single();
            var compound = operationService.GetProductById(compoundId);
            // The compound's template supplies the scale for the size lookup and the common group
            // modifiers for the components.
            var template = compound.Template;
			// Single throws unless the template's scale has exactly one size named "Большая". Each
			// lookup below also uses Single, so duplicate or missing names in the environment fail
			// the test during setup.
			var specifiedSize = operationService.GetProductScaleSizes(template.Scale).Single(s => s.Name == "Большая");
            var primaryComponentGroupModifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(template).Single(m => m.ProductGroup.Name == "Тесто");
            var primaryComponent = primaryComponentGroupModifier.Items.Single(m => m.Product.Name == "Тонкое");
            var secondaryComponentGroupModifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(template).Single(m => m.ProductGroup.Name == "Сыр");
            var secondaryComponent = secondaryComponentGroupModifier.Items.Single(m => m.Product.Name == "Стандартный сыр");
            Assert.AreEqual(compoundTaxPercent, compound.TaxPercent);
			//Check compound
			var session = operationService.CreateEditSession();
            var orderCompoundItemStub = session.AddOrderCompoundItem(compound, order, guest1, specifiedSize, OrderItemCourse.MainCourse);
            var primaryComponentStub = session.AddPrimaryComponent(compound, order, orderCompoundItemStub);
            var secondaryComponentStub = session.AddSecondaryComponent(compound, order, orderCompoundItemStub);
            // Each modifier names its product group and is attached to the compound item stub, not
            // to a component stub. This links the chosen dough and cheese to the compound as a
            // whole.
            session.AddOrderModifierItem(1, primaryComponent.Product, primaryComponentGroupModifier.ProductGroup, order, orderCompoundItemStub);
            session.AddOrderModifierItem(1, secondaryComponent.Product, secondaryComponentGroupModifier.ProductGroup, order, orderCompoundItemStub);
            // The submission returns the real entities. The component stubs are resolved through
            // it so their TaxPercent can be read.
            var mealResult = operationService.SubmitChanges(adminCredentials, session);
            var actualPrimaryComponent = mealResult.Get(primaryComponentStub);
            var actualSecondaryComponent = mealResult.Get(secondaryComponentStub);
            // Both components carry the compound's tax percent and not a rate of their own.
            Assert.AreEqual(compoundTaxPercent, actualPrimaryComponent.TaxPercent);
            Assert.AreEqual(compoundTaxPercent, actualSecondaryComponent.TaxPercent);
			//Check preferential VAT order
			var orderPreferentialVat = CreateOrder();
            var guest2 = orderPreferentialVat.Guests.Single();
            var orderTypePreferentialVat = operationService.GetOrderTypeById(EnvironmentSpecificValues.PreferentialVatOrderTypeId);
			var session2 = operationService.CreateEditSession();
            // In this session the order type is set before the compound is added, so one
            // submission carries both the type change and the items that depend on it.
            session2.SetOrderType(orderTypePreferentialVat, orderPreferentialVat);
            var orderCompoundItemStub2 = session2.AddOrderCompoundItem(compound, orderPreferentialVat, guest2, specifiedSize, OrderItemCourse.MainCourse);
            var primaryComponentStub2 = session2.AddPrimaryComponent(compound, orderPreferentialVat, orderCompoundItemStub2);
            var secondaryComponentStub2 = session2.AddSecondaryComponent(compound, orderPreferentialVat, orderCompoundItemStub2);
            session2.AddOrderModifierItem(1, primaryComponent.Product, primaryComponentGroupModifier.ProductGroup, orderPreferentialVat, orderCompoundItemStub2);
            session2.AddOrderModifierItem(1, secondaryComponent.Product, secondaryComponentGroupModifier.ProductGroup, orderPreferentialVat, orderCompoundItemStub2);
            var mealResult2 = operationService.SubmitChanges(adminCredentials, session2);
            var actualPrimaryComponent2 = mealResult2.Get(primaryComponentStub2);
            var actualSecondaryComponent2 = mealResult2.Get(secondaryComponentStub2);
            // On the preferential VAT order both components follow the usual rule: 10 when the
            // compound has a rate, null when it has none.
            Assert.AreEqual(compoundTaxPercent == null ? null : new decimal?(10m), actualPrimaryComponent2.TaxPercent);
            Assert.AreEqual(compoundTaxPercent == null ? null : new decimal?(10m), actualSecondaryComponent2.TaxPercent);
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		[TestCase(998)]
		[TestCase(2)]
		[TestCase(500)]
		[TestCase(0.001)]
		public void SplitOrder(decimal amountSplit)
		{
			// The value is passed as the item id despite its name.
			var productId1Baguette = Guid.NewGuid();
			order = CreateOrder();
		    var guest = order.Guests.Single();
			// The item starts at 999, the largest whole amount below the limit of 1000. Each case
			// splits off part of it and leaves a positive remainder: 998 leaves 1, 0.001 leaves
			// 998.999.
			var orderItemProduct = operationService.AddOrderProductItem(productId1Baguette, 999, 
				operationService.GetProductById(EnvironmentSpecificValues.BaguetteId), order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
			// The split returns the newly created item, and its amount must equal the split
			// amount. The remainder kept by the original item is not checked.
			var splitOrderItemProduct = operationService.SplitOrderCookingItem(amountSplit, operationService.GetOrderById(order.Id), orderItemProduct, adminCredentials);
			Assert.AreEqual(amountSplit, splitOrderItemProduct.Amount);
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void SplitEmptyOrder()
		{
			order = CreateOrder();
			// No split is attempted here. The assertion only shows that taking the last cooking
			// item of a new order throws, because Last() on an empty sequence throws
			// InvalidOperationException.
			Assert.Throws<InvalidOperationException>(() => order.Items.OfType<IOrderCookingItem>().Last());
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		[TestCase(998)]
		[TestCase(2)]
		[TestCase(500)]
		[TestCase(0.001)]
		public void SplitPrintedOrder(decimal amountSplit)
		{
			var productId1Baguette = Guid.NewGuid();
			order = CreateOrder();
		    var guest = order.Guests.Single();
			var orderItemProduct = operationService.AddOrderProductItem(productId1Baguette, 999, 
				operationService.GetProductById(EnvironmentSpecificValues.BaguetteId), order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
            // The cases and amounts are the same as in SplitOrder, with the item printed first.
            // The test passes if the split does not throw, so splitting a printed item is allowed.
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new[] { orderItemProduct });
			operationService.SplitOrderCookingItem(amountSplit, operationService.GetOrderById(order.Id), orderItemProduct, adminCredentials);
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void SplitPrechequeOrder()
		{
			order = CreateOrder();
		    var guest = order.Guests.Single();
			// Splitting off 0.25 from an amount of 2 would be valid by size, so the only reason
			// for the failure is the bill cheque printed beforehand.
			var amountSplit = 0.25m;
			var orderItemProduct = operationService.AddOrderProductItem(Guid.NewGuid(), 2, 
				operationService.GetProductById(EnvironmentSpecificValues.BaguetteId), order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new []{ orderItemProduct });
            operationService.PrintBillCheque(adminCredentials, operationService.GetOrderById(order.Id), PrinterSelectionMode.Cheque);
			// After a bill cheque, the split fails with EntityUsingException rather than the
			// ConstraintViolationException that other post-bill operations raise.
			Assert.Throws<EntityUsingException>(() => operationService.SplitOrderCookingItem(amountSplit, operationService.GetOrderById(order.Id), orderItemProduct, adminCredentials));
		}

        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void SpliteOrder_DeletedDish()
        {
            // The removal type is needed to build WriteoffOptions for deleting a printed item
            // without a write-off.
            var removalType = operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);
            order = CreateOrder();
            var guest = order.Guests.Single();
            var amountSplit = 0.25m;
            var orderItemProduct = operationService.AddOrderProductItem(Guid.NewGuid(), 2, operationService.GetProductById(EnvironmentSpecificValues.BaguetteId), order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new[] { orderItemProduct });
            // A printed item cannot be removed with DeleteOrderItem. DeletePrintedOrderItem takes
            // a reason string, write-off options, the order, the item and the credentials.
            operationService.DeletePrintedOrderItem("Test", WriteoffOptions.WithoutWriteoff(removalType), operationService.GetOrderById(order.Id), orderItemProduct, adminCredentials);
            // The item object still exists in the test but has been deleted in the service, so
            // splitting it is expected to fail with EntityUsingException.
            Assert.Throws<EntityUsingException>(() => operationService.SplitOrderCookingItem(amountSplit, operationService.GetOrderById(order.Id), orderItemProduct, adminCredentials));    
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void SpliteOrder_NullOrder()
		{
			order = CreateOrder();
		    var guest = order.Guests.Single();
			var amountSplit = 0.25m;
			var orderItemProduct = operationService.AddOrderProductItem(Guid.NewGuid(), 2, 
				operationService.GetProductById(EnvironmentSpecificValues.BaguetteId), order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new[] { orderItemProduct });
            // A null order is refused with ArgumentNullException. In this test and the two that
            // follow, the amount and the item are otherwise valid, so only the null argument can
            // cause the failure.
            Assert.Throws<ArgumentNullException>(() => operationService.SplitOrderCookingItem(amountSplit, null, orderItemProduct, adminCredentials));
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void SpliteOrder_NullItem()
		{
			order = CreateOrder();
		    var guest = order.Guests.Single();
			var amountSplit = 0.25m;
			var orderItemProduct = operationService.AddOrderProductItem(Guid.NewGuid(), 2, 
				operationService.GetProductById(EnvironmentSpecificValues.BaguetteId), order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new[] { orderItemProduct });
            // A null item is refused in the same way as a null order.
            Assert.Throws<ArgumentNullException>(() => operationService.SplitOrderCookingItem(amountSplit, operationService.GetOrderById(order.Id), null, adminCredentials));
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void SpliteOrder_NullCredentials()
		{
			order = CreateOrder();
		    var guest = order.Guests.Single();
			var amountSplit = 0.25m;
			var orderItemProduct = operationService.AddOrderProductItem(Guid.NewGuid(), 2, 
				operationService.GetProductById(EnvironmentSpecificValues.BaguetteId), order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new[] { orderItemProduct });
			// Credentials are checked for null as well, with the same exception type as the other
			// two arguments.
			Assert.Throws<ArgumentNullException>(() => operationService.SplitOrderCookingItem(amountSplit, operationService.GetOrderById(order.Id), orderItemProduct, null));
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		[Ignore("Не умеем открывать ЛС через api")]
		public void SpliteDeleteOrder()
		{
			// This test is ignored, and its sequence is not verified by any run. It opens a cafe
			// session, deletes the order, splits an item of the deleted order and then expects
			// CloseCafeSession to fail.
			operationService.OpenCafeSession(adminCredentials);
			order = CreateOrder();
		    var guest = order.Guests.Single();
			var amountSplit = 0.25m;
			var orderItemProduct = operationService.AddOrderProductItem(Guid.NewGuid(), 2, 
				operationService.GetProductById(EnvironmentSpecificValues.BaguetteId), order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
			operationService.DeleteOrder(adminCredentials, order);
			operationService.SplitOrderCookingItem(amountSplit, operationService.GetOrderById(order.Id), orderItemProduct, adminCredentials);
			Assert.Throws<EntityNotFoundException>(() => operationService.CloseCafeSession(adminCredentials));
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void SpliteOrder_ZeroAmount()
		{
			order = CreateOrder();
		    var guest = order.Guests.Single();
			// A zero split amount fails the amount rule with ConstraintViolationException. This is
			// the same rule that rejects a zero amount when an item is added.
			const decimal amountSplit = 0.0m;
			var orderItemProduct = operationService.AddOrderProductItem(Guid.NewGuid(), 2, 
				operationService.GetProductById(EnvironmentSpecificValues.BaguetteId), order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new[] { orderItemProduct });
            Assert.Throws<ConstraintViolationException>(() => operationService.SplitOrderCookingItem(amountSplit, operationService.GetOrderById(order.Id), orderItemProduct, adminCredentials));
		}
        
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		[TestCase(4)]
		[TestCase(2)]
		public void SpliteOrder_AmountSplitBiggerOrderItemProduct (decimal amountSplit)
		{
			order = CreateOrder();
		    var guest = order.Guests.Single();
			var orderItemProduct = operationService.AddOrderProductItem(Guid.NewGuid(), 2, 
				operationService.GetProductById(EnvironmentSpecificValues.BaguetteId), order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new[] { orderItemProduct });
            Assert.Throws<ArgumentOutOfRangeException>(() => operationService.SplitOrderCookingItem(amountSplit, operationService.GetOrderById(order.Id), orderItemProduct, adminCredentials));
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		[TestCase(1000)]
		[TestCase(0)]
		[TestCase(0.0001)]
		[TestCase(-1)]
		public void SplitPrinted(decimal amountSplit)
		{
			order = CreateOrder();
		    var guest = order.Guests.Single();
			var orderItemProduct = operationService.AddOrderProductItem(Guid.NewGuid(), 2, 
				operationService.GetProductById(EnvironmentSpecificValues.BaguetteId), order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new[] { orderItemProduct });
            Assert.Throws<ConstraintViolationException>(() => operationService.SplitOrderCookingItem(amountSplit, operationService.GetOrderById(order.Id), orderItemProduct, adminCredentials));
		}
        
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void ChangeExternalDataInOpenOrder()
		{
			order = CreateOrder();
		    var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			operationService.AddOrderProductItem(Decimal.One, product, order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
            // External data is a key and value pair attached to the order. The test passes if
            // adding it to an open order with one item does not throw.
            operationService.AddOrderExternalData("Key", "Data", operationService.GetOrderById(order.Id), adminCredentials);
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void ChangeExternalDataInOpenOrderInvalidKey()
		{
			order = CreateOrder();
		    var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			operationService.AddOrderProductItem(Decimal.One, product, order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
            // An empty key is refused with ArgumentOutOfRangeException and not
            // ArgumentNullException, so the key is checked by length.
            Assert.Throws<ArgumentOutOfRangeException>(() => operationService.AddOrderExternalData("", "Data", operationService.GetOrderById(order.Id), adminCredentials));
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void ChangeExternalDataInEmptyOpenOrder()
		{
			order = CreateOrder();
			// External data may be attached to an order that has no items.
			operationService.AddOrderExternalData("Key", "Data", operationService.GetOrderById(order.Id), adminCredentials);
		}
        
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void ChangeExternalDataInPrintedOrder()
		{
			order = CreateOrder();
		    var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			operationService.AddOrderProductItem(Decimal.One, product, order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
			// All cooking items of the re-read order are printed. The list is built with OfType,
			// so non-cooking items would be left out.
			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), operationService.GetOrderById(order.Id).Items.OfType<IOrderCookingItem>().ToList());
            // A printed order still accepts external data.
            operationService.AddOrderExternalData("Key", "Data", operationService.GetOrderById(order.Id), adminCredentials);
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void ChangeExternalDataInBillOrder()
		{
			order = CreateOrder();
		    var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			operationService.AddOrderProductItem(Decimal.One, product, order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), operationService.GetOrderById(order.Id).Items.OfType<IOrderCookingItem>().ToList());
			// An order in bill state still accepts external data. The third argument of BillOrder
			// is passed as given.
			operationService.BillOrder(adminCredentials, operationService.GetOrderById(order.Id), 30);
            operationService.AddOrderExternalData("Key", "Data", operationService.GetOrderById(order.Id), adminCredentials);
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void GetOpenOrderExternalDataByKey()
		{
			order = CreateOrder();
			const string data = "Data";
			const string key = "Key";
            operationService.AddOrderExternalData(key, data, operationService.GetOrderById(order.Id), adminCredentials);
            // The value is read back by order id and key, without fetching the order, and must
            // equal the stored string.
            var actData = operationService.TryGetOrderExternalDataByKey(order.Id, key);
			Assert.AreEqual(data, actData);
		}

		[Test]
		[Ignore("")]
		[Category(TestCategories.EnvironmentSpecific)]
		public void ChangeExternalDataInCloseOrder()
		{
			// This test and the following tests that pay the order are ignored, and their
			// sequences are not run. They add an external payment item, pay the order and then
			// attach or read external data on the closed order.
			operationService.OpenCafeSession(adminCredentials);
			order = CreateOrder();
		    var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
		    var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);
			operationService.AddOrderProductItem(Decimal.One, product, order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
            operationService.AddExternalPaymentItem(100, true, null, paymentType, operationService.GetOrderById(order.Id), adminCredentials);
			operationService.PayOrder(adminCredentials, operationService.GetOrderById(order.Id));
            operationService.AddOrderExternalData("Key", "Data", operationService.GetOrderById(order.Id), adminCredentials);
		}

		[Test]
		[Ignore("")]
		[Category(TestCategories.EnvironmentSpecific)]
		public void ChangeExternalDataInCloseOrderInvalidKey()
		{
			order = CreateOrder();
		    var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);
			operationService.AddOrderProductItem(Decimal.One, product, order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
            operationService.AddExternalPaymentItem(100, true, null, paymentType, operationService.GetOrderById(order.Id), adminCredentials);
			operationService.PayOrder(adminCredentials, operationService.GetOrderById(order.Id));
            Assert.Throws<ArgumentOutOfRangeException>(() => operationService.AddOrderExternalData("", "Data", operationService.GetOrderById(order.Id), adminCredentials));
		}

		[Test]
		[Ignore("")]
        [Category(TestCategories.EnvironmentSpecific)]
		public void GetCloseOrderExternalDataByKey()
		{
			order = CreateOrder();
			const string data = "Data";
			const string key = "Key";
		    var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
		    var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);
			operationService.AddOrderProductItem(Decimal.One, product, order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
            operationService.AddExternalPaymentItem(100, true, null, paymentType, operationService.GetOrderById(order.Id), adminCredentials);
			operationService.PayOrder(adminCredentials, operationService.GetOrderById(order.Id));
			operationService.AddOrderExternalData(key, data, operationService.GetOrderById(order.Id), adminCredentials);
            var actData = operationService.TryGetOrderExternalDataByKey(order.Id, key);
			Assert.AreEqual(data, actData);
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		[TestCase(257,100)] // length key -> 256 chars
		[TestCase(255, 32001)] // length data -> 32000 chars
		public void ChangeExternalDataInOpenOrderInvalidLengthFields(int lengthKey, int lengthData)
		{
			order = CreateOrder();
		    var guest = order.Guests.Single();
			// Only the length of each string matters for this check. The characters come from
			// RandomString.
			var randomStringKey = RandomString(lengthKey);
			var randomStringData = RandomString(lengthData);
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			operationService.AddOrderProductItem(Decimal.One, product, order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
            // A field that is too long is refused with ArgumentOutOfRangeException, the same type
            // as the empty-key case.
            Assert.Throws<ArgumentOutOfRangeException>(() => operationService.AddOrderExternalData(randomStringKey, randomStringData, operationService.GetOrderById(order.Id), adminCredentials));
		}

		[Test]
		[Ignore("")]
        [Category(TestCategories.EnvironmentSpecific)]
		[TestCase(257, 100)] // length key -> 256 chars
		[TestCase(255, 32001)] // length data -> 32000 chars
		public void ChangeExternalDataInCloseOrderInvalidLengthFields(int lengthKey, int lengthData)
		{
			// This test is ignored. The strings are built before the order so that the length
			// cases can be checked on a paid order.
			var randomStringKey = RandomString(lengthKey);
			var randomStringData = RandomString(lengthData);
			order = CreateOrder();
		    var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
		    var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);
			operationService.AddOrderProductItem(Decimal.One, product, order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
            operationService.AddExternalPaymentItem(100, true, null, paymentType, operationService.GetOrderById(order.Id), adminCredentials);
			operationService.PayOrder(adminCredentials, operationService.GetOrderById(order.Id));
            Assert.Throws<ArgumentOutOfRangeException>(() => operationService.AddOrderExternalData(randomStringKey, randomStringData, operationService.GetOrderById(order.Id), adminCredentials));
		}
        
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void EditOpenPriceDishToNewOrder()
		{
			order = CreateOrder();
		    var guest = order.Guests.Single();
            // A price below one currency unit, here 0.1, is accepted for a dish with an open
            // price.
            var priceDish = 0.1m;
			var product = operationService.GetProductById(EnvironmentSpecificValues.OpenPriceDishId);
            // The dish is added at amount 1. After SetOpenPrice the order's FullSum is expected to
            // equal the price itself.
            var orderItemProduct = operationService.AddOrderProductItem(Decimal.One, product, order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
            // The price is set after the item is added, on the re-read order, and it changes the
            // item's contribution to FullSum.
            operationService.SetOpenPrice(priceDish, orderItemProduct, operationService.GetOrderById(order.Id), adminCredentials);
			Assert.AreEqual(priceDish, operationService.GetOrderById(order.Id).FullSum);
		}        
        
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void EditOpenPriceDishPrintOrder()
		{
			order = CreateOrder();
		    var guest = order.Guests.Single();
            var priceDish = 100;
			var product = operationService.GetProductById(EnvironmentSpecificValues.OpenPriceDishId);
            var orderItemProduct = operationService.AddOrderProductItem(Decimal.One, product, order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
            // The open price can still be changed after the item is printed.
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new[] { orderItemProduct });
            operationService.SetOpenPrice(priceDish, orderItemProduct, operationService.GetOrderById(order.Id), adminCredentials);
			Assert.AreEqual(priceDish, operationService.GetOrderById(order.Id).FullSum);
		}
        
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void EditOpenPriceDishBillOrder()
		{
			order = CreateOrder();
		    var guest = order.Guests.Single();
			var priceDish = 100;
			var product = operationService.GetProductById(EnvironmentSpecificValues.OpenPriceDishId);
			var orderItemProduct = operationService.AddOrderProductItem(Decimal.One, product, order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new[] { orderItemProduct });
			operationService.PrintBillCheque(adminCredentials, operationService.GetOrderById(order.Id), PrinterSelectionMode.Cheque);
			// After a bill cheque, setting the open price is refused, like every other item change
			// tested after PrintBillCheque.
			Assert.Throws<ConstraintViolationException>(() => operationService.SetOpenPrice(priceDish, orderItemProduct, operationService.GetOrderById(order.Id), adminCredentials));
		}

        [Category(TestCategories.EnvironmentSpecific)]
		[Test]
        [TestCase(0)]
        [TestCase(100)]
        [TestCase(9999999999)]
		public void SetDifferentPriceForOpenPriceDish(long priceDish)
		{
			order = CreateOrder();
		    var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.OpenPriceDishId);
			var orderItemProduct = operationService.AddOrderProductItem(Decimal.One, product, order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
            operationService.SetOpenPrice(priceDish, orderItemProduct, operationService.GetOrderById(order.Id), adminCredentials);
			Assert.AreEqual(priceDish, operationService.GetOrderById(order.Id).FullSum);
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void SetNegativePriceForOpenPriceDishForSale()
		{
			order = CreateOrder();
		    var guest = order.Guests.Single();
			var negativePriceDish = -1;
			var product = operationService.GetProductById(EnvironmentSpecificValues.OpenPriceDishId);
			var orderItemProduct = operationService.AddOrderProductItem(Decimal.One, product, order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
            // For a dish sold to guests, a negative open price is refused with
            // ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => operationService.SetOpenPrice(negativePriceDish, orderItemProduct, operationService.GetOrderById(order.Id), adminCredentials));
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void SetPriceForDeletedOpenPriceDish()
		{
			order = CreateOrder();
			var removalType = operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);
		    var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.OpenPriceDishId);
			var orderItemProduct = operationService.AddOrderProductItem(Decimal.One, product, order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new[] { orderItemProduct });
			// Once the printed item is deleted without a write-off, setting its open price is
			// refused with ConstraintViolationException.
			operationService.DeletePrintedOrderItem("Test", WriteoffOptions.WithoutWriteoff(removalType), operationService.GetOrderById(order.Id), orderItemProduct, adminCredentials);
			Assert.Throws<ConstraintViolationException>(() => operationService.SetOpenPrice(100, orderItemProduct, operationService.GetOrderById(order.Id), adminCredentials));
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void SetNegativePriceForOpenPriceDishForPurchase()
		{
			order = CreateOrder();
		    var guest = order.Guests.Single();
			var negativePriceDish = -1;
            var product = operationService.GetProductById(EnvironmentSpecificValues.OpenPriceBottleForPuschaseId);
			var orderItemProduct = operationService.AddOrderProductItem(Decimal.One, product, order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
            operationService.SetOpenPrice(negativePriceDish, orderItemProduct, operationService.GetOrderById(order.Id), adminCredentials);
			// With amount 1 and a price of -1, the order's FullSum is expected to be -1.
			Assert.AreEqual(negativePriceDish, operationService.GetOrderById(order.Id).FullSum);
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void SetPriceForNotOpenPriceDish()
		{
			order = CreateOrder();
		    var guest = order.Guests.Single();
			var priceDish = 50;
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderItemProduct = operationService.AddOrderProductItem(Decimal.One, product, order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
			// SetOpenPrice is refused for a product that has no open price.
			Assert.Throws<ConstraintViolationException>(() => operationService.SetOpenPrice(priceDish, orderItemProduct, operationService.GetOrderById(order.Id), adminCredentials));
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void ChangePriceCategoryToOrder()
		{
			order = CreateOrder();
			var priceCategories = operationService.GetPriceCategories();
			var priceCategoryHall = "ЦК_Зал";
            // Last with a predicate picks the last category with that name and throws if none
            // exists, so the environment must define "ЦК_Зал". The field order is passed here
            // without being re-read.
            operationService.ChangePriceCategory(priceCategories.Last(c => c.Name == priceCategoryHall), order, adminCredentials);
            // The order is re-read to confirm that the service stored the category.
            Assert.AreEqual(priceCategoryHall, operationService.GetOrderById(order.Id).PriceCategory.Name);
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void ChangePriceCategoryNotManuallToOrder()
		{
			order = CreateOrder();
			var priceCategories = operationService.GetPriceCategories();
			var priceCategoryWaiter = "ЦК_Официант";
            // The category "ЦК_Официант" exists but is expected to be refused for manual selection
            // with ConstraintViolationException.
            Assert.Throws<ConstraintViolationException>(() => operationService.ChangePriceCategory(priceCategories.Last(c => c.Name == priceCategoryWaiter), order, adminCredentials));
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void ResetPriceCategoryToOrderWithoutPriceCategory()
		{
			order = CreateOrder();
            // Resetting is refused with InvalidOperationException when the order has no manually
            // set category.
            Assert.Throws<InvalidOperationException>(() => operationService.ResetPriceCategory(operationService.GetOrderById(order.Id), adminCredentials));
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void ResetPriceCategoryToOrder()
		{
			order = CreateOrder();
		    var guest = order.Guests.Single();
			var priceCategories = operationService.GetPriceCategories();
			var priceCategoryHall = "ЦК_Зал";
			var product = operationService.GetProductById(EnvironmentSpecificValues.PriceCategoryDishId);
            // The product from PriceCategoryDishId is priced differently in each category, so the
            // result sum shows which category is in effect.
            var orderItemProduct = operationService.AddOrderProductItem(Decimal.One, product, order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
            operationService.ChangePriceCategory(priceCategories.Last(c => c.Name == priceCategoryHall), operationService.GetOrderById(order.Id), adminCredentials);
            // Under "ЦК_Зал", the single unit's result sum is expected to be 100. The hard-coded
            // figures depend on the environment's price list.
            Assert.AreEqual(100, operationService.GetOrderById(order.Id).ResultSum);
            operationService.ResetPriceCategory(operationService.GetOrderById(order.Id), adminCredentials);
			// Reset does not leave the order without a category. It returns to "ЦК_Бар", the
			// category CreateOrder's tables in the "Бар" section end up with. The result sum goes
			// back to 3, the value ChangePriceCategoryToNotEmptyOrder expects before any change.
			Assert.AreEqual("ЦК_Бар", operationService.GetOrderById(order.Id).PriceCategory.Name);
			Assert.AreEqual(3, operationService.GetOrderById(order.Id).ResultSum);
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void ChangePriceCategoryToBillOrder()
		{
			order = CreateOrder();
		    var guest = order.Guests.Single();
			var priceCategories = operationService.GetPriceCategories();
			var priceCategoryHall = "ЦК_Зал";
			var product = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			var orderItemProduct = operationService.AddOrderProductItem(Decimal.One, product, order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderCookingItem> { orderItemProduct });
			operationService.PrintBillCheque(adminCredentials, operationService.GetOrderById(order.Id), PrinterSelectionMode.Cheque);
            // After a bill cheque, the price category cannot be changed.
            Assert.Throws<ConstraintViolationException>(() => operationService.ChangePriceCategory(priceCategories.Last(c => c.Name == priceCategoryHall), operationService.GetOrderById(order.Id), adminCredentials));
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void ChangePriceCategoryToNotEmptyOrder()
		{
			order = CreateOrder();
		    var guest = order.Guests.Single();
			var priceCategories = operationService.GetPriceCategories();
			var priceCategoryHall = "ЦК_Зал";
			var product = operationService.GetProductById(EnvironmentSpecificValues.PriceCategoryDishId);
            operationService.AddOrderProductItem(Decimal.One, product, order, guest, null, adminCredentials, OrderItemCourse.MainCourse);
            // Before the change, the same dish is expected to give a result sum of 3. After
            // switching to "ЦК_Зал" it gives 100, so changing the category reprices items already
            // in the order.
            Assert.AreEqual(3, operationService.GetOrderById(order.Id).ResultSum);
            operationService.ChangePriceCategory(priceCategories.Last(c => c.Name == priceCategoryHall), operationService.GetOrderById(order.Id), adminCredentials);
            Assert.AreEqual(priceCategoryHall, operationService.GetOrderById(order.Id).PriceCategory.Name);
            Assert.AreEqual(100, operationService.GetOrderById(order.Id).ResultSum);
		}

		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void CheckPermissionFotChangePriceCategoryToOrder()
		{
			order = CreateOrder();
			var priceCategories = operationService.GetPriceCategories();
			var priceCategoryHall = "ЦК_Зал";
			// A waiter is denied the category change with PermissionDeniedException, while admin
			// is allowed it in the tests above.
			Assert.Throws<PermissionDeniedException>(() => operationService.ChangePriceCategory(priceCategories.Last(c => c.Name == priceCategoryHall), operationService.GetOrderById(order.Id), waiter21Credentials));
		}

        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void AddOrderProductItemWithEmptyGuid()
        {
            order = CreateOrder();
            var guest = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            // An empty Guid is refused as an item id with ArgumentOutOfRangeException. The amount
            // 1.17 is valid, so only the id can cause the failure.
            Assert.Throws<ArgumentOutOfRangeException>(() => operationService.AddOrderProductItem(Guid.Empty, 1.17m, product, order, guest, null, adminCredentials, OrderItemCourse.MainCourse));
        }

	    /// <summary>
	    /// The iterator methods below feed the TaxPercent tests by name. Each TestCaseData holds an
	    /// id and the expected nullable tax percent, in the order of the test method's parameters.
	    /// Renaming a method breaks the string in its TestCaseSource attribute.
	    /// </summary>
	    private static IEnumerable<TestCaseData> ProductsWithTaxPercents()
	    {
		    yield return new TestCaseData(EnvironmentSpecificValues.SausageId, EnvironmentSpecificValues.SausageTaxPercent);
		    yield return new TestCaseData(EnvironmentSpecificValues.Nds10ProductId, EnvironmentSpecificValues.Nds10ProductTaxPercent);
		    yield return new TestCaseData(EnvironmentSpecificValues.Nds20ProductId, EnvironmentSpecificValues.Nds20ProductTaxPercent);
		}

		/// <summary>
		/// Modifier cases: a modifier taken from the bar section and one with its own rate.
		/// </summary>
		private static IEnumerable<TestCaseData> ModifiersWithTaxPercents()
		{
			yield return new TestCaseData(EnvironmentSpecificValues.ModifierFromBarSectionId, EnvironmentSpecificValues.ModifierFromBarSectionTaxPercent);
			yield return new TestCaseData(EnvironmentSpecificValues.ModifierWithNdsId, EnvironmentSpecificValues.ModifierWithNdsTaxPercent);
		}

		/// <summary>
		/// Service cases for CheckTaxPercent_Services, both added with AddOrderServiceItem: one
		/// time-paid service with autoprint and one without.
		/// </summary>
		private static IEnumerable<TestCaseData> ServicesWithTaxPercents()
		{
			yield return new TestCaseData(EnvironmentSpecificValues.TimePayServiceWithAutoprintId, EnvironmentSpecificValues.TimePayServiceWithAutoprintTaxPercent);
			yield return new TestCaseData(EnvironmentSpecificValues.TimePayServiceId, EnvironmentSpecificValues.TimePayServiceTaxPercent);
		}

		/// <summary>
		/// Compound cases. Both pizzas must use a template that offers the "Большая" size and the
		/// "Тесто" and "Сыр" group modifiers with the item names that CheckTaxPercent_Compounds
		/// looks up.
		/// </summary>
		private static IEnumerable<TestCaseData> CompoundsWithTaxPercents()
		{
			yield return new TestCaseData(EnvironmentSpecificValues.VegetarianPizzaId, EnvironmentSpecificValues.VegetarianPizzaTaxPercent);
			yield return new TestCaseData(EnvironmentSpecificValues.MeatPizzaId, EnvironmentSpecificValues.MeatPizzaTaxPercent);
		}

	    /// <summary>
	    /// Creates an order through the same steps used for orders elsewhere: pick a table, create
	    /// an edit session, create an order stub on that table, add one guest, then submit with
	    /// admin credentials. Get turns the stub into the created order. Every caller relies on the
	    /// single guest, through Guests.Single().
	    /// </summary>
	    private IOrder CreateOrder()
		{
			// A random table from the section named "Бар" is used. Repeated tests therefore spread
			// their orders over that section's tables and do not always reuse one table.
			var table20 = operationService.GetRestaurantSections()
				.Where(section => section.Name == "Бар")
                .SelectMany(section => section.Tables)
                .GetRandom();
			var editSession = operationService.CreateEditSession();
		    var orderFStub = editSession.CreateOrder(table20);
            editSession.AddOrderGuest(null, orderFStub);
			// Submitting with admin credentials lets the order be placed even when the random
			// table already has an order, which a manager would not be allowed to do.
			return operationService.SubmitChanges(adminCredentials, editSession).Get(orderFStub);
		}

		/// <summary>
		/// Builds a string of exactly n characters. Only its length is used, to push external-data
		/// fields past their limits. A new Random is created on every call.
		/// </summary>
		private static string RandomString(int n)
		{
			var random = new Random();
			// Next(0, 9) excludes its upper bound, so each character is code point 0 through 8.
			// Enumerable.Range(0, n) yields n items, so n = 257 gives a 257-character string, and
			// n = 0 gives an empty string.
			return new string(Enumerable.Range(0, n).Select(_ => (char) (random.Next(0, 9))).ToArray());
		}
    }
}
