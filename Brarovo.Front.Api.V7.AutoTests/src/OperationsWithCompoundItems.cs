// ReSharper disable InconsistentNaming
namespace Brarovo.Front.Api.V7.AutoTests.Operations
{
    using System.Linq;
    using NUnit.Framework;
    using Brarovo.Front.Api.Data.Security;
    using Brarovo.Front.Api.Data.Assortment;
    using Brarovo.Front.Api.Data.Common;
    using Brarovo.Front.Api.Data.Orders;
    using Brarovo.Front.Api.Exceptions;
    using Brarovo.Front.Api.Editors;
    using Brarovo.Framework.Testing;

    [TestFixture]
    public sealed partial class OperationsWithCompoundItems : TestFixtureBase
    {
        private const int QUANTITY = 1;

        // массивы предопределены для избежания ошибки округления десятичных чисел при сложении
        private static readonly decimal[] CorrectProductAmounts = new decimal[] { 3, 3, 2 };
        /// <summary>
        /// The existing comment notes that these arrays are fixed to avoid rounding error; for
        /// reference, the entries of CorrectProductAmounts sum to 8 and those of
        /// WrongProductAmounts sum to 11.
        /// </summary>
        private static readonly decimal[] WrongProductAmounts = new decimal[] { 3, 3, 3, 2 };
        private static readonly string[] CompoundOrderItemSizes = new[] { "Маленькая", "Средняя", "Большая" };
        private static readonly OrderItemCourse[] Courses =
            {
                OrderItemCourse.First_1,
                OrderItemCourse.Second_2,
                OrderItemCourse.Third_3
            };

        /// <summary>
        /// Credentials obtained in SetUp; every SubmitChanges call in these tests passes them, so
        /// submission runs under the account resolved from that PIN.
        /// </summary>
        private ICredentials adminCredentials;
        /// <summary>
        /// Overwritten at the start of each test with a fresh result of CreateOrder, so tests do
        /// not share order contents through this field.
        /// </summary>
        private IOrder order;

        /// <summary>
        /// Re-authenticates by PIN on each SetUp call and stores the result in adminCredentials for
        /// the submissions that follow.
        /// </summary>
        protected override void SetUp()
        {
            this.adminCredentials = PluginContext.Operations.AuthenticateByPin("777");
        }

        /// <summary>
        /// Happy path: one compound item with only a primary component and two group modifiers,
        /// checking the guest, the component product and that the component cost equals the catalog
        /// price at the chosen size.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void AddCompoundOrderItem()
        {
            // Добавление одного составного блюда.
            this.order = this.CreateOrder();
            // Single throws unless the new order has exactly one guest, so the test relies on
            // CreateOrder producing one guest.
            var guestItem = this.order.Guests.Single();

            // The product id comes from EnvironmentSpecificValues, and the group, modifier and
            // size names below must exist in that environment, which is why these tests carry the
            // EnvironmentSpecific category.
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            // The cast throws InvalidCastException if the product's template is not a compound
            // template; the scale and modifier lists below are read from it.
            var template = (ICompoundItemTemplate)product.Template;

            // Each Single lookup by name fails the test with InvalidOperationException if the
            // environment has zero or several matching entries.
            var compoundOrderItemSize = PluginContext.Operations
                .GetProductScaleSizes(template.Scale)
                .Single(s => s.Name == "Средняя");

            // Modifiers are taken for the order's price category, so the same product can yield
            // different modifier sets for orders in other categories.
            var primaryGroupModifier =
                template.GetCommonGroupModifiers(this.order.PriceCategory).Single(m => m.ProductGroup.Name == "Тесто");
            var primaryChildModifier = primaryGroupModifier.Items.Single(m => m.Product.Name == "Тонкое");

            var secondaryGroupModifier =
                template.GetCommonGroupModifiers(this.order.PriceCategory).Single(m => m.ProductGroup.Name == "Сыр");
            var secondaryChildModifier = secondaryGroupModifier.Items.Single(m => m.Product.Name == "Стандартный сыр");

            // Reference price of the product at the selected size for today's date, with null as
            // the third argument; it is compared with the submitted component cost at the end.
            var priceOfCompoundItem = PluginContext.Operations.GetPrice(
                product,
                compoundOrderItemSize,
                null,
                System.DateTime.Today);

            // Additions are only collected in the session; nothing reaches the order until
            // SubmitChanges, which is also where validation errors surface in the later tests.
            var editSession = PluginContext.Operations.CreateEditSession();
            var compoundItem = editSession.AddOrderCompoundItem(
                product,
                this.order,
                guestItem,
                compoundOrderItemSize,
                OrderItemCourse.Last);
            // The primary component reuses the compound item's own product; with a single
            // component it is expected to carry the full price.
            var component = editSession.AddPrimaryComponent(product, this.order, compoundItem);

            // Both group modifiers attach to the compound item itself, not to the component, each
            // with QUANTITY units.
            editSession.AddOrderModifierItem(
                QUANTITY,
                primaryChildModifier.Product,
                primaryGroupModifier.ProductGroup,
                this.order,
                compoundItem);
            editSession.AddOrderModifierItem(
                QUANTITY,
                secondaryChildModifier.Product,
                secondaryGroupModifier.ProductGroup,
                this.order,
                compoundItem);

            // The returned set maps the session-side handles (compoundItem, component) to the
            // stored entities via Get, which is how the assertions read the results.
            var submittedEntities = PluginContext.Operations.SubmitChanges(this.adminCredentials, editSession);

            Assert.AreEqual(guestItem, submittedEntities.Get(compoundItem).Guest);
            Assert.AreEqual(product, submittedEntities.Get(component).Product);
            // With one component and no priced modifiers, the component cost must equal the size
            // price exactly; decimal comparison has no tolerance.
            Assert.AreEqual(priceOfCompoundItem, submittedEntities.Get(component).Cost);
        }

