// Front stand-in: the environment the suites expect, with the ids, names, PINs and prices of EnvironmentSpecificValues
// and the names that the tests use inline.
using System;
using System.Linq;

namespace Brarovo.Front.Model
{
    public sealed partial class Restaurant
    {
        public static readonly Guid CommonOrderTypeId = new Guid("BBBEF4DC-5A02-7EA3-81D3-826F4E8BB3E0");

        private void Seed()
        {
            var all = Enum.GetValues(typeof(Right)).Cast<Right>().ToArray();
            SeedStreets();
            SeedClientsAndDeliveries();
            Users.Add(new User(new Guid("5cbc877b-f382-4a07-8913-099a62e35faf"), "7 Админ", "777", all));
            var waiter = new User(new Guid("d1629df5-45ce-4499-bbec-52ba4627aa6c"), "1 Официант", "111");
            waiter.Sections.UnionWith(new[] { "Зал", "Веранда", "Банкетный зал" });
            Users.Add(waiter);
            Users.Add(new User(Guid.NewGuid(), "20 Официант D_CAD+D_MD+D_CD", "7979"));
            Users.Add(new User(Guid.NewGuid(), "21 Официант c D_СD", "9529"));
            Users.Add(new User(Guid.NewGuid(), "4 Менеджер", "444", Right.ChangePriceCategory, Right.BillOtherWaitersOrder));
            Users.Add(new User(Guid.NewGuid(), "3 Менеджер", "333", all));
            Users.Add(new User(Guid.NewGuid(), "Доставка централизованная", "12344321"));

            var hallCategory = new PriceCategory { Id = Guid.NewGuid(), Name = "ЦК_Зал", CanBeSetManually = true };
            var barCategory = new PriceCategory { Id = Guid.NewGuid(), Name = "ЦК_Бар", CanBeSetManually = true };
            PriceCategories.Add(hallCategory);
            PriceCategories.Add(barCategory);
            PriceCategories.Add(new PriceCategory { Id = Guid.NewGuid(), Name = "ЦК_Официант" });

            AddSection("Зал", null, Enumerable.Range(1, 20));
            AddSection("Бар", barCategory.Id, Enumerable.Range(21, 10));
            AddSection("Веранда", null, Enumerable.Range(38, 8));
            AddSection("Банкетный зал", null, new[] { 101, 102 });

            OrderTypes.Add(new OrderType { Id = CommonOrderTypeId, Name = "Обычный заказ", ServiceKind = ServiceKind.Common });
            OrderTypes.Add(new OrderType { Id = new Guid("DD74A998-FE37-43DF-A790-914A3D4ADB81"), Name = "Удалённые блюда", ServiceKind = ServiceKind.Common, IsDeleted = true });
            OrderTypes.Add(new OrderType { Id = new Guid("76067EA3-356F-EB93-9D14-1FA00D082C4E"), Name = "М-ОБЫЧНЫЙ ЗАКАЗ С ДОСТАВКОЙ КУРЬЕРОМ", ServiceKind = ServiceKind.DeliveryByCourier });
            OrderTypes.Add(new OrderType { Id = Guid.NewGuid(), Name = "Доставка самовывоз", ServiceKind = ServiceKind.DeliveryByClient });
            OrderTypes.Add(new OrderType { Id = new Guid("DCFE12FF-CA5F-4AB0-8286-A6E844EEE8A1"), Name = "ЛЬГОТНЫЙ НДС", ServiceKind = ServiceKind.Common, TaxPercentOverride = 10 });

            RemovalTypes.Add(new RemovalType { Id = new Guid("471E15A1-B635-A7B1-8886-1514364D11A8"), Name = "Без списания" });
            RemovalTypes.Add(new RemovalType { Id = new Guid("3F578008-81F7-ACE3-2462-4360CA311B43"), Name = "Со списанием", WriteOff = true });
            RemovalTypes.Add(new RemovalType { Id = new Guid("BBF56132-B205-4F05-A800-39CF2393A0C1"), Name = "По флаеру", IsAutomatic = true });

            Dish("1F1730E8-A2C9-4E3E-B239-E38B28B1D0A5", "Товар Колбаса", 100, kind: ProductKind.Goods);
            Dish("46B256EF-DAE6-4D71-BD94-D849FC506781", "Товар НДС 10", 100, tax: 10, kind: ProductKind.Goods);
            Dish("E4143694-E0C6-4F81-86C8-6F65FF5B1670", "Товар НДС 20", 100, tax: 20, kind: ProductKind.Goods);
            Dish("57CDBCE4-BEF0-4D4B-8741-5C152D321DB7", "Сэндвич", 150);
            Dish("A8A4ECB2-E92D-4309-B67C-A3E04D08C630", "Багет", 80);
            Dish("EE6E0678-F316-4D68-AF84-9278F20D696B", "Гамбургер", 120);
            Dish("594AFAA1-56C6-4AC6-8C56-35D26666CAB6", "Чизбургер", 130);
            Dish("9C01C5F0-3A7A-4172-B576-E26F8C13AA86", "Картофельное пюре", 50);
            Dish("88270A97-950B-4996-9916-2413864803B1", "Пицца Маргарита", 300);
            Dish("2CA14091-DBD7-4D3B-825E-5F66A9F29F03", "Блюдо по флаеру", 200);
            Dish("04B9FB02-5758-4FA8-8EB9-2DBF12B60184", "Мод. Майонез", 10, kind: ProductKind.Modifier);
            Dish("6525AB17-C46D-442F-B027-7C02FD540FAC", "Мод. Кетчуп", 10, kind: ProductKind.Modifier);
            Dish("31193748-1A2A-4E16-B865-EB0E9E297679", "Контейнер для соуса к блюду", 15);
            Dish("FA08A989-9C5A-4B37-BF72-316C8DBE5604", "Бумажная салфетка", 3);
            Dish("6FF96086-D307-4163-B043-5B1625BF4D33", "модификатор из бара", 20, kind: ProductKind.Modifier);
            Dish("543CF2E1-CB83-4559-8E96-6A9F7B22CCCE", "модификатор с НДС 10", 10, tax: 10, kind: ProductKind.Modifier);
            Dish("27CABABA-4B6E-4AB8-9200-A620E4620955", "Бильярд", 1000, kind: ProductKind.Service).IsTimePayService = true;
            Dish("97CDAF62-7D1F-46D4-BAA2-51C173973133", "Почасовая оплата", 100, tax: 20, kind: ProductKind.Service).IsTimePayService = true;
            var autoprintService = Dish("2DAF82A2-AB86-4899-BE30-2D4EE71D2C48", "Почасовая оплата с автопечатью", 100, kind: ProductKind.Service);
            autoprintService.IsTimePayService = true;
            autoprintService.IsAutoPrinted = true;
            Dish("8B1220C7-E3D9-423A-8111-13366D8B1834", "Блюдо снятое с продажи", 100).IsNotOnSale = true;
            Dish("8FA6B0D6-ABD4-4CEE-92E9-309AD9A5AC27", "Блюдо с автопечатью", 100).IsAutoPrinted = true;
            Dish("B6972E34-5074-41B8-9A99-1E508AD0E940", "Блюдо на удаление", 100).IsDeleted = true;
            Dish("74d2a105-95c6-478c-b26f-a5f6c174576b", "ОЗВУЧКА/БЛЮДО ПО ОТКРЫТОЙ ЦЕНЕ", 0).HasOpenPrice = true;
            var bottle = Dish("c226fd08-c480-4891-8fae-76497b04c8a8", "ОЗВУЧКА/НАПИТОК. БУТЫЛКА ЗАКУПКА", 0);
            bottle.HasOpenPrice = true;
            bottle.IsForPurchase = true;
            Dish("A7CB2B69-473F-411A-91D0-08EC94D7E9C5", "Ставка 10%", 100, kind: ProductKind.Rate);
            Group("17D75336-5402-4A13-AAE1-509FF00F84F2", "Тесто",
                Modifier("50A06A41-8723-451D-A7FE-C22AC894266B", "Тонкое", 0), Modifier(null, "Толстое", 0));
            Group("658A005D-C3FB-445B-AB0C-E346B80535DF", "Сыр",
                Modifier("91114594-E238-410B-98C3-D39EF752A48B", "Стандартный сыр", 0), Modifier(null, "Двойной сыр", 20));
            Group("718A8093-4985-4985-9339-00CAA9CAB7EB", "Модификаторы",
                Modifier(null, "Лук", 5), Modifier(null, "Маслины", 10), Modifier(null, "Перец болгарский", 10), Modifier(null, "Помидоры", 10));
            var pizzaScale = new ProductScale { Id = Guid.NewGuid(), Name = "Размер пиццы" };
            pizzaScale.Sizes.Add(new ProductSize { Id = Guid.NewGuid(), Name = "Малая" });
            pizzaScale.Sizes.Add(new ProductSize { Id = Guid.NewGuid(), Name = "Средняя", IsDefault = true });
            pizzaScale.Sizes.Add(new ProductSize { Id = Guid.NewGuid(), Name = "Большая" });
            Scales.Add(pizzaScale);
            Pizza("DCDAAF54-8A3E-4B8A-A984-87555D26D715", "Пицца вегетарианская", null, pizzaScale, new decimal[] { 230, 240, 250 });
            Pizza("9A332764-D27D-45F7-90D6-D9EC6C34F4A2", "Пицца мясная", 10, pizzaScale, new decimal[] { 330, 340, 350 });

            var priceCategoryDish = Dish("1b78b9f1-183b-40ef-a8ef-e8de933b94c3", "Блюдо ЦК", 100);
            priceCategoryDish.CategoryPrices[hallCategory.Id] = 100;
            priceCategoryDish.CategoryPrices[barCategory.Id] = 3;

            SeedReserves();
            SeedCafeSessions();
            SeedPayments();
            SeedDiscounts();
            SeedModifiers();
        }

