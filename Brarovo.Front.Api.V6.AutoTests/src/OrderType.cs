/*
 * Tests assigning a type to an order, through an edit session committed with SubmitChanges and, in
 * one test, through the direct SetOrderType call. Each test uses a fresh one-guest order from
 * CreateOrder. A new order has no type; the common type stores its name and CommonOrder service
 * type; a randomly chosen non-common type and a deleted type are rejected with different
 * exceptions. A null type is queued without error and only fails at SubmitChanges.
 */
using System;
using System.Linq;

using NUnit.Framework;

using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Extensions;
using Brarovo.Front.Api.V6.AutoTests;

namespace Brarovo.Front.Api.V6.AutoTests.Operations
{
	[TestFixture]
	public sealed class OrderType : TestFixtureBase
	{
		private IOperationService operationService;
		private ICredentials adminCredentials;

		protected override void SetUp()
		{
			operationService = ServiceProvider.Instance.GetService<IOperationService>();
			adminCredentials = operationService.AuthenticateByPin("777");
		}

		[Test]
		[Category(Categories.EnvironmentSpecific)]
		public void SetOrderType_OrderTypeIsByDefault()
		{
			Assert.AreEqual(CreateOrder().OrderType, null);
		}

		[Test]
		[Category(Categories.EnvironmentSpecific)]
		public void SetOrderType_OrderTypeIsNull()
		{
			var order = CreateOrder();
			var editSession = operationService.CreateEditSession();
			// Queuing a null type in the session is not expected to throw; the
			// ArgumentNullException is expected only when the session is submitted.
			editSession.SetOrderType(null, order);
			Assert.Throws<ArgumentNullException>(() => operationService.SubmitChanges(adminCredentials, editSession));
		}

		[Test]
		[Category(Categories.EnvironmentSpecific)]
		public void SetOrderType_OrderTypeIsCommon()
		{
			var order = CreateOrder();
			var orderType = operationService.GetOrderTypeById(EnvironmentSpecificValues.CommonOrderTypeId);
			var editSession = operationService.CreateEditSession();
			editSession.SetOrderType(orderType, order);
			operationService.SubmitChanges(adminCredentials, editSession);
			Assert.AreEqual(operationService.GetOrderById(order.Id).OrderType.Name, @"Обычный заказ");
			Assert.AreEqual(operationService.GetOrderById(order.Id).OrderType.OrderServiceType, OrderServiceTypes.CommonOrder);
		}

		[Test]
		[Category(Categories.EnvironmentSpecific)]
		public void SetOrderType_CheckOrderTypeFillRequirements()
		{
			var restaurant = operationService.GetHostRestaurant();
			var orderType = operationService.GetOrderTypeById(EnvironmentSpecificValues.CommonOrderTypeId);
			var order = CreateOrder();

			// Only None applies the type; the three other listed requirements make the test itself
			// throw OrderWithoutTypeException and fail. A value outside these four cases sets
			// nothing, so the assertions below read the type of an order created without one.
			switch (restaurant.OrderTypeFillRequirements)
			{
				case OrderTypeFillRequirements.None:
					operationService.SetOrderType(orderType, order, adminCredentials);
					break;
				case OrderTypeFillRequirements.DeliveryOrders:
					throw new OrderWithoutTypeException(order.Id);
				case OrderTypeFillRequirements.TakeoutOrders:
					throw new OrderWithoutTypeException(order.Id);
				case OrderTypeFillRequirements.TakeoutAndDeliveryOrders:
					throw new OrderWithoutTypeException(order.Id);
			}

			Assert.AreEqual(operationService.GetOrderById(order.Id).OrderType.Name, @"Обычный заказ");
			Assert.AreEqual(operationService.GetOrderById(order.Id).OrderType.OrderServiceType, OrderServiceTypes.CommonOrder);
		}

		[Test]
		[Category(Categories.EnvironmentSpecific)]
		public void SetOrderType_OrderTypeForDeliveryOrders()
		{
			var order = CreateOrder();
			// Every type except those with CommonOrder service type is a candidate; one is chosen
			// at random and submitting it for this table order is expected to raise
			// ConstraintViolationException.
			var orderTypes = operationService.GetOrderTypes().Where(type => type.OrderServiceType != OrderServiceTypes.CommonOrder);
			var editSession = operationService.CreateEditSession();
			editSession.SetOrderType(Rand.GetRandom(orderTypes), order);
			Assert.Throws<ConstraintViolationException>(() => operationService.SubmitChanges(adminCredentials, editSession));
		}

		[Test]
		[Description("Воспроизводит ошибку RMS-34817")]
		[Category(Categories.EnvironmentSpecific)]
		public void SetOrderType_OrderTypeIsDeleted()
		{
			var order = CreateOrder();
			// The id refers to an order type the environment keeps as deleted; assigning it is
			// expected to fail at submit with EntityUsingException.
			var orderType = operationService.GetOrderTypeById(EnvironmentSpecificValues.DeletedOrderTypeId);
			var editSession = operationService.CreateEditSession();
			editSession.SetOrderType(orderType, order);
			Assert.Throws<EntityUsingException>(() => operationService.SubmitChanges(adminCredentials, editSession));
		}

		/// <summary>
		/// Same steps as the order helper in the served-orders tests, but always submits with
		/// adminCredentials.
		/// </summary>
		private IOrder CreateOrder()
		{
			var table = Rand.GetRandom(operationService.GetRestaurantSections().Where(section => section.Name == @"Бар").SelectMany(section => section.Tables));
			var editSession = operationService.CreateEditSession();
			var orderStub = editSession.CreateOrder(table);
			editSession.AddOrderGuest(null, orderStub);

			var newOrder = operationService.SubmitChanges(adminCredentials, editSession);

			return newOrder.Get(orderStub);
		}
	}
}
