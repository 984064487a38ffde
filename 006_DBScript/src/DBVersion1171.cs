/*
 * Adds a non-null bit column IsHasExtra to Products when sys.columns lacks it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
namespace DBScript
{
  public  class DBVersion1171 : IDBVersion
    {
        public List<Tuple<int, String, String>> scriptList()
        {
            // The named default fills existing rows with 0 and is dropped straight away. From then
            // on, an insert that omits IsHasExtra fails the NOT NULL rule.
            return new List<Tuple<int, String, String>> 
          {
         
              Tuple.Create(1,"Version 1.1.7.1" ,@"

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'IsHasExtra' AND OBJECT_ID = OBJECT_ID(N'Products'))
                BEGIN
                ALTER TABLE Products 
                ADD [IsHasExtra] [BIT] NOT NULL 
                CONSTRAINT DF_IsHasExtra DEFAULT 0 WITH VALUES
                ALTER TABLE  Products DROP CONSTRAINT DF_IsHasExtra 
                END
                Go
                
            
            ")

          };
        }
    }
}
