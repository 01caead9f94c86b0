/*
 * Integration tests for setting an order's type through an edit session and checking what
 * SubmitChanges accepts. Each test creates a fresh order on a random table of the "Бар" section,
 * using the admin credentials from SetUp. It then queues SetOrderType in a new edit session and
 * submits it. The tests expect validation to happen on submit rather than when the change is
 * queued, so every failure assertion wraps SubmitChanges.
 */
using System;
using System.Linq;
using NUnit.Framework;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Api.V5.Data.Organization;
using Brarovo.Front.Api.V5.Data.Organization.Sections;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Exceptions;
using Brarovo.Front.Api.V5.Editors;
using Brarovo.Front.Api.V5.Extensions;

namespace Brarovo.Front.Api.V5.AutoTests.Operations
{
	[TestFixture]
	public sealed class OrderType : TestFixtureBase
	{
		IOperationService operationService;
		ICredentials adminCredentials;

		protected override void SetUp()
		{
			operationService = ServiceProvider.Instance.GetService<IOperationService>();
			adminCredentials = operationService.AuthenticateByPin("777");
		}

		[Test]
		[Category(Categories.EnvironmentSpecific)]
		public void SetOrderType_OrderTypeIsByDefault()
		{
			// An order created without an explicit type has a null Type.
			Assert.AreEqual(CreateOrder().Type, null);
		}

		[
			Test,
			Category(Categories.EnvironmentSpecific)
		]
		public void SetOrderType_OrderTypeIsNull()
		{
			var order = CreateOrder();
			var editSession = operationService.CreateEditSession();
			// Queuing a null type does not throw here; the ArgumentNullException is expected only
			// when the session is submitted.
			editSession.SetOrderType(null, order);

			Assert.Throws<ArgumentNullException>(() => operationService.SubmitChanges(adminCredentials, editSession));
		}

		[
			Test,
			Category(Categories.EnvironmentSpecific)
		]
		public void SetOrderType_OrderTypeIsCommon()
		{
			var order = CreateOrder();
			// The type is loaded by an environment-specific id, and the checks below read a
			// freshly loaded order to confirm both the stored name and the Common service type.
			var orderType = operationService.GetOrderTypeById(EnvironmentSpecificValues.CommonOrderTypeId);
			var editSession = operationService.CreateEditSession();
			editSession.SetOrderType(orderType, order);
			operationService.SubmitChanges(adminCredentials, editSession);

			Assert.AreEqual(operationService.GetOrderById(order.Id).Type.Name, "Обычный заказ");
			Assert.AreEqual(operationService.GetOrderById(order.Id).Type.OrderServiceType, OrderServiceType.Common);
		}

		[
			Test,
			Category(Categories.EnvironmentSpecific)
		]
		public void SetOrderType_OrderTypeForDeliveryOrders()
		{
			var order = CreateOrder();
			// A random type whose service type is not Common is chosen; assigning it to this table
			// order must be rejected on submit with ConstraintViolationException.
			var types = operationService.GetOrderTypes().Where(type => type.OrderServiceType != OrderServiceType.Common);
			var editSession = operationService.CreateEditSession();
			editSession.SetOrderType(Rand.GetRandom(types), order);

			Assert.Throws<ConstraintViolationException>(() => operationService.SubmitChanges(adminCredentials, editSession));
		}

		[
			Test,
			Category(Categories.EnvironmentSpecific),
			Description("Воспроизводит ошибку RMS-34817")
		]
		public void SetOrderType_OrderTypeIsDeleted()
		{
			var order = CreateOrder();
			// Assigning a type with an environment-specific deleted id must fail on submit with
			// EntityUsingException rather than ConstraintViolationException.
			var orderType = operationService.GetOrderTypeById(EnvironmentSpecificValues.DeletedOrderTypeId);
			var editSession = operationService.CreateEditSession();
			editSession.SetOrderType(orderType, order);

			Assert.Throws<EntityUsingException>(() => operationService.SubmitChanges(adminCredentials, editSession));
		}

		// creating order in Bar section 
		// there are can't be guests in Bar section
		// there are always one fictive guest in Bar section
		private IOrder CreateOrder()
		{
			// Follows the same steps as the CreateOrder helper in OperationsWithServedOrders: a
			// random "Бар" table, one guest added with null, then submit. Here the credentials
			// come from the field rather than a parameter.
			ITable bar = Rand.GetRandom(operationService.GetRestaurantSections().Where(section => section.Name == "Бар").SelectMany(section => section.Tables));
			IEditSession editSession = operationService.CreateEditSession();
			var newOrder = editSession.CreateOrder(bar);
			editSession.AddOrderGuest(null, newOrder);
			var opRes = operationService.SubmitChanges(adminCredentials, editSession);

			return opRes.Get(newOrder);
		}
	}
}
