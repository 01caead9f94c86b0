/*
 * Tests changing the course of items already on an order. Each test starts from a fresh order
 * built by CreateOrder, which seats one guest at a random table in the sections named "Бар". It
 * then adds items, either directly through the service or through an edit session submitted in one
 * call, and changes their courses with the admin credentials obtained in SetUp. Some tests reload
 * the order to check the stored course, one passes when no call throws, and one expects printing
 * to block the change.
 */
using NUnit.Framework;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Organization.Sections;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Api.V5.Editors;
using Brarovo.Front.Api.V5.Editors.Stubs;
using Brarovo.Front.Api.V5.Exceptions;
using Brarovo.Front.Api.V5.Extensions;

namespace Brarovo.Front.Api.V5.AutoTests.Operations
{
	[TestFixture]
	public sealed class EditProductCourses : TestFixtureBase
	{
		private IOperationService operationService;
		private ICredentials adminCredentials;

		protected override void SetUp()
		{
			operationService = ServiceProvider.Instance.GetService<IOperationService>();
			// These credentials come from a PIN login and are passed to every operation that
			// changes an order.
			adminCredentials = operationService.AuthenticateByPin("777");
		}

		/// <summary>
		/// All five items start as MainCourse and are then moved to five courses, with cookingItem2
		/// set to the course it already has; there are no assertions, so the test only checks that
		/// no change throws.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void EditOrderItemProductCourses()
		{
			var orderCookingItemProductId = Guid.NewGuid();
			var orderCookingItemProductId2 = Guid.NewGuid();
			var orderCookingItemProductId3 = Guid.NewGuid();
			var orderCookingItemProductId4 = Guid.NewGuid();
			var orderCookingItemProductId5 = Guid.NewGuid();

			var order = CreateOrder();
			var orderGuest = order.Guests.Single();

			var productBaguette = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
			var productPuree = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
			var productSausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var productSandwich = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			// The sausage product is fetched a second time so that two items with different ids
			// but the same product are on the order.
			var productSausage2 = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

			// The first argument becomes the item's Id, as the other tests show by looking items
			// up by it; every call passes an order freshly read with GetOrderById instead of the
			// one returned by CreateOrder.
			var cookingItem1 = operationService.AddOrderProductItem(orderCookingItemProductId, 1.25m, productBaguette,
				operationService.GetOrderById(order.Id), orderGuest, null, adminCredentials, OrderItemCourse.MainCourse);
			var cookingItem2 = operationService.AddOrderProductItem(orderCookingItemProductId2, 3.85m, productPuree,
				operationService.GetOrderById(order.Id), orderGuest, null, adminCredentials, OrderItemCourse.MainCourse);
			var cookingItem3 = operationService.AddOrderProductItem(orderCookingItemProductId3, 26m, productSausage,
				operationService.GetOrderById(order.Id), orderGuest, null, adminCredentials, OrderItemCourse.MainCourse);
			var cookingItem4 = operationService.AddOrderProductItem(orderCookingItemProductId4, 21.5m, productSandwich,
				operationService.GetOrderById(order.Id), orderGuest, null, adminCredentials, OrderItemCourse.MainCourse);
			var cookingItem5 = operationService.AddOrderProductItem(orderCookingItemProductId5, 1.0m, productSausage2,
				operationService.GetOrderById(order.Id), orderGuest, null, adminCredentials, OrderItemCourse.MainCourse);

			operationService.ChangeOrderCookingItemCourse(OrderItemCourse.Garnish, cookingItem1, operationService.GetOrderById(order.Id), adminCredentials);
			operationService.ChangeOrderCookingItemCourse(OrderItemCourse.MainCourse, cookingItem2, operationService.GetOrderById(order.Id), adminCredentials);
			operationService.ChangeOrderCookingItemCourse(OrderItemCourse.Appetizer, cookingItem3, operationService.GetOrderById(order.Id), adminCredentials);
			operationService.ChangeOrderCookingItemCourse(OrderItemCourse.Soup, cookingItem4, operationService.GetOrderById(order.Id), adminCredentials);
			operationService.ChangeOrderCookingItemCourse(OrderItemCourse.Drinks, cookingItem5, operationService.GetOrderById(order.Id), adminCredentials);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void EditOrderItemNotTimePayServiceCourse()
		{
			var serviceId = Guid.NewGuid();

			var order = CreateOrder();
			var orderGuest = order.Guests.Single();
			var productBilliards = operationService.GetProductById(EnvironmentSpecificValues.BilliardsId);

			var service =
				operationService.AddOrderProductItem(serviceId, 1m, productBilliards, operationService.GetOrderById(order.Id), orderGuest, null,
				adminCredentials, OrderItemCourse.MainCourse);
			operationService.ChangeOrderCookingItemCourse(OrderItemCourse.Garnish, service, operationService.GetOrderById(order.Id), adminCredentials);
			// The order is reloaded so the assertion sees the stored course rather than the local
			// object; Single throws if no item or more than one item has this id, and the cast
			// assumes a product item.
			service = (IOrderProductItem)operationService.GetOrderById(order.Id).Items.Single(p => p.Id == serviceId);
			Assert.AreEqual(serviceId, service.Id);
			Assert.AreEqual(OrderItemCourse.Garnish, service.Course);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void EditOrderItemProductCourse_PrintedProduct()
		{
			var orderCookingItemProductId = Guid.NewGuid();
			var order = CreateOrder();
			var orderGuest = order.Guests.Single();
			var productBaguette = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
			var orderItemProduct = operationService.AddOrderProductItem(orderCookingItemProductId, 1.25m, productBaguette,
				operationService.GetOrderById(order.Id), orderGuest, null, adminCredentials, OrderItemCourse.MainCourse);
			// Only this one item is printed; afterwards the course change must fail with
			// ConstraintViolationException.
			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderRootItem> { orderItemProduct });
			Assert.Throws<ConstraintViolationException>(() => operationService.ChangeOrderCookingItemCourse(OrderItemCourse.Appetizer, orderItemProduct, operationService.GetOrderById(order.Id), adminCredentials));
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void EditOrderItemModifierCourse()
		{
			var productId = Guid.NewGuid();
			var modifierId = Guid.NewGuid();

			var order = CreateOrder();
			var orderGuest = order.Guests.Single();

			var productHamburger = operationService.GetProductById(EnvironmentSpecificValues.HamburgerId);
			var productMayonnaise = operationService.GetProductById(EnvironmentSpecificValues.MayonnaiseId);
			// Items added to an edit session are stubs, and nothing reaches the order until
			// SubmitChanges, whose result maps each stub to its stored entity through Get; the
			// modifier is attached to the hamburger stub.
			var editSession = operationService.CreateEditSession();
			var productHamburgerStub = editSession.AddOrderProductItem(productId, 1m, productHamburger, order, orderGuest, null, OrderItemCourse.MainCourse);
			editSession.AddOrderModifierItem(modifierId, 1, productMayonnaise, null, order, productHamburgerStub);
			var submittedEntities = operationService.SubmitChanges(adminCredentials, editSession);

			// The course is changed on the hamburger, which is the modifier's parent, using the
			// submitted entity rather than the stub.
			operationService.ChangeOrderCookingItemCourse(OrderItemCourse.Drinks, submittedEntities.Get(productHamburgerStub), operationService.GetOrderById(order.Id), adminCredentials);

			Assert.AreEqual(productId, submittedEntities.Get(productHamburgerStub).Id);
			Assert.AreEqual(OrderItemCourse.Drinks, ((IOrderProductItem)operationService.GetOrderById(order.Id).Items.Single(p => p.Id == productId)).Course);
		}

		/// <summary>
		/// Returns the stored order with one new guest; the tests call Guests.Single(), so exactly
		/// one guest must be added here.
		/// </summary>
		private IOrder CreateOrder()
		{
			// Pools the tables of every section named "Бар" and picks one at random, so different
			// runs may use different tables.
			var table = Rand.GetRandom(operationService.GetRestaurantSections().Where(section => section.Name == "Бар").SelectMany(section => section.Tables));
			var editSession = operationService.CreateEditSession();
			var orderTable = editSession.CreateOrder(table);
			editSession.AddOrderGuest(null, orderTable);
			// Submits the session with the admin credentials, and Get maps the order stub to the
			// stored order.
			return operationService.SubmitChanges(adminCredentials, editSession).Get(orderTable);
		}
	}
}
