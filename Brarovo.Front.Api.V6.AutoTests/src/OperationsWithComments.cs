/*
 * Exercises adding, changing and deleting comments on order items through IOperationService
 * against a live environment. SetUp logs in by PIN, and each test then opens an edit session,
 * creates an order with one guest on a table, submits it, and adds a product item under a freshly
 * generated id. The comment calls then run on an order re-read with GetOrderById. Bad comment text
 * is expected to raise ArgumentOutOfRangeException; commenting at table 102, or commenting or
 * deleting a comment once the item is printed or served, is expected to raise
 * ConstraintViolationException.
 */
using NUnit.Framework;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Api.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Extensions;

namespace Brarovo.Front.Api.V6.AutoTests.Operations
{
	[TestFixture]
	public sealed class OperationsWithComments : TestFixtureBase
	{
		/// <summary>
		/// Each value here is expected to be rejected. Together with the 255-character case in
		/// ValidComments, the 256-character string brackets the length limit. Whitespace-only and
		/// empty text are also rejected.
		/// </summary>
		private static IEnumerable<string> InvalidComments()
		{
			yield return Rand.GetRandomStringLatin1(256);
			yield return " ";
			yield return "";
		}

		/// <summary>
		/// Each value here is expected to be accepted. This includes one character, text with
		/// leading or trailing spaces, and exactly 255 Latin-1 characters, so padding is allowed as
		/// long as there is other text.
		/// </summary>
		private static IEnumerable<string> ValidComments()
		{
			yield return ".";
			yield return "TestComment";
			yield return "     Comment";
			yield return "Comment     ";
			yield return Rand.GetRandomStringLatin1(255);
		}

		/// <summary>
		/// Both fields are assigned in SetUp. Every service call in a test reuses the same
		/// credentials object.
		/// </summary>
		private IOperationService operationService;
		private ICredentials credentials;

		/// <summary>
		/// All tests depend on this login succeeding, since every later call passes the returned
		/// credentials.
		/// </summary>
		protected override void SetUp()
		{
			operationService = ServiceProvider.Instance.GetService<IOperationService>();
			credentials = operationService.AuthenticateByPin("777");
		}

		/// <summary>
		/// NUnit finds the source method by its name string and runs this test once for each
		/// yielded comment.
		/// </summary>
		[Test, Category("EnvironmentSpecific"), TestCaseSource("InvalidComments")]
		public void AddOrderProductItemComment_InvalidComment(string comment)
		{
			var productId = Guid.NewGuid();
			// Picks one table at random from every table of every section named "Бар".
			var table = Rand.GetRandom(
				operationService.GetRestaurantSections()
				.Where(section => section.Name == "Бар")
				.SelectMany(section => section.Tables));

			// The session only collects stubs for the order and the guest. They exist on the
			// server only after SubmitChanges, whose result maps each stub to its saved entity
			// through Get.
			var creator = operationService.CreateEditSession();
			var order = creator.CreateOrder(table);
			creator.AddOrderGuest(orderStub: order);

			var submittedOrder = operationService.SubmitChanges(credentials, creator).Get(order);
			// Single relies on exactly one guest having been added above. It throws if the
			// submitted order has none or several.
			var orderGuest = submittedOrder.Guests.Single();

			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			// The new item takes the caller-chosen productId with amount 1, which lets later code
			// check or look it up by that id.
			var orderItemProduct = operationService.AddOrderProductItem(productId, 1, product, submittedOrder, orderGuest, credentials: credentials);
			// The order is re-read rather than passing submittedOrder, so the call sees the order
			// after the item was added. Only the comment call sits inside the lambda, so a failure
			// in the setup above fails the test instead of counting as the expected exception.
			Assert.Throws<ArgumentOutOfRangeException>(() => operationService.ChangeOrderItemComment(comment, operationService.GetOrderById(submittedOrder.Id), orderItemProduct, credentials));
		}

		[Test, Category("EnvironmentSpecific"), TestCaseSource("ValidComments")]
		public void AddOrderProductItemComment(string comment)
		{
			var productId = Guid.NewGuid();
			var table = Rand.GetRandom(
				operationService.GetRestaurantSections()
				.Where(section => section.Name == "Бар")
				.SelectMany(section => section.Tables));
			var creator = operationService.CreateEditSession();
			var order = creator.CreateOrder(table);
			creator.AddOrderGuest(orderStub: order);

			var submittedOrder = operationService.SubmitChanges(credentials, creator).Get(order);
			var orderGuest = submittedOrder.Guests.Single();

			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderItemProduct = operationService.AddOrderProductItem(productId, 1, product, submittedOrder, orderGuest, credentials: credentials);
			// No exception is expected for any valid comment.
			operationService.ChangeOrderItemComment(comment, operationService.GetOrderById(submittedOrder.Id), orderItemProduct, credentials);

			submittedOrder = operationService.GetOrderById(submittedOrder.Id);
			// The item keeps the id chosen by the caller.
			Assert.AreEqual(productId, orderItemProduct.Id);
			// The expected sum is the environment's price for one unit of this product. The
			// comment must not change it or add an item.
			Assert.AreEqual(100, submittedOrder.FullSum);
			Assert.AreEqual(1, submittedOrder.Items.Count);
		}

