/*
 * Tests how the plugin operations API changes the size of a compound order item, such as a pizza
 * made of two components, and how it rejects bad sizes. Each test creates an order and stores it
 * in the shared order field. It then queues a compound item, its components and two common
 * modifiers in one edit session, and commits them with a single SubmitChanges call. SubmitChanges
 * returns the persisted entities. The item used by ChangeOrderCookingItemSize is resolved from
 * them, and the order is reloaded by id so the call and the assertions see stored state.
 */
using System;
using System.Linq;

using NUnit.Framework;

using Brarovo.Framework.Testing;

using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Extensions;

namespace Brarovo.Front.Api.V7.AutoTests.Operations
{
    public sealed partial class OperationsWithCompoundItems : TestFixtureBase
	{
		/// <summary>
		/// Resizes a pizza from the "Большая" size of its scale to the scale's default size, then
		/// checks the stored size and the component costs.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void ChangeCompoundOrderItemSize_DefaultSize()
		{
			// Assigns the fixture-level order field, so each test starts from a fresh order with
			// exactly one guest.
			order = CreateOrder();

			var guest = order.Guests.Single();
			var pizza = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			// The cast fails with a null-reference error at the next line if the product's
			// template is not an ICompoundItemTemplate.
			var ptwScale = pizza.Template as ICompoundItemTemplate;
			// Single throws if the scale has zero sizes with this name, or more than one.
			var targetSize = PluginContext.Operations.GetProductScaleSizes(ptwScale!.Scale).Single(s => s.Name == "Большая");
			// The default size is read before any change, so it is the expected value compared in
			// the assertion below.
			var defaultSize = pizza.Template!.Scale.DefaultSize;

			// Common group modifiers apply to the whole item, so they attach to the compound item
			// stub rather than to a component.
			var testGroup = ptwScale.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Тесто");
			var testModifier = testGroup.Items.Single(m => m.Product.Name == "Тонкое");

			var cheeseGroup = ptwScale.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Сыр");
			var cheeseModifier = cheeseGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");

			// Nothing reaches the order until SubmitChanges, so the stubs returned by the session
			// can be passed to later Add calls before commit.
			var editSession = PluginContext.Operations.CreateEditSession();
			var compoundItem = editSession.AddOrderCompoundItem(pizza, order, guest, targetSize);
			editSession.AddPrimaryComponent(pizza, order, compoundItem);
			editSession.AddSecondaryComponent(pizza, order, compoundItem);
			editSession.AddOrderModifierItem(1, testModifier.Product, testGroup.ProductGroup, order, compoundItem);
			editSession.AddOrderModifierItem(1, cheeseModifier.Product, cheeseGroup.ProductGroup, order, compoundItem);
			// The returned entities map each session stub to its persisted object, which is how
			// the resize call below gets a real item.
			var submitedEntities = PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

			// The order is reloaded by id, so the call gets the order as it is after the commit
			// rather than the stale order field.
			PluginContext.Operations.ChangeOrderCookingItemSize(defaultSize, submitedEntities.Get(compoundItem), PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

			var changedCompoundItem = submitedEntities.Get(compoundItem);
			// The item is read from a freshly loaded order, so the check reflects the stored size
			// rather than a cached stub.
			Assert.AreEqual(defaultSize, PluginContext.Operations.GetOrderById(order.Id).Items.Single(p => p.Id == changedCompoundItem.Id).Size);
			// Expects the primary and secondary component costs, summed after the resize, to equal
			// 240.
			Assert.AreEqual(new decimal(240), (PluginContext.Operations.GetOrderById(order.Id).Items.Single(p => p.Id == changedCompoundItem.Id) as IOrderCompoundItem)!.PrimaryComponent.Cost + (PluginContext.Operations.GetOrderById(order.Id).Items.Single(p => p.Id == changedCompoundItem.Id) as IOrderCompoundItem)!.SecondaryComponent.Cost);
		}

		/// <summary>
		/// Uses a size taken from the general size list by id rather than from the pizza's scale,
		/// and expects the resize to be refused.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void ChangeCompoundOrderItemSize_UnavailableSize()
		{
			order = CreateOrder();

			var guest = order.Guests.Single();
			var pizza = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var ptwScale = pizza.Template as ICompoundItemTemplate;
			var targetSize = PluginContext.Operations.GetProductScaleSizes(ptwScale!.Scale).Single(s => s.Name == "Средняя");
			// GetProductSizes is not limited to the pizza's scale, unlike the targetSize lookup
			// above.
			var newSize = PluginContext.Operations.GetProductSizes().Single(s => s.Id == EnvironmentSpecificValues.LargeCoffeeId);

			var testGroup = ptwScale.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Тесто");
			var testModifier = testGroup.Items.Single(m => m.Product.Name == "Тонкое");

			var cheeseGroup = ptwScale.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Сыр");
			var cheeseModifier = cheeseGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");

			var editSession = PluginContext.Operations.CreateEditSession();
			var compoundItemStub = editSession.AddOrderCompoundItem(pizza, order, guest, targetSize);
			// Only a primary component is added here; the constraint check is expected to fail on
			// the size, not on the components.
			editSession.AddPrimaryComponent(pizza, order, compoundItemStub);
			editSession.AddOrderModifierItem(1, testModifier.Product, testGroup.ProductGroup, order, compoundItemStub);
			editSession.AddOrderModifierItem(1, cheeseModifier.Product, cheeseGroup.ProductGroup, order, compoundItemStub);
			var entities = PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

			// ConstraintViolationException is the only outcome accepted here; any other exception,
			// or none at all, fails the test.
			Assert.Throws<ConstraintViolationException>(
				() => PluginContext.Operations.ChangeOrderCookingItemSize(newSize, entities.Get(compoundItemStub), PluginContext.Operations.GetOrderById(order.Id), adminCredentials)
			);
		}

		/// <summary>
		/// Builds the same single-component pizza and checks that a null size fails argument
		/// validation.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void ChangeCompoundOrderItemSize_NullSize()
		{
			order = CreateOrder();

			var guest = order.Guests.Single();
			var pizza = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var ptwScale = pizza.Template as ICompoundItemTemplate;
			var targetSize = PluginContext.Operations.GetProductScaleSizes(ptwScale!.Scale).Single(s => s.Name == "Средняя");

			var testGroup = ptwScale.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Тесто");
			var testModifier = testGroup.Items.Single(m => m.Product.Name == "Тонкое");

			var cheeseGroup = ptwScale.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Сыр");
			var cheeseModifier = cheeseGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");

			var editSession = PluginContext.Operations.CreateEditSession();
			var compoundItemStub = editSession.AddOrderCompoundItem(pizza, order, guest, targetSize);
			editSession.AddPrimaryComponent(pizza, order, compoundItemStub);
			editSession.AddOrderModifierItem(1, testModifier.Product, testGroup.ProductGroup, order, compoundItemStub);
			editSession.AddOrderModifierItem(1, cheeseModifier.Product, cheeseGroup.ProductGroup, order, compoundItemStub);
			var entities = PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

			// The cast to IProductSize picks the size overload of ChangeOrderCookingItemSize for
			// the null literal.
			Assert.Throws<ArgumentNullException>(
				() => PluginContext.Operations.ChangeOrderCookingItemSize((IProductSize)null!, entities.Get(compoundItemStub), PluginContext.Operations.GetOrderById(order.Id), adminCredentials)
			);
		}

		/// <summary>
		/// Adds a meat pizza with a splittable topping modifier on a component; it passes only if
		/// the commit throws nothing, because it has no assertions.
		/// </summary>
		[Ignore("")]
		[Description("RMS-43044")]
        [Test]
        [Category("EnvironmentSpecific")]
        public void AddCompoundOrderItemWithOneSizeModifier()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();
            var pizza = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MeatPizzaId);
            // Template is used without a cast to ICompoundItemTemplate, so GetCommonGroupModifiers
            // and GetSplittableGroupModifiers are called on it directly.
            var ptwScale = pizza.Template!;
            var targetSize = PluginContext.Operations.GetProductScaleSizes(ptwScale.Scale).Single(s => s.Name == "Средняя");

