// Stand-in for the Front's plugin API contract, version 5: an address as the suites pass it in.
using System;

namespace Brarovo.Front.Api.V5.Data.DataTransferObjects
{
    [Serializable]
    public class AddressDto
    {
        /// <summary>The street; Guid.Empty is refused.</summary>
        public Guid StreetId { get; set; }

        /// <summary>The region; Guid.Empty for none.</summary>
        public Guid RegionId { get; set; }

        /// <summary>The house; null or blank is refused.</summary>
        public string House { get; set; }
        public string Building { get; set; }
        public string Flat { get; set; }
        public string Entrance { get; set; }
        public string Floor { get; set; }
        public string Doorphone { get; set; }
        public string AdditionalInfo { get; set; }
        public string Index { get; set; }
    }
}
