using System;
using System.Collections.Generic;

namespace DBScript
{
    public class DBVersion1163 : IDBVersion
    {
        public List<Tuple<int, string, string>> scriptList()
        {
            // IdleTimeForAutoClearCart is text, and existing rows get '15' before the default is
            // dropped. The new sync row shares group SOH and order 6 with RoomSections.
            // TableStatus has an identity key and no foreign keys, so TableId is not checked
            // against any table.
            return new List<Tuple<int, string, string>>()
            {
                new Tuple<int, string, string>(1, "Version 1.1.6.3", @"

IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'IdleTimeForAutoClearCart' AND OBJECT_ID = OBJECT_ID(N'PosSettings')) 
BEGIN
ALTER TABLE PosSettings
ADD [IdleTimeForAutoClearCart] nvarchar(50) NOT NULL
CONSTRAINT DF_IdleTimeForAutoClearCart DEFAULT '15' WITH VALUES 
ALTER TABLE  PosSettings DROP CONSTRAINT DF_IdleTimeForAutoClearCart 
END
Go

IF NOT EXISTS(SELECT 1 FROM [SyncDetails] WHERE TableName = 'AllParkedTablesStatus')
   INSERT [dbo].[SyncDetails] ([GroupName], [SyncOrder], [TableName], [LastSyncDate]) VALUES (N'SOH', 6, N'AllParkedTablesStatus', NULL)
GO

IF  NOT EXISTS (SELECT * FROM sys.objects 
WHERE object_id = OBJECT_ID(N'[dbo].[TableStatus]') AND type in (N'U'))
BEGIN
CREATE TABLE [dbo].[TableStatus](
	[TableStatusId] [int] IDENTITY(1,1) NOT NULL,
	[TableId] [int] NOT NULL,
	[PosNumber] [varchar](10) NULL,
	[StatusUpdatedDateTime] [datetime] NULL,
 CONSTRAINT [PK_TableStatus] PRIMARY KEY CLUSTERED 
(
	[TableStatusId] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY]
END
GO


")
            };
        }
    }
}