		[Test, Category("EnvironmentSpecific")]
		public void AddOrderItemNotTimePayServiceComment()
		{
			var productId = Guid.NewGuid();
			var table = Rand.GetRandom(
				operationService.GetRestaurantSections()
				.Where(section => section.Name == "Бар")
				.SelectMany(section => section.Tables));
			var creator = operationService.CreateEditSession();
			var order = creator.CreateOrder(table);
			// The guest stub returned here is mapped to its saved guest through the submit result,
			// instead of reading Guests.Single().
			var orderGuest = creator.AddOrderGuest(orderStub: order);

			var submittedEntities = operationService.SubmitChanges(credentials, creator);
			var orderId = submittedEntities.Get(order).Id;
			var submittedOrderGuest = submittedEntities.Get(orderGuest);
			
			var product = operationService.GetProductById(EnvironmentSpecificValues.BilliardsId);
			// Same flow as the sausage case, but with the billiards product.
			var orderItemProduct = operationService.AddOrderProductItem(productId, 1, product, submittedEntities.Get(order), submittedOrderGuest, credentials: credentials);
			operationService.ChangeOrderItemComment("TestComment", operationService.GetOrderById(orderId), orderItemProduct, credentials);

			var submittedOrder = operationService.GetOrderById(orderId);
			Assert.AreEqual(productId, orderItemProduct.Id);
			// The expected sum is environment-specific for this product; the comment must still
			// leave a single item.
			Assert.AreEqual(1000, submittedOrder.FullSum);
			Assert.AreEqual(1, submittedOrder.Items.Count);
		}

