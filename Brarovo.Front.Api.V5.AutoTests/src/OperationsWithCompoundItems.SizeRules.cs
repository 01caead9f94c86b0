/*
 * Integration tests that build a pizza order item through an edit session and then check how the
 * service handles a change of its size. Each test creates an order on the fixture's order field
 * and looks up a product by an environment-specific id. It then picks a starting size from the
 * product template's scale and modifiers by group and product name. The item, its components and
 * its modifiers are staged in one session and stored by a single SubmitChanges call. The entities
 * it returns map each stub to its stored item, which the size change and the assertions need.
 * Every lookup uses Single, so data with zero or several matches fails the test before any service
 * call.
 */
using System.Linq;
using NUnit.Framework;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Api.V5.Editors.Stubs;
using Brarovo.Front.Api.V5.Exceptions;
using Brarovo.Front.Api.V5.Extensions;
using Brarovo.Framework.Testing;

namespace Brarovo.Front.Api.V5.AutoTests.Operations
{
	public sealed partial class OperationsWithCompoundItems : TestFixtureBase
	{
		/// <summary>
		/// The ids and names used below must exist in the target database; the item starts at the
		/// size "Большая" and is then switched to its scale's default size.
		/// </summary>
		[Test, Category("EnvironmentSpecific")]
		public void ChangeCompoundOrderItemSize_DefaultSize()
		{
			order = CreateOrder();
			var guest = order.Guests.Single();
			var orderPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var orderPizzaTemplate = orderPizza.Template;
			var orderPizzaSize = operationService.GetProductScaleSizes(orderPizzaTemplate.Scale).Single(s => s.Name == "Большая");

			// The default size comes from the same template scale the starting size was picked
			// from, so the change stays within sizes this item offers.
			var defaultSize = orderPizza.Template.Scale.DefaultSize;
			var wheatMdifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(orderPizzaTemplate).Single(m => m.ProductGroup.Name == "Тесто");
			var thinModifier = wheatMdifier.Items.Single(m => m.Product.Name == "Тонкое");
			var cheeseMdifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(orderPizzaTemplate).Single(m => m.ProductGroup.Name == "Сыр");
			var standardCheese = cheeseMdifier.Items.Single(m => m.Product.Name == "Стандартный сыр");

			var session = operationService.CreateEditSession();
			// The compound item stub is staged first because the components and modifiers that
			// follow all attach to it.
			var compoundItemStub = session.AddOrderCompoundItem(orderPizza, order, guest, orderPizzaSize, Data.Orders.OrderItemCourse.FirstCourse);
			// Both components use the same product, which is why the cost check at the end sums
			// primary and secondary components.
			session.AddPrimaryComponent(orderPizza, order, compoundItemStub);
			session.AddSecondaryComponent(orderPizza, order, compoundItemStub);
			// Each modifier is staged with amount 1 under its own product group, one from "Тесто"
			// and one from "Сыр".
			session.AddOrderModifierItem(1, thinModifier.Product, wheatMdifier.ProductGroup, order, compoundItemStub);
			session.AddOrderModifierItem(1, standardCheese.Product, cheeseMdifier.ProductGroup, order, compoundItemStub);
			// Nothing reaches the service until this call, so the stubs have no stored ids before
			// it.
			var entities = operationService.SubmitChanges(adminCredentials, session);
			// The order is reloaded instead of reusing the local order object, so the size change
			// works on the submitted state that already holds the new item.
			operationService.ChangeOrderCookingItemSize(defaultSize, entities.Get(compoundItemStub), operationService.GetOrderById(order.Id), adminCredentials);

			// Get resolves the stub only to read its Id; each assertion reloads the order to see
			// the state after the size change.
			var compoundItem = entities.Get(compoundItemStub);
			Assert.AreEqual(defaultSize, ((Data.Orders.IOrderCompoundItem)operationService.GetOrderById(order.Id).Items.Single(p => p.Id == compoundItem.Id)).Size);
			// The sum of both component costs is compared with 240, so a size change that repriced
			// only one component would fail here.
			Assert.AreEqual(240m, ((Data.Orders.IOrderCompoundItem)operationService.GetOrderById(order.Id).Items.Single(p => p.Id == compoundItem.Id)).PrimaryComponent.Cost + ((Data.Orders.IOrderCompoundItem)operationService.GetOrderById(order.Id).Items.Single(p => p.Id == compoundItem.Id)).SecondaryComponent.Cost);
		}

