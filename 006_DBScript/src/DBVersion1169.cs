/*
 * Adds two nullable nvarchar(100) columns to Payments, CardMaskedPan and CardPaymentBrand. Each
 * sits behind its own sys.columns existence check and its own Go-separated batch.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
namespace DBScript
{
  public  class DBVersion1169 : IDBVersion
    {
      /// <summary>
      /// Returns a new list on every call, holding a single tuple: the integer 1, a version label
      /// and the SQL text.
      /// </summary>
      public List<Tuple<int, String, String>> scriptList()
      {
          // The two checks are independent, so a database that already has CardMaskedPan but not
          // CardPaymentBrand gets only the second column added.
          return new List<Tuple<int, String, String>> 
          {
         
              Tuple.Create(1,"Version 1.1.6.9" ,@"

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'CardMaskedPan' AND OBJECT_ID = OBJECT_ID(N'Payments'))
                BEGIN
                ALTER TABLE Payments 
                ADD [CardMaskedPan] [NVARCHAR](100) NULL 
                
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'CardPaymentBrand' AND OBJECT_ID = OBJECT_ID(N'Payments'))
                BEGIN
                ALTER TABLE Payments 
                ADD [CardPaymentBrand] [NVARCHAR](100) NULL 
                
                END
                Go


            
            ")

          };
      }
    }
}
