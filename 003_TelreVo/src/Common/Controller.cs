using BriraDor;
using System;

namespace TelreVo.Common
{
    /// <summary>
    /// One unit of work on the SelviNix database.
    /// </summary>
    public class Controller : IDisposable
    {
        public SelviNixEntities PTDB { get; } = new SelviNixEntities();

        public void Dispose()
        {
            PTDB.Dispose();
        }
    }
}
