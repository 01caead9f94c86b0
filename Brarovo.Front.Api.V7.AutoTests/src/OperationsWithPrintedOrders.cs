/*
 * Runs the plugin operations API against a live environment to check how order items behave once
 * printed. The areas covered are printing items, changing their amount, deleting printed items and
 * modifiers with or without write-off, deleting orders, and printing and cancelling bill cheques.
 * Every test builds its own order through CreateOrder, which submits an edit session that places
 * one guest at a random table, and then adds products through AddProduct or an edit session. Each
 * operation is handed GetOrderById(order.Id) rather than an earlier order object, so it receives
 * the order as re-read after the previous step. SetUp signs in two users by PIN, and the
 * permission tests expect calls made with the second one to be refused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Extensions;
using Brarovo.Framework.Testing;
using NUnit.Framework;

namespace Brarovo.Front.Api.V7.AutoTests.Operations
{
	/// <summary>
	/// Every test is tagged EnvironmentSpecific because it depends on the product, removal type and
	/// order type ids in EnvironmentSpecificValues, on the two PIN users, and on a section named
	/// "Бар" existing in the target environment.
	/// </summary>
	[TestFixture]
	public sealed class OperationsWithPrintedOrders : TestFixtureBase
	{
		#region SetUp

		/// <summary>
		/// These are the expected first entries of PermissionDeniedException.Codes and LocalNames.
		/// FCcbCode pairs with FCcbName and is checked when CancelBill is refused. FCpotbCode pairs
		/// with FCpotbName and is checked when BillOrder is refused.
		/// </summary>
		private const string FCcbCode = "F_CCB";
		private const string FCpotbCode = "F_CPOTB";
		private const string FCcbName = "Авторизовывать опасные операции, связанные с отменой пречека";
		private const string FCpotbName = "Распечатывать пречек на заказы других официантов";

		/// <summary>
		/// Both fields are filled in SetUp before each test. The admin credentials build every
		/// order and item, and the waiter credentials are used only where a call is expected to
		/// throw PermissionDeniedException.
		/// </summary>
		private ICredentials adminCredentials;
		private ICredentials waiterCredentials;

		protected override void SetUp()
		{
			// Both PINs must belong to users in the environment, or authentication fails before
			// any test body runs.
			adminCredentials = PluginContext.Operations.AuthenticateByPin("777");
			waiterCredentials = PluginContext.Operations.AuthenticateByPin("111");
		}
		
		#endregion
		
		#region Печать позиций

		/// <summary>
		/// A real order and item are built first so that the null credentials are the only invalid
		/// argument. That keeps the ArgumentNullException from being caused by anything else.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void PrintOrderItem_OrderCredentialsAreNull()
		{
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();

			// The fractional amount 1.25 shows that a non-integer quantity is accepted when the
			// item is added.
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.SausageId, 1.25m, guest);

			Assert.Throws<ArgumentNullException>(
				() =>
					{
						PluginContext.Operations.PrintOrderItems(null, order, new[] {orderItemProduct});
					});
		}

		/// <summary>
		/// An empty item array is passed instead of null so that the null order is the only null
		/// argument. This test needs no order, so nothing is created.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void PrintOrderItem_OrderIsNull()
		{
			Assert.Throws<ArgumentNullException>(
				() =>
					{
						PluginContext.Operations.PrintOrderItems(adminCredentials, null, Array.Empty<IOrderCookingItem>());
					});
		}

		[Test, Category("EnvironmentSpecific")]
		public void PrintOrderItem_OrderItemIsNull()
		{
			var order = CreateOrder(adminCredentials);

			Assert.Throws<ArgumentNullException>(
				() =>
					{
						PluginContext.Operations.PrintOrderItems(adminCredentials, order, null);
					});
		}

		/// <summary>
		/// An empty but non-null item collection is expected to throw ArgumentException rather than
		/// ArgumentNullException. This separates the empty case from the null case in the previous
		/// test.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void PrintOrderItem_OrderIsEmpty()
		{
			var order = CreateOrder(adminCredentials);

			Assert.Throws<ArgumentException>(
				() =>
					{
						PluginContext.Operations.PrintOrderItems(adminCredentials, order, Array.Empty<IOrderCookingItem>());
					});
		}

		/// <summary>
		/// The item is deleted while it is still unprinted, through the plain DeleteOrderItem.
		/// Printing it afterwards is expected to report the item as not found.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void PrintOrderItem_ProductIsDeleted()
		{
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.SausageId, 1.25m, guest);

			// The order is re-read so that the deletion is applied to an order that already
			// contains the item added just above.
			PluginContext.Operations.DeleteOrderItem(PluginContext.Operations.GetOrderById(order.Id), orderItemProduct, adminCredentials);

			Assert.Throws<EntityNotFoundException>(
				() =>
					{
						PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id),
																new[] {orderItemProduct});
					});
		}

		/// <summary>
		/// Unlike the unprinted case, an item that was printed and then removed through
		/// DeletePrintedOrderItems is expected to raise ConstraintViolationException instead of
		/// EntityNotFoundException. The removal only marks the item as deleted, and a second print
		/// of it is refused.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void PrintOrderItem_ProductIsPrintedAndDeleted()
		{
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.BaguetteId, 2, guest);
			PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });
			// The removal type fetched by WithoutWritingOffTypeId is wrapped by
			// WriteoffOptions.WithoutWriteoff. The same pairing is used by every successful
			// deletion of a printed item in this fixture.
			var removalType = PluginContext.Operations.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);
			PluginContext.Operations.DeletePrintedOrderItems(
				"Comment",
				WriteoffOptions.WithoutWriteoff(removalType),
				PluginContext.Operations.GetOrderById(order.Id),
				new List<IOrderRootItem> { orderItemProduct }.AsReadOnly(),
				adminCredentials);

			Assert.Throws<ConstraintViolationException>(
				() =>
				{
					PluginContext.Operations.PrintOrderItems(
						adminCredentials,
						PluginContext.Operations.GetOrderById(order.Id),
						new[] { orderItemProduct });
				});
		}

		#endregion
		#region Печать заказа

		[Test, Category("EnvironmentSpecific")]
		public void PrintOrderItem()
		{
			// The item ids are generated here, not by the server, so the item can be located in
			// the re-read order with Items.Single(p => p.Id == productFirstId).
			var productFirstId = Guid.NewGuid();
			var modificatorOrderId = Guid.NewGuid();

			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();

			var hamburgerModel = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.HamburgerId);
			var mayonnaiseModel = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MayonnaiseId);

			var editSession = PluginContext.Operations.CreateEditSession();
			// The product and its modifier go into one edit session. The modifier refers to the
			// stub returned for the product, so both are created together when the session is
			// submitted.
			var orderItemFirstAdd = editSession.AddOrderProductItem(productFirstId, 1, hamburgerModel, order, guest);
			// PluginContext.Operations только проверяет, сегодня попросили, а завтра сломают из-за появления нового метода
			// поэтому мы проверяем метод работающий через editSession
			editSession.AddOrderModifierItem(modificatorOrderId, 1, mayonnaiseModel, null, order, orderItemFirstAdd);
			// SubmitChanges returns the submitted entities, and Get maps a stub from the session
			// to the entity that was actually created.
			var submittedEntities = PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

			var orderItemFirstAddSubmitted = submittedEntities.Get(orderItemFirstAdd);
			// The freshly added item must have no PrintTime. This makes the later HasValue check
			// prove that PrintOrderItems set it.
			Assert.IsFalse(
				PluginContext.Operations.GetOrderById(order.Id).Items.Single(p => p.Id == productFirstId).PrintTime.HasValue);
			PluginContext.Operations.PrintOrderItems(
				adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemFirstAddSubmitted });
			// This check confirms that the submitted entity keeps the id chosen before submission,
			// which the Single lookups rely on.
			Assert.AreEqual(productFirstId, orderItemFirstAddSubmitted.Id);
			Assert.IsTrue(
				PluginContext.Operations.GetOrderById(order.Id).Items.Single(p => p.Id == productFirstId).PrintTime.HasValue);
		}

		[Test, Category("EnvironmentSpecific")]
		public void PrintOrderItemsSequentially()
		{
			// Two product ids are generated up front so that both items can be found by id in the
			// final asserts, whichever way each one was added.
			var productFirstId = Guid.NewGuid();
			var productSecondId = Guid.NewGuid();
			var modificatorOrderId = Guid.NewGuid();
			
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();
			
			// не используем здесь PluginContext.Operations.AddOrderProductItem потому что нам нужно взять сабмит
			var hamburgerModel = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.HamburgerId);
			var baguetteModel = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId);
			var mayonnaiseModel = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MayonnaiseId);

			var editSession = PluginContext.Operations.CreateEditSession();
			var orderItemFirstAdd = editSession.AddOrderProductItem(productFirstId, 1, hamburgerModel, order, guest);
			// PluginContext.Operations только проверяет, сегодня попросили, а завтра сломают из-за появления нового метода
			// поэтому мы проверяем метод работающий через editSession
			editSession.AddOrderModifierItem(modificatorOrderId, 1, mayonnaiseModel, null, order, orderItemFirstAdd);
			// The first item and its modifier are submitted through an edit session and printed
			// before the second item exists. The second is then added directly and printed on its
			// own.
			var submittedEntities = PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

			var orderItemFirstAddSubmitted = submittedEntities.Get(orderItemFirstAdd);

			PluginContext.Operations.PrintOrderItems(
				adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemFirstAddSubmitted });

			// The order is re-read before adding the second item so the addition applies to the
			// order after the first print.
			var orderItemSecondAddSubmitted =
				PluginContext.Operations.AddOrderProductItem(
					productSecondId, 25.25m, baguetteModel, PluginContext.Operations.GetOrderById(order.Id), guest, null, adminCredentials);

			PluginContext.Operations.PrintOrderItems(
				adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemSecondAddSubmitted });

			// не знаем состояния позиций, поэтому проверяем как они печатались
			Assert.IsTrue(PluginContext.Operations.GetOrderById(order.Id).Items.Single(
				p => p.Id == productFirstId).PrintTime.HasValue);
			Assert.IsTrue(PluginContext.Operations.GetOrderById(order.Id).Items.Single(
				p => p.Id == productSecondId).PrintTime.HasValue);
		}

		#endregion
		#region Автопечать

		/// <summary>
		/// There is no assertion here. The test passes when printing an item with the
		/// AutoPrintedDishId product completes without throwing.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void PrintAutoPrintedOrderItem()
		{
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.AutoPrintedDishId, 2.25m, guest);

			PluginContext.Operations.PrintOrderItems(
				adminCredentials,
				PluginContext.Operations.GetOrderById(order.Id),
				new[] { orderItemProduct });
		}

		#endregion
		#region Изменение количества позиций

		/// <summary>
		/// The amount moves from 1 to 2 only after the item is printed. The change is expected to
		/// be refused with ConstraintViolationException.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void ChangePrintedOrderItemAmount()
		{
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.SausageId, 1, guest);

			PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });

			Assert.Throws<ConstraintViolationException>(
				() =>
					{
						PluginContext.Operations.ChangeOrderCookingItemAmount(
							2,
							orderItemProduct,
							PluginContext.Operations.GetOrderById(order.Id),
							adminCredentials);
					});
		}

		#endregion
		#region Удаление позиций

		/// <summary>
		/// The Ignore attribute makes NUnit skip this test. Assert.Catch&lt;Exception&gt; accepts
		/// any exception type, so only the fact that passing null write-off options throws would be
		/// checked.
		/// </summary>
		[Ignore("Проверяет ошибку RMS-32584, которая ещё не исправлена")]
		[Test, Category("EnvironmentSpecific")]
		public void DeletePrintedOrderItem_RemovalTypeIsEmpty()
		{
			// Despite its name, this Guid becomes the new item's id in AddOrderProductItem below.
			// It does not identify the order.
			var orderId = Guid.NewGuid();
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();
			var sausageModel = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderItemProduct = PluginContext.Operations.AddOrderProductItem(
				orderId, 1.25m, sausageModel, order, guest, null, adminCredentials);
			PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });

			Assert.Catch<Exception>(
				() =>
					{
						PluginContext.Operations.DeletePrintedOrderItems(
							"Test",
							null,
							PluginContext.Operations.GetOrderById(order.Id),
							new List<IOrderRootItem> { orderItemProduct }.AsReadOnly(),
							adminCredentials);
					});
		}

		/// <summary>
		/// Only a null comment is tried here. Empty and whitespace comments, as well as over-long
		/// ones, are supplied by InvalidComments to DeletePrintedOrderItem_InvalidComment.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void DeletePrintedOrderItem_CommentIsNullOrEmpty()
		{
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.SausageId, 1.25m, guest);
			PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });
			var removalType = PluginContext.Operations.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);

			Assert.Throws<ConstraintViolationException>(
				() =>
					{
						PluginContext.Operations.DeletePrintedOrderItems(
							null,
							WriteoffOptions.WithoutWriteoff(removalType),
							PluginContext.Operations.GetOrderById(order.Id),
							new List<IOrderRootItem> { orderItemProduct }.AsReadOnly(),
							adminCredentials);
					});
		}
		
		/// <summary>
		/// NUnit runs this test once for each TestCaseData from InvalidComments, passing the
		/// comment and a removal type id. Each combination must be rejected by
		/// DeletePrintedOrderItems using WriteoffOptions.Auto.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		[TestCaseSource(nameof(InvalidComments))]
		public void DeletePrintedOrderItem_InvalidComment(string comment, Guid removalType)
		{
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();
			// The amount 9.05 makes no difference to the outcome. The item only has to be printed
			// so that DeletePrintedOrderItems applies to it.
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.SausageId, 9.05m, guest);
			PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });

			Assert.Throws<ConstraintViolationException>(
				() =>
					{
						PluginContext.Operations.DeletePrintedOrderItems(
							comment,
							WriteoffOptions.Auto(PluginContext.Operations.GetRemovalTypeById(removalType)),
							PluginContext.Operations.GetOrderById(order.Id),
							new List<IOrderRootItem> { orderItemProduct }.AsReadOnly(),
							adminCredentials);
					});
		}

		/// <summary>
		/// The removal type fetched by ByFlyerTypeId, wrapped with WriteoffOptions.Auto, is
		/// expected to be refused for a printed item even when the comment is valid.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void DeletePrintedOrderItem_RemovalTypeIsNotAvailableForManualInFront()
		{
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.SausageId, 1.25m, guest);
			PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });
			var removalType = PluginContext.Operations.GetRemovalTypeById(EnvironmentSpecificValues.ByFlyerTypeId);

			Assert.Throws<ConstraintViolationException>(
				() =>
					{
						PluginContext.Operations.DeletePrintedOrderItems(
							"Test",
							WriteoffOptions.Auto(removalType),
							PluginContext.Operations.GetOrderById(order.Id),
							new List<IOrderRootItem> { orderItemProduct }.AsReadOnly(),
							adminCredentials);
					});
		}

		/// <summary>
		/// This runs once for each string from ValidStrings. There is no assertion, so every such
		/// comment passes as long as the deletion completes without throwing.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		[TestCaseSource(nameof(ValidStrings))]
		public void DeletePrintedOrderItem(string comment)
		{
			var productId = Guid.NewGuid();
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();
			var sausageModel = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderItemProduct =
				PluginContext.Operations.AddOrderProductItem(productId, 1.87m, sausageModel, order, guest, null, adminCredentials);
			PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });
			var writeOffAllowedByUser = PluginContext.Operations.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);

			PluginContext.Operations.DeletePrintedOrderItems(
				comment,
				WriteoffOptions.WithoutWriteoff(writeOffAllowedByUser),
				PluginContext.Operations.GetOrderById(order.Id),
				new List<IOrderRootItem> { orderItemProduct }.AsReadOnly(),
				adminCredentials);
		}

		/// <summary>
		/// Three printed items are created so that the write-off deletion targets only the first.
		/// The other two stay printed in the same order.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void DeletePrintedOrderItemWithWritingOff()
		{
			var order = CreateOrder(adminCredentials);
			var user = PluginContext.Operations.GetUser(adminCredentials);
			var guest = order.Guests.Single();
			var flyerDishModel = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.FlyerDishId);
			var sandwichModel = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SandwichId);
			var baguetteModel = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId);

			var editSession = PluginContext.Operations.CreateEditSession();
			// The amounts 1.81, 1.82 and 1.83 differ only slightly and play no part in the
			// outcome. Each item gets a fresh id, and all three are printed in one PrintOrderItems
			// call.
			var orderItemFirstAdd = editSession.AddOrderProductItem(Guid.NewGuid(), 1.81m, flyerDishModel, order, guest);
			var orderItemSecondAdd = editSession.AddOrderProductItem(Guid.NewGuid(), 1.82m, sandwichModel, order, guest);
			var orderItemThirdAdd = editSession.AddOrderProductItem(Guid.NewGuid(), 1.83m, baguetteModel, order, guest);
			var submittedEntities = PluginContext.Operations.SubmitChanges(adminCredentials, editSession);
			PluginContext.Operations.PrintOrderItems(
				adminCredentials,
				PluginContext.Operations.GetOrderById(order.Id),
				new[] { submittedEntities.Get(orderItemFirstAdd), submittedEntities.Get(orderItemSecondAdd), submittedEntities.Get(orderItemThirdAdd) });

			var writeOffAllowedByUser = PluginContext.Operations.GetRemovalTypeById(EnvironmentSpecificValues.WithWritingOffTypeId);

			PluginContext.Operations.DeletePrintedOrderItems(
				"Test Comment",
				WriteoffOptions.WriteoffToCafe(writeOffAllowedByUser),
				PluginContext.Operations.GetOrderById(order.Id),
				new List<IOrderRootItem> { submittedEntities.Get(orderItemFirstAdd) }.AsReadOnly(),
				adminCredentials);
		}

		/// <summary>
		/// This test mismatches the options on purpose. WriteoffToCafe is used with the removal
		/// type from WithoutWritingOffTypeId, and the deletion is expected to fail even though the
		/// item is printed.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void DeletePrintedOrderItemWithoutWritingOff_SetWriteOffType()
		{
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();
			var sausageModel = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderItemProduct =
				PluginContext.Operations.AddOrderProductItem(Guid.NewGuid(), 1.87m, sausageModel, order, guest, null, adminCredentials);
			PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });

			var removalType = PluginContext.Operations.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);

			Assert.Throws<ConstraintViolationException>(
				() =>
					{
						PluginContext.Operations.DeletePrintedOrderItems(
							"Test Comment",
							WriteoffOptions.WriteoffToCafe(removalType),
							PluginContext.Operations.GetOrderById(order.Id),
							new List<IOrderRootItem> { orderItemProduct }.AsReadOnly(),
							adminCredentials);
					});
		}

		/// <summary>
		/// The item is never printed. DeletePrintedOrderItems is expected to refuse it even with a
		/// write-off removal type.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void DeleteNotPrintedOrderItemWithWritingOff()
		{
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();
			var sausageModel = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderItemProduct = PluginContext.Operations.AddOrderProductItem(
				Guid.NewGuid(), 1.87m, sausageModel, order, guest, null, adminCredentials);

			var removalType = PluginContext.Operations.GetRemovalTypeById(EnvironmentSpecificValues.WithWritingOffTypeId);

			Assert.Throws<ConstraintViolationException>(
				() =>
					{
						PluginContext.Operations.DeletePrintedOrderItems(
							"Test Comment",
							WriteoffOptions.WriteoffToCafe(removalType),
							PluginContext.Operations.GetOrderById(order.Id),
							new List<IOrderRootItem> { orderItemProduct }.AsReadOnly(),
							adminCredentials);
					});
		}
		
		/// <summary>
		/// As in the previous test, the item is never printed, so DeletePrintedOrderItems is
		/// expected to throw, here using WithoutWriteoff.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void DeletePrintedOrderItemWithoutWritingOffTwice()
		{
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();
			var sausageModel = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderItemProduct = PluginContext.Operations.AddOrderProductItem(Guid.NewGuid(), 1.87m, sausageModel, order, guest, null, adminCredentials);

			var removalType = PluginContext.Operations.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);
			Assert.Throws<ConstraintViolationException>(
				() =>
					{
						PluginContext.Operations.DeletePrintedOrderItems(
							"Test Comment",
							WriteoffOptions.WithoutWriteoff(removalType),
							PluginContext.Operations.GetOrderById(order.Id),
							new List<IOrderRootItem> { orderItemProduct }.AsReadOnly(),
							adminCredentials);
					});
		}
		
		/// <summary>
		/// The item is left unprinted, and the deletion uses WriteoffToCafe with the write-off
		/// removal type. ConstraintViolationException is expected.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void DeletePrintedOrderItemWithWritingOffTwice()
		{
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();
			var sausageModel = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderItemProduct =
				PluginContext.Operations.AddOrderProductItem(Guid.NewGuid(), 1.87m, sausageModel, order, guest, null, adminCredentials);

			var removalType = PluginContext.Operations.GetRemovalTypeById(EnvironmentSpecificValues.WithWritingOffTypeId);
			Assert.Throws<ConstraintViolationException>(
				() =>
					{
						PluginContext.Operations.DeletePrintedOrderItems(
							"Test Comment",
							WriteoffOptions.WriteoffToCafe(removalType),
							PluginContext.Operations.GetOrderById(order.Id),
							new List<IOrderRootItem> { orderItemProduct }.AsReadOnly(),
							adminCredentials);
					});
		}

		/// <summary>
		/// This is the reverse of the unprinted-deletion tests. Once an item is printed, the plain
		/// DeleteOrderItem is expected to refuse it.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void DeletePrintedOrderItem_UsingMethodForNotPrintedItems()
		{
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.SandwichId, 1.5m, guest);
			PluginContext.Operations.PrintOrderItems(
				adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });
			Assert.Throws<ConstraintViolationException>(
				() => { PluginContext.Operations.DeleteOrderItem(PluginContext.Operations.GetOrderById(order.Id), orderItemProduct, adminCredentials); });
		}

		/// <summary>
		/// Only the parent product is passed to PrintOrderItems, yet the modifier added before
		/// printing is removed through DeletePrintedOrderModifierItem. The test passes when no
		/// exception is thrown.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void DeletePrintedOrderItemModifier()
		{
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();
			var mayonnaiseModel = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MayonnaiseId);
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.SandwichId, 0.75m, guest);
			// The order is re-read so that the modifier is attached to an order that already
			// contains the product. The modifier's parent is the product item returned by
			// AddProduct.
			var orderItemModifier = PluginContext.Operations.AddOrderModifierItem(
				1, mayonnaiseModel, null, PluginContext.Operations.GetOrderById(order.Id), orderItemProduct, adminCredentials);
			PluginContext.Operations.PrintOrderItems(
				adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });
			var removalType = PluginContext.Operations.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);

			PluginContext.Operations.DeletePrintedOrderModifierItem(
				"Test Comment",
				WriteoffOptions.WithoutWriteoff(removalType),
				PluginContext.Operations.GetOrderById(order.Id),
				orderItemProduct,
				orderItemModifier,
				adminCredentials);
		}

		/// <summary>
		/// This mirrors the product case for modifiers. After its parent is printed, a modifier
		/// cannot be removed with the plain DeleteOrderModifierItem.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void DeletePrintedOrderItemModifier_UsingMethodForNotPrintedItems()
		{
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();
			var mayonnaiseModel = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MayonnaiseId);
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.SandwichId, 0.75m, guest);
			var orderItemModifier = PluginContext.Operations.AddOrderModifierItem(
				1, mayonnaiseModel, null, PluginContext.Operations.GetOrderById(order.Id), orderItemProduct, adminCredentials);
			PluginContext.Operations.PrintOrderItems(
				adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });
			Assert.Throws<ConstraintViolationException>(
				() =>
					{
						PluginContext.Operations.DeleteOrderModifierItem(
							PluginContext.Operations.GetOrderById(order.Id),
							orderItemProduct,
							orderItemModifier,
							adminCredentials);
					});
		}
		#endregion
		#region Удаление заказа

		/// <summary>
		/// An order that holds a printed item cannot be deleted directly. DeleteOrder is expected
		/// to throw ConstraintViolationException.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void DeleteOrder_PrintedProduct()
		{
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();
			var orderItemProduct = AddProduct(order.Id, EnvironmentSpecificValues.SausageId, 1, guest);
			PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });

			Assert.Throws<ConstraintViolationException>(
				() =>
					{
						PluginContext.Operations.DeleteOrder(adminCredentials, PluginContext.Operations.GetOrderById(order.Id));
					});
		}

		#endregion
		#region Печать пречека
		/// <summary>
		/// A delivery order is built in a single edit session together with a new client, a guest
		/// and one product. The product is never printed, and printing the bill cheque is expected
		/// to throw ConstraintViolationException.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void PrintBillCheque_DeliveryOrder()
		{
			var editSession = PluginContext.Operations.CreateEditSession();

			var deliveryByCourierType = PluginContext.Operations.GetOrderTypeById(EnvironmentSpecificValues.DeliveryByCourierOrderTypeId);

			// The start time is reused as the client's birthday. The pickup time is one hour after
			// the start.
			var startTime = DateTime.Now;
			var pickedUpTime = startTime.AddHours(1);

			// Last() throws when the street or user list is empty. LastOrDefault allows the region
			// list to be empty, and in that case Guid.Empty is passed as RegionId.
			var street = PluginContext.Operations.GetActiveStreets().Last();
			var region = PluginContext.Operations.GetRegions().LastOrDefault();

			var validUser = PluginContext.Operations.GetUsers().Last();

			var phoneDto = new PhoneDto
				{
					PhoneValue = "+79991112233",
					IsMain = true
				};
			var clientAddress = new AddressDto
				{
					StreetId = street.Id,
					RegionId = region?.Id ?? Guid.Empty,
					House = "125A",
					Building = "1/2",
					Flat = "149"
				};

			// The client is created without an address. The address is given only to the delivery
			// order through orderAddress.
			var newClient = editSession.CreateClient(
				id: Guid.NewGuid(),
				name: "Jenny",
				phones: new List<PhoneDto> { phoneDto },
				address: null,
				birthday: startTime);

			var newDeliveryOrder = editSession.CreateDeliveryOrder(
				deliveryOrderCustomNumber: 1149,
				startTime: startTime,
				phone: phoneDto.PhoneValue,
				orderAddress: clientAddress,
				pickedUpTime: pickedUpTime,
				orderType: deliveryByCourierType,
				client: newClient,
				user: validUser,
				timeSpan: TimeSpan.FromMinutes(60),
				service: false);

			// AddOrderGuest returns a stub that is used as the guest of the product item in the
			// same session.
			var newOrderGuestItemStub = editSession.AddOrderGuest(order: newDeliveryOrder);
			var newOrderProductItemStub = editSession.AddOrderProductItem(
				amount: 1,
				product: PluginContext.Operations.GetProductById(productId: EnvironmentSpecificValues.SausageId),
				order: newDeliveryOrder,
				guest: newOrderGuestItemStub);

			var submittedEntities = PluginContext.Operations.SubmitChanges(
				credentials: adminCredentials,
				editSession: editSession);

			// Get turns the delivery order stub into the submitted order that is passed to
			// PrintBillCheque.
			var deliveryOrder = submittedEntities.Get(newDeliveryOrder);

			Assert.Throws<ConstraintViolationException>(
				() =>
				{
					PluginContext.Operations.PrintBillCheque(
						adminCredentials,
						deliveryOrder,
						PrinterSelectionMode.UseCurrent);
				});
		}

		/// <summary>
		/// An order with only a guest and no items cannot have a bill cheque printed.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void PrintBillCheque_EmptyOrder()
		{
			var order = CreateOrder(adminCredentials);

			Assert.Throws<ConstraintViolationException>(
				() =>
				{
					PluginContext.Operations.PrintBillCheque(adminCredentials, order, PrinterSelectionMode.UseCurrent);
				});
		}

		/// <summary>
		/// The only item was deleted before being printed, so the order has nothing billable.
		/// PrintBillCheque is expected to throw.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void PrintBillCheque_OrderWithDeletedItems()
		{
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();

			var orderItemProduct = AddProduct(
				order.Id,
				EnvironmentSpecificValues.MashedPotatoesId,
				2.5m,
				guest);
			PluginContext.Operations.DeleteOrderItem(
				PluginContext.Operations.GetOrderById(order.Id),
				orderItemProduct,
				adminCredentials);

			Assert.Throws<ConstraintViolationException>(
				() =>
				{
					PluginContext.Operations.PrintBillCheque(
						adminCredentials,
						PluginContext.Operations.GetOrderById(order.Id),
						PrinterSelectionMode.UseCurrent);
				});
		}

		/// <summary>
		/// The item is printed and then removed through DeletePrintedOrderItems. The order is left
		/// with a deleted printed item, and printing the bill is expected to fail.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void PrintBillCheque_OrderWithDeletedPrintedItems()
		{
			var writeOffAllowedByUser = PluginContext.Operations.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);

			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();

			var orderItemProduct = AddProduct(
				order.Id,
				EnvironmentSpecificValues.MashedPotatoesId,
				2.5m,
				guest);
			PluginContext.Operations.PrintOrderItems(
				adminCredentials,
				PluginContext.Operations.GetOrderById(order.Id),
				new[] { orderItemProduct });
			PluginContext.Operations.DeletePrintedOrderItems(
				"comment",
				WriteoffOptions.WithoutWriteoff(writeOffAllowedByUser),
				PluginContext.Operations.GetOrderById(order.Id),
				new List<IOrderRootItem> { orderItemProduct }.AsReadOnly(),
				adminCredentials);

			Assert.Throws<ConstraintViolationException>(
				() =>
				{
					PluginContext.Operations.PrintBillCheque(
						adminCredentials,
						PluginContext.Operations.GetOrderById(order.Id),
						PrinterSelectionMode.UseCurrent);
				});
		}

		/// <summary>
		/// Only the first of the two items is printed, and the mashed potatoes item stays
		/// unprinted. This is enough for PrintBillCheque to be refused.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void PrintBillCheque_NonPrintedItems()
		{
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();

			var orderItemProduct = AddProduct(
				order.Id,
				EnvironmentSpecificValues.BaguetteId,
				21.46m,
				guest);
			AddProduct(
				order.Id,
				EnvironmentSpecificValues.MashedPotatoesId,
				2.31m,
				guest);

			PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });

			Assert.Throws<ConstraintViolationException>(
				() =>
				{
					PluginContext.Operations.PrintBillCheque(
						adminCredentials,
						PluginContext.Operations.GetOrderById(order.Id),
						PrinterSelectionMode.UseCurrent);
				});
		}

		/// <summary>
		/// The admin creates the order and prints all of its items, so billing is otherwise
		/// allowed. Only the waiter's lack of permission should stop BillOrder.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void BillAnotherWaiterOrder_UserHasNotPermission()
		{
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();

			var orderProductItemFirst = AddProduct(
				order.Id, EnvironmentSpecificValues.BaguetteId, 21.46m, guest);
			var orderProductItemSecond = AddProduct(
				order.Id, EnvironmentSpecificValues.MashedPotatoesId, 2.31m, guest);
			PluginContext.Operations.PrintOrderItems(
				adminCredentials,
				PluginContext.Operations.GetOrderById(order.Id),
				new[] { orderProductItemFirst, orderProductItemSecond });

			var exception = Assert.Throws<PermissionDeniedException>(
				() => PluginContext.Operations.BillOrder(
					waiterCredentials,
					PluginContext.Operations.GetOrderById(order.Id),
					30));

			// The first code and local name in the exception identify which permission was
			// missing. Here they must be the FCpotb pair.
			Assert.That(exception.Codes.FirstOrDefault(), Is.EqualTo(FCpotbCode));
			Assert.That(exception.LocalNames.FirstOrDefault(), Is.EqualTo(FCpotbName));
		}

		/// <summary>
		/// This is the success path for the bill cheque. Every item is printed and none is deleted,
		/// so PrintBillCheque is expected to complete.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void PrintBillCheque()
		{
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();

			var orderProductItemFirst = AddProduct(
				order.Id, EnvironmentSpecificValues.BaguetteId, 21.46m, guest);
			var orderProductItemSecond = AddProduct(
				order.Id, EnvironmentSpecificValues.MashedPotatoesId, 2.31m, guest);
			PluginContext.Operations.PrintOrderItems(
				adminCredentials,
				PluginContext.Operations.GetOrderById(order.Id),
				new[] { orderProductItemFirst, orderProductItemSecond });

			PluginContext.Operations.PrintBillCheque(
				adminCredentials,
				PluginContext.Operations.GetOrderById(order.Id),
				PrinterSelectionMode.UseCurrent);
		}

		#endregion

		#region Пречек

		/// <summary>
		/// BillOrder succeeds under the same conditions as PrintBillCheque above: all items printed
		/// and admin credentials.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void BillOrder()
		{
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();

			var orderProductItemFirst = AddProduct(
				order.Id, EnvironmentSpecificValues.BaguetteId, 21.46m, guest);
			var orderProductItemSecond = AddProduct(
				order.Id, EnvironmentSpecificValues.MashedPotatoesId, 2.31m, guest);
			PluginContext.Operations.PrintOrderItems(
				adminCredentials,
				PluginContext.Operations.GetOrderById(order.Id),
				new[] { orderProductItemFirst, orderProductItemSecond });

			PluginContext.Operations.BillOrder(
				adminCredentials,
				PluginContext.Operations.GetOrderById(order.Id),
				30);
		}

		#endregion
		#region Отмена пречека

		/// <summary>
		/// The order must exist so that the null credentials are the only null argument.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void CancelBill_CredentialsAreNull()
		{
			var order = CreateOrder(adminCredentials);
			Assert.Throws<ArgumentNullException>(() => { PluginContext.Operations.CancelBill(null, order); });
		}

		[Test, Category("EnvironmentSpecific")]
		public void CancelBill_OrderIsNull()
		{
			// An order is still created before the null check, even though its result is
			// discarded.
			CreateOrder(adminCredentials);
			Assert.Throws<ArgumentNullException>(() => { PluginContext.Operations.CancelBill(adminCredentials, null); });
		}

		/// <summary>
		/// The item is added but never printed or billed, so the order has no bill to cancel.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void CancelBill_OrderStatusIsNew()
		{
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();
			AddProduct(order.Id, EnvironmentSpecificValues.BaguetteId, 0.95m, guest);

			Assert.Throws<ConstraintViolationException>(
				() => { PluginContext.Operations.CancelBill(adminCredentials, PluginContext.Operations.GetOrderById(order.Id)); });
		}

		/// <summary>
		/// The printed item is removed, which then allows the whole order to be deleted. CancelBill
		/// receives the order object returned by CreateOrder, not a re-read one.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void CancelBill_OrderStatusIsDeleted()
		{
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();

			var orderProductItemFirst = AddProduct(order.Id, EnvironmentSpecificValues.BaguetteId, 0.95m, guest);
			PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new List<IOrderCookingItem> { orderProductItemFirst }.AsReadOnly());
			const string comment = "Guest refused.";
			var removalType = PluginContext.Operations.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);
			PluginContext.Operations.DeletePrintedOrderItems(
				comment,
				WriteoffOptions.WithoutWriteoff(removalType),
				PluginContext.Operations.GetOrderById(order.Id),
				new List<IOrderRootItem> { orderProductItemFirst }.AsReadOnly(),
				adminCredentials);
			PluginContext.Operations.DeleteOrder(adminCredentials, PluginContext.Operations.GetOrderById(order.Id));

			Assert.Throws<ConstraintViolationException>(
				() => { PluginContext.Operations.CancelBill(adminCredentials, order); });
		}

		/// <summary>
		/// The first CancelBill is expected to succeed after BillOrder. The second call, on the
		/// re-read order, is expected to throw because there is no bill left to cancel.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void CancellBill_BillHasAlreadyBeenCanceled()
		{
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();

			var orderProductItemFirst = AddProduct(order.Id, EnvironmentSpecificValues.BaguetteId, 0.95m, guest);
			PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new List<IOrderCookingItem> { orderProductItemFirst }.AsReadOnly());

			PluginContext.Operations.BillOrder(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), 30);
			PluginContext.Operations.CancelBill(adminCredentials, PluginContext.Operations.GetOrderById(order.Id));

			Assert.Throws<ConstraintViolationException>(
				() =>
				{
					PluginContext.Operations.CancelBill(adminCredentials, PluginContext.Operations.GetOrderById(order.Id));
				});
		}

		/// <summary>
		/// Billing is done with admin credentials, so only the cancellation is attempted by the
		/// waiter. The refusal must name the FCcb permission.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void CancelBill_UserWithoutPermission()
		{
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();

			var orderProductItemFirst = AddProduct(order.Id, EnvironmentSpecificValues.BaguetteId, 1, guest);

			PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new List<IOrderCookingItem> { orderProductItemFirst }.AsReadOnly());

			PluginContext.Operations.BillOrder(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), 30);

			var exception = Assert.Throws<PermissionDeniedException>(
				() => PluginContext.Operations.CancelBill(waiterCredentials, PluginContext.Operations.GetOrderById(order.Id)));

			Assert.That(exception.Codes.FirstOrDefault(), Is.EqualTo(FCcbCode));
			Assert.That(exception.LocalNames.FirstOrDefault(), Is.EqualTo(FCcbName));
		}

		/// <summary>
		/// PrintBillCheque moves the order to OrderStatus.Bill, and CancelBill returns it to
		/// OrderStatus.New. Each status is read from a freshly fetched order.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void CancelBillCheque()
		{
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();

			var orderProductItemFirst = AddProduct(order.Id, EnvironmentSpecificValues.BaguetteId, 21.46m, guest);
			var orderProductItemSecond = AddProduct(order.Id, EnvironmentSpecificValues.MashedPotatoesId, 2.31m, guest);

			PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new List<IOrderCookingItem> { orderProductItemFirst, orderProductItemSecond }.AsReadOnly());

			PluginContext.Operations.PrintBillCheque(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), PrinterSelectionMode.UseCurrent);
			Assert.AreEqual(PluginContext.Operations.GetOrderById(order.Id).Status, OrderStatus.Bill);
			PluginContext.Operations.CancelBill(adminCredentials, PluginContext.Operations.GetOrderById(order.Id));
			Assert.AreEqual(PluginContext.Operations.GetOrderById(order.Id).Status, OrderStatus.New);
		}

		/// <summary>
		/// This follows the same Bill to New round trip as CancelBillCheque, but the bill comes
		/// from BillOrder instead of PrintBillCheque.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void CancelBill()
		{
			var order = CreateOrder(adminCredentials);
			var guest = order.Guests.Single();

			var orderProductItemFirst = AddProduct(order.Id, EnvironmentSpecificValues.BaguetteId, 21.46m, guest);
			var orderProductItemSecond = AddProduct(order.Id, EnvironmentSpecificValues.MashedPotatoesId, 2.31m, guest);

			PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new List<IOrderCookingItem> { orderProductItemFirst, orderProductItemSecond }.AsReadOnly());

			PluginContext.Operations.BillOrder(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), 30);
			Assert.AreEqual(PluginContext.Operations.GetOrderById(order.Id).Status, OrderStatus.Bill);
			PluginContext.Operations.CancelBill(adminCredentials, PluginContext.Operations.GetOrderById(order.Id));
			Assert.AreEqual(PluginContext.Operations.GetOrderById(order.Id).Status, OrderStatus.New);
		}

		#endregion
		#region [Private Methods]

		/// <summary>
		/// Creating an order with the waiter's credentials is expected to throw
		/// PermissionDeniedException at submission inside CreateOrder. No code or name is checked
		/// here.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void BillOrderAgain_UserHasNotPermission()
		{
			Assert.Throws<PermissionDeniedException>(
				() => CreateOrder(waiterCredentials));
		}

		/// <summary>
		/// This builds a new order at a random table for the given credentials and returns the
		/// submitted order. It holds one guest and no items, which is why callers can use
		/// Guests.Single().
		/// </summary>
		private IOrder CreateOrder(ICredentials credentials)
		{
			// The query flattens the tables of every restaurant section named "Бар" in the host
			// terminal group. Rand.GetRandom then picks one of those tables, so separate orders
			// may land on different tables.
			var target = Rand.GetRandom(
				from tg in PluginContext.Operations.GetTerminalsGroupRestaurantSections(PluginContext.Operations.GetHostTerminalsGroup())
				where tg.Name == "Бар"
				from tb in tg.Tables
				select tb);

			var editSession = PluginContext.Operations.CreateEditSession();
			var order = editSession.CreateOrder(target);
			editSession.AddOrderGuest(order: order);
			// The order and its guest are written in one SubmitChanges call. Get(order) returns
			// the submitted order rather than the session stub.
			return PluginContext.Operations.SubmitChanges(credentials, editSession).Get(order);
		}

		/// <summary>
		/// This adds a product to the order under a fresh random item id and returns the created
		/// item. Admin credentials are always used, whichever credentials created the order.
		/// </summary>
		private IOrderProductItem AddProduct(Guid orderId, Guid productId, decimal amount, IOrderGuestItem guest)
		{
			// The order is re-read by id so the new item is added to the order as it stands after
			// earlier additions or prints.
			var order = PluginContext.Operations.GetOrderById(orderId);
			var product = PluginContext.Operations.GetProductById(productId);
			return PluginContext.Operations.AddOrderProductItem(Guid.NewGuid(), amount, product, order, guest, null, adminCredentials);
		}

		/// <summary>
		/// This yields six cases: three invalid comments, each paired with both the
		/// without-write-off and the with-write-off removal type ids. The 256-character random
		/// Latin-1 string is one character longer than the 255-character strings accepted in
		/// ValidStrings.
		/// </summary>
		private static IEnumerable InvalidComments()
		{
			yield return new TestCaseData(Rand.GetRandomStringLatin1(256), EnvironmentSpecificValues.WithoutWritingOffTypeId);
			yield return new TestCaseData(Rand.GetRandomStringLatin1(256), EnvironmentSpecificValues.WithWritingOffTypeId);
			// A single space and an empty string are supplied as comments, and both are expected
			// to be rejected like the over-long one.
			yield return new TestCaseData(" ", EnvironmentSpecificValues.WithoutWritingOffTypeId);
			yield return new TestCaseData(" ", EnvironmentSpecificValues.WithWritingOffTypeId);
			yield return new TestCaseData("", EnvironmentSpecificValues.WithoutWritingOffTypeId);
			yield return new TestCaseData("", EnvironmentSpecificValues.WithWritingOffTypeId);
		}

		/// <summary>
		/// This yields the comments that DeletePrintedOrderItem must accept: 255-character Latin-1,
		/// digit and surrogate-symbol strings from Rand, plus a fixed string of punctuation and
		/// spaces.
		/// </summary>
		private static IEnumerable<string> ValidStrings()
		{
			yield return Rand.GetRandomStringLatin1(255);
			yield return Rand.GetRandomStringNumber(255);
			yield return Rand.GetRandomStringSurrogateSymbols(255);
			// The fixed string mixes quotes, a dot, an apostrophe and other punctuation with a
			// leading space. It checks that such characters are allowed when the comment is not
			// blank.
			yield return "\" .'!?-,*@";
		}

		#endregion
	}
}
