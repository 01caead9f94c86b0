// Front stand-in: the seeded environment, continued: what the comments, modifiers and compound items fixtures expect.
using System;
using System.Linq;

namespace Brarovo.Front.Model
{
    public sealed partial class Restaurant
    {
        private static readonly Guid SandwichId = new Guid("57CDBCE4-BEF0-4D4B-8741-5C152D321DB7");
        private static readonly Guid BaguetteId = new Guid("A8A4ECB2-E92D-4309-B67C-A3E04D08C630");
        private static readonly Guid HamburgerId = new Guid("EE6E0678-F316-4D68-AF84-9278F20D696B");
        private static readonly Guid CheeseburgerId = new Guid("594AFAA1-56C6-4AC6-8C56-35D26666CAB6");
        private static readonly Guid MashedPotatoesId = new Guid("9C01C5F0-3A7A-4172-B576-E26F8C13AA86");
        private static readonly Guid MayonnaiseId = new Guid("04B9FB02-5758-4FA8-8EB9-2DBF12B60184");
        private static readonly Guid KetchupId = new Guid("6525AB17-C46D-442F-B027-7C02FD540FAC");
        private static readonly Guid ContainerId = new Guid("31193748-1A2A-4E16-B865-EB0E9E297679");
        private static readonly Guid ToppingsGroupId = new Guid("718A8093-4985-4985-9339-00CAA9CAB7EB");

        private void SeedModifiers()
        {
            // The banquet hall (tables 101 and 102) takes no comments on items.
            Sections.Single(section => section.Name == "Банкетный зал").AllowsComments = false;

            // The sauces are modifiers of the group "Модификаторы" too.
            var toppings = ProductGroup(ToppingsGroupId);
            foreach (var sauce in new[] { MayonnaiseId, KetchupId })
            {
                Product(sauce).GroupId = toppings.Id;
                toppings.ProductIds.Add(sauce);
            }

            // A sandwich (70) takes a sauce per piece: with mayonnaise (10) one piece costs 80 whatever the amount.
            var sandwich = Product(SandwichId);
            sandwich.Price = 70;
            sandwich.Modifiers = new ModifierScheme();
            sandwich.Modifiers.SimpleModifiers.Add(Simple(MayonnaiseId, 0, 5, perUnit: true));
            sandwich.Modifiers.SimpleModifiers.Add(Simple(KetchupId, 0, 5, perUnit: true));

            // Mashed potatoes take sauce containers, counted for the whole item.
            var potatoes = Product(MashedPotatoesId);
            potatoes.Modifiers = new ModifierScheme();
            potatoes.Modifiers.SimpleModifiers.Add(Simple(ContainerId, 0, 5, perUnit: false));

            // A hamburger comes with exactly one mayonnaise per piece.
            var hamburger = Product(HamburgerId);
            hamburger.Modifiers = new ModifierScheme();
            hamburger.Modifiers.SimpleModifiers.Add(Simple(MayonnaiseId, 1, 1, perUnit: true, defaultAmount: 1));

            // A cheeseburger takes sauces from the group "Модификаторы": the group is not limited, mayonnaise is (1).
            var cheeseburger = Product(CheeseburgerId);
            cheeseburger.Modifiers = new ModifierScheme();
            cheeseburger.Modifiers.GroupModifiers.Add(new ModifierGroupRule
            {
                GroupId = toppings.Id,
                MaxAmount = (int)MaxAmount - 1,
                Children = { Child(toppings.Id, MayonnaiseId, 1), Child(toppings.Id, KetchupId, 5) },
            });

            // A baguette takes sauces from the group "Модификаторы", per piece, up to ten of each.
            var baguette = Product(BaguetteId);
            baguette.Modifiers = new ModifierScheme();
            baguette.Modifiers.GroupModifiers.Add(new ModifierGroupRule
            {
                GroupId = toppings.Id,
                MaxAmount = 20,
                Children = { Child(toppings.Id, MayonnaiseId, 10, perUnit: true), Child(toppings.Id, KetchupId, 10, perUnit: true) },
            });

            SeedCompounds();
        }

        private static readonly Guid VegetarianPizzaId = new Guid("DCDAAF54-8A3E-4B8A-A984-87555D26D715");
        private static readonly Guid MeatPizzaId = new Guid("9A332764-D27D-45F7-90D6-D9EC6C34F4A2");
        private static readonly Guid PastryGroupId = new Guid("17D75336-5402-4A13-AAE1-509FF00F84F2");
        private static readonly Guid CheeseGroupId = new Guid("658A005D-C3FB-445B-AB0C-E346B80535DF");
        private static readonly Guid ModifierFromBarSectionId = new Guid("6FF96086-D307-4163-B043-5B1625BF4D33");
        private static readonly Guid PaperNapkinId = new Guid("FA08A989-9C5A-4B37-BF72-316C8DBE5604");
        private static readonly Guid LargeCoffeeId = new Guid("F250CA67-4708-4BB2-8AC9-298F27A59E8D");

