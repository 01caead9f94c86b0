// Stand-in for the Front's plugin API contract, versions 6 and 7: the course of an order item; the member names differ between versions.
namespace Brarovo.Front.Api.Data.Orders
{
    public enum OrderItemCourse
    {
#if V7
        /// <summary>No course given: an item added so goes to the first course.</summary>
        Invalid,
        Course2,
        Vip,
        First,
        Second,
        Third,
        Fourth,
        First_1,
        Second_2,
        Third_3,
        /// <summary>The last course.</summary>
        Last,
        /// <summary>No course chosen: the item goes to the first course.</summary>
        None,
#else
        MainCourse,
        SecondCourse,
        /// <summary>The course served at once (its cooking starts when the item is printed).</summary>
        Begin,
        /// <summary>No course: the item is served when it is ready.</summary>
        Undefined,
        Salad,
        Middle,
        Dessert,
        Main,
        AfterMain,
#endif
    }
}
