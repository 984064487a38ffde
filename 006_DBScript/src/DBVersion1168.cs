/*
 * Adds a nullable decimal(10, 2) column HandlingDiscount to OrderDetails when sys.columns does not
 * already list it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
namespace DBScript
{
  public  class DBVersion1168 : IDBVersion
    {
      public List<Tuple<int, String, String>> scriptList()
      {
          // Precision 10 with scale 2 leaves 8 digits before the point, so the largest storable
          // value is 99999999.99. Existing rows start as NULL.
          return new List<Tuple<int, String, String>> 
          {
         
              Tuple.Create(1,"Version 1.1.6.8" ,@"

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'HandlingDiscount' AND OBJECT_ID = OBJECT_ID(N'OrderDetails'))
                BEGIN
                ALTER TABLE OrderDetails 
                ADD [HandlingDiscount] [decimal](10, 2) NULL 
                
                END
                Go
            
            ")

          };
      }
    }
}
