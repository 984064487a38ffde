/*
 * Supplies one schema upgrade step as SQL text. The step registers DualScreen in SyncDetails, then
 * creates the DualScreen and DualScreenDetails tables, and each step is skipped when its row or
 * table already exists, so a rerun does not fail.
 */
using System;
using System.Collections.Generic;

namespace DBScript
{
    public class DBVersion1152 : IDBVersion
    {
        public List<Tuple<int, string, string>> scriptList()
        {
            // The single tuple holds 1, a version label and the script. GO is a batch separator of
            // SQL Server client tools, not T-SQL, so the text must be split on it before it runs.
            // DualScreen must exist before DualScreenDetails, because the foreign key added with
            // the second table references it. That key is added only in the block that creates the
            // table, so it is never added twice.
            return new List<Tuple<int, string, string>>() {
        new Tuple<int, string, string>(1, "Version 1.1.5.2", @"


IF NOT EXISTS(SELECT 1 FROM [SyncDetails] WHERE TableName = 'DualScreen')
INSERT INTO [dbo].[SyncDetails]([GroupName]  ,[SyncOrder] ,[TableName] ,[LastSyncDate])VALUES ('DualScreen' ,1 ,'DualScreen' ,NULL)
GO

IF  NOT EXISTS (SELECT * FROM sys.objects 
WHERE object_id = OBJECT_ID(N'[dbo].[DualScreen]') AND type in (N'U'))
BEGIN
CREATE TABLE [dbo].[DualScreen](
	[DualScreenId] [int] NOT NULL,
	[ScreenName] [nvarchar](100) NOT NULL,
	[ScreenType] [nvarchar](60) NOT NULL,
	[IsActive] [bit] NOT NULL,
	[IsDeleted] [bit] NOT NULL,
	[FullScreenIntervalInSeconds] [int] NOT NULL,
	[SplitScreen1IntervalInSeconds] [int] NOT NULL,
	[SplitScreen2IntervalInSeconds] [int] NOT NULL,
 CONSTRAINT [PK_DualScreen] PRIMARY KEY CLUSTERED 
(
	[DualScreenId] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY]

END
Go

IF  NOT EXISTS (SELECT * FROM sys.objects 
WHERE object_id = OBJECT_ID(N'[dbo].[DualScreenDetails]') AND type in (N'U'))
BEGIN
CREATE TABLE [dbo].[DualScreenDetails](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[DualScreenId] [int] NOT NULL,
	[ScreenImage] [nvarchar](254) NOT NULL,
	[InSection] [int] NOT NULL,
	[SortOrder] [int] NOT NULL,
 CONSTRAINT [PK_DualScreenDetails] PRIMARY KEY CLUSTERED 
(
	[Id] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY]

ALTER TABLE [dbo].[DualScreenDetails]  WITH CHECK ADD  CONSTRAINT [FK_DualScreenDetails_DualScreen] FOREIGN KEY([DualScreenId])
REFERENCES [dbo].[DualScreen] ([DualScreenId])

ALTER TABLE [dbo].[DualScreenDetails] CHECK CONSTRAINT [FK_DualScreenDetails_DualScreen]

END
Go




")};
        }
    }
}
