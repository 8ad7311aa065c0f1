using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Renlerio.TableDesigner.Support.Util
{
    /// <summary>
    /// Base for a query parameter keyed by a comparable value; the display name is always computed
    /// from the value by the supplied formatter, so it cannot drift from the value.
    /// </summary>
    public abstract class ParamBase<T> : INotifyPropertyChanged where T : System.IComparable
    {
        public bool Flagged;
        /// <summary>
        /// Immutable after construction, so Name and ordering by ParamComparer stay stable for the
        /// object's lifetime.
        /// </summary>
        private readonly T _value;
        private readonly System.Func<T, string> _fnParamFormatter;

        protected ParamBase(T value, System.Func<T, string> fnParamFormatter)
        {
            _value = value;
            _fnParamFormatter = fnParamFormatter;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void PropChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public T Value
        {
            get { return _value; }
        }

        public string Name
        {
            // Calls the formatter on every read; a null formatter passed to the constructor
            // surfaces here as a NullReferenceException, not at construction.
            get { return _fnParamFormatter(_value); }
        }
    }

    /// <summary>
    ///     Represents a param output from a configured query
    /// </summary>
    /// <typeparam name="T">Type of the incoming param</typeparam>
    public abstract class OutputParamBase<T> : ParamBase<T> where T : System.IComparable
    {
        private string _id;
        private bool _isVisualColumn;
        private bool _isHidden;
        private float? _width;

        /// <summary>
        /// The id field is never set by this constructor.
        /// </summary>
        protected OutputParamBase(T value, System.Func<T, string> fnParamFormatter, bool isVisual, bool isHidden, float? width)
            : base(value, fnParamFormatter)
        {
            _isVisualColumn = isVisual;
            _isHidden = isHidden;
            _width = width;
        }

        /// <summary>
        ///     Determines if the param is "Visual" and should be displayed directly in line
        /// </summary>
        public bool IsVisualColumn
        {
            get { return _isVisualColumn; }
            // Raises PropertyChanged on every assignment, even when the value is unchanged.
            set { _isVisualColumn = value; PropChanged(); }
        }

        /// <summary>
        ///     Determines if the param is hidden
        /// </summary>
        public bool IsHidden
        {
            get { return _isHidden; }
            set { _isHidden = value; PropChanged(); }
        }

        /// <summary>
        ///     Optionally sets the width of the field
        /// </summary>
        public float? Width
        {
            get { return _width; }
            set { _width = value; PropChanged(); }
        }
    }


}