        /// <summary>
        /// Two components plus common and splittable modifiers, with the summed cost of all
        /// submitted items compared to a hand-built expectation.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void AddCompoundOrderItemWithTwoComponents()
        {
            // Добавление одного составного блюда c несколькими компонентами.
            this.order = this.CreateOrder();
            var guestItem = this.order.Guests.Single();

            var vegetarianProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var meatProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MeatPizzaId);
            // The template is taken from the vegetarian product only; sizes and modifier lists for
            // the meat component come from the same template.
            var template = (ICompoundItemTemplate)vegetarianProduct.Template;

            var compoundOrderItemSize = PluginContext.Operations
                .GetProductScaleSizes(template.Scale)
                .Single(s => s.Name == "Большая");

            var primaryGroupModifier = template.GetCommonGroupModifiers(this.order.PriceCategory)
                .Single(m => m.ProductGroup.Name == "Тесто");
            var primaryChildModifier = primaryGroupModifier.Items.Single(m => m.Product.Name == "Тонкое");

            var secondaryGroupModifier = template.GetCommonGroupModifiers(this.order.PriceCategory)
                .Single(m => m.ProductGroup.Name == "Сыр");
            var secondaryChildModifier = secondaryGroupModifier.Items.Single(m => m.Product.Name == "Стандартный сыр");
            // Splittable lists are fetched separately from common ones; the test later attaches
            // splittable modifiers to a single component, while the common ones are attached to
            // the compound item.
            var primarySplittableGroupModifier = template.GetSplittableGroupModifiers(this.order.PriceCategory)
                .Single(m => m.ProductGroup.Name == "Модификаторы");
            var primarySplittableChildModifier =
                primarySplittableGroupModifier.Items.Single(m => m.Product.Name == "Мод. Майонез");

            var primarySimpleModifier = template.GetCommonSimpleModifiers(this.order.PriceCategory)
                .Single(m => m.Product.Name == "модификатор из бара");
            var primarySplittableSimpleModifier = template.GetSplittableSimpleModifiers(this.order.PriceCategory)
                .Single(m => m.Product.Name == "Бумажная салфетка");

            var priceOfCompoundItem = PluginContext.Operations.GetPrice(
                vegetarianProduct,
                compoundOrderItemSize,
                null,
                System.DateTime.Today);
            var priceOfMeatProduct = PluginContext.Operations.GetPrice(
                meatProduct,
                compoundOrderItemSize,
                null,
                System.DateTime.Today);
            // Modifier prices are looked up at the compound item's size, the same as the pizzas.
            var priceOfChildModifier = PluginContext.Operations.GetPrice(
                primarySplittableChildModifier.Product,
                compoundOrderItemSize,
                null,
                System.DateTime.Today);
            var priceOfSimpleModifier = PluginContext.Operations.GetPrice(
                primarySimpleModifier.Product,
                compoundOrderItemSize,
                null,
                System.DateTime.Today);
            var priceOfSplittableSimpleModifier = PluginContext.Operations.GetPrice(
                primarySplittableSimpleModifier.Product,
                compoundOrderItemSize,
                null,
                System.DateTime.Today);
            // Components and the splittable group modifier contribute half their price, plus half
            // of the simple modifier, plus two and three full prices of the simple and splittable
            // simple modifiers. Example with prices 400, 500, 40, 10 and 6: 200 + 250 + 20 + 5 +
            // 20 + 18 = 513. The multipliers 2 and 3 are fixed here, while the quantities added
            // below use MaximumAmount from the environment.
            var expectedCost = priceOfCompoundItem / 2 + priceOfMeatProduct / 2 + priceOfChildModifier / 2
                               + priceOfSimpleModifier / 2 + (priceOfSimpleModifier * 2)
                               + (priceOfSplittableSimpleModifier * 3);
            var editSession = PluginContext.Operations.CreateEditSession();

