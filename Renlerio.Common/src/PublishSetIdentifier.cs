/*
 * Identifies a publish set by integer id, GUID and name, and fills in whatever the caller does not
 * supply from the CT_PublishSet table. The int and Guid constructors each run one query through
 * populateIdentifier. The three-argument constructor and Unspecified never touch the database.
 * Equality and hashing rest on PublishSetId, with Equals also requiring matching GUIDs, and the
 * derived identifier classes chain their own overrides onto these. Unresolved is fixed at
 * construction time.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;

using Renlerio.Common.DataAccess;
using Renlerio.Common.Diagnostics;

namespace Renlerio.Common
{
   /// <summary>
   /// Uniquely identifies a publish set.
   /// </summary>
   /// <remarks>
   /// A <see cref="PublishSetIdentifier"/> differs from a <see cref="SeriesIdentifier"/> in that it
   /// represents the logical identity of the model series, independent of its actual current contents.
   /// A <see cref="SeriesIdentifier"/>, however, represents a publish set that is accessible in its
   /// current state.  The former identifies a "logical identity" while the latter identifies "logically
   /// identical content".  The <see cref="Equals(object)"/> and GetHashCode() methods, however, treat
   /// publish sets with the same id as being the same.
   /// </remarks>
   [DebuggerDisplay("{PublishSetId}:{PublishSetName}:{PublishSetGuid}")]
   public class PublishSetIdentifier
   {
      #region Constructors and private init members
      /// <summary>
      /// Shared instance built by the protected constructor, so it holds id -1, an empty GUID and
      /// the InvalidName placeholder, and is Unresolved without any query.
      /// </summary>
      public static PublishSetIdentifier Unspecified { get; } = new PublishSetIdentifier();

      protected PublishSetIdentifier()
      {
         PublishSetGuid = Guid.Empty;
         PublishSetId = UnspecifiedId;
         PublishSetName = InvalidName;
         Unresolved = true;
      }

      public PublishSetIdentifier(int publishSetId, Guid publishSetGuid, string publishSetName)
      {
         PublishSetGuid = publishSetGuid;
         PublishSetId = publishSetId;
         PublishSetName = publishSetName;
         // Any id of UnspecifiedId (-1) or lower counts as unresolved, while DesignCenterId 0 is
         // resolved.
         Unresolved = (publishSetId <= UnspecifiedId);
      }

      public PublishSetIdentifier(Guid publishSetGuid)
      {
         PublishSetGuid = publishSetGuid;
         populateIdentifier(publishSetGuid);
         // Set after the lookup, so a GUID with no matching row leaves PublishSetId at -1 and the
         // identifier Unresolved.
         Unresolved = (PublishSetId <= UnspecifiedId);
      }

      public PublishSetIdentifier(int publishSetId)
      {
         // Decided from the argument alone, before the lookup, so an id of 7 with no matching row
         // stays resolved, with an empty GUID and the InvalidName name.
         Unresolved = (publishSetId <= UnspecifiedId);
         PublishSetId = publishSetId;
         populateIdentifier(publishSetId);
      }
      #endregion

      #region Accessor properties
      public bool Unresolved { get; }
      public int PublishSetId { get; private set; }
      public Guid PublishSetGuid { get; private set; }
      public string PublishSetName { get; private set; }
      #endregion

      #region Object overrides and covariance operators
      public override bool Equals(object obj)
      {
         if (obj == null) return false;
         PublishSetIdentifier objAsPublishSetIdentifier = obj as PublishSetIdentifier;
         return (objAsPublishSetIdentifier != null) && Equals(objAsPublishSetIdentifier);
      }

      /// <summary>
      /// Only PublishSetId is hashed, and Equal identifiers always share an id, so they also share
      /// this hash.
      /// </summary>
      public override int GetHashCode()
      {
         var hashCode = PublishSetId.GetHashCode();
         return hashCode;
      }

      public bool Equals(PublishSetIdentifier other)
      {
         if (other == null) return false;
         // Both the id and the GUID must match, so id 5 with an empty GUID and id 5 with a
         // looked-up GUID compare unequal.
         return (PublishSetId == other.PublishSetId)
                && (PublishSetGuid == other.PublishSetGuid);
      }

      public override string ToString()
      {
         return PublishSetId.ToString();
      }

      public static bool operator ==(PublishSetIdentifier a, PublishSetIdentifier b)
      {
         // ReferenceEquals tests for null without calling back into this operator, and two null
         // references count as equal.
         if (ReferenceEquals(a, null) && ReferenceEquals(b, null)) return true;
         if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
         return a.Equals(b);
      }

      public static bool operator !=(PublishSetIdentifier a, PublishSetIdentifier b)
      {
         return !(a == b);
      }
      #endregion

      #region Utility functions
      /// <summary>
      /// A shortcut method to obtain the publish set ID, evaluating "Unspecified" publish sets to "Design Center".
      /// </summary>
      /// <returns></returns>
      public int GetEarlyPublishSetId()
      {
         int pubId = PublishSetId;
         // Only exactly -1 is mapped: -1 returns 0, while 5 returns 5 and -2 returns -2.
         if (pubId == UnspecifiedId)
            pubId = DesignCenterId;
         return pubId;
      }

      /// <summary>
      /// Fills PublishSetId and PublishSetName from the first row with a matching GUID, and falls
      /// back to -1 and InvalidName when no row is found.
      /// </summary>
      private void populateIdentifier(Guid publishSetGuid)
      {
         const string selectSql = SQL_SELECT_ALL + " WHERE PublishSetGUID = @publishSetGuid";
         using (var dc = new DataCommand(selectSql, System.Data.CommandType.Text))
         {
            dc.AddParameter("@publishSetGuid", DataType.UniqueIdentifier).Value = publishSetGuid;
            using (SqlDataReader dr = Data.GetDataReader(dc))
            {
               if (dr.Read())
               {
                  PublishSetId = dr.GetInt32(0);
                  PublishSetName = dr.GetString(2);
               }
               else
               {
                  PublishSetId = UnspecifiedId;
                  PublishSetName = InvalidName;
               }
            }
         }
      }

      /// <summary>
      /// Mirrors the GUID lookup but keys on the id and fills the GUID and name instead.
      /// </summary>
      private void populateIdentifier(int publishSetId)
      {
         const string selectSql = SQL_SELECT_ALL + " WHERE PublishSetID = @publishSetId";
         using (var dc = new DataCommand(selectSql, System.Data.CommandType.Text))
         {
            dc.AddParameter("@publishSetId", DataType.Int).Value = publishSetId;
            using (var dr = Data.GetDataReader(dc))
            {
               if (dr.Read())
               {
                  PublishSetGuid = dr.GetGuid(1);
                  PublishSetName = dr.GetString(2);
               }
               else
               {
                  // With no matching row, the id the caller gave is kept.
                  PublishSetGuid = Guid.Empty;
                  PublishSetName = InvalidName;
               }
            }
         }
      }
      #endregion

      /// <summary>
      /// Both lookups read columns by position, so the order here must stay id, GUID, name to match
      /// ordinals 0, 1 and 2.
      /// </summary>
      public const string SQL_SELECT_ALL = "SELECT [PublishSetID], [PublishSetGUID], [Name] FROM [dbo].[CT_PublishSet]";
      public const int DesignCenterId = 0;
      public const int UnspecifiedId = -1;
      public const string InvalidName = "INVALID";
   }
}