        /// <summary>The pizzas' template: dough and cheese for the whole pizza (one of each required), toppings and sauces
        /// for each half, a bar or a kitchen modifier for the whole pizza, napkins for each half.</summary>
        private void SeedCompounds()
        {
            var kitchenModifier = Modifier(null, "модификатор из кухни", 30);
            var pizzaScale = Scales.Single(scale => scale.Name == "Размер пиццы");
            Func<string, Guid> size = name => pizzaScale.Sizes.Single(s => s.Name == name).Id;
            // The pizza scale has a size that no pizza has a price for.
            pizzaScale.Sizes.Add(new ProductSize { Id = Guid.NewGuid(), Name = "Маленькая" });
            Func<string, Guid> named = name => Products.Values.Single(p => p.Name == name).Id;
            foreach (var pizzaId in new[] { VegetarianPizzaId, MeatPizzaId })
            {
                var scheme = new ModifierScheme();
                scheme.GroupModifiers.Add(new ModifierGroupRule
                {
                    GroupId = PastryGroupId,
                    MinAmount = 1,
                    MaxAmount = 1,
                    Children = { Child(PastryGroupId, named("Тонкое"), 1, perUnit: true, defaultAmount: 1), Child(PastryGroupId, named("Толстое"), 1, perUnit: true) },
                });
                scheme.GroupModifiers.Add(new ModifierGroupRule
                {
                    GroupId = CheeseGroupId,
                    MinAmount = 1,
                    MaxAmount = 1,
                    Children = { Child(CheeseGroupId, named("Стандартный сыр"), 1, perUnit: true), Child(CheeseGroupId, named("Двойной сыр"), 1, perUnit: true, defaultAmount: 1) },
                });
                // The bar modifier costs more on a bigger pizza.
                var barModifier = Simple(ModifierFromBarSectionId, 0, 2, perUnit: true);
                barModifier.SizePrices[size("Малая")] = 15;
                barModifier.SizePrices[size("Средняя")] = 20;
                barModifier.SizePrices[size("Большая")] = 25;
                scheme.SimpleModifiers.Add(barModifier);
                scheme.SimpleModifiers.Add(Simple(kitchenModifier.Id, 0, 3, perUnit: true));
                var toppings = new ModifierGroupRule { GroupId = ToppingsGroupId, MaxAmount = 10, IsSplittable = true };
                foreach (var topping in new[] { "Лук", "Маслины", "Перец болгарский" })
                    toppings.Children.Add(Child(ToppingsGroupId, named(topping), 3, perUnit: true, defaultAmount: 1));
                toppings.Children.Add(Child(ToppingsGroupId, named("Помидоры"), 3, perUnit: true, defaultAmount: 2));
                toppings.Children.Add(Child(ToppingsGroupId, MayonnaiseId, 3, perUnit: true));
                toppings.Children.Add(Child(ToppingsGroupId, KetchupId, 3, perUnit: true));
                scheme.GroupModifiers.Add(toppings);
                // Napkins for a half are counted for the whole item, at the pizza price of a napkin pack.
                var napkins = Simple(PaperNapkinId, 0, 3, perUnit: false, splittable: true);
                napkins.Price = 6;
                scheme.SimpleModifiers.Add(napkins);
                Product(pizzaId).Modifiers = scheme;
            }

            var coffeeScale = new ProductScale { Id = Guid.NewGuid(), Name = "Размер кофе" };
            coffeeScale.Sizes.Add(new ProductSize { Id = Guid.NewGuid(), Name = "Маленький" });
            coffeeScale.Sizes.Add(new ProductSize { Id = Guid.NewGuid(), Name = "Средний", IsDefault = true });
            coffeeScale.Sizes.Add(new ProductSize { Id = LargeCoffeeId, Name = "Большой" });
            Scales.Add(coffeeScale);
        }

        private static ModifierRule Simple(Guid productId, int min, int max, bool perUnit, int defaultAmount = 0, bool splittable = false)
        {
            return new ModifierRule { ProductId = productId, MinAmount = min, MaxAmount = max, DefaultAmount = defaultAmount, DependsOnItemAmount = perUnit, IsSplittable = splittable };
        }

        private static ModifierRule Child(Guid groupId, Guid productId, int max, bool perUnit = false, int min = 0, int defaultAmount = 0)
        {
            return new ModifierRule { GroupId = groupId, ProductId = productId, MinAmount = min, MaxAmount = max, DefaultAmount = defaultAmount, DependsOnItemAmount = perUnit };
        }
    }
}
