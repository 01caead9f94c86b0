// Stand-in for the Front's plugin API contract, version 5: the course of an order item.
namespace Brarovo.Front.Api.V5.Data.Orders
{
    public enum OrderItemCourse
    {
        ORDER_COURSE_2,
        /// <summary>The first course, the one an item gets when none is chosen.</summary>
        Starter,
        Appetizer,
        Soup,
        Garnish,
        Drinks,
        /// <summary>Cooked at once, before every other course.</summary>
        PreparedAhead,
        /// <summary>No course: the item is served when it is ready.</summary>
        InMeanTime,
        /// <summary>The first course, by its other names.</summary>
        First = Starter,
        FirstCourse = Starter,
        MainCourse = Starter,
        /// <summary>The second course, by its other name.</summary>
        Second = ORDER_COURSE_2,
        /// <summary>The fourth course, by its other name.</summary>
        Fourth = Soup,
    }
}
