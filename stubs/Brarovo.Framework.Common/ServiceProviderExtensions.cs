// Stand-in for the maker's framework (Brarovo.Framework.Common): the generic GetService on System.IServiceProvider.
using System;

namespace Brarovo.Framework.Common
{
    public static class ServiceProviderExtensions
    {
        public static T GetService<T>(this IServiceProvider serviceProvider)
        {
            return (T)serviceProvider.GetService(typeof(T));
        }
    }
}
