/*
 * NUnit tests that drive adding, changing and deleting modifiers on order items through
 * IOperationService, using products and groups looked up by ids from EnvironmentSpecificValues.
 * SetUp resolves the service and authenticates, and the resulting credentials are passed to each
 * direct service call and to SubmitChanges. Every test begins with CreateOrder, which submits an
 * order with one guest, then adds a product item and works on its modifiers. Some tests call the
 * service directly, so each call is checked at once; others stage stubs in an edit session, where
 * the expected failure is asserted at SubmitChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Organization.Sections;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Api.V5.Exceptions;
using Brarovo.Front.Api.V5.Editors;
using Brarovo.Front.Api.V5.Editors.Stubs;
using Brarovo.Front.Api.V5.Extensions;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;
using Rand = Brarovo.Framework.Testing.Rand;

namespace Brarovo.Front.Api.V5.AutoTests.Operations
{
	[TestFixture]
	public sealed class AddEditDeleteModifier : TestFixtureBase
	{
		/// <summary>
		/// Resolved in SetUp and used by every test and by CreateOrder.
		/// </summary>
		private IOperationService operationService;
		/// <summary>
		/// Obtained from the PIN login in SetUp and passed unchanged to each service call and
		/// submit.
		/// </summary>
		private ICredentials credentials;

		/// <summary>
		/// Runs before the tests so operationService and credentials are set when a test body
		/// starts.
		/// </summary>
		protected override void SetUp()
		{
			operationService = ServiceProvider.Instance.GetService<IOperationService>();
			credentials = operationService.AuthenticateByPin("777");
		}

		#region Add modifier

		/// <summary>
		/// Runs once per listed amount; each value, including zero and the negative one, is
		/// expected to be rejected with ArgumentOutOfRangeException rather than stored.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void AddOrderModifierItem_WrongAmount([Values(0, -1, 1000)] int amount)
		{
			var modifierId = Guid.NewGuid();
			var orderItemId = Guid.NewGuid();
			var order = CreateOrder();
			IOrderGuestItem guest = order.Guests.Single();

			var product = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			var orderItemProduct = operationService.AddOrderProductItem(orderItemId, decimal.One, product, order, guest, null, credentials, OrderItemCourse.First);

			// A random simple modifier from those the added item offers, so the rejection is
			// expected to come from the amount and not from the modifier choice.
			var simpleModifier = orderItemProduct.AvailableSimpleModifiers.GetRandom();
			Assert.Throws<ArgumentOutOfRangeException>(() => operationService.AddOrderModifierItem(modifierId, amount, simpleModifier.Product, null, order, orderItemProduct, credentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void AddOrderModifierItem()
		{
			var orderItemId = Guid.NewGuid();
			var modifierId = Guid.NewGuid();
			var order = CreateOrder();
			IOrderGuestItem guest = order.Guests.Single();

			var product = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			var orderItemProduct = operationService.AddOrderProductItem(orderItemId, decimal.One, product, order, guest, null, credentials, OrderItemCourse.First);
			var orderId = order.Id;

			var simpleModifier = orderItemProduct.AvailableSimpleModifiers.GetRandom();
			// The order is read again by id and passed here instead of the object returned by
			// CreateOrder; the item returned by AddOrderProductItem is still used as the parent.
			var modifierResult = operationService.AddOrderModifierItem(modifierId, 1, simpleModifier.Product, null, operationService.GetOrderById(orderId), orderItemProduct, credentials);

			// The caller-chosen modifierId must come back as the created modifier's Id.
			Assert.AreEqual(modifierId, modifierResult.Id);
		}

		[Test, Category("EnvironmentSpecific")]
		public void AddOrderModifierItemTwice()
		{
			var orderItemId = Guid.NewGuid();
			var modifierId = Guid.NewGuid();
			var modifierSecondId = Guid.NewGuid();
			var order = CreateOrder();
			IOrderGuestItem guest = order.Guests.Single();

			// The same container product is added twice to one mashed potatoes item; the first add
			// must succeed and the second, with a new id, must fail with
			// ConstraintViolationException.
			var product = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
			var orderItemProduct = operationService.AddOrderProductItem(orderItemId, decimal.One, product, order, guest, null, credentials, OrderItemCourse.First);
			var orderId = order.Id;

			var simpleModifierProduct = operationService.GetProductById(EnvironmentSpecificValues.ContainerId);
			operationService.AddOrderModifierItem(modifierId, 1, simpleModifierProduct, null, operationService.GetOrderById(orderId), orderItemProduct, credentials);
			Assert.Throws<ConstraintViolationException>(() => operationService.AddOrderModifierItem(modifierSecondId, 1, simpleModifierProduct, null, operationService.GetOrderById(orderId), orderItemProduct, credentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void AddOrderModifierItem_AmountIsMoreThanMax()
		{
			var orderItemId = Guid.NewGuid();
			var modifierId = Guid.NewGuid();
			var order = CreateOrder();
			IOrderGuestItem guest = order.Guests.Single();

			var orderItemProductNds10 = operationService.GetProductById(EnvironmentSpecificValues.HamburgerId);
			var simpleModifierProduct = operationService.GetProductById(EnvironmentSpecificValues.MayonnaiseId);

			// Both the product item and the modifier are only staged here, with null credentials,
			// so the amount limit is expected to be enforced when the session is submitted, not
			// when the stub is added.
			var editSession = operationService.CreateEditSession();
			var orderItemProduct = editSession.AddOrderProductItem(orderItemId, 2.55M, orderItemProductNds10, order, guest, null, OrderItemCourse.First, null);
			// Amount 2 of mayonnaise on the hamburger is the case this test expects to exceed the
			// allowed maximum.
			editSession.AddOrderModifierItem(modifierId, 2, simpleModifierProduct, null, order, orderItemProduct, null);

			Assert.Throws<ConstraintViolationException>(() => operationService.SubmitChanges(credentials, editSession));
		}

		[Test, Category("EnvironmentSpecific")]
		public void AddOrderItemGroupModifierPart_WrongAmount([Values(0, -1, 1000)] int modifierAmount)
		{
			var modifierId = Guid.NewGuid();
			var orderItemId = Guid.NewGuid();
			var order = CreateOrder();
			IOrderGuestItem guest = order.Guests.Single();

			var orderItemProduct = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
			var orderItem = operationService.AddOrderProductItem(orderItemId, 1.25M, orderItemProduct, order, guest, null, credentials, OrderItemCourse.First);

			// A group modifier is chosen at random among those the item offers, then a random part
			// of that group; both the part's product and its group are passed to the add call.
			var groupModifier = orderItem.AvailableGroupModifiers.GetRandom();
			var groupModifierPart = groupModifier.Items.GetRandom();
			Assert.Throws<ArgumentOutOfRangeException>(() => operationService.AddOrderModifierItem(modifierId, modifierAmount, groupModifierPart.Product, groupModifier.ProductGroup, order, orderItem, credentials));
		}

		/// <summary>
		/// Each listed amount runs as its own case against a baguette added with amount 1.25.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void AddOrderItemGroupModifierPart([Values(1, 5, 10)] int modifierAmount)
		{
			var modifierId = Guid.NewGuid();
			var orderItemId = Guid.NewGuid();
			var order = CreateOrder();
			IOrderGuestItem guest = order.Guests.Single();

			var orderItemProduct = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
			var orderItem = operationService.AddOrderProductItem(orderItemId, 1.25M, orderItemProduct, order, guest, null, credentials, OrderItemCourse.First);
			var orderId = order.Id;

			var groupModifier = orderItem.AvailableGroupModifiers.GetRandom();
			var groupModifierPart = groupModifier.Items.GetRandom();
			var modifierResult = operationService.AddOrderModifierItem(modifierId, modifierAmount, groupModifierPart.Product, groupModifier.ProductGroup, operationService.GetOrderById(orderId), orderItem, credentials);

			// Group modifier parts are expected to scale with the parent item: for modifierAmount
			// 5 the expected Amount is 1.25 * 5 = 6.25, and Cost is 6.25 times the returned Price.
			var modifierAmountExpected = 1.25M * modifierAmount;
			var modifierCostExpected = 1.25M * modifierAmount * modifierResult.Price;

			Assert.AreEqual(modifierId, modifierResult.Id);
			Assert.AreEqual(modifierAmountExpected, modifierResult.Amount);
			Assert.AreEqual(modifierCostExpected, modifierResult.Cost);
		}

		[Test, Category("EnvironmentSpecific")]
		public void AddOrderItemGroupModifierPart_AmountIsMoreThanMax()
		{
			var orderItemId = Guid.NewGuid();
			var modifierId = Guid.NewGuid();
			var order = CreateOrder();
			IOrderGuestItem guest = order.Guests.Single();

			var orderItemProduct = operationService.GetProductById(EnvironmentSpecificValues.CheeseburgerId);
			// Mayonnaise is staged as a part of the modifiers product group on a cheeseburger;
			// amount 2 is the value expected to break the group's maximum at submit.
			var productGroup = operationService.GetProductGroupById(EnvironmentSpecificValues.ModifiersProductGroupId);
			var simpleModifierProduct = operationService.GetProductById(EnvironmentSpecificValues.MayonnaiseId);

			var editSession = operationService.CreateEditSession();
			var orderItem = editSession.AddOrderProductItem(orderItemId, 1.25M, orderItemProduct, order, guest, null, OrderItemCourse.First, null);
			editSession.AddOrderModifierItem(modifierId, 2, simpleModifierProduct, productGroup, order, orderItem, null);

			Assert.Throws<ConstraintViolationException>(() => operationService.SubmitChanges(credentials, editSession));
		}

		[Test, Category("EnvironmentSpecific")]
		[Description("Воспроизводит ошибку RMS-34791")]
		public void AddOrderModifierItem_OrderItemProductIsPrinted()
		{
			var order = CreateOrder();
			IOrderGuestItem guest = order.Guests.Single();

			var orderItemProduct = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			// This overload takes no id argument, unlike the ones used in the tests above.
			var orderItem = operationService.AddOrderProductItem(2.22M, orderItemProduct, order, guest, null, credentials, OrderItemCourse.First);

			// The item is printed before the modifier is added; after printing, adding a modifier
			// to it is expected to fail with ConstraintViolationException.
			operationService.PrintOrderItems(credentials, operationService.GetOrderById(order.Id), new List<IOrderRootItem> { orderItem });

			var simpleModifier = orderItem.AvailableSimpleModifiers.GetRandom();
			Assert.Throws<ConstraintViolationException>(() => operationService.AddOrderModifierItem(1, simpleModifier.Product, null, operationService.GetOrderById(order.Id), orderItem, credentials));
		}

		#endregion

		#region Change modifier

		[Test, Category("EnvironmentSpecific")]
		public void ChangeOrderModifierItemAmount()
		{
			var modifierId = Guid.NewGuid();
			var orderItemId = Guid.NewGuid();
			var order = CreateOrder();
			IOrderGuestItem guest = order.Guests.Single();

			var product = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
			// The parent amount here is 2.55, which lets the assertions below show that a simple
			// modifier's amount does not scale with the parent.
			var orderItemProduct = operationService.AddOrderProductItem(orderItemId, 2.55M, product, order, guest, null, credentials, OrderItemCourse.First);

			var simpleModifier = orderItemProduct.AvailableSimpleModifiers.GetRandom();
			IOrderModifierItem addedModifier = operationService.AddOrderModifierItem(modifierId, 1, simpleModifier.Product, null, operationService.GetOrderById(order.Id), orderItemProduct, credentials);

			// Changes the modifier amount from 1 to 3, passing the order freshly read by id plus
			// the item and modifier objects returned by the earlier adds.
			operationService.ChangeOrderModifierItemAmount(3, operationService.GetOrderById(order.Id), orderItemProduct, addedModifier, credentials);

			// The item and its modifier are read back from a fresh order so the assertions check
			// the stored result rather than the objects held in memory.
			orderItemProduct = (IOrderProductItem)operationService.GetOrderById(order.Id).Items.Single(p => p.Id == orderItemProduct.Id);
			IOrderModifierItem modifier = orderItemProduct.AssignedModifiers.Single(m => m.Id == addedModifier.Id);
			// Expected cost is 3 times the price, and Amount is expected to be exactly 3, not 3 *
			// 2.55 as it would be for a group modifier part.
			var modifierCostExpected = 3*modifier.Price;

			Assert.AreEqual(addedModifier.Id, modifier.Id);
			Assert.AreEqual(addedModifier.Product, modifier.Product);
			Assert.AreEqual(3, modifier.Amount);
			Assert.AreEqual(modifierCostExpected, modifier.Cost);
		}

		[Test, Category("EnvironmentSpecific")]
		public void ChangeOrderModifierItemAmount_AmountIsZero()
		{
			var order = CreateOrder();
			IOrderGuestItem guest = order.Guests.Single();

			var product = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			var orderItemProduct = operationService.AddOrderProductItem(decimal.One, product, order, guest, null, credentials, OrderItemCourse.First);

			var simpleModifier = orderItemProduct.AvailableSimpleModifiers.GetRandom();
			IOrderModifierItem orderItemModifier = operationService.AddOrderModifierItem(1, simpleModifier.Product, null, operationService.GetOrderById(order.Id), orderItemProduct, credentials);

			// Zero is rejected when changing an amount, as it is when adding; the modifier itself
			// was added with amount 1 and stays valid.
			Assert.Throws<ArgumentOutOfRangeException>(() => operationService.ChangeOrderModifierItemAmount(0, operationService.GetOrderById(order.Id), orderItemProduct, orderItemModifier, credentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void ChangeOrderItemGroupModifierPartAmount_AmountIsZero()
		{
			var order = CreateOrder();
			IOrderGuestItem guest = order.Guests.Single();

			var orderItemProduct = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
			var productGroup = operationService.GetProductGroupById(EnvironmentSpecificValues.ModifiersProductGroupId);
			var simpleModifierProduct = operationService.GetProductById(EnvironmentSpecificValues.MayonnaiseId);
			var orderItemProductBaguette = operationService.AddOrderProductItem(1M, orderItemProduct, order, guest, null, credentials, OrderItemCourse.First);
			// Mayonnaise is added as a part of the modifiers group with amount 1, so only the
			// later change to zero is expected to throw.
			IOrderModifierItem orderItemModifier = operationService.AddOrderModifierItem(1, simpleModifierProduct, productGroup, operationService.GetOrderById(order.Id), orderItemProductBaguette, credentials);

			Assert.Throws<ArgumentOutOfRangeException>(() => operationService.ChangeOrderModifierItemAmount(0, operationService.GetOrderById(order.Id), orderItemProductBaguette, orderItemModifier, credentials));
		}

		/// <summary>
		/// Sequential pairs the values by position, giving two cases, (5, 400) and (123.45, 9876),
		/// instead of all four combinations.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		[Sequential]
		public void ChangeOrderItemProduct_DependentModifierAmount([Values(5, 123.45)] decimal productNewAmount, [Values(400, 9876)] decimal totalSum)
		{
			var modifierId = Guid.NewGuid();
			var orderItemId = Guid.NewGuid();
			var order = CreateOrder();
			IOrderGuestItem guest = order.Guests.Single();

			var product = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			var orderItemProduct = operationService.AddOrderProductItem(orderItemId, decimal.One, product, order, guest, null, credentials, OrderItemCourse.First);

			var simpleModifier = operationService.GetProductById(EnvironmentSpecificValues.MayonnaiseId);
			operationService.AddOrderModifierItem(modifierId, 1, simpleModifier, null, operationService.GetOrderById(order.Id), orderItemProduct, credentials);

			// Only the sandwich item's amount changes; the mayonnaise added with amount 1 is
			// expected to follow it, so the order total scales in full: 5 * 80 = 400 and 123.45 *
			// 80 = 9876.
			operationService.ChangeOrderCookingItemAmount(productNewAmount, orderItemProduct, operationService.GetOrderById(order.Id), credentials);

			var orderItemResult = (IOrderProductItem)operationService.GetOrderById(order.Id).Items.Single(p => p.Id == orderItemProduct.Id);
			// Item cost is expected to be the new amount times the stored price; Price is read
			// from the result, so only the multiplication is checked.
			var orderItemCostExpected = productNewAmount * orderItemResult.Price;

			// Reloaded so FullSum reflects the amount change rather than the order state captured
			// at creation.
			order = operationService.GetOrderById(order.Id);

			Assert.AreEqual(orderItemProduct.Id, orderItemResult.Id);
			Assert.AreEqual(orderItemProduct.Product, orderItemResult.Product);
			Assert.AreEqual(orderItemCostExpected, orderItemResult.Cost);
			Assert.AreEqual(totalSum, order.FullSum);
		}

		/// <summary>
		/// Sequential again gives two cases: (5, 280) and (123.45, 6202.5).
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		[Sequential]
		public void ChangeOrderItemProduct_IndependentModifierAmount([Values(5, 123.45)] decimal productNewAmount, [Values(280, 6202.5)] decimal totalSum)
		{
			var modifierId = Guid.NewGuid();
			var orderItemId = Guid.NewGuid();
			var order = CreateOrder();
			IOrderGuestItem guest = order.Guests.Single();

			var product = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
			var orderItemProduct = operationService.AddOrderProductItem(orderItemId, decimal.One, product, order, guest, null, credentials, OrderItemCourse.First);

			var simpleModifier = operationService.GetProductById(EnvironmentSpecificValues.ContainerId);
			// The container is added with amount 2 and is expected to keep that amount when the
			// product amount changes. With the totals asserted in DeleteOrderModifierItem (50 for
			// one mashed potatoes, 30 more with two containers), 5 * 50 + 30 = 280 and 123.45 * 50
			// + 30 = 6202.5.
			operationService.AddOrderModifierItem(modifierId, 2, simpleModifier, null, operationService.GetOrderById(order.Id), orderItemProduct, credentials);

			operationService.ChangeOrderCookingItemAmount(productNewAmount, orderItemProduct, operationService.GetOrderById(order.Id), credentials);

			var orderItemResult = (IOrderProductItem)operationService.GetOrderById(order.Id).Items.Single(p => p.Id == orderItemProduct.Id);
			var orderItemCostExpected = productNewAmount * orderItemResult.Price;

			order = operationService.GetOrderById(order.Id);

			Assert.AreEqual(orderItemProduct.Id, orderItemResult.Id);
			Assert.AreEqual(orderItemProduct.Product, orderItemResult.Product);
			Assert.AreEqual(orderItemCostExpected, orderItemResult.Cost);
			Assert.AreEqual(totalSum, order.FullSum);
		}

		#endregion

		#region Delete modifier from order item

		[Test, Category("EnvironmentSpecific")]
		public void DeleteOrderModifierItem()
		{
			var orderItemId = Guid.NewGuid();
			var modifierId = Guid.NewGuid();
			var order = CreateOrder();
			IOrderGuestItem guest = order.Guests.Single();

			var product = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
			var orderItemProduct = operationService.AddOrderProductItem(orderItemId, decimal.One, product, order, guest, null, credentials, OrderItemCourse.First);

			var simpleModifier = orderItemProduct.AvailableSimpleModifiers.GetRandom();
			IOrderModifierItem modifier = operationService.AddOrderModifierItem(modifierId, 2, simpleModifier.Product, null, operationService.GetOrderById(order.Id), orderItemProduct, credentials);
			// The returned modifier carries the amount as given, since simple modifier amounts are
			// not multiplied by the parent's amount of one.
			Assert.AreEqual(2M, modifier.Amount);

			// Expected total with the modifier present; after the delete below the total is
			// expected to drop by 30, to 50.
			Assert.AreEqual(80M, operationService.GetOrderById(order.Id).FullSum);

			// The modifier object returned by the add call is passed as the item to delete,
			// together with a fresh order and the parent item.
			operationService.DeleteOrderModifierItem(operationService.GetOrderById(order.Id), orderItemProduct, modifier, credentials);

			Assert.IsEmpty(order.Items.Where(mod => mod.Id == EnvironmentSpecificValues.ContainerId));
			Assert.AreEqual(50M, operationService.GetOrderById(order.Id).FullSum);
		}

		[Test, Category("EnvironmentSpecific")]
		public void DeleteOrderModifierItem_MandatoryModifier()
		{
			var orderItemId = Guid.NewGuid();
			var modifierId = Guid.NewGuid();
			var order = CreateOrder();
			IOrderGuestItem guest = order.Guests.Single();

			var orderItemProductNds10 = operationService.GetProductById(EnvironmentSpecificValues.HamburgerId);
			var simpleModifierProduct = operationService.GetProductById(EnvironmentSpecificValues.MayonnaiseId);

			// Product and modifier are staged together and submitted as one unit, so the mandatory
			// modifier exists when the item is created and the submit is expected to succeed.
			var editSession = operationService.CreateEditSession();
			var productStub = editSession.AddOrderProductItem(orderItemId, decimal.One, orderItemProductNds10, order, guest, null, OrderItemCourse.First, null);
			var modifierStub = editSession.AddOrderModifierItem(modifierId, 1, simpleModifierProduct, null, order, productStub, null);

			// The result maps each stub to the entity created from it; Get turns the stubs back
			// into the real item and modifier needed by the delete call.
			var createdEntities = operationService.SubmitChanges(credentials, editSession);

			// Removing the mandatory mayonnaise from the hamburger is expected to be refused with
			// ConstraintViolationException.
			Assert.Throws<ConstraintViolationException>(() => operationService.DeleteOrderModifierItem(operationService.GetOrderById(order.Id), createdEntities.Get(productStub), createdEntities.Get(modifierStub), credentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void AddOrderModifierItemWithEmptyGuid()
		{
			var order = CreateOrder();
			var product = operationService.GetProductById(EnvironmentSpecificValues.Nds10ProductId);
			// First is used here where other tests use Single, so this case does not require the
			// order to have exactly one guest.
			IOrderGuestItem guest = order.Guests.First();

			// Both calls sit inside the lambda, so an ArgumentOutOfRangeException from either one
			// satisfies the assertion; the intended trigger is Guid.Empty as the modifier id.
			Assert.Throws<ArgumentOutOfRangeException>(
				() =>
				{
					var orderItem = operationService.AddOrderProductItem(1.17M, product, order, guest, null, credentials, OrderItemCourse.First);
					operationService.AddOrderModifierItem(Guid.Empty, 1, product, null, operationService.GetOrderById(order.Id), orderItem, credentials);
				});
		}

		/// <summary>
		/// Builds an order in one edit session: pick a table, create the order stub, add one guest,
		/// submit, then map the stub to the created order. Tests call Guests.Single on the result,
		/// which relies on exactly one guest being added here.
		/// </summary>
		private IOrder CreateOrder()
		{
			var restaurantSections = operationService.GetRestaurantSections();
			// Filters sections by the exact name "Бар"; the tables of all matching sections are
			// pooled before one is picked at random.
			var barSection = restaurantSections.Where(section => section.Name == "Бар");
			ITable table = barSection.SelectMany(section => section.Tables).GetRandom();
			IEditSession operationService1 = operationService.CreateEditSession();
			INewOrderStub orderStub = operationService1.CreateOrder(table);
			// The guest is attached to the order stub before submit so order and guest are created
			// together.
			operationService1.AddOrderGuest(orderStub: orderStub);
			ISubmittedEntities submitResult = this.operationService.SubmitChanges(this.credentials, operationService1);
			// Get maps the order stub to the order entity created by the submit; that entity is
			// what the tests use as their starting order.
			return submitResult.Get(orderStub);
		}

		#endregion
	}
}
