/*
 * Tests for a compound order item, a dish built from a primary and a secondary component of the
 * same product. Each test creates an order, loads the product by an environment-specific id, and
 * finds its scale size and modifiers by name. It then builds the compound item in an edit session
 * and submits the session with admin credentials. The amount tests check either the summed costs
 * against a computed formula or that submitting an invalid amount throws
 * ConstraintViolationException. The size test saves the item first, changes its size through the
 * service, and reloads the order to check the stored size and component costs. All tests share the
 * fixture's order field, operationService and adminCredentials.
 */
using System;
using System.Linq;
using NUnit.Framework;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Exceptions;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.V5.Editors.Stubs;
using Brarovo.Front.Api.V5.Extensions;

namespace Brarovo.Front.Api.V5.AutoTests.Operations
{
    public sealed partial class OperationsWithCompoundItems : TestFixtureBase
    {
        #region Common tests

        /// <summary>
        /// Число блюдо изменяется согласно шкале - по дробным единицам измерения 
        /// </summary>
        [Test]
        [Category(TestsCategory.EnvironmentSpecific)]
        [TestCaseSource("CorrectProductAmounts")]
        public void ChangeCompoundOrderItemAmount(decimal newAmount)
        {
            #region Входные данные

            //создаём заказ
            order = CreateOrder();
            // Single throws unless the order from CreateOrder has exactly one guest, and that
            // guest is attached to the new compound item.
            var orderGuest = order.Guests.Single();

            //ищем блюдо
            var product = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            // The template supplies both the size scale and the modifier lists queried below, so
            // every lookup is scoped to this product.
            var template = product.Template;
            //ищем размер
            var halfPizzaSize = operationService.GetProductScaleSizes(template.Scale)
                .Single(s => s.Name == "Средняя");

            //ищем модификаторы для блюда
            var doughCompoundModifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(template)
                .Single(m => m.ProductGroup.Name == "Тесто");
            // Each name-based Single lookup throws InvalidOperationException when the environment
            // has no match or several matches, so the test needs data with exactly one of each.
            var doughCompoundModifierItem = doughCompoundModifier.Items.Single(m => m.Product.Name == "Тонкое");

            // The template's common group modifiers are queried a second time to find the cheese
            // group, separately from the dough group.
            var cheeseCompoundModifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(template)
                .Single(m => m.ProductGroup.Name == "Сыр");
            var cheeseCompoundModifierItem = cheeseCompoundModifier.Items.Single(m => m.Product.Name == "Стандартный сыр");

            // A simple modifier has no product group, which is why it is later added with a null
            // group, unlike the dough and cheese modifiers.
            var simpleModifier = operationService.GetCommonSimpleModifiersByCompoundItemTemplate(template)
                .Single(m => m.Product.Name == "модификатор из кухни");
            var splittableTimesSimpleModifier = operationService.GetSplittableSimpleModifiersByCompoundItemTemplate(template)
                .Single(m => m.Product.Name == "Бумажная салфетка");

            //определяем нужную стоимость заказа
            var basePizzaCost = operationService.GetPrice(product, halfPizzaSize, null, DateTime.Today);
            // All prices are read for the medium size and today's date, so the expected total uses
            // the same size the item is created with.
            var simpleModifierCost = operationService.GetPrice(simpleModifier.Product, halfPizzaSize, null, DateTime.Today);
            var splittableTimesSimpleModifierCost = operationService.GetPrice(splittableTimesSimpleModifier.Product, halfPizzaSize, null, DateTime.Today);

            // Each component carries half the base price, and the simple modifier cost scales with
            // the amount, while the splittable modifier cost is added once. Example: base 600,
            // simple 50, splittable 20 and amount 1.5 give 1.5 × (300 + 300 + 50) + 20 = 995.
            // Dough and cheese add nothing to this formula, so the assertion holds only if their
            // saved costs are zero.
            var exepctedTotalCost = newAmount * ((basePizzaCost / 2) + (basePizzaCost / 2) + simpleModifierCost) + splittableTimesSimpleModifierCost;

            //создаём новый сет
            var session = operationService.CreateEditSession();
            // The compound item is created at the medium size, and both components below reuse the
            // same product, so each component is expected to cost half the base price.
            var newCompoundOrderItem = session.AddOrderCompoundItem(product, order, orderGuest, halfPizzaSize);
            var primaryPizzaComponent = session.AddPrimaryComponent(product, order, newCompoundOrderItem);
            var secondaryPizzaComponent = session.AddSecondaryComponent(product, order, newCompoundOrderItem);
            //добавляем модификаторы
            var doughModifier = session.AddOrderModifierItem(1, doughCompoundModifierItem.Product, doughCompoundModifier.ProductGroup,
                order, newCompoundOrderItem);
            var cheeseModifier = session.AddOrderModifierItem(1, cheeseCompoundModifierItem.Product, cheeseCompoundModifier.ProductGroup, 
                order, newCompoundOrderItem);
            // This simple modifier is attached to the compound item itself, not to a component.
            var seconadaryComponentSimpleModifier = session.AddOrderModifierItem(1,
                simpleModifier.Product, null, 
                order, newCompoundOrderItem);
            // The splittable modifier is attached to the primary component rather than the
            // compound item, and the formula does not multiply its cost by the amount.
            var primaryComponentSplittableTimesSimpleModifier = session.AddOrderModifierItem(1,
                splittableTimesSimpleModifier.Product, null,
                order, primaryPizzaComponent);

            //изменяем количество
            session.ChangeOrderCookingItemAmount(newAmount, newCompoundOrderItem, order);
            // The amount change is made inside the session before submitting, and changes.Get maps
            // each session object to its saved counterpart for the checks below.
            var changes = operationService.SubmitChanges(adminCredentials, session);
            #endregion
            #region Проверка

            // Checks that the saved item keeps the guest and that both components keep the pizza
            // product after the amount change.
            Assert.AreEqual(orderGuest, changes.Get(newCompoundOrderItem).Guest);
            Assert.AreEqual(product, changes.Get(primaryPizzaComponent).Product);
            Assert.AreEqual(product, changes.Get(secondaryPizzaComponent).Product);

            //Проверка итоговой стоимости
            Assert.AreEqual(exepctedTotalCost, changes.Get(primaryPizzaComponent).Cost + changes.Get(secondaryPizzaComponent).Cost
                + changes.Get(doughModifier).Cost + changes.Get(cheeseModifier).Cost
                + changes.Get(seconadaryComponentSimpleModifier).Cost + changes.Get(primaryComponentSplittableTimesSimpleModifier).Cost);

            #endregion
        }

