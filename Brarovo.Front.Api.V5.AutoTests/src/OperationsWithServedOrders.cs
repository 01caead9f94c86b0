/*
 * Integration tests that serve and unserve an order's cooking items through IOperationService,
 * against an environment whose product ids come from EnvironmentSpecificValues. SetUp resolves the
 * service and signs in by PIN. Each test then builds a fresh order with CreateOrder, adds items
 * with AddProduct, and moves an item through print, serve and unserve calls. The required sequence
 * is print before serve and serve before unserve. Tests check that null arguments, skipped or
 * repeated steps, or an out-of-course serve raise the expected exception, and that a valid
 * sequence leaves the item in the expected status.
 */
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Organization.Sections;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Api.V5.Exceptions;
using Brarovo.Front.Api.V5.Extensions;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.V5.Editors;
using NUnit.Framework;

namespace Brarovo.Front.Api.V5.AutoTests.Operations
{
	[TestFixture]
	public sealed class OperationsWithServedOrders : TestFixtureBase
	{
		/// <summary>
		/// Set in SetUp and shared by every test and helper; AddProduct always uses
		/// adminCredentials instead of taking credentials as a parameter.
		/// </summary>
		IOperationService operationService;
		ICredentials adminCredentials;

		/// <summary>
		/// Resolves the operation service from the shared ServiceProvider and authenticates once by
		/// PIN; the resulting credentials are passed to every mutating call below.
		/// </summary>
		protected override void SetUp()
		{
			operationService = ServiceProvider.Instance.GetService<IOperationService>();
			adminCredentials = operationService.AuthenticateByPin("777");
		}

		#region Serve order item tests

		[Test]
		[Category(Categories.EnvironmentSpecific)]
		public void ServeOrderItem_OrderItemIsNull()
		{
			var order = CreateOrder(adminCredentials);

			// A null item with a valid order must fail with ArgumentNullException rather than any
			// order-state error.
			Assert.Throws<ArgumentNullException>(() => operationService.ServeOrderCookingItem(null, order, adminCredentials));
		}

		[Test]
		[Category(Categories.EnvironmentSpecific)]
		public void ServeOrderItem_OrderIsNull()
		{
			var orderSausage = CreateOrder(adminCredentials);
			// The item is added but never printed, so the expected ArgumentNullException shows the
			// null-order check comes before the not-printed constraint.
			var orderItemProductSausage = AddProduct(orderSausage.Id, EnvironmentSpecificValues.SausageId, 1.23m, orderSausage.Guests.Single());

			Assert.Throws<ArgumentNullException>(() => operationService.ServeOrderCookingItem(orderItemProductSausage, null, adminCredentials));
		}

		[Test]
		[Category(Categories.EnvironmentSpecific)]
		public void ServeOrderItem_OrderCredentialsAreNull()
		{
			var orderSausage = CreateOrder(adminCredentials);
			var orderItemProductSausage = AddProduct(orderSausage.Id, EnvironmentSpecificValues.SausageId, 1.23m, orderSausage.Guests.Single());

			// The order is re-read by id, so only the null credentials can cause the
			// ArgumentNullException.
			Assert.Throws<ArgumentNullException>(() => operationService.ServeOrderCookingItem(orderItemProductSausage, operationService.GetOrderById(orderSausage.Id), null));
		}

		[Test]
		[Category(Categories.EnvironmentSpecific)]
		public void ServeOrderItem_OrderItemIsNotPrinted()
		{
			var orderMashedPotato = CreateOrder(adminCredentials);
			var orderItemProductMashedPotado = AddProduct(orderMashedPotato.Id, EnvironmentSpecificValues.MashedPotatoesId, 123.45m, orderMashedPotato.Guests.Single());

			// Serving an item that was added but not printed must raise
			// ConstraintViolationException, so printing is a precondition for serving.
			Assert.Throws<ConstraintViolationException>(() => operationService.ServeOrderCookingItem(orderItemProductMashedPotado, operationService.GetOrderById(orderMashedPotato.Id), adminCredentials));
		}

