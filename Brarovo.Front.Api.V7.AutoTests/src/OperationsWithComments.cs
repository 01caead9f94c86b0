/*
 * Tests adding, changing and deleting comments on order items through PluginContext.Operations,
 * checking which comments are accepted and when a change is refused. Each test builds a new order
 * the same way: it opens an edit session, creates an order at a table, adds one guest, and
 * submits. It then adds one item whose id the test chooses, and finally calls
 * ChangeOrderItemComment or DeleteOrderItemComment with an order freshly reloaded by id. The only
 * shared state is the credentials field, which SetUp fills and every submit, add, print, serve and
 * comment call uses.
 */
namespace Brarovo.Front.Api.V7.AutoTests.Operations
{
	using Data.Organization.Sections;
	using Extensions;
	using Framework.Testing;
	using NUnit.Framework;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	
	[TestFixture]
	public sealed class OperationsWithComments : TestFixtureBase
	{
		/// <summary>
		/// Filled by SetUp and passed to every operation that needs an authenticated user; a test
		/// run without SetUp would pass null here.
		/// </summary>
		private Data.Security.ICredentials credentials;

		protected override void SetUp()
		{
			// Authenticates with a fixed pin, so the environment must accept this pin or every
			// test fails before its body runs.
			credentials = PluginContext.Operations.AuthenticateByPin("777");
		}
		/// <summary>
		/// Returns the restaurant sections of the host terminals group; the tests filter them by
		/// name to find tables.
		/// </summary>
		private static IReadOnlyList<IRestaurantSection> GetRestaurantSections()
		{
			return PluginContext.Operations.GetTerminalsGroupRestaurantSections(PluginContext.Operations.GetHostTerminalsGroup());
		}
		[Test]
		[Category("EnvironmentSpecific")]
		[TestCaseSource(nameof(InvalidComments))]
		public void AddOrderProductItemComment_InvalidComment(string comment)
		{
			var productId = Guid.NewGuid();
			// Picks one table at random from all tables of every section named exactly "Бар", so
			// the environment must have such a section with at least one table.
			var table = Rand.GetRandom(GetRestaurantSections().Where(section => section.Name == "Бар")
				.SelectMany(section => section.Tables));
			var createOrderEditSession = PluginContext.Operations.CreateEditSession();
			var orderStub = createOrderEditSession.CreateOrder(table);
			createOrderEditSession.AddOrderGuest(null, orderStub);
			// SubmitChanges commits the session, and Get maps the stub to the order that was
			// actually created.
			var order = PluginContext.Operations.SubmitChanges(credentials, createOrderEditSession).Get(orderStub);
			// Single relies on exactly one guest having been added above and throws if the order
			// holds any other number.
			var orderGuest = order.Guests.Single();
			var saus = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
			// The caller supplies the new item's id, which is how later tests find the item again
			// in the reloaded order.
			var orderItemProduct = PluginContext.Operations.AddOrderProductItem(productId, 1.0m, saus, order, orderGuest, null, credentials);
			// Each value from InvalidComments is expected to be rejected with
			// ArgumentOutOfRangeException, not with a constraint violation.
			Assert.Throws<ArgumentOutOfRangeException>(() =>
			PluginContext.Operations.ChangeOrderItemComment(comment,
				PluginContext.Operations.GetOrderById(order.Id), orderItemProduct, credentials));
		}
		[Test]
		[Category("EnvironmentSpecific")]
		[TestCaseSource(nameof(ValidComments))]
		public void AddOrderProductItemComment(string comment)
		{
			var productId = Guid.NewGuid();
			var table = Rand.GetRandom(GetRestaurantSections().Where(section => section.Name == "Бар")
				.SelectMany(section => section.Tables));
			var createOrderEditSession = PluginContext.Operations.CreateEditSession();
			var orderStub = createOrderEditSession.CreateOrder(table);
			createOrderEditSession.AddOrderGuest(null, orderStub);
			var order = PluginContext.Operations.SubmitChanges(credentials, createOrderEditSession).Get(orderStub);
			var orderGuest = order.Guests.Single();
			var saus = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderItemProduct = PluginContext.Operations.AddOrderProductItem(productId, 1.0m, saus, order, orderGuest, null, credentials);
			// The order is reloaded by id rather than reusing the object fetched before the item
			// was added.
			PluginContext.Operations.ChangeOrderItemComment(comment, PluginContext.Operations.GetOrderById(order.Id), orderItemProduct, credentials);
			order = PluginContext.Operations.GetOrderById(order.Id);
			// Confirms the returned item carries the id the test chose.
			Assert.AreEqual(productId, orderItemProduct.Id);
			// For one unit of this product the environment is expected to give a sum of 100, so
			// setting the comment must leave the sum unchanged.
			Assert.AreEqual(100m, order.FullSum);
			// The comment must not add an item of its own, so the order still holds only the
			// product.
			Assert.AreEqual(1, order.Items.Count);
		}
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddOrderItemNotTimePayServiceComment()
		{
			var productId = Guid.NewGuid();
			var table = Rand.GetRandom(GetRestaurantSections().Where(section => section.Name == "Бар")
				.SelectMany(section => section.Tables));
			var createOrderEditSession = PluginContext.Operations.CreateEditSession();
			var orderStub = createOrderEditSession.CreateOrder(table);
			var orderGuestStub = createOrderEditSession.AddOrderGuest(null, orderStub);
			var submit = PluginContext.Operations.SubmitChanges(credentials, createOrderEditSession);
			var orderId = submit.Get(orderStub).Id;
			var orderGuest = submit.Get(orderGuestStub);
			var billiards = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BilliardsId);
			// Uses the order from the submit result rather than a reload, since no item has been
			// added yet.
			var orderItemService = PluginContext.Operations.AddOrderProductItem(productId, 1.0m, billiards, submit.Get(orderStub), orderGuest, null, credentials);
			PluginContext.Operations.ChangeOrderItemComment("TestComment", PluginContext.Operations.GetOrderById(orderId), orderItemService, credentials);
			var order = PluginContext.Operations.GetOrderById(orderId);
			Assert.AreEqual(productId, orderItemService.Id);
			// One unit of this service is expected to sum to 1000; the comment must not change
			// that.
			Assert.AreEqual(1000m, order.FullSum);
			Assert.AreEqual(1, order.Items.Count);
		}
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddOrderProductItemComment_SectionWithoutAllowedComments()
		{
			var productId = Guid.NewGuid();
			// The environment needs exactly one table numbered 102, and Single throws otherwise.
			// Commenting an item on an order at this table is expected to be refused.
			var table = PluginContext.Operations.GetTables().Single(t=>t.Number == 102);

			var createOrderEditSession = PluginContext.Operations.CreateEditSession();
			var orderStub = createOrderEditSession.CreateOrder(table);
			createOrderEditSession.AddOrderGuest(null, orderStub);
			var order = PluginContext.Operations.SubmitChanges(credentials, createOrderEditSession).Get(orderStub);
			var orderGuest = order.Guests.Single();
			var saus = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderItemProduct = PluginContext.Operations.AddOrderProductItem(productId, 1.0m, saus, order, orderGuest, null, credentials);
			Assert.Throws<Exceptions.ConstraintViolationException>(() =>
			PluginContext.Operations.ChangeOrderItemComment("TestComment",
				PluginContext.Operations.GetOrderById(order.Id), orderItemProduct, credentials));
		}
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddOrderProductItemComment_PrintedProduct()
		{
			var productId = Guid.NewGuid();
			var table = Rand.GetRandom(GetRestaurantSections().Where(section => section.Name == "Бар")
				.SelectMany(section => section.Tables));
			var createOrderEditSession = PluginContext.Operations.CreateEditSession();
			var orderStub = createOrderEditSession.CreateOrder(table);
			createOrderEditSession.AddOrderGuest(null, orderStub);
			var order = PluginContext.Operations.SubmitChanges(credentials, createOrderEditSession).Get(orderStub);
			var orderGuest = order.Guests.Single();
			var saus = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderId = order.Id;
			var orderItemProduct = PluginContext.Operations.AddOrderProductItem(productId, 2.25m, saus, order, orderGuest, null, credentials);
			// Prints the item before any comment is set; from then on, changing its comment is
			// expected to fail.
			PluginContext.Operations.PrintOrderItems(credentials, PluginContext.Operations.GetOrderById(orderId), new[] { orderItemProduct });
			order = PluginContext.Operations.GetOrderById(orderId);
			Assert.Throws<Exceptions.ConstraintViolationException>(() =>
			PluginContext.Operations.ChangeOrderItemComment("TestComment",
				order, (Data.Orders.IOrderCookingItem)order.Items.Single(p => p.Id == productId), credentials));
		}
		[Test]
		[Category("EnvironmentSpecific")]
		public void EditOrderItemProductComment()
		{
			var productId = Guid.NewGuid();
			var table = Rand.GetRandom(GetRestaurantSections().Where(section => section.Name == "Бар")
				.SelectMany(section => section.Tables));
			var createOrderEditSession = PluginContext.Operations.CreateEditSession();
			var orderStub = createOrderEditSession.CreateOrder(table);
			createOrderEditSession.AddOrderGuest(null, orderStub);
			var order = PluginContext.Operations.SubmitChanges(credentials, createOrderEditSession).Get(orderStub);
			var orderGuest = order.Guests.Single();
			var saus = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderId = order.Id;
			var orderItemProduct = PluginContext.Operations.AddOrderProductItem(productId, 2.25m, saus, order, orderGuest, null, credentials);
			PluginContext.Operations.ChangeOrderItemComment("TestComment", PluginContext.Operations.GetOrderById(orderId), orderItemProduct, credentials);
			// Replaces an existing comment. The test has no asserts and passes as long as neither
			// comment call throws.
			PluginContext.Operations.ChangeOrderItemComment("Comment is changed!",
				PluginContext.Operations.GetOrderById(orderId), orderItemProduct, credentials);
		}
		[Test]
		[Category("EnvironmentSpecific")]
		public void DeleteOrderItemProductComment()
		{
			var productId = Guid.NewGuid();
			var table = Rand.GetRandom(GetRestaurantSections().Where(section => section.Name == "Бар")
				.SelectMany(section => section.Tables));
			var createOrderEditSession = PluginContext.Operations.CreateEditSession();
			var orderStub = createOrderEditSession.CreateOrder(table);
			createOrderEditSession.AddOrderGuest(null, orderStub);
			var order = PluginContext.Operations.SubmitChanges(credentials, createOrderEditSession).Get(orderStub);
			var orderGuest = order.Guests.Single();
			var saus = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderId = order.Id;
			var orderItemProduct = PluginContext.Operations.AddOrderProductItem(productId, 2.25m, saus, order, orderGuest, null, credentials);
			PluginContext.Operations.ChangeOrderItemComment("TestComment", PluginContext.Operations.GetOrderById(orderId), orderItemProduct, credentials);
			// Deleting a comment on an unprinted item is expected to succeed, with no exception.
			PluginContext.Operations.DeleteOrderItemComment(PluginContext.Operations.GetOrderById(orderId), orderItemProduct, credentials);
		}
		[Test]
		[Category("EnvironmentSpecific")]
		public void DeleteOrderItemProductComment_PrintedProduct()
		{
			var productId = Guid.NewGuid();
			var table = Rand.GetRandom(GetRestaurantSections().Where(section => section.Name == "Бар")
				.SelectMany(section => section.Tables));
			var createOrderEditSession = PluginContext.Operations.CreateEditSession();
			var orderStub = createOrderEditSession.CreateOrder(table);
			createOrderEditSession.AddOrderGuest(null, orderStub);
			var order = PluginContext.Operations.SubmitChanges(credentials, createOrderEditSession).Get(orderStub);
			var orderGuest = order.Guests.Single();
			var saus = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderId = order.Id;
			var orderItemProduct = PluginContext.Operations.AddOrderProductItem(productId, 2.25m, saus, order, orderGuest, null, credentials);
			PluginContext.Operations.ChangeOrderItemComment("TestComment", PluginContext.Operations.GetOrderById(orderId), orderItemProduct, credentials);
			// Prints the item after its comment is set; deleting that comment is then expected to
			// be refused.
			PluginContext.Operations.PrintOrderItems(credentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });
			Assert.Throws<Exceptions.ConstraintViolationException>(() =>
			PluginContext.Operations.DeleteOrderItemComment(PluginContext.Operations.GetOrderById(order.Id), orderItemProduct, credentials));
		}
		[Test]
		[Category("EnvironmentSpecific")]
		public void DeleteOrderItemProductComment_ServedProduct()
		{
			var productId = Guid.NewGuid();
			var table = Rand.GetRandom(GetRestaurantSections().Where(section => section.Name == "Бар")
				.SelectMany(section => section.Tables));
			var createOrderEditSession = PluginContext.Operations.CreateEditSession();
			var orderStub = createOrderEditSession.CreateOrder(table);
			createOrderEditSession.AddOrderGuest(null, orderStub);
			var order = PluginContext.Operations.SubmitChanges(credentials, createOrderEditSession).Get(orderStub);
			var orderGuest = order.Guests.Single();
			var saus = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderId = order.Id;
			var orderItemProduct = PluginContext.Operations.AddOrderProductItem(productId, 2.25m, saus, order, orderGuest, null, credentials);
			PluginContext.Operations.ChangeOrderItemComment("TestComment", PluginContext.Operations.GetOrderById(orderId), orderItemProduct, credentials);
			PluginContext.Operations.PrintOrderItems(credentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });
			// Serves the item after printing it, so the delete below is checked for an item that
			// has been both printed and served.
			PluginContext.Operations.ServeOrderCookingItem(orderItemProduct, PluginContext.Operations.GetOrderById(order.Id), credentials);
			Assert.Throws<Exceptions.ConstraintViolationException>(() =>
			PluginContext.Operations.DeleteOrderItemComment(PluginContext.Operations.GetOrderById(order.Id), orderItemProduct, credentials));
		}
		/// <summary>
		/// Supplies comments ChangeOrderItemComment must reject: 256 characters, one past the
		/// longest valid case, and a whitespace-only or empty string.
		/// </summary>
		static IEnumerable<string> InvalidComments()
		{
			// The random string is generated when NUnit builds the test cases, so its content
			// differs between runs while its length stays 256.
			yield return Rand.GetRandomStringLatin1(256);
			yield return " ";
			yield return "";
		}
		/// <summary>
		/// Supplies comments that must be accepted. A single character, text with leading or
		/// trailing spaces, and 255 characters all count as valid.
		/// </summary>
		static IEnumerable<string> ValidComments()
		{
			yield return ".";
			yield return "TestComment";
			yield return "     Comment";
			yield return "Comment     ";
			// 255 characters is the longest accepted case, one below the 256-character string in
			// InvalidComments.
			yield return Rand.GetRandomStringLatin1(255);
		}
	}
}
