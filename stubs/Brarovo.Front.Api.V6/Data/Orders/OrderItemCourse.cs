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
        /// <summary>The last course.</summary>
        Last,
        /// <summary>No course chosen: the item goes to the first course.</summary>
        None,
        /// <summary>No course chosen: the main course.</summary>
        Unspecified,
        /// <summary>The first course, by its other name.</summary>
        First_1 = First,
        Second_2 = Second,
        Third_3 = Third,
        /// <summary>No course chosen, by its other name.</summary>
        NotAssigned = None,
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
        /// <summary>The fourth course.</summary>
        Fourth,
        /// <summary>The main course, by its other name.</summary>
        Main = MainCourse,
        /// <summary>The course after the main one, by its other name.</summary>
        AfterMain = SecondCourse,
        /// <summary>The first (main) course, by its other name.</summary>
        FIRST_COURSE = MainCourse,
        /// <summary>The first (main) course, by its third name.</summary>
        FIRST = MainCourse,
#endif
    }
}
