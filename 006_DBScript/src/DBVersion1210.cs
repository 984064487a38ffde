using System;
using System.Collections.Generic;

namespace DBScript
{
    class DBVersion1210 : IDBVersion
    {
        public List<Tuple<Int32, String, String>> scriptList()
        {
            // The NOT EXISTS check skips the add once the column is present, so a rerun does not
            // fail.
            return new List<Tuple<Int32, String, String>>
            {
                new Tuple<Int32, String, String>(1, "Version 1.2.1.0",@"
                GO
					IF NOT EXISTS (
						SELECT * FROM sys.columns
						WHERE Name = N'ExpiryDate' AND OBJECT_ID = OBJECT_ID(N'Customers')
					)
					BEGIN
						ALTER TABLE Customers
						ADD [ExpiryDate] datetime NULL
					END
				GO
			")
            };
        }
    }
}
