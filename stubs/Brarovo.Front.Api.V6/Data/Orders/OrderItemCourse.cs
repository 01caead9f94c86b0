// Stand-in for the Front's plugin API contract, versions 6 and 7: the course of an order item; the member names differ between versions.
namespace Brarovo.Front.Api.Data.Orders
{
    public enum OrderItemCourse
    {
#if V7
        Invalid,
        Course2,
        /// <summary>No course chosen: the main course.</summary>
        Unspecified,
#else
        MainCourse,
        SecondCourse,
        /// <summary>The first (main) course.</summary>
        FIRST_COURSE,
#endif
        /// <summary>The fourth course.</summary>
        Fourth,
    }
}
