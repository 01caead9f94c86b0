/*
 * Builds a compound pizza in an order and checks what the API does with it when its course is
 * changed, when it is printed, when a bill cheque is printed, and when it is moved to another
 * order. Every test follows the same path: create an order into the fixture's order field, look up
 * the product, size and modifiers by exact names, stage the item in an edit session, submit the
 * session, then call one operation. Each test then re-reads the order by id before asserting, so
 * checks run against saved state rather than against objects held in the test.
 */
using System;
using System.Linq;

using NUnit.Framework;

using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Extensions;
using Brarovo.Framework.Testing;

namespace Brarovo.Front.Api.V7.AutoTests.Operations
{
	public sealed partial class OperationsWithCompoundItems : TestFixtureBase
	{
		/// <summary> Изменяет блюду собранному курс </summary>
		[Test, Category("EnvironmentSpecific"), TestCaseSource(nameof(Courses))]
		public void ChangeCompoundOrderItemCourse(OrderItemCourse newCourse)
		{
			// The result goes into the fixture's shared order field rather than a local. The next
			// line's Single requires the new order to have exactly one guest.
			order = CreateOrder();
			var orderGuestItem = order.Guests.Single();
			// The product id and the size, group and modifier names below must exist in the
			// environment under test. Each Single throws if it finds no match or more than one,
			// which fails the test during setup.
			var compoundItemProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var compoundItemTemplate = compoundItemProduct.Template;
			var compoundItemSize = PluginContext.Operations.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");
			// Modifier groups are taken for the order's price category, so the dough and cheese
			// options must be offered in that category.
			var doughModifierGroup = compoundItemTemplate.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Тесто");
			var doughModifier = doughModifierGroup.Items.Single(m => m.Product.Name == "Тонкое");
			var cheeseModifierGroup = compoundItemTemplate.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Сыр");
			var cheeseModifier = cheeseModifierGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");

			// The edit session only collects staged changes, and nothing is saved until
			// SubmitChanges. The staged compound item is a handle that later calls pass as the
			// parent of components and modifiers.
			var changes = PluginContext.Operations.CreateEditSession();
			// The item starts on the Third course. Every test case except Third therefore asks for
			// a real change of course.
			var compoundItem = changes.AddOrderCompoundItem(compoundItemProduct, order, orderGuestItem, compoundItemSize, OrderItemCourse.Third);
			// The primary and secondary components both use the same product, so both parts of the
			// compound item are the same pizza.
			changes.AddPrimaryComponent(compoundItemProduct, order, compoundItem);
			changes.AddSecondaryComponent(compoundItemProduct, order, compoundItem);
			// Each modifier is added with amount 1, together with its own product group, under the
			// compound item.
			changes.AddOrderModifierItem(1, doughModifier.Product, doughModifierGroup.ProductGroup, order, compoundItem);
			changes.AddOrderModifierItem(1, cheeseModifier.Product, cheeseModifierGroup.ProductGroup, order, compoundItem);
			// Submitting with admin credentials returns a result whose Get maps each staged item
			// to its saved counterpart.
			var submitted = PluginContext.Operations.SubmitChanges(adminCredentials, changes);

			// The order is fetched again by id so the operation receives its saved state after
			// submission, not the object returned by CreateOrder.
			PluginContext.Operations.ChangeOrderCookingItemCourse(newCourse, submitted.Get(compoundItem), PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
			// Only the Id of this value is used, to find the item in a freshly read order.
			var compoundItemAfter = submitted.Get(compoundItem);
			// A request for None is expected to leave the item on First. Every other value is
			// expected to be stored exactly as requested.
			if (newCourse == OrderItemCourse.None)
				Assert.AreEqual(OrderItemCourse.First,
				                PluginContext.Operations
				                             .GetOrderById(order.Id).Items.Single(p =>
				                                                                 p.Id == compoundItemAfter.Id)
				                             .Course);
			else
				Assert.AreEqual(newCourse,
				                PluginContext.Operations
				                             .GetOrderById(order.Id).Items.Single(p =>
				                                                                 p.Id == compoundItemAfter.Id)
				                             .Course);
		}

		/// <summary> Печатает собранное блюдо </summary>
		[Test, Category("EnvironmentSpecific")]
		public void PrintCompoundOrderItem()
		{
			order = CreateOrder();
			var orderGuestItem = order.Guests.Single();
			var compoundItemProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var compoundItemTemplate = compoundItemProduct.Template;
			var compoundItemSize = PluginContext.Operations.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");
			var doughModifierGroup = compoundItemTemplate.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Тесто");
			var doughModifier = doughModifierGroup.Items.Single(m => m.Product.Name == "Тонкое");
			var cheeseModifierGroup = compoundItemTemplate.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Сыр");
			var cheeseModifier = cheeseModifierGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");

			var changes = PluginContext.Operations.CreateEditSession();
			// Unlike the course test, the item is created with course None.
			var compoundItem = changes.AddOrderCompoundItem(compoundItemProduct, order, orderGuestItem, compoundItemSize, OrderItemCourse.None);
			changes.AddPrimaryComponent(compoundItemProduct, order, compoundItem);
			changes.AddSecondaryComponent(compoundItemProduct, order, compoundItem);
			changes.AddOrderModifierItem(1, doughModifier.Product, doughModifierGroup.ProductGroup, order, compoundItem);
			changes.AddOrderModifierItem(1, cheeseModifier.Product, cheeseModifierGroup.ProductGroup, order, compoundItem);
			var submitted = PluginContext.Operations.SubmitChanges(adminCredentials, changes);
			// The saved item is needed both to find it in re-read orders and to pass it to the
			// print call.
			var compoundItemOnCreation = submitted.Get(compoundItem);

			// Precondition: the item has no print time right after submission. Without this check,
			// the later assertion could pass even if printing did nothing.
			Assert.False(PluginContext.Operations
			                          .GetOrderById(order.Id).Items.Single(p =>
			                                                               p.Id == compoundItemOnCreation.Id)
			                          .PrintTime.HasValue);

			// Only the compound item is passed for printing. The assertion below then expects a
			// print time on the freshly read item.
			PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { compoundItemOnCreation });
			Assert.True(PluginContext.Operations
			                         .GetOrderById(order.Id).Items.Single(p =>
			                                                              p.Id == compoundItemOnCreation.Id)
			                         .PrintTime.HasValue);
		}

