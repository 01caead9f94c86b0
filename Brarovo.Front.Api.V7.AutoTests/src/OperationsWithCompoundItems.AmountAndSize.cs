/*
 * Tests how compound order items, built from a primary and a secondary component of one product,
 * react to amount and size changes. Each test stores a fresh order in the shared order field and
 * finds the product, its size and its modifiers by name on the product template. It then adds the
 * compound item first and attaches the components and modifiers to that item's stub, all in one
 * edit session. After SubmitChanges, stubs are turned into real entities through
 * submittedEntities.Get. The amount tests apply the change before submitting; the size test
 * applies it after submitting.
 */
using System;
using System.Linq;
using NUnit.Framework;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Extensions;

namespace Brarovo.Front.Api.V7.AutoTests.Operations
{
	/// <summary>
	/// Проверки методов работы с составными блюдами 
	/// </summary>
	public sealed partial class OperationsWithCompoundItems : TestFixtureBase
	{
		/// <summary>
		/// Each amount from CorrectProductAmounts should be accepted, and the cost of everything in
		/// the item should add up to the expected formula.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		[TestCaseSource("CorrectProductAmounts")]
		public void ChangeCompoundOrderItemAmount(decimal newAmount)
		{
			order = CreateOrder();

			var orderGuestItem = order.Guests.Single();
			var vegetarianPizzaProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var compoundItemTemplate = vegetarianPizzaProduct.Template;
			// Single throws if the scale has no size named "Средняя" or more than one, so test
			// data must hold exactly one match; the same holds for each named modifier lookup
			// below.
			var middleSize = PluginContext.Operations.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");
			var commonGroupModifier = compoundItemTemplate.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Тесто");
			var commonChildModifier = commonGroupModifier.Items.Single(m => m.Product.Name == "Тонкое");
			var commonGroupModifier2 = compoundItemTemplate.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Сыр");
			var commonChildModifier2 = commonGroupModifier2.Items.Single(m => m.Product.Name == "Стандартный сыр");
			var commonSimpleModifier = compoundItemTemplate.GetCommonSimpleModifiers(order.PriceCategory).Single(m => m.Product.Name == "модификатор из кухни");
			var splittableSimpleModifier = compoundItemTemplate.GetSplittableSimpleModifiers(order.PriceCategory).Single(m => m.Product.Name == "Бумажная салфетка");

			// All three prices are read for the middle size and today, matching the size the
			// compound item is created with.
			var vegetarianPizzaPrice = PluginContext.Operations.GetPrice(vegetarianPizzaProduct, middleSize, null, DateTime.Today);
			var kitchenModifierPrice = PluginContext.Operations.GetPrice(commonSimpleModifier.Product, middleSize, null, DateTime.Today);
			var mediumPaperNapkinsPrice = PluginContext.Operations.GetPrice(splittableSimpleModifier.Product, middleSize, null, DateTime.Today);

			// Each half is priced at half the pizza price, and the kitchen modifier scales with
			// the amount while the napkin does not. For example, with amount 2, pizza 100, kitchen
			// modifier 10 and napkin 5, this gives 2*(50+50+10)+5 = 225. The two group modifiers
			// have no term here, so the assertion passes only if their costs add up to zero.
			var expectedOrderItemCost = newAmount * (vegetarianPizzaPrice / 2 + vegetarianPizzaPrice / 2 + kitchenModifierPrice) + mediumPaperNapkinsPrice;

			var editSession = PluginContext.Operations.CreateEditSession();
			// Components and modifiers below take this stub as their parent, so it must be created
			// first.
			var compoundOrderCookingItemStub = editSession.AddOrderCompoundItem(vegetarianPizzaProduct, order, orderGuestItem, middleSize);
			var primaryComponentStub = editSession.AddPrimaryComponent(vegetarianPizzaProduct, order, compoundOrderCookingItemStub);
			var secondaryComponentStub = editSession.AddSecondaryComponent(vegetarianPizzaProduct, order, compoundOrderCookingItemStub);
			var commonChildModifierStub = editSession.AddOrderModifierItem(1, commonChildModifier.Product, commonGroupModifier.ProductGroup, order, compoundOrderCookingItemStub);
			var commonChildModifierStub2 = editSession.AddOrderModifierItem(1, commonChildModifier2.Product, commonGroupModifier2.ProductGroup, order, compoundOrderCookingItemStub);
			var commonSimpleModifierStub = editSession.AddOrderModifierItem(1, commonSimpleModifier.Product, null, order, compoundOrderCookingItemStub);
			// The napkin is attached to the primary component rather than to the compound item.
			var splittableSimpleModifierStub = editSession.AddOrderModifierItem(1, splittableSimpleModifier.Product, null, order, primaryComponentStub);
			// The amount change targets the compound item stub inside the same session, so it is
			// applied together with the additions.
			editSession.ChangeOrderCookingItemAmount(newAmount, compoundOrderCookingItemStub, order);
			var submittedEntities = PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

			Assert.AreEqual(orderGuestItem, submittedEntities.Get(compoundOrderCookingItemStub).Guest);
			Assert.AreEqual(vegetarianPizzaProduct, submittedEntities.Get(primaryComponentStub).Product);
			Assert.AreEqual(vegetarianPizzaProduct, submittedEntities.Get(secondaryComponentStub).Product);
			// Sums the costs of both components and all four modifiers, so a cost lost or doubled
			// on any one of them fails the comparison.
			Assert.AreEqual(expectedOrderItemCost, submittedEntities.Get(primaryComponentStub).Cost + submittedEntities.Get(secondaryComponentStub).Cost + 
				submittedEntities.Get(commonChildModifierStub).Cost + submittedEntities.Get(commonChildModifierStub2).Cost + 
				submittedEntities.Get(commonSimpleModifierStub).Cost + submittedEntities.Get(splittableSimpleModifierStub).Cost);
		}

