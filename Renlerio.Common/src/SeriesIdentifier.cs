/*
 * Extends the publish set identity into a chain of three levels: a series id, then a model id,
 * then a model variant id. Each level's Equals first calls the level above and then compares its
 * own string, ignoring case. Each GetHashCode folds that string into the parent hash with the same
 * case-insensitive comparer, so equal values hash alike. Constructors that take only strings reach
 * the database, first to find the series' publish set id in CT_Series and then through the base id
 * lookup. Constructors that take an existing identifier copy its publish set fields without a
 * query.
 */
using System;
using System.Data;
using System.Diagnostics;

using Renlerio.Common.DataAccess;
using Renlerio.Common.Diagnostics;

namespace Renlerio.Common
{
   [DebuggerDisplay("{SeriesId} ({PublishSetId}:{PublishSetName}:{PublishSetGuid})")]
   public class SeriesIdentifier : PublishSetIdentifier
   {
      #region Constructors and private init members
      /// <summary>
      /// Built through the protected constructor chain, so it carries the base Unspecified values
      /// and a null SeriesId.
      /// </summary>
      public static SeriesIdentifier Unspecified { get; } = new SeriesIdentifier();

      protected SeriesIdentifier() { }

      public SeriesIdentifier(Guid publishSetGuid, string seriesId)
         : base(publishSetGuid)
      {
         // A null series id is rejected here, while the string-only and PublishSetIdentifier
         // constructors store null as given.
         SeriesId = seriesId ?? throw new ArgumentNullException(nameof(seriesId), "seriesId must not be null (use SeriesIdentifier.Unspecified instead)");
      }

      public SeriesIdentifier(int publishSetId, string seriesId)
         : base(publishSetId)
      {
         SeriesId = seriesId ?? throw new ArgumentNullException(nameof(seriesId), "seriesId must not be null (use SeriesIdentifier.Unspecified instead)");
      }

      /// <summary>
      /// Runs two queries: getPublishSetId maps the series to its publish set id, and the base int
      /// constructor then looks up that set's GUID and name. An unknown series ends with id -1 and
      /// is Unresolved.
      /// </summary>
      public SeriesIdentifier(string seriesId)
         : base(getPublishSetId(seriesId))
      {
         SeriesId = seriesId;
      }

      /// <summary>
      /// Copies id, GUID and name through the base three-argument constructor, so no query runs and
      /// Unresolved is recomputed from the copied id.
      /// </summary>
      public SeriesIdentifier(PublishSetIdentifier pubSet, string seriesId) :
              base(pubSet.PublishSetId, pubSet.PublishSetGuid, pubSet.PublishSetName)
      {
         SeriesId = seriesId;
      }
      #endregion

      #region Accessor properties
      public string SeriesId { get; }
      #endregion

      #region Helper methods and functions
      private static int getPublishSetId(string seriesId)
      {
         // A null series id skips the query and returns UnspecifiedId; otherwise the value comes
         // from CT_Series through a parameter declared as NVarChar of length 50.
         int retVal = UnspecifiedId;
         if (seriesId != null)
         {
            using (var dc = new DataCommand("SELECT PublishSetID FROM CT_Series WHERE SeriesID = @seriesid", CommandType.Text))
            {
               dc.AddParameter("@seriesid", DataType.NVarChar, 50).Value = seriesId;
               retVal = Data.GetValue(dc, UnspecifiedId);
            }
         }
         return retVal;
      }
      #endregion

      #region Object overrides and covariance operators
      public override bool Equals(object obj)
      {
         if (obj == null) return false;
         SeriesIdentifier objAsSeriesIdentifier = obj as SeriesIdentifier;
         // Any SeriesIdentifier or subclass passes this cast, and the comparison then covers only
         // the publish set and the series id.
         return (objAsSeriesIdentifier != null) && Equals(objAsSeriesIdentifier);
      }

      public override int GetHashCode()
      {
         // With PublishSetId 5 the base hash is 5, and a non-null SeriesId gives 1985 XOR its
         // case-insensitive hash, so "abc" and "ABC" hash alike just as they compare equal. A null
         // SeriesId leaves 5.
         int hashCode = base.GetHashCode();
         if (SeriesId != null)
            hashCode = (hashCode * 397) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(SeriesId);
         return hashCode;
      }

      public bool Equals(SeriesIdentifier other)
      {
         // base.Equals returns false for a null argument before other.SeriesId is read, so null
         // yields false rather than an exception.
         return base.Equals(other)
                && string.Equals(SeriesId, other.SeriesId, StringComparison.OrdinalIgnoreCase);
      }

      public override string ToString()
      {
         // Returns only the series id, which is null for Unspecified.
         return SeriesId;
      }

      /// <summary>
      /// These operator overloads are picked from the operands' declared types, not their runtime
      /// types.
      /// </summary>
      public static bool operator ==(SeriesIdentifier a, SeriesIdentifier b)
      {
         if (ReferenceEquals(a, null) && ReferenceEquals(b, null)) return true;
         if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
         return a.Equals(b);
      }

      public static bool operator !=(SeriesIdentifier a, SeriesIdentifier b)
      {
         return !(a == b);
      }
      #endregion
   }

