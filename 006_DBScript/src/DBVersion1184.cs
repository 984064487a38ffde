using System;
using System.Collections.Generic;

namespace DBScript
{
    public class DBVersion1184 : IDBVersion
    {
        /// <summary>
        /// A new list holding a single tuple is built on every call. The two bit columns use the
        /// add-default-then-drop pattern: existing rows get 0, and the table keeps no default
        /// afterwards, so inserts must set these columns explicitly.
        /// </summary>
        public List<Tuple<int, string, string>> scriptList()
        {
            List<Tuple<int, string, string>> listTuple = new List<Tuple<int, string, string>>()
              {
                   new Tuple<int,string , string>
                (   1,"Version 1.1.8.4",@"
                GO

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'SmartWavesStatus' AND OBJECT_ID = OBJECT_ID(N'DepartmentDetails'))
                BEGIN
                    ALTER TABLE DepartmentDetails 
                    ADD SmartWavesStatus bit NOT NULL 
                    CONSTRAINT DF_SmartWavesStatus DEFAULT 0 WITH VALUES  
                    ALTER TABLE DepartmentDetails DROP CONSTRAINT DF_SmartWavesStatus 
                END

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'SmartWavesKey' AND OBJECT_ID = OBJECT_ID(N'DepartmentDetails'))
                BEGIN
                    ALTER TABLE DepartmentDetails 
                    ADD SmartWavesKey nvarchar(50) NULL 
                END

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'SmartWavesSecret' AND OBJECT_ID = OBJECT_ID(N'DepartmentDetails'))
                BEGIN
                    ALTER TABLE DepartmentDetails 
                    ADD SmartWavesSecret nvarchar(50) NULL 
                END

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'IsSmartWaves' AND OBJECT_ID = OBJECT_ID(N'Customers'))
                BEGIN
                    ALTER TABLE Customers 
                    ADD IsSmartWaves bit NOT NULL 
                    CONSTRAINT DF_IsSmartWaves DEFAULT 0 WITH VALUES  
                    ALTER TABLE Customers DROP CONSTRAINT DF_IsSmartWaves 
                END
                GO
            ")      

              };
            return listTuple;
        }


    }
}
