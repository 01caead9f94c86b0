/*
 * Exercises the operation service's serve and unserve calls for order cooking items against a live
 * environment. Each test builds a fresh one-guest order with CreateOrder, adds a product with
 * AddProduct, and prints items when a test needs to get past that step, because serving an
 * unprinted item is expected to fail. Most service calls receive an order freshly read with
 * GetOrderById rather than the object returned at creation. Tests check either the exception type
 * or the item's Status read back from a refetched order.
 */
using System;
using System.Linq;

using NUnit.Framework;

using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Extensions;
using Brarovo.Front.Api.V6.AutoTests;

namespace Brarovo.Front.Api.V6.AutoTests.Operations
{
	// Тестируем методы ServeOrderItem и UnserveOrderItem
	[TestFixture]
	public sealed class OperationsWithServedOrders : TestFixtureBase
	{
		/// <summary>
		/// Both fields are set by SetUp and used by every test and helper, so SetUp must run before
		/// them.
		/// </summary>
		private IOperationService operationService;
		private ICredentials adminCredentials;

		protected override void SetUp()
		{
			operationService = ServiceProvider.Instance.GetService<IOperationService>();
			// Authenticates with a fixed PIN; the resulting credentials are used for all order
			// creation, item adds and service calls except the null-credential cases.
			adminCredentials = operationService.AuthenticateByPin("777");
		}

		#region ServeOrderItem
		[Test]
		[Category(Categories.EnvironmentSpecific)]
		public void ServeOrderItem_OrderItemIsNull()
		{
			// A real order is created so that only the item argument is null, isolating which
			// argument causes the ArgumentNullException.
			var order = CreateOrder(adminCredentials);
			Assert.Throws<ArgumentNullException>(() => operationService.ServeOrderCookingItem(null, order, adminCredentials));
		}

		[Test]
		[Category(Categories.EnvironmentSpecific)]
		public void ServeOrderItem_OrderIsNull()
		{
			var order = CreateOrder(adminCredentials);
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.SausageId, 1.23M, order.Guests.Single());
			Assert.Throws<ArgumentNullException>(() => operationService.ServeOrderCookingItem(orderItemProduct, null, adminCredentials));
		}

		[Test]
		[Category(Categories.EnvironmentSpecific)]
		public void ServeOrderItem_OrderCredentialsAreNull()
		{
			var order = CreateOrder(adminCredentials);
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.SausageId, 1.23M, order.Guests.Single());

