using System;
using System.Collections.Generic;

namespace DBScript
{
    public class DBVersion1156 : IDBVersion
    {
        public List<Tuple<int, string, string>> scriptList()
        {
            // The UPDATE has no WHERE clause and no guard, so it sets every AppVersionInfo row to
            // 0 each time the script runs. The table creation and the SyncDetails insert are
            // behind existence checks and are skipped on reruns. The GO lines split the text into
            // batches for a client tool.
            return new List<Tuple<int, string, string>>() 
            { 
                new Tuple<int, string, string>(1,
	                "Version 1.1.5.6" , 
	                @"

UPDATE dbo.AppVersionInfo
SET
    dbo.AppVersionInfo.IsAutoUpdateApplication = 0
Go

IF  NOT EXISTS (SELECT * FROM sys.objects 
WHERE object_id = OBJECT_ID(N'[dbo].[RoomSections]') AND type in (N'U'))
BEGIN
CREATE TABLE [dbo].[RoomSections](
	[SectionId] [int] NOT NULL,
	[RoomId] [int] NOT NULL,
	[PositionX] [int] NOT NULL,
	[PositionY] [int] NOT NULL,
	[Width] [int] NOT NULL,
	[Height] [int] NOT NULL,
	[Color] [varchar](8) NOT NULL,
	[IsActive] [bit] NOT NULL,
	[IsDeleted] [bit] NOT NULL,
 CONSTRAINT [PK_RoomSections] PRIMARY KEY CLUSTERED 
(
	[SectionId] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY]

END
Go

IF NOT EXISTS(SELECT 1 FROM [SyncDetails] WHERE TableName = 'RoomSections')
   INSERT [dbo].[SyncDetails] ([GroupName], [SyncOrder], [TableName], [LastSyncDate]) VALUES (N'SOH', 6, N'RoomSections', NULL)
GO
")
            };
        }
    }
}
