BEGIN
    INSERT INTO PenChartDefaultSticker (ImagePath, ThumbnailPath) VALUES ('View/Images/default_sticker_1.png', 'View/Images/default_sticker_1.png');
    INSERT INTO PenChartDefaultSticker (ImagePath, ThumbnailPath) VALUES ('View/Images/default_sticker_2.png', 'View/Images/default_sticker_2.png');
END
