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

            // A hamburger comes with exactly one mayonnaise.
            var hamburger = Product(HamburgerId);
            hamburger.Modifiers = new ModifierScheme();
            hamburger.Modifiers.SimpleModifiers.Add(Simple(MayonnaiseId, 1, 1, perUnit: false, defaultAmount: 1));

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
