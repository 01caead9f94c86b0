// Stand-in for the Front's plugin API contract, version 5: a client's e-mail as the suites pass it in.
using System;

namespace Brarovo.Front.Api.V5.Data.DataTransferObjects
{
    [Serializable]
    public class EmailDto
    {
        public string EmailValue { get; set; }
    }
}
