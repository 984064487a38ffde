using System;

namespace RentaRa.Common
{
    /// <summary>
    /// A unit of work on the SelviNix database: PTDB is the program's context (SelviNixDbContext), disposed with it.
    /// </summary>
    public class BaseDA : IDisposable
    {
        public SelviNixDbContext PTDB { get; }

        public BaseDA()
        {
            PTDB = new SelviNixDbContext();
        }

        public void Dispose()
        {
            PTDB.Dispose();
        }
    }
}
