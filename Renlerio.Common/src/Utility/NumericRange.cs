using System;
using System.Diagnostics;
using Newtonsoft.Json;
using DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling;
using Renlerio.Common.Utility;

namespace Renlerio.Core.Utility
{
    /// <summary>
    /// Valid T are: byte,char,short,ushort,int,uint,long,ulong,float,double - any other type will not work with Constraint.Parse
    /// </summary>
    public sealed class Constraint<T> where T : struct, IComparable<T>
    {
        private T? _value;
        /// <summary>
        /// Empty or "*" means unconstrained. "[Cat.Prop]" refers to a property, and "[.Prop]"
        /// leaves the category empty, which makes it relative. Any other string is converted to T,
        /// and a failed conversion also leaves it unconstrained.
        /// </summary>
        private Constraint(string constraint)
        {
            if(string.IsNullOrEmpty(constraint) || string.Equals(constraint, "*")) {
                _value = null;
                return;
            }
            if(constraint.StartsWith("[") && constraint.EndsWith("]")) {
                int dotPos = constraint.IndexOf('.');
                if(dotPos > -1) {
                    // Splits at the first dot, so in a property reference any later dots stay in
                    // PropertyId.
                    CategoryId = constraint.Substring(1, dotPos - 1);
                    PropertyId = constraint.Substring(dotPos + 1, constraint.Length - dotPos - 2);
                    return;
                }
            }
            CategoryId = null;
            PropertyId = null;
            try {
                // Convert.ChangeType uses the current culture, so decimal separators in constraint
                // strings depend on the culture.
                object o = Convert.ChangeType(constraint, typeof (T));
                if(null != o) _value = (T)o;
            }catch {
               _value = null;
            }
        }
        /// <summary>
        /// Explicitly sets a constraint value 
        /// </summary>
        public Constraint(T? constraint)
        {
            _value = constraint;
        }
        /// <summary>
        /// Explicitly sets a constraint value 
        /// </summary>
        public Constraint(T constraint) {
            _value = constraint;
        }

        /// <summary>
        /// Returns a new constraint if the constraint string passed in could be parsed to an property constraint, otherwise it returns a 
        /// constraint with a static constraint value.
        /// </summary>
        public static Constraint<T> Parse(string constraint)
        {
            return new Constraint<T>(constraint);
        }
        /// <summary>
        /// Creates a copy of the current constraint
        /// </summary>
        public Constraint<T> Copy()
        {
            // Goes through the constructor, so the copy starts with IsModified false.
            Constraint<T> copy   = new Constraint<T>(Value);
            copy.CategoryId = CategoryId;
            copy.PropertyId = PropertyId;
            return copy;
        }

        /// <summary>
        /// Resets IsModified property to false
        /// </summary>
        public void Reset()
        {
            IsModified = false;
        }
        public override string ToString()
        {
            return IsConstrained ? IsProperty ? string.Format("[{0}.{1}]",CategoryId,PropertyId) : Value.ToString() : "*";
        }

        public T? Value
        {
            get { return _value; }
            set {
                // Only an actual change from null to a value, from a value to null, or between
                // different values sets IsModified. Assigning an equal value leaves the flag as it
                // is.
                if(_value.HasValue != value.HasValue || (_value.HasValue && value.HasValue && _value.Value.CompareTo(value.Value) != 0))
                {
                    _value = value;
                    IsModified = true;
                }
            }
        }        
        public string              CategoryId { get; private set; }
        public string              PropertyId { get; private set; }
        public bool               IsModified { get; private set; }
        /// <summary>
        /// Also true when there is no property reference at all, so check IsProperty first.
        /// </summary>
        public bool          IsRelativeProperty          { get { return string.IsNullOrEmpty(CategoryId); } }
        public bool                  IsProperty          { get { return !string.IsNullOrEmpty(PropertyId); } }
        /// <summary>
        /// A property reference counts as constrained even though Value is null.
        /// </summary>
        public bool             IsConstrained          { get { return Value.HasValue || IsProperty; } }

    }

    [DebuggerDisplay("{diagDisplay}")]
    /// <summary>
    /// A range where valid range constraints are: byte,char,short,ushort,int,uint,long,ulong,float,double
    /// </summary>
    public sealed class NumericRange<T> where T : struct, IComparable<T> 
    {
        private Constraint<T> _min;
        private Constraint<T> _max;
        private NumericRange()
        {
            _min = new Constraint<T>(null);
            _max = new Constraint<T>(null);
        }
        /// <summary>
        /// Explicit values are used if constraints have no values.
        /// If both constraints are not null and constraint min >= constraint max:  then constraint min is set to null
        /// </summary>
        public NumericRange(T? min, T? max)
        {
            _min = new Constraint<T>(min);
            _max = new Constraint<T>(max);
        }
        /// <summary>
        /// Explicit values are used if constraints have no values.
        /// If both constraints are not null and constraint min >= constraint max:  then constraint min is set to null
        /// </summary>
        public NumericRange(string minConstraint, string maxConstraint) {
            
            _min = Constraint<T>.Parse(minConstraint);
            _max = Constraint<T>.Parse(maxConstraint);
        }

        /// <summary>
        /// Creates a copy of the current constraint
        /// </summary>
        public NumericRange<T> Copy()
        {
            var copy = new NumericRange<T>();
            copy._min = _min.Copy();
            copy._max = _max.Copy();
            return copy;
        }

