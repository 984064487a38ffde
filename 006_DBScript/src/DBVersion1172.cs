/*
 * Leaves PosSettings with an int column DelayKitchenPrinterSeconds set to 10 in existing rows and
 * with no DelayForKitchenPrinter column. Three batches run in order: add DelayForKitchenPrinter if
 * absent, drop it if present, then add DelayKitchenPrinterSeconds if absent.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
namespace DBScript
{
  public  class DBVersion1172 : IDBVersion
    {
        public List<Tuple<int, String, String>> scriptList()
        {
            // On a database with neither column, the first batch adds DelayForKitchenPrinter and
            // removes its default, which lets the second batch drop the column without a
            // bound-constraint error. A rerun adds and drops DelayForKitchenPrinter once more and
            // skips only the third add, so the final state is the same.
            return new List<Tuple<int, String, String>> 
          {
         
              Tuple.Create(1,"Version 1.1.7.2" ,@"

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'DelayForKitchenPrinter' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                ALTER TABLE PosSettings 
                ADD [DelayForKitchenPrinter] int NOT NULL 
                CONSTRAINT DF_DelayForKitchenPrinter DEFAULT 10 WITH VALUES 
                ALTER TABLE  PosSettings DROP CONSTRAINT DF_DelayForKitchenPrinter 
                END
                Go

                IF EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'DelayForKitchenPrinter' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                ALTER TABLE PosSettings 
                DROP COLUMN [DelayForKitchenPrinter]  
                END
                Go


                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'DelayKitchenPrinterSeconds' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                ALTER TABLE PosSettings 
                ADD [DelayKitchenPrinterSeconds] int NOT NULL 
                CONSTRAINT DF_DelayKitchenPrinterSeconds DEFAULT 10 WITH VALUES  
                ALTER TABLE  PosSettings DROP CONSTRAINT DF_DelayKitchenPrinterSeconds 
                END
                Go

            
            ")

          };
        }
    }
}
