/*
 * Exercises order operations on a compound product through the plugin API. Each test creates an
 * order, builds one compound item in an edit session with a size, a primary and a secondary
 * component and two modifiers, submits the session with admin credentials, and then runs one
 * operation on the submitted item. The operations are moving the item to another guest,
 * discounting an order that holds it at amount 1.5, deleting it, and printing it and then deleting
 * it. Every test relies on environment data found by id and by exact name, and each Single call
 * fails the test if its lookup finds no match or more than one.
 */
using System;
using System.Linq;
using NUnit.Framework;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Extensions;

namespace Brarovo.Front.Api.V7.AutoTests.Operations
{
	public sealed partial class OperationsWithCompoundItems : TestFixtureBase
	{
		#region Compound order item

		[Test]
		[Category("EnvironmentSpecific")]
		public void MoveCompoundOrderItemToAnotherGuest()
		{
			// CreateOrder fills the fixture's order field, and the next line requires that new
			// order to have exactly one guest.
			order = CreateOrder();

			var orderGuestItem = order.Guests.Single();

			var compoundProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var template = compoundProduct.Template;

			// The size and both modifiers are matched by exact display name within the product
			// template and the order's price category.
			var size = PluginContext.Operations.GetProductScaleSizes(template.Scale)
				.Single(s => s.Name == "Средняя");

			var modifierGroup = template.GetCommonGroupModifiers(order.PriceCategory)
				.Single(m => m.ProductGroup.Name == "Тесто");
			var thinModifier = modifierGroup.Items
				.Single(m => m.Product.Name == "Тонкое");

			var secondModifierGroup = template.GetCommonGroupModifiers(order.PriceCategory)
				.Single(m => m.ProductGroup.Name == "Сыр");
			var cheeseModifier = secondModifierGroup.Items
				.Single(m => m.Product.Name == "Стандартный сыр");

			// The session only collects stubs, and nothing is stored until SubmitChanges runs with
			// this session.
			var newSession = PluginContext.Operations.CreateEditSession();

			// The new guest is added in the same session so that it exists once the item is moved,
			// while the compound item itself still goes to the order's original guest.
			var guest = newSession.AddOrderGuest(null, order);

			// The course is passed as the raw enum value -1, as it stands.
			var createdOrderCompoundItemStub = newSession.AddOrderCompoundItem(compoundProduct, order,
				orderGuestItem,
				size,
				(OrderItemCourse)(-1));
			// Both components come from the same compound product and are attached to the stub
			// before the modifiers are.
			newSession.AddPrimaryComponent(compoundProduct, order, createdOrderCompoundItemStub);
			newSession.AddSecondaryComponent(compoundProduct, order, createdOrderCompoundItemStub);

			// Each modifier is added with amount 1 under its own group.
			newSession.AddOrderModifierItem(1, thinModifier.Product, modifierGroup.ProductGroup, order,
			createdOrderCompoundItemStub);
			newSession.AddOrderModifierItem(1, cheeseModifier.Product, secondModifierGroup.ProductGroup, order,
				createdOrderCompoundItemStub);

			// SubmitChanges returns the submitted entities, and Get maps each session stub to its
			// stored counterpart.
			var submittedEntities =
				PluginContext.Operations.SubmitChanges(adminCredentials, newSession);

			var compoundItem = submittedEntities.Get(createdOrderCompoundItemStub);

			// The order is fetched again instead of passing the order field, which was read before
			// the session was submitted.
			PluginContext.Operations.MoveOrderItemToAnotherGuest(compoundItem,
				submittedEntities.Get(guest), PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

			// The order is read once more after the move so that the check sees the item's current
			// guest.
			Assert.AreEqual(submittedEntities.Get(guest),
				PluginContext.Operations.GetOrderById(order.Id).Items.Single(p => p.Id == compoundItem.Id).Guest);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddCompoundOrderItemDiscount()
		{
			order = CreateOrder();

			var orderGuestItem = order.Guests.Single();

			var compoundProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var template = compoundProduct.Template;
			
			var size = PluginContext.Operations.GetProductScaleSizes(template.Scale)
				.Single(s => s.Name == "Средняя");

			var modifierGroup = template.GetCommonGroupModifiers(order.PriceCategory)
				.Single(m => m.ProductGroup.Name == "Тесто");
			var thinModifier = modifierGroup.Items
				.Single(m => m.Product.Name == "Тонкое");

			var secondModifierGroup = template.GetCommonGroupModifiers(order.PriceCategory)
				.Single(m => m.ProductGroup.Name == "Сыр");
			var cheeseModifier = secondModifierGroup.Items
				.Single(m => m.Product.Name == "Стандартный сыр");

			var discountType =
				PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);
			
			var newSession = PluginContext.Operations.CreateEditSession();
			var createdOrderCompoundItemStub = newSession.AddOrderCompoundItem(compoundProduct, order,
				orderGuestItem,
				size,
				(OrderItemCourse)(-1));
			newSession.AddPrimaryComponent(compoundProduct, order, createdOrderCompoundItemStub);
			newSession.AddSecondaryComponent(compoundProduct, order, createdOrderCompoundItemStub);

			newSession.AddOrderModifierItem(1, thinModifier.Product, modifierGroup.ProductGroup, order,
				createdOrderCompoundItemStub);
			newSession.AddOrderModifierItem(1, cheeseModifier.Product, secondModifierGroup.ProductGroup, order,
				createdOrderCompoundItemStub);

			// This amount of 1.5 is the 1.5m factor in the expected sum below.
			newSession.ChangeOrderCookingItemAmount(1.5m, createdOrderCompoundItemStub, order);

			var submittedEntities =
				PluginContext.Operations.SubmitChanges(adminCredentials, newSession);

			// The discount is applied in a separate call after submission, to the whole order
			// rather than to the item.
			PluginContext.Operations.AddDiscount(discountType,
				PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

			var createdCompoundItem=submittedEntities.Get(createdOrderCompoundItemStub);

			// The expected total counts half of each component's price, multiplies by the amount
			// and then halves it, and modifier prices are not included. For example, components
			// priced 400 and 600 give (200 + 300) × 1.5 × 0.5 = 375.
			Assert.AreEqual((createdCompoundItem.PrimaryComponent.Price/2+createdCompoundItem.SecondaryComponent.Price/2)
			                *1.5m*0.5m,
				PluginContext.Operations.GetOrderById(order.Id).ResultSum);
			// This checks only that the order's discount collection is not null after the call.
			Assert.IsNotNull(PluginContext.Operations.GetOrderById(order.Id).Discounts);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void DeleteCompoundOrderItem()
		{
			order = CreateOrder();

			var orderGuestItem = order.Guests.Single();

			var compoundProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var template = compoundProduct.Template;

			var size = PluginContext.Operations.GetProductScaleSizes(template.Scale)
				.Single(s => s.Name == "Средняя");

			var modifierGroup = template.GetCommonGroupModifiers(order.PriceCategory)
				.Single(m => m.ProductGroup.Name == "Тесто");
			var thinModifier = modifierGroup.Items
				.Single(m => m.Product.Name == "Тонкое");

			var secondModifierGroup = template.GetCommonGroupModifiers(order.PriceCategory)
				.Single(m => m.ProductGroup.Name == "Сыр");
			var cheeseModifier = secondModifierGroup.Items
				.Single(m => m.Product.Name == "Стандартный сыр");

			var newSession = PluginContext.Operations.CreateEditSession();
			var createdOrderCompoundItemStub = newSession.AddOrderCompoundItem(compoundProduct, order,
				orderGuestItem,
				size,
				(OrderItemCourse)(-1));
			newSession.AddPrimaryComponent(compoundProduct, order, createdOrderCompoundItemStub);
			newSession.AddSecondaryComponent(compoundProduct, order, createdOrderCompoundItemStub);

			newSession.AddOrderModifierItem(1, thinModifier.Product, modifierGroup.ProductGroup, order,
				createdOrderCompoundItemStub);
			newSession.AddOrderModifierItem(1, cheeseModifier.Product, secondModifierGroup.ProductGroup, order,
				createdOrderCompoundItemStub);

			var submittedEntities =
				PluginContext.Operations.SubmitChanges(adminCredentials, newSession);

			var createdCompoundItem = submittedEntities.Get(createdOrderCompoundItemStub);

			// There is no assertion here, so the test passes whenever the delete call completes
			// without throwing.
			PluginContext.Operations.DeleteOrderItem(
				PluginContext.Operations.GetOrderById(order.Id), createdCompoundItem,
				adminCredentials);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void DeletePrintedCompoundOrderItem()
		{
			order = CreateOrder();

			var orderGuestItem = order.Guests.Single();

			var compoundProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var template = compoundProduct.Template;
			var size = PluginContext.Operations.GetProductScaleSizes(template.Scale)
				.Single(s => s.Name == "Средняя");

			var modifierGroup = template.GetCommonGroupModifiers(order.PriceCategory)
				.Single(m => m.ProductGroup.Name == "Тесто");
			var thinModifier = modifierGroup.Items
				.Single(m => m.Product.Name == "Тонкое");

			var secondModifierGroup = template.GetCommonGroupModifiers(order.PriceCategory)
				.Single(m => m.ProductGroup.Name == "Сыр");
			var cheeseModifier = secondModifierGroup.Items
				.Single(m => m.Product.Name == "Стандартный сыр");

			// The removal type is loaded before the session so that it can be passed to the
			// write-off option when the item is deleted.
			var removalType = PluginContext.Operations.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);
			
			var newSession = PluginContext.Operations.CreateEditSession();
			// This test passes course value 7 instead of -1.
			var createdOrderCompoundItemStub = newSession.AddOrderCompoundItem(compoundProduct, order,
				orderGuestItem,
				size,
				(OrderItemCourse)7);
			newSession.AddPrimaryComponent(compoundProduct, order, createdOrderCompoundItemStub);
			newSession.AddSecondaryComponent(compoundProduct, order, createdOrderCompoundItemStub);

			newSession.AddOrderModifierItem(1, thinModifier.Product, modifierGroup.ProductGroup, order, createdOrderCompoundItemStub);
			newSession.AddOrderModifierItem(1, cheeseModifier.Product, secondModifierGroup.ProductGroup, order, createdOrderCompoundItemStub);

			var submittedEntities =
				PluginContext.Operations.SubmitChanges(adminCredentials, newSession);

			var createdCompoundItem = submittedEntities.Get(createdOrderCompoundItemStub);
			// The item is printed first, so the delete that follows goes through the printed-item
			// call with a comment and write-off option.
			PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { createdCompoundItem });
		
			// The single submitted item is wrapped in a read-only list, and the order is fetched
			// again after printing.
			PluginContext.Operations.DeletePrintedOrderItems("Test Comment", WriteoffOptions.WithoutWriteoff(removalType), PluginContext.Operations.GetOrderById(order.Id), 
				new[]{ createdCompoundItem}.ToList().AsReadOnly(), adminCredentials);
		}
		#endregion
	}
}