            var compoundItem = editSession.AddOrderCompoundItem(
                vegetarianProduct,
                this.order,
                guestItem,
                compoundOrderItemSize,
                OrderItemCourse.Last);
            var primaryComponent = editSession.AddPrimaryComponent(vegetarianProduct, this.order, compoundItem);
            // The meat product becomes the secondary component of the same compound item, so both
            // halves share one size.
            var secondaryComponent = editSession.AddSecondaryComponent(meatProduct, this.order, compoundItem);

            var modifierFromComponent = editSession.AddOrderModifierItem(
                QUANTITY,
                primaryChildModifier.Product,
                primaryGroupModifier.ProductGroup,
                this.order,
                compoundItem);
            var modifierOfSecondComponent = editSession.AddOrderModifierItem(
                QUANTITY,
                secondaryChildModifier.Product,
                secondaryGroupModifier.ProductGroup,
                this.order,
                compoundItem);
            // This splittable group modifier targets secondaryComponent rather than the compound
            // item.
            var splittableModifierOfSecondComponent = editSession.AddOrderModifierItem(
                QUANTITY,
                primarySplittableChildModifier.Product,
                primarySplittableGroupModifier.ProductGroup,
                this.order,
                secondaryComponent);

            // Simple modifiers have no group, so null is passed for it; quantity is the modifier's
            // MaximumAmount.
            var simpleModifierOfCompoundItem = editSession.AddOrderModifierItem(
                primarySimpleModifier.MaximumAmount,
                primarySimpleModifier.Product,
                null,
                this.order,
                compoundItem);
            // The splittable simple modifier targets primaryComponent, so each component carries
            // one splittable modifier.
            var splittableSimpleModifierOfComponent = editSession.AddOrderModifierItem(
                primarySplittableSimpleModifier.MaximumAmount,
                primarySplittableSimpleModifier.Product,
                null,
                this.order,
                primaryComponent);

            var submittedEntities = PluginContext.Operations.SubmitChanges(this.adminCredentials, editSession);

            Assert.AreEqual(guestItem, submittedEntities.Get(compoundItem).Guest);
            Assert.AreEqual(vegetarianProduct, submittedEntities.Get(primaryComponent).Product);
            Assert.AreEqual(meatProduct, submittedEntities.Get(secondaryComponent).Product);
            // Sums all seven submitted costs, including the two group modifiers on the compound
            // item, so those are expected to contribute nothing beyond the terms of expectedCost.
            Assert.AreEqual(
                expectedCost,
                submittedEntities.Get(primaryComponent).Cost + submittedEntities.Get(secondaryComponent).Cost
                + submittedEntities.Get(modifierFromComponent).Cost
                + submittedEntities.Get(modifierOfSecondComponent).Cost
                + submittedEntities.Get(splittableModifierOfSecondComponent).Cost
                + submittedEntities.Get(simpleModifierOfCompoundItem).Cost
                + submittedEntities.Get(splittableSimpleModifierOfComponent).Cost);
        }

        /// <summary>
        /// A compound item with no components at all must be rejected on submit.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void AddCompoundOrderItemWithoutComponents()
        {
            // Не добавлен ни один компонент, ошибка
            this.order = this.CreateOrder();
            var guestItem = this.order.Guests.Single();

            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var template = (ICompoundItemTemplate)product.Template;
            var compoundOrderItemSize = PluginContext.Operations
                .GetProductScaleSizes(template.Scale)
                .Single(s => s.Name == "Средняя");
            var editSession = PluginContext.Operations.CreateEditSession();

            // The compound item is added without components; the session accepts it and the
            // failure is only expected at SubmitChanges.
            editSession.AddOrderCompoundItem(
                product,
                this.order,
                guestItem,
                compoundOrderItemSize,
                OrderItemCourse.Last);

            // The lambda defers SubmitChanges so Assert.Throws can catch the
            // ConstraintViolationException it raises.
            Assert.Throws<ConstraintViolationException>(() => PluginContext.Operations.SubmitChanges(this.adminCredentials, editSession));
        }

