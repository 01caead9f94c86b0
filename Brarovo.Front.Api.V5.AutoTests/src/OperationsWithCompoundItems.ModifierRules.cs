/*
 * Exercises modifier rules for compound order items against a live environment. Each test creates
 * an order with one guest, looks up the same compound product by an environment-specific id and
 * picks a scale size by name. It then builds an edit session that adds the compound item and its
 * primary component before attaching modifiers. Common modifiers belong on the compound item and
 * splittable ones on the primary component: the first two tests swap these targets and expect
 * EntityNotFoundException. The next two expect ConstraintViolationException, and the last submits
 * template defaults and checks the saved cost and amounts.
 */
using System.Linq;

using NUnit.Framework;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Editors;
using Brarovo.Front.Api.V5.Exceptions;

namespace Brarovo.Front.Api.V5.AutoTests.Operations {
    public sealed partial class OperationsWithCompoundItems : Brarovo.Framework.Testing.TestFixtureBase {
        /// <summary>
        /// Attaches a common group modifier to the primary component instead of the compound item,
        /// and expects the submit to be rejected with EntityNotFoundException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void AddCompoundOrderItem_CoommonModifierInsteadOfSplittable()
        {
            // The new order goes into the fixture's order field, which every test in this file
            // reassigns before using it.
            order = CreateOrder();

            // Single throws unless the new order has exactly one guest, so any other setup fails
            // here rather than at submit.
            var targetGuest = order.Guests.Single();
            var compoundProduct = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundTemplate = compoundProduct.Template;

            // The scale size is picked by its name; Single throws if the scale has no size with
            // that name or more than one.
            var compoundScaleSize = operationService.GetProductScaleSizes(compoundTemplate.Scale).Single(s
                => s.Name == "Средняя");

            // The group is chosen by the name of its product group and then one item by product
            // name; a missing or repeated name makes Single throw before the session is built.
            var modifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundTemplate)
                .Single(m => m.ProductGroup.Name == "Тесто");
            var modifier = modifierGroup.Items.Single(m => m.Product.Name == "Тонкое");

            // AddPrimaryComponent takes the compound returned by AddOrderCompoundItem, and the
            // modifier call takes the component, so these calls must run in this order.
            var editSession = operationService.CreateEditSession();
            var compound = editSession.AddOrderCompoundItem(compoundProduct, order, targetGuest, compoundScaleSize);
            var component = editSession.AddPrimaryComponent(compoundProduct, order, compound);

            // The component is the wrong target for a common modifier, but nothing reaches the
            // service until SubmitChanges, so the error only appears there.
            editSession.AddOrderModifierItem(1, modifier.Product, modifierGroup.ProductGroup, order, component);

            // NUnit's Assert.Throws passes only when exactly EntityNotFoundException is thrown,
            // not a derived type, and fails if the submit succeeds.
            Assert.Throws<EntityNotFoundException>(() => operationService.SubmitChanges(adminCredentials, editSession));
        }

        /// <summary>
        /// Mirror of the previous test: a splittable simple modifier is attached to the compound
        /// item instead of the primary component, and EntityNotFoundException is expected.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void AddCompoundOrderItem_SplittableModifierInsteadOfCommon()
        {
            order = CreateOrder();

            var targetGuest = order.Guests.Single();
            var compoundProduct = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundTemplate = compoundProduct.Template;

            var compoundScaleSize = operationService.GetProductScaleSizes(compoundTemplate.Scale).Single(s
                => s.Name == "Средняя");

            var modifier = operationService.GetSplittableSimpleModifiersByCompoundItemTemplate(compoundTemplate)
                .Single(m => m.Product.Name == "Бумажная салфетка");

            var editSession = operationService.CreateEditSession();
            var compound = editSession.AddOrderCompoundItem(compoundProduct, order, targetGuest, compoundScaleSize);
            // The primary component is still added, though not used again, so the modifier
            // placement is the only thing wrong with the session.
            var _ = editSession.AddPrimaryComponent(compoundProduct, order, compound);

            // Named arguments skip the product group, as a simple modifier has none; compoundItem
            // is given the compound, the wrong target for a splittable modifier.
            editSession.AddOrderModifierItem(1, modifier.Product, order: order, compoundItem: compound);

            Assert.Throws<EntityNotFoundException>(() => operationService.SubmitChanges(adminCredentials, editSession));
        }

