/*
 * Returns a single script, numbered 1 and labeled with its version, that adds a bit column
 * MixProductInPriceRule to PriceRules.
 */
using System;
using System.Collections.Generic;

namespace DBScript
{
    class DBVersion1207 : IDBVersion
    {
        public List<Tuple<Int32, String, String>> scriptList()
        {
            return new List<Tuple<Int32, String, String>>
            {
                new Tuple<Int32, String, String>(1, "Version 1.2.0.7", @"
                GO
					IF NOT EXISTS (
						SELECT * FROM sys.columns
						WHERE Name = N'MixProductInPriceRule' AND OBJECT_ID = OBJECT_ID(N'PriceRules')
					)
					BEGIN
						ALTER TABLE PriceRules 
						ADD [MixProductInPriceRule] bit NOT NULL DEFAULT 0
					END
				GO
			")
            };
        }
    }
}
