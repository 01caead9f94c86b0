// Stand-in for the Front's plugin API contract, versions 6 and 7: a delivery address, as a plugin gives it.
using System;

namespace Brarovo.Front.Api.Data.Brd
{
    [Serializable]
    public class AddressDto
    {
        public Guid StreetId { get; set; }

        /// <summary>Guid.Empty when the address names no region.</summary>
        public Guid RegionId { get; set; }

        public string House { get; set; }

        public string Building { get; set; }

        public string Flat { get; set; }
    }
}