		[Test, Category("EnvironmentSpecific")]
		public void ChangeCompoundOrderItemSize_UnavailableSize()
		{
			order = CreateOrder();
			var guest = order.Guests.Single();
			var orderPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var orderPizzaTemplate = orderPizza.Template;
			var orderPizzaSize = operationService.GetProductScaleSizes(orderPizzaTemplate.Scale).Single(s => s.Name == "Средняя");

			// The new size is taken from the full list of product sizes by a coffee size id, not
			// from the pizza template's scale, and the service is expected to reject it with
			// ConstraintViolationException.
			var newSize = operationService.GetProductSizes().Single(s => s.Id == EnvironmentSpecificValues.LargeCoffeeId);
			var wheatMdifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(orderPizzaTemplate).Single(m => m.ProductGroup.Name == "Тесто");
			var thinModifier = wheatMdifier.Items.Single(m => m.Product.Name == "Тонкое");
			var cheeseMdifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(orderPizzaTemplate).Single(m => m.ProductGroup.Name == "Сыр");
			var standardCheese = cheeseMdifier.Items.Single(m => m.Product.Name == "Стандартный сыр");

			var session = operationService.CreateEditSession();
			var compoundItemStub = session.AddOrderCompoundItem(orderPizza, order, guest, orderPizzaSize, Data.Orders.OrderItemCourse.FirstCourse);
			// Unlike the default-size test, only the primary component is staged here.
			session.AddPrimaryComponent(orderPizza, order, compoundItemStub);
			session.AddOrderModifierItem(1, thinModifier.Product, wheatMdifier.ProductGroup, order, compoundItemStub);
			session.AddOrderModifierItem(1, standardCheese.Product, cheeseMdifier.ProductGroup, order, compoundItemStub);
			var entities = operationService.SubmitChanges(adminCredentials, session);

			// The lambda defers the call so Assert.Throws can catch the exception; the order
			// reload also runs inside it.
			Assert.Throws<ConstraintViolationException>(() => operationService.ChangeOrderCookingItemSize(newSize, entities.Get(compoundItemStub), operationService.GetOrderById(order.Id), adminCredentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void ChangeCompoundOrderItemSize_NullSize()
		{
			order = CreateOrder();
			var guest = order.Guests.Single();
			var orderPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var orderPizzaTemplate = orderPizza.Template;
			var orderPizzaSize = operationService.GetProductScaleSizes(orderPizzaTemplate.Scale).Single(s => s.Name == "Средняя");

			var wheatMdifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(orderPizzaTemplate).Single(m => m.ProductGroup.Name == "Тесто");
			var thinModifier = wheatMdifier.Items.Single(m => m.Product.Name == "Тонкое");
			var cheeseMdifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(orderPizzaTemplate).Single(m => m.ProductGroup.Name == "Сыр");
			var standardCheese = cheeseMdifier.Items.Single(m => m.Product.Name == "Стандартный сыр");

			var session = operationService.CreateEditSession();
			var compoundItemStub = session.AddOrderCompoundItem(orderPizza, order, guest, orderPizzaSize, Data.Orders.OrderItemCourse.FirstCourse);
			session.AddPrimaryComponent(orderPizza, order, compoundItemStub);
			session.AddOrderModifierItem(1, thinModifier.Product, wheatMdifier.ProductGroup, order, compoundItemStub);
			session.AddOrderModifierItem(1, standardCheese.Product, cheeseMdifier.ProductGroup, order, compoundItemStub);
			var entities = operationService.SubmitChanges(adminCredentials, session);

			// A null size is expected to raise ArgumentNullException, using the same setup as the
			// unavailable-size test.
			Assert.Throws<System.ArgumentNullException>(() => operationService.ChangeOrderCookingItemSize(null, entities.Get(compoundItemStub), operationService.GetOrderById(order.Id), adminCredentials));
		}

		[Test, Category("EnvironmentSpecific"),
        Ignore(""),
        Description("RMS-43044")]
		public void AddCompoundOrderItemWithOneSizeModifier()
		{
			order = CreateOrder();
			var guest = order.Guests.Single();
			var orderPizza = operationService.GetProductById(EnvironmentSpecificValues.MeatPizzaId);
			var orderPizzaTemplate = orderPizza.Template;
			var orderPizzaSize = operationService.GetProductScaleSizes(orderPizzaTemplate.Scale).Single(s => s.Name == "Средняя");

			var wheatMdifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(orderPizzaTemplate).Single(m => m.ProductGroup.Name == "Тесто");
			var thinModifier = wheatMdifier.Items.Single(m => m.Product.Name == "Тонкое");
			var cheeseMdifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(orderPizzaTemplate).Single(m => m.ProductGroup.Name == "Сыр");
			var standardCheese = cheeseMdifier.Items.Single(m => m.Product.Name == "Стандартный сыр");

			// Besides the common modifiers, this test takes a modifier group from the template's
			// splittable groups.
			var splittableModifier = operationService.GetSplittableGroupModifiersByCompoundItemTemplate(orderPizzaTemplate).Single(m => m.ProductGroup.Name == "Топпинги пиццы мясные");
			var servelatModifier = splittableModifier.Items.Single(m => m.Product.Name == "Сервелат");

			var session = operationService.CreateEditSession();
			var compoundItemStub = session.AddOrderCompoundItem(orderPizza, order, guest, orderPizzaSize, Data.Orders.OrderItemCourse.FirstCourse);
			// The primary component's stub is kept because the splittable modifier below attaches
			// to it rather than to the compound item.
			var primaryComponentStub = session.AddPrimaryComponent(orderPizza, order, compoundItemStub);
			session.AddOrderModifierItem(1, thinModifier.Product, wheatMdifier.ProductGroup, order, compoundItemStub);
			session.AddOrderModifierItem(1, standardCheese.Product, cheeseMdifier.ProductGroup, order, compoundItemStub);

			// The test makes no assertion, so it checks only that SubmitChanges completes without
			// an exception.
			session.AddOrderModifierItem(1, servelatModifier.Product, splittableModifier.ProductGroup, order, primaryComponentStub);
			operationService.SubmitChanges(adminCredentials, session);
		}
	}
}