   [DebuggerDisplay("{SeriesId}.{ModelId} ({PublishSetId}:{PublishSetName}:{PublishSetGuid})")]
   public class ModelIdentifier : SeriesIdentifier
   {
      #region Constructors and private init members
      public static ModelIdentifier Unspecified { get; } = new ModelIdentifier();

      protected ModelIdentifier() { }

      public ModelIdentifier(string seriesId, string modelId)
         : base(seriesId)
      {
         // Only this constructor rejects a null model id; the one taking a SeriesIdentifier stores
         // null as given.
         ModelId = modelId ?? throw new ArgumentNullException(nameof(modelId), "modelId must not be null (use ModelIdentifier.Unspecified instead)");
      }

      /// <summary>
      /// Passing the series identifier as a PublishSetIdentifier selects the copying base
      /// constructor, so the publish set fields and SeriesId are carried over without a query.
      /// </summary>
      public ModelIdentifier(SeriesIdentifier seriesId, string modelId)
         : base(seriesId, seriesId.SeriesId)
      {
         ModelId = modelId;
      }
      #endregion

      #region Accessor properties
      public string ModelId { get; }
      #endregion

      #region Object overrides and covariance operators
      public override bool Equals(object obj)
      {
         if (obj == null) return false;
         // Requires the exact runtime type, so a ModelIdentifier never equals a
         // ModelVariantIdentifier through this override, even when series and model ids match.
         if (obj.GetType() != GetType()) return false;
         ModelIdentifier objAsModelIdentifier = obj as ModelIdentifier;
         return (objAsModelIdentifier != null) && Equals(objAsModelIdentifier);
      }

      public override int GetHashCode()
      {
         int hashCode = base.GetHashCode();
         // Continues the same multiply-by-397 and XOR fold on top of the series-level hash.
         if (ModelId != null)
            hashCode = (hashCode * 397) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(ModelId);
         return hashCode;
      }

      public bool Equals(ModelIdentifier other)
      {
         return base.Equals(other)
                && string.Equals(ModelId, other.ModelId, StringComparison.OrdinalIgnoreCase);
      }

      public override string ToString()
      {
         return ModelId;
      }

      public static bool operator ==(ModelIdentifier a, ModelIdentifier b)
      {
         if (ReferenceEquals(a, null) && ReferenceEquals(b, null)) return true;
         if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
         return a.Equals(b);
      }

      public static bool operator !=(ModelIdentifier a, ModelIdentifier b)
      {
         return !(a == b);
      }
      #endregion
   }

   [DebuggerDisplay("{SeriesId}.{ModelId}.{ModelVariantId} ({PublishSetId}:{PublishSetName}:{PublishSetGuid})")]
   public class ModelVariantIdentifier : ModelIdentifier
   {
      #region Constructors and private init members
      public static ModelVariantIdentifier Unspecified { get; } = new ModelVariantIdentifier();

      protected ModelVariantIdentifier() { }

      /// <summary>
      /// Goes through the string-only constructors, so both the series and publish set queries run;
      /// the variant id may be null.
      /// </summary>
      public ModelVariantIdentifier(string seriesId, string modelId, string modelVariantId)
         : base(seriesId, modelId)
      {
         ModelVariantId = modelVariantId;
      }

      /// <summary>
      /// The SeriesIdentifier argument selects the ModelIdentifier constructor that copies fields,
      /// so no query runs.
      /// </summary>
      public ModelVariantIdentifier(SeriesIdentifier seriesId, string modelId, string modelVariantId)
         : base(seriesId, modelId)
      {
         ModelVariantId = modelVariantId;
      }

      /// <summary>
      /// A ModelIdentifier is also a SeriesIdentifier, so this reuses the copying constructor and
      /// carries over the publish set, series id and model id.
      /// </summary>
      public ModelVariantIdentifier(ModelIdentifier modelId, string modelVariantId)
         : base(modelId, modelId.ModelId)
      {
         ModelVariantId = modelVariantId;
      }
      #endregion

      #region Accessor properties
      public string ModelVariantId { get; }
      #endregion

      #region Object overrides and covariance operators
      public override bool Equals(object obj)
      {
         if (obj == null) return false;
         ModelVariantIdentifier objAsModelVariantIdentifier = obj as ModelVariantIdentifier;
         return (objAsModelVariantIdentifier != null) && Equals(objAsModelVariantIdentifier);
      }

      public override int GetHashCode()
      {
         int hashCode = base.GetHashCode();
         if (ModelVariantId != null)
            hashCode = (hashCode * 397) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(ModelVariantId);
         return hashCode;
      }

      public bool Equals(ModelVariantIdentifier other)
      {
         return base.Equals(other)
                && string.Equals(ModelVariantId, other.ModelVariantId, StringComparison.OrdinalIgnoreCase);
      }

      public override string ToString()
      {
         // Returns only the variant id, not the series or model parts.
         return ModelVariantId;
      }

      public static bool operator ==(ModelVariantIdentifier a, ModelVariantIdentifier b)
      {
         if (ReferenceEquals(a, null) && ReferenceEquals(b, null)) return true;
         if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
         return a.Equals(b);
      }

      public static bool operator !=(ModelVariantIdentifier a, ModelVariantIdentifier b)
      {
         return !(a == b);
      }
      #endregion
   }
}
