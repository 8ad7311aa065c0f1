namespace Renlerio.Common.Configurator
{
	/// <summary>
	/// A securable (user, group, role...) named by its type and its id within that type, with an
	/// optional display name (for example the account name a Windows group SID translates to).
	/// </summary>
	public sealed class TypedSecurableId
	{
		public TypedSecurableId(SecurableTypeId typeId, string objectId, string objectName)
		{
			TypeId = typeId;
			ObjectId = objectId;
			ObjectName = objectName;
		}

		public SecurableTypeId TypeId { get; }

		public string ObjectId { get; }

		/// <summary> The name, or null when it was not resolved. </summary>
		public string ObjectName { get; }

		/// <summary> The id for use inside a SQL string literal: each single quote is doubled. </summary>
		public string ObjectIdForSql => ObjectId?.Replace("'", "''");

		public string ToDebugString(string linePrefix = "")
		{
			return $"\r\n{linePrefix}TypeId:     {TypeId}\r\n{linePrefix}ObjectId:   {ObjectId ?? "(null)"}\r\n{linePrefix}ObjectName: {ObjectName ?? "(null)"}\r\n";
		}
	}
}