		[Test]
		[Category(Categories.EnvironmentSpecific)]
		public void ServeOrderItem_ServeOrderItemTwice()
		{
			var orderMashedPotato = CreateOrder(adminCredentials);
			var orderItemProductMashedPotado = AddProduct(orderMashedPotato.Id, EnvironmentSpecificValues.MashedPotatoesId, 123.45m, orderMashedPotato.Guests.Single());

			// Print, then serve once successfully; the item is now Served, so a second serve of
			// the same item must violate a constraint.
			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(orderMashedPotato.Id), new List<IOrderRootItem>() { orderItemProductMashedPotado });
			operationService.ServeOrderCookingItem(orderItemProductMashedPotado, operationService.GetOrderById(orderMashedPotato.Id), adminCredentials);

			Assert.Throws<ConstraintViolationException>(() => operationService.ServeOrderCookingItem(orderItemProductMashedPotado, operationService.GetOrderById(orderMashedPotato.Id), adminCredentials));
		}

		[Test]
		[Category(Categories.EnvironmentSpecific)]
		public void ServeOrderItem_OrderItemWithModifier()
		{
			var orderSausage = CreateOrder(adminCredentials);
			// RMS-40180: use mashed potatoes instead modified product
			var orderItemProductSausage = AddProduct(orderSausage.Id, EnvironmentSpecificValues.MashedPotatoesId, 5.5m, orderSausage.Guests.Single());

			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(orderSausage.Id), new List<IOrderRootItem>() { orderItemProductSausage });
			operationService.ServeOrderCookingItem(orderItemProductSausage, operationService.GetOrderById(orderSausage.Id), adminCredentials);