		/// <summary> Печатает пречек с собранным блюдом </summary>
		[Test, Category("EnvironmentSpecific")]
		public void PrintBillChequeCompoundOrderItem()
		{
			order = CreateOrder();
			var orderGuestItem = order.Guests.Single();
			var compoundItemProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var compoundItemTemplate = compoundItemProduct.Template;
			var compoundItemSize = PluginContext.Operations.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");
			var doughModifierGroup = compoundItemTemplate.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Тесто");
			var doughModifier = doughModifierGroup.Items.Single(m => m.Product.Name == "Тонкое");
			var cheeseModifierGroup = compoundItemTemplate.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Сыр");
			var cheeseModifier = cheeseModifierGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");

			var changes = PluginContext.Operations.CreateEditSession();
			var compoundItem = changes.AddOrderCompoundItem(compoundItemProduct, order, orderGuestItem, compoundItemSize, OrderItemCourse.None);
			changes.AddPrimaryComponent(compoundItemProduct, order, compoundItem);
			changes.AddSecondaryComponent(compoundItemProduct, order, compoundItem);
			changes.AddOrderModifierItem(1, doughModifier.Product, doughModifierGroup.ProductGroup, order, compoundItem);
			changes.AddOrderModifierItem(1, cheeseModifier.Product, cheeseModifierGroup.ProductGroup, order, compoundItem);
			// This setup is the same as in PrintCompoundOrderItem, including the None course.
			var submitted = PluginContext.Operations.SubmitChanges(adminCredentials, changes);

			var compoundItemOnCreation = submitted.Get(compoundItem);
			// Items are printed before the bill cheque. The test expects the order to reach Bill
			// status after the cheque is printed with the default printer mode.
			PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { compoundItemOnCreation });
			PluginContext.Operations.PrintBillCheque(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), PrinterSelectionMode.Default);
			Assert.AreEqual(OrderStatus.Bill, PluginContext.Operations.GetOrderById(order.Id).Status);
		}

		/// <summary> Перемещает собранное блюдо к гостю другого заказа </summary>
		[Test, Category("EnvironmentSpecific")]
		public void MoveCompoundOrderItemToAnotherOrder()
		{
			order = CreateOrder();
			var orderGuestItem = order.Guests.Single();
			var compoundItemProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var compoundItemTemplate = compoundItemProduct.Template;
			var compoundItemSize = PluginContext.Operations.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");
			var doughModifierGroup = compoundItemTemplate.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Тесто");
			var doughModifier = doughModifierGroup.Items.Single(m => m.Product.Name == "Тонкое");
			var cheeseModifierGroup = compoundItemTemplate.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Сыр");
			var cheeseModifier = cheeseModifierGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");

			// A second order receives the item. Its guest is taken with First, so this order may
			// have more than one guest.
			var anotherOrder = CreateOrder();
			var anotherOrderGuestItem = anotherOrder.Guests.First();

			var changes = PluginContext.Operations.CreateEditSession();
			var compoundItem = changes.AddOrderCompoundItem(compoundItemProduct, order, orderGuestItem, compoundItemSize, OrderItemCourse.None);
			changes.AddPrimaryComponent(compoundItemProduct, order, compoundItem);
			changes.AddSecondaryComponent(compoundItemProduct, order, compoundItem);
			changes.AddOrderModifierItem(1, doughModifier.Product, doughModifierGroup.ProductGroup, order, compoundItem);
			changes.AddOrderModifierItem(1, cheeseModifier.Product, cheeseModifierGroup.ProductGroup, order, compoundItem);
			var submitted = PluginContext.Operations.SubmitChanges(adminCredentials, changes);
			var compoundItemOnCreation = submitted.Get(compoundItem);
			// The source order is re-read by id before the move, while the target order and its
			// guest are passed as returned by CreateOrder.
			PluginContext.Operations.MoveOrderItemToAnotherOrder(compoundItemOnCreation, PluginContext.Operations.GetOrderById(order.Id), anotherOrderGuestItem, anotherOrder, adminCredentials);

			// The compound item was the only item submitted to the source order, and the test
			// expects it to have no items left after the move.
			Assert.IsEmpty(PluginContext.Operations.GetOrderById(order.Id).Items);
			// The moved item keeps its id in the target order and is expected to belong to the
			// target order's guest.
			Assert.AreEqual(anotherOrderGuestItem, PluginContext.Operations.GetOrderById(anotherOrder.Id).Items.Single(p => p.Id == compoundItemOnCreation.Id).Guest);
		}
	}
}
