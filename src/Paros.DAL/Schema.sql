CREATE TABLE Categories (
    ID INTEGER PRIMARY KEY,
    Name TEXT,
    Parent INTEGER,
    Description TEXT,
    Count INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE Entries (
    ID INTEGER PRIMARY KEY,
    Name TEXT,
    Category INTEGER,
    Content TEXT,
    ModifiedTime DATETIME,
    ModifiedUser TEXT
);

INSERT INTO Categories(Name) VALUES('Root');
