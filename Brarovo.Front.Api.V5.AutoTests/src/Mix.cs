/*
 * Tests how cooking items in an order are grouped and ungrouped through IOperationService,
 * checking both the exceptions for bad input and the group state after valid calls. SetUp resolves
 * the service and admin credentials once, and every test and helper reads them. Each test makes a
 * new order at a random table of the section named "Бар". It adds products by id from
 * EnvironmentSpecificValues and then calls GroupOrderCookingItems or UngroupOrderCookingItems.
 * Most calls pass an order re-read with GetOrderById rather than the object CreateOrder returned.
 */
namespace Brarovo.Front.Api.V5.AutoTests.Operations
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using NUnit.Framework;

	using Brarovo.Front.Api.V5.Data.Assortment;
	using Brarovo.Front.Api.V5.Data.Organization.Sections;
	using Brarovo.Front.Api.V5.Data.Orders;
	using Brarovo.Front.Api.V5.Data.Security;
	using Brarovo.Front.Api.V5.Editors.Stubs;
	using Brarovo.Front.Api.V5.Exceptions;
	using Brarovo.Front.Api.V5.Extensions;
	using Brarovo.Framework.Common;
	using Brarovo.Framework.Testing;

	/// <summary>
	/// Тесты на группы.
	/// </summary>
	[TestFixture]
	public sealed class Mix: TestFixtureBase
	{
		/// <summary>
		/// Resolved in SetUp from ServiceProvider.Instance; every test and both helpers call
		/// through this instance, so it is null until SetUp has run.
		/// </summary>
		private IOperationService operationService;

		/// <summary>
		/// Result of PIN authentication, passed to every creating, printing, grouping and
		/// ungrouping call; the null-credentials tests pass null directly instead of clearing this
		/// field.
		/// </summary>
		private ICredentials adminCredentials;

		#region SetUp

		/// <summary>
		/// Overrides the base fixture hook; both fields it sets are read by CreateOrder and
		/// GetOrderItemProductsList, so no test can run meaningfully without it.
		/// </summary>
		protected override void SetUp()
		{
			this.operationService = ServiceProvider.Instance.GetService<IOperationService>();

			// Получение данных для входа в систему
			this.adminCredentials = this.operationService.AuthenticateByPin("777");
		}

		#endregion

		#region GroupProducts

		/// <summary>
		/// The order is only there to make the second argument valid; no items are added, and the
		/// null list alone must cause ArgumentNullException.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void GroupProducts_ProductListIsNull()
		{
			var order = this.CreateOrder();

			Assert.Throws<ArgumentNullException>(() => operationService.GroupOrderCookingItems(null, order, this.adminCredentials));
		}

		/// <summary>
		/// One real item is added so the list argument is valid and non-empty, leaving the null
		/// order as the only cause of the expected exception.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void GroupProducts_OrderIsNull()
		{
			IOrder notNullOrder = this.CreateOrder();
			var orderGuestItem = notNullOrder.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

			var orderItemProduct = operationService.AddOrderProductItem(1, product, notNullOrder, orderGuestItem, null, this.adminCredentials);

			Assert.Throws<ArgumentNullException>(() => operationService.GroupOrderCookingItems(new List<IOrderCookingItem> { orderItemProduct }, null, adminCredentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void GroupProducts_CredentialsAreNull()
		{
			var order = this.CreateOrder();
			var orderGuestItem = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

			var orderItemProduct = operationService.AddOrderProductItem(1, product, order, orderGuestItem, null, this.adminCredentials);

			// List and order are both valid here, so ArgumentNullException can come only from the
			// null credentials.
			Assert.Throws<ArgumentNullException>(() => operationService.GroupOrderCookingItems(new List<IOrderCookingItem> { orderItemProduct }, operationService.GetOrderById(order.Id), null));
		}

		/// <summary>
		/// An empty but non-null list is rejected with ArgumentException, unlike the null list,
		/// which gives ArgumentNullException.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void GroupProducts_OrderWithoutProducts()
		{
			var order = this.CreateOrder();

			Assert.Throws<ArgumentException>(() => operationService.GroupOrderCookingItems(new List<IOrderCookingItem>(), order, this.adminCredentials));
		}

		/// <summary>
		/// A single item is not enough to form a group, so ArgumentException is expected even
		/// though the item is valid and unprinted.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void GroupProducts_OrderWithSingleProduct()
		{
			var order = this.CreateOrder();
			var orderGuestItem = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

			var orderItemProduct = operationService.AddOrderProductItem(1, product, order, orderGuestItem, null, this.adminCredentials);

			Assert.Throws<ArgumentException>(() => 
				operationService.GroupOrderCookingItems(new List<IOrderCookingItem> { orderItemProduct }, operationService.GetOrderById(order.Id), this.adminCredentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void GroupProducts_DuplicatedProducts()
		{
			var order = this.CreateOrder();
			var orderGuestItem = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

			// The first argument is 2 here, not 1 as elsewhere, yet only one item object is
			// returned; the list then holds that same reference twice, giving two entries but one
			// distinct item.
			var orderItemProduct = operationService.AddOrderProductItem(2, product, order, orderGuestItem, null, this.adminCredentials);

			Assert.Throws<ArgumentException>(() => operationService.GroupOrderCookingItems(new List<IOrderCookingItem> { orderItemProduct, orderItemProduct }, operationService.GetOrderById(order.Id), this.adminCredentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void GroupProducts_PrintedProducts()
		{
			var order = this.CreateOrder();
			var orderItemProductsList = this.GetOrderItemProductsList(order);

			// All three items are printed first; the widening to IOrderRootItem is needed because
			// PrintOrderItems takes root items, and grouping printed items must then fail with
			// ArgumentException.
			operationService.PrintOrderItems(this.adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderRootItem>(orderItemProductsList));

			Assert.Throws<ArgumentException>(() => operationService.GroupOrderCookingItems(orderItemProductsList, operationService.GetOrderById(order.Id), this.adminCredentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void GroupProducts_BreakingProduct()
		{
			var order = this.CreateOrder();
			var orderItemProductsList = this.GetOrderItemProductsList(order);

			// Indexes 0 and 2 take sausage and puree and skip margarita at index 1; grouping
			// across that gap is expected to raise ConstraintViolationException rather than
			// ArgumentException.
			var orderItemProductsListForGroupping = new List<IOrderCookingItem> { orderItemProductsList.ElementAt(0), orderItemProductsList.ElementAt(2) };

			Assert.Throws<ConstraintViolationException>(() => operationService.GroupOrderCookingItems(orderItemProductsListForGroupping, operationService.GetOrderById(order.Id), this.adminCredentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void GroupProducts_ProductsAreAlreadyGrouped()
		{
			var order = this.CreateOrder();
			var orderItemProductsList = this.GetOrderItemProductsList(order);

			// The two lists overlap on index 1 (margarita): the first call groups items 0 and 1,
			// so the second call tries to put item 1 into a second group.
			var orderItemProductsListFirst = new List<IOrderCookingItem> { orderItemProductsList.ElementAt(0), orderItemProductsList.ElementAt(1) };
			var orderItemProductsListSecond = new List<IOrderCookingItem> { orderItemProductsList.ElementAt(1), orderItemProductsList.ElementAt(2) };

			operationService.GroupOrderCookingItems(orderItemProductsListFirst, operationService.GetOrderById(order.Id),
				this.adminCredentials);

			// Adding an already grouped item to a new group is treated as a constraint violation,
			// matching the gap case above.
			Assert.Throws<ConstraintViolationException>(() => 
				operationService.GroupOrderCookingItems(orderItemProductsListSecond, operationService.GetOrderById(order.Id), this.adminCredentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void GroupProducts_DifferentGuests()
		{
			var order = this.CreateOrder();
			var orderGuestItem = order.Guests.Single();
			// A second guest is added so the two items below belong to different guests.
			var newOrderGuestItem = operationService.AddOrderGuest("Guest", order, this.adminCredentials);
			var sausageprod = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var margaritaProd = operationService.GetProductById(EnvironmentSpecificValues.PizzaMargheritaId);

			var orderItemProduct = operationService.AddOrderProductItem(1, sausageprod, operationService.GetOrderById(order.Id), orderGuestItem, null, this.adminCredentials);
			var orderItemProductForAnoterGuest = operationService.AddOrderProductItem(1, margaritaProd, operationService.GetOrderById(order.Id), newOrderGuestItem, null, this.adminCredentials);
			var orderItemProductsList = new List<IOrderCookingItem> { orderItemProduct, orderItemProductForAnoterGuest };

			// Items from different guests cannot share a group, so ArgumentException is expected.
			Assert.Throws<ArgumentException>(() =>
				operationService.GroupOrderCookingItems(orderItemProductsList, operationService.GetOrderById(order.Id), this.adminCredentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void GroupProducts()
		{
			var notNullOrder = this.CreateOrder();
			var orderItemProductsList = this.GetOrderItemProductsList(notNullOrder);

			operationService.GroupOrderCookingItems(orderItemProductsList, operationService.GetOrderById(notNullOrder.Id), this.adminCredentials);
			// Single asserts that exactly one group now exists for the order.
			var groupOrderItemProductList = operationService.GetOrderItemProductGroups(operationService.GetOrderById(notNullOrder.Id)).Single();

			// NUnit compares the two collections element by element, so the group must hold the
			// three items in the order sausage, margarita, puree.
			Assert.AreEqual(orderItemProductsList, groupOrderItemProductList);
		}

		#endregion

		#region UngroupProducts

		[Test, Category("EnvironmentSpecific")]
		public void UngroupProducts_ProductListIsNull()
		{
			var order = this.CreateOrder();

			// Same null-list check as for grouping; no group needs to exist for the argument check
			// to fire.
			Assert.Throws<ArgumentNullException>(() => operationService.UngroupOrderCookingItems(null, order, this.adminCredentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void UngroupProducts_OrderIsNull()
		{
			IOrder notNullOrder = this.CreateOrder();
			var orderGuestItem = notNullOrder.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

			var orderItemProduct = operationService.AddOrderProductItem(1, product, notNullOrder, orderGuestItem, null, this.adminCredentials);

			// The item is valid but never grouped; the null order must still give
			// ArgumentNullException before any group check.
			Assert.Throws<ArgumentNullException>(() => operationService.UngroupOrderCookingItems(new List<IOrderCookingItem> { orderItemProduct }, null, adminCredentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void UngroupProducts_CredentialsAreNull()
		{
			var order = this.CreateOrder();
			var orderGuestItem = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

			var orderItemProduct = operationService.AddOrderProductItem(1, product, order, orderGuestItem, null, this.adminCredentials);

			// The null credentials are the only invalid argument, so the exception is tied to
			// them.
			Assert.Throws<ArgumentNullException>(() => operationService.UngroupOrderCookingItems(new List<IOrderCookingItem> { orderItemProduct }, operationService.GetOrderById(order.Id), null));
		}

		[Test, Category("EnvironmentSpecific")]
		public void UngroupProducts_WithoutProducts()
		{
			var order = this.CreateOrder();
			var orderItemProductsList = this.GetOrderItemProductsList(order);

			// A valid group of all three items is made first, so the failures below come from the
			// ungroup arguments and not from a missing group.
			operationService.GroupOrderCookingItems(orderItemProductsList,
				operationService.GetOrderById(order.Id),
				this.adminCredentials);

			// An empty list is rejected even though a group exists.
			Assert.Throws<ArgumentException>(() =>
				operationService.UngroupOrderCookingItems(new List<IOrderCookingItem>(), operationService.GetOrderById(order.Id), this.adminCredentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void UngroupProducts_SingleProduct()
		{
			var order = this.CreateOrder();
			var orderItemProductsList = this.GetOrderItemProductsList(order);

			operationService.GroupOrderCookingItems(orderItemProductsList,
				operationService.GetOrderById(order.Id),
				this.adminCredentials);

			// One item from a valid three-item group cannot be ungrouped alone.
			Assert.Throws<ArgumentException>(() =>
				operationService.UngroupOrderCookingItems(new List<IOrderCookingItem> { orderItemProductsList.First() }, operationService.GetOrderById(order.Id), this.adminCredentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void UngroupProducts_DuplicatedProducts()
		{
			var order = this.CreateOrder();
			var orderItemProductsList = this.GetOrderItemProductsList(order);

			operationService.GroupOrderCookingItems(orderItemProductsList,
				operationService.GetOrderById(order.Id),
				this.adminCredentials);

			// The same item listed twice counts as bad input, as it does for grouping.
			Assert.Throws<ArgumentException>(() =>
				operationService.UngroupOrderCookingItems(new List<IOrderCookingItem> { orderItemProductsList.First(), orderItemProductsList.First() }, operationService.GetOrderById(order.Id), this.adminCredentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void UngroupProducts_PrintedProducts()
		{
			var order = this.CreateOrder();
			var orderItemProductsList = this.GetOrderItemProductsList(order);

			operationService.GroupOrderCookingItems(orderItemProductsList,
				operationService.GetOrderById(order.Id),
				this.adminCredentials);

			// Printing after grouping makes the group impossible to ungroup; the expected
			// exception is ArgumentException.
			operationService.PrintOrderItems(this.adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderRootItem>(orderItemProductsList));

			Assert.Throws<ArgumentException>(() =>
				operationService.UngroupOrderCookingItems(orderItemProductsList, operationService.GetOrderById(order.Id), this.adminCredentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void UngroupProducts_BreakingProduct()
		{
			var order = this.CreateOrder();
			var orderItemProductsList = this.GetOrderItemProductsList(order);

			operationService.GroupOrderCookingItems(orderItemProductsList,
				operationService.GetOrderById(order.Id),
				this.adminCredentials);

			// Ungrouping items 0 and 2 out of the group {0, 1, 2} gives ArgumentException, while
			// grouping the same gap gives ConstraintViolationException.
			Assert.Throws<ArgumentException>(() =>
				operationService.UngroupOrderCookingItems(new List<IOrderCookingItem> { orderItemProductsList.ElementAt(0), orderItemProductsList.ElementAt(2) }, operationService.GetOrderById(order.Id), this.adminCredentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void UngroupProducts_ProductsGroupWithUngrouppedProduct()
		{
			var order = this.CreateOrder();
			var orderItemProductsList = this.GetOrderItemProductsList(order);

			var orderItemProductsListFirst = new List<IOrderCookingItem> { orderItemProductsList.ElementAt(0), orderItemProductsList.ElementAt(1) };
			// The second list pairs grouped item 1 with item 2, which belongs to no group.
			var orderItemProductsListSecond = new List<IOrderCookingItem> { orderItemProductsList.ElementAt(1), orderItemProductsList.ElementAt(2) };

			operationService.GroupOrderCookingItems(orderItemProductsListFirst, operationService.GetOrderById(order.Id),
				this.adminCredentials);

			// A list mixing a grouped item with an ungrouped one is rejected with
			// ArgumentException.
			Assert.Throws<ArgumentException>(() =>
				operationService.UngroupOrderCookingItems(orderItemProductsListSecond, operationService.GetOrderById(order.Id), this.adminCredentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void UngroupProducts_UngroupTwice()
		{
			var order = this.CreateOrder();
			var orderItemProductsList = this.GetOrderItemProductsList(order);

			operationService.GroupOrderCookingItems(orderItemProductsList, operationService.GetOrderById(order.Id),
				this.adminCredentials);
			// The first ungroup succeeds; the same list is then sent again.
			operationService.UngroupOrderCookingItems(
				orderItemProductsList,
				operationService.GetOrderById(order.Id),
				this.adminCredentials);

			// With the group already removed, a second ungroup of the same items must fail.
			Assert.Throws<ArgumentException>(() =>
				operationService.UngroupOrderCookingItems(orderItemProductsList, operationService.GetOrderById(order.Id), this.adminCredentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void UngroupProducts()
		{
			var order = this.CreateOrder();
			var orderItemProductsList = this.GetOrderItemProductsList(order);

			operationService.GroupOrderCookingItems(orderItemProductsList, operationService.GetOrderById(order.Id),
				this.adminCredentials);
			operationService.UngroupOrderCookingItems(orderItemProductsList, operationService.GetOrderById(order.Id), this.adminCredentials);

			// After a successful ungroup, the order must have no groups left at all.
			Assert.IsEmpty(operationService.GetOrderItemProductGroups(operationService.GetOrderById(order.Id)));
		}

		#endregion

		#region PrivateMethods

		/// <summary>
		/// Создает заказ.
		/// </summary>
		/// <returns> IOrder. </returns>
		private IOrder CreateOrder()
		{
			// Picks one table at random from all tables of every section whose name is exactly
			// "Бар", so an environment without such a section cannot supply a table.
			var barTable = Rand.GetRandom(this.operationService
				.GetRestaurantSections()
				.Where(section => section.Name == "Бар")
				.SelectMany(section => section.Tables));

			// The order is built as a stub inside an edit session and exists in the service only
			// after SubmitChanges.
			var session = this.operationService.CreateEditSession();
			var orderStub = session.CreateOrder(barTable);
			// Exactly one guest, with a null name, is added; tests and GetOrderItemProductsList
			// rely on this through Guests.Single().
			session.AddOrderGuest(null, orderStub);
			// SubmitChanges returns the submit result; Get maps the session stub to the order the
			// service created.
			var order = this.operationService.SubmitChanges(this.adminCredentials, session).Get(orderStub);

			return order;
		}

		/// <summary>
		/// Получение списка продуктов заказ
		/// </summary>
		/// <param name="order">Заказ.</param>
		/// <returns>List<IOrderCookingItem>.</returns>
		private List<IOrderCookingItem> GetOrderItemProductsList(IOrder order)
		{
			// Single throws unless the order has exactly one guest, which holds for orders from
			// CreateOrder.
			var orderGuestItem = order.Guests.Single();
			var sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var margarita = this.operationService.GetProductById(EnvironmentSpecificValues.PizzaMargheritaId);
			var puree = this.operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);

			// Only this first call uses the passed order; the next two re-read it by id after each
			// addition.
			var orderItemSausage = operationService.AddOrderProductItem(1, sausage, order, orderGuestItem, null, this.adminCredentials);
			var orderItemMargarita = operationService.AddOrderProductItem(1, margarita, operationService.GetOrderById(order.Id), orderGuestItem, null, this.adminCredentials);
			var orderItemPuree = operationService.AddOrderProductItem(1, puree, operationService.GetOrderById(order.Id), orderGuestItem, null, this.adminCredentials);
			// List order is fixed as sausage 0, margarita 1, puree 2; the ElementAt indexes in the
			// tests depend on it.
			var orderItemProductsList = new List<IOrderCookingItem> { orderItemSausage, orderItemMargarita, orderItemPuree };

			return orderItemProductsList;
		}

		#endregion
	}
}
