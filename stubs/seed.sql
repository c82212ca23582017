-- Stand-in for the clinic EMR's own tables (the host's, not this program's), with a few rows.
CREATE TABLE FOPTION (
    SETUPROOM VARCHAR(50) NOT NULL,
    SETUPUSER VARCHAR(50) NOT NULL,
    SETUPSECT VARCHAR(100) NOT NULL,
    SETUPVALUE VARCHAR(255)
);

INSERT INTO FOPTION VALUES
    ('FINALE', 'FINALE', 'MPenChartIsActivated', '1'),
    ('FINALE', 'FINALE', 'MPenChartIP', '127.0.0.1'),
    ('FINALE', 'FINALE', 'MPenChartPort', '8090'),
    ('FINALE', 'FINALE', 'UBRSServerIP', '127.0.0.1'),
    ('FINALE', 'FINALE', 'UBRSServerPort', '5030');

CREATE TABLE PATIENT (
    CNO VARCHAR(50) PRIMARY KEY,
    PATIENT VARCHAR(100) NOT NULL,
    BIRTHDAY DATE
);

INSERT INTO PATIENT VALUES
    ('P0001', '홍길동', '1980-03-01'),
    ('P0002', '김영희', '1992-11-20');

CREATE TABLE USERINFO (
    USERID VARCHAR(50) PRIMARY KEY,
    PASSWORD VARCHAR(100),
    NAME VARCHAR(100)
);

INSERT INTO USERINFO VALUES
    ('doctor1', 'doctor1', '김의사'),
    ('doctor2', 'doctor2', '이의사');

CREATE TABLE SYMPTOMCODE (
    USERID VARCHAR(50) NOT NULL,
    UCODE VARCHAR(50) NOT NULL,
    SYMPTOM VARCHAR(255)
);

INSERT INTO SYMPTOMCODE VALUES
    ('FINALE', 'HA', '두통'),
    ('FINALE', 'FV', '발열'),
    ('doctor1', 'CG', '기침이 심함'),
    ('doctor2', 'SR', '인후통');

CREATE TABLE ModuleSetting (
    ID SERIAL PRIMARY KEY,
    UserID VARCHAR(50),
    Module VARCHAR(100),
    Type VARCHAR(100),
    Value VARCHAR(255),
    ModifiedDateTime TIMESTAMP
);

-- The EMR's table catalogue, over the current schema.
CREATE VIEW SYSTABLE AS
    SELECT table_name FROM information_schema.tables WHERE table_schema = current_schema();
