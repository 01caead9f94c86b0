// Stand-in for the Front's plugin API contract, versions 6 and 7: a client's phone as the suites pass it in.
using System;

namespace Brarovo.Front.Api.Data.Brd
{
    [Serializable]
    public class PhoneDto
    {
        public string PhoneValue { get; set; }
        public bool IsMain { get; set; }
    }
}
