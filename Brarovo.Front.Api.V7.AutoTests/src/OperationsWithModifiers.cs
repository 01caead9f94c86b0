/*
 * Integration tests that add, change and delete modifiers on order items through a live plugin
 * context, using product ids from EnvironmentSpecificValues. Each test builds its own order with
 * CreateOrder, which commits one table and one guest through an edit session. The test then adds a
 * product item for that guest and works on its modifiers with the shared credentials. Immediate
 * operations are expected to reject bad arguments at the call itself. Edits queued in an edit
 * session are expected to fail only when SubmitChanges commits them.
 */
using System;
using System.Linq;
using NUnit.Framework;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Extensions;

namespace Brarovo.Front.Api.V7.AutoTests.Operations {
	[TestFixture]
	public sealed class OperationsWithModifiers : TestFixtureBase {
		/// <summary>
		/// Assigned in SetUp and passed to every operation and to CreateOrder, so all changes in
		/// this fixture are made with the same credentials.
		/// </summary>
		private ICredentials credentials;

		/// <summary>
		/// Fills credentials before any test uses it; CreateOrder and every operation below depend
		/// on it being set.
		/// </summary>
		protected override void SetUp() {
			credentials = PluginContext.Operations.AuthenticateByPin("777");
		}

		/// <summary>
		/// Runs three times, once per amount. Zero, a negative amount and a very large amount must
		/// each be refused by the immediate AddOrderModifierItem call with
		/// ArgumentOutOfRangeException, not by a constraint error at commit.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void AddOrderModifierItem_WrongAmount([Values(0, -1, 1000)] int amount) {
			var orderItemContainerId = Guid.NewGuid();
			var modifierId = Guid.NewGuid();

			// CreateOrder adds exactly one guest, so Single here returns that guest.
			var order = CreateOrder();
			var orderGuestItem = order.Guests.Single();

			var orderItemSandwichProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SandwichId);
			var orderItemProduct = PluginContext.Operations.AddOrderProductItem(orderItemContainerId, decimal.One, orderItemSandwichProduct, order, orderGuestItem, null, credentials);
			// Picks a simple modifier at random from those the added sandwich item offers, so the
			// sandwich is expected to offer simple modifiers in this environment.
			var simpleModifier = orderItemProduct.AvailableSimpleModifiers.GetRandom();

