using System;
using System.Collections.Generic;

namespace DBScript
{
    public class DBVersion1159: IDBVersion
    {
        public List<Tuple<int, string, string>> scriptList()
        {
            // The column is added in its own batch so that the following UPDATE compiles against
            // it. The UPDATE only touches rows where the value is NULL, so reruns keep values that
            // were edited. UseOsk = 0 maps to 'HideKeyboardDisplayButton', while 1 or NULL falls
            // to ELSE and gives 'DisplayKeyboardDisplayButton'.
            return new List<Tuple<int, string, string>>() 
            { 
                new Tuple<int, string, string>(1,
	                "Version 1.1.5.9" , 
	                @"

IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'KeyboardSettings' AND OBJECT_ID = OBJECT_ID(N'PosSettings')) 
BEGIN
ALTER TABLE PosSettings
ADD [KeyboardSettings] nvarchar(100) NULL;
END
Go


UPDATE PosSettings
SET KeyboardSettings =
CASE WHEN UseOsk = 0 THEN 'HideKeyboardDisplayButton'
ELSE 'DisplayKeyboardDisplayButton' END
WHERE KeyboardSettings 
IS NULL
Go

IF  NOT EXISTS (SELECT * FROM sys.objects 
WHERE object_id = OBJECT_ID(N'[dbo].[Condiment]') AND type in (N'U'))
BEGIN
CREATE TABLE [dbo].[Condiment](
	[CondimentId] [int] NOT NULL,
	[CondimentName] [nvarchar](90) NOT NULL,
	[IsActive] [bit] NOT NULL,
	[IsDeleted] [bit] NOT NULL,
 CONSTRAINT [PK_Condiment] PRIMARY KEY CLUSTERED 
(
	[CondimentId] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY]

END
Go

--(3) Insert  record in SyncDetails table
IF NOT EXISTS(SELECT 1 FROM [SyncDetails] WHERE TableName = 'Condiment')
   INSERT [dbo].[SyncDetails] ([GroupName], [SyncOrder], [TableName], [LastSyncDate]) VALUES (N'Condiment', 1, N'Condiment', NULL)
GO

")
            };
        }
    }
}