			// Item and order are valid here, so only the null credentials can trigger the
			// exception.
			Assert.Throws<ArgumentNullException>(() => operationService.ServeOrderCookingItem(orderItemProduct, operationService.GetOrderById(order.Id), null));
		}

		[Test]
		[Category(Categories.EnvironmentSpecific)]
		public void ServeOrderItem_OrderItemIsNotPrinted()
		{
			var order = CreateOrder(adminCredentials);
			// The item is added but never passed to PrintOrderItems, so serving it is expected to
			// violate a constraint.
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.MashedPotatoesId, 123.45M, order.Guests.Single());

			Assert.Throws<ConstraintViolationException>(() => operationService.ServeOrderCookingItem(orderItemProduct, operationService.GetOrderById(order.Id), adminCredentials));
		}

		[Test]
		[Category(Categories.EnvironmentSpecific)]
		public void ServeOrderItem_ServeOrderItemTwice()
		{
			var order = CreateOrder(adminCredentials);
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.MashedPotatoesId, 123.45M, order.Guests.Single());
			// Printing first satisfies the precondition checked in
			// ServeOrderItem_OrderItemIsNotPrinted, so the first serve below succeeds and only the
			// repeat is expected to fail.
			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new[] { orderItemProduct });

			operationService.ServeOrderCookingItem(orderItemProduct, operationService.GetOrderById(order.Id), adminCredentials);
			Assert.Throws<ConstraintViolationException>(() => operationService.ServeOrderCookingItem(orderItemProduct, operationService.GetOrderById(order.Id), adminCredentials));
		}

		[Test]
		[Category(Categories.EnvironmentSpecific)]
		public void ServeOrderItem_OrderItemWithModifier()
		{
			var order = CreateOrder(adminCredentials);
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.MashedPotatoesId, 5.5M, order.Guests.Single());
			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new[] { orderItemProduct });

			operationService.ServeOrderCookingItem(orderItemProduct, operationService.GetOrderById(order.Id), adminCredentials);
			// The item is found by its Id in a refetched order, so the check reads the stored
			// status rather than the object returned by AddProduct.
			Assert.AreEqual(operationService.GetOrderById(order.Id).Items.Single(p => p.Id == orderItemProduct.Id).Status, OrderItemStatus.Served);
		}

		[Test]
		[Category(Categories.EnvironmentSpecific)]
		public void ServeOrderItem_ServeFourthCourseBeforeFirstCourse()
		{
			var order = CreateOrder(adminCredentials);
			var firstOrderItem = AddProduct(order.Id, EnvironmentSpecificValues.MashedPotatoesId, 2, order.Guests.Single());
			var orderItemProductSecond = AddProduct(order.Id, EnvironmentSpecificValues.SausageId, 5, order.Guests.Single());
			// Only the second item is moved to the fourth course; the first keeps whatever course
			// it was added with, and both are printed so printing cannot be the reason for the
			// rejection.
			operationService.ChangeOrderCookingItemCourse(OrderItemCourse.Fourth, orderItemProductSecond, operationService.GetOrderById(order.Id), adminCredentials);
			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new[] { firstOrderItem, orderItemProductSecond });

			// Serving the fourth-course item while the earlier item is still unserved is expected
			// to raise ConstraintViolationException.
			Assert.Throws<ConstraintViolationException>(() => operationService.ServeOrderCookingItem(orderItemProductSecond, operationService.GetOrderById(order.Id), adminCredentials));
		}
		#endregion

		#region UnserveOrderItem
		[Test]
		[Category(Categories.EnvironmentSpecific)]
		public void UnserveOrderItem_OrderItemIsNull()
		{
			var order = CreateOrder(adminCredentials);
			Assert.Throws<ArgumentNullException>(() => operationService.UnserveOrderCookingItem(null, order, adminCredentials));
		}

		[Test]
		[Category(Categories.EnvironmentSpecific)]
		public void UnserveOrderItem_OrderIsNull()
		{
			var order = CreateOrder(adminCredentials);
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.SausageId, 123.45M, order.Guests.Single());

			Assert.Throws<ArgumentNullException>(() => operationService.UnserveOrderCookingItem(orderItemProduct, null, adminCredentials));
		}

		[Test]
		[Category(Categories.EnvironmentSpecific)]
		public void UnserveOrderItem_OrderCredentialsAreNull()
		{
			var order = CreateOrder(adminCredentials);
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.SausageId, 123.45M, order.Guests.Single());

			// Unlike the serve counterpart, this passes the order object from CreateOrder
			// directly; only the null credentials are under test.
			Assert.Throws<ArgumentNullException>(() => operationService.UnserveOrderCookingItem(orderItemProduct, order, null));
		}

		[Test]
		[Category(Categories.EnvironmentSpecific)]
		public void UnserveOrderItem_OrderItemIsNotServed()
		{
			var order = CreateOrder(adminCredentials);
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.SausageId, 123.45M, order.Guests.Single());
			// The item is printed but never served, so unserving it is expected to be rejected.
			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new[] { orderItemProduct });

			Assert.Throws<ConstraintViolationException>(() => operationService.UnserveOrderCookingItem(orderItemProduct, operationService.GetOrderById(order.Id), adminCredentials));
		}

		[Test]
		[Ignore(@"Проверяет ошибку RMS-33493, которая ещё не исправлена")]
		[Category(Categories.EnvironmentSpecific)]
		public void UnserveOrderItem()
		{
			// Skipped by its Ignore attribute; when run, it expects serve followed by unserve to
			// return the item's status to CookingStarted.
			var order = CreateOrder(adminCredentials);
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.MashedPotatoesId, 5.5M, order.Guests.Single());
			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new[] { orderItemProduct });

			operationService.ServeOrderCookingItem(orderItemProduct, operationService.GetOrderById(order.Id), adminCredentials);
			operationService.UnserveOrderCookingItem(orderItemProduct, operationService.GetOrderById(order.Id), adminCredentials);
			Assert.AreEqual(operationService.GetOrderById(order.Id).Items.Single(p => p.Id == orderItemProduct.Id).Status, OrderItemStatus.CookingStarted);
		}
		#endregion

		/// <summary>
		/// Picks a random table from the sections whose name equals the literal, creates an order
		/// stub on it in an edit session, adds one guest and commits with SubmitChanges.
		/// Get(orderStub) maps the stub to the saved order. The single guest lets tests call
		/// order.Guests.Single().
		/// </summary>
		private IOrder CreateOrder(ICredentials credentials)
		{
			var table = Rand.GetRandom(operationService.GetRestaurantSections().Where(section => section.Name == @"Бар").SelectMany(section => section.Tables));
			var editSession = operationService.CreateEditSession();
			var orderStub = editSession.CreateOrder(table);
			editSession.AddOrderGuest(null, orderStub);

			var newOrder = operationService.SubmitChanges(credentials, editSession);

			return newOrder.Get(orderStub);
		}
		
		/// <summary>
		/// Rereads the order and product by id, then adds the product with a new random Guid and
		/// the given amount to the given guest. Credentials always come from adminCredentials,
		/// whatever order was created with.
		/// </summary>
		private IOrderProductItem AddProduct(Guid orderId, Guid productId, decimal amount, IOrderGuestItem guest)
		{
			var order = operationService.GetOrderById(orderId);

			var product = operationService.GetProductById(productId);
			return operationService.AddOrderProductItem(Guid.NewGuid(), amount, product, order, guest, null, adminCredentials);
		}
	}
}
