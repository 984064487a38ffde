/*
 * Returns one script, numbered 1, that adds a nullable uniqueidentifier CustomerUuid column to
 * HoldOrders.
 */
using System;
using System.Collections.Generic;

namespace DBScript
{
    public class DBVersion1211 : IDBVersion
    {
        public List<Tuple<Int32, String, String>> scriptList()
        {
            return new List<Tuple<Int32, String, String>>
            {
                new Tuple<Int32, String, String>(1, "Version 1.2.1.1",@"
                GO
					IF NOT EXISTS (
						SELECT * FROM sys.columns
						WHERE Name = N'CustomerUuid' AND OBJECT_ID = OBJECT_ID(N'HoldOrders')
					)
					BEGIN
						ALTER TABLE HoldOrders
						ADD [CustomerUuid] uniqueidentifier NULL
					END
				GO
			")
            };
        }
    }
}
