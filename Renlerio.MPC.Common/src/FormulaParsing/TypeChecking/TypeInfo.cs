/*
 * Models formula value types in two forms. DeclaredTypeInfo is what a signature slot expects and
 * may require an array. ObservedTypeInfo is what an expression actually yields and may be marked
 * as a property reference. Both share TypeInfo's type enum and the B/N/T/U letters also used in
 * signature codes. A declared type is matched against an observed one through Accepts, or expanded
 * into a list of observed types by GetObservedTypesAcceptedByThis. Each class keeps prebuilt
 * tables of every type/flag pair, plus equality and ordering comparers keyed on the same two
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Renlerio.MPC.Common.FormulaParsing.TypeChecking
{
    public abstract class TypeInfo
    {
        /// <summary>
        /// Order here sets the order of the AllTypes tables built from it. The Void variant below
        /// puts Void first.
        /// </summary>
        public static readonly DesignCenterType[] AllDesignCenterTypes =
            new[] { DesignCenterType.Boolean, DesignCenterType.Number, DesignCenterType.Text, DesignCenterType.Unspecific };
        internal static readonly DesignCenterType[] AllDesignCenterTypesWithVoid =
            new[] { DesignCenterType.Void, DesignCenterType.Boolean, DesignCenterType.Number, DesignCenterType.Text, DesignCenterType.Unspecific };

        public DesignCenterType Type { get; }
        public bool CanBeArray { get; }
        public TypeInfo ArrayVersion { get; private set; }

        /// <summary>
        /// Both subclasses pass false, so CanBeArray is false for every instance built in this
        /// file.
        /// </summary>
        protected TypeInfo(DesignCenterType type, bool canBeArray = false)
        {
            Type = type;
            CanBeArray = canBeArray;
        }

        /// <summary>
        /// Void has no letter, so it and any other character throw ArgumentOutOfRangeException.
        /// </summary>
        public static DesignCenterType GetDesignCenterTypeFromCharCode(char charCode)
        {
            switch (charCode)
            {
                case 'B':
                    return DesignCenterType.Boolean;

                case 'N':
                    return DesignCenterType.Number;

                case 'T':
                    return DesignCenterType.Text;

                case 'U':
                    return DesignCenterType.Unspecific;

                default:
                    throw new ArgumentOutOfRangeException(nameof(charCode));
            }
        }

        public abstract string FriendlyName { get; }

        public override string ToString() => Type.ToString();
    }

    [System.Diagnostics.DebuggerDisplay("{FriendlyName}")]
    public sealed class DeclaredTypeInfo : TypeInfo
    {
        public bool MustBeArray { get; }

        private DeclaredTypeInfo(DesignCenterType type, bool mustBeArray = false) : base(type, false)
        {
            MustBeArray = mustBeArray;
        }

        public DeclaredTypeInfo(char charCode, bool mustBeArray = false)
            : this(GetDesignCenterTypeFromCharCode(charCode), mustBeArray)
        { }
        
        /// <summary>
        /// For example, Number with MustBeArray reads "Number[]".
        /// </summary>
        public override string FriendlyName => MustBeArray ? Type + "[]" : Type.ToString();

        public static DeclaredTypeInfo MakeType(DesignCenterType type, bool mustBeArray = false)
            => new DeclaredTypeInfo(type, mustBeArray);

        /// <summary>
        /// The array requirement is dropped; only the type and the given property-ref flag carry
        /// over.
        /// </summary>
        public ObservedTypeInfo ToObserved(bool isPropertyRef = false)
            => ObservedTypeInfo.MakeType(Type, isPropertyRef);

        /// <summary>
        /// Declared Number yields Number and Unspecific, first without and then with the
        /// property-ref flag. Declared Number[] skips the plain pair and yields only the two
        /// property-ref entries. Declared Unspecific yields all four types, without and then with
        /// the flag, giving eight entries (four for the array form).
        /// </summary>
        public IEnumerable<ObservedTypeInfo> GetObservedTypesAcceptedByThis()
        {
            if (!MustBeArray)
            {
                if (Type != DesignCenterType.Unspecific)
                {
                    yield return ObservedTypeInfo.MakeType(Type, false);
                    yield return ObservedTypeInfo.MakeType(DesignCenterType.Unspecific, false);
                }
                else
                {
                    foreach (var type in AllDesignCenterTypes)
                        yield return ObservedTypeInfo.MakeType(type, false);
                }
            }

            if (Type != DesignCenterType.Unspecific)
            {
                yield return ObservedTypeInfo.MakeType(Type, true);
                yield return ObservedTypeInfo.MakeType(DesignCenterType.Unspecific, true);
            }
            else
            {
                foreach (var type in AllDesignCenterTypes)
                    yield return ObservedTypeInfo.MakeType(type, true);
            }
        }

        /// <summary>
        /// An Unspecific observed type always passes. Otherwise the types must match, and an array
        /// slot also needs a property ref. Declared Number[] accepts Number (propRef) but rejects
        /// plain Number.
        /// </summary>
        public bool Accepts(ObservedTypeInfo actualType)
        {
            bool compat = actualType.Type == DesignCenterType.Unspecific ||
                          (Type == actualType.Type && (!MustBeArray || actualType.IsPropertyRef));
            return compat;
        }

        /// <summary>
        /// Every type crossed with false then true: Boolean, Boolean[], Number, Number[] and so on,
        /// eight entries in all. The Void table has ten.
        /// </summary>
        public static DeclaredTypeInfo[] AllTypes = AllDesignCenterTypes.SelectMany(dcType => new[] { false, true }, (dcType, mustBeArray) => new DeclaredTypeInfo(dcType, mustBeArray)).ToArray();
        internal static DeclaredTypeInfo[] AllTypesWithVoid = AllDesignCenterTypesWithVoid.SelectMany(dcType => new[] { false, true }, (dcType, mustBeArray) => new DeclaredTypeInfo(dcType, mustBeArray)).ToArray();

        public static readonly IEqualityComparer<DeclaredTypeInfo> EqualityComparer = new DeclaredTypeInfoEqualityComparer();
        private sealed class DeclaredTypeInfoEqualityComparer : IEqualityComparer<DeclaredTypeInfo>
        {
            public bool Equals(DeclaredTypeInfo x, DeclaredTypeInfo y)
            {
                // Returns false when either side is null, even when both are.
                if (x == null || y == null)
                    return false;
                else
                    return x.Type == y.Type && x.MustBeArray == y.MustBeArray;
            }

            public int GetHashCode(DeclaredTypeInfo obj)
            {
                return obj.Type.GetHashCode() ^ obj.MustBeArray.GetHashCode();
            }
        }

        internal static readonly IComparer<DeclaredTypeInfo> Comparer = new DeclaredTypeInfoComparer();
        internal static readonly System.Collections.IComparer Comparer2 = new DeclaredTypeInfoComparer();
        private sealed class DeclaredTypeInfoComparer : IComparer<DeclaredTypeInfo>, System.Collections.IComparer
        {
            public int Compare(DeclaredTypeInfo x, DeclaredTypeInfo y)
            {
                // A null on either side gives int.MinValue rather than a consistent order.
                if (x == null || y == null)
                    return int.MinValue;
                else
                {
                    // Orders by the enum's underlying value first. Among equal types the non-array
                    // entry comes first.
                    int result = (int)x.Type - (int)y.Type;
                    if (result == 0)
                        result = (x.MustBeArray ? 1 : 0) - (y.MustBeArray ? 1 : 0);
                    return result;
                }
            }

            /// <summary>
            /// Serves the non-generic IComparer. An argument of any other type becomes null through
            /// as, which takes the int.MinValue path.
            /// </summary>
            public int Compare(object x, object y) => Compare(x as DeclaredTypeInfo, y as DeclaredTypeInfo);
        }
    }

    [System.Diagnostics.DebuggerDisplay("{FriendlyName}")]
    public sealed class ObservedTypeInfo : TypeInfo
    {
        public bool IsPropertyRef { get; }

        private ObservedTypeInfo(DesignCenterType type, bool isPropertyRef = false) : base(type, false)
        {
            IsPropertyRef = isPropertyRef;
        }

        /// <summary>
        /// For example, Text with the flag reads "Text (propRef)".
        /// </summary>
        public override string FriendlyName => IsPropertyRef ? Type + " (propRef)" : Type.ToString();

        public static ObservedTypeInfo MakeType(DesignCenterType type, bool isPropertyRef = false)
            => new ObservedTypeInfo(type, isPropertyRef);

        public static ObservedTypeInfo[] AllTypes = AllDesignCenterTypes.SelectMany(dcType => new[] { false, true }, (dcType, isPropRef) => new ObservedTypeInfo(dcType, isPropRef)).ToArray();
        internal static ObservedTypeInfo[] AllTypesWithVoid = AllDesignCenterTypesWithVoid.SelectMany(dcType => new[] { false, true }, (dcType, isPropRef) => new ObservedTypeInfo(dcType, isPropRef)).ToArray();

        public static readonly IEqualityComparer<ObservedTypeInfo> EqualityComparer = new ObservedTypeInfoEqualityComparer();
        private sealed class ObservedTypeInfoEqualityComparer : IEqualityComparer<ObservedTypeInfo>
        {
            public bool Equals(ObservedTypeInfo x, ObservedTypeInfo y)
            {
                if (x == null || y == null)
                    return false;
                else
                    return x.Type == y.Type && x.IsPropertyRef == y.IsPropertyRef;
            }

            public int GetHashCode(ObservedTypeInfo obj)
            {
                // Shifts the type left one bit and stores the flag in the low bit, so distinct
                // pairs get distinct hashes. An underlying value of 2 with the flag set gives 5.
                return (int)obj.Type << 1 | (obj.IsPropertyRef ? 1 : 0);
            }
        }

        internal static readonly IComparer<ObservedTypeInfo> Comparer = new ObservedTypeInfoComparer();
        internal static readonly System.Collections.IComparer Comparer2 = new ObservedTypeInfoComparer();
        private sealed class ObservedTypeInfoComparer : IComparer<ObservedTypeInfo>, System.Collections.IComparer
        {
            public int Compare(ObservedTypeInfo x, ObservedTypeInfo y)
            {
                if (x == null || y == null)
                    return int.MinValue;
                else
                {
                    // Same ordering rule as the declared comparer, with IsPropertyRef in place of
                    // MustBeArray.
                    int result = (int)x.Type - (int)y.Type;
                    if (result == 0)
                        result = (x.IsPropertyRef ? 1 : 0) - (y.IsPropertyRef ? 1 : 0);
                    return result;
                }
            }

            public int Compare(object x, object y) => Compare(x as ObservedTypeInfo, y as ObservedTypeInfo);
        }
    }
}
