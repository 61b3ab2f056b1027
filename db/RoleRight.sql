-- Tables and stored procedures of the role and right services (RoleService, RightService).
CREATE TABLE Role (roleCode nvarchar(50) NOT NULL PRIMARY KEY, roleName nvarchar(50) NOT NULL)
GO
CREATE TABLE RoleRight (roleCode nvarchar(50) NOT NULL, rightCode nvarchar(50) NOT NULL, rightName nvarchar(50), physicsposition nvarchar(200), menuno int, fatercode nvarchar(50), parameter nvarchar(200), PRIMARY KEY (roleCode, rightCode))
GO
CREATE PROCEDURE proc_SelectRole AS
SELECT roleCode, roleName FROM Role ORDER BY roleCode
GO
CREATE PROCEDURE proc_SaveRole @roleCode nvarchar(50), @roleName nvarchar(50) AS
INSERT INTO Role (roleCode, roleName) VALUES (@roleCode, @roleName)
GO
CREATE PROCEDURE proc_DeleteRole @roleCode nvarchar(50) AS
DELETE FROM Role WHERE roleCode = @roleCode
GO
CREATE PROCEDURE proc_IsChild @roleCode nvarchar(50), @result int OUTPUT AS
SET @result = (SELECT COUNT(*) FROM RoleRight WHERE roleCode = @roleCode)
GO
CREATE PROCEDURE proc_SaveRight @roleCode nvarchar(50), @rightCode nvarchar(50), @rightName nvarchar(50), @physicsposition nvarchar(200), @menuno int, @fatercode nvarchar(50), @parameter nvarchar(200) AS
INSERT INTO RoleRight (roleCode, rightCode, rightName, physicsposition, menuno, fatercode, parameter) VALUES (@roleCode, @rightCode, @rightName, @physicsposition, @menuno, @fatercode, @parameter)
GO
CREATE PROCEDURE proc_DeleteRight @roleCode nvarchar(50), @rightCode nvarchar(50) AS
DELETE FROM RoleRight WHERE roleCode = @roleCode AND rightCode = @rightCode
GO