        /// <summary>
        /// Submits a compound item with only its primary component and no modifiers at all, and
        /// expects ConstraintViolationException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void AddCompoundOrderItemWithoutRequiredModifiers()
        {
            order = CreateOrder();

            var targetGuest = order.Guests.Single();
            var compoundProduct = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundTemplate = compoundProduct.Template;

            var compoundScaleSize = operationService.GetProductScaleSizes(compoundTemplate.Scale).Single(s
                => s.Name == "Средняя");

            var editSession = operationService.CreateEditSession();
            var compound = editSession.AddOrderCompoundItem(compoundProduct, order, targetGuest, compoundScaleSize);
            var _ = editSession.AddPrimaryComponent(compoundProduct, order, compound);

            Assert.Throws<ConstraintViolationException>(() => operationService.SubmitChanges(adminCredentials, editSession));
        }

        /// <summary>
        /// Puts one item from each of two common groups plus 4 of a common simple modifier on the
        /// compound item, and expects ConstraintViolationException; the test name ties the failure
        /// to a modifier amount above the allowed maximum.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void AddCompoundOrderItem_ModifiersAmountIsMoreThanMax()
        {
            order = CreateOrder();

            var targetGuest = order.Guests.Single();
            var compoundProduct = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundTemplate = compoundProduct.Template;


            var compoundScaleSize = operationService.GetProductScaleSizes(compoundTemplate.Scale).Single(s
                => s.Name == "Средняя");

            var modifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundTemplate)
                .Single(m => m.ProductGroup.Name == "Тесто");
            var modifier = modifierGroup.Items.Single(m => m.Product.Name == "Тонкое");

