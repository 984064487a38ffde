/*
 * Adds a non-null bit column IsAccumulateNumber to PosSettings, but only when sys.columns lacks
 * it, so running the text a second time changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
namespace DBScript
{
  public  class DBVersion1164 : IDBVersion
    {
      public List<Tuple<int, String, String>> scriptList()
      {
          // Existing rows get 0 from the temporary named default. Dropping that constraint right
          // after means later inserts must supply the value themselves.
          return new List<Tuple<int, String, String>> 
          {
         
              Tuple.Create(1,"Version 1.1.6.4" ,@"

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'IsAccumulateNumber' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                ALTER TABLE PosSettings 
                ADD [IsAccumulateNumber] bit NOT NULL 
                CONSTRAINT DF_IsAccumulateNumber DEFAULT 0 WITH VALUES 
                ALTER TABLE  PosSettings DROP CONSTRAINT DF_IsAccumulateNumber 
                END
                Go
            
            ")

          };
      }
    }
}