        /// <summary>
        /// Число блюда изменяется согласно шкале, одно из свойств не соответствует допустимому - ошибка
        /// </summary>
        [Test]
        [Category(TestsCategory.EnvironmentSpecific)]
        [TestCaseSource("WrongProductAmounts")]
        public void ChangeCompoundOrderItemAmount_WrongAmount(decimal newAmount)
        {
            #region Входные данные

            //создаём заказ
            order = CreateOrder();
            // This test uses the same setup as the valid-amount test but adds only the dough and
            // cheese modifiers and computes no expected cost.
            var orderGuest = order.Guests.Single();

            //ищем блюдо
            var product = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var template = product.Template;
            //ищем размер
            var halfPizzaSize = operationService.GetProductScaleSizes(template.Scale)
                .Single(s => s.Name == "Средняя");

            //ищем модификаторы для блюда
            var doughCompoundModifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(template)
                .Single(m => m.ProductGroup.Name == "Тесто");
            var doughCompoundModifierItem = doughCompoundModifier.Items.Single(m => m.Product.Name == "Тонкое");

            var cheeseCompoundModifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(template)
                .Single(m => m.ProductGroup.Name == "Сыр");
            var cheeseCompoundModifierItem = cheeseCompoundModifier.Items.Single(m => m.Product.Name == "Стандартный сыр");


            //создаём новый сет
            var session = operationService.CreateEditSession();
            var newCompoundOrderItem = session.AddOrderCompoundItem(product, order, orderGuest, halfPizzaSize);
            var primaryPizzaComponent = session.AddPrimaryComponent(product, order, newCompoundOrderItem);
            var secondaryPizzaComponent = session.AddSecondaryComponent(product, order, newCompoundOrderItem);
            //добавляем модификаторы
            var doughModifier = session.AddOrderModifierItem(1, doughCompoundModifierItem.Product, doughCompoundModifier.ProductGroup,
                order, newCompoundOrderItem);
            // The amount change is made outside Assert.Throws, so the test fails if the invalid
            // amount is rejected while still in the session rather than at submit.
            var cheeseModifier = session.AddOrderModifierItem(1, cheeseCompoundModifierItem.Product, cheeseCompoundModifier.ProductGroup,
                order, newCompoundOrderItem);
            //изменяем количество
            session.ChangeOrderCookingItemAmount(newAmount, newCompoundOrderItem, order);
            #endregion

            #region Проверка
            
            //Проверка внесения изменений
            Assert.Throws<ConstraintViolationException>(() => operationService.SubmitChanges(adminCredentials, session));

            #endregion
        }

