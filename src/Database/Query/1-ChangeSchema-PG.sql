CREATE TABLE IF NOT EXISTS PenChartDocument (
    ID SERIAL PRIMARY KEY,
    CreatedUserID VARCHAR(50),
    Type VARCHAR(20) NOT NULL,
    PatientNumber VARCHAR(50) NOT NULL,
    SampleDocID INTEGER,
    PdfName VARCHAR(255),
    FileInfo TEXT,
    PdfLocation TEXT,
    Thumbnail TEXT,
    Version INTEGER NOT NULL DEFAULT 0,
    Modifying INTEGER NOT NULL DEFAULT 0,
    ModifyingUserID VARCHAR(50),
    Deleted INTEGER NOT NULL DEFAULT 0,
    CreatedAt TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
    UpdatedAt TIMESTAMP,
    LastModifiedUserID VARCHAR(50),
    Attachments TEXT DEFAULT '[]',
    FileHistory TEXT
);

CREATE TABLE IF NOT EXISTS PenChartImage (
    ID SERIAL PRIMARY KEY,
    PatientNumber VARCHAR(50) NOT NULL,
    ImageHashPath TEXT,
    ImageUBRSPath TEXT,
    ThumbnailHashPath TEXT,
    ThumbnailUBRSPath TEXT,
    CreatedUserID VARCHAR(50),
    CreatedAt TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
    UsedAt TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE IF NOT EXISTS PenChartSampleDoc (
    ID SERIAL PRIMARY KEY,
    Name VARCHAR(255) NOT NULL,
    Type VARCHAR(20) NOT NULL,
    Version INTEGER NOT NULL DEFAULT 0,
    FilePath TEXT,
    ThumbnailPath TEXT,
    PageCount INTEGER NOT NULL DEFAULT 1,
    UserId VARCHAR(50),
    ModifiedUserId VARCHAR(50),
    IsDeleted INTEGER NOT NULL DEFAULT 0,
    CreatedAt TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
    UpdatedAt TIMESTAMP
);

CREATE TABLE IF NOT EXISTS PenChartStickerCategory (
    ID SERIAL PRIMARY KEY,
    Name VARCHAR(100),
    CreatedUserID VARCHAR(50)
);

CREATE TABLE IF NOT EXISTS PenChartSticker (
    ID SERIAL PRIMARY KEY,
    CategoryId INTEGER,
    CreatedUserID VARCHAR(50),
    ImagePath TEXT,
    ThumbnailPath TEXT,
    UsedAt VARCHAR(30) DEFAULT ''
);

CREATE TABLE IF NOT EXISTS PenChartDefaultSticker (
    ID SERIAL PRIMARY KEY,
    CategoryId INTEGER,
    ImagePath TEXT,
    ThumbnailPath TEXT,
    UsedAt VARCHAR(30) DEFAULT ''
);