			// The status is read from a freshly loaded order, matched by item id, and after print
			// then serve it must be Served.
			Assert.AreEqual(operationService.GetOrderById(orderSausage.Id).Items.Single(p => p.Id == orderItemProductSausage.Id).Status, OrderItemStatus.Served);
		}

		[Test]
		[Category(Categories.EnvironmentSpecific)]
		public void ServeOrderItem_ServeFourthCourseBeforeFirstCourse()
		{
			var order = CreateOrder(adminCredentials);
			// AddProduct always places items in the first course, so both items start there, with
			// amounts 2 and 5.
			var orderItemProductMashedPotado = AddProduct(order.Id, EnvironmentSpecificValues.MashedPotatoesId, 2, order.Guests.Single());
			var orderItemProductSecond = AddProduct(order.Id, EnvironmentSpecificValues.SausageId, 5, order.Guests.Single());

			// Only the second item moves to the fourth course. Both are printed, but the
			// first-course item is not served, so serving the fourth-course item must raise
			// ConstraintViolationException.
			operationService.ChangeOrderCookingItemCourse(OrderItemCourse.Fourth, orderItemProductSecond, operationService.GetOrderById(order.Id), adminCredentials);
			operationService.PrintOrderItems(adminCredentials,
				operationService.GetOrderById(order.Id),
				new List<IOrderRootItem>() { orderItemProductMashedPotado, orderItemProductSecond });

			Assert.Throws<ConstraintViolationException>(() => operationService.ServeOrderCookingItem(orderItemProductSecond, operationService.GetOrderById(order.Id), adminCredentials));
		} 

		#endregion

		#region Unserve order item tests

		[Test]
		[Category(Categories.EnvironmentSpecific)]
		public void UnserveOrderItem_OrderItemIsNull()
		{
			var order = CreateOrder(adminCredentials);

			// Same null-item check as for serving, applied to the unserve call.
			Assert.Throws<ArgumentNullException>(() => operationService.UnserveOrderCookingItem(null, order, adminCredentials));
		}

		[Test]
		[Category(Categories.EnvironmentSpecific)]
		public void UnserveOrderItem_OrderIsNull()
		{
			var orderSausage = CreateOrder(adminCredentials);
			var orderItemProductSausage = AddProduct(orderSausage.Id, EnvironmentSpecificValues.SausageId, 123.45m, orderSausage.Guests.Single());

			Assert.Throws<ArgumentNullException>(() => operationService.UnserveOrderCookingItem(orderItemProductSausage, null, adminCredentials));
		}

		[Test]
		[Category(Categories.EnvironmentSpecific)]
		public void UnserveOrderItem_OrderCredentialsAreNull()
		{
			var orderSausage = CreateOrder(adminCredentials);
			var orderItemProductSausage = AddProduct(orderSausage.Id, EnvironmentSpecificValues.SausageId, 123.45m, orderSausage.Guests.Single());

			// Passes the order object returned at creation rather than one re-read by id; only the
			// null credentials are expected to trigger the exception.
			Assert.Throws<ArgumentNullException>(() => operationService.UnserveOrderCookingItem(orderItemProductSausage, orderSausage, null));
		}

		[Test]
		[Category(Categories.EnvironmentSpecific)]
		public void UnserveOrderItem_OrderItemIsNotServed()
		{
			var orderSausage = CreateOrder(adminCredentials);
			var orderItemProductSausage = AddProduct(orderSausage.Id, EnvironmentSpecificValues.SausageId, 123.45m, orderSausage.Guests.Single());

			// The item is printed but never served, so unserving it must raise
			// ConstraintViolationException.
			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(orderSausage.Id), new List<IOrderRootItem>() { orderItemProductSausage });

			Assert.Throws<ConstraintViolationException>(() => operationService.UnserveOrderCookingItem(orderItemProductSausage, operationService.GetOrderById(orderSausage.Id), adminCredentials));
		}

		[Test]
		[Category(Categories.EnvironmentSpecific)]
		[Ignore("Проверяет ошибку RMS-33493, которая ещё не исправлена")]
		public void UnserveOrderItem()
		{
			// Full valid sequence of print, serve, then unserve; afterwards the item is expected
			// to be back in the Cooking status.
			var orderMashedPotato = CreateOrder(adminCredentials);
			var orderItemProductMashedPotado = AddProduct(orderMashedPotato.Id, EnvironmentSpecificValues.MashedPotatoesId, 5.5m, orderMashedPotato.Guests.Single());

			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(orderMashedPotato.Id), new List<IOrderRootItem>() { orderItemProductMashedPotado });
			operationService.ServeOrderCookingItem(orderItemProductMashedPotado, operationService.GetOrderById(orderMashedPotato.Id), adminCredentials);
			operationService.UnserveOrderCookingItem(orderItemProductMashedPotado, operationService.GetOrderById(orderMashedPotato.Id), adminCredentials);

			Assert.AreEqual(operationService.GetOrderById(orderMashedPotato.Id).Items.Single(p => p.Id == orderItemProductMashedPotado.Id).Status, OrderItemStatus.Cooking);
		}

		#endregion

		// creating order in Bar section 
		// there are can't be guests in Bar section
		// there are always one fictive guest in Bar section
		private IOrder CreateOrder(ICredentials credentials)
		{
			// Picks a random table from all sections named "Бар"; the tests need at least one such
			// table to exist in the environment.
			var bar = Rand.GetRandom(operationService.GetRestaurantSections().Where(section => section.Name == "Бар").SelectMany(section => section.Tables));
			var editSession = operationService.CreateEditSession();
			var newOrder = editSession.CreateOrder(bar);
			// Adds exactly one guest to the pending order; callers rely on Guests.Single(), which
			// throws if the order has zero guests or more than one.
			editSession.AddOrderGuest(null, newOrder);
			var opRes = operationService.SubmitChanges(credentials, editSession);

			// The edit session holds the pending order until SubmitChanges, and opRes.Get maps it
			// to the saved order the tests use.
			return opRes.Get(newOrder);
		}

		#region AddProduct[s] - without EditSession usage

		/// <summary>
		/// Loads the order and product by id, then adds the item directly through the service with
		/// a new random item id, no size, admin credentials and the first course. The returned item
		/// serves as the handle for later print, serve and course calls.
		/// </summary>
		private IOrderProductItem AddProduct(Guid orderId, Guid productId, decimal amount, IOrderGuestItem guest)
		{
			IOrder order = operationService.GetOrderById(orderId);
			IProduct product = operationService.GetProductById(productId);

			// fails (inner call to RestrictedSubmitChanges) just when [assembly: RunInApplicationDomain]
			return operationService.AddOrderProductItem(Guid.NewGuid(), amount, product, order, guest, null /* size */, adminCredentials, OrderItemCourse.First);
		}
		#endregion
	}
}
