/*
 * Returns one script that adds a nullable NVARCHAR(MAX) column to ParkedOrders and a
 * log-out-after-sale bit flag to PosSettings.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace DBScript
{
    public class DBVersion1203 : IDBVersion
    {
        public List<Tuple<int, string, string>> scriptList()
        {
            // The flag keeps its DEFAULT 0 constraint, so existing rows read 0 and inserts that
            // omit it also get 0. The ParkedOrders column stays NULL until written. Both steps are
            // guarded by sys.columns checks and skipped where the column exists.
            return new List<Tuple<int, string,string>>
                        { 
                               new Tuple<int,string,string>
                            (
                                1,
                                "Version 1.2.0.3",

			                @"
                GO

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE NAME = N'VippsPaymentOrderId' AND OBJECT_ID = OBJECT_ID(N'ParkedOrders')) 
                BEGIN
                ALTER TABLE ParkedOrders
                ADD [VippsPaymentOrderId] NVARCHAR(MAX) NULL
                END
                GO

                IF NOT EXISTS(
				    SELECT * FROM sys.columns
				    WHERE Name = N'IsLogOutUserAfterSaleSettingActive' AND OBJECT_ID = OBJECT_ID(N'PosSettings')
                )
				BEGIN
				    ALTER TABLE PosSettings 
				    ADD [IsLogOutUserAfterSaleSettingActive] bit NOT NULL DEFAULT 0
				END
            "
                            )
                        };
        }
    }
}
