/*
 * Adds a non-null bit column IsDiscountNotAllowed to Categories, guarded by a sys.columns check so
 * a second run skips it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
namespace DBScript
{
  public  class DBVersion1165 : IDBVersion
    {
      public List<Tuple<int, String, String>> scriptList()
      {
          // Unlike the neighbouring steps, the named default stays in place, so existing rows and
          // any later insert that omits the column get 0.
          return new List<Tuple<int, String, String>> 
          {
         
              Tuple.Create(1,"Version 1.1.6.5" ,@"

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'IsDiscountNotAllowed' AND OBJECT_ID = OBJECT_ID(N'Categories'))
                BEGIN
                ALTER TABLE Categories 
                ADD [IsDiscountNotAllowed] bit NOT NULL 
                CONSTRAINT DF_IsDiscountNotAllowed DEFAULT 0 WITH VALUES
                END
                Go
            
            ")

          };
      }
    }
}