		[Test, Category("EnvironmentSpecific")]
		public void AddOrderProductItemComment_SectionWithoutAllowedComments()
		{
			var productId = Guid.NewGuid();
			// Uses table 102 instead of a random "Бар" table. Single throws unless exactly one
			// table has that number.
			var table = operationService.GetTables().Single(t => t.Number == 102);

			var creator = operationService.CreateEditSession();
			var order = creator.CreateOrder(table);
			creator.AddOrderGuest(orderStub: order);

			var submittedOrder = operationService.SubmitChanges(credentials, creator).Get(order);
			var orderGuest = submittedOrder.Guests.Single();

			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderItemProduct = operationService.AddOrderProductItem(productId, 1, product, submittedOrder, orderGuest, credentials: credentials);
			// Adding a comment at this table is expected to be refused as a constraint violation.
			Assert.Throws<ConstraintViolationException>(() => operationService.ChangeOrderItemComment("TestComment", operationService.GetOrderById(submittedOrder.Id), orderItemProduct, credentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void AddOrderProductItemComment_PrintedProduct()
		{
			var productId = Guid.NewGuid();
			var table = Rand.GetRandom(
				operationService.GetRestaurantSections()
				.Where(section => section.Name == "Бар")
				.SelectMany(section => section.Tables));
			var creator = operationService.CreateEditSession();
			var order = creator.CreateOrder(table);
			creator.AddOrderGuest(orderStub: order);

			var submittedOrder = operationService.SubmitChanges(credentials, creator).Get(order);
			var orderGuest = submittedOrder.Guests.Single();

			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderId = submittedOrder.Id;
			// A fractional amount of 2.25 is accepted for this product.
			var orderItemProduct = operationService.AddOrderProductItem(productId, 2.25m, product, submittedOrder, orderGuest, credentials: credentials);
			// Printing the item happens before any comment, and the test expects this to block a
			// comment from being added later.
			operationService.PrintOrderItems(credentials, operationService.GetOrderById(orderId), new[] { orderItemProduct });

			var order2 = operationService.GetOrderById(orderId);
			// The order is re-read after printing, and the item is found in it by productId. The
			// cast throws InvalidCastException if that item does not implement IOrderCookingItem.
			Assert.Throws<ConstraintViolationException>(() => operationService.ChangeOrderItemComment("TestComment", order2, (IOrderCookingItem)order2.Items.Single(p => p.Id == productId), credentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void EditOrderItemProductComment()
		{
			var productId = Guid.NewGuid();
			var table = Rand.GetRandom(
				operationService.GetRestaurantSections()
				.Where(section => section.Name == "Бар")
				.SelectMany(section => section.Tables));
			var creator = operationService.CreateEditSession();
			var order = creator.CreateOrder(table);
			creator.AddOrderGuest(orderStub: order);

			var submittedOrder = operationService.SubmitChanges(credentials, creator).Get(order);
			var orderGuest = submittedOrder.Guests.Single();

			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderId = submittedOrder.Id;
			var orderItemProduct = operationService.AddOrderProductItem(productId, 2.25m, product, submittedOrder, orderGuest, credentials: credentials);
			// The comment is set once and then overwritten. The test passes as long as neither
			// call throws; the stored text is not checked.
			operationService.ChangeOrderItemComment("TestComment", operationService.GetOrderById(orderId), orderItemProduct, credentials);
			operationService.ChangeOrderItemComment("Comment is changed!", operationService.GetOrderById(orderId), orderItemProduct, credentials);
		}

		[Test, Category("EnvironmentSpecific")]
		public void DeleteOrderItemProductComment()
		{
			var productId = Guid.NewGuid();
			var table = Rand.GetRandom(
				operationService.GetRestaurantSections()
				.Where(section => section.Name == "Бар")
				.SelectMany(section => section.Tables));
			var creator = operationService.CreateEditSession();
			var order = creator.CreateOrder(table);
			creator.AddOrderGuest(orderStub: order);

			var submittedOrder = operationService.SubmitChanges(credentials, creator).Get(order);
			var orderGuest = submittedOrder.Guests.Single();

			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderId = submittedOrder.Id;
			var orderItemProduct = operationService.AddOrderProductItem(productId, 2.25m, product, submittedOrder, orderGuest, credentials: credentials);
			// A comment must exist before it is deleted. Success here only means no exception.
			operationService.ChangeOrderItemComment("TestComment", operationService.GetOrderById(orderId), orderItemProduct, credentials);
			operationService.DeleteOrderItemComment(operationService.GetOrderById(orderId), orderItemProduct, credentials);
		}

		[Test, Category("EnvironmentSpecific")]
		public void DeleteOrderItemProductComment_PrintedProduct()
		{
			var productId = Guid.NewGuid();
			var table = Rand.GetRandom(
				operationService.GetRestaurantSections()
				.Where(section => section.Name == "Бар")
				.SelectMany(section => section.Tables));
			var creator = operationService.CreateEditSession();
			var order = creator.CreateOrder(table);
			creator.AddOrderGuest(orderStub: order);

			var submittedOrder = operationService.SubmitChanges(credentials, creator).Get(order);
			var orderGuest = submittedOrder.Guests.Single();

			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderId = submittedOrder.Id;
			var orderItemProduct = operationService.AddOrderProductItem(productId, 2.25m, product, submittedOrder, orderGuest, credentials: credentials);
			operationService.ChangeOrderItemComment("TestComment", operationService.GetOrderById(orderId), orderItemProduct, credentials);
			// The comment is added first, then the item is printed; deleting the comment
			// afterwards is expected to fail.
			operationService.PrintOrderItems(credentials, operationService.GetOrderById(submittedOrder.Id), new[] { orderItemProduct });
			Assert.Throws<ConstraintViolationException>(() => operationService.DeleteOrderItemComment(operationService.GetOrderById(submittedOrder.Id), orderItemProduct, credentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void DeleteOrderItemProductComment_ServedProduct()
		{
			var productId = Guid.NewGuid();
			var table = Rand.GetRandom(
				operationService.GetRestaurantSections()
				.Where(section => section.Name == "Бар")
				.SelectMany(section => section.Tables));
			var creator = operationService.CreateEditSession();
			var order = creator.CreateOrder(table);
			creator.AddOrderGuest(orderStub: order);

			var submittedOrder = operationService.SubmitChanges(credentials, creator).Get(order);
			var orderGuest = submittedOrder.Guests.Single();

			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderItemProduct = operationService.AddOrderProductItem(productId, 2.25m, product, submittedOrder, orderGuest, credentials: credentials);
			var orderId = submittedOrder.Id;
			operationService.ChangeOrderItemComment("TestComment", operationService.GetOrderById(orderId), orderItemProduct, credentials);
			operationService.PrintOrderItems(credentials, operationService.GetOrderById(submittedOrder.Id), new[] { orderItemProduct });
			// Serving follows printing, and deleting the comment is still expected to be refused
			// after the item is served.
			operationService.ServeOrderCookingItem(orderItemProduct, operationService.GetOrderById(submittedOrder.Id), credentials);
			Assert.Throws<ConstraintViolationException>(() => operationService.DeleteOrderItemComment(operationService.GetOrderById(submittedOrder.Id), orderItemProduct, credentials));
		}
	}
}