        /// <summary>
        /// Размер блюда изменяется - изменится размер главного элемента и его модификаторов, цена, само блюдо остается в том де компоненте
        /// </summary>
        [Test]
        [Category(TestsCategory.EnvironmentSpecific)]
        [TestCaseSource("CompoundOrderItemSizes")]
        public void ChangeCompoundOrderItemSize(string newSizeName)
        {
            #region Входные данные

            //создаём заказ
            order = CreateOrder();
            // Single requires exactly one guest, as in the amount tests.
            var orderGuest = order.Guests.Single();

            //ищем блюдо
            var product = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var template = product.Template;
            //ищем размеры
            var halfPizzaSize = operationService.GetProductScaleSizes(template.Scale)
                .Single(s => s.Name == "Средняя");
            // The target size comes from the test case name, and Single fails the test if the
            // scale has no size or several sizes with that name.
            var newCompoundOrderItemSize = operationService.GetProductScaleSizes(template.Scale)
                .Single(s => s.Name == newSizeName);
            //ищем модификаторы для блюда
            var doughCompoundModifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(template)
                .Single(m => m.ProductGroup.Name == "Тесто");
            var doughCompoundModifierItem = doughCompoundModifier.Items.Single(m => m.Product.Name == "Тонкое");
            var cheeseCompoundModifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(template)
                .Single(m => m.ProductGroup.Name == "Сыр");
            var cheeseCompoundModifierItem = cheeseCompoundModifier.Items.Single(m => m.Product.Name == "Стандартный сыр");

            //определяем нужную стоимость блюда
            var expectedCostOfNewSizeOrderItem = GetVegetarianPizzaPrice(newSizeName);
            //создаём новый сет
            var session = operationService.CreateEditSession();
            // The item is always created at the medium size, so each test case changes it from
            // medium to the size named in the test case.
            var newCompoundOrderItem = session.AddOrderCompoundItem(product, order, orderGuest, halfPizzaSize);
            session.AddPrimaryComponent(product, order, newCompoundOrderItem);
            session.AddSecondaryComponent(product, order, newCompoundOrderItem);
            //добавляем модификаторы
            session.AddOrderModifierItem(1, doughCompoundModifierItem.Product, doughCompoundModifier.ProductGroup,
                order, newCompoundOrderItem);
            session.AddOrderModifierItem(1, cheeseCompoundModifierItem.Product, cheeseCompoundModifier.ProductGroup,
                order, newCompoundOrderItem);

            // The session is submitted before the size change, because ChangeOrderCookingItemSize
            // is a separate service call that acts on the saved item and a reloaded order.
            var changes = operationService.SubmitChanges(adminCredentials, session);

            //изменяем размер
            operationService.ChangeOrderCookingItemSize(newCompoundOrderItemSize, changes.Get(newCompoundOrderItem), operationService.GetOrderById(order.Id), adminCredentials);
            // Only the Id of this saved item is used afterwards, to find it again in freshly
            // loaded orders.
            var compoundItem = changes.Get(newCompoundOrderItem);
            #endregion

            #region Проверка

            // The order is reloaded by id for each check, so the assertions read the stored state
            // after the size change.
            Assert.AreEqual(newCompoundOrderItemSize, operationService.GetOrderById(order.Id).Items
                .Single(p => p.Id == compoundItem.Id).Size);
            // Only the two component costs are summed and compared with GetVegetarianPizzaPrice
            // for the new size, leaving the modifier costs out. If the found item is not an
            // IOrderCompoundItem, the as cast gives null and the check throws
            // NullReferenceException.
            Assert.AreEqual(expectedCostOfNewSizeOrderItem, (operationService.GetOrderById(order.Id).Items
                .Single(p => p.Id == compoundItem.Id) as IOrderCompoundItem).PrimaryComponent.Cost +
                (operationService.GetOrderById(order.Id).Items
                .Single(p => p.Id == compoundItem.Id) as IOrderCompoundItem).SecondaryComponent.Cost);

            #endregion
        }

        #endregion

    }
}