        /// <summary>
        /// Gets the min constraint and enforces that it remain less or equal to the max constraint
        /// </summary>
        public Constraint<T> GetMinConstraint()
        {
            // When min is greater than or equal to max, each end returns the other's constraint,
            // so Min and Max come out swapped. For example 5:3 reads as Min 3, Max 5; when they
            // are equal both ends return the same object.
            if(_min.Value.HasValue && _max.Value.HasValue && _min.Value.Value.CompareTo(_max.Value.Value) > -1)
                return _max;
            return _min;
        }
        /// <summary>
        /// Gets the max constraint and enforces that it remains greater or equal to the min constraint.
        /// </summary>
        public Constraint<T> GetMaxConstraint()
        {
            if(_min.Value.HasValue && _max.Value.HasValue && _min.Value.Value.CompareTo(_max.Value.Value) > -1)
                return _min;
            return _max;
        }

        /// <summary>
        /// Returns the min single value constraint. Will be null if unconstrained or if property constrained. 
        /// If min > max value then min is returned as max.
        /// </summary>
        [JsonProperty("min", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public T? Min { get { return GetMinConstraint().Value; } }
        /// <summary>
        /// Returns the max single value constraint.  Will be null if unconstrained or if property constrained. 
        /// If max &lt; min value then max is returned as min.
        /// </summary>
        [JsonProperty("max", DefaultValueHandling = DefaultValueHandling.Ignore)]        
        public T? Max { get { return GetMaxConstraint().Value; } }

        /// <summary>
        /// Two end-points are allowable. Both end-points can be null which signifies an unconstrained range. One of the end-points can be null which implies no min or max boundary along the range.
        /// Min and max are not interchangable. Ie min cannot be greater than max. min must be less or equal to max.
        /// </summary>
        [JsonIgnore]
        public bool HasPropertyLookup { get { return _min.IsProperty || _max.IsProperty;  } }
        /// <summary>
        /// Returns true if the min or max have been changed.
        /// </summary>
        [JsonIgnore]
        public bool IsModified { get { return _min.IsModified || _max.IsModified;  } }
        /// <summary>
        /// Will test boundary exclusive according to the boundsCheck param
        /// </summary>
        public bool Includes(T value, RangeBoundsCheck boundsCheck = RangeBoundsCheck.Inclusive) {
            return !isLowerThanMin(value, boundsCheck) && !isHigherThanMax(value, boundsCheck);
        }

        /// <summary>
        /// If the value is within this range then Constrain returns the passed value. If the value is lower than Min then Min is returned.
        /// If the value is higher than Max then Max is returned.
        /// </summary>
        public T Constrain(T value)
        {
            // Reaching this line means Min.HasValue is true, because isLowerThanMin returns false
            // when there is no Min value.
            if (isLowerThanMin(value, RangeBoundsCheck.Inclusive)) return Min.Value;
            if (isHigherThanMax(value, RangeBoundsCheck.Inclusive)) return Max.Value;
            return value;
        }
        private bool isLowerThanMin(T value, RangeBoundsCheck boundsCheck) {
            if(boundsCheck.HasFlag(RangeBoundsCheck.ExcludeMin)) {
                // Property-reference bounds have no Value, so they never exclude anything here.
                if(Min.HasValue) return value.CompareTo(Min.Value) <= 0;  
            }else if(Min.HasValue) return value.CompareTo(Min.Value) < 0;
            return false;
        }
        private bool isHigherThanMax(T value, RangeBoundsCheck boundsCheck) {
            if(boundsCheck.HasFlag(RangeBoundsCheck.ExcludeMax)) {
                if(Max.HasValue) return value.CompareTo(Max.Value) >= 0;  
            }else if(Max.HasValue) return value.CompareTo(Max.Value) > 0;
            return false;
        }
        /// <summary>
        /// Shared unconstrained range (Note: rangeX.HasLimit == false)
        /// </summary>
        public static NumericRange<T> Unconstrained { get; } = new NumericRange<T>();
        /// <summary>
        /// Text without a colon gives a new unconstrained range.
        /// Otherwise "1:10" is split at the first colon and each side is parsed as a constraint.
        /// </summary>
        public static NumericRange<T> Parse(string range)
        {
            if(string.IsNullOrWhiteSpace(range))
                return new NumericRange<T>();
            range = range.Trim();
            int colon = range.IndexOf(':');
            if(-1 == colon)
                return new NumericRange<T>();
            string min = range.Substring(0, colon);
            string max = range.Substring(colon + 1);
            return new NumericRange<T>(min , max);
        }

        /// <summary>
        /// Resets IsModified property to false
        /// </summary>
        public void Reset()
        {
            _min.Reset();
            _max.Reset();
        }

        public override string ToString()
        {
            return ToString(UnconstrainedRangeStringBehavior.Default);
        }

        public string ToString(UnconstrainedRangeStringBehavior behavior)
        {
            // Reads the constraints through the swap getters, so a reversed range prints as
            // min:max, for example 5:3 prints as "3:5".
            if (!GetMinConstraint().IsConstrained && !GetMaxConstraint().IsConstrained)
            {
                switch (behavior)
                {
                    case UnconstrainedRangeStringBehavior.Null: return null;
                    case UnconstrainedRangeStringBehavior.Empty: return string.Empty;
                    default: return "*:*";
                }
            }
            return string.Concat(GetMinConstraint(), ":", GetMaxConstraint());
        }

        string diagDisplay { get { return ToString(UnconstrainedRangeStringBehavior.Default); } }
    }
}
