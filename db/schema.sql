-- Schema of the ZFWEB database (and of the zfss tables that the DAOs read): every table and column
-- that the DAOs in src/ name, and dbo.GetAllChildAsset.

CREATE TABLE [dbo].[DAssemblyLineImport] (
    [GUID] uniqueidentifier DEFAULT (newid()),
    [ProductID] nvarchar(50),
    [ProductName] nvarchar(100),
    [Line] nvarchar(50),
    [WorkDate] datetime,
    [ShiftNum] nvarchar(20),
    [PlanNum] int,
    [Memo] nvarchar(200),
    [ValidFlag] bit DEFAULT (1),
    [CreateTime] datetime DEFAULT (getdate()),
    [CreateUser] nvarchar(50),
    [UpdateTime] datetime DEFAULT (getdate()),
    [UpdateUser] nvarchar(50)
)
GO

CREATE TABLE [dbo].[tb_shift] (
    [shiftNo] int,
    [shiftNum] nchar(10),
    [shiftIllm] nvarchar(50),
    [shiftTime] nvarchar(50),
    [BeginTime] nvarchar(20),
    [EndTime] nvarchar(20)
)
GO

CREATE TABLE [dbo].[tb_productInformation] (
    [ProductId] nvarchar(50),
    [allPartNum] nvarchar(50),
    [finProductNum] nvarchar(50),
    [engName] nchar(100),
    [chnName] nchar(100)
)
GO

CREATE TABLE [dbo].[tblTcExtend] (
    [Tcbarcode] nvarchar(50),
    [Tc_Card] nvarchar(50),
    [Tc_part] nvarchar(50)
)
GO

CREATE TABLE [dbo].[DTcBarCodeSku] (
    [TcBarCode] nvarchar(50),
    [WorkerName] nvarchar(50)
)
GO

CREATE TABLE [dbo].[DAsset] (
    [GUID] uniqueidentifier DEFAULT (newid()),
    [AssetBarcode] nvarchar(50),
    [AssetName] nvarchar(100),
    [AssetType] nvarchar(50),
    [ParentAssetID] uniqueidentifier,
    [DepartmentID] uniqueidentifier,
    [DepartmentName] nvarchar(100),
    [ProductLineID] uniqueidentifier,
    [ProductLineName] nvarchar(100),
    [SeqID] uniqueidentifier,
    [SeqName] nvarchar(100),
    [WorkCenterID] uniqueidentifier,
    [WorkCenterName] nvarchar(100),
    [ManagementBodyID] uniqueidentifier,
    [ManagementBodyName] nvarchar(100),
    [LandID] uniqueidentifier,
    [ValidFlag] bit DEFAULT (1),
    [CreateUserID] nvarchar(50),
    [CreateTime] datetime DEFAULT (getdate()),
    [UpdateUserID] nvarchar(50),
    [UpdateTime] datetime DEFAULT (getdate())
)
GO

CREATE TABLE [dbo].[MNodeRelate] (
    [GUID] uniqueidentifier DEFAULT (newid()),
    [NodeID] uniqueidentifier,
    [NodeName] nvarchar(100),
    [ParentNodeID] uniqueidentifier,
    [NodeType] nvarchar(10),
    [Beat] int,
    [ValidFlag] bit DEFAULT (1),
    [CreateTime] datetime DEFAULT (getdate()),
    [CreateUser] nvarchar(50),
    [UpdateTime] datetime DEFAULT (getdate()),
    [UpdateUser] nvarchar(50)
)
GO

CREATE TABLE [dbo].[MWorkCenter] (
    [GUID] uniqueidentifier DEFAULT (newid()),
    [WorkCenterName] nvarchar(100),
    [ValidFlag] bit DEFAULT (1)
)
GO

CREATE TABLE [dbo].[MManagementBody] (
    [GUID] uniqueidentifier DEFAULT (newid()),
    [ManagementBodyName] nvarchar(100),
    [ValidFlag] bit DEFAULT (1)
)
GO

CREATE TABLE [dbo].[MProductionLine] (
    [GUID] uniqueidentifier DEFAULT (newid()),
    [LineNumber] nvarchar(50),
    [LineName] nvarchar(100),
    [ValidFlag] bit DEFAULT (1),
    [CreateTime] datetime DEFAULT (getdate()),
    [CreateUser] nvarchar(50),
    [UpdateTime] datetime DEFAULT (getdate()),
    [UpdateUser] nvarchar(50)
)
GO

CREATE TABLE [dbo].[MSequence] (
    [GUID] uniqueidentifier DEFAULT (newid()),
    [SequenceNumber] nvarchar(50),
    [SequenceName] nvarchar(100),
    [LineID] nvarchar(40),
    [ValidFlag] bit DEFAULT (1),
    [CreateTime] datetime DEFAULT (getdate()),
    [CreateUser] nvarchar(50),
    [UpdateTime] datetime DEFAULT (getdate()),
    [UpdateUser] nvarchar(50)
)
GO

CREATE TABLE [dbo].[MDepartment] (
    [GUID] uniqueidentifier DEFAULT (newid()),
    [DepartmentName] nvarchar(100),
    [DepartmentNumber] nvarchar(50),
    [ValidFlag] bit DEFAULT (1),
    [CreateTime] datetime DEFAULT (getdate()),
    [CreateUser] nvarchar(50),
    [UpdateTime] datetime DEFAULT (getdate()),
    [UpdateUser] nvarchar(50)
)
GO

CREATE TABLE [dbo].[MRegion] (
    [GUID] uniqueidentifier DEFAULT (newid()),
    [RegionName] nvarchar(100),
    [RegionNumber] nvarchar(50),
    [ValidFlag] bit DEFAULT (1),
    [CreateTime] datetime DEFAULT (getdate()),
    [CreateUser] nvarchar(50),
    [UpdateTime] datetime DEFAULT (getdate()),
    [UpdateUser] nvarchar(50)
)
GO

