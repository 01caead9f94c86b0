/*
 * NUnit tests that run IOperationService's grouping and ungrouping of order cooking items against
 * a live environment. Each test builds its own order through CreateOrder and usually adds three
 * items through GetOrderItemProductsList. Tests then check null and empty arguments, rule
 * violations and the normal path. SetUp stores the service and the admin credentials in fields
 * that every test and helper reads. Product ids come from EnvironmentSpecificValues, which is why
 * each test carries the EnvironmentSpecific category.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NUnit.Framework;

using Brarovo.Framework.Common;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Api.Extensions;
using Brarovo.Framework.Testing;

namespace Brarovo.Front.Api.V6.AutoTests.Operations
{
	[TestFixture]
	public sealed class Mix : TestFixtureBase
	{
		/// <summary>
		/// Set in SetUp and read by every test and both helpers, so it must be assigned before any
		/// test body runs.
		/// </summary>
		private IOperationService operationService;
		/// <summary>
		/// Obtained by authenticating with a PIN literal and passed to every mutating call; tests
		/// that put null in this argument slot check the credentials validation.
		/// </summary>
		private ICredentials adminCredentials;

		/// <summary>
		/// Resolves the service from the shared ServiceProvider first, because the PIN
		/// authentication on the next line is a call on that service.
		/// </summary>
		protected override void SetUp()
		{
			operationService = ServiceProvider.Instance.GetService<IOperationService>();
			adminCredentials = operationService.AuthenticateByPin("777");
		}

		#region GroupOrderCookingItems

		/// <summary>
		/// The order has no items here; only the list argument is null, and the expected exception
		/// is ArgumentNullException rather than ArgumentException.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void GroupProducts_ProductListIsNull()
		{
			var order = CreateOrder();

			Assert.Throws<ArgumentNullException>(() => operationService.GroupOrderCookingItems(null, order, adminCredentials));
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void GroupProducts_OrderIsNull()
		{
			// A real item is added so the list argument is valid and the order argument is the
			// only null one.
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderItemProduct = operationService.AddOrderProductItem(1M, product, order, guest, null, adminCredentials,
				OrderItemCourse.FIRST);
			
			Assert.Throws<ArgumentNullException>(() => operationService.GroupOrderCookingItems(new List<IOrderCookingItem> { orderItemProduct }, null, adminCredentials));
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void GroupProducts_CredentialsAreNull()
		{
			// Same setup as the null-order test, but with a valid refreshed order, so the
			// credentials argument is the only null one.
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderItemProduct = operationService.AddOrderProductItem(1M, product, order, guest, null, adminCredentials,
				OrderItemCourse.FIRST);

			Assert.Throws<ArgumentNullException>(() => operationService.GroupOrderCookingItems(new List<IOrderCookingItem> { orderItemProduct }, operationService.GetOrderById(order.Id), null));
		}

		/// <summary>
		/// An empty but non-null list is expected to raise ArgumentException, which is distinct
		/// from the null-list case.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void GroupProducts_OrderWithoutProducts()
		{
			var order = CreateOrder();

			Assert.Throws<ArgumentException>(() => operationService.GroupOrderCookingItems(new List<IOrderCookingItem>(), order, adminCredentials));
		}

		/// <summary>
		/// A list holding one existing item is rejected, so grouping needs at least two items.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void GroupProducts_OrderWithSingleProduct()
		{
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderItemProduct = operationService.AddOrderProductItem(1M, product, order, guest, null, adminCredentials,
				OrderItemCourse.FIRST);

			Assert.Throws<ArgumentException>(() => operationService.GroupOrderCookingItems(new List<IOrderCookingItem> { orderItemProduct }, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// The item has quantity 2 but appears twice in the list. The list has two elements, yet
		/// grouping is still expected to fail, so a repeated item does not count as two entries.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void GroupProducts_DuplicatedProducts()
		{
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderItemProduct = operationService.AddOrderProductItem(2M, product, order, guest, null, adminCredentials,
				OrderItemCourse.FIRST);

			Assert.Throws<ArgumentException>(() => operationService.GroupOrderCookingItems(new List<IOrderCookingItem> { orderItemProduct, orderItemProduct }, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// The items are printed before grouping is attempted; grouping already printed items is
		/// expected to raise ArgumentException.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void GroupProducts_PrintedProducts()
		{
			var order = CreateOrder();
			var orderItemProductsList = GetOrderItemProductsList(order);

			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), orderItemProductsList);

			Assert.Throws<ArgumentException>(() => operationService.GroupOrderCookingItems(orderItemProductsList, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// Picks the first and third of the three items and leaves out the second, which was added
		/// between them. This case expects ConstraintViolationException, not the ArgumentException
		/// used by the argument checks.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void GroupProducts_BreakingProduct()
		{
			var order = CreateOrder();
			var orderItemProductsList = GetOrderItemProductsList(order);
			var orderItemProductsListForGroupping = new List<IOrderCookingItem>
				{
					orderItemProductsList.ElementAt(0),
					orderItemProductsList.ElementAt(2)
				};

			Assert.Throws<ConstraintViolationException>(() => operationService.GroupOrderCookingItems(orderItemProductsListForGroupping, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// Items 0 and 1 are grouped first. The second list overlaps that group on item 1, and
		/// regrouping it is expected to raise ConstraintViolationException.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void GroupProducts_ProductsAreAlreadyGrouped()
		{
			var order = CreateOrder();
			var orderItemProductsList = GetOrderItemProductsList(order);
			var orderItemProductsListFirst = new List<IOrderCookingItem>
				{
					orderItemProductsList.ElementAt(0),
					orderItemProductsList.ElementAt(1)
				};
			var orderItemProductsListSecond = new List<IOrderCookingItem>
				{
					orderItemProductsList.ElementAt(1),
					orderItemProductsList.ElementAt(2)
				};

			operationService.GroupOrderCookingItems(orderItemProductsListFirst, operationService.GetOrderById(order.Id), adminCredentials);

			Assert.Throws<ConstraintViolationException>(() => operationService.GroupOrderCookingItems(orderItemProductsListSecond, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// A second guest is added so that each of the two items belongs to a different guest; a
		/// group spanning guests is expected to raise ArgumentException.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void GroupProducts_DifferentGuests()
		{
			var order = CreateOrder();
			var firstGuest = order.Guests.Single();
			var secondGuest = operationService.AddOrderGuest("Guest", order, adminCredentials);
			var firstProduct = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var secondProduct = operationService.GetProductById(EnvironmentSpecificValues.PizzaMargheritaId);
			var orderItemProductForFirstGuest = operationService.AddOrderProductItem(1M, firstProduct, operationService.GetOrderById(order.Id), firstGuest, null, adminCredentials,
				OrderItemCourse.FIRST);
			var orderItemProductForSecondGuest = operationService.AddOrderProductItem(1M, secondProduct, operationService.GetOrderById(order.Id), secondGuest, null, adminCredentials,
				OrderItemCourse.FIRST);
			var orderItemProductsList = new List<IOrderCookingItem>
				{
					orderItemProductForFirstGuest,
					orderItemProductForSecondGuest
				};

			Assert.Throws<ArgumentException>(() => operationService.GroupOrderCookingItems(orderItemProductsList, operationService.GetOrderById(order.Id), adminCredentials));
		}

        /// <summary>
        /// Normal path. Single() requires the order to hold exactly one group after the call, and
        /// NUnit's AreEqual compares the two collections element by element in order. The returned
        /// group must therefore list the three items in the order they were added.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void GroupProducts()
        {
            var order = CreateOrder();
            var orderItemProductsList = GetOrderItemProductsList(order);

            operationService.GroupOrderCookingItems(orderItemProductsList, operationService.GetOrderById(order.Id), adminCredentials);
            var actualGroup = operationService.GetOrderItemProductGroups(operationService.GetOrderById(order.Id)).Single();

            Assert.AreEqual(orderItemProductsList, actualGroup);
        }
        #endregion

        #region UngroupOrderCookingItems
        /// <summary>
        /// Ungroup counterpart of the null-list check; no group exists yet because the null
        /// argument is the only thing tested.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
		public void UngroupProducts_ProductListIsNull()
		{
			var order = CreateOrder();

			Assert.Throws<ArgumentNullException>(() => operationService.UngroupOrderCookingItems(null, order, adminCredentials));
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void UngroupProducts_OrderIsNull()
		{
			// One added item keeps the list valid, so the null order is the only bad argument.
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderItemProduct = operationService.AddOrderProductItem(1M, product, order, guest, null, adminCredentials,
				OrderItemCourse.FIRST);
			
			Assert.Throws<ArgumentNullException>(() => operationService.UngroupOrderCookingItems(new List<IOrderCookingItem> { orderItemProduct }, null, adminCredentials));
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void UngroupProducts_CredentialsAreNull()
		{
			// Only the credentials argument is null; the order is fetched again so that it is a
			// valid argument.
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderItemProduct = operationService.AddOrderProductItem(1M, product, order, guest, null, adminCredentials,
				OrderItemCourse.FIRST);

			Assert.Throws<ArgumentNullException>(() => operationService.UngroupOrderCookingItems(new List<IOrderCookingItem> { orderItemProduct }, operationService.GetOrderById(order.Id), null));
		}

		/// <summary>
		/// A three-item group is created first, so the empty list is rejected for being empty and
		/// not for lacking a group.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void UngroupProducts_WithoutProducts()
		{
			var order = CreateOrder();
			var orderItemProductsList = GetOrderItemProductsList(order);

			operationService.GroupOrderCookingItems(orderItemProductsList, operationService.GetOrderById(order.Id), adminCredentials);

			Assert.Throws<ArgumentException>(() => operationService.UngroupOrderCookingItems(new List<IOrderCookingItem> { }, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// One item of an existing three-item group is not enough to ungroup.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void UngroupProducts_SingleProduct()
		{
			var order = CreateOrder();
			var orderItemProductsList = GetOrderItemProductsList(order);

			operationService.GroupOrderCookingItems(orderItemProductsList, operationService.GetOrderById(order.Id), adminCredentials);

            Assert.Throws<ArgumentException>(() => operationService.UngroupOrderCookingItems(new List<IOrderCookingItem> { orderItemProductsList.First() }, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// The same grouped item listed twice is rejected, just as duplicates are rejected when
		/// grouping.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void UngroupProducts_DuplicatedProducts()
		{
			var order = CreateOrder();
			var orderItemProductsList = GetOrderItemProductsList(order);

			operationService.GroupOrderCookingItems(orderItemProductsList, operationService.GetOrderById(order.Id), adminCredentials);

            Assert.Throws<ArgumentException>(() => operationService.UngroupOrderCookingItems(new List<IOrderCookingItem> { orderItemProductsList.First (), orderItemProductsList.First() }, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// Items are grouped and then printed; ungrouping printed items is expected to raise
		/// ArgumentException.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void UngroupProducts_PrintedProducts()
		{
			var order = CreateOrder();
			var orderItemProductsList = GetOrderItemProductsList(order);

			operationService.GroupOrderCookingItems(orderItemProductsList, operationService.GetOrderById(order.Id), adminCredentials);
			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), orderItemProductsList);

            Assert.Throws<ArgumentException>(() => operationService.UngroupOrderCookingItems(orderItemProductsList, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// Asks to ungroup the first and third items of a three-item group. Unlike the matching
		/// grouping case, this expects ArgumentException.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void UngroupProducts_BreakingProduct()
		{
			var order = CreateOrder();
			var orderItemProductsList = GetOrderItemProductsList(order);

			operationService.GroupOrderCookingItems(orderItemProductsList, operationService.GetOrderById(order.Id), adminCredentials);

            Assert.Throws<ArgumentException>(() => operationService.UngroupOrderCookingItems(new List<IOrderCookingItem> { orderItemProductsList.ElementAt(0), orderItemProductsList.ElementAt(2) }, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// Only items 0 and 1 are grouped, so the second list mixes grouped item 1 with item 2,
		/// which was never grouped.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void UngroupProducts_ProductsGroupWithUngrouppedProduct()
		{
			var order = CreateOrder();
			var orderItemProductsList = GetOrderItemProductsList(order);
			var orderItemProductsListFirst = new List<IOrderCookingItem>
				{
					orderItemProductsList.ElementAt(0),
					orderItemProductsList.ElementAt(1)
				};
			var orderItemProductsListSecond = new List<IOrderCookingItem>
				{
					orderItemProductsList.ElementAt(1),
					orderItemProductsList.ElementAt(2)
				};

			operationService.GroupOrderCookingItems(orderItemProductsListFirst, operationService.GetOrderById(order.Id), adminCredentials);

			Assert.Throws<ArgumentException>(() => operationService.UngroupOrderCookingItems(orderItemProductsListSecond, operationService.GetOrderById(order.Id), adminCredentials));
		}

        /// <summary>
        /// The first ungroup succeeds and the second, identical ungroup throws, so ungrouping the
        /// same items twice is an error.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void UngroupProducts_UngroupTwice()
        {
            var order = CreateOrder();
            var orderItemProductsList = GetOrderItemProductsList(order);

            operationService.GroupOrderCookingItems(orderItemProductsList, operationService.GetOrderById(order.Id), adminCredentials);
            operationService.UngroupOrderCookingItems(orderItemProductsList, operationService.GetOrderById(order.Id), adminCredentials);
            Assert.Throws<ArgumentException>(() => operationService.UngroupOrderCookingItems(orderItemProductsList, operationService.GetOrderById(order.Id), adminCredentials)); 
        }

		/// <summary>
		/// After grouping and then ungrouping the same three items, the order is expected to report
		/// no groups at all.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void UngroupProducts()
		{
            var order = CreateOrder();
            var orderItemProductsList = GetOrderItemProductsList(order);

            operationService.GroupOrderCookingItems(orderItemProductsList, operationService.GetOrderById(order.Id), adminCredentials);
            operationService.UngroupOrderCookingItems(orderItemProductsList, operationService.GetOrderById(order.Id), adminCredentials);

			Assert.IsEmpty(operationService.GetOrderItemProductGroups(operationService.GetOrderById(order.Id)));
		}
		#endregion

		/// <summary>
		/// Chooses a random table from sections whose Name equals the given literal, so the table
		/// can differ from run to run. The order is built as a stub in an edit session with one
		/// guest, added with a null first argument, and committed by SubmitChanges. orders.Get then
		/// maps the stub to the committed order. Tests rely on this one guest through
		/// order.Guests.Single().
		/// </summary>
		private IOrder CreateOrder()
		{
			var table =
				operationService.GetRestaurantSections()
					.Where(section => section.Name == "Бар")
					.SelectMany(section => section.Tables)
					.GetRandom();
			var editSession = operationService.CreateEditSession();
			var orderStub = editSession.CreateOrder(table);
			editSession.AddOrderGuest(null, orderStub);
			var orders = operationService.SubmitChanges(adminCredentials, editSession);
			return orders.Get(orderStub);
		}

		/// <summary>
		/// Adds three products, each with quantity 1 and the FIRST course, all to the order's
		/// single guest, and returns them in the order they were added. Tests that use ElementAt
		/// depend on this order: index 0 is SausageId, 1 is PizzaMargheritaId, 2 is
		/// MashedPotatoesId. The first add uses the passed order, and the later adds use the order
		/// fetched again by id.
		/// </summary>
		private List<IOrderCookingItem> GetOrderItemProductsList(IOrder order)
		{
			var guest = order.Guests.Single();
			var firstProduct = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var secondProduct = operationService.GetProductById(EnvironmentSpecificValues.PizzaMargheritaId);
			var thirdProduct = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
			var orderItemProductFirst = operationService.AddOrderProductItem(1M, firstProduct, order, guest, null, adminCredentials,
				OrderItemCourse.FIRST);
			var orderItemProductSecond = operationService.AddOrderProductItem(1M, secondProduct, operationService.GetOrderById(order.Id), guest, null, adminCredentials,
				OrderItemCourse.FIRST);
			var orderItemProductThird = operationService.AddOrderProductItem(1M, thirdProduct, operationService.GetOrderById(order.Id), guest, null, adminCredentials,
				OrderItemCourse.FIRST);
			var orderItemProducts = new List<IOrderCookingItem> { orderItemProductFirst, orderItemProductSecond, orderItemProductThird };

			return orderItemProducts;
		}
	}
}