        /// <summary>
        /// A compound item holding only a secondary component must be rejected: a primary component
        /// is required.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void AddCompoundOrderItemWithoutPrimaryComponent()
        {
            // Нужно добавлять именно основной, ошибка
            this.order = this.CreateOrder();
            var guestItem = this.order.Guests.Single();

            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var template = (ICompoundItemTemplate)product.Template;
            var compoundOrderItemSize = PluginContext.Operations
                .GetProductScaleSizes(template.Scale)
                .Single(s => s.Name == "Средняя");
            var editSession = PluginContext.Operations.CreateEditSession();

            var compoundItem = editSession.AddOrderCompoundItem(
                product,
                this.order,
                guestItem,
                compoundOrderItemSize,
                OrderItemCourse.Last);
            // The secondary component uses the same product; the constraint concerns the missing
            // primary, not the product choice.
            editSession.AddSecondaryComponent(product, this.order, compoundItem);

            Assert.Throws<ConstraintViolationException>(() => PluginContext.Operations.SubmitChanges(this.adminCredentials, editSession));
        }

        /// <summary>
        /// Adding two primary components to one compound item must be rejected on submit.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void AddCompoundOrderItemPrimaryComponentTwice()
        {
            // Добавление больше одного элемента составного блюда
            this.order = this.CreateOrder();
            var guestItem = this.order.Guests.Single();

            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var template = (ICompoundItemTemplate)product.Template;
            var compoundOrderItemSize = PluginContext.Operations
                .GetProductScaleSizes(template.Scale)
                .Single(s => s.Name == "Средняя");
            var editSession = PluginContext.Operations.CreateEditSession();

            var compoundItem = editSession.AddOrderCompoundItem(
                product,
                this.order,
                guestItem,
                compoundOrderItemSize,
                OrderItemCourse.Last);
            editSession.AddPrimaryComponent(product, this.order, compoundItem);
            // Second primary on the same compound item; each call succeeds in the session and the
            // duplicate is detected by SubmitChanges.
            editSession.AddPrimaryComponent(product, this.order, compoundItem);

            Assert.Throws<ConstraintViolationException>(() => PluginContext.Operations.SubmitChanges(this.adminCredentials, editSession));
        }

        /// <summary>
        /// Проверят корректность добавления модификатора созданного без группы.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void AddCompoundOrderItem_GroupModifierWithoutGroupName()
        {
            // The order and item are built as in AddCompoundOrderItem; only the group of the
            // modifier differs.
            this.order = this.CreateOrder();
            var guestItem = this.order.Guests.Single();

            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var template = (ICompoundItemTemplate)product.Template;
            var compoundOrderItemSize = PluginContext.Operations
                .GetProductScaleSizes(template.Scale)
                .Single(s => s.Name == "Средняя");
            // The child modifier belongs to this group, but the group is deliberately not passed
            // when the modifier is added below.
            var productGroupModifier = template.GetCommonGroupModifiers(this.order.PriceCategory)
                .Single(m => m.ProductGroup.Name == "Тесто");
            var childModifier = productGroupModifier.Items.Single(m => m.Product.Name == "Тонкое");
            // Same value as QUANTITY, held locally here.
            var quantity = 1;
            var editSession = PluginContext.Operations.CreateEditSession();

            var compoundItem = editSession.AddOrderCompoundItem(
                product,
                this.order,
                guestItem,
                compoundOrderItemSize,
                OrderItemCourse.Last);
            editSession.AddPrimaryComponent(product, this.order, compoundItem);
            // Passing null as the group for a child of a group modifier is expected to make
            // SubmitChanges fail.
            editSession.AddOrderModifierItem(
                quantity,
                childModifier.Product, 
                null,
                this.order,
                compoundItem);

            // Here the failure is EntityNotFoundException rather than
            // ConstraintViolationException, since a missing group is reported differently from a
            // component rule breach.
            Assert.Throws<EntityNotFoundException>(
                () => PluginContext.Operations.SubmitChanges(this.adminCredentials, editSession));
        }
    }
}
// ReSharper restore InconsistentNaming
