BEGIN
    IF NOT EXISTS (SELECT * FROM SYS.SYSTABLE WHERE table_name = 'PenChartDocument') THEN
        CREATE TABLE PenChartDocument (
            ID INTEGER NOT NULL DEFAULT AUTOINCREMENT PRIMARY KEY,
            CreatedUserID VARCHAR(50),
            Type VARCHAR(20) NOT NULL,
            PatientNumber VARCHAR(50) NOT NULL,
            SampleDocID INTEGER,
            PdfName VARCHAR(255),
            FileInfo LONG VARCHAR,
            PdfLocation LONG VARCHAR,
            Thumbnail LONG VARCHAR,
            Version INTEGER NOT NULL DEFAULT 0,
            Modifying INTEGER NOT NULL DEFAULT 0,
            ModifyingUserID VARCHAR(50),
            Deleted INTEGER NOT NULL DEFAULT 0,
            CreatedAt TIMESTAMP NOT NULL DEFAULT CURRENT TIMESTAMP,
            UpdatedAt TIMESTAMP,
            LastModifiedUserID VARCHAR(50),
            Attachments LONG VARCHAR DEFAULT '[]',
            FileHistory LONG VARCHAR
        );
    END IF;

    IF NOT EXISTS (SELECT * FROM SYS.SYSTABLE WHERE table_name = 'PenChartImage') THEN
        CREATE TABLE PenChartImage (
            ID INTEGER NOT NULL DEFAULT AUTOINCREMENT PRIMARY KEY,
            PatientNumber VARCHAR(50) NOT NULL,
            ImageHashPath LONG VARCHAR,
            ImageUBRSPath LONG VARCHAR,
            ThumbnailHashPath LONG VARCHAR,
            ThumbnailUBRSPath LONG VARCHAR,
            CreatedUserID VARCHAR(50),
            CreatedAt TIMESTAMP NOT NULL DEFAULT CURRENT TIMESTAMP,
            UsedAt TIMESTAMP NOT NULL DEFAULT CURRENT TIMESTAMP
        );
    END IF;

    IF NOT EXISTS (SELECT * FROM SYS.SYSTABLE WHERE table_name = 'PenChartSampleDoc') THEN
        CREATE TABLE PenChartSampleDoc (
            ID INTEGER NOT NULL DEFAULT AUTOINCREMENT PRIMARY KEY,
            Name VARCHAR(255) NOT NULL,
            Type VARCHAR(20) NOT NULL,
            Version INTEGER NOT NULL DEFAULT 0,
            FilePath LONG VARCHAR,
            ThumbnailPath LONG VARCHAR,
            PageCount INTEGER NOT NULL DEFAULT 1,
            UserId VARCHAR(50),
            ModifiedUserId VARCHAR(50),
            IsDeleted INTEGER NOT NULL DEFAULT 0,
            CreatedAt TIMESTAMP NOT NULL DEFAULT CURRENT TIMESTAMP,
            UpdatedAt TIMESTAMP
        );
    END IF;

    IF NOT EXISTS (SELECT * FROM SYS.SYSTABLE WHERE table_name = 'PenChartStickerCategory') THEN
        CREATE TABLE PenChartStickerCategory (
            ID INTEGER NOT NULL DEFAULT AUTOINCREMENT PRIMARY KEY,
            Name VARCHAR(100),
            CreatedUserID VARCHAR(50)
        );
    END IF;

    IF NOT EXISTS (SELECT * FROM SYS.SYSTABLE WHERE table_name = 'PenChartSticker') THEN
        CREATE TABLE PenChartSticker (
            ID INTEGER NOT NULL DEFAULT AUTOINCREMENT PRIMARY KEY,
            CategoryId INTEGER,
            CreatedUserID VARCHAR(50),
            ImagePath LONG VARCHAR,
            ThumbnailPath LONG VARCHAR,
            UsedAt VARCHAR(30) DEFAULT ''
        );
    END IF;

    IF NOT EXISTS (SELECT * FROM SYS.SYSTABLE WHERE table_name = 'PenChartDefaultSticker') THEN
        CREATE TABLE PenChartDefaultSticker (
            ID INTEGER NOT NULL DEFAULT AUTOINCREMENT PRIMARY KEY,
            CategoryId INTEGER,
            ImagePath LONG VARCHAR,
            ThumbnailPath LONG VARCHAR,
            UsedAt VARCHAR(30) DEFAULT ''
        );
    END IF;
END
