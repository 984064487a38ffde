using System;
using System.Collections.Generic;

namespace DBScript
{
    public class DBVersion1183 : IDBVersion
    {
        public List<Tuple<int, string, string>> scriptList()
        {
            // Each column is added with a named default and WITH VALUES, which writes 0 into every
            // existing row. The default is dropped inside the same IF block. Both blocks run in a
            // single batch that ends at the only GO.
            List<Tuple<int, string, string>> listTuple = new List<Tuple<int, string, string>>()
              {
                   new Tuple<int,string , string>
                (   1,"Version 1.1.8.3",@"
                
                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'IsProductCondiment' AND OBJECT_ID = OBJECT_ID(N'HoldOrders'))
                BEGIN
                    ALTER TABLE HoldOrders 
                    ADD IsProductCondiment bit NOT NULL 
                    CONSTRAINT DF_IsProductCondiment DEFAULT 0 WITH VALUES 
                    ALTER TABLE HoldOrders DROP CONSTRAINT DF_IsProductCondiment 
                END
				IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'ProductCondimentParentProduct' AND OBJECT_ID = OBJECT_ID(N'HoldOrders'))
                BEGIN
                    ALTER TABLE HoldOrders 
                    ADD ProductCondimentParentProduct int NOT NULL 
					CONSTRAINT DF_ProductCondimentParentProduct DEFAULT 0 WITH VALUES 
                    ALTER TABLE HoldOrders DROP CONSTRAINT DF_ProductCondimentParentProduct 
                END
                Go

            ")      

              };
            return listTuple;
        }


    }
}