            var testGroup = ptwScale.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Тесто");
            var testModifier = testGroup.Items.Single(m => m.Product.Name == "Тонкое");

            var cheeseGroup = ptwScale.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Сыр");
            var cheeseModifier = cheeseGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");

            // Splittable group modifiers attach to a component rather than to the whole item,
            // unlike the common groups above.
            var pepperoniGroup = ptwScale.GetSplittableGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Топпинги пиццы мясные");
            var pepperoniModifier = pepperoniGroup.Items.Single(m => m.Product.Name == "Сервелат");

            var editSession = PluginContext.Operations.CreateEditSession();
            var compoundItem = editSession.AddOrderCompoundItem(pizza, order, guest, targetSize);
            var secondaryComponent = editSession.AddPrimaryComponent(pizza, order, compoundItem);
            editSession.AddOrderModifierItem(1, testModifier.Product, testGroup.ProductGroup, order, compoundItem);
            editSession.AddOrderModifierItem(1, cheeseModifier.Product, cheeseGroup.ProductGroup, order, compoundItem);
            // The topping goes on the component returned by AddPrimaryComponent, not on the
            // compound item.
            editSession.AddOrderModifierItem(1, pepperoniModifier.Product, pepperoniGroup.ProductGroup, order, secondaryComponent);
            // The result of SubmitChanges is discarded, so success is defined only as the commit
            // not throwing.
            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);
        }
	}
}
