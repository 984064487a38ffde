/*
 * Adds thirty nullable columns to PosSettings: a Name and a SerialNumber of up to 100 characters
 * and an Ip of up to 20 characters for each of ten numbered slots, 1 through 10. Every column has
 * its own IF NOT EXISTS test against sys.columns, matched by column name and by the table's
 * OBJECT_ID. A partly applied earlier run therefore gains only the columns still missing. The
 * method only builds the text; nothing here opens a connection or runs it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
namespace DBScript
{
  /// <summary>
  /// Implements IDBVersion with a single method and holds no fields, so any instance gives the same
  /// result and the list is rebuilt on every call.
  /// </summary>
  public  class DBVersion1170 : IDBVersion
    {
      public List<Tuple<int, String, String>> scriptList()
      {
          return new List<Tuple<int, String, String>> 
          {
         
              Tuple.Create(1,"Version 1.1.7.0" ,@"

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalName1' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalName1] [NVARCHAR](100) NULL 
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalSerialNumber1' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalSerialNumber1] [NVARCHAR](100) NULL 
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalIp1' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalIp1] [NVARCHAR](20) NULL 
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalName2' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalName2] [NVARCHAR](100) NULL 
                END

                Go
                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalSerialNumber2' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalSerialNumber2] [NVARCHAR](100) NULL 
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalIp2' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalIp2] [NVARCHAR](20) NULL 
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalName3' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalName3] [NVARCHAR](100) NULL 
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalSerialNumber3' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalSerialNumber3] [NVARCHAR](100) NULL 
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalIp3' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalIp3] [NVARCHAR](20) NULL 
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalName4' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalName4] [NVARCHAR](100) NULL 
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalSerialNumber4' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalSerialNumber4] [NVARCHAR](100) NULL 
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalIp4' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalIp4] [NVARCHAR](20) NULL 
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalName5' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalName5] [NVARCHAR](100) NULL 
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalSerialNumber5' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalSerialNumber5] [NVARCHAR](100) NULL 
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalIp5' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalIp5] [NVARCHAR](20) NULL 
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalName6' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalName6] [NVARCHAR](100) NULL 
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalSerialNumber6' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalSerialNumber6] [NVARCHAR](100) NULL 
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalIp6' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalIp6] [NVARCHAR](20) NULL 
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalName7' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalName7] [NVARCHAR](100) NULL 
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalSerialNumber7' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalSerialNumber7] [NVARCHAR](100) NULL 
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalIp7' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalIp7] [NVARCHAR](20) NULL 
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalName8' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalName8] [NVARCHAR](100) NULL 
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalSerialNumber8' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalSerialNumber8] [NVARCHAR](100) NULL 
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalIp8' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalIp8] [NVARCHAR](20) NULL 
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalName9' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalName9] [NVARCHAR](100) NULL 
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalSerialNumber9' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalSerialNumber9] [NVARCHAR](100) NULL 
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalIp9' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalIp9] [NVARCHAR](20) NULL 
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalName10' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalName10] [NVARCHAR](100) NULL 
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalSerialNumber10' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalSerialNumber10] [NVARCHAR](100) NULL 
                END
                Go

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'MultipaymentTerminalIp10' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD [MultipaymentTerminalIp10] [NVARCHAR](20) NULL 
                END
                

            ")

          };
      }
    }
}
