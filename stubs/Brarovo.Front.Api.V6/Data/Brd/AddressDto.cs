// Stand-in for the Front's plugin API contract, versions 6 and 7: an address as the suites pass it in.
using System;

namespace Brarovo.Front.Api.Data.Brd
{
    [Serializable]
    public class AddressDto
    {
        /// <summary>The street, one of the Front's streets.</summary>
        public Guid StreetId { get; set; }

        /// <summary>The region; the suites pass Guid.Empty for none.</summary>
        public Guid RegionId { get; set; }

        public string House { get; set; }
        public string Flat { get; set; }
    }
}
