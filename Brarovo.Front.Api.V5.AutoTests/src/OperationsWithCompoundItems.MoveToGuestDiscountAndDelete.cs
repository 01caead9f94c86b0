/*
 * These NUnit tests each build a compound pizza item in a new order through an edit session,
 * submit it, and then run one follow-up operation on it: moving it to another guest, applying a
 * discount, deleting it, or deleting it after printing. Each test looks up the product, its size
 * and the dough and cheese modifier choices by name in environment-specific data, and LINQ Single
 * throws if any lookup finds zero or several matches. The edit session returns stub entities, and
 * the result of SubmitChanges maps each stub to its persisted entity through Get. Each later
 * operation receives an order freshly loaded with GetOrderById, not the object returned by
 * CreateOrder.
 */
namespace Brarovo.Front.Api.V5.AutoTests.Operations
{
	using System.Collections.Generic;
	using System.Linq;

	using NUnit.Framework;

	using Brarovo.Front.Api.V5.Data.Orders;
	using Brarovo.Front.Api.V5.Data.Security;
	using Brarovo.Front.Api.V5.Data.Assortment;
	using Brarovo.Front.Api.V5.Editors;
	using Brarovo.Front.Api.V5.Extensions;
	using Brarovo.Framework.Testing;

	public sealed partial class OperationsWithCompoundItems : TestFixtureBase
	{
		/// <summary>
		/// After the move, the test reloads the order and checks that the item's Guest equals the
		/// persisted second guest.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void MoveCompoundOrderItemToAnotherGuest()
		{
			// The order is stored in the fixture field, not in a local variable.
			order = CreateOrder();
			// Single requires the new order to start with exactly one guest and throws otherwise.
			var orderGuest = order.Guests.Single();
			var compoundProduct = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var compoundProductTemplate = compoundProduct.Template;
			// The size is picked by its display name, so this line depends on the scale naming in
			// the test environment.
			var pizzaSize = operationService.GetProductScaleSizes(compoundProductTemplate.Scale).Single(s => s.Name == "Средняя");
			// The common modifier groups are fetched once per group name, and each group is then
			// narrowed to a single item by product name.
			var dough = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundProductTemplate).Single(m => m.ProductGroup.Name == "Тесто");
			var thinDough = dough.Items.Single(m => m.Product.Name == "Тонкое");
			var cheese = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundProductTemplate).Single(m => m.ProductGroup.Name == "Сыр");
			var standardCheese = cheese.Items.Single(m => m.Product.Name == "Стандартный сыр");

			var editSession = operationService.CreateEditSession();
			// The target guest is added in the same session as the item, so one SubmitChanges call
			// persists both of them.
			var stubGuest = editSession.AddOrderGuest(null, order);
			// The item is created for the order's original guest, so the later move has to change
			// its Guest.
			var stubCompoundItem = editSession.AddOrderCompoundItem(compoundProduct, order, orderGuest, pizzaSize, OrderItemCourse.PreparedAhead);
			// The primary and secondary components are both taken from the same compound product.
			editSession.AddPrimaryComponent(compoundProduct, order, stubCompoundItem);
			editSession.AddSecondaryComponent(compoundProduct, order, stubCompoundItem);
			editSession.AddOrderModifierItem(1, thinDough.Product, dough.ProductGroup, order, stubCompoundItem);
			editSession.AddOrderModifierItem(1, standardCheese.Product, cheese.ProductGroup, order, stubCompoundItem);
			var submittedEntities = operationService.SubmitChanges(adminCredentials, editSession);

			// Get turns the stub into the persisted item, which is needed because the move
			// operation works with persisted entities.
			var compoundItem = submittedEntities.Get(stubCompoundItem);
			operationService.MoveOrderItemToAnotherGuest(compoundItem, submittedEntities.Get(stubGuest), operationService.GetOrderById(order.Id), adminCredentials);