CREATE TABLE [dbo].[MProduct] (
    [GUID] uniqueidentifier DEFAULT (newid()),
    [ProductID] nvarchar(50),
    [ProductEngName] nvarchar(100),
    [ProductChnName] nvarchar(100),
    [ProductType] nvarchar(50),
    [ValidFlag] bit DEFAULT (1),
    [CreateTime] datetime DEFAULT (getdate()),
    [CreateUser] nvarchar(50),
    [UpdateTime] datetime DEFAULT (getdate()),
    [UpdateUser] nvarchar(50)
)
GO

CREATE TABLE [dbo].[MProductBarcodeTemplate] (
    [GUID] uniqueidentifier DEFAULT (newid()),
    [ProductID] nvarchar(50),
    [Template] image,
    [TemplateFileType] nvarchar(20),
    [TemplateType] nvarchar(20),
    [StartDate] datetime,
    [EndDate] datetime,
    [VersionName] nvarchar(20),
    [FacilityID] nvarchar(50),
    [Line] nvarchar(50),
    [MachineID] nvarchar(50),
    [FactoryID] nvarchar(50),
    [DepartmentID] nvarchar(50),
    [IslandsID] nvarchar(50),
    [CostCenter] nvarchar(50),
    [WorkCenter] nvarchar(50),
    [WorkArea] nvarchar(50),
    [EnableFlag] bit,
    [ValidFlag] bit DEFAULT (1),
    [CreateTime] datetime DEFAULT (getdate()),
    [CreateUser] nvarchar(50),
    [UpdateTime] datetime DEFAULT (getdate()),
    [UpdateUser] nvarchar(50)
)
GO

CREATE TABLE [dbo].[DCertificateValid] (
    [GUID] uniqueidentifier DEFAULT (newid()),
    [WorkerName] nvarchar(50),
    [WorkerNumber] nvarchar(50),
    [ClassNum] nvarchar(50),
    [WorkerType] nvarchar(50),
    [FacilityName] nvarchar(100),
    [FacilityId] nvarchar(50),
    [FacilityDifficulty] nvarchar(50),
    [CertificateOne] nvarchar(50),
    [CertificateTwo] nvarchar(50),
    [CertificateThree] nvarchar(50),
    [FacilityIsLand] nvarchar(50),
    [ValidDate] nvarchar(50),
    [PostNum] nvarchar(50),
    [SkillGrade] nvarchar(50),
    [IsQualification] nvarchar(50),
    [Remark] nvarchar(200),
    [IsValid] bit DEFAULT (1),
    [CreateTime] datetime DEFAULT (getdate()),
    [CreateUser] nvarchar(50),
    [UpdateTime] datetime DEFAULT (getdate()),
    [UpdateUser] nvarchar(50)
)
GO

CREATE TABLE [dbo].[DOrganizationProduct] (
    [OrgGUID] uniqueidentifier,
    [OrgName] nvarchar(100),
    [ProductID] nvarchar(50),
    [ProductName] nvarchar(100),
    [ValidFlag] bit DEFAULT (1),
    [CreateTime] datetime DEFAULT (getdate()),
    [CreateUser] nvarchar(50),
    [UpdateTime] datetime DEFAULT (getdate()),
    [UpdateUser] nvarchar(50)
)
GO

CREATE TABLE [dbo].[DVeldetraQADSynHistory] (
    [GUID] uniqueidentifier DEFAULT (newid()),
    [SynDate] datetime,
    [SynType] nvarchar(50),
    [SynFileDir] nvarchar(200),
    [CreateTime] datetime DEFAULT (getdate()),
    [CreateUser] nvarchar(50),
    [UpdateTime] datetime DEFAULT (getdate()),
    [UpdateUser] nvarchar(50)
)
GO

CREATE TABLE [dbo].[MAssetType] (
    [AssetTypeID] int,
    [ParentAssetTypeID] int,
    [AssetTypeName] nvarchar(100),
    [PresetType] int,
    [TemplateFlag] int,
    [Sort] int,
    [CompanyID] int,
    [CreateTime] datetime DEFAULT (getdate()),
    [CreateUserID] nvarchar(50),
    [UpdateTime] datetime DEFAULT (getdate()),
    [UpdateUserID] nvarchar(50)
)
GO

CREATE TABLE [dbo].[tblUpc1Upcv] (
    [UpcId1] nvarchar(50),
    [UpcIdv] nvarchar(50),
    [CurveName] nvarchar(100),
    [CuvOperateDate] datetime
)
GO

CREATE TABLE [dbo].[tblUpcvFile] (
    [CurveName] nvarchar(100),
    [CurveData] nvarchar(max)
)
GO

CREATE TABLE [dbo].[tblProductFileData] (
    [UPC1] nvarchar(50),
    [Data] nvarchar(max)
)
GO

-- The NodeIDs of every valid MNodeRelate node below @NodeID (children point at their parent).
CREATE FUNCTION [dbo].[GetAllChildAsset](@NodeID nvarchar(40))
RETURNS TABLE
AS
RETURN
(
    WITH ChildNode AS
    (
        SELECT [NodeID] FROM [dbo].[MNodeRelate]
        WHERE [ValidFlag] = 1 AND [ParentNodeID] = @NodeID
        UNION ALL
        SELECT a.[NodeID] FROM [dbo].[MNodeRelate] AS a
        INNER JOIN ChildNode AS b ON a.[ParentNodeID] = b.[NodeID]
        WHERE a.[ValidFlag] = 1
    )
    SELECT [NodeID] FROM ChildNode
)
GO