			// Only the modifier call is inside the delegate, so a failure while setting up the
			// order or item fails the test instead of satisfying the assertion.
			Assert.Throws<ArgumentOutOfRangeException>(() => {
				PluginContext.Operations.AddOrderModifierItem(modifierId, amount, simpleModifier.Product, null, order, orderItemProduct, credentials);
			});
		}

		[Test, Category("EnvironmentSpecific")]
		public void AddOrderModifierItem() {
			var orderItemContainerId = Guid.NewGuid();
			var modifierId = Guid.NewGuid();

			var order = CreateOrder();
			var orderGuestItem = order.Guests.Single();
			var orderItemSandwichProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SandwichId);
			var orderItemProduct = PluginContext.Operations.AddOrderProductItem(orderItemContainerId, decimal.One, orderItemSandwichProduct, order, orderGuestItem, null, credentials);
			var orderId = order.Id;
			var simpleModifier = orderItemProduct.AvailableSimpleModifiers.GetRandom();

			// The caller supplies the modifier id, and the assertion checks that the returned
			// modifier keeps that exact id; the order is re-read by id just before the call.
			var addedModifier = PluginContext.Operations.AddOrderModifierItem(modifierId, 1, simpleModifier.Product, null, PluginContext.Operations.GetOrderById(orderId), orderItemProduct, credentials);

			Assert.AreEqual(modifierId, addedModifier.Id);
		}

		/// <summary>
		/// Adds the same modifier product twice to one mashed potatoes item under different ids.
		/// The first add must succeed and the second is expected to raise
		/// ConstraintViolationException.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void AddOrderModifierItemTwice() {
			var orderItemModifierContainerFirstId = Guid.NewGuid();
			var orderItemModifierContainerSecondId = Guid.NewGuid();
			var modifierSecondId = Guid.NewGuid();

			var order = CreateOrder();
			var orderGuestItem = order.Guests.Single();
			var orderItemProduct = PluginContext.Operations.AddOrderProductItem(orderItemModifierContainerFirstId, decimal.One, PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MashedPotatoesId), order, orderGuestItem, null, credentials);
			var orderId = order.Id;

			var simpleModifierProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.ContainerId);
			// This first add is outside the assertion, so if it throws, the test fails rather than
			// passing early.
			PluginContext.Operations.AddOrderModifierItem(orderItemModifierContainerSecondId, 1, simpleModifierProduct, null, PluginContext.Operations.GetOrderById(orderId), orderItemProduct, credentials);

			Assert.Throws<ConstraintViolationException>(() => {
				PluginContext.Operations.AddOrderModifierItem(modifierSecondId, 1, simpleModifierProduct, null, PluginContext.Operations.GetOrderById(orderId), orderItemProduct, credentials);
			});
		}

		/// <summary>
		/// Adds a burger with amount 2.55 and a mayonnaise modifier with amount 2 in one edit
		/// session. Nothing is sent until SubmitChanges, so the constraint is expected to surface
		/// there.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void AddOrderModifierItem_AmountIsMoreThanMax() {
			var orderItemBurgerId = Guid.NewGuid();
			var orderItemMayonnaiseId = Guid.NewGuid();

			var order = CreateOrder();
			var orderGuestItem = order.Guests.Single();

			var orderItemBurgerProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.HamburgerId);
			var orderItemMayonnaiseProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MayonnaiseId); //макс. кол-во = 1

			var editSession = PluginContext.Operations.CreateEditSession();
			var newOrderProduct = editSession.AddOrderProductItem(orderItemBurgerId, 2.55m, orderItemBurgerProduct, order, orderGuestItem);
			// The modifier is attached to the stub returned by the previous session call, not to a
			// persisted item, and this queued add sits outside the assertion.
			editSession.AddOrderModifierItem(orderItemMayonnaiseId, 2, orderItemMayonnaiseProduct, null, order, newOrderProduct);

			Assert.Throws<ConstraintViolationException>(() => {
				PluginContext.Operations.SubmitChanges(credentials, editSession);
			});
		}

		/// <summary>
		/// Group-modifier variant of the amount check. The product is passed together with the
		/// group it was picked from, and each of 0, -1 and 1000 must be refused at the call.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void AddOrderItemGroupModifierPart_WrongAmount([Values(0, -1, 1000)] int modifierAmount) {
			var modifierId = Guid.NewGuid();
			var orderItemBaguetteId = Guid.NewGuid();

			var order = CreateOrder();
			var orderGuestItem = order.Guests.Single();
			var orderItemBaguetteProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId);
			var orderItemProduct = PluginContext.Operations.AddOrderProductItem(orderItemBaguetteId, 1.25m, orderItemBaguetteProduct, order, orderGuestItem, null, credentials);
			var groupModifier = orderItemProduct.AvailableGroupModifiers.GetRandom();
			// Chooses a group modifier at random from the baguette item and then one of its member
			// products at random, so runs may exercise different pairs.
			var groupModifierPart = groupModifier.Items.GetRandom();

			Assert.Throws<ArgumentOutOfRangeException>(() => {
				PluginContext.Operations.AddOrderModifierItem(modifierId, modifierAmount, groupModifierPart.Product, groupModifier.ProductGroup, order, orderItemProduct, credentials);
			});
		}

		/// <summary>
		/// Runs for amounts 1, 5 and 10 and checks that a group modifier part scales with the
		/// baguette amount of 1.25.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void AddOrderItemGroupModifierPart([Values(1, 5, 10)] int modifierAmount) {
			var orderItemModifierContainerId = Guid.NewGuid();
			var orderItemBaguetteId = Guid.NewGuid();

			var order = CreateOrder();
			var orderGuestItem = order.Guests.Single();
			var orderItemBaguetteProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId);
			var orderItemProduct = PluginContext.Operations.AddOrderProductItem(orderItemBaguetteId, 1.25m, orderItemBaguetteProduct, order, orderGuestItem, null, credentials);
			var orderId = order.Id;

			var groupModifier = orderItemProduct.AvailableGroupModifiers.GetRandom();
			var groupModifierPart = groupModifier.Items.GetRandom();

			var addedModifier = PluginContext.Operations.AddOrderModifierItem(orderItemModifierContainerId, modifierAmount, groupModifierPart.Product, groupModifier.ProductGroup, PluginContext.Operations.GetOrderById(orderId), orderItemProduct, credentials);

			// The expected stored amount is the item amount times the requested amount; for 5 that
			// is 1.25 × 5 = 6.25. The expected cost is 6.25 times the unit price the returned
			// modifier reports.
			var expectedAmount = 1.25m * modifierAmount;
			var expectedCost = 1.25m * modifierAmount * addedModifier.Price;
			Assert.AreEqual(orderItemModifierContainerId, addedModifier.Id);
			Assert.AreEqual(expectedAmount, addedModifier.Amount);
			Assert.AreEqual(expectedCost, addedModifier.Cost);
		}

		/// <summary>
		/// Same over-limit case as the burger test, but the mayonnaise is added through a product
		/// group, with the cheeseburger at 1.25 and mayonnaise at 2. Rejection is again expected
		/// only when the session is submitted.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void AddOrderItemGroupModifierPart_AmountIsMoreThanMax() {
			var orderItemModifierContainerId = Guid.NewGuid();
			var orderItemCheeseburgerId = Guid.NewGuid();

			var order = CreateOrder();
			var orderGuestItem = order.Guests.Single();

			var orderItemCheeseburgerProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.CheeseburgerId);
			var modifiersProductGroup = PluginContext.Operations.GetProductGroupById(EnvironmentSpecificValues.ModifiersProductGroupId);
			var mayonnaise = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MayonnaiseId); //макс. кол-во в группе = Unlimited, но для продукта = 1

			var editSession = PluginContext.Operations.CreateEditSession();
			var newOrderProduct = editSession.AddOrderProductItem(orderItemCheeseburgerId, 1.25m, orderItemCheeseburgerProduct, order, orderGuestItem);
			editSession.AddOrderModifierItem(orderItemModifierContainerId, 2, mayonnaise, modifiersProductGroup, order, newOrderProduct);

			Assert.Throws<ConstraintViolationException>(() => {
				PluginContext.Operations.SubmitChanges(credentials, editSession);
			});
		}

		/// <summary>
		/// Prints the item first and then expects adding a modifier to it to be refused with
		/// ConstraintViolationException.
		/// </summary>
		[Test]
		[Description("Воспроизводит ошибку RMS-34791")]
		[Category("EnvironmentSpecific")]
		public void AddOrderModifierItem_OrderItemProductIsPrinted() {
			var order = CreateOrder();
			var orderGuestItem = order.Guests.Single();
			var orderItemSandwichProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SandwichId);

			// Uses the overloads without an explicit id, so this test never checks ids.
			var orderItemProduct = PluginContext.Operations.AddOrderProductItem(2.22m, orderItemSandwichProduct, order, orderGuestItem, null, credentials);
			// Printing receives a freshly read order and an array holding only this item.
			PluginContext.Operations.PrintOrderItems(credentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });
			// The modifier list is read from the item object returned before printing.
			var simpleModifier = orderItemProduct.AvailableSimpleModifiers.GetRandom();

			Assert.Throws<ConstraintViolationException>(() => {
				PluginContext.Operations.AddOrderModifierItem(1, simpleModifier.Product, null, PluginContext.Operations.GetOrderById(order.Id), orderItemProduct, credentials);
			});
		}

		/// <summary>
		/// Adds a simple modifier with amount 1 to a 2.55 mashed potatoes item and changes it to 3.
		/// It then reloads the order to check the stored values.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void ChangeOrderModifierItemAmount() {
			var orderItemContainerId = Guid.NewGuid();
			var orderItemMashedPotatoesId = Guid.NewGuid();

			var order = CreateOrder();
			var orderGuestItem = order.Guests.Single();
			var orderItemMashedPotatoesProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);

			var orderItemProduct = PluginContext.Operations.AddOrderProductItem(orderItemMashedPotatoesId, 2.55m, orderItemMashedPotatoesProduct, order, orderGuestItem, null, credentials);
			var simpleModifier = orderItemProduct.AvailableSimpleModifiers.GetRandom();
			var addedModifier = PluginContext.Operations.AddOrderModifierItem(orderItemContainerId, 1, simpleModifier.Product, null, PluginContext.Operations.GetOrderById(order.Id), orderItemProduct, credentials);

			PluginContext.Operations.ChangeOrderModifierItemAmount(3, PluginContext.Operations.GetOrderById(order.Id), orderItemProduct, addedModifier, credentials);
			// Finds the item in the reloaded order by id and casts it to IOrderProductItem to
			// reach AssignedModifiers; Single throws unless exactly one item matches.
			orderItemProduct = (IOrderProductItem)PluginContext.Operations.GetOrderById(order.Id).Items.Single(p => p.Id == orderItemProduct.Id);
			var addedModifierAfter = orderItemProduct.AssignedModifiers.Single(m => m.Id == addedModifier.Id);

			// Unlike the group part test, the expected amount here is the plain 3, not 3 × 2.55.
			// The expected cost is 3 times the modifier price read after the change.
			var expectedCost = 3 * addedModifierAfter.Price;
			Assert.AreEqual(addedModifier.Id, addedModifierAfter.Id);
			Assert.AreEqual(addedModifier.Product, addedModifierAfter.Product);
			Assert.AreEqual(3, addedModifierAfter.Amount);
			Assert.AreEqual(expectedCost, addedModifierAfter.Cost);
		}

		/// <summary>
		/// Changing a simple modifier's amount to zero must be refused with
		/// ArgumentOutOfRangeException. The modifier is first added with amount 1, outside the
		/// assertion.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void ChangeOrderModifierItemAmount_AmountIsZero() {
			var order = CreateOrder();
			var orderGuestItem = order.Guests.Single();
			var orderItemSandwichProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SandwichId);
			var orderItemProduct = PluginContext.Operations.AddOrderProductItem(decimal.One, orderItemSandwichProduct, order, orderGuestItem, null, credentials);
			var simpleModifier = orderItemProduct.AvailableSimpleModifiers.GetRandom();
			var orderItemModifier = PluginContext.Operations.AddOrderModifierItem(1, simpleModifier.Product, null, PluginContext.Operations.GetOrderById(order.Id), orderItemProduct, credentials);

			Assert.Throws<ArgumentOutOfRangeException>(() => {
				PluginContext.Operations.ChangeOrderModifierItemAmount(0, PluginContext.Operations.GetOrderById(order.Id), orderItemProduct, orderItemModifier, credentials);
			});
		}

		/// <summary>
		/// Same zero check for a modifier added as part of a product group. Here the mayonnaise and
		/// the group are fetched directly by id instead of being picked from the item.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void ChangeOrderItemGroupModifierPartAmount_AmountIsZero() {
			var order = CreateOrder();
			var orderGuestItem = order.Guests.Single();
			var orderItemBaguetteProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId);
			var groupModifierProductGroup = PluginContext.Operations.GetProductGroupById(EnvironmentSpecificValues.ModifiersProductGroupId);
			var groupModifierPartProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MayonnaiseId);
			var orderItemProduct = PluginContext.Operations.AddOrderProductItem(decimal.One, orderItemBaguetteProduct, order, orderGuestItem, null, credentials);

			var orderItemModifier = PluginContext.Operations.AddOrderModifierItem(1, groupModifierPartProduct, groupModifierProductGroup, PluginContext.Operations.GetOrderById(order.Id), orderItemProduct, credentials);

			Assert.Throws<ArgumentOutOfRangeException>(() => {
				PluginContext.Operations.ChangeOrderModifierItemAmount(0, PluginContext.Operations.GetOrderById(order.Id), orderItemProduct, orderItemModifier, credentials);
			});
		}

		/// <summary>
		/// Sequential pairs the values by position, giving two runs, (5, 400) and (123.45, 9876),
		/// instead of four. Both pairs fit a full sum of 80 per unit of sandwich amount: 5 × 80 =
		/// 400 and 123.45 × 80 = 9876.
		/// </summary>
		[Test, Sequential, Category("EnvironmentSpecific")]
		public void ChangeOrderItemProduct_DependentModifierAmount([Values(5, 123.45)] decimal productNewAmount, [Values(400, 9876)] decimal totalSum) {
			var orderItemGarnishId = Guid.NewGuid();
			var orderItemProductId = Guid.NewGuid();

			var order = CreateOrder();
			var orderGuestItem = order.Guests.Single();
			var productToOrder = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SandwichId);
			var orderItemProduct = PluginContext.Operations.AddOrderProductItem(orderItemProductId, decimal.One, productToOrder, order, orderGuestItem, null, credentials);

			//добавление именуемого
			var modifierProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MayonnaiseId);
			// Adds mayonnaise with amount 1 to a sandwich of amount 1 before the sandwich amount
			// is changed.
			PluginContext.Operations.AddOrderModifierItem(orderItemGarnishId, 1, modifierProduct, null, PluginContext.Operations.GetOrderById(order.Id), orderItemProduct, credentials);

			//и проверяем изменение
			PluginContext.Operations.ChangeOrderCookingItemAmount(productNewAmount, orderItemProduct, PluginContext.Operations.GetOrderById(order.Id), credentials);
			// Reading the order again after the change gives the item as stored with its new
			// amount, whose Cost is then compared with amount times Price.
			var orderItemAfter = (IOrderProductItem)PluginContext.Operations.GetOrderById(order.Id).Items.Single(p => p.Id == orderItemProduct.Id);

			var costExpected = productNewAmount * orderItemAfter.Price;
			order = PluginContext.Operations.GetOrderById(order.Id);
			Assert.AreEqual(orderItemProduct.Id, orderItemAfter.Id);
			Assert.AreEqual(orderItemProduct.Product, orderItemAfter.Product);
			Assert.AreEqual(costExpected, orderItemAfter.Cost);
			Assert.AreEqual(totalSum, order.FullSum);
		}

		/// <summary>
		/// Same two sequential runs as the dependent case, but the container modifier is added with
		/// amount 2. The expected totals fit a part that scales with the product plus a fixed part:
		/// 5 × 50 + 30 = 280 and 123.45 × 50 + 30 = 6202.5.
		/// </summary>
		[Test, Sequential, Category("EnvironmentSpecific")]
		public void ChangeOrderItemProduct_IndependentModifierAmount([Values(5, 123.45)] decimal productNewAmount, [Values(280, 6202.5)] decimal totalSum) {
			var orderItemModifierContainerId = Guid.NewGuid();
			var orderItemMashedPotatoesId = Guid.NewGuid();

			var order = CreateOrder();
			var orderGuestItem = order.Guests.Single();
			var orderItemMashedPotatoesProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
			var orderItemProduct = PluginContext.Operations.AddOrderProductItem(orderItemMashedPotatoesId, decimal.One, orderItemMashedPotatoesProduct, order, orderGuestItem, null, credentials);
			var modifierProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.ContainerId);
			PluginContext.Operations.AddOrderModifierItem(orderItemModifierContainerId, 2, modifierProduct, null, PluginContext.Operations.GetOrderById(order.Id), orderItemProduct, credentials);

			PluginContext.Operations.ChangeOrderCookingItemAmount(productNewAmount, orderItemProduct, PluginContext.Operations.GetOrderById(order.Id), credentials);
			var orderItemAfter = (IOrderProductItem)PluginContext.Operations.GetOrderById(order.Id).Items.Single(p => p.Id == orderItemProduct.Id);

			var costExpected = productNewAmount * orderItemAfter.Price;
			order = PluginContext.Operations.GetOrderById(order.Id);
			Assert.AreEqual(orderItemProduct.Id, orderItemAfter.Id);
			Assert.AreEqual(orderItemProduct.Product, orderItemAfter.Product);
			Assert.AreEqual(costExpected, orderItemAfter.Cost);
			Assert.AreEqual(totalSum, order.FullSum);
		}

		/// <summary>
		/// Adds a simple modifier with amount 2 to a mashed potatoes item and checks the order
		/// total. It then deletes the modifier and checks the total again.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void DeleteOrderModifierItem() {
			var orderItemModifierId = Guid.NewGuid();
			var orderItemProductId = Guid.NewGuid();

			var order = CreateOrder();
			var orderGuestItem = order.Guests.Single();
			var orderItemMashedPotatoesProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
			var orderItemProduct = PluginContext.Operations.AddOrderProductItem(orderItemProductId, decimal.One, orderItemMashedPotatoesProduct, order, orderGuestItem, null, credentials);
			var simpleModifier = orderItemProduct.AvailableSimpleModifiers.GetRandom();
			var addedModifierContainer = PluginContext.Operations.AddOrderModifierItem(orderItemModifierId, 2, simpleModifier.Product, null, PluginContext.Operations.GetOrderById(order.Id), orderItemProduct, credentials);
			Assert.AreEqual(new decimal(2), addedModifierContainer.Amount);
			// Before deletion the full sum is expected to be 80 and afterwards 50, so the deleted
			// modifier line accounts for 30.
			Assert.AreEqual(new decimal(80), PluginContext.Operations.GetOrderById(order.Id).FullSum);

			// Deletion takes a freshly read order, the item, and the modifier object returned by
			// the add.
			PluginContext.Operations.DeleteOrderModifierItem(PluginContext.Operations.GetOrderById(order.Id), orderItemProduct, addedModifierContainer, credentials);

			Assert.IsEmpty(order.Items.Where(mod => mod.Id == EnvironmentSpecificValues.ContainerId));
			Assert.AreEqual(new decimal(50), PluginContext.Operations.GetOrderById(order.Id).FullSum);
		}

		/// <summary>
		/// Creates and commits a hamburger with mayonnaise in one edit session. Deleting that
		/// mayonnaise afterwards is expected to raise ConstraintViolationException.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void DeleteOrderModifierItem_MandatoryModifier() {
			var orderItemProductId = Guid.NewGuid();
			var orderItemModifierMayonnaiseId = Guid.NewGuid();

			var order = CreateOrder();
			var orderGuestItem = order.Guests.Single();
			var productHamburger = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.HamburgerId);
			var productWithMayonnaise = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MayonnaiseId); //он == isNecessary

			var editSession = PluginContext.Operations.CreateEditSession();
			var productStub = editSession.AddOrderProductItem(orderItemProductId, decimal.One, productHamburger, order, orderGuestItem);
			var modifierStub = editSession.AddOrderModifierItem(orderItemModifierMayonnaiseId, 1, productWithMayonnaise, null, order, productStub);
			// SubmitChanges returns the created entities, and Get maps each session stub to the
			// real item or modifier that DeleteOrderModifierItem receives.
			var createdEntities = PluginContext.Operations.SubmitChanges(credentials, editSession);

			Assert.Throws<ConstraintViolationException>(() => {
				PluginContext.Operations.DeleteOrderModifierItem(PluginContext.Operations.GetOrderById(order.Id), createdEntities.Get(productStub), createdEntities.Get(modifierStub), credentials);
			});
		}

		/// <summary>
		/// An empty Guid as the modifier id is expected to be refused with
		/// ArgumentOutOfRangeException. The same product serves as both the order item and the
		/// modifier.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void AddOrderModifierItemWithEmptyGuid() {
			var order = CreateOrder();
			var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.Nds10ProductId);
			var guest = order.Guests.First();

			Assert.Throws<ArgumentOutOfRangeException>(() => {
				var orderItem = PluginContext.Operations.AddOrderProductItem(1.17m, product, order, guest, null, credentials);
				PluginContext.Operations.AddOrderModifierItem(Guid.Empty, 1, product, null, PluginContext.Operations.GetOrderById(order.Id), orderItem, credentials);
			});
		}

		/// <summary>
		/// Builds a fresh order for one test. It picks a random table from the host terminal
		/// group's sections named "Бар", creates the order and one guest in an edit session, and
		/// submits it with the fixture credentials.
		/// </summary>
		private IOrder CreateOrder() {
			// Tables from all matching sections are flattened into one sequence before one is
			// picked, so the choice spans every such section.
			var table = PluginContext.Operations.GetTerminalsGroupRestaurantSections(PluginContext.Operations.GetHostTerminalsGroup()).Where(section => section.Name == "Бар").SelectMany(section => section.Tables).GetRandom();
			var editSession = PluginContext.Operations.CreateEditSession();
			// The guest is added to this stub in the same session, so the order and its guest are
			// committed together by one SubmitChanges.
			var stub = editSession.CreateOrder(table);
			editSession.AddOrderGuest(null, stub);
			// Get maps the stub to the created order; that order holds the single guest that tests
			// read with Single or First.
			return PluginContext.Operations.SubmitChanges(credentials, editSession).Get(stub);
		}
	}
}