            var modifierGroup2 = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundTemplate)
                .Single(m => m.ProductGroup.Name == "Сыр");
            var modifier2 = modifierGroup2.Items.Single(m => m.Product.Name == "Стандартный сыр");

            var modifier3 = operationService.GetCommonSimpleModifiersByCompoundItemTemplate(compoundTemplate)
                .Single(m => m.Product.Name == "модификатор из бара");

            var editSession = operationService.CreateEditSession();
            var compound = editSession.AddOrderCompoundItem(compoundProduct, order, targetGuest, compoundScaleSize);
            var component = editSession.AddPrimaryComponent(compoundProduct, order, compound);

            editSession.AddOrderModifierItem(1, modifier.Product, modifierGroup.ProductGroup, order, compound);

            editSession.AddOrderModifierItem(1, modifier2.Product, modifierGroup2.ProductGroup, order, compound);

            // The simple modifier is added with amount 4, against amount 1 for each group item
            // above.
            editSession.AddOrderModifierItem(4, modifier3.Product, order: order, compoundItem: compound);

            Assert.Throws<ConstraintViolationException>(() => operationService.SubmitChanges(adminCredentials, editSession));
        }

        /// <summary>
        /// Builds the compound item from the template's default modifiers and checks that the
        /// submit succeeds, then checks the saved cost and the amount of each modifier.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void AddCompoundOrderItemWithDefaultModifiers()
        {
            order = CreateOrder();

            var targetGuest = order.Guests.Single();
            var compoundProduct = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundTemplate = compoundProduct.Template;

            var compoundScaleSize = operationService.GetProductScaleSizes(compoundTemplate.Scale).Single(s
                => s.Name == "Средняя");

            var editSession = operationService.CreateEditSession();

            var compound = editSession.AddOrderCompoundItem(compoundProduct, order, targetGuest, compoundScaleSize);

            var component = editSession.AddPrimaryComponent(compoundProduct, order, compound);

            // The templated modifier parameters are loaded once for the product and passed to
            // every GetDefaultModifierAmount call, along with the item's group, product and
            // DefaultAmount.
            var allModifierParams = operationService.GetTemplatedModifiersParamsByProduct(compoundProduct);

            // Add common group modifiers
            foreach (var groupModifier in compoundTemplate.GetCommonGroupModifiers(operationService))
            {
                foreach (var childmodifier in groupModifier.Items)
                {
                    int modifierAmount = GetDefaultModifierAmount(
                        allModifierParams,
                        groupModifier.ProductGroup,
                        childmodifier.Product,
                        childmodifier.DefaultAmount);
                    // Only positive amounts are added; a default of 0 leaves the modifier out
                    // instead of adding it with amount 0.
                    if (modifierAmount > 0)
                    {
                        editSession.AddOrderModifierItem(
                            modifierAmount,
                            childmodifier.Product,
                            groupModifier.ProductGroup,
                            order,
                            compound);
                    }
                }
            }

            // Common simple modifiers have no group, so null is passed as the group and the
            // named-argument call attaches them to the compound item.
            foreach (var simpleModifier in compoundTemplate.GetCommonSimpleModifiers(operationService))
            {
                int modifierAmount = GetDefaultModifierAmount(
                    allModifierParams,
                    null,
                    simpleModifier.Product,
                    simpleModifier.DefaultAmount);
                if (modifierAmount > 0)
                {
                    editSession.AddOrderModifierItem(
                        modifierAmount,
                        simpleModifier.Product,
                        order: order,
                        compoundItem: compound);
                }
            }

            // Add splittable group modifiers
            foreach (var groupModifier in compoundTemplate.GetSplittableGroupModifiers(operationService))
            {
                foreach (var childmodifier in groupModifier.Items)
                {
                    int modifierAmount = GetDefaultModifierAmount(
                        allModifierParams,
                        groupModifier.ProductGroup,
                        childmodifier.Product,
                        childmodifier.DefaultAmount);
                    if (modifierAmount > 0)
                    {
                        // Splittable modifiers target the component, not the compound; the second
                        // test shows the service rejects the opposite placement.
                        editSession.AddOrderModifierItem(
                            modifierAmount,
                            childmodifier.Product,
                            groupModifier.ProductGroup,
                            order,
                            component);
                    }
                }
            }

            // Splittable simple modifiers follow the same rule: null group, attached to the
            // component.
            foreach (var simpleModifier in compoundTemplate.GetSplittableSimpleModifiers(operationService))
            {
                int modifierAmount = GetDefaultModifierAmount(
                    allModifierParams,
                    null,
                    simpleModifier.Product,
                    simpleModifier.DefaultAmount);
                if (modifierAmount > 0)
                {
                    editSession.AddOrderModifierItem(
                        modifierAmount,
                        simpleModifier.Product,
                        order: order,
                        compoundItem: component);
                }
            }


            // SubmitChanges returns the saved entities; Get maps a session-side object such as
            // component or compound to its submitted counterpart for the checks below.
            var submittedEntities = operationService.SubmitChanges(adminCredentials, editSession);

            // Check cost
            Assert.AreEqual(compoundProduct, submittedEntities.Get(component).Product);
            // The primary component is expected to cost 240 with the defaults applied, so a change
            // to prices or default amounts in the environment changes this figure.
            Assert.AreEqual(240m, submittedEntities.Get(component).Cost);

            // Assert modifiers
            Assert.NotNull(submittedEntities.Get(compound).CommonModifiers.Single(m => m.Product.Name == "Тонкое"));
            // Single already throws unless exactly one common modifier has this name, so the
            // NotNull line checks presence and the Amount line checks quantity; both common
            // defaults are expected with amount 1.
            Assert.AreEqual(1, submittedEntities.Get(compound).CommonModifiers.Single(m => m.Product.Name == "Тонкое").Amount);
            Assert.NotNull(submittedEntities.Get(compound).CommonModifiers.Single(m => m.Product.Name == "Двойной сыр"));
            Assert.AreEqual(1, submittedEntities.Get(compound).CommonModifiers.Single(m => m.Product.Name == "Двойной сыр").Amount);

            // The component holds the splittable defaults; each must appear exactly once, and all
            // have amount 1 except the last.
            Assert.NotNull(submittedEntities.Get(component).Modifiers.Single(m => m.Product.Name == "Лук"));
            Assert.AreEqual(1, submittedEntities.Get(component).Modifiers.Single(m => m.Product.Name == "Лук").Amount);
            Assert.NotNull(submittedEntities.Get(component).Modifiers.Single(m => m.Product.Name == "Маслины"));
            Assert.AreEqual(1, submittedEntities.Get(component).Modifiers.Single(m => m.Product.Name == "Маслины").Amount);
            Assert.NotNull(submittedEntities.Get(component).Modifiers.Single(m => m.Product.Name == "Перец болгарский"));
            Assert.AreEqual(1, submittedEntities.Get(component).Modifiers.Single(m => m.Product.Name == "Перец болгарский").Amount);
            Assert.NotNull(submittedEntities.Get(component).Modifiers.Single(m => m.Product.Name == "Помидоры"));
            // The one product expected with amount 2, so its resolved default amount must be 2
            // rather than 1.
            Assert.AreEqual(2, submittedEntities.Get(component).Modifiers.Single(m => m.Product.Name == "Помидоры").Amount);
        }
    }
}
