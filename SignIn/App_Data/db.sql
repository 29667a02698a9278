-- App_Data\db.mdb (Access/Jet 4.0): the table Config that db.cs reads and updates (row ConfigID 1).
-- Create a blank db.mdb, then run the two statements one by one (see README, SignIn).
CREATE TABLE Config (ConfigID INTEGER NOT NULL PRIMARY KEY, ServiceUrl VARCHAR(255), UserName VARCHAR(50), [Password] VARCHAR(50), RePwd INTEGER, AutoLogin INTEGER, PortName VARCHAR(50), BaudRate INTEGER, ShowPhoto INTEGER);
INSERT INTO Config (ConfigID, ServiceUrl, UserName, [Password], RePwd, AutoLogin, PortName, BaudRate, ShowPhoto) VALUES (1, '', '', '', 0, 0, '', 9600, 0);
