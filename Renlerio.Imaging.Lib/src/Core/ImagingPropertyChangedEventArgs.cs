namespace Renlerio.Imaging.Lib.Core
{
    /// <summary>
    /// Provides data for the <see cref="PropertyChangedCallback"/> delegate.
    /// </summary>
    public struct ImagingPropertyChangedEventArgs
    {
        public ImagingPropertyChangedEventArgs(ImagingProperty property, object oldValue, object newValue)
        {
            Property = property;
            OldValue = oldValue;
            NewValue = newValue;
        }

        /// <summary>
        /// Gets the identifier of the dependancy property that changed.
        /// </summary>
        public ImagingProperty Property { get; }

        #region Equality

        /// <summary>
        /// Gets a value that represents the value of the property before the change.
        /// </summary>
        public object OldValue { get; }

        /// <summary>
        /// Gets a value that represents the value of the property after the change.
        /// </summary>
        public object NewValue { get; }

        public static bool operator ==(ImagingPropertyChangedEventArgs left, ImagingPropertyChangedEventArgs right)
        {
            // Compares OldValue and NewValue by reference, while Equals below uses value equality,
            // so two boxed 5s are equal by Equals but not by ==.
            return ReferenceEquals(left.Property, right.Property) && left.OldValue == right.OldValue &&
                   left.NewValue == right.NewValue;
        }

        public static bool operator !=(ImagingPropertyChangedEventArgs left, ImagingPropertyChangedEventArgs right)
        {
            return !(left == right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Throws if Property is null. Example: hash h becomes (h*397) ^ oldHash, then that
                // times 397 ^ newHash, wrapping on overflow.
                int hashCode = Property.GetHashCode();
                hashCode = (hashCode*397) ^ (OldValue?.GetHashCode() ?? 0);
                hashCode = (hashCode*397) ^ (NewValue?.GetHashCode() ?? 0);
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            return obj is ImagingPropertyChangedEventArgs && Equals((ImagingPropertyChangedEventArgs) obj);
        }

        public bool Equals(ImagingPropertyChangedEventArgs other)
        {
            return Equals(Property, other.Property) && Equals(OldValue, other.OldValue) && Equals(NewValue, other.NewValue);
        }

        #endregion
    }
}
