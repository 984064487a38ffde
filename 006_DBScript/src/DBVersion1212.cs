using System;
using System.Collections.Generic;

namespace DBScript
{
    public class DBVersion1212 : IDBVersion
    {
        public List<Tuple<int, string, string>> scriptList()
        {
            // The text opens with a GO, so its first batch holds only whitespace. Existing
            // settlements get 0 from the temporary default, and later inserts must set the flag.
            return new List<Tuple<int, string, string>>()
            {
                new Tuple<int, string, string>(1, "Version 1.2.1.2", @"
                GO
					IF NOT EXISTS (
						SELECT * FROM sys.columns
						WHERE Name = N'IsReconciliationFromMultipayment' AND OBJECT_ID = OBJECT_ID(N'CashSettlement')
					)
					BEGIN
						ALTER TABLE CashSettlement
						ADD [IsReconciliationFromMultipayment] bit NOT NULL
						CONSTRAINT DF_IsReconciliationFromMultipayment DEFAULT 0 WITH VALUES 
						ALTER TABLE CashSettlement DROP CONSTRAINT DF_IsReconciliationFromMultipayment
					END
				GO
			")
            };
        }
    }
}
