/*
 * Adds an nvarchar(max) column ProformaBottomText to PosSettings when sys.columns shows it absent.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
namespace DBScript
{
  public  class DBVersion1166 : IDBVersion
    {
      public List<Tuple<int, String, String>> scriptList()
      {
          // No nullability or default is stated, so SQL Server applies the session's ANSI
          // null-default setting to decide whether the column accepts NULL.
          return new List<Tuple<int, String, String>> 
          {
         
              Tuple.Create(1,"Version 1.1.6.6" ,@"

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'ProformaBottomText' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                ALTER TABLE PosSettings 
                ADD [ProformaBottomText] [nvarchar](max)
                END
                Go
            
            ")

          };
      }
    }
}