			// The item is found by Id in the reloaded order because that order holds different
			// object instances from those in submittedEntities.
			Assert.AreEqual(submittedEntities.Get(stubGuest), operationService.GetOrderById(order.Id).Items.Single(p => p.Id == compoundItem.Id).Guest);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddCompoundOrderItemDiscount()
		{
			order = CreateOrder();
			var orderGuest = order.Guests.Single();
			var compoundProduct = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var compoundProductTemplate = compoundProduct.Template;
			var pizzaSize = operationService.GetProductScaleSizes(compoundProductTemplate.Scale).Single(s => s.Name == "Средняя");
			var dough = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundProductTemplate).Single(m => m.ProductGroup.Name == "Тесто");
			var thinDough = dough.Items.Single(m => m.Product.Name == "Тонкое");
			var cheese = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundProductTemplate).Single(m => m.ProductGroup.Name == "Сыр");
			var standardCheese = cheese.Items.Single(m => m.Product.Name == "Стандартный сыр");
			var discount = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);

			var editSession = operationService.CreateEditSession();
			var stubCompoundItem = editSession.AddOrderCompoundItem(compoundProduct, order, orderGuest, pizzaSize, OrderItemCourse.PreparedAhead);
			editSession.AddPrimaryComponent(compoundProduct, order, stubCompoundItem);
			editSession.AddSecondaryComponent(compoundProduct, order, stubCompoundItem);
			editSession.AddOrderModifierItem(1, thinDough.Product, dough.ProductGroup, order, stubCompoundItem);
			editSession.AddOrderModifierItem(1, standardCheese.Product, cheese.ProductGroup, order, stubCompoundItem);
			// The amount is set to 1.5 before submitting, and the expected sum below multiplies by
			// this value.
			editSession.ChangeOrderCookingItemAmount(1.5M, stubCompoundItem, order);
			var submittedEntities = operationService.SubmitChanges(adminCredentials, editSession);

			operationService.AddDiscount(discount, operationService.GetOrderById(order.Id), adminCredentials);

			var compoundItem = submittedEntities.Get(stubCompoundItem);
			// The expected sum halves each component price, multiplies by the amount and then by
			// 0.5 for the discount. For example, with component prices of 400 and 600, (200 + 300)
			// * 1.5 * 0.5 = 375.
			Assert.AreEqual((compoundItem.PrimaryComponent.Price / 2 + compoundItem.SecondaryComponent.Price / 2) * 1.5M * 0.5M, operationService.GetOrderById(order.Id).ResultSum);
			// Only a non-null Discounts value is checked, not how many entries it holds.
			Assert.IsNotNull(operationService.GetOrderById(order.Id).Discounts);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void DeleteCompoundOrderItem()
		{
			order = CreateOrder();
			var orderGuest = order.Guests.Single();
			var compoundProduct = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var compoundProductTemplate = compoundProduct.Template;
			var pizzaSize = operationService.GetProductScaleSizes(compoundProductTemplate.Scale).Single(s => s.Name == "Средняя");
			var dough = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundProductTemplate).Single(m => m.ProductGroup.Name == "Тесто");
			var thinDough = dough.Items.Single(m => m.Product.Name == "Тонкое");
			var cheese = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundProductTemplate).Single(m => m.ProductGroup.Name == "Сыр");
			var standardCheese = cheese.Items.Single(m => m.Product.Name == "Стандартный сыр");

			var editSession = operationService.CreateEditSession();
			var stubCompoundItem = editSession.AddOrderCompoundItem(compoundProduct, order, orderGuest, pizzaSize, OrderItemCourse.PreparedAhead);
			editSession.AddPrimaryComponent(compoundProduct, order, stubCompoundItem);
			editSession.AddSecondaryComponent(compoundProduct, order, stubCompoundItem);
			editSession.AddOrderModifierItem(1, thinDough.Product, dough.ProductGroup, order, stubCompoundItem);
			editSession.AddOrderModifierItem(1, standardCheese.Product, cheese.ProductGroup, order, stubCompoundItem);
			var submittedEntities = operationService.SubmitChanges(adminCredentials, editSession);

			// Удаляем созданную позицию из заказа
			var compoundItem = submittedEntities.Get(stubCompoundItem);
			// The test makes no assertion, so it passes as long as the deletion throws no
			// exception.
			operationService.DeleteOrderItem(operationService.GetOrderById(order.Id), compoundItem, adminCredentials);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void DeletePrintedCompoundOrderItem()
		{
			order = CreateOrder();
			var orderGuest = order.Guests.Single();
			var compoundProduct = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var compoundProductTemplate = compoundProduct.Template;
			var pizzaSize = operationService.GetProductScaleSizes(compoundProductTemplate.Scale).Single(s => s.Name == "Средняя");
			var dough = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundProductTemplate).Single(m => m.ProductGroup.Name == "Тесто");
			var thinDough = dough.Items.Single(m => m.Product.Name == "Тонкое");
			var cheese = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundProductTemplate).Single(m => m.ProductGroup.Name == "Сыр");
			var standardCheese = cheese.Items.Single(m => m.Product.Name == "Стандартный сыр");
			// This removal type is wrapped by WriteoffOptions.WithoutWriteoff when the printed
			// item is deleted.
			var withoutWritingOffType = operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);

			var editSession = operationService.CreateEditSession();
			// This test alone uses OrderItemCourse.InMeanTime; the other tests use PreparedAhead.
			var stubCompoundItem = editSession.AddOrderCompoundItem(compoundProduct, order, orderGuest, pizzaSize, OrderItemCourse.InMeanTime);
			editSession.AddPrimaryComponent(compoundProduct, order, stubCompoundItem);
			editSession.AddSecondaryComponent(compoundProduct, order, stubCompoundItem);
			editSession.AddOrderModifierItem(1, thinDough.Product, dough.ProductGroup, order, stubCompoundItem);
			editSession.AddOrderModifierItem(1, standardCheese.Product, cheese.ProductGroup, order, stubCompoundItem);
			// Get is applied directly to the submit result because no other stub from this session
			// is needed.
			var compoundItem = operationService.SubmitChanges(adminCredentials, editSession).Get(stubCompoundItem);

			// Печатаем составную позицию
			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderRootItem> { compoundItem });

			// Удаляем напечатанную составную позицию из заказа
			operationService.DeletePrintedOrderItem("Test Comment", WriteoffOptions.WithoutWriteoff(withoutWritingOffType), operationService.GetOrderById(order.Id), compoundItem, adminCredentials);
		}
	}
}
