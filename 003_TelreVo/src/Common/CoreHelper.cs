using System;
using System.Data.SqlTypes;

namespace TelreVo.Common
{
    public static class CoreHelper
    {
        /// <summary>
        /// Date used when a table was never synchronised: the earliest date the database holds, so that everything is fetched.
        /// </summary>
        public static readonly DateTime DefaultDateTime = SqlDateTime.MinValue.Value;
    }
}
