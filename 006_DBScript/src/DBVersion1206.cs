/*
 * Returns one script that creates a table of day and time windows tied to campaign discounts and
 * adds a priority column to CampaignDiscount. Each step runs only when its object is missing.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace DBScript
{
    /// <summary>
    /// The new table gets an identity key starting at 1 and a foreign key on CampaignDiscountId.
    /// Each row must therefore name an existing CampaignDiscount, and CampaignDiscount must already
    /// exist when the script runs. The foreign key sits inside the same IF block, so it is added
    /// only when this script creates the table.
    /// </summary>
    public class DBVersion1206 : IDBVersion
    {
        public List<Tuple<int, string, string>> scriptList()
        {
            // Day is tinyint, holding 0 to 255, and FromTime and ToTime are time(7) values.
            // Priority keeps its DEFAULT 0 constraint, so existing campaign discount rows and
            // later inserts without a value get 0. The trailing GO closes the last batch.
            return new List<Tuple<int, string, string>>
                {
                  
                    new Tuple<int,string,string>
                    (
                        1,
                        "Version 1.2.0.6",

			            @"
                GO
                    IF NOT EXISTS (
                        SELECT * FROM sys.objects
                        WHERE object_id = OBJECT_ID(N'[dbo].[CampaignDiscountTimeTableDetails]')
                    )
                    BEGIN
                        CREATE TABLE [dbo].[CampaignDiscountTimeTableDetails] (
                            [Id] [int] IDENTITY(1,1) NOT NULL,
                            [CampaignDiscountId] [int] NOT NULL,
                            [Day] [tinyint] NOT NULL,
                            [FromTime] [time](7) NOT NULL,
                            [ToTime] [time](7) NOT NULL,
                            CONSTRAINT PK_CampaignDiscountTimeTableDetails_Id PRIMARY KEY CLUSTERED (
                                [Id] ASC
                            ) WITH (
                                PAD_INDEX = OFF,
                                STATISTICS_NORECOMPUTE = OFF,
                                IGNORE_DUP_KEY = OFF,
                                ALLOW_ROW_LOCKS = ON,
                                ALLOW_PAGE_LOCKS = ON
                            ) ON[PRIMARY]
                        )

                        ALTER TABLE[dbo].[CampaignDiscountTimeTableDetails]
                            ADD CONSTRAINT FK_CampaignDisounct_CampaignDiscountId FOREIGN KEY (CampaignDiscountId)
                                REFERENCES[dbo].[CampaignDiscount]([CampaignDiscountId])
                        ;
                    END

                GO
                    IF NOT EXISTS(
				        SELECT * FROM sys.columns
				        WHERE Name = N'Priority' AND OBJECT_ID = OBJECT_ID(N'CampaignDiscount')
                    )
				    BEGIN
                        ALTER TABLE [dbo].[CampaignDiscount]
                            ADD[Priority] int NOT NULL DEFAULT 0
                        ;
                    END
                GO
            "
                    )};
        }
    }
}
