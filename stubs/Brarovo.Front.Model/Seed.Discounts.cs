// Front stand-in: the discount and increase types and the discount cards of EnvironmentSpecificValues.
using System;
using System.Linq;

namespace Brarovo.Front.Model
{
    public sealed partial class Restaurant
    {
        private void SeedDiscounts()
        {
            var restaurantDiscount = Discount("FE2BC1BA-13A1-4B3C-94C9-3AF3CFB4FBC9", "Скидка 10% ресторанная", 10);
            restaurantDiscount.CanApplyByCard = true;
            restaurantDiscount.OnlyRestaurant = true;
            Discount("185CC26E-93D1-4E41-8A8F-67E2BF165921", "Скидка 50%", 50).CanApplyByCard = true;
            Discount("4A750795-60A3-49BE-8592-55D22A283160", "Скидка на пиццу 30%", 30).ProductIds.AddRange(
                new[] { "88270A97-950B-4996-9916-2413864803B1", "DCDAAF54-8A3E-4B8A-A984-87555D26D715", "9A332764-D27D-45F7-90D6-D9EC6C34F4A2" }.Select(id => new Guid(id)));
            Discount("b202214c-b1b3-4062-9254-f28ae8d62e6d", "Скидка 50 руб.", 50, DiscountMode.FixedSum);
            Discount("96595fb2-1506-4f29-8a7a-966d809f3dbe", "Скидка произвольной суммой", 0, DiscountMode.FlexibleSum);
            Discount("24BA0F0A-BF6C-4B48-8EF8-3588C910B1E9", "Выборочная скидка 25%", 25).IsSelective = true;
            Discount("84780DE5-B0C7-48A8-8013-89C0A1DBF21C", "Флаер", 100).IsFlyer = true;
            Discount("A45610B7-ACB7-40EC-9797-50ED3A984C10", "Наценка 100%", 100).IsIncrease = true;
            Discount("FC134EA0-A49C-49FF-9711-C501F566237F", "Наценка 60%", 60).IsIncrease = true;
            Discount("8baa4e66-d188-439e-bdec-89497b49c01e", "Наценка 100 руб.", 100, DiscountMode.FixedSum).IsIncrease = true;
            Discount("a9c0768a-70eb-4249-9cd7-6365af0e43cc", "Наценка произвольной суммой", 0, DiscountMode.FlexibleSum).IsIncrease = true;
            var selectiveIncrease = Discount("0531D85A-9923-48D0-818B-A2ED72929B8E", "Выборочная наценка 30%", 30);
            selectiveIncrease.IsIncrease = true;
            selectiveIncrease.IsSelective = true;
            Discount("973064a2-8c9b-4d57-914f-454a4241397f", "Скидка 10% в зале", 10).SectionIds.Add(Sections.First(section => section.Name == "Зал").Id);
            Discount("4ADC49D7-6DE2-42EC-9E99-4766B1FD5488", "Скидка 15% удалённая", 15).IsDeleted = true;
            Discount("C71CA754-4B36-4904-929E-3A07866BB0E3", "Скидка 20% выключенная", 20).IsActive = false;
            Discount("9E3327A3-CB55-4C2D-9362-71315BAFA2DB", "Только доставка", 5).OnlyDelivery = true;
            // An increase that the till applies by itself to large orders; below its minimum sum it adds nothing.
            var increaseTen = Discount("85a0b8b0-3b99-498d-a834-4604e509552a", "Наценка 10%", 10);
            increaseTen.IsIncrease = true;
            increaseTen.MinOrderSum = 1000;
            SeedEnvironments();

            var hall = PriceCategories.First(category => category.Name == "ЦК_Зал");
            Card("A1030BAA-32A7-4594-A47C-97499727F01D", "3454", "Автотест", discountTypeId: "185CC26E-93D1-4E41-8A8F-67E2BF165921");
            Card("BAECCC7B-2FC5-43CE-A4B4-766DAAC9BF21", "4454", "Автотест ЦК", priceCategoryId: hall.Id);
            Card("5D823F7F-E20C-4288-A1AB-186B18668352", "4*47?6", "Автотест *?", discountTypeId: "185CC26E-93D1-4E41-8A8F-67E2BF165921");
            Card("22EE3F94-1C6F-4870-989A-6DBE0DB3729F", "1122", "Автотест без ЦК", discountTypeId: "FE2BC1BA-13A1-4B3C-94C9-3AF3CFB4FBC9");
        }

        private DiscountType Discount(string id, string name, decimal value, DiscountMode mode = DiscountMode.Percent)
        {
            var type = new DiscountType { Id = new Guid(id), Name = name, Value = value, Mode = mode };
            DiscountTypes.Add(type);
            return type;
        }

        private void Card(string id, string number, string ownerName, string discountTypeId = null, Guid? priceCategoryId = null)
        {
            var card = new DiscountCard
            {
                Id = new Guid(id),
                Number = number,
                OwnerName = ownerName,
                DiscountTypeId = discountTypeId == null ? (Guid?)null : new Guid(discountTypeId),
                PriceCategoryId = priceCategoryId,
            };
            State.DiscountCards.Add(card.Id, card);
        }
    }
}
