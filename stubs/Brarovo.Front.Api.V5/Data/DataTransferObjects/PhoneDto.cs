// Stand-in for the Front's plugin API contract, version 5: a client's phone as the suites pass it in.
using System;

namespace Brarovo.Front.Api.V5.Data.DataTransferObjects
{
    [Serializable]
    public class PhoneDto
    {
        public string PhoneValue { get; set; }
        public bool IsMain { get; set; }
    }
}
