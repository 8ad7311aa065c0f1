SELECT p.PartNo, p.Description AS Finish, p.Price AS [List.Price], p.RowGuid AS [_ID_]
FROM dbo.Parts p
WHERE p.Family = '{0}'
ORDER BY p.PartNo
