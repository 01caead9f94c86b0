/*
 * These tests drive an order-operations service in a real environment and check which operations
 * it allows before and after order items are printed. SetUp fills the service and two credential
 * fields, and every test and helper reads them. Most tests follow the same steps: CreateOrder
 * opens an order with one guest on a random table, AddProduct or an edit session adds items,
 * PrintOrderItems prints some of them, and then a deletion, amount change, bill cheque or billing
 * call is checked to succeed or to throw a particular exception. Each step after creation passes
 * an order freshly read with GetOrderById, not the object returned earlier, so every call gets the
 * order as the previous calls left it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Brd;
using Brarovo.Front.Api.V5.Data.DataTransferObjects;
using Brarovo.Front.Api.V5.Data.Organization;
using Brarovo.Front.Api.V5.Data.Organization.Sections;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Api.V5.Editors;
using Brarovo.Front.Api.V5.Editors.Stubs;
using Brarovo.Front.Api.V5.Exceptions;
using Brarovo.Front.Api.V5.Extensions;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;

namespace Brarovo.Front.Api.V5.AutoTests.Operations
{
	/// <summary>
	/// Тестирует возможности модификации нераспечатанных позиций в заказе
	/// </summary>
	[TestFixture]
	public sealed class OperationsWithPrintedOrders : TestFixtureBase
	{
		/// <summary>
		/// Every test and both helpers call this service. SetUp assigns it from
		/// ServiceProvider.Instance.
		/// </summary>
		private IOperationService operationService;
		/// <summary>
		/// AddProduct always submits with these credentials, whichever credentials created the
		/// order.
		/// </summary>
		private ICredentials adminCredentials; //Реальный пользователь с системным правом УдалениеРаспечатанныхБлюд
		/// <summary>
		/// Only the permission test at the end uses these, and there creating an order with them is
		/// expected to throw.
		/// </summary>
		private ICredentials waiterCredentials; //Реальный пользователь без права УдалениеРаспечатанныхБлюд

		/// <summary>
		/// The service is resolved first because both credentials come from its AuthenticateByPin
		/// method.
		/// </summary>
		protected override void SetUp()
		{
			operationService = ServiceProvider.Instance.GetService<IOperationService>();
			adminCredentials = operationService.AuthenticateByPin("777");
			waiterCredentials = operationService.AuthenticateByPin("111");
		}

		/// <summary>
		/// A real order and item are built so that the credentials argument is the only null one,
		/// and the call must then throw ArgumentNullException.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void PrintOrderItem_OrderCredentialsAreNull()
		{
			var order = CreateOrder(adminCredentials);
			var orderItemGuest = order.Guests.Single();

			const decimal productAmount = 1.25M;

			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.SausageId, productAmount, orderItemGuest);

			Assert.Throws<ArgumentNullException>(
				() =>
				operationService.PrintOrderItems(null, order,
				                                 new List<IOrderRootItem> {orderItemProduct}));
		}

		/// <summary>
		/// The item list is empty and the order is null. Assert.Throws needs the exact exception
		/// type, so this test passes only if the null order is reported as ArgumentNullException
		/// rather than the ArgumentException of the empty-list case below.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void PrintOrderItem_OrderIsNull()
		{
			Assert.Throws<ArgumentNullException>(
				() =>
				operationService.PrintOrderItems(adminCredentials, null, new List<IOrderRootItem>()));
		}

		/// <summary>
		/// A valid order with a null item list must be rejected with ArgumentNullException.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void PrintOrderItem_OrderItemIsNull()
		{
			var order = CreateOrder(adminCredentials);

			Assert.Throws<ArgumentNullException>(
				() =>
				operationService.PrintOrderItems(adminCredentials,
				                                 order, null));
		}

		/// <summary>
		/// An empty list with a valid order must throw exactly ArgumentException. A derived type
		/// such as ArgumentNullException would fail this exact-type check.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void PrintOrderItem_OrderIsEmpty()
		{
			var order = CreateOrder(adminCredentials);

			Assert.Throws<ArgumentException>(
				() =>
				operationService.PrintOrderItems(adminCredentials, order, new List<IOrderRootItem>()));
		}

		/// <summary>
		/// An item removed through the path for unprinted items can no longer be printed, and the
		/// service reports it as EntityNotFoundException.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void PrintOrderItem_ProductIsDeleted()
		{
			var order = CreateOrder(adminCredentials);
			var orderItemGuest = order.Guests.Single();

			const decimal productAmount = 1.25M;

			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.SausageId, productAmount, orderItemGuest);

			// The ordinary DeleteOrderItem is allowed here because the item has not been printed
			// yet. Compare DeletePrintedOrderItem_UsingMethodForNotPrintedItems, where the same
			// call is rejected after printing.
			operationService.DeleteOrderItem(operationService.GetOrderById(order.Id), orderItemProduct,
			                                                      adminCredentials);

			Assert.Throws<EntityNotFoundException>(
				() =>
				operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id),
				                                 new List<IOrderRootItem> {orderItemProduct}));
		}

		/// <summary>
		/// When a printed item has been deleted through the printed-item path, printing it again
		/// throws ConstraintViolationException. An unprinted item deleted through the ordinary path
		/// throws EntityNotFoundException instead.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void PrintOrderItem_ProductIsPrintedAndDeleted()
		{
			var order = CreateOrder(adminCredentials);
			var orderItemGuest = order.Guests.Single();

			const decimal productAmount = 2;
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.BaguetteId, productAmount, orderItemGuest);

			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id),
			                                 new List<IOrderRootItem> {orderItemProduct});

			// The removal type comes from the environment by id and is wrapped in WithoutWriteoff
			// options for the deletion.
			var removalType = operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);

			operationService.DeletePrintedOrderItem("Comment", WriteoffOptions.WithoutWriteoff(removalType),
			                                        operationService.GetOrderById(order.Id), orderItemProduct, adminCredentials);

			Assert.Throws<ConstraintViolationException>(
				() => operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderRootItem> { orderItemProduct }));
		}

		/// <summary>
		/// A product with one modifier is created in a single edit session and submitted. The test
		/// then checks that the product's PrintTime is unset before PrintOrderItems and set after
		/// it.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void PrintOrderItem()
		{
			// The ids are chosen here so the items can be found again by Id in each reloaded
			// order.
			var productId = Guid.NewGuid();
			var orderModifierItemId = Guid.NewGuid();

			var order = CreateOrder(adminCredentials);
			var orderGuest = order.Guests.Single();

			var sausage = operationService.GetProductById(EnvironmentSpecificValues.HamburgerId);
			var mayonnaise = operationService.GetProductById(EnvironmentSpecificValues.MayonnaiseId);

			var editSession = operationService.CreateEditSession();

			// The edit session returns stubs. They become real items only after SubmitChanges, and
			// Get maps a stub to its submitted entity.
			var orderItemProductStub = editSession.AddOrderProductItem(productId, 1, sausage, order, orderGuest);
			// The modifier is attached to the product stub, so both go into the same submit.
			editSession.AddOrderModifierItem(orderModifierItemId, 1, mayonnaise, null, order, orderItemProductStub);

			var orderItemProduct = operationService.SubmitChanges(adminCredentials, editSession).Get(orderItemProductStub);

			// Each check reloads the order so that PrintTime is read from the service's current
			// state.
			Assert.IsFalse(operationService.GetOrderById(order.Id).Items.Single(p => p.Id == productId).PrintTime.HasValue);
			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderRootItem> { orderItemProduct });
			// The submitted entity must keep the Guid chosen on the client before submit.
			Assert.AreEqual(productId, orderItemProduct.Id);
			Assert.IsTrue(operationService.GetOrderById(order.Id).Items.Single(p => p.Id == productId).PrintTime.HasValue);
		}

		/// <summary>
		/// The first product, with a modifier, is printed. A second product is then added by a
		/// direct call and printed on its own. Both must still have PrintTime afterwards, so
		/// printing the second item must not clear the first item's print time.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void PrintOrderItemsSequentially()
		{
			var productFirstId = Guid.NewGuid();
			var productSecondId = Guid.NewGuid();

			var orderModifierItemId = Guid.NewGuid();

			var order = CreateOrder(adminCredentials);
			var orderGuest = order.Guests.Single();

			var sausage = operationService.GetProductById(EnvironmentSpecificValues.HamburgerId);
			var baguette = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
			var mayonnaise = operationService.GetProductById(EnvironmentSpecificValues.MayonnaiseId);

			var editSession = operationService.CreateEditSession();

			// The first item is added, submitted and printed inside this block, before the second
			// item is added below.
			if (order != null)
			{
				var orderItemProductStub = editSession.AddOrderProductItem(productFirstId, 1, sausage, order, orderGuest);
				editSession.AddOrderModifierItem(orderModifierItemId, 1, mayonnaise, null, order, orderItemProductStub);

				var orderItemProductModifier =
					operationService.SubmitChanges(adminCredentials, editSession).Get(orderItemProductStub);

				operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id),
				                                 new List<IOrderRootItem> {orderItemProductModifier});
			}

			// The direct AddOrderProductItem call takes an explicit id and the credentials itself,
			// with no edit session. It receives the reloaded order, which already holds the
			// printed first item.
			var orderItemProductSecond = operationService.AddOrderProductItem(productSecondId, 25.25M, baguette,
			                                                       operationService.GetOrderById(order.Id), orderGuest, null,
			                                                       adminCredentials);
			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id),
			                                 new List<IOrderRootItem> {orderItemProductSecond});

			// The order is reloaded for each assertion, and the Single lookups need exactly one
			// item per id.
			Assert.IsTrue(operationService.GetOrderById(order.Id).Items.Single(p => p.Id == productFirstId).PrintTime.HasValue);
			Assert.IsTrue(operationService.GetOrderById(order.Id).Items.Single(p => p.Id == productSecondId).PrintTime.HasValue);
		}

		/// <summary>
		/// A product read from AutoPrintedDishId is printed explicitly. The test has no assertion
		/// and passes as long as PrintOrderItems does not throw.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void PrintAutoPrintedOrderItem()
		{
			var order = CreateOrder(adminCredentials);
			var orderItemGuest = order.Guests.Single();

			const decimal productAmount = 2.25M;

			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.AutoPrintedDishId, productAmount, orderItemGuest);

			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id),
			                                 new List<IOrderRootItem> {orderItemProduct});
		}

		/// <summary>
		/// After an item with amount 1 is printed, changing its amount to 2 must throw
		/// ConstraintViolationException.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void ChangePrintedOrderItemAmount()
		{
			var order = CreateOrder(adminCredentials);
			var orderItemGuest = order.Guests.Single();

			const decimal productAmount = 1;
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.SausageId, productAmount, orderItemGuest);

			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderRootItem>()
			                                                             {
			                                                             	orderItemProduct
			                                                             });

			Assert.Throws<ConstraintViolationException>(
				() =>
				operationService.ChangeOrderCookingItemAmount(2, orderItemProduct, operationService.GetOrderById(order.Id),
				                                              adminCredentials));
		}

		/// <summary>
		/// A null write-off options argument is passed for a printed item. The Ignore attribute
		/// keeps NUnit from running this test.
		/// </summary>
		[Ignore("Проверяет ошибку RMS-32584, которая ещё не исправлена")]
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void DeletePrintedOrderItem_RemovalTypeIsEmpty()
		{
			var orderItemProductId = Guid.NewGuid();

			var order = CreateOrder(adminCredentials);
			var orderItemGuest = order.Guests.Single();
			var sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

			const decimal productAmount = 1.25M;
			var orderItemProduct = operationService.AddOrderProductItem(orderItemProductId, productAmount, sausage, order,
			                                                            orderItemGuest, null, adminCredentials);

			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id),
			                                 new List<IOrderRootItem>
			                                 	{
			                                 		orderItemProduct
			                                 	});

			// Catches the base Exception type, so any exception thrown by the call satisfies it.
			Assert.Catch<Exception>(
				() =>
				operationService.DeletePrintedOrderItem("Test", null, operationService.GetOrderById(order.Id),
				                                        orderItemProduct, adminCredentials));
		}

		/// <summary>
		/// This case covers only a null comment. Empty and whitespace comments come from
		/// InvalidComments further down.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void DeletePrintedOrderItem_CommentIsNullOrEmpty()
		{
			var order = CreateOrder(adminCredentials);
			var orderItemGuest = order.Guests.Single();

			const decimal productAmount = 1.25M;
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.SausageId, productAmount, orderItemGuest);

			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id),
			                                 new List<IOrderRootItem>
			                                 	{
			                                 		orderItemProduct
			                                 	});

			var removalType = operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);

			Assert.Throws<ConstraintViolationException>(
				() =>
				operationService.DeletePrintedOrderItem(null, WriteoffOptions.WithoutWriteoff(removalType),
				                                        operationService.GetOrderById(order.Id), orderItemProduct,
				                                        adminCredentials));
		}

		/// <summary>
		/// Each case supplies a comment and a removal type id from InvalidComments. The deletion
		/// uses Auto write-off options and must throw ConstraintViolationException for every case.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		[TestCaseSource(nameof(InvalidComments))]
		public void DeletePrintedOrderItem_InvalidComment(string comment, Guid removalType)
		{
			var order = CreateOrder(adminCredentials);
			var orderItemGuest = order.Guests.Single();

			const decimal productAmount = 90.5M;
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.SausageId, productAmount, orderItemGuest);

			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id),
			                                 new List<IOrderRootItem>
			                                 	{
			                                 		orderItemProduct
			                                 	});

			// The removal type is read by the id from the test case inside the lambda, and that
			// read happens before the deletion call.
			Assert.Throws<ConstraintViolationException>(
				() =>
				operationService.DeletePrintedOrderItem(comment, WriteoffOptions.Auto(operationService.GetRemovalTypeById(removalType)),
				                                        operationService.GetOrderById(order.Id), orderItemProduct,
				                                        adminCredentials));
		}

		/// <summary>
		/// The ByFlyerTypeId removal type, passed with Auto options, must be rejected for a printed
		/// item.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void DeletePrintedOrderItem_RemovalTypeIsNotAvailableForManualInFront()
		{
			var order = CreateOrder(adminCredentials);
			var orderItemGuest = order.Guests.Single();

			const decimal productAmount = 1.25M;
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.SausageId, productAmount, orderItemGuest);

			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id),
			                                 new List<IOrderRootItem>
			                                 	{
			                                 		orderItemProduct
			                                 	});

			var removalType = operationService.GetRemovalTypeById(EnvironmentSpecificValues.ByFlyerTypeId);

			Assert.Throws<ConstraintViolationException>(
				() =>
				operationService.DeletePrintedOrderItem("Test", WriteoffOptions.Auto(removalType), operationService.GetOrderById(order.Id),
				                                        orderItemProduct, adminCredentials));
		}

		/// <summary>
		/// This test runs once for each string from ValidStrings. It has no assertion and passes
		/// when the deletion completes without an exception.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		[TestCaseSource(nameof(ValidStrings))]
		public void DeletePrintedOrderItem(string comment)
		{
			var orderItemProductId = Guid.NewGuid();

			var order = CreateOrder(adminCredentials);
			var orderItemGuest = order.Guests.Single();
			var sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

			const decimal productAmount = 1.87M;
			var orderItemProduct = operationService.AddOrderProductItem(orderItemProductId, productAmount, sausage, order,
			                                                            orderItemGuest, null, adminCredentials);

			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id),
			                                 new List<IOrderRootItem>
			                                 	{
			                                 		orderItemProduct
			                                 	});

			var removalType = operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);

			// A printed item deleted with a comment and a WithoutWriteoff removal type is the
			// accepted path.
			operationService.DeletePrintedOrderItem(comment, WriteoffOptions.WithoutWriteoff(removalType),
			                                        operationService.GetOrderById(order.Id), orderItemProduct, adminCredentials);
		}

		/// <summary>
		/// Three products are created in one edit session and printed in one PrintOrderItems call.
		/// Only the first is then deleted, with WriteoffToCafe options and the WithWritingOff
		/// removal type. The test passes if nothing throws.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void DeletePrintedOrderItemWithWritingOff()
		{
			var order = CreateOrder(adminCredentials);
			var user = operationService.GetUser(adminCredentials);
			var orderItemGuest = order.Guests.Single();

			var flyerDish = operationService.GetProductById(EnvironmentSpecificValues.FlyerDishId);
			var sandwich = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			var baguette = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);

			var editSession = operationService.CreateEditSession();

			var orderItemProductAmount = 1.81M;
			var orderItemProductStub = editSession.AddOrderProductItem(Guid.NewGuid(), orderItemProductAmount, flyerDish, order, orderItemGuest);

			var secondOrderItemProductAmount = 1.82M;
			var secondOrderItemProductStub = editSession.AddOrderProductItem(Guid.NewGuid(), secondOrderItemProductAmount, sandwich, order, orderItemGuest);

			var thirdOrderItemProductAmount = 1.83M;
			var thirdOrderItemProductStub = editSession.AddOrderProductItem(Guid.NewGuid(), thirdOrderItemProductAmount, baguette, order, orderItemGuest);

			// A single SubmitChanges call returns one result that maps all three stubs. That
			// result is used both for printing and for choosing the item to delete.
			var sumbitChanges = operationService.SubmitChanges(adminCredentials, editSession);

			// All three items are printed in one call, and the list holds the submitted entities,
			// not the stubs.
			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderRootItem>
			                                                             {
			                                                             	sumbitChanges.Get(orderItemProductStub),
			                                                             	sumbitChanges.Get(secondOrderItemProductStub),
			                                                             	sumbitChanges.Get(thirdOrderItemProductStub)
			                                                             });

			var removalType = operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithWritingOffTypeId);

			// Here the removal type and the write-off option agree. The next test uses the same
			// option with the WithoutWritingOff type and expects a failure.
			operationService.DeletePrintedOrderItem("Test Comment", WriteoffOptions.WriteoffToCafe(removalType),
			                                        operationService.GetOrderById(order.Id),
			                                        sumbitChanges.Get(orderItemProductStub), adminCredentials);
		}

		/// <summary>
		/// A printed item is deleted with WriteoffToCafe options around the WithoutWritingOff
		/// removal type. This mismatch must throw ConstraintViolationException.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void DeletePrintedOrderItemWithoutWritingOff_SetWriteOffType()
		{
			var order = CreateOrder(adminCredentials);
			var orderItemGuest = order.Guests.Single();
			var sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

			const decimal productAmount = 1.87M;
			var orderItemProduct = operationService.AddOrderProductItem(Guid.NewGuid(), productAmount, sausage, order,
			                                                            orderItemGuest, null, adminCredentials);

			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id),
			                                 new List<IOrderRootItem>
			                                 	{
			                                 		orderItemProduct
			                                 	});

			var removalType = operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);

			Assert.Throws<ConstraintViolationException>(
				() =>
				operationService.DeletePrintedOrderItem("Test Comment", WriteoffOptions.WriteoffToCafe(removalType),
				                                        operationService.GetOrderById(order.Id), orderItemProduct,
				                                        adminCredentials));
		}

		/// <summary>
		/// The item is never printed, so DeletePrintedOrderItem with WriteoffToCafe options must be
		/// rejected.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void DeleteNotPrintedOrderItemWithWritingOff()
		{
			var order = CreateOrder(adminCredentials);
			var orderItemGuest = order.Guests.Single();
			var sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

			const decimal productAmount = 1.87M;
			var orderItemProduct = operationService.AddOrderProductItem(Guid.NewGuid(), productAmount, sausage, order,
			                                                            orderItemGuest, null, adminCredentials);

			var removalType = operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithWritingOffTypeId);

			Assert.Throws<ConstraintViolationException>(
				() =>
				operationService.DeletePrintedOrderItem("Test Comment", WriteoffOptions.WriteoffToCafe(removalType),
				                                        operationService.GetOrderById(order.Id), orderItemProduct, adminCredentials));
		}

		/// <summary>
		/// The item is never printed here either. The printed-item deletion, this time with
		/// WithoutWriteoff options and type, must throw ConstraintViolationException.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void DeletePrintedOrderItemWithoutWritingOffTwice()
		{
			var order = CreateOrder(adminCredentials);
			var orderItemGuest = order.Guests.Single();
			var sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

			const decimal productAmount = 1.87M;
			var orderItemProduct = operationService.AddOrderProductItem(Guid.NewGuid(), productAmount, sausage, order,
			                                                            orderItemGuest, null, adminCredentials);

			var removalType = operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);

			Assert.Throws<ConstraintViolationException>(
				() =>
				operationService.DeletePrintedOrderItem("Test Comment", WriteoffOptions.WithoutWriteoff(removalType),
				                                        operationService.GetOrderById(order.Id), orderItemProduct, adminCredentials));
		}

		/// <summary>
		/// Same shape as DeleteNotPrintedOrderItemWithWritingOff: the item is not printed and the
		/// deletion uses WriteoffToCafe with the WithWritingOff type, which must throw
		/// ConstraintViolationException.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void DeletePrintedOrderItemWithWritingOffTwice()
		{
			var order = CreateOrder(adminCredentials);
			var orderItemGuest = order.Guests.Single();
			var sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

			const decimal productAmount = 1.87M;
			var orderItemProduct = operationService.AddOrderProductItem(Guid.NewGuid(), productAmount, sausage, order,
			                                                            orderItemGuest, null, adminCredentials);

			var removalType = operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithWritingOffTypeId);

			Assert.Throws<ConstraintViolationException>(
				() =>
				operationService.DeletePrintedOrderItem("Test Comment", WriteoffOptions.WriteoffToCafe(removalType),
				                                        operationService.GetOrderById(order.Id), orderItemProduct, adminCredentials));
		}

		/// <summary>
		/// Once an item is printed, the ordinary DeleteOrderItem must be refused. Printed items are
		/// removed through DeletePrintedOrderItem in the tests above.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void DeletePrintedOrderItem_UsingMethodForNotPrintedItems()
		{
			var order = CreateOrder(adminCredentials);
			var orderItemGuest = order.Guests.Single();

			const decimal productAmount = 1.5M;
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.SandwichId, productAmount, orderItemGuest);

			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderRootItem>()
			                                                             {
			                                                             	orderItemProduct
			                                                             });

			Assert.Throws<ConstraintViolationException>(
				() =>
				operationService.DeleteOrderItem(operationService.GetOrderById(order.Id), orderItemProduct,
				                                                     adminCredentials));
		}

		/// <summary>
		/// A modifier with amount 1 is added to a product. Only the product is listed for printing,
		/// and then the modifier is deleted through the printed-modifier path with WithoutWriteoff
		/// options. The test passes if that call does not throw.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void DeletePrintedOrderItemModifier()
		{
			var order = CreateOrder(adminCredentials);
			var orderItemGuest = order.Guests.Single();
			var mayonnaise = operationService.GetProductById(EnvironmentSpecificValues.MayonnaiseId);

			const decimal productAmount = 7.5M;
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.SandwichId, productAmount, orderItemGuest);

			const int modifierAmount = 1;
			// The modifier call receives the reloaded order and the product item returned by
			// AddProduct, and submits with the admin credentials.
			var orderItemModifier = operationService.AddOrderModifierItem(modifierAmount, mayonnaise, null, operationService.GetOrderById(order.Id),
			                                                              orderItemProduct, adminCredentials);

			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderRootItem>()
			                                                             {
			                                                             	orderItemProduct
			                                                             });

			var removalType = operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);

			// The delete call takes both the parent product and the modifier, so the service can
			// find the modifier under that product.
			operationService.DeletePrintedOrderModifierItem("Test Comment", WriteoffOptions.WithoutWriteoff(removalType),
			                                                operationService.GetOrderById(order.Id), orderItemProduct,
			                                                orderItemModifier, adminCredentials);
		}

		/// <summary>
		/// With the same setup as the test above, the ordinary DeleteOrderModifierItem must throw
		/// ConstraintViolationException after the product is printed.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void DeletePrintedOrderItemModifier_UsingMethodForNotPrintedItems()
		{
			var order = CreateOrder(adminCredentials);
			var orderItemGuest = order.Guests.Single();
			var mayonnaise = operationService.GetProductById(EnvironmentSpecificValues.MayonnaiseId);

			const decimal productAmount = 7.5M;
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.SandwichId, productAmount, orderItemGuest);

			const int modifierAmount = 1;
			var orderItemModifier = operationService.AddOrderModifierItem(modifierAmount, mayonnaise, null, operationService.GetOrderById(order.Id),
			                                                              orderItemProduct, adminCredentials);

			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderRootItem>
			                                                             {
			                                                             	orderItemProduct
			                                                             });

			Assert.Throws<ConstraintViolationException>(
				() =>
				operationService.DeleteOrderModifierItem(operationService.GetOrderById(order.Id), orderItemProduct,
				                                                             orderItemModifier, adminCredentials));
		}

		/// <summary>
		/// An order that holds a printed product cannot be deleted.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void DeleteOrder_PrintedProduct()
		{
			var order = CreateOrder(adminCredentials);
			var orderItemGuest = order.Guests.Single();

			const decimal productAmount = 1;
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.SausageId, productAmount, orderItemGuest);

			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderRootItem>
			                                                             {
			                                                             	orderItemProduct
			                                                             });

			Assert.Throws<ConstraintViolationException>(
				() =>
				operationService.DeleteOrder(adminCredentials, operationService.GetOrderById(order.Id)));
		}

		/// <summary>
		/// A client, a courier delivery order, a guest and one product are built in a single edit
		/// session and submitted together. PrintBillCheque on the resulting delivery order must
		/// throw ConstraintViolationException.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void PrintBillCheque_DeliveryOrder()
		{
			var editSession = operationService.CreateEditSession();

			var orderType = operationService.GetOrderTypeById(EnvironmentSpecificValues.DeliveryByCourierOrderTypeId);

			// The export time is set one hour after the creation time used for the client and the
			// order.
			var now = DateTime.Now;
			var exportTime = now.AddHours(1);

			// Last() throws when there are no active streets, so the test needs at least one in
			// the environment. Users are read the same way below.
			var street = operationService.GetActiveStreets().Last();
			// Regions may be empty. In that case the address falls back to Guid.Empty for
			// RegionId.
			var region = operationService.GetRegions().LastOrDefault();
			var user = operationService.GetUsers().Last();

			var phoneDto = new PhoneDto
			               	{
			               		PhoneValue = "+79991112233",
			               		IsMain = true
			               	};

			var addressDto = new AddressDto
			                 	{
			                 		StreetId = street.Id,
			                 		RegionId = region?.Id ?? Guid.Empty,
			                 		House = "125A",
			                 		Building = "1/2",
			                 		Flat = "149"
			                 	};

			// The client stub is created first because the delivery order stub below refers to it
			// before anything is submitted.
			var clientStub = editSession.CreateClient(Guid.NewGuid(), "Jenny", new List<PhoneDto> {phoneDto}, null, now);

			// The order takes the phone value from the same PhoneDto given to the client, and a
			// sixty-minute TimeSpan.
			var deliveryOrderStub = editSession.CreateDeliveryOrder(1149, now, phoneDto.PhoneValue,
			                                                        addressDto, exportTime,
			                                                        orderType, clientStub, user, TimeSpan.FromMinutes(60));

			// The guest is added to the delivery order stub, and the product below is attached to
			// that guest stub.
			var orderGuestItemStub = editSession.AddOrderGuest(null, deliveryOrderStub);

			var sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

			// This overload takes no item id, and the added item is not used again after submit.
			editSession.AddOrderProductItem(1, sausage, deliveryOrderStub, orderGuestItemStub);

			// Get maps the delivery order stub to the submitted order that is then passed to
			// PrintBillCheque.
			var submittedEntities = operationService.SubmitChanges(adminCredentials, editSession);
			var deliveryOrder = submittedEntities.Get(deliveryOrderStub);

			Assert.Throws<ConstraintViolationException>(
				() => operationService.PrintBillCheque(adminCredentials, deliveryOrder));
		}

		/// <summary>
		/// An order with only a guest and no items cannot get a bill cheque.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void PrintBillCheque_EmptyOrder()
		{
			var order = CreateOrder(adminCredentials);

			Assert.Throws<ConstraintViolationException>(
				() =>
				operationService.PrintBillCheque(adminCredentials, order));
		}

		/// <summary>
		/// The order's only item is deleted before it is printed, and a bill cheque is then
		/// refused.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void PrintBillCheque_OrderWithDeletedItems()
		{
			var order = CreateOrder(adminCredentials);
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.MashedPotatoesId, 2.5M, order.Guests.Single());

			operationService.DeleteOrderItem(operationService.GetOrderById(order.Id), orderItemProduct,
			                                                      adminCredentials);

			Assert.Throws<ConstraintViolationException>(
				() =>
				operationService.PrintBillCheque(adminCredentials, operationService.GetOrderById(order.Id)));
		}

		/// <summary>
		/// The order's only item is printed and then deleted through the printed path. A bill
		/// cheque is still refused for what is left.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void PrintBillCheque_OrderWithDeletedPrintedItems()
		{
			var removalType = operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);

			var order = CreateOrder(adminCredentials);
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.MashedPotatoesId, 2.5M, order.Guests.Single());

			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id),
			                                 new List<IOrderRootItem>
			                                 	{
			                                 		orderItemProduct
			                                 	});

			operationService.DeletePrintedOrderItem("comment", WriteoffOptions.WithoutWriteoff(removalType),
			                                        operationService.GetOrderById(order.Id), orderItemProduct, adminCredentials);

			Assert.Throws<ConstraintViolationException>(
				() =>
				operationService.PrintBillCheque(adminCredentials, operationService.GetOrderById(order.Id)));
		}


		/// <summary>
		/// Two products are added but only the first is printed, and the single unprinted item is
		/// enough for PrintBillCheque to throw.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void PrintBillCheque_NonPrintedItems()
		{
			var order = CreateOrder(adminCredentials);
			var orderItemGuest = order.Guests.Single();

			const decimal firstOrderItemProductAmount = 21.46M;
			var firstOrderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.BaguetteId, firstOrderItemProductAmount, orderItemGuest);

			const decimal secondOrderItemProductAmount = 2.31M;
			AddProduct(order.Id, EnvironmentSpecificValues.MashedPotatoesId, secondOrderItemProductAmount, orderItemGuest);

			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderRootItem>()
			                                                             {
			                                                             	firstOrderItemProduct
			                                                             });

			Assert.Throws<ConstraintViolationException>(
				() =>
				operationService.PrintBillCheque(adminCredentials, operationService.GetOrderById(order.Id)));
		}

		/// <summary>
		/// Both products are printed, so the bill cheque call is expected to succeed. There is no
		/// assertion: the test passes when nothing throws.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void PrintBillCheque()
		{
			var order = CreateOrder(adminCredentials);
			var orderItemGuest = order.Guests.Single();

			const decimal firstOrderItemProductAmount = 21.46M;
			var firstOrderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.BaguetteId, firstOrderItemProductAmount, orderItemGuest);

			const decimal thirdOrderItemProductAmount = 2.31M;
			var secondOrderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.MashedPotatoesId, thirdOrderItemProductAmount, orderItemGuest);

			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderRootItem>()
			                                                             {
			                                                             	firstOrderItemProduct,
			                                                             	secondOrderItemProduct
			                                                             });

			operationService.PrintBillCheque(adminCredentials, operationService.GetOrderById(order.Id));
		}

		/// <summary>
		/// Both items are printed before BillOrder, and the test passes if billing does not throw.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void BillOrder()
		{
			var order = CreateOrder(adminCredentials);
			var orderItemGuest = order.Guests.Single();

			const decimal firstOrderItemProductAmount = 21.46M;
			var firstOrderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.BaguetteId, firstOrderItemProductAmount, orderItemGuest);

			const decimal secondOrderItemProductAmount = 2.31M;
			var secondOrderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.MashedPotatoesId, secondOrderItemProductAmount, orderItemGuest);

			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderRootItem>()
			                                                             {
			                                                             	firstOrderItemProduct,
			                                                             	secondOrderItemProduct
			                                                             });

			operationService.BillOrder(adminCredentials, operationService.GetOrderById(order.Id), 30);
		}

		/// <summary>
		/// Creating an order with waiterCredentials must throw PermissionDeniedException. Inside
		/// CreateOrder the only call that takes credentials is SubmitChanges.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void BillOrderAgain_UserHasNotPermission()
		{
			Assert.Throws<PermissionDeniedException>(
				() =>
				CreateOrder(waiterCredentials));
		}

		/// <summary>
		/// Picks a random table from the restaurant sections named "Бар", then creates the order
		/// and one guest in an edit session and submits them with the given credentials. Every
		/// caller depends on there being exactly one guest, because each reads it with
		/// Guests.Single().
		/// </summary>
		private IOrder CreateOrder(ICredentials credentials)
		{
			var table = Rand.GetRandom(operationService.GetRestaurantSections().Where(section => section.Name == "Бар").SelectMany(section => section.Tables));

			var editSession = operationService.CreateEditSession();
			var order = editSession.CreateOrder(table);

			// The first argument is null, and the guest is attached to the order stub so both are
			// submitted together.
			editSession.AddOrderGuest(null, order);

			// Get turns the order stub into the submitted order. Later steps still reload it by
			// Id.
			return operationService.SubmitChanges(credentials, editSession).Get(order);
		}

		/// <summary>
		/// Reads the order again before adding, so a second AddProduct on the same order sees the
		/// item added by the first. The new item gets a fresh Guid and is always submitted with
		/// adminCredentials.
		/// </summary>
		private IOrderProductItem AddProduct(Guid orderId, Guid productId, decimal amount, IOrderGuestItem guest)
		{
			var order = operationService.GetOrderById(orderId);
			var product = operationService.GetProductById(productId);
			return operationService.AddOrderProductItem(Guid.NewGuid(), amount, product, order, guest, null, adminCredentials);
		}

		/// <summary>
		/// Supplies six cases. Three comments (a random 256-character Latin-1 string, a single
		/// space and an empty string) are each paired with both the without-write-off and
		/// with-write-off removal type ids, and every case must be rejected.
		/// </summary>
		private static IEnumerable InvalidComments()
		{
			// Together with ValidStrings, these 256-character cases put 255 characters on the
			// accepted side and 256 on the rejected side.
			yield return new TestCaseData(Rand.GetRandomStringLatin1(256), EnvironmentSpecificValues.WithoutWritingOffTypeId);
			yield return new TestCaseData(Rand.GetRandomStringLatin1(256), EnvironmentSpecificValues.WithWritingOffTypeId);

			yield return new TestCaseData(" ", EnvironmentSpecificValues.WithoutWritingOffTypeId);
			yield return new TestCaseData(" ", EnvironmentSpecificValues.WithWritingOffTypeId);

			yield return new TestCaseData("", EnvironmentSpecificValues.WithoutWritingOffTypeId);
			yield return new TestCaseData("", EnvironmentSpecificValues.WithWritingOffTypeId);
		}

		/// <summary>
		/// Supplies four comments that the deletion must accept: 255-character random Latin-1,
		/// numeric and surrogate-symbol strings, and a short string of punctuation marks and a
		/// space.
		/// </summary>
		private static IEnumerable<string> ValidStrings()
		{
			yield return Rand.GetRandomStringLatin1(255);
			yield return Rand.GetRandomStringNumber(255);
			yield return Rand.GetRandomStringSurrogateSymbols(255);
			// This short mixed string contains a space, so comments with spaces are accepted as
			// long as they are not only a single space.
			yield return "\" .'!?-,*@";
		}
	}
}
