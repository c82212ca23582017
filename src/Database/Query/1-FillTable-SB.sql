BEGIN
    IF NOT EXISTS (SELECT * FROM PenChartDefaultSticker WHERE ImagePath = 'View/Images/default_sticker_1.png') THEN
        INSERT INTO PenChartDefaultSticker (ImagePath, ThumbnailPath) VALUES ('View/Images/default_sticker_1.png', 'View/Images/default_sticker_1.png');
    END IF;
    IF NOT EXISTS (SELECT * FROM PenChartDefaultSticker WHERE ImagePath = 'View/Images/default_sticker_2.png') THEN
        INSERT INTO PenChartDefaultSticker (ImagePath, ThumbnailPath) VALUES ('View/Images/default_sticker_2.png', 'View/Images/default_sticker_2.png');
    END IF;
END