        private void AddSection(string name, Guid? defaultPriceCategoryId, System.Collections.Generic.IEnumerable<int> tableNumbers)
        {
            var section = new Section { Id = Guid.NewGuid(), Name = name, DefaultPriceCategoryId = defaultPriceCategoryId };
            section.Tables.AddRange(tableNumbers.Select(number => new Table { Id = Guid.NewGuid(), Number = number, Name = number.ToString(), SectionId = section.Id }));
            Sections.Add(section);
        }

        private Product Modifier(string id, string name, decimal price)
        {
            return Dish(id ?? Guid.NewGuid().ToString(), name, price, kind: ProductKind.Modifier);
        }

        private ProductGroup Group(string id, string name, params Product[] products)
        {
            var group = new ProductGroup { Id = new Guid(id), Name = name };
            foreach (var product in products)
            {
                product.GroupId = group.Id;
                group.ProductIds.Add(product.Id);
            }
            ProductGroups.Add(group);
            return group;
        }

        private void Pizza(string id, string name, decimal? tax, ProductScale scale, decimal[] prices)
        {
            var pizza = Dish(id, name, prices[1], tax, ProductKind.Compound);
            pizza.ScaleId = scale.Id;
            for (var i = 0; i < prices.Length; i++)
                pizza.SizePrices[scale.Sizes[i].Id] = prices[i];
        }

        private Product Dish(string id, string name, decimal price, decimal? tax = null, ProductKind kind = ProductKind.Dish)
        {
            var product = new Product { Id = new Guid(id), Name = name, Price = price, TaxPercent = tax, Kind = kind, Number = (Products.Count + 1).ToString() };
            Products.Add(product.Id, product);
            return product;
        }
    }
}
