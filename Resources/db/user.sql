-- User database template: the base tables only. UserDbProvider.MigrateUp adds the rest (009 MainDbMigrations.cs,
-- AddUseInLopToParts.cs): Structures.SchemeSymbol/HeadingUserValue, StructuresParts.Formula,
-- StructuresWorks.IsOn/Formula, Parts.UseInLop, and FluentMigrator's VersionInfo. Keep those out of this script.
CREATE TABLE Parts (Id TEXT PRIMARY KEY, LongName TEXT, Code TEXT, Supplier TEXT, Unit TEXT, Weight REAL NOT NULL DEFAULT 0, HeadingId INTEGER NOT NULL DEFAULT 0);
CREATE TABLE StructuresFolders (Id INTEGER PRIMARY KEY, ParentId INTEGER NOT NULL DEFAULT 0, Name TEXT);
CREATE TABLE Structures (Id TEXT PRIMARY KEY, FolderId INTEGER NOT NULL DEFAULT 0, ObjectType TEXT, BlockName TEXT, DescriptionUserValue TEXT,
  DrawingUserValue TEXT, ProjectUserValue TEXT, OverrideDescription BOOLEAN NOT NULL DEFAULT 0, OverrideDrawing BOOLEAN NOT NULL DEFAULT 0,
  OverrideProject BOOLEAN NOT NULL DEFAULT 0);
CREATE TABLE StructuresParts (StructureId TEXT NOT NULL, PartId TEXT NOT NULL, Quantity REAL NOT NULL DEFAULT 0, UseInTheBOM BOOLEAN NOT NULL DEFAULT 1, Comment TEXT);
CREATE TABLE StructuresWorks (StructureId TEXT NOT NULL, Id TEXT NOT NULL, Quantity REAL NOT NULL DEFAULT 0);
CREATE TABLE WorksFolders (Id INTEGER PRIMARY KEY, ParentId INTEGER NOT NULL DEFAULT 0, Name TEXT);
CREATE TABLE Works (Id TEXT PRIMARY KEY, Name TEXT, DefaultUnit TEXT, FolderId INTEGER NOT NULL DEFAULT 0);
