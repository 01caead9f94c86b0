// Stand-in for the Front's plugin API contract, version 5: the course of an order item.
namespace Brarovo.Front.Api.V5.Data.Orders
{
    public enum OrderItemCourse
    {
        ORDER_COURSE_2,
        /// <summary>The first course, the one an item gets when none is chosen.</summary>
        Starter,
        Fourth,
        /// <summary>The first course, by its other names.</summary>
        First = Starter,
        FirstCourse = Starter,
    }
}
