/*
 * Exercises four operations on a compound order item against a live environment: changing its
 * course, printing it, printing a bill cheque for its order, and moving it to another order. Every
 * test builds the same item. It creates an order and loads the product whose id comes from
 * EnvironmentSpecificValues. It picks a size and one dough and one cheese modifier by name, stages
 * the item, its primary and secondary components and both modifiers in one edit session, and
 * submits them with admin credentials. Each test then calls one operation and checks the outcome
 * on an order freshly reloaded through GetOrderById.
 */
using System.Collections.Generic;
using System.Linq;

using NUnit.Framework;

using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Extensions;
using Brarovo.Framework.Testing;

namespace Brarovo.Front.Api.V5.AutoTests.Operations {

	public sealed partial class OperationsWithCompoundItems : TestFixtureBase {

		/// <summary>
		/// Runs once for each course value yielded by Courses. The EnvironmentSpecific category
		/// marks that the lookups below depend on products, sizes and modifier names existing in
		/// the target environment.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		[TestCaseSource(nameof(Courses))]
		public void ChangeCompoundOrderItemCourse(OrderItemCourse newCourse) {
			// Assigns the shared order field of the partial class rather than a local, so the
			// created order is reachable from other members of the fixture.
			order = CreateOrder();
			// Single throws unless the new order has exactly one guest, so the test fails early if
			// that setup changes.
			var orderGuestItem = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var compoundItemTemplate = product.Template;
			// Each Single lookup here and below throws when the environment has zero or several
			// matching sizes, groups or items. That fails the test before the edit session is
			// submitted.
			var productSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");
			var cakeModifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
			var thinCake = cakeModifier.Items.Single(m => m.Product.Name == "Тонкое");
			var cheeseModifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Сыр");
			var standardCheese = cheeseModifier.Items.Single(m => m.Product.Name == "Стандартный сыр");

			// The item, its components and both modifiers are added to one edit session and sent
			// together by SubmitChanges below. Each later Add call refers back to newCompoundItem.
			var editSession = operationService.CreateEditSession();
			// The starting course is the raw value 7 cast to OrderItemCourse, whereas the other
			// tests start from OrderItemCourse.First.
			var newCompoundItem = editSession.AddOrderCompoundItem(product, order, orderGuestItem, productSize, (OrderItemCourse) 7);
			editSession.AddPrimaryComponent(product, order, newCompoundItem);
			editSession.AddSecondaryComponent(product, order, newCompoundItem);
			// Each modifier is added against its product group and the compound item, so the item
			// carries one dough choice and one cheese choice.
			editSession.AddOrderModifierItem(1, thinCake.Product, cakeModifier.ProductGroup, order, newCompoundItem);
			editSession.AddOrderModifierItem(1, standardCheese.Product, cheeseModifier.ProductGroup, order, newCompoundItem);
			// Later code reaches the stored item through submittedEntities.Get(newCompoundItem),
			// whose Id is used to find it in reloaded orders.
			var submittedEntities = operationService.SubmitChanges(adminCredentials, editSession);
			// The order is reloaded here so the course change is issued against its state after
			// submission, not the object returned by CreateOrder.
			operationService.ChangeOrderCookingItemCourse(newCourse, submittedEntities.Get(newCompoundItem), operationService.GetOrderById(order.Id), adminCredentials);
			var compoundItem = submittedEntities.Get(newCompoundItem);
			// The matching item of the reloaded order is cast to IOrderCompoundItem to read
			// Course. The cast throws if the item with this Id is not compound.
			Assert.AreEqual(newCourse, ((IOrderCompoundItem)operationService.GetOrderById(order.Id).Items.Single(p => p.Id == compoundItem.Id)).Course);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void PrintCompoundOrderItem() {
			order = CreateOrder();
			var orderGuestItem = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var compoundItemTemplate = product.Template;
			var productSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");
			var cakeModifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
			var thinCake = cakeModifier.Items.Single(m => m.Product.Name == "Тонкое");
			var cheeseModifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Сыр");
			var standardCheese = cheeseModifier.Items.Single(m => m.Product.Name == "Стандартный сыр");

			var editSession = operationService.CreateEditSession();
			var newCompoundItem = editSession.AddOrderCompoundItem(product, order, orderGuestItem, productSize, OrderItemCourse.First);
			editSession.AddPrimaryComponent(product, order, newCompoundItem);
			editSession.AddSecondaryComponent(product, order, newCompoundItem);
			editSession.AddOrderModifierItem(1, thinCake.Product, cakeModifier.ProductGroup, order, newCompoundItem);
			editSession.AddOrderModifierItem(1, standardCheese.Product, cheeseModifier.ProductGroup, order, newCompoundItem);
			var submittedEntities = operationService.SubmitChanges(adminCredentials, editSession);
			var compoundItem = submittedEntities.Get(newCompoundItem);
			// Checks that a freshly submitted item has no PrintTime, so the later assertion shows
			// that PrintOrderItems is what set it.
			Assert.IsFalse(operationService.GetOrderById(order.Id).Items.Single(p => p.Id == compoundItem.Id).PrintTime.HasValue);
			// Only the compound item is printed, passed as a one-element list of root items.
			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderRootItem> {compoundItem});
			Assert.IsTrue(operationService.GetOrderById(order.Id).Items.Single(p => p.Id == compoundItem.Id).PrintTime.HasValue);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void PrintBillChequeCompoundOrderItem() {
			order = CreateOrder();
			var orderGuestItem = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var compoundItemTemplate = product.Template;
			var productSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");
			var cakeModifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
			var thinCake = cakeModifier.Items.Single(m => m.Product.Name == "Тонкое");
			var cheeseModifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Сыр");
			var standardCheese = cheeseModifier.Items.Single(m => m.Product.Name == "Стандартный сыр");

			var editSession = operationService.CreateEditSession();
			var newCompoundItem = editSession.AddOrderCompoundItem(product, order, orderGuestItem, productSize, OrderItemCourse.First);
			editSession.AddPrimaryComponent(product, order, newCompoundItem);
			editSession.AddSecondaryComponent(product, order, newCompoundItem);
			editSession.AddOrderModifierItem(1, thinCake.Product, cakeModifier.ProductGroup, order, newCompoundItem);
			editSession.AddOrderModifierItem(1, standardCheese.Product, cheeseModifier.ProductGroup, order, newCompoundItem);
			var submittedEntities = operationService.SubmitChanges(adminCredentials, editSession);
			var compoundItem = submittedEntities.Get(newCompoundItem);
			// Items are printed before the bill cheque is requested. The test then expects the
			// reloaded order's status to be Bill.
			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderRootItem> {compoundItem});
			operationService.PrintBillCheque(adminCredentials, operationService.GetOrderById(order.Id));
			Assert.AreEqual(OrderStatus.Bill, operationService.GetOrderById(order.Id).Status);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void MoveCompoundOrderItemToAnotherOrder() {
			order = CreateOrder();
			var orderGuestItem = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var compoundItemTemplate = product.Template;
			var productSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");
			var cakeModifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
			var thinCake = cakeModifier.Items.Single(m => m.Product.Name == "Тонкое");
			var cheeseModifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Сыр");
			var standardCheese = cheeseModifier.Items.Single(m => m.Product.Name == "Стандартный сыр");

			// A second order is created to receive the moved item, and its first guest becomes the
			// target guest.
			var secondOrder = CreateOrder();
			var guestItem = secondOrder.Guests.First();

			var editSession = operationService.CreateEditSession();
			var newCompoundItem = editSession.AddOrderCompoundItem(product, order, orderGuestItem, productSize, OrderItemCourse.First);
			editSession.AddPrimaryComponent(product, order, newCompoundItem);
			editSession.AddSecondaryComponent(product, order, newCompoundItem);
			editSession.AddOrderModifierItem(1, thinCake.Product, cakeModifier.ProductGroup, order, newCompoundItem);
			editSession.AddOrderModifierItem(1, standardCheese.Product, cheeseModifier.ProductGroup, order, newCompoundItem);
			var submittedEntities = operationService.SubmitChanges(adminCredentials, editSession);
			var compoundItem = submittedEntities.Get(newCompoundItem);

			// The source order is passed reloaded, while the target is the object returned by
			// CreateOrder.
			operationService.MoveOrderItemToAnotherOrder(compoundItem, operationService.GetOrderById(order.Id), guestItem, secondOrder, adminCredentials);
			// The first order received only this compound item in the test, so after the move it
			// must hold no items.
			Assert.IsEmpty(operationService.GetOrderById(order.Id).Items);
			// The item keeps its Id across the move and is found in the reloaded second order. Its
			// Guest must equal guestItem, by whatever equality that guest type defines.
			Assert.AreEqual(guestItem, operationService.GetOrderById(secondOrder.Id).Items.Single(p => p.Id == compoundItem.Id).Guest);
		}
	}
}
