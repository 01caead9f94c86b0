/*
 * Exercises deleting dine-in orders and cancelling new delivery orders through IOperationService
 * against a live environment, checking which order states allow removal. Each test builds its
 * order with CreateOrder or CreateDeliveryOrder, which stage changes in an edit session and submit
 * them with the admin credentials. Some tests then add, print or delete items before calling the
 * removal operation. SetUp fills the shared service and credential fields before every test. A
 * test passes either because the removal call returns without throwing, or because Assert.Throws
 * sees the expected exception type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Extensions;
using WriteoffOptions = Brarovo.Front.Api.Data.Orders.WriteoffOptions;

namespace Brarovo.Front.Api.V6.AutoTests.Operations {
	[TestFixture]
	public sealed class OperationsWithRemovableOrdersAndDeliveries : TestFixtureBase {
		/// <summary>
		/// Resolved in SetUp; every test and both factory helpers go through this one service
		/// instance.
		/// </summary>
		IOperationService operationService;
		ICredentials adminCredentials;
		/// <summary>
		/// Used only by RemoveDelivery_UserWithoutPermission, where the cancellation call is
		/// expected to fail with PermissionDeniedException.
		/// </summary>
		ICredentials managerCredentials;

		const string ClientName = "Petr Sergeevich";
		const string ClientPhone = "+77979797979";

		protected override void SetUp() {
			operationService = ServiceProvider.Instance.GetService<IOperationService>();
			// Both authentications run before every test, so a PIN the target environment rejects
			// makes every test fail in setup.
			adminCredentials = operationService.AuthenticateByPin("777");
			managerCredentials = operationService.AuthenticateByPin("444");
		}

		[Test]
		[Category(TestCategoryNames.EnvironmentSpecific)]
		public void RemoveOrder_WithoutProducts() {
			// The minimal case is an order with one unnamed guest and no items, deleted straight
			// away; the test passes if no exception is thrown.
			IOrder order = CreateOrder();

			operationService.DeleteOrderAndHideItemsFromOlap(adminCredentials, order);
		}

		[Test]
		[Category(TestCategoryNames.EnvironmentSpecific)]
		public void RemoveOrder_WithNotPrintedProducts() {
			var product = operationService.GetProductById(EnvironmentSpecificValues.HamburgerId);
			var modifier = operationService.GetProductById(EnvironmentSpecificValues.MayonnaiseId);

			var newOrder = CreateOrder();

			// The product and its modifier are staged in one session and submitted together, and
			// the modifier is attached to the product item stub returned by the previous call.
			var session = operationService.CreateEditSession();
			// A quantity of 1.5 checks that a fractional amount does not block deletion.
			var newOrderProductItem = session.AddOrderProductItem(1.5M, product, newOrder, newOrder.Guests.First());
			session.AddOrderModifierItem(1, modifier, null, newOrder, newOrderProductItem);

			operationService.SubmitChanges(adminCredentials, session);

			// The order is reloaded because newOrder was obtained before the items were submitted.
			var order = operationService.GetOrderById(newOrder.Id);
			operationService.DeleteOrderAndHideItemsFromOlap(adminCredentials, order);
		}

		[Test]
		[Category(TestCategoryNames.EnvironmentSpecific)]
		public void RemoveOrder_WithProductsDeletedWithoutWriteoff() {
			var sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var removalType = operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);

			var newOrder = CreateOrder();

			// This overload submits the item directly with admin credentials instead of through an
			// explicit edit session.
			var newOrderProductItem = operationService.AddOrderProductItem(1, sausage, newOrder, newOrder.Guests.First(), null, adminCredentials);

			var loadedOrder = operationService.GetOrderById(newOrder.Id);
			// Printing is what turns the later DeletePrintedOrderItem call into the deletion of a
			// printed item.
			operationService.PrintOrderItems(adminCredentials, loadedOrder, new[] {newOrderProductItem});

			// Each call receives a freshly loaded order, because the call before it changed the
			// order on the server.
			operationService.DeletePrintedOrderItem("Delete printed product without writeoff.", WriteoffOptions.WithoutWriteoff(removalType),
				operationService.GetOrderById(newOrder.Id), newOrderProductItem, adminCredentials);
			
			// Deletion is expected to succeed here: a printed item removed without writeoff does
			// not block it, unlike the writeoff case below.
			operationService.DeleteOrderAndHideItemsFromOlap(adminCredentials, operationService.GetOrderById(newOrder.Id));
		}

		[Test]
		[Category(TestCategoryNames.EnvironmentSpecific)]
		public void RemoveOrder_WithPrintedProducts() {
			var sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

			var newOrder = CreateOrder();

			var newOrderProductItem = operationService.AddOrderProductItem(1, sausage, newOrder, newOrder.Guests.First(), null, adminCredentials);

			var loadedOrder = operationService.GetOrderById(newOrder.Id);
			operationService.PrintOrderItems(adminCredentials, loadedOrder, new[] { newOrderProductItem });

			// Удалить заказ с распечатанными блюдами можно только с правами мастера
			Assert.Throws<ConstraintViolationException>(() =>
				operationService.DeleteOrderAndHideItemsFromOlap(adminCredentials, operationService.GetOrderById(newOrder.Id)));
		}

		[Test]
		[Category(TestCategoryNames.EnvironmentSpecific)]
		public void RemoveOrder_WithProductsDeletedWithWriteoff() {
			var sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var removalType = operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithWritingOffTypeId);

			var newOrder = CreateOrder();

			var newOrderProductItem = operationService.AddOrderProductItem(1, sausage, newOrder, newOrder.Guests.First(), null, adminCredentials);

			var loadedOrder = operationService.GetOrderById(newOrder.Id);
			operationService.PrintOrderItems(adminCredentials, loadedOrder, new[] {newOrderProductItem});

			// The sequence matches the no-writeoff test apart from WriteoffToCafe, yet here the
			// order deletion that follows is expected to throw.
			operationService.DeletePrintedOrderItem("Delete printed product with writeoff.", WriteoffOptions.WriteoffToCafe(removalType),
				operationService.GetOrderById(newOrder.Id), newOrderProductItem, adminCredentials);

			// Удалить заказ с распечатанными блюдами можно только с правами мастера
			Assert.Throws<ConstraintViolationException>(() =>
				operationService.DeleteOrderAndHideItemsFromOlap(adminCredentials, operationService.GetOrderById(newOrder.Id)));
		}

		[Test]
		[Category(TestCategoryNames.EnvironmentSpecific)]
		public void RemoveOrder_OrderIsRemoved() {
			IOrder order = CreateOrder();

			// The first deletion succeeds; the same order object is then reused for a second
			// attempt.
			operationService.DeleteOrderAndHideItemsFromOlap(adminCredentials, order);

			// A repeated deletion is expected to raise InvalidOperationException, not the
			// ConstraintViolationException used for printed items.
			Assert.Throws<InvalidOperationException>(() =>
				operationService.DeleteOrderAndHideItemsFromOlap(adminCredentials, order));
		}

		[Test]
		[Category(TestCategoryNames.EnvironmentSpecific)]
		public void RemoveOrder_OrderWithBanquet() {
			// The client is created in its own session and submitted first, because CreateBanquet
			// takes the persisted client that Get(clientStub) resolves from the submit result.
			PhoneDto phone = new PhoneDto { PhoneValue = ClientPhone, IsMain = true };
			var createClientSession = operationService.CreateEditSession();
			var clientStub = createClientSession.CreateClient(Guid.NewGuid(), ClientName, new List<PhoneDto> { phone }, null, DateTime.Now);
			var client = operationService.SubmitChanges(adminCredentials, createClientSession).Get(clientStub);

			var newOrder = CreateOrder();
			// This adds a second, named guest; the order already holds the unnamed guest from
			// CreateOrder.
			operationService.AddOrderGuest(ClientName, newOrder, adminCredentials);

			// The banquet is booked three hours ahead and bound to a freshly reloaded copy of the
			// order.
			var reserve = operationService.CreateBanquet(DateTime.Now + TimeSpan.FromHours(3), client, operationService.GetOrderById(newOrder.Id), adminCredentials);

			operationService.DeleteOrderAndHideItemsFromOlap(adminCredentials, operationService.GetOrderById(newOrder.Id));

			// Во время удаления заказа, бронь остается активной
			Assert.AreEqual(ReserveStatus.Active, operationService.GetReserveById(reserve.Id).Status);

			// Cancellation uses the reserve object obtained before the order was deleted, and the
			// status is then re-read from the service.
			operationService.CancelReserve(adminCredentials, reserve, ReserveCancelReason.Fake);

			// После удаления заказа можно отменить бронь
			Assert.AreEqual(ReserveStatus.Canceled, operationService.GetReserveById(reserve.Id).Status);
		}

		[Test]
		[Category(TestCategoryNames.EnvironmentSpecific)]
		public void RemoveDelivery_WithNotPrintedProducts() {
			var deliveryOrder = CreateDeliveryOrder();

			// Last throws InvalidOperationException if the environment returns no cancel causes,
			// so the test depends on at least one existing.
			var deliveryCancelCause = operationService.GetDeliveryCancelCauses().Last();

			operationService.CancelNewDeliveryAndHideItemsFromOlap(adminCredentials, deliveryOrder, deliveryCancelCause);
		}

		[Test]
		[Category(TestCategoryNames.EnvironmentSpecific)]
		public void RemoveDelivery_WithPreliminaryPayments() {
			var cashPaymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			var deliveryCancelCause = operationService.GetDeliveryCancelCauses().Last();

			var deliveryOrder = CreateDeliveryOrder();
			// A 150 cash preliminary payment is submitted on the delivery; the test checks that
			// the payment does not stop cancellation.
			operationService.AddPreliminaryPaymentItem(150, null, cashPaymentType, deliveryOrder, adminCredentials);

			operationService.CancelNewDeliveryAndHideItemsFromOlap(adminCredentials, deliveryOrder, deliveryCancelCause);
		}

		[Test]
		[Category(TestCategoryNames.EnvironmentSpecific)]
		public void RemoveDelivery_WithProductsDeletedWithoutWriteoff() {
			var removalType = operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);

			var deliveryCancelCause = operationService.GetDeliveryCancelCauses().Last();

			var deliveryOrder = CreateDeliveryOrder();
			// CreateDeliveryOrder adds exactly one product item, so First selects that sausage
			// item; OfType skips items of other kinds.
			var orderItem = deliveryOrder.Items.OfType<IOrderCookingItem>().First();

			// Printing takes a reloaded delivery, whereas the cancel call below receives the
			// deliveryOrder object created before printing.
			operationService.PrintOrderItems(adminCredentials, operationService.GetDeliveryOrderById(deliveryOrder.Id), new [] {orderItem});

			operationService.DeletePrintedOrderItem("Delete printed product without writeoff.", WriteoffOptions.WithoutWriteoff(removalType),
				operationService.GetDeliveryOrderById(deliveryOrder.Id), orderItem, adminCredentials);

			operationService.CancelNewDeliveryAndHideItemsFromOlap(adminCredentials, deliveryOrder, deliveryCancelCause);
		}

		[Test]
		[Category(TestCategoryNames.EnvironmentSpecific)]
		public void RemoveDelivery_WithPrintedProducts() {
			var deliveryCancelCause = operationService.GetDeliveryCancelCauses().Last();

			var deliveryOrder = CreateDeliveryOrder();
			// Without a later deletion the printed item remains, so cancellation with admin
			// credentials is expected to be rejected.
			var orderItem = deliveryOrder.Items.OfType<IOrderCookingItem>().First();

			operationService.PrintOrderItems(adminCredentials, operationService.GetDeliveryOrderById(deliveryOrder.Id), new[] { orderItem });

			// Удалить заказ с распечатанными блюдами можно только с правами мастера
			Assert.Throws<ConstraintViolationException>(() =>
				operationService.CancelNewDeliveryAndHideItemsFromOlap(adminCredentials, deliveryOrder, deliveryCancelCause));
		}

		[Test]
		[Category(TestCategoryNames.EnvironmentSpecific)]
		public void RemoveDelivery_WithProductsDeletedWithWriteoff() {
			var removalType = operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithWritingOffTypeId);

			var deliveryCancelCause = operationService.GetDeliveryCancelCauses().Last();

			var deliveryOrder = CreateDeliveryOrder();
			// The same printed item is then deleted with writeoff, and cancellation is still
			// expected to fail.
			var orderItem = deliveryOrder.Items.OfType<IOrderCookingItem>().First();

			operationService.PrintOrderItems(adminCredentials, operationService.GetDeliveryOrderById(deliveryOrder.Id), new[] { orderItem });

			operationService.DeletePrintedOrderItem("Delete printed product with writeoff.", WriteoffOptions.WriteoffToCafe(removalType),
				operationService.GetDeliveryOrderById(deliveryOrder.Id), orderItem, adminCredentials);

			// Удалять распечатанные блюда может только кассир с правами мастера
			Assert.Throws<ConstraintViolationException>(() =>
				operationService.CancelNewDeliveryAndHideItemsFromOlap(adminCredentials, deliveryOrder, deliveryCancelCause));
		}

		[Test]
		[Category(TestCategoryNames.EnvironmentSpecific)]
		public void RemoveDelivery_UserWithoutPermission() {
			var deliveryCancelCause = operationService.GetDeliveryCancelCauses().Last();

			var deliveryOrder = CreateDeliveryOrder();

			// The same cancellation that succeeds with admin credentials is expected to be refused
			// for this user.
			Assert.Throws<PermissionDeniedException>(() =>
				operationService.CancelNewDeliveryAndHideItemsFromOlap(managerCredentials, deliveryOrder, deliveryCancelCause));
		}

		[Test]
		[Category(TestCategoryNames.EnvironmentSpecific)]
		public void RemoveDelivery_DeliveryIsRemoved() {
			var deliveryCancelCause = operationService.GetDeliveryCancelCauses().Last();

			var deliveryOrder = CreateDeliveryOrder();

			// Once this succeeds, the delivery is no longer new, so the repeated call below must
			// raise CannotCancelNotNewDeliveryException.
			operationService.CancelNewDeliveryAndHideItemsFromOlap(adminCredentials, deliveryOrder, deliveryCancelCause);
			Assert.Throws<CannotCancelNotNewDeliveryException>(() =>
				operationService.CancelNewDeliveryAndHideItemsFromOlap(adminCredentials, deliveryOrder, deliveryCancelCause));
		}

		/// <summary>
		/// Creates and persists a dine-in order with one unnamed guest on a random table from the
		/// sections named by the literal, then returns the server-side order.
		/// </summary>
		IOrder CreateOrder() {
			// Tables from every matching section are flattened into one sequence before one is
			// picked at random.
			var table = Rand.GetRandom(
				operationService.GetRestaurantSections()
				.Where(section => section.Name == "Бар")
				.SelectMany(section => section.Tables)
			);

			var session = operationService.CreateEditSession();

			var orderStub = session.CreateOrder(table);
			// The guest is needed because the tests add items with newOrder.Guests.First().
			session.AddOrderGuest(null, orderStub);

			var result = operationService.SubmitChanges(adminCredentials, session);
			// Get maps the session stub to the order created by the submit.
			return result.Get(orderStub);
		}

		/// <summary>
		/// Creates and persists a delivery order for a fixed client, with one named guest and one
		/// sausage item, due in one hour, and returns the server-side delivery.
		/// </summary>
		IDeliveryOrder CreateDeliveryOrder() {
			var orderTime = DateTime.Now;
			var phoneDto = new PhoneDto { PhoneValue = ClientPhone, IsMain = true };
			var address = new AddressDto { StreetId = EnvironmentSpecificValues.BolshayaKrasnayaStreetId, RegionId = Guid.Empty, House = "79", Flat = "19" };
			// A random guest count varies each created delivery.
			var guestCount = Rand.GetRandomInt32(100, 99999);
			var deliveryDateTime = orderTime.AddHours(1);
			// Last with a predicate throws InvalidOperationException if no order type has the
			// Delivery service type.
			var orderType = operationService.GetOrderTypes().Last(t => t.OrderServiceType == OrderServiceTypes.Delivery);
			var client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			var deliveryDuration = TimeSpan.FromMinutes(60);
			// The courier is simply the last user the service returns.
			var courier = operationService.GetUsers().Last();

			// Holds the guest stub so that the product item below can be attached to the most
			// recently added guest.
			var guestItemStubs = new List<IOrderGuestItemStub>();

			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

			var session = operationService.CreateEditSession();
			
			// The stub exists only in the session until SubmitChanges; the two new Guids are
			// passed as the first arguments to CreateDeliveryOrder.
			var deliveryOrderStub = session.CreateDeliveryOrder(
				Guid.NewGuid(), Guid.NewGuid(), guestCount, orderTime,
				phoneDto.PhoneValue, address, deliveryDateTime, orderType, client, courier, deliveryDuration
			);

			guestItemStubs.Add(session.AddOrderGuest(ClientName, deliveryOrderStub));

			session.AddOrderProductItem(1, product, deliveryOrderStub, guestItemStubs.Last());

			// All staged changes (the delivery, its guest and its item) are submitted in one call,
			// and the stub is then resolved to the persisted delivery.
			var result = operationService.SubmitChanges(adminCredentials, session);
			return result.Get(deliveryOrderStub);
		}
	}
}