		/// <summary>
		/// Each amount from WrongProductAmounts should make the whole session fail instead of being
		/// stored.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		[TestCaseSource("WrongProductAmounts")]
		public void ChangeCompoundOrderItemAmount_WrongAmount(decimal newAmount)
		{
			order = CreateOrder();

			var orderGuestItem = order.Guests.Single();
			var vegetarianPizzaProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var compoundItemTemplate = vegetarianPizzaProduct.Template;
			var middleSize = PluginContext.Operations.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");
			var commonGroupModifier = compoundItemTemplate.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Тесто");
			var commonChildModifier = commonGroupModifier.Items.Single(m => m.Product.Name == "Тонкое");
			var commonGroupModifier2 = compoundItemTemplate.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Сыр");
			var commonChildModifier2 = commonGroupModifier2.Items.Single(m => m.Product.Name == "Стандартный сыр");

			var editSession = PluginContext.Operations.CreateEditSession();
			var compoundOrderCookingItemStub = editSession.AddOrderCompoundItem(vegetarianPizzaProduct, order, orderGuestItem, middleSize);
			editSession.AddPrimaryComponent(vegetarianPizzaProduct, order, compoundOrderCookingItemStub);
			editSession.AddSecondaryComponent(vegetarianPizzaProduct, order, compoundOrderCookingItemStub);
			editSession.AddOrderModifierItem(1, commonChildModifier.Product, commonGroupModifier.ProductGroup, order, compoundOrderCookingItemStub);
			editSession.AddOrderModifierItem(1, commonChildModifier2.Product, commonGroupModifier2.ProductGroup, order, compoundOrderCookingItemStub);
			// Nothing has been submitted yet, so the rejection can only come from the single
			// SubmitChanges call below.
			editSession.ChangeOrderCookingItemAmount(newAmount, compoundOrderCookingItemStub, order);

			// ConstraintViolationException is the only result accepted; a successful submit or any
			// other exception type fails the test.
			Assert.Throws<ConstraintViolationException>(() => 
				PluginContext.Operations.SubmitChanges(adminCredentials, editSession)
			);
		}

		/// <summary>
		/// Creates the item at the middle size, then switches it to each size named in
		/// CompoundOrderItemSizes.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		[TestCaseSource("CompoundOrderItemSizes")]
		public void ChangeCompoundOrderItemSize(string newSizeName)
		{
			order = CreateOrder();

			var orderGuestItem = order.Guests.Single();
			var vegetarianPizzaProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var compoundItemTemplate = vegetarianPizzaProduct.Template;
			var middleSize = PluginContext.Operations.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");
			// newSizeName must match exactly one size on the template's scale, or Single throws
			// before any order change.
			var newSize = PluginContext.Operations.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == newSizeName);
			var commonGroupModifier = compoundItemTemplate.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Тесто");
			var commonChildModifier = commonGroupModifier.Items.Single(m => m.Product.Name == "Тонкое");
			var commonGroupModifier2 = compoundItemTemplate.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Сыр");
			var commonChildModifier2 = commonGroupModifier2.Items.Single(m => m.Product.Name == "Стандартный сыр");

			// The expected cost comes from the size name alone and is compared only with the two
			// component costs, so modifier costs play no part here.
			decimal expectedOrderItemCost = GetVegetarianPizzaPrice(newSizeName);

			var editSession = PluginContext.Operations.CreateEditSession();
			var compoundOrderCookingItemStub = editSession.AddOrderCompoundItem(vegetarianPizzaProduct, order, orderGuestItem, middleSize);
			editSession.AddPrimaryComponent(vegetarianPizzaProduct, order, compoundOrderCookingItemStub);
			editSession.AddSecondaryComponent(vegetarianPizzaProduct, order, compoundOrderCookingItemStub);
			editSession.AddOrderModifierItem(1, commonChildModifier.Product, commonGroupModifier.ProductGroup, order, compoundOrderCookingItemStub);
			editSession.AddOrderModifierItem(1, commonChildModifier2.Product, commonGroupModifier2.ProductGroup, order, compoundOrderCookingItemStub);
			// The item is stored at the middle size first, so the size change below acts on an
			// existing order item.
			var submittedEntities = PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

			// Runs as its own operation with the admin credentials, passing the submitted item and
			// the order loaded again by Id.
			PluginContext.Operations.ChangeOrderCookingItemSize(newSize, submittedEntities.Get(compoundOrderCookingItemStub), PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

			var compoundItem = submittedEntities.Get(compoundOrderCookingItemStub);
			// The order is fetched again and the item is found by Id, so the checks read the
			// stored state after the size change.
			Assert.AreEqual(newSize, ((IOrderCompoundItem)PluginContext.Operations.GetOrderById(order.Id).Items.Single(p => p.Id == compoundItem.Id)).Size);
			Assert.AreEqual(expectedOrderItemCost, ((IOrderCompoundItem)PluginContext.Operations.GetOrderById(order.Id).Items.Single(p => p.Id == compoundItem.Id)).PrimaryComponent.Cost + ((IOrderCompoundItem)PluginContext.Operations.GetOrderById(order.Id).Items.Single(p => p.Id == compoundItem.Id)).SecondaryComponent.Cost);
		}
	}
}
