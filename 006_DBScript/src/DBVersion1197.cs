/*
 * Supplies one upgrade script that links gift cards to orders and then redefines the gift card and
 * credit note summary procedure to use that link. The scriptList result carries a version label
 * and the T-SQL text. The GO lines split the text into batches, since ALTER PROCEDURE must begin
 * its own batch.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace DBScript
{
    /// <summary>
    /// Holds no state, and each scriptList call builds a new list.
    /// </summary>
    public class DBVersion1197:IDBVersion
    {
        /// <summary>
        /// The column is added in a batch before ALTER PROCEDURE because SQL Server checks the
        /// column names of existing tables when it compiles the procedure. That order lets the
        /// procedure refer to gc.GiftCardOrderUuid only after the column exists.
        /// </summary>
        public List<Tuple<int, string, string>> scriptList()
        {
            // The procedure returns one row of six values for orders of @pos_id whose
            // OrderDateTime falls between @p_Start and @p_End, both ends included. Sums pass
            // through ISNULL, so an empty range gives 0 rather than NULL. Gift cards of 100 and 50
            // give IssuedGiftCards 150 and IssuedGiftCardsCount 2. The inner join leaves out gift
            // cards with no matching OrderUuid, and the voucher figures count only OrderMisc rows
            // of Type 'CV'.
            return new List<Tuple<int, string, string>>
                {
                  
                    new Tuple<int,string,string>
                    (
                        1,
                        "Version 1.1.9.7",

			            @"
				GO
                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'GiftCardOrderUuid' AND OBJECT_ID = OBJECT_ID(N'GiftCards'))
                BEGIN
                ALTER TABLE dbo.GiftCards 
                ADD GiftCardOrderUuid uniqueidentifier
                END
                GO
                
				SET ANSI_NULLS ON
				GO
				SET QUOTED_IDENTIFIER ON
				GO
				ALTER PROCEDURE [dbo].[sp_GetGiftCardsAndCreditNotes] @p_Start datetime,
				@p_End datetime,
				@pos_id int
				AS
				BEGIN
				  SET NOCOUNT ON;
				
				  SELECT
				  IssuedGiftCards=(SELECT 
				    IsNULL(SUM(gc.OriginalAmount),0) AS IssuedGiftCards	
				    FROM GiftCards gc
					inner join Orders ord
					on gc.GiftCardOrderUuid = ord.OrderUuid
				    WHERE ord.OrderDateTime BETWEEN @p_Start
				    AND @p_End
					AND ord.PosId = @pos_id),
				
								  IssuedGiftCardsCount=(SELECT 
				   count(gc.GiftCardId) as IssuedGiftCardsCount
				    FROM GiftCards gc
					inner join Orders ord
					on gc.GiftCardOrderUuid = ord.OrderUuid
				    WHERE ord.OrderDateTime BETWEEN @p_Start
				    AND @p_End
					AND ord.PosId = @pos_id),
				
					  IssuedCreditnotes=(SELECT 
				    IsNull(SUM(cn.OriginalAmount),0) AS IssuedCreditnotes	
				    FROM CreditNotes cn
					inner join Orders ord
					on cn.OrderId = ord.OrderId
				    WHERE ord.OrderDateTime BETWEEN @p_Start
				    AND @p_End
					AND ord.PosId = @pos_id),
				
					 IssuedCreditnotesCount=(SELECT 
				   count(cn.CreditNoteId) as IssuedCreditnotesCount
				    FROM CreditNotes cn
					inner join Orders ord
					on cn.OrderId = ord.OrderId
				    WHERE ord.OrderDateTime BETWEEN @p_Start
				    AND @p_End
					AND ord.PosId = @pos_id),
				
						  PrefillVouchersValue=(SELECT 
				    IsNull(SUM(om.Amount),0) AS PrefillVouchersValue	
				    FROM OrderMisc om
					inner join Orders ord
					on om.OrderId = ord.OrderId
				    WHERE ord.OrderDateTime BETWEEN @p_Start
				    AND @p_End
					AND ord.PosId = @pos_id AND om.Type ='CV'),
				
						 PrefillVouchersTransactions=(SELECT 
				   count(om.OrderMiscId) as PrefillVouchersTransactions
				    FROM OrderMisc om
					inner join Orders ord
					on om.OrderId = ord.OrderId
				    WHERE ord.OrderDateTime BETWEEN @p_Start
				    AND @p_End
					AND ord.PosId = @pos_id AND om.Type ='CV')
				END
				                
                "
                    )};
        }
    }
}
