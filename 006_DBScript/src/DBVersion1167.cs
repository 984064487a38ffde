/*
 * Adds a nullable nvarchar(50) column AutoPrintReceiptRule to PosSettings if sys.columns does not
 * already list it for that table.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
namespace DBScript
{
  public  class DBVersion1167 : IDBVersion
    {
      public List<Tuple<int, String, String>> scriptList()
      {
          // Existing rows get NULL. A later value longer than 50 characters is rejected with a
          // truncation error while ANSI_WARNINGS is on.
          return new List<Tuple<int, String, String>> 
          {
         
              Tuple.Create(1,"Version 1.1.6.7" ,@"

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'AutoPrintReceiptRule' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                ALTER TABLE PosSettings 
                ADD [AutoPrintReceiptRule] [nvarchar](50) NULL 
                
                END
                Go
            
            ")

          };
      }
    }
}
